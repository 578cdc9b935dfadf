/*
 * Shows the wait cursor over the application for the lifetime of an instance. The constructor
 * stores the current override cursor and sets Cursors.Wait, and Dispose puts the stored cursor
 * back, so nested using blocks restore in reverse order.
 */
using System;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public class WaitCursor : IDisposable
    {
        /// <summary>
        /// Null here means no override was set, and restoring null returns control of the cursor to
        /// the elements under the mouse.
        /// </summary>
        private readonly Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;

            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
