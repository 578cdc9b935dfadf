/*
 * Backs a three-way dialog. Each command records an InsertLoaDialogResult in Result and asks the
 * window to close, leaving the choice for the caller to read. The Replace command's availability
 * comes from the canReplace flag passed in, which never changes for the life of the dialog. Text
 * is shown as given, while the captions and title come from resources.
 */
using Microsoft.Office.Interop.Word;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    class InsertLoaDialogViewModel : WindowViewModel
    {
        private readonly bool _canReplace;

        public InsertLoaDialogViewModel(string text, bool canReplace)
        {
            InsertAtCursorCommand = new DelegateCommand(OnInsertAtCursor);
            ReplaceExistingCommand = new DelegateCommand(OnReplaceExisting, CanReplace);
            CancelCommand = new DelegateCommand(OnCancelClicked);

            Text = text;
            _canReplace = canReplace;
        }

        /// <summary>
        /// Returns the constructor's flag on every query, so the Replace button's enabled state
        /// stays fixed once the dialog is built.
        /// </summary>
        private bool CanReplace()
        {
            return _canReplace;
        }

        private void OnReplaceExisting()
        {
            Result = InsertLoaDialogResult.Replace;
            RequestClose();
        }

        private void OnInsertAtCursor()
        {
            Result = InsertLoaDialogResult.Insert;
            RequestClose();
        }

        private void OnCancelClicked()
        {
            Result = InsertLoaDialogResult.Cancel;
            RequestClose();
        }

        /// <summary>
        /// Keeps the enum's default value if the window closes without any of the three commands
        /// running.
        /// </summary>
        public InsertLoaDialogResult Result { get; private set; }

        public ICommand InsertAtCursorCommand { get; private set; }

        public ICommand ReplaceExistingCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string Text { get; private set; }

        public string InsertAtCursorButtonText => Resources.InsertLoaAtCursorButtonText;

        public string ReplaceExistingButtonText => Resources.ReplaceLoaButtonText;

        public string CancelButtonText => Resources.InsertLoaCancelButtonText;

        public string ProductName => Configuration.Product.ToString();

        public string Title => Resources.InsertLoaDialogTitleText;
    }
}
