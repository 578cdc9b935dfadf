/*
 * Matches an opening parenthesis, then tokens checked by a date comparer, then a closing
 * parenthesis, as one step of a token sequence pattern. The number of results already recorded in
 * the search context tells the method which stage it is at. With none recorded, only "(" is
 * accepted. After that, date tokens keep the match open and ")" completes it. Each result is
 * passed to PushResultIfMatch before it is returned.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations
{
    using System;
    using Common;
    using Common.Comparers;
    using NaturalLanguageProcessor;
    using Common.Plus;


    /// <summary>
    /// Comparer for a date enclosed in parenthesis
    /// </summary>
    internal class DateInParenthesisComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", StringComparison.OrdinalIgnoreCase, false);

        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", StringComparison.OrdinalIgnoreCase, false);

        private static readonly TokenComparerPlus DateComparer = new TokenComparerPlus(false, "Date", false, true);

        /// <summary>
        /// The base receives the opening-parenthesis texts, and Optional is set from the caller's
        /// flag.
        /// </summary>
        internal DateInParenthesisComparer(bool optional)
            : base(true, OpenParenthesisTextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var compareResult = CompareResult.NoMatch;

            // When nothing is recorded yet, the token must be "(". It yields only PartialMatch
            // because the date and closing parenthesis still have to follow.
            if (GetResultsCount(searchContext) == 0)
            {
                if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    compareResult = CompareResult.PartialMatch;
            }
            else
            {
                // The date comparer's result is tested against the combined FullMatch |
                // PartialMatch value. Otherwise a ")" yields FullMatch, and any other token leaves
                // NoMatch.
                if (DateComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
                    compareResult = CompareResult.PartialMatch;
                else if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    compareResult = CompareResult.FullMatch;
            }

            // The stage check above depends on the results recorded here, so each call pushes
            // before returning.
            PushResultIfMatch(searchContext, compareResult);

            return compareResult;
        }
    }
}
