/*
 * Menu entry for the import and export page; GetContent creates a SettingsImportExportViewModel on
 * its first call and returns the same instance afterwards, so the entered path and messages are
 * kept between visits.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsMenuItemImportExportViewModel : SettingsMenuItemViewModel
    {
        private readonly IAnalysisClientWordUi _api;

        public SettingsMenuItemImportExportViewModel(string name, IAnalysisClientWordUi api)
            : base(name)
        {
            _api = api;
        }

        public override SettingsContentViewModel GetContent()
        {
            if (Content == null)
            {
                Content = new SettingsImportExportViewModel(Name, _api);
            }
            return Content;
        }
    }
}
