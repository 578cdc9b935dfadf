/*
 * Backs the table-of-authorities tile settings with bound boolean options. UsePassim,
 * RemoveTaFieldCodes, PreserveFormatting and DivideFederalState each raise PropertyChanged and set
 * HaveSettingsChanges only when the value actually changes. CombineTocToa raises PropertyChanged
 * but leaves HaveSettingsChanges untouched. Its command clears DivideFederalState and UsePassim
 * when combining is on.
 */
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class TileSettingsTableOfAuthoritiesViewModel: BaseViewModel
    {
        /// <summary>
        /// This flag is set to true by the guarded setters but never set back to false here, so
        /// clearing it is up to whoever reads it.
        /// </summary>
        public bool HaveSettingsChanges { get; set; }
        private bool _usePassim;
        public bool UsePassim
        {
            get { return _usePassim; }
            set
            {
                if (_usePassim != value)
                {
                    _usePassim = value;
                    HaveSettingsChanges = true;
                    OnPropertyChanged(nameof(UsePassim));
                }
            }
        }

        private bool _removeTaFieldCodes;
        public bool RemoveTaFieldCodes
        {
            get { return _removeTaFieldCodes; }
            set
            {
                if (_removeTaFieldCodes != value)
                {
                    _removeTaFieldCodes = value;
                    HaveSettingsChanges = true;
                    OnPropertyChanged(nameof(RemoveTaFieldCodes));
                }
            }
        }

        private bool _preserveFormatting;

        public bool PreserveFormatting
        {
            get { return _preserveFormatting; }
            set
            {
                if (_preserveFormatting != value)
                {
                    _preserveFormatting = value;
                    HaveSettingsChanges = true;
                    OnPropertyChanged(nameof(PreserveFormatting));
                }
            }
        }

        private bool _divideFederalState;
        public bool DivideFederalState
        {
            get { return _divideFederalState; }
            set
            {
                if (_divideFederalState != value)
                {
                    _divideFederalState = value;
                    HaveSettingsChanges = true;
                    OnPropertyChanged(nameof(DivideFederalState));
                }
            }
        }

        private bool _combineTocToa;
        public bool CombineTocToa
        {
            get
            {
                return _combineTocToa;
            }
            set
            {
                if (_combineTocToa != value)
                {
                    _combineTocToa = value;
                    OnPropertyChanged(nameof(CombineTocToa));
                }
            }
        }
        /// <summary>
        /// The DivideFederalState field starts out false, so this assignment passes the change
        /// check. As a result HaveSettingsChanges is already true right after construction.
        /// </summary>
        public TileSettingsTableOfAuthoritiesViewModel()
        {
            DivideFederalState = true;
            CombineTocToaCommand = new DelegateCommand(OnCombineToaToc);
        }

        /// <summary>
        /// Runs when the command fires and acts only when CombineTocToa is true. Turning the two
        /// options off goes through their setters, so each one that was true marks
        /// HaveSettingsChanges.
        /// </summary>
        private void OnCombineToaToc()
        {
            if (CombineTocToa)
            {
                DivideFederalState = false;
                UsePassim = false;
            }
        }

        public ICommand CombineTocToaCommand { get; }
    }
}
