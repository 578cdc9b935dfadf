/*
 * Backs a confirmation dialog whose Yes and No commands record Result and then ask the window to
 * close. Result starts as false, so a window closed without either command reads as No. The second
 * constructor replaces the default localized button labels.
 */
using System.Windows;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class YesNoDialogViewModel : WindowViewModel
    {
        public string YesButtonLabel { get; } = Resources.YesNoDialogYesButtonLabel;
        public string NoButtonLabel { get; } = Resources.YesNoDialogNoButtonLabel;

        public YesNoDialogViewModel(string message)
        {
            NoCommand = new DelegateCommand(() =>
            {
                Result = false;
                RequestClose();
            });
            YesCommand = new DelegateCommand(() =>
            {
                Result = true;
                RequestClose();
            });

            Message = message;
        }

        /// <summary>
        /// Null overrides become empty strings, leaving the button blank rather than falling back
        /// to the default resource labels.
        /// </summary>
        public YesNoDialogViewModel(string message, string yesButtonLabelOverride, string noButtonLabelOverride)
        {
            NoCommand = new DelegateCommand(() =>
            {
                Result = false;
                RequestClose();
            });
            YesCommand = new DelegateCommand(() =>
            {
                Result = true;
                RequestClose();
            });

            Message = message;
            YesButtonLabel = yesButtonLabelOverride ?? string.Empty;
            NoButtonLabel = noButtonLabelOverride ?? string.Empty;
        }

        public ICommand NoCommand { get; private set; }
        public ICommand YesCommand { get; private set; }
        public string Message { get; }
        public bool Result { get; private set; }
        public string ProductName => Configuration.Product.ToString();
    }
}
