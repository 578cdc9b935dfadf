/*
 * Matches the token run "at", "[", a reference number, "]", taking one token per call. The count
 * of results already pushed to the search context tells each call which part comes next. A match
 * is pushed so the next call moves on. PartialMatch keeps the run open, and only the closing
 * bracket gives FullMatch.
 */
using System;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;

namespace Symenex.DocumentAnalysis.Core.Legislations
{
    internal class AtFollowedByBracketedNumberComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus TextComparer = new TokenComparerPlus("at", StringComparison.OrdinalIgnoreCase);

        private static readonly TokenComparerPlus OpenBracketTextComparer = new TokenComparerPlus("[", StringComparison.OrdinalIgnoreCase);

        private static readonly TokenComparerPlus CloseBracketTextComparer = new TokenComparerPlus("]", StringComparison.OrdinalIgnoreCase);

        private static readonly ITokenComparerPlus LikeReferenceNumberComparer = LegislationSequenceMatcherBase.GetLikeReferenceNumberComparer(false);

        /// <summary>
        /// The base receives true and the "at" texts, and Optional comes from the caller.
        /// </summary>
        internal AtFollowedByBracketedNumberComparer(bool optional)
            : base(true, TextComparer.Texts)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var result = CompareResult.NoMatch;
            // The pushed-result count serves as the position: 0 before anything matched, 1 after
            // "at", and 2 or more after "[". For "at [ s 5 ]", "at" gives PartialMatch at 0, "["
            // gives PartialMatch at 1, and each later token reaches the default branch.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    // Ready to start and may or may not match
                    if (TextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }

                    break;
                case 1:
                    // Have already matched the word "at", looking for "["
                    // "at" + "["
                    if (OpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }

                    break;
                // A token continues the run only when the reference-number comparer returns
                // FullMatch and PartialMatch combined as one value. A closing bracket ends the
                // run, and any other token gives NoMatch.
                default:
                    // Have already matched the word "at" and "[", looking for last part "section 21" + "]"
                    if (LikeReferenceNumberComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
                    {
                        //// "at" + "[" + "section 123"
                        result = CompareResult.PartialMatch;
                    }
                    else if (CloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        //// "at" + "[" + "section 123" + "]" 
                        result = CompareResult.FullMatch;
                    }

                    break;
            }

            // Pushing raises the count that the next call switches on, so the comparer moves from
            // one part to the next.
            PushResultIfMatch(searchContext, result);

            return result;
        }
    }
}
