/*
 * Maps each placeholder word in the shared world-location patterns to the token comparer that
 * tests a document token against it. The matching base class reads Patterns and asks GetComparer
 * for a comparer per pattern token. Five placeholder words get category-based comparers here, and
 * any other text falls through to the base implementation. GetEnforcedTextComparer instead builds
 * a comparer from a token's literal text.
 */
namespace Symenex.DocumentAnalysis.Core.Locations
{
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common.Comparers;
    using Symenex.NaturalLanguageProcessor;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

    /// <summary>
    /// The detect world location sequence matchers.
    /// </summary>
    internal class DetectWorldLocationSequenceMatchers : SequenceMatcherBase
    {
        /// <summary>
        /// Gets the patterns.
        /// </summary>
        protected override IEnumerable<string> Patterns => Shared.WorldLocationPatterns;

        /// <summary>
        /// The get enforced text comparer.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="ITokenComparerPlus"/>.
        /// </returns>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            return new TokenComparerPlus(token.Text);
        }

        /// <summary>
        /// Gets the comparer.
        /// </summary>
        /// <param name="tokenCondition">
        /// The token condition.
        /// </param>
        /// <param name="comparerCount">
        /// The comparer count.
        /// </param>
        /// <returns>
        /// The <see cref="ITokenComparerPlus"/>.
        /// </returns>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // Each test is ordinal and ignores case, so "worldlocation" or "WORLDLOCATION" in a
            // pattern selects the same branch, and the first matching branch wins.
            if (string.Compare(tokenCondition.Text, "WorldLocation", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "WorldLocationPart", this.Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "Direction", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "WorldLocationDirection", this.Optional);
                // Direction, LocationKeyword and County add "Lowercase" through AddNotCategories,
                // while the WorldLocation and WorldLocationPrefix branches do not.
                comparer.AddNotCategories(new[] { "Lowercase" });
            }
            else if (string.Compare(tokenCondition.Text, "LocationKeyword", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "WorldLocationKeyword", this.Optional);
                comparer.AddNotCategories(new[] { "Lowercase" });
            }
            else if (string.Compare(tokenCondition.Text, "County", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // County is the one placeholder served by a CategorySequenceComparer, keyed on
                // "UsAddressCounty", the same category the world-location matcher gives county
                // triggers; Optional is set through the initializer rather than the constructor.
                comparer = new CategorySequenceComparer("UsAddressCounty") { Optional = this.Optional };
                comparer.AddNotCategories(new[] { "Lowercase" });
            }
            else if (string.Compare(tokenCondition.Text, "WorldLocationPrefix", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "WorldLocationPrefix", this.Optional, true);
            }
            else
            {
                // Any other pattern token, such as a literal word, is handled by the base class
                // with the same arguments.
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }
    }
}
