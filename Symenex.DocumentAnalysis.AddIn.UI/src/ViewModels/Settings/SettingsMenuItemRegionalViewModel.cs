using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    ///     SettingsMenuItemRegionalViewModel.cs
    ///     Contains the implementation of the SettingsMenuItemRegionalViewModel class.
    /// </summary>
    public class SettingsMenuItemRegionalViewModel : SettingsMenuItemViewModel
    {

        private readonly DashboardViewModelBase _dashboard;

        public SettingsMenuItemRegionalViewModel(string name, DashboardViewModelBase dashboard)
            : base(name)
        {
            _dashboard = dashboard;
        }

        /// <summary>
        ///     Gets the content.
        /// </summary>
        /// <returns>
        ///     An instance of the SettingRegionalViewModel class
        /// </returns>
        public override SettingsContentViewModel GetContent() =>
            Content ?? (Content = new SettingsRegionalViewModel(_dashboard));


    }
}
