/*
 * Matches a comma, then a reference abbreviation, then numbers or reference-typed tokens, such as
 * ", s 12" or ", paras 3". Each call receives one token. The count of results already pushed to
 * the search context tells it which part to expect: the comma first, then one abbreviation, then
 * any number of further tokens. Each result is pushed so the next call advances. After the
 * abbreviation, a number-like token can end the sequence and still leave it open, and any other
 * token is judged by the reference-category comparer alone.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations
{
    internal class CommaPlusReferenceComparer : CustomComparerBase
    {
        /// <summary>
        /// The comma is the first token the sequence accepts, and its Texts are also the texts
        /// handed to the base constructor.
        /// </summary>
        private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A token passes the second step only when this comparer reports FullMatch against one of
        /// these short forms, compared ignoring case. Singular, plural and hyphenated forms are
        /// separate entries, so each form that should be accepted must be listed itself.
        /// </summary>
        private static readonly ITokenComparerPlus AnyReferencePartsTextComparer = new AnySingleTokenComparer(new List<ITokenComparerPlus>
                                                                                                              {
                                                                                                                  new TokenComparerPlus("s", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("ss", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("cl", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("cls", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("pt", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("pts", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("para", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("paras", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("subpara", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("subparas", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sch", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("schs", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("r", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("rr", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("reg", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("regs", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("art", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("arts", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("c", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("app", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("apps", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("ch", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("chs", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("div", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("divs", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-cl", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-cls", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-div", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-divs", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-para", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-paras", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-s", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("sub-ss", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("item", StringComparison.OrdinalIgnoreCase),
                                                                                                                  new TokenComparerPlus("items", StringComparison.OrdinalIgnoreCase)
                                                                                                              });

        /// <summary>
        /// Consulted only for tokens after the abbreviation that are not number-like. A token
        /// tagged with any of these three categories may continue or end the sequence, depending on
        /// the result this comparer gives.
        /// </summary>
        private static readonly TokenComparerPlus ReferenceTypedComparer = new TokenComparerPlus(false, false, true, true, "ReferenceTyped", "ReferenceList", "NumberingTyped");

        /// <summary>
        /// Number-like categories; a match here may end the sequence (FullMatch | PartialMatch).
        /// </summary>
        private static readonly ITokenComparerPlus LikeNumberComparer = new TokenComparerPlus(false, false, false, true, "Integer", "DotNumber", "HyphenatedNumber", "MixedLettersAndDigits", "MixedLettersAndDigitsHyphenated");

        /// <summary>
        /// Optional comes from the caller, while the base always receives true and the comma text.
        /// </summary>
        internal CommaPlusReferenceComparer(bool optional)
            : base(true, CommaTextComparer.Texts)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var result = CompareResult.NoMatch;
            // The pushed-result count acts as the position: 0 before anything matched, 1 after the
            // comma, and 2 or more once the abbreviation matched. For ", s 12", "," at 0 gives
            // PartialMatch, "s" at 1 gives PartialMatch, and "12" at 2 reaches the default branch.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    // Ready to start and may or may not match
                    if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }

                    break;
                // Only an abbreviation is accepted at this position. A number straight after the
                // comma, as in ", 12", leaves the result at NoMatch.
                case 1:
                    // Have already matched the comma, looking for the first reference
                    // "," + "section"
                    if (AnyReferencePartsTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }

                    break;
                // Every token from the third one on lands here. The number check and the category
                // check therefore repeat for as long as tokens keep matching, so a list such as ",
                // ss 4 5" can keep growing.
                default:
                    // Have already matched the comma and first reference, looking for more references 
                    if (LikeNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        // FullMatch | PartialMatch lets the sequence finish on the number while still
                        // allowing further tokens, such as more numbers after another comma.
                        result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                    }
                    else
                    {
                        // Whatever the category comparer returns is passed on unchanged, NoMatch
                        // included, and the push below receives that same value.
                        result = ReferenceTypedComparer.EqualsPlus(searchContext, token);
                    }
                    break;
            }

            // Pushing raises the count read by GetResultsCount on the next call. Without the push
            // the switch would stay at case 0 and never reach the abbreviation or number steps.
            PushResultIfMatch(searchContext, result);

            return result;
        }
    }
}
