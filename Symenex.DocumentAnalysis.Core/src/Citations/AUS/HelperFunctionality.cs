/*
 * Defines two comparers for Australian court names in parentheses. The first hands a fixed list of
 * five token comparers, in phrase order, to GroupComparer. The second keeps its own progress
 * through the results count held in the search context. It looks for an opening parenthesis first,
 * then court-name tokens, then the closing parenthesis.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Citations.AUS
{
    /// <summary>
    /// Matches the fixed five-token sequence "(Court of Appeal)", ignoring case.
    /// </summary>
    class CourtOfAppealInParenthesesComparer : GroupComparer
    {
        /// <summary>
        /// Static, so every instance shares these comparers; the same texts are declared again in
        /// the second class.
        /// </summary>
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(",
            StringComparison.OrdinalIgnoreCase, false, false);

        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")",
            StringComparison.OrdinalIgnoreCase, false, false);

        /// <summary>
        /// The list order follows the phrase "(Court of Appeal)", from opening parenthesis to
        /// closing.
        /// </summary>
        private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
        {
            OpenParenthesisTextComparer,
            new TokenComparerPlus("Court", StringComparison.OrdinalIgnoreCase, false, false),
            new TokenComparerPlus("of", StringComparison.OrdinalIgnoreCase, false, false),
            new TokenComparerPlus("Appeal", StringComparison.OrdinalIgnoreCase, false, false),
            CloseParenthesisTextComparer
        };

        /// <summary>
        /// The shared static list goes to the base unchanged; only the optional flag differs
        /// between instances.
        /// </summary>
        public CourtOfAppealInParenthesesComparer(bool optional) : base(Comparers, optional)
        { }
    }

    /// <summary>
    /// Matches a court name in parentheses, for example "(High Court)"; only the closing
    /// parenthesis gives a full match, so the whole group is accepted or rejected together.
    /// </summary>
    class CourtNameInParenthesesComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(",
            StringComparison.OrdinalIgnoreCase, false, false);

        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")",
            StringComparison.OrdinalIgnoreCase, false, false);

        private static readonly TokenComparerPlus CourtNameComparer = new TokenComparerPlus(false, "AusCourtName", false, true, false);

        internal CourtNameInParenthesesComparer(bool optional)
            : base(true, OpenParenthesisTextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // A token that fits none of the branches leaves NoMatch, which ends the attempt.
            CompareResult result = CompareResult.NoMatch;

            // The opening parenthesis is tried only as the first token; once something has matched
            // it is not accepted again.
            if (this.GetResultsCount(searchContext) == 0)
            {
                if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    // For "(" then ")", the first token pushes a partial result, so the count is
                    // no longer zero. The second token then reaches the closing check and
                    // completes the match.
                    result = CompareResult.PartialMatch;
                }
            }
            else if (CourtNameComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
            {
                result = CompareResult.PartialMatch;
            }
            else if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
                // Only this branch can return FullMatch.
                result = CompareResult.FullMatch;
            }

            // Pushing a matched result raises the results count that the first branch checks.
            this.PushResultIfMatch(searchContext, result);
            return result;
        }
    }
}
