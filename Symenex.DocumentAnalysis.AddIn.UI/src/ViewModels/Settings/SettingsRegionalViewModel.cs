/*
 * Lets the user choose English or Spanish as the analysis language through two selection flags.
 * The flags start from Configuration.AnalysisLanguage and are written back by Save, which reruns
 * the analysis only when the stored value actually changes.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings {
    public class SettingsRegionalViewModel : SettingsContentViewModel{
        private readonly DashboardViewModelBase _dashboard;

        public SettingsRegionalViewModel(DashboardViewModelBase dashboard) {
            _dashboard = dashboard;

            SetupRadioButtons();
        }

        /// <summary>
        /// Any stored value other than "ES", including null or an unrecognised code, shows English
        /// as selected.
        /// </summary>
        private void SetupRadioButtons() {
            var language = Configuration.AnalysisLanguage;
            if (language == "ES") {
                IsEnglishSelected = false;
                IsSpanishSelected = true;
            }
            else {
                IsEnglishSelected = true;
                IsSpanishSelected = false;
            }
        }

        public bool IsEnglishSelected { get; set; }

        public bool IsSpanishSelected { get; set; }

        public override bool HasSavedChanges { get; protected set; }

        public override void Save() {
            var currentLanguage = Configuration.AnalysisLanguage;
            bool saveChanges = false;
            // English is checked first, so if both flags are true "EN" is written; if neither is
            // true nothing changes.
            if (IsEnglishSelected && currentLanguage != "EN") {
                Configuration.AnalysisLanguage = "EN";
                saveChanges = true;
            } else if (IsSpanishSelected && currentLanguage != "ES") {
                Configuration.AnalysisLanguage = "ES";
                saveChanges = true;
            }

            // With no dashboard the new language is still stored, but no analysis is rerun.
            if (saveChanges) {
                _dashboard?.TaskPane.RunAnalysisAndShowDashboard();
            }
        }
    }
}
