namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    ///     SettingsMenuItemResearchViewModel.cs
    ///     Contains the implementation of the SettingsMenuItemResearchViewModel class that implements
    ///     the data context for the SettingsMenuItemResearch
    /// </summary>
    public class SettingsMenuItemResearchViewModel : SettingsMenuItemViewModel
    {
        public SettingsMenuItemResearchViewModel(string name) : base(name)
        {
        }

        /// <summary>
        ///     Gets the content.
        /// </summary>
        /// <returns>
        ///     An instance of the SettingsResearchViewModel class
        /// </returns>
        public override SettingsContentViewModel GetContent() => Content ?? (Content = new SettingsResearchViewModel());
    }
}
