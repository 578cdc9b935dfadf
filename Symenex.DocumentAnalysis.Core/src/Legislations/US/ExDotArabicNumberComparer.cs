/*
 * Matches the token sequence ", Ex. ( 12 )" one token per call. Each call reads how many results
 * are already pushed to the search context, checks the current token against the comparer for that
 * position, and pushes a result on a match so the next call checks the next position. The comma
 * that opens the sequence is also what the base constructor receives.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Legislations.US
{
    internal class ExDotArabicNumberComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",");

        private static readonly TokenComparerPlus ExTextComparer = new TokenComparerPlus("Ex");

        private static readonly TokenComparerPlus DotTextComparer = new TokenComparerPlus(".");

        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(");

        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")");

        /// <summary>
        /// Checks the integer inside the parentheses at count 4.
        /// </summary>
        private static readonly TokenComparerPlus ArabicNumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);

        /// <summary>
        /// Optional comes from the caller; the base receives the comma texts, the same comma that
        /// is checked at count 0.
        /// </summary>
        internal ExDotArabicNumberComparer(bool optional)
            : base(true, CommaTextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // A token that does not fit the expected position leaves NoMatch and ends the match;
            // steps 0 to 4 return PartialMatch and only the closing ")" at step 5 returns FullMatch.
            var compareResult = CompareResult.NoMatch;
            var resultsCount = GetResultsCount(searchContext);
            // Trace for ", Ex. (12)": counts 0 to 5 meet ",", "Ex", ".", "(", "12" and ")". A
            // count of 6 or more has no case and returns NoMatch.
            switch (resultsCount)
            {
                case 0:
                    if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 1:
                    if (ExTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 2:
                    // The dot must come directly after "Ex", at count 2, before the opening
                    // parenthesis at count 3.
                    if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch; ;
                    }
                    break;
                case 3:
                    if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 4:
                    if (ArabicNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 5:
                    if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.FullMatch; ;
                    }
                    break;
            }

            // The pushed result raises the count that the next call reads; a NoMatch leaves the
            // count where it was.
            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }


    }
}
