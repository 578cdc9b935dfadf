/*
 * Provides the settings page that upgrades settings from an XML file, plus the base class that all
 * settings pages share. The menu tile creates its page on first request and reuses it afterwards.
 * The page lets the user pick a file path, checks that the path is not empty, and sends it through
 * UpgradeSettings. On success, the page marks itself as changed and as needing a refresh. GoBack
 * in SettingsMainControlViewModel reads that refresh flag to rebuild the menu.
 */
using Microsoft.Win32;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.Telemetry;
using System;
using Symenex.DocumentAnalysis.AnalysisClient.Exceptions;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsMenuItemUpgradeViewModel : SettingsMenuItemViewModel
    {
        private readonly IAnalysisClientWordUi _api;

        public SettingsMenuItemUpgradeViewModel(string name, IAnalysisClientWordUi api) : base(name)
        {
            _api = api;
        }

        public override SettingsContentViewModel GetContent()
        {
            // Builds the page lazily and caches it in Content, so state such as the chosen path
            // survives reopening the tile.
            return Content ?? (Content = new SettingsUpgradeViewModel(Name, _api));
        }
    }

    public abstract class SettingsContentViewModel : ValidatedViewModel
    {
        /// <summary>
        /// The main control reads this on its menu page to decide whether to refresh analysis
        /// results on close.
        /// </summary>
        public abstract bool HasSavedChanges { get; protected set; }

        /// <summary>
        /// When true, GoBack in the main control discards the navigation history and reloads the
        /// menu instead of popping a page.
        /// </summary>
        public bool IsSettingsRefreshNeeded { get; protected set; }
        public string DefaultInputValue { get; set; }

        /// <summary>
        /// Does nothing by default. OnClose calls it once validation passes.
        /// </summary>
        public virtual void Save() { }
    }

    [HasSelfValidation]
    public class SettingsUpgradeViewModel : SettingsContentViewModel
    {
        private readonly IAnalysisClientWordUi _api;
        private string _successText;
        private string _text;

        public SettingsUpgradeViewModel(string name, IAnalysisClientWordUi api)
        {
            Name = name;
            _api = api;
            SelectFileCommand = new DelegateCommand(SelectFile);
            UploadCommand = new DelegateCommand(Upload);
        }

        public override bool HasSavedChanges { get; protected set; }

        public string Name { get; private set; }

        public ICommand SelectFileCommand { get; private set; }

        public ICommand UploadCommand { get; private set; }

        public string SelectFileButtonText => Resources.SettingsUpgradeSelectFileButtonTest;

        public string UploadButtonText => Resources.SettingsUpgradeUploadButtonText;

        public string SelectFileLabel => Resources.SettingsUpgradeSelectFileTextBoxLabel;

        public string Text
        {
            get => _text;
            set
            {
                if (value == _text)
                {
                    return;
                }
                _text = value;
                OnPropertyChanged();
            }
        }

        public string SuccessText
        {
            get => _successText;
            set
            {
                if (value == _successText)
                {
                    return;
                }
                _successText = value;
                OnPropertyChanged();
            }
        }

        private void SelectFile()
        {
            // Only the chosen path is stored here. The file itself is not opened by this page.
            var dialog = new OpenFileDialog { Filter = "XML Files (*.xml)|*.xml" };
            if (dialog.ShowDialog() == true)
            {
                Text = dialog.FileName;
            }
        }

        private async void Upload()
        {
            // Clears both result messages, so only the outcome of this attempt is shown.
            SuccessText = string.Empty;
            ValidationMessage = String.Empty;
            // An empty path fails through ValidateEmptyText, and no request is sent.
            if (Validate(""))
            {
                bool success;
                try
                {
                    success = await _api.UpgradeSettings(Text);
                }
                catch (ApiException)
                {
                    // An ApiException counts as a failed upgrade. Other exception types are not
                    // caught here.
                    success = false;
                }
                if (success)
                {
                    SuccessText = Resources.SettingsUpgradeSuccessfullyUpgraded;
                    HasSavedChanges = true;
                    // Together with HasSavedChanges, this makes the main control reload the menu
                    // on GoBack and report the change when it closes.
                    IsSettingsRefreshNeeded = true;
                }
                else
                {
                    ValidationMessage = Resources.SettingsUpgradeFailed;
                }
            }
        }

        [SelfValidation]
        private void ValidateEmptyText(ValidationResults results)
        {
            if (String.IsNullOrEmpty(Text))
            {
                results.AddResult(new ValidationResult(Resources.SettingsUpgradeValidationMessageEmptyPath, this, null, null, null));
            }
        }
    }
}
