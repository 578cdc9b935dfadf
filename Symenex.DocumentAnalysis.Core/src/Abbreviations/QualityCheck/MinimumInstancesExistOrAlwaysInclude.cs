/*
 * Passes an abbreviation when it meets the shared minimum occurrence count, or when its definition
 * is marked AlwaysInclude and it has at least one plain or definition-usage occurrence. The
 * AlwaysInclude branch reads the count that the inner MinimumInstancesExist left after its own
 * Validate, so that call must come first.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Properties;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class MinimumInstancesExistOrAlwaysInclude : IQCRule<IAbbreviation>
    {
        internal MinimumInstancesExistOrAlwaysInclude(
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> abbreviationInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> abbreviationDescriptionInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> abbreviationDefinitionUsageInstancesMaps,
            IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions)
        {
            this.MinimumInstancesExist = new MinimumInstancesExist(
                abbreviationInstancesMaps, abbreviationDescriptionInstancesMaps, abbreviationDefinitionUsageInstancesMaps);

            this.AbbreviationDefinitions = abbreviationDefinitions;
        }

        private MinimumInstancesExist MinimumInstancesExist { get; }
        private IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> AbbreviationDefinitions { get; }
        
        public bool Validate(IAbbreviation abbreviation)
        {
            if (this.MinimumInstancesExist.Validate(abbreviation)) return true;
                
            
            // With a null definitions map, or an abbreviation that has no definition, only the
            // minimum count can pass it.
            if (this.AbbreviationDefinitions != null)
            {
                IAbbreviationDefinition abbreviationDefinition = null;
                this.AbbreviationDefinitions.TryGetValue(abbreviation, out abbreviationDefinition);
                if (abbreviationDefinition != null)
                {
                    if (abbreviationDefinition.LoaInclusion == AbbreviationLoaInclusion.AlwaysInclude)
                    {
                        // Example with threshold 3: 2 occurrences fail the minimum but pass here
                        // for an AlwaysInclude definition; description-only occurrences leave the
                        // count at 0 and fail.
                        if (this.MinimumInstancesExist.AbbreviationInstanceLowerBoundCount >= 1) return true;
                    }
                }
                
            }
            return false;
        }

        public string FailureMessage { get; private set; }
    }
}
