/*
 * Backs the dialog that chooses where a table of authorities is placed and edits its options. The
 * settings tile is seeded from Configuration. Each insert or replace command records a
 * CreateToaDialogResult, writes back changed settings and closes, while Cancel closes without
 * saving. Replace is enabled only while the AuthoritiesService reports an existing table of
 * authorities or combined TOC/TOA. The extension class maps the recorded result to an
 * AuthoritiesService.InsertLocation.
 */
using Microsoft.Office.Interop.Word;
using System.ComponentModel;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public static class CreateToaDialogResultExtensions
    {
        /// <summary>
        /// Cancel, like any value not listed, maps to Cursor, so the location alone cannot reveal
        /// that the dialog was cancelled.
        /// </summary>
        public static AuthoritiesService.InsertLocation ToInsertLocation(this CreateToaDialogResult value)
        {
            var result = AuthoritiesService.InsertLocation.Cursor;
            switch (value)
            {
                case CreateToaDialogResult.InsertAtTop:
                    result = AuthoritiesService.InsertLocation.DocumentTop;
                    break;
                case CreateToaDialogResult.Replace:
                    result = AuthoritiesService.InsertLocation.ReplaceExisting;
                    break;
                case CreateToaDialogResult.InsertAtCursor:
                    result = AuthoritiesService.InsertLocation.Cursor;
                    break;
            }

            return result;
        }
    }

    class InsertTableOfAuthoritiesDialogViewModel : WindowViewModel
    {
        private readonly Document _document;
        private readonly AuthoritiesService _authorityService;

        public InsertTableOfAuthoritiesDialogViewModel(string text, Document document, AuthoritiesService authorityService)
        {
            _authorityService = authorityService;
            InsertAtCursorCommand = new DelegateCommand(OnInsertAtCursor);
            InsertAtTopCommand = new DelegateCommand(OnInsertAtTop);
            ReplaceExistingCommand = new DelegateCommand(OnReplaceExisting, CanReplace);
            CancelCommand = new DelegateCommand(OnCancelClicked);

            // Holds a copy of the persisted options, so edits stay local until an insert or
            // replace command saves them. Cancel discards them.
            SettingsViewModel = new TileSettingsTableOfAuthoritiesViewModel
            {
                UsePassim = Configuration.AuthoritiesUsePassim,
                DivideFederalState = Configuration.AuthoritiesDivideFederalState,
                PreserveFormatting = Configuration.AuthoritiesKeepFormatting,
                RemoveTaFieldCodes = Configuration.AuthoritiesRemoveFieldCodes,
                CombineTocToa = Configuration.AuthoritiesCombineTocToa
            };

            // Subscribed so that toggling CombineTocToa makes WPF re-query every command's
            // CanExecute.
            SettingsViewModel.PropertyChanged += SettingsViewModel_PropertyChanged;

            Text = text;
            _document = document;
        }

        private void OnInsertAtTop()
        {
            Result = CreateToaDialogResult.InsertAtTop;
            SaveSettingsChanges();
            RequestClose();
        }

        private bool CanReplace()
        {
            // Queries the service on every re-query instead of caching, so the Replace button
            // follows the service's current state.
            return _authorityService.HaveToa || _authorityService.HaveTocToa;   
        }

        private void OnReplaceExisting()
        {
            Result = CreateToaDialogResult.Replace;
            SaveSettingsChanges();
            RequestClose();
        }

        private void OnInsertAtCursor()
        {
            Result = CreateToaDialogResult.InsertAtCursor;
            SaveSettingsChanges();
            RequestClose();
        }

        private void OnCancelClicked()
        {
            Result = CreateToaDialogResult.Cancel;
            RequestClose();
        }

        /// <summary>
        /// Writes back only the options whose value differs from Configuration, leaving unchanged
        /// settings untouched.
        /// </summary>
        private void SaveSettingsChanges()
        {
            if (SettingsViewModel.DivideFederalState != Configuration.AuthoritiesDivideFederalState)
            {
                Configuration.AuthoritiesDivideFederalState = SettingsViewModel.DivideFederalState;
            }

            if (SettingsViewModel.UsePassim != Configuration.AuthoritiesUsePassim)
            {
                Configuration.AuthoritiesUsePassim = SettingsViewModel.UsePassim;
            }

            if (SettingsViewModel.RemoveTaFieldCodes != Configuration.AuthoritiesRemoveFieldCodes)
            {
                Configuration.AuthoritiesRemoveFieldCodes = SettingsViewModel.RemoveTaFieldCodes;
            }

            if (SettingsViewModel.PreserveFormatting != Configuration.AuthoritiesKeepFormatting)
            {
                Configuration.AuthoritiesKeepFormatting = SettingsViewModel.PreserveFormatting;
            }

            if (SettingsViewModel.CombineTocToa != Configuration.AuthoritiesCombineTocToa)
            {
                Configuration.AuthoritiesCombineTocToa = SettingsViewModel.CombineTocToa;
            }
        }

        /// <summary>
        /// Only a CombineTocToa change calls InvalidateRequerySuggested, which asks WPF to
        /// re-evaluate CanExecute for all commands, Replace included. Other option changes do not
        /// trigger it.
        /// </summary>
        private void SettingsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TileSettingsTableOfAuthoritiesViewModel.CombineTocToa))
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public TileSettingsTableOfAuthoritiesViewModel SettingsViewModel { get; }

        /// <summary>
        /// Keeps the enum's default value if the window closes without any command running.
        /// </summary>
        public CreateToaDialogResult Result { get; private set; }

        public ICommand InsertAtCursorCommand { get; private set; }

        public ICommand InsertAtTopCommand { get; private set; }

        public ICommand ReplaceExistingCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string Text { get; private set; }

        /// <summary>
        /// The button captions reuse the list-of-authorities dialog's resource strings.
        /// </summary>
        public string InsertAtCursorButtonText => Resources.InsertLoaAtCursorButtonText;

        public string ReplaceExistingButtonText => Resources.ReplaceLoaButtonText;

        public string CancelButtonText => Resources.InsertLoaCancelButtonText;

        public string ProductName => Configuration.Product.ToString();

        /// <summary>
        /// Unlike the captions, the title is a literal string rather than a resource.
        /// </summary>
        public string Title => "Create Table of Authorities";
    }
}
