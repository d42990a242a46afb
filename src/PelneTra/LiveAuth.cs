using System.Windows.Forms;
using System.Web;
using Microsoft.Live;

namespace PelneTra
{
    /// <summary>
    /// Callback on auth completed/failed.
    /// </summary>
    /// <param name="result"></param>
    public delegate void AuthCompletedCallback(AuthResult result);
}
