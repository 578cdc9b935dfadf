/*
 * Matches a parenthesised group that closes right after a year, such as "(2012)". The first call
 * needs "(", and later calls accept any token until ")". The closing bracket ends the group with
 * FullMatch only when the token before it is tagged as a year. Each result is pushed, and the
 * pushed count tells later calls that "(" has been seen.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations
{
    internal class PublicationInfoComparer : TokenComparerPlus
    {
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", System.StringComparison.OrdinalIgnoreCase);

        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Selection criteria built with ")" in their set. They are handed out only once the
        /// opening parenthesis has matched.
        /// </summary>
        private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria((HashSet<string>)null, true, true, new HashSet<string> { ")" });

        /// <summary>
        /// Returns null before anything has matched, so the criteria apply only inside an opened
        /// group.
        /// </summary>
        public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
        {
            return GetResultsCount(searchContext) > 0 ? TokenSelectCriteria : null;
        }

        /// <summary>
        /// The base receives false, the caller's optional flag, true and true.
        /// </summary>
        public PublicationInfoComparer(bool optional)
            : base(false,  optional, true, true)
        { }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            // A token that follows a sentence break is rejected, unless the previous token's text
            // is ":". The exception lets the group continue across a break caused by a colon.
            var previousToken = token.Previous;
            if (previousToken != null && previousToken.SentenceNumber != token.SentenceNumber && previousToken.Text != ":")
            {
                return CompareResult.NoMatch;
            }
            
            var result = CompareResult.NoMatch;

            // With no result pushed yet, only "(" can start the group. Any other token gives
            // NoMatch.
            if (GetResultsCount(searchContext) == 0)
            {
                // "("
                if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    result = CompareResult.PartialMatch;
                }
            }
            else
            {
                // For "(" "2012" ")", the token before ")" carries the Year category and gives
                // FullMatch. For "(" "ed" ")", the result is NoMatch.
                if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    // "(" + "2012" + ") "
                    if (previousToken != null && previousToken.HasCategory("Year"))
                    {
                        result = CompareResult.FullMatch;
                    }
                    else
                    {
                        result = CompareResult.NoMatch;
                    }
                }
                else
                {
                    // Any other token inside the open group keeps it partial, so content of any
                    // length is accepted until ")".
                    result = CompareResult.PartialMatch;
                }
            }

            PushResultIfMatch(searchContext, result);

            return result;
        }
    }
}
