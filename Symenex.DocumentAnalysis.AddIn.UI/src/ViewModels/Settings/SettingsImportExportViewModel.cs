/*
 * Lets the user import settings from an XML file and export the current settings to one.
 * SelectFile fills Text with the chosen path, Upload validates that a path was entered and passes
 * it to the API, and Export fetches the settings as a string and writes it to a file the user
 * chooses. Results are reported through SuccessText and the inherited ValidationMessage; a
 * successful import also flags saved changes and a settings refresh.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Microsoft.Win32;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Exceptions;
using System;
using System.IO;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    [HasSelfValidation]
    public class SettingsImportExportViewModel : SettingsContentViewModel
    {
        private readonly IAnalysisClientWordUi _api;
        private string _successText;
        private string _text;

        public SettingsImportExportViewModel(string name, IAnalysisClientWordUi api)
        {
            Name = name;
            _api = api;
            SelectFileCommand = new DelegateCommand(SelectFile);
            UploadCommand = new DelegateCommand(Upload);
            ExportCommand = new DelegateCommand(Export);
        }

        public override bool HasSavedChanges { get; protected set; }

        public string Name { get; private set; }

        public ICommand SelectFileCommand { get; private set; }
        public ICommand UploadCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        public string SelectFileButtonText
        {
            get { return Resources.SettingsImportSelectFileButtonText; }
        }

        public string UploadButtonText
        {
            get { return Resources.SettingsImportUploadButtonText; }
        }

        public string ExportButtonText
        {
            get { return Resources.SettingsImportExportButtonText; }
        }

        public string SelectFileLabel
        {
            get { return Resources.SettingsImportSelectFileTextBoxLabel; }
        }

        public string ExportLabel
        {
            get { return Resources.SettingsImportExportLabel; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (value == _text)
                {
                    return;
                }
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public string SuccessText
        {
            get { return _successText; }
            set
            {
                if (value == _successText)
                {
                    return;
                }
                _successText = value;
                OnPropertyChanged("SuccessText");
            }
        }

        private void SelectFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "XML Files (*.xml)|*.xml"
            };
            // ShowDialog returns a nullable bool, so only an explicit true counts; a cancelled
            // dialog leaves Text unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                Text = openFileDialog.FileName;
            }
        }

        private async void Upload()
        {
            // Both messages are cleared first so a previous result does not remain beside the new
            // one.
            SuccessText = string.Empty;
            ValidationMessage = string.Empty;
            if (Validate())
            {
                bool imported;
                // An API error counts as a failed import, so the user sees the same failure
                // message as for a false result.
                try
                {
                    imported = await _api.ImportSettings(Text);
                }
                catch (ApiException)
                {
                    imported = false;
                }
                if (imported)
                {
                    SuccessText = Resources.SettingsImportSuccessfullyImported;
                    HasSavedChanges = true;
                    IsSettingsRefreshNeeded = true;
                }
                else
                {
                    ValidationMessage = Resources.SettingsImportFailed;
                }
            }
        }

        private async void Export()
        {
            ValidationMessage = string.Empty;
            try
            {
                var settings = await _api.ExportSettings();
                // A null or empty export opens no dialog and writes nothing.
                if (!string.IsNullOrEmpty(settings))
                {
                    // The default file name stamps the current local time with the custom pattern
                    // Mddyyyyhhmm, in which hh is the 12-hour hour.
                    var saveFileDialog = new SaveFileDialog
                    {
                        Filter = "XML Files (*.xml)|*.xml",
                        FileName = string.Format("ExportSettings_{0:Mddyyyyhhmm}", DateTime.Now),
                        DefaultExt = ".xml"
                    };
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // WriteAllText replaces any existing file at the chosen path with the
                        // exported text.
                        File.WriteAllText(saveFileDialog.FileName, settings);
                    }
                }
            }
            catch (ApiException ex)
            {
                // API, I/O and access errors are shown as the validation message instead of being
                // thrown.
                ValidationMessage = ex.Message;
            }
            catch (IOException ex)
            {
                ValidationMessage = ex.Message;
            }
            catch (UnauthorizedAccessException ex)
            {
                ValidationMessage = ex.Message;
            }
        }

        [SelfValidation]
        private void ValidateEmptyText(ValidationResults results)
        {
            // Only checks that a path was entered; whether the file exists or holds valid settings
            // is not checked here.
            if (string.IsNullOrEmpty(Text))
            {
                results.AddResult(new ValidationResult(Resources.SettingsImportValidationMessageEmptyPath, this, null, null, null));
            }
        }
    }
}
