/*
 * Matches either a Year token alone or the word "of" followed by a Year token, as one step of a
 * token sequence. The count of results already recorded in the search context gives the stage.
 * Each result goes through PushResultIfMatch so the next call sees it.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations
{
    using System;
    using Common;
    using Common.Comparers;
    using NaturalLanguageProcessor;
    using Common.Plus;

    /// <summary>
    /// Comparer for "of the year"
    /// </summary>
    internal class OfTheYearComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus TextComparer = new TokenComparerPlus("of", StringComparison.OrdinalIgnoreCase, false);

        internal OfTheYearComparer(bool optional)
            : base(true, TextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var compareResult = CompareResult.NoMatch;
            // With two or more results recorded no case applies, and NoMatch is returned.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    // At the start, "of" in any letter case only opens the match as partial, while
                    // a Year token completes it in one step.
                    if (TextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                        compareResult = CompareResult.PartialMatch;
                    else if (token.HasCategory("Year"))
                        compareResult = CompareResult.FullMatch;
                    break;
                // After "of" only a year is accepted; any other token ends the match with NoMatch.
                case 1:
                    if (token.HasCategory("Year"))
                        compareResult = CompareResult.FullMatch;
                    break;
            }

            PushResultIfMatch(searchContext, compareResult);

            return compareResult;
        }
    }
}
