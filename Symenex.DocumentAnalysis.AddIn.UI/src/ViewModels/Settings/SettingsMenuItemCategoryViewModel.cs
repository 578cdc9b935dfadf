/*
 * Menu entry for a plain settings category. On its first call GetContent builds a
 * SettingsDefaultCategoryViewModel from the name, API, settings data, term edit actions and the
 * inherited DefaultInputValue, and it returns that cached instance afterwards. Term edit actions
 * default to OnlyIgnore when the caller gives none.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsMenuItemCategoryViewModel : SettingsMenuItemViewModel
    {
        private readonly IAnalysisClientWordUi _api;

        private readonly SettingsResponse _settingsData;

        private readonly SettingsTermEditActions _termEditActions;

        public SettingsMenuItemCategoryViewModel(string name, IAnalysisClientWordUi api, SettingsResponse settingsData, SettingsTermEditActions termEditActions = SettingsTermEditActions.OnlyIgnore)
            : base(name)
        {
            _api = api;
            _settingsData = settingsData;
            _termEditActions = termEditActions;
        }

        public override SettingsContentViewModel GetContent()
        {
            if (Content == null)
            {
                Content = new SettingsDefaultCategoryViewModel(Name, _api, _settingsData, _termEditActions, DefaultInputValue);
            }
            return Content;
        }
    }
}
