/*
 * Turns analysis errors reported by an IData instance into state for an error panel: a message,
 * whether it is shown, and whether a rescan may be offered. The constructor subscribes three
 * handlers through WeakEventManager, and Dispose removes them. A not-authorized event or an
 * exception event sets and shows ErrorMessage, and an analysis-started event hides it.
 * RescanCommand asks the same IData to analyze again, so _data is both the source of the events
 * and the target of the command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class ErrorMessageControlViewModel : DisposableViewModel
    {
        private readonly IData _data;

		public ErrorMessageControlViewModel(IData data)
        {
            _data = data;

            // WeakEventManager holds these handlers weakly, so the subscription alone does not
            // keep this view model reachable from _data; the events are looked up by their string
            // names.
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "AnalysisStarted",
                                                                DataOnAnalysisStarted);
            WeakEventManager<IData, EventArgs>.AddHandler(_data, "NotAuthorizedExceptionThrown",
                                                            DataOnNotAuthorizedExceptionThrown);
            WeakEventManager<IData, DataExceptionEventArgs>.AddHandler(_data, "ExceptionThrown",
                                                            DataOnExceptionThrown);

            RescanCommand = new DelegateCommand(Rescan);
        }

        #region local properties

        public string RescanButtonText => Resources.ErrorMessageRescanButtonText;
        public string TitleText => Resources.ErrorMessageTitle;

        private bool _canRescan;
        public bool CanRescan {
            get { return _canRescan; }
            set
            {
                // Assigning the current value returns early, so OnPropertyChanged fires only on a
                // real change; ErrorMessage and IsShowErrorMessage follow the same pattern.
                if (value.Equals(_canRescan))
                {
                    return;
                }

                _canRescan = value;
                OnPropertyChanged();
            }
        }

        public ICommand RescanCommand { get; set; }

        private string _errorMessage;
        public string ErrorMessage {
            get { return _errorMessage; }
            private set
            {
                if (value == _errorMessage)
                {
                    return;
                }
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        private bool _isShowErrorMessage;
        public bool IsShowErrorMessage
        {
            get
            {
                return _isShowErrorMessage;
            }
            set
            {
                if (value.Equals(_isShowErrorMessage))
                {
                    return;
                }
                _isShowErrorMessage = value;
                OnPropertyChanged();
            }
        }

        public string ProductName => Configuration.Product.ToString();

        #endregion

        #region Dispose
        private bool _disposed;
        protected override void Dispose(bool disposing)
        {
            // The flag makes a second call return at once, so the handlers are removed and
            // base.Dispose runs only once.
            if (_disposed)
            {
                return;
            }

            // Managed resources
            if (disposing)
            {
                // Handlers are removed only when disposing is true; with false the method just
                // sets the flag and calls the base class.
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "AnalysisStarted",
                                                                DataOnAnalysisStarted);
                WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "NotAuthorizedExceptionThrown",
                                                                    DataOnNotAuthorizedExceptionThrown);
                WeakEventManager<IData, DataExceptionEventArgs>.RemoveHandler(_data, "ExceptionThrown",
                                                                DataOnExceptionThrown);
            }
            _disposed = true;

            base.Dispose(disposing);
        }
        #endregion

        #region Handlers

        private void DataOnAnalysisStarted(object sender, EventArgs eventArgs)
        {
            // A new analysis hides any earlier error, but ErrorMessage keeps its old text until
            // the next error replaces it.
            IsShowErrorMessage = false;
        }

        private void DataOnNotAuthorizedExceptionThrown(object sender, EventArgs e)
        {
            ErrorMessage = Resources.ErrorMessageNotAuthorized;
            IsShowErrorMessage = true;
            CanRescan = false;
        }

        private void DataOnExceptionThrown(object sender, DataExceptionEventArgs e)
        {
            ErrorMessage = e.Message;
            IsShowErrorMessage = true;
            // Rescan stays available unless the message contains either phrase; the check is
            // case-sensitive, so "Document is newer" disables it while "Out of date" with a
            // capital O leaves it enabled.
            CanRescan = !(ErrorMessage.Contains("is newer") || ErrorMessage.Contains("out of date"));
        }

        #endregion

        #region Commands

        private void Rescan()
        {
            // Asks for a fresh analysis with the Refresh action; hiding the panel afterwards
            // depends on _data raising AnalysisStarted.
            _data.Analyze(AnalysisInitiatingAction.Refresh, null);
        }

        #endregion
    }
}
