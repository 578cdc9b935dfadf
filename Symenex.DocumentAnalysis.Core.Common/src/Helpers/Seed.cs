/*
 * Merges lists of seed tokens keyed by text into a target dictionary in place.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common.Helpers
{
    public class Seed
    {
        /// <summary>
        /// Each source list is appended under its key, keeping order and duplicates; a missing key
        /// gets a new list, not the source list, so later merges never alter the source.
        /// </summary>
        public static void CombineSeedData(
            Dictionary<string, List<ISequentialTokenPlus>> superSeedDataSortByText,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText)
        {
            foreach (var kvpSeedDataSortByText in seedDataSortByText)
            {
                List<ISequentialTokenPlus> superSeeds;
                if (!superSeedDataSortByText.TryGetValue(kvpSeedDataSortByText.Key, out superSeeds))
                {
                    superSeeds = new List<ISequentialTokenPlus>();
                    superSeedDataSortByText[kvpSeedDataSortByText.Key] = superSeeds;
                }
                superSeeds.AddRange(kvpSeedDataSortByText.Value);
            }
        }
    }
}
