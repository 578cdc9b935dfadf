/*
 * Holds the definitions settings category: one edit row for each defined-term setting in the
 * loaded settings data, kept in Formats, which every row reads through its parent reference.
 * Adding and removing rows updates both Formats and the settings data list so the two stay in
 * step. Rows save themselves and call SettingsHasChanged after a successful save, which sets
 * HasSavedChanges.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsDefinitionsCategoryViewModel : SettingsContentViewModel
    {
        private readonly IAnalysisClientWordUi _api;

        private readonly SettingsResponse _settingsData;

        public SettingsDefinitionsCategoryViewModel(string name, IAnalysisClientWordUi api,
            SettingsResponse settingsData)
        {
            Name = name;
            _settingsData = settingsData;
            _api = api;

            var formatEditVMs = new List<SettingsDefinitionFormatEditViewModel>();
            // Each row gets this category as its parent, so all rows share the one Formats
            // collection built below.
            foreach (DefinedTermSetting format in settingsData.DefinedTermSettings)
            {
                var formatEditVM = SettingsDefinitionFormatEditViewModel.CreateFromApiEntity(format, this, _api);
                formatEditVMs.Add(formatEditVM);
            }
            Formats = new ObservableCollection<SettingsDefinitionFormatEditViewModel>(formatEditVMs);

            NewCommand = new DelegateCommand(New);
        }

        public override bool HasSavedChanges { get; protected set; }

        public string Name { get; private set; }

        public ObservableCollection<SettingsDefinitionFormatEditViewModel> Formats { get; set; }

        public ICommand NewCommand { get; private set; }

        public string NewButtonText
        {
            get { return Properties.Resources.SettingsTermNewButtonText; }
        }

        public void RemoveFormatFromCollection(SettingsDefinitionFormatEditViewModel format)
        {
            // Called by a row after a successful delete or for a never-saved row. The entity is
            // looked up through the row's ApiEntity getter, which first writes the row's state
            // into it.
            Formats.Remove(format);
            _settingsData.DefinedTermSettings.Remove(format.ApiEntity);
        }

        public void SettingsHasChanged()
        {
            HasSavedChanges = true;
        }

        private void New()
        {
            // The row is added before it is expanded so the accordion collapse walks a list that
            // already includes it and skips it by equality. Its entity joins the settings data
            // only in memory; the row saves later through TryToSave.
            var viewModel = SettingsDefinitionFormatEditViewModel.CreateNew(this, _api);
            Formats.Add(viewModel);
            viewModel.IsExpanded = true;
            _settingsData.DefinedTermSettings.Add(viewModel.ApiEntity);
        }
    }
}
