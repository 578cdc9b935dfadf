/*
 * Decides whether an abbreviation that sits in the list of abbreviations should be taken out, and
 * reports the reason through the parent checker's Message rather than its own FailureMessage.
 * Exclusion by definition is tested first, then the minimum-usage-or-always-include rule. The
 * result is true exactly when one of them wrote a message.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class ShouldNotBeInTable : IQCRule<IAbbreviation>
    {
        public string FailureMessage { get; } = string.Empty;

        private IQCRule<IAbbreviation> MinimumInstancesExistOrAlwaysInclude { get; }
        private IQCRule<IAbbreviation> ExcludedFromLoa { get; }
        /// <summary>
        /// Shared with the parent checker, whose Message this rule overwrites on every Validate
        /// that gets past the guard below.
        /// </summary>
        private IQualityChecker<IAbbreviation> RuleParent { get; }

        internal ShouldNotBeInTable(
            IEnumerable<ICollection<IAbbreviation>> loaAbbreviations,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> abbreviationInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> abbreviationDescriptionInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> abbreviationDefinitionUsageInstancesMaps,
            IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions,
            IQualityChecker<IAbbreviation> parentChecker)
        {
            this.MinimumInstancesExistOrAlwaysInclude = new MinimumInstancesExistOrAlwaysInclude(
                abbreviationInstancesMaps, abbreviationDescriptionInstancesMaps, abbreviationDefinitionUsageInstancesMaps, abbreviationDefinitions);

            this.ExcludedFromLoa = new ExcludedFromLoa(abbreviationDefinitions);

            this.RuleParent = parentChecker;
        }

        public bool Validate(IAbbreviation subject)
        {
            // Without a parent there is nowhere to report a reason, so the rule returns false and
            // leaves no message.
            if (this.MinimumInstancesExistOrAlwaysInclude != null && this.ExcludedFromLoa != null && this.RuleParent != null)
            {
                if (RuleParent != null)
                    RuleParent.Message = string.Empty;

                // Tested before usage, so an AlwaysExclude or table-footnote abbreviation gets the
                // exclude-always message even when it is used often.
                if (this.ExcludedFromLoa.Validate(subject))
                {
                    if (RuleParent != null)
                        RuleParent.Message = Properties.Resources.AbbreviationLoaQCExcludeAlways;
                }
                else if (!this.MinimumInstancesExistOrAlwaysInclude.Validate(subject))
                {
                    if (RuleParent != null)
                        RuleParent.Message = Properties.Resources.AbbreviationLoaQCExcludeInsufficientlyUsedAbbreviation;
                }

                return !string.IsNullOrWhiteSpace(RuleParent.Message);

            }

            return false;
        }

    }
}
