/*
 * Holds the case-research database switches for the settings dialog. The constructor copies the
 * three flags from Configuration, and the bound properties edit these local copies. Save writes
 * back only the flags that differ. A self-validation rule in the Dismiss Dialog ruleset reports
 * the state where all three switches are off.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    ///     SettingsResearchViewModel.cs
    ///     Contains the implementation of the SettingsResearchViewModel class.
    /// </summary>
    [HasSelfValidation]
    public class SettingsResearchViewModel : SettingsContentViewModel
    {
        private bool _enableGoogleScholar;
        private bool _enableTelbenoAdvance;
        private bool _enableFastcase;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsResearchViewModel" /> class.
        /// </summary>
        public SettingsResearchViewModel()
        {
            EnableGoogleScholar = Configuration.EnableGoogleScholar;
            EnableTelbenoAdvance = Configuration.EnableTelbenoAdvance;
            EnableFastcase = Configuration.EnableFastcase;
        }

        /// <summary>
        /// Nothing is written when all three switches are off, so Configuration keeps its previous
        /// values; this is the same condition the validation rule below reports.
        /// </summary>
        public override void Save()
        {
            if (EnableFastcase || EnableGoogleScholar || EnableTelbenoAdvance)
            {
                // Each flag is compared before assigning, so only changed values reach
                // Configuration.
                if (EnableGoogleScholar != Configuration.EnableGoogleScholar)
                {
                    Configuration.EnableGoogleScholar = EnableGoogleScholar;
                }

                if (EnableTelbenoAdvance != Configuration.EnableTelbenoAdvance)
                {
                    Configuration.EnableTelbenoAdvance = EnableTelbenoAdvance;
                }

                if (EnableFastcase != Configuration.EnableFastcase)
                {
                    Configuration.EnableFastcase = EnableFastcase;
                }
            }
        }

        public override bool HasSavedChanges { get; protected set; }

        public bool EnableGoogleScholar
        {
            get { return _enableGoogleScholar; }
            set
            {
                // Change notification is raised only on an actual change, so setting the current
                // value again raises nothing.
                if (value != _enableGoogleScholar)
                {
                    _enableGoogleScholar = value;
                    OnPropertyChanged("EnableGoogleScholar");
                }
            }
        }

        public bool EnableTelbenoAdvance
        {
            get { return _enableTelbenoAdvance; }
            set
            {
                if (value != _enableTelbenoAdvance)
                {
                    _enableTelbenoAdvance = value;
                    OnPropertyChanged("EnableTelbenoAdvance");
                }
            }
        }

        public bool EnableFastcase
        {
            get { return _enableFastcase; }
            set
            {
                if (value != _enableFastcase)
                {
                    _enableFastcase = value;
                    OnPropertyChanged("EnableFastcase");
                }
            }
        }

        /// <summary>
        ///     Validates that at least one database is checked.
        /// </summary>
        /// <param name="results">
        ///     The results.
        /// </param>
        [SelfValidation(Ruleset = "Dismiss Dialog")]
        private void ValidateAtLeastOneCheckboxChecked(ValidationResults results)
        {
            // Runs when the Dismiss Dialog ruleset is validated. The result names this view model
            // as its target, with no key, tag or validator.
            if (!EnableFastcase && !EnableGoogleScholar && !EnableTelbenoAdvance)
            {
                results.AddResult(
                    new ValidationResult(
                        Properties.Resources.SettingsCaseResearchValidationMessageNoneChecked,
                        this,
                        null,
                        null,
                        null));
            }
        }
    }
}
