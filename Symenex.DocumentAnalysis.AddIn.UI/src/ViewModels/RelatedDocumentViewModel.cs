/*
 * View model for one related-document entry in a dialog. It keeps the full path, a short name, a
 * corrupted flag and a selection flag that the click command toggles.
 */
using System.Linq;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class RelatedDocumentViewModel : BaseViewModel
    {
        private bool _isCorrupted;
        private bool _isSelected;

        public RelatedDocumentViewModel(string fullName)
        {
            FullName = fullName;
            // Name is the text after the last backslash, so a\b\c.docx gives c.docx, and a path
            // without backslashes is kept whole.
            Name = fullName.Split('\\').Last();
            ClickCommand = new DelegateCommand(Click);
        }

        public ICommand ClickCommand { get; private set; }
        public string Name { get; }
        public string FullName { get; }
        public string CorruptedIconTooltip
        {
            get { return Properties.Resources.RelatedDocumentsDialogCorruptedIconTooltip; }
        }

        /// <summary>
        /// Like IsCorrupted, this setter raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsCorrupted
        {
            get { return _isCorrupted; }
            set
            {
                if (value == _isCorrupted) return;
                _isCorrupted = value;
                OnPropertyChanged("IsCorrupted");
            }
        }

        private void Click()
        {
            IsSelected = !IsSelected;
        }
    }
}
