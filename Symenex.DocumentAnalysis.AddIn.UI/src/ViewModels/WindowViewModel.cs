using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Base class for view models whose content is displayed in a window.
    /// </summary>
    public class WindowViewModel : BaseViewModel
    {
        /// <summary>
        /// A window subscribes to these events; the view model never references the window itself.
        /// </summary>
        public event EventHandler CloseRequested;
        public event EventHandler BringToFrontRequested;

        /// <summary>
        /// Invoked when this window should be closed.
        /// </summary>
        protected virtual void RequestClose()
        {
            // With no subscriber the request is silently ignored.
            if (CloseRequested != null)
                CloseRequested(this, EventArgs.Empty);
        }

        protected virtual void RequestBringToFront()
        {
            if (BringToFrontRequested != null)
                BringToFrontRequested(this, EventArgs.Empty);
        }
    }
}
