/*
 * Matches a reference of the form ", 12 Fed. Reg. 345" one token per call. The number of results
 * already pushed to the search context picks which of seven literal or integer checks applies to
 * the current token. A token that passes is pushed, so the next call moves one step on, while a
 * token that fails leaves NoMatch and the count unchanged.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Legislations.US
{
    internal class ArabicNumberFedRegPageComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",");

        private static readonly TokenComparerPlus FedTextComparer = new TokenComparerPlus("Fed");

        private static readonly TokenComparerPlus RegTextComparer = new TokenComparerPlus("Reg");

        /// <summary>
        /// One comparer serves both dots, at counts 3 and 5.
        /// </summary>
        private static readonly TokenComparerPlus DotTextComparer = new TokenComparerPlus(".");

        private static readonly TokenComparerPlus ArabicNumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);

        /// <summary>
        /// Built with the same arguments as ArabicNumberComparer; the two names only tell the
        /// integer at count 1 apart from the page at count 6.
        /// </summary>
        private static readonly TokenComparerPlus PageComparer = new TokenComparerPlus(false, "Integer", false, false, false);

        /// <summary>
        /// Optional comes from the caller; the base receives the comma texts, the token the
        /// sequence must start with.
        /// </summary>
        internal ArabicNumberFedRegPageComparer(bool optional)
            : base(true, CommaTextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // Steps 0 to 5 return PartialMatch to keep consuming tokens. Only the page at step 6
            // returns FullMatch, so a partial tail such as ", 12 Fed." never completes.
            var compareResult = CompareResult.NoMatch;
            var resultsCount = GetResultsCount(searchContext);
            // Trace for ", 12 Fed. Reg. 345": counts 0 to 6 meet ",", "12", "Fed", ".", "Reg", "."
            // and "345", and only "345" at count 6 returns FullMatch. A count above 6 has no case,
            // so the result stays NoMatch.
            switch (resultsCount)
            {
                case 0:
                    if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 1:
                    if (ArabicNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 2:
                    if (FedTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch; ;
                    }
                    break;
                case 3:
                    if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch; ;
                    }
                    break;

                case 4:
                    if (RegTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch;
                    }
                    break;
                case 5:
                    if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.PartialMatch; ;
                    }
                    break;
                case 6:
                    if (PageComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.FullMatch;
                    }
                    break;
            }

            // Pushing a matched token is what moves the count one step for the next call, so the
            // pushes must stay in step with the case numbers above.
            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }


    }
}
