/*
 * Backs a message dialog with an OK button, an optional cancel button and an optional suppression
 * checkbox. Both commands record the choice in Result, true for OK and false for cancel, and then
 * call RequestClose.
 */
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class SuppressableMessageBoxViewModel : WindowViewModel
    {
        private bool _isSuppressionChecked;

        /// <summary>
        /// Stays false unless CloseCommand runs, so closing the window any other way reads like a
        /// cancel.
        /// </summary>
        public bool Result { get; private set; }

        public bool AllowCancel { get; private set; }

        public SuppressableMessageBoxViewModel(string message, bool allowCancel = true, bool allowSuppression = true)
        {
            CloseCommand = new DelegateCommand(() =>
            {
                Result = true;
                RequestClose();
            });

            CancelCommand = new DelegateCommand(() =>
            {
                Result = false;
                RequestClose();
            });

            Message = message;
            IsSuppressionAvailable = allowSuppression;
            _isSuppressionChecked = false;
            AllowCancel = allowCancel;
            // The OK caption comes from resources here, but the property stays settable so a
            // caller can replace it.
            CloseButtonText = Resources.SuppressableMessageBoxOkButtonText;
        }

        #region Properties

        public ICommand CloseCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string SuppressionCheckboxText => Resources.SuppressableMessageBoxSuppressionCheckboxText;

        public string CloseButtonText { get; set; }

        public string CancelButtonText => Resources.SuppressableMessageBoxCancelButtonText;

        public bool IsSuppressionAvailable { get; }

        public bool IsSuppressionChecked
        {
            get { return _isSuppressionChecked; }
            set
            {
                // There is no equality check here, so every assignment raises a change
                // notification.
                _isSuppressionChecked = value;
                OnPropertyChanged();
            }
        }

        public string ProductName => Configuration.Product.ToString();

        public string Message { get; }

        #endregion
    }
}
