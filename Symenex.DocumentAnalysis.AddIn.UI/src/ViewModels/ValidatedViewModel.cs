/*
 * Checks this view model against Enterprise Library validation rules for a named ruleset and
 * stores the failure messages in a property that raises change notification. Callers run Validate,
 * then use the returned flag or ValidationMessage.
 */
using System;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Base class for view models that provide validation.
    /// </summary>
    public abstract class ValidatedViewModel : BaseViewModel
    {
        private string _validationMessage;

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                // Equal values return early, so no change notification is raised.
                if (value == _validationMessage)
                    return;

                _validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        public const string RulesetDismissDialog = "Dismiss Dialog";

        public bool Validate(string ruleset = "")
        {
            // Uses the runtime type, so rules declared on derived view models are applied.
            var builder = Microsoft.Practices.EnterpriseLibrary.Validation.ValidationFactory.CreateValidator(this.GetType(), ruleset);
            var results = builder.Validate(this);

            // With no failures this joins nothing into an empty string, which clears earlier
            // messages.
            this.ValidationMessage = String.Join(Environment.NewLine,
                                                   results.Select(x => x.Message));

            return results.IsValid;
        }
    }
}
