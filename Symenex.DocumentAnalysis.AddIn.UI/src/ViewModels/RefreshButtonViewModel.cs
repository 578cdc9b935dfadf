/*
 * Drives the refresh button's progress state from the analysis lifecycle events of an IData
 * source. Start sets Uploading, request sent sets Processing and response received sets
 * Downloading. New response, bad response, exception, not-authorized and corrupted-document events
 * each reset to None. Subscriptions are weak, so the data source does not keep this view model
 * alive, and Dispose removes them.
 */
using System;
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class RefreshButtonViewModel : DisposableViewModel
    {
        private readonly IData _data;
        private RefreshButtonState _state;
        private bool _disposed;

        public RefreshButtonViewModel(IData data)
        {
            _data = data;
            // WeakEventManager finds events by name string, so each name must match an event on
            // IData exactly. Each handler here is paired with a RemoveHandler in Dispose.
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "AnalysisStarted", DataOnAnalysisStarted);
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "AnalysisRequestSent", DataOnAnalysisRequestSent);
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "AnalysisResponseJustReceived", DataOnAnalysisResponseJustReceived);
            WeakEventManager<IData, NewResponseEventArgs>.AddHandler(_data, "NewResponse", DataOnNewResponse);
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "BadResponse", DataOnBadResponse);
            WeakEventManager<IData, DataExceptionEventArgs>.AddHandler(_data, "ExceptionThrown", DataOnExceptionThrown);
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "NotAuthorizedExceptionThrown", DataOnNotAuthorizedExceptionThrown);
            WeakEventManager<IData, DataExceptionEventArgs>.AddHandler(_data, "CorruptedRelatedDocument", DataOnCorruptedRelatedDocument);
        }

        public RefreshButtonState State
        {
            get { return _state; }
            set
            {
                if (value == _state)
                    return;

                _state = value;
                OnPropertyChanged();
            }
        }

        public string Tooltip { get { return Resources.FooterRefreshButtonTooltip; } }

        /// <summary>
        /// After the first call, later calls return at once. Handlers are removed only on the
        /// disposing path, not during finalisation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "AnalysisStarted", DataOnAnalysisStarted);
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "AnalysisRequestSent", DataOnAnalysisRequestSent);
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "AnalysisResponseJustReceived", DataOnAnalysisResponseJustReceived);
                WeakEventManager<IData, NewResponseEventArgs>.RemoveHandler(_data, "NewResponse", DataOnNewResponse);
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "BadResponse", DataOnBadResponse);
                WeakEventManager<IData, DataExceptionEventArgs>.RemoveHandler(_data, "ExceptionThrown", DataOnExceptionThrown);
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "NotAuthorizedExceptionThrown", DataOnNotAuthorizedExceptionThrown);
                WeakEventManager<IData, DataExceptionEventArgs>.RemoveHandler(_data, "CorruptedRelatedDocument", DataOnCorruptedRelatedDocument);
            }

            // Set on both paths, so the base class runs its disposal once through this override.
            _disposed = true;

            // Call base class implementation.
            base.Dispose(disposing);
        }

        /// <summary>
        /// These three follow the order of an analysis round trip: upload, server processing,
        /// download.
        /// </summary>
        private void DataOnAnalysisStarted(object sender, EventArgs e) { State = RefreshButtonState.Uploading; }
        private void DataOnAnalysisRequestSent(object sender, EventArgs e) { State = RefreshButtonState.Processing; }
        private void DataOnAnalysisResponseJustReceived(object sender, EventArgs e) { State = RefreshButtonState.Downloading; }

        /// <summary>
        /// Every way a round trip can end, success or failure, returns the button to its idle None
        /// state.
        /// </summary>
        private void DataOnNewResponse(object sender, NewResponseEventArgs e) { State = RefreshButtonState.None; }
        private void DataOnBadResponse(object sender, EventArgs e) { State = RefreshButtonState.None; }
        private void DataOnExceptionThrown(object sender, DataExceptionEventArgs eventArgs) { State = RefreshButtonState.None; }
        private void DataOnNotAuthorizedExceptionThrown(object sender, EventArgs eventArgs) { State = RefreshButtonState.None; }
        private void DataOnCorruptedRelatedDocument(object sender, EventArgs eventArgs) { State = RefreshButtonState.None; }
    }
}
