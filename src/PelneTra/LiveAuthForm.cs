using System;
using System.Windows.Forms;

namespace PelneTra
{
    /// <summary>
    /// The sign-in page in a browser. When the browser reaches the desktop redirect address, the
    /// result goes to the callback and the form closes.
    /// </summary>
    public class LiveAuthForm : Form
    {
        private readonly string desktopUri;
        private readonly AuthCompletedCallback callback;
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };

        public LiveAuthForm(string loginUrl, string desktopUri, AuthCompletedCallback callback)
        {
            this.desktopUri = desktopUri;
            this.callback = callback;
            Width = 480;
            Height = 640;
            browser.Navigated += Browser_Navigated;
            Controls.Add(browser);
            browser.Navigate(loginUrl);
        }

        private void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (e.Url.AbsoluteUri.StartsWith(desktopUri, StringComparison.OrdinalIgnoreCase))
            {
                callback(new AuthResult(e.Url));
                Close();
            }
        }
    }
}
