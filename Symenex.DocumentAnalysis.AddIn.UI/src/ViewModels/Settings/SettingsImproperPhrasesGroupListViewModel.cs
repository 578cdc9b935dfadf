/*
 * Builds the content for the improper-phrases settings page. It flattens every phrase group from
 * every phrase-group list in the settings response into one list of child view models, puts that
 * list in display order, and exposes it with the current selection for binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    ///     SettingsImproperPhrasesGroupListViewModel.cs
    ///     Contains the implementation of the SettingsImproperPhrasesGroupListViewModel class which implements the logic used
    ///     by the SettingsImproperPhrasesGroupList view
    /// </summary>
    public class SettingsImproperPhrasesGroupListViewModel : SettingsContentViewModel
    {
        private readonly IAnalysisClientWordUi _api;
        private readonly SettingsResponse _settingsData;

        public SettingsImproperPhrasesGroupListViewModel(string name, IAnalysisClientWordUi api,
            SettingsResponse settingsData)
        {
            Name = name;
            _settingsData = settingsData;
            _api = api;

            var phraseGroupSettings = new List<PhraseGroupSetting>();
            // Groups from all lists are merged into one flat sequence, so which list a group came
            // from is not kept.
            foreach (var list in settingsData.PhraseGroupLists)
            {
                phraseGroupSettings.AddRange(list.PhraseGroupSettings);
            }

            // False sorts before true, so groups holding at least one proper phrase come first.
            // Within each part, groups are ordered by their markup-free first phrase, and a group
            // whose ValueForSorting is null goes ahead of the rest.
            var phraseGroupSettingsList =
                phraseGroupSettings.Select(x => SettingsImproperPhrasesGroupViewModel.CreateFromApiEntity(x, this, api))
                    .OrderBy(x => !x.PhraseGroupSetting.Phrases.Any(y => y.IsProper)).ThenBy(x => x.ValueForSorting)
                    .ToList();


            PhraseGroups =
                new ObservableCollection<SettingsImproperPhrasesGroupViewModel>(phraseGroupSettingsList);
        }

        public override bool HasSavedChanges { get; protected set; }
        public string Name { get; private set; }

        public ObservableCollection<SettingsImproperPhrasesGroupViewModel> PhraseGroups
        {
            get;
            set;
        }

        public SettingsImproperPhrasesGroupViewModel SelectedItem
        {
            get;
            set;
        }

    }
}
