/*
 * Matches a court name written in parentheses, one token per call: "(" opens the match, court-name
 * tokens keep it partial and ")" completes it. Each call uses the count of results already pushed
 * to the search context to tell whether the opening parenthesis has been seen, and passes its own
 * result to PushResultIfMatch before returning it.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS
{
    internal class CourtNameInParenthesesComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(");

        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")");

        private static readonly TokenComparerPlus CourtNameComparer = new TokenComparerPlus(false, "AusCourtName", false, true, false);

        /// <summary>
        /// The caller decides Optional; the base receives the texts of the "(" comparer, the token
        /// every match must begin with.
        /// </summary>
        internal CourtNameInParenthesesComparer(bool optional)
            : base(true, OpenParenthesisTextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var compareResult = CompareResult.NoMatch;
            var resultsCount = GetResultsCount(searchContext);
            // With no result pushed yet, only "(" can start the match; anything else leaves the
            // result NoMatch.
            if (resultsCount == 0)
            {
                if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    compareResult = CompareResult.PartialMatch;
                }
            }
            else if (CourtNameComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
            {
                compareResult = CompareResult.PartialMatch;
            }
            else if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
                compareResult = CompareResult.FullMatch;
            }

            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }


    }
}
