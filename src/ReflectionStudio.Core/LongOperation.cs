using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Core
{
    /// <summary>
    /// Shows the wait cursor over the element until it is disposed.
    /// </summary>
    public class LongOperation : IDisposable
    {
        private readonly FrameworkElement element;

        public LongOperation(FrameworkElement element, string message)
        {
            this.element = element;
            element.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            element.Cursor = null;
        }
    }
}
