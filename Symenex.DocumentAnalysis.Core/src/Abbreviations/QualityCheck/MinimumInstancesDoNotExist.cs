/*
 * Negation of MinimumInstancesExist: true when an abbreviation has fewer occurrences than
 * required, and also when the abbreviation is null. It wraps one MinimumInstancesExist built from
 * the same three instance maps and forwards that rule's maps, threshold and last count.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class MinimumInstancesDoNotExist : IQCRule<IAbbreviation>
    {
        /// <summary>
        /// Replacing the maps here replaces them on the wrapped rule, which is the only place they
        /// are stored.
        /// </summary>
        internal IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> AbbreviationInstancesMaps { get => this.MinimumInstancesExist.AbbreviationInstancesMaps; set => this.MinimumInstancesExist.AbbreviationInstancesMaps = value; }

        private MinimumInstancesExist MinimumInstancesExist { get; }

        public string FailureMessage { get; private set; }

        /// <summary>
        /// Forwards to a static property, so setting it changes the threshold for every
        /// MinimumInstancesExist and MinimumInstancesDoNotExist, not just this one.
        /// </summary>
        internal int MinimumInstanceCountRequired { get => QualityCheck.MinimumInstancesExist.MinimumInstanceCountRequired; set => QualityCheck.MinimumInstancesExist.MinimumInstanceCountRequired = value; }
        /// <summary>
        /// Count gathered by the wrapped rule's most recent Validate, without description
        /// occurrences; it is 0 until Validate has run.
        /// </summary>
        internal int InstanceCount { get { return this.MinimumInstancesExist.AbbreviationInstanceLowerBoundCount; } }

        internal MinimumInstancesDoNotExist(
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> abbreviationInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> abbreviationDescriptionInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> abbreviationDefinitionUsageInstancesMaps)
        {
            this.MinimumInstancesExist = new MinimumInstancesExist(
                abbreviationInstancesMaps, abbreviationDescriptionInstancesMaps, abbreviationDefinitionUsageInstancesMaps);
        }

        public bool Validate(IAbbreviation abbreviation)
        {
            if (this.MinimumInstancesExist.Validate(abbreviation)) return false;
            
            return true;
        }
    }
}
