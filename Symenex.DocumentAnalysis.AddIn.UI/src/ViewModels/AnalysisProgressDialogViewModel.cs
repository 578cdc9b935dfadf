/*
 * Backs the analysis progress dialog. Assigning Data disposes the current RefreshButtonViewModel
 * and builds a new one from the data, and Dispose releases the current one.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AnalysisProgressDialogViewModel : DisposableWindowViewModel
    {
        public RefreshButtonViewModel RefreshViewModel { get; set; }
        private IData _data;

        /// <summary>
        /// Assigning Data runs the setter, which creates RefreshViewModel for any instance other
        /// than the current _data, so State is then set on that new object.
        /// </summary>
        public AnalysisProgressDialogViewModel(IData data)
        {
            Data = data;
            RefreshViewModel.State = RefreshButtonState.Uploading;
        }

        public AnalysisProgressDialogViewModel()
        {
            if (RefreshViewModel != null)
                RefreshViewModel.State = RefreshButtonState.Uploading;
        }

        public IData Data
        {
            set
            {
                // Assigning the same instance again keeps the existing refresh view model rather
                // than rebuilding it.
                if (!ReferenceEquals(_data, value))
                {
                    _data = value;
                    RefreshViewModel?.Dispose();
                    RefreshViewModel = new RefreshButtonViewModel(_data);
                }
            }
        }

        private bool _disposed;

        protected override void Dispose(bool disposing)
        {
            // _disposed makes repeated calls return early, so the refresh view model is released
            // only once.
            if (_disposed)
                return;

            if (disposing)
            {
                RefreshViewModel?.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
