/*
 * Matches exactly three tokens: '(' then an Uppercase token then ')'. Each call reads
 * GetResultsCount from the search context to learn which step it is at and records a match through
 * PushResultIfMatch. The first two steps return PartialMatch, and only the closing parenthesis
 * returns FullMatch.
 */
using System;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class UpperInsideHoleComparer : CustomComparerBase
    {
        /// <summary>
        /// Passes true and the texts of the open-parenthesis comparer to the base.
        /// </summary>
        internal UpperInsideHoleComparer(bool optional)
            : base(true, OpenParenthesisTextComparer.Texts, true)
        {
            Optional = optional;
        }

        #region Members

        private static readonly TokenComparerPlus UppercaseComparer = new TokenComparerPlus(false, "Uppercase", false, false);
        private static readonly TokenComparerPlus OpenParenthesisTextComparer =
            new TokenComparerPlus("(", StringComparison.OrdinalIgnoreCase, false, false);
        private static readonly TokenComparerPlus CloseParenthesisTextComparer =
            new TokenComparerPlus(")", StringComparison.OrdinalIgnoreCase, false, false);

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult res = CompareResult.NoMatch;

            // For "( ABC )", count 0 accepts '(', count 1 accepts ABC, and count 2 accepts ')' and
            // ends the match. Any other count leaves NoMatch.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                        res = CompareResult.PartialMatch;
                    break;

                case 1:
                    if (UppercaseComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                        res = CompareResult.PartialMatch;
                    break;

                case 2:
                    if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                        res = CompareResult.FullMatch;
                    break;
            }

            // The result is recorded before returning, so the next call sees a higher count and
            // checks the next step.
            PushResultIfMatch(searchContext, res);
            return res;
        }

        #endregion
    }
}
