/*
 * Backs a single-message warning dialog, whose close command only asks the window to close.
 */
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class WarningDialogViewModel : WindowViewModel
    {
        public WarningDialogViewModel(string message)
        {
            CloseCommand = new DelegateCommand(RequestClose);
            Message = message;
        }

        public ICommand CloseCommand { get; }
        public string Message { get; }
        public string CloseButtonText => Resources.WarningDialogCloseButtonText;
        public string ProductName => Configuration.Product.ToString();
    }
}
