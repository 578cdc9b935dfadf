/*
 * Rule that tells whether an abbreviation occurs at least MinimumInstanceCountRequired times
 * across three groups of maps: plain occurrences, definition-usage occurrences and description
 * occurrences. Counts are summed map by map, and the method returns as soon as the running total
 * reaches the threshold. Description occurrences count only once at least one plain or
 * definition-usage occurrence exists. They never go into AbbreviationInstanceLowerBoundCount,
 * which other rules read after Validate.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class MinimumInstancesExist : IQCRule<IAbbreviation>
    {
        /// <summary>
        /// Static and settable, so one threshold is shared by every instance of this class and of
        /// the wrappers that forward to it; it defaults to 1.
        /// </summary>
        internal static int MinimumInstanceCountRequired { get; set; } = MinimumAbbreviationInstanceCount;
        private const int MinimumAbbreviationInstanceCount = 1;
        public string FailureMessage { get; private set; }
        internal IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> AbbreviationInstancesMaps { get; set; }
        internal IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> AbbreviationDescriptionInstancesMaps { get; set; }
        internal IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> AbbreviationDefinitionUsageInstancesMaps { get; set; }
        /// <summary>
        /// Sum of plain and definition-usage occurrences found by the last Validate. Counting stops
        /// at the threshold, so this may be lower than the true total.
        /// </summary>
        internal int AbbreviationInstanceLowerBoundCount { get; private set; }

        internal MinimumInstancesExist(
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> abbreviationInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> abbreviationDescriptionInstancesMaps, 
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> abbreviationDefinitionUsageInstancesMaps
            )
        {
            this.AbbreviationInstancesMaps = abbreviationInstancesMaps; 
            this.AbbreviationDescriptionInstancesMaps = abbreviationDescriptionInstancesMaps;
            this.AbbreviationDefinitionUsageInstancesMaps = abbreviationDefinitionUsageInstancesMaps;
        }


        public bool Validate(IAbbreviation abbreviation)
        {
            // A null abbreviation never meets the minimum.
            if (abbreviation == null) return false;

            // Reset on each call because the value lives on the instance and callers read it
            // afterwards.
            this.AbbreviationInstanceLowerBoundCount = 0;

            if (this.AbbreviationInstancesMaps != null)
            {
                foreach (var abbreviationInstancesMap in this.AbbreviationInstancesMaps)
                {
                    if (abbreviationInstancesMap != null)
                    {
                        IAbbreviationInstanceCollection abbreviationInstanceCollection = null;
                        abbreviationInstancesMap.TryGetValue(abbreviation, out abbreviationInstanceCollection);
                        if (abbreviationInstanceCollection != null)
                        {
                            this.AbbreviationInstanceLowerBoundCount += abbreviationInstanceCollection.Count;
                            // Example with threshold 2: maps holding 1 and then 3 occurrences stop
                            // after the second map with a count of 4.
                            if (this.AbbreviationInstanceLowerBoundCount >= MinimumInstanceCountRequired) return true;
                        }
                    }
                }
            }


            if (this.AbbreviationDefinitionUsageInstancesMaps != null)
            {
                foreach (var abbreviationDefinitionUsageInstancesMap in this.AbbreviationDefinitionUsageInstancesMaps)
                {
                    if (abbreviationDefinitionUsageInstancesMap != null)
                    {
                        IDefinitionUsageInstanceCollection abbreviationDefinitionUsageInstanceCollection = null;
                        abbreviationDefinitionUsageInstancesMap.TryGetValue(abbreviation, out abbreviationDefinitionUsageInstanceCollection);
                        if (abbreviationDefinitionUsageInstanceCollection != null)
                        {
                            this.AbbreviationInstanceLowerBoundCount += abbreviationDefinitionUsageInstanceCollection.Count;
                            if (this.AbbreviationInstanceLowerBoundCount >= MinimumInstanceCountRequired) return true;
                        }
                    }
                }
            }
            


            

            // Gated by the constant 1, not the settable threshold, so descriptions can top up a
            // count that is already at least 1 but cannot meet the rule alone. Example with
            // threshold 3: 1 plain plus 1 definition usage gives 2, and one description raises the
            // candidate to 3, so the result is true. With no plain or usage occurrences, any
            // number of descriptions gives false.
            if (this.AbbreviationInstanceLowerBoundCount >= MinimumAbbreviationInstanceCount && this.AbbreviationDescriptionInstancesMaps != null)
            {
                // Summed in a local copy so AbbreviationInstanceLowerBoundCount keeps only plain
                // and definition-usage occurrences.
                int abbreviationInstanceLowerBoundCountCandidate = this.AbbreviationInstanceLowerBoundCount;

                foreach (var abbreviationDescriptionInstancesMap in this.AbbreviationDescriptionInstancesMaps)
                {
                    if (abbreviationDescriptionInstancesMap != null)
                    {
                        IDescriptionInstanceCollection abbreviationDescriptionInstanceCollection = null;
                        abbreviationDescriptionInstancesMap.TryGetValue(abbreviation, out abbreviationDescriptionInstanceCollection);
                        if (abbreviationDescriptionInstanceCollection != null && abbreviationDescriptionInstanceCollection.Count > 0)
                        {
                            abbreviationInstanceLowerBoundCountCandidate += abbreviationDescriptionInstanceCollection.Count;
                            if (abbreviationInstanceLowerBoundCountCandidate >= MinimumInstanceCountRequired) return true;
                        }
                    }
                }
            }
            
            return false;
        }
    }
}
