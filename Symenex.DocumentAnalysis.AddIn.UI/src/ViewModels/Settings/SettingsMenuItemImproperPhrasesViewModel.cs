using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    ///     SettingsMenuItemImproperPhrasesViewModel.cs
    ///     Contains the implementation of the SettingsMenuItemImproperPhrasesViewModel class that implements
    ///     the data context for the SettingsMenuItemImproperPhrases
    /// </summary>
    internal class SettingsMenuItemImproperPhrasesViewModel : SettingsMenuItemViewModel
    {
        private readonly IAnalysisClientWordUi _api;
        private readonly SettingsResponse _settingsData;

        public SettingsMenuItemImproperPhrasesViewModel(string name, IAnalysisClientWordUi api,
            SettingsResponse settingsData) : base(name)
        {
            _api = api;
            _settingsData = settingsData;
        }

        /// <summary>
        ///     Gets the content.
        /// </summary>
        /// <returns>
        ///     An instance of the SettingsImproperPhrasesGroupListViewModel class
        /// </returns>
        public override SettingsContentViewModel GetContent() =>
            Content ?? (Content = new SettingsImproperPhrasesGroupListViewModel(Name, _api, _settingsData));
    }
}
