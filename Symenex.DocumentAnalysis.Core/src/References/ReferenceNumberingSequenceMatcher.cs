/*
 * Supplies the reference numbering patterns and maps their placeholder words to comparers for the
 * inherited sequence matching. Placeholders are compared case-insensitively. Each becomes either a
 * category comparer, sometimes with a fixed text length, or one of the nested custom comparers;
 * any other word goes to the base. The custom comparers cover rules a category alone cannot
 * express: a dotted number spread over several tokens, a token that must start its line, and mixed
 * tokens whose digits and letters form exactly two blocks.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References
{
    public class ReferenceNumberingSequenceMatcher : ReferenceSequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns
        {
            get { return MicroDictionaries.Shared.ReferenceNumberingPatterns; }
        }

        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus result;
            if (string.Compare(tokenCondition.Text, "ReferenceDoubleLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Length-checked placeholders keep only two-character tokens of the category, here
                // a doubled letter such as 'aa'.
                result = new TokenComparerPlus("RepeatingLetter", false) { TextMustBeThisLength = 2 };
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new ReferenceNumberComparer();
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceDigitLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new TokenComparerPlus("MixedLettersAndDigits", false) { TextMustBeThisLength = 2 };
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceDigitsLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new DigitsAndLetterComparer();
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceDigitsAndLetters", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new DigitsAndLettersComparer();
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceRomanNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new TokenComparerPlus(false, "RomanNumeral");
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new TokenComparerPlus(false, "SingleLetter");
            }
            else if (string.Compare(tokenCondition.Text, "StartingReferenceLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The Starting forms use the same categories as the plain placeholders but also
                // require the token to open its line.
                result = new ParagraphStartComparer("SingleLetter");
            }
            else if (string.Compare(tokenCondition.Text, "StartingReferenceNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new ParagraphStartComparer("Integer");
            }
            else if (string.Compare(tokenCondition.Text, "NumberingList", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new TokenComparerPlus("NumberingList", false);
            }
            else if (string.Compare(tokenCondition.Text, "ListnumList", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new TokenComparerPlus("ListnumList", false);
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceList", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = new TokenComparerPlus("ReferenceList", false);
                // ReferenceList tokens that also carry NumberingListNotFound are rejected.
                result.AddNotCategories("NumberingListNotFound");
            }
            else
            {
                result = base.GetComparer(tokenCondition, comparerCount); // The only thing that is really special about our processing are the comparers selected.
            }
            return result;
        }

        /// <summary>
        /// Matches a dotted number, either as one token already tagged DotNumber or as an integer,
        /// dot, integer run over several tokens. Its place in that run is kept in per-search state.
        /// </summary>
        internal class ReferenceNumberComparer : CustomComparerBase
        {
            /// <summary>
            /// Index 0 checks the integer part and index 1 the dot; State.ComparerIndex selects
            /// which one is tried.
            /// </summary>
            private static readonly List<ITokenComparerPlus> DottedNumberComparers = new List<ITokenComparerPlus>
            {
                // Need to support: X.y, XXX.y, XXXX.Y, etc.
                new TokenComparerPlus(false, "Integer"),
                new TokenComparerPlus(".")
            };

            public ReferenceNumberComparer():
                base("", true)
            {
                AddCategories("DotNumber", "Integer");
            }

            public override void ReleaseResult(SearchContext searchContext)
            {
                // Resetting the index makes the next use start again on the integer comparer.
                GetState<State>(searchContext).ComparerIndex = 0;
                base.ReleaseResult(searchContext);
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                if (token == null)
                {
                    return CompareResult.NoMatch; // This comparer may not be used if this token is null!
                }

                CompareResult retValue;
                var state = GetState<State>(searchContext);
                var count = GetResultsCount(searchContext); // Note that this is the number of prior matches.
                if (count == 0)
                {
                    // A DotNumber token returns FullMatch alone, without the PartialMatch flag the
                    // split form adds.
                    if (token.HasCategory("DotNumber"))
                    {
                        retValue = CompareResult.FullMatch;
                    }
                    else
                    {
                        retValue = DottedNumberComparers[state.ComparerIndex].EqualsPlus(searchContext, token);
                        if (retValue == CompareResult.FullMatch)
                        {
                            // A full integer hit also gets PartialMatch, so the run may go on to a
                            // dot.
                            retValue = CompareResult.FullMatch | CompareResult.PartialMatch;
                        }
                    }
                }
                else
                {
                    // Alternates between the integer and the dot comparer.
                    state.ComparerIndex = state.ComparerIndex == 0 ? 1 : 0;
                    // Example '12', '.', '3': '12' is tried with index 0. The dot flips the index
                    // to 1, and '3' flips it back to 0. Each full hit is also flagged partial, so
                    // '12.3.4' can keep extending.
                    retValue = DottedNumberComparers[state.ComparerIndex].EqualsPlus(searchContext, token);
                    if (retValue == CompareResult.FullMatch)
                    {
                        retValue |= CompareResult.PartialMatch;
                        ResetLastFullMatch(searchContext);
                    }
                }
                // Recorded hits feed GetResultsCount on the next call, which is how the first
                // token is told apart from later ones.
                PushResultIfMatch(searchContext, retValue);
                return retValue;
            }

            private class State
            {
                /// <summary>
                /// Position in the integer/dot alternation, kept per search context.
                /// </summary>
                public int ComparerIndex;
            }
        }

        internal class ParagraphStartComparer : CustomComparerBase
        {
            public ParagraphStartComparer(string category):
                base(category)
            {
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var result = base.EqualsPlus(searchContext, token);
                // The token must be first on its line: a previous token on the same line number
                // rejects it, while a token with no previous token passes.
                if (result != CompareResult.NoMatch && token != null && token.Previous != null && token.Previous.LineNumber == token.LineNumber)
                {
                    result = CompareResult.NoMatch;
                }
                return result;
            }
        }

        /// <summary>
        /// Accepts a mixed token of three or more characters whose digits sit on one side of a
        /// single other character. With a leading digit the last character is dropped, otherwise
        /// the first, and the rest must parse as an Int32. '12A' and 'A12' both leave '12' and
        /// match. '1A2' leaves '1A' and fails, as does a digit part too large for Int32.
        /// </summary>
        internal class DigitsAndLetterComparer : CustomComparerBase
        {
            public DigitsAndLetterComparer():
                base("MixedLettersAndDigits")
            {
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var result = CompareResult.NoMatch;
                if (base.EqualsPlus(searchContext, token) == CompareResult.FullMatch && token.Text.Length > 2)
                {
                    var firstCharIsDigit = Char.IsDigit(token.Text[0]);
                    int number; // Dummy argument...
                    if (Int32.TryParse(token.Text.Substring(firstCharIsDigit ? 0 : 1, token.Text.Length - 1), out number))
                    {
                        result = CompareResult.FullMatch;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Accepts a mixed token of three or more characters made of exactly one digit block and
        /// one non-digit block, in either order.
        /// </summary>
        internal class DigitsAndLettersComparer : CustomComparerBase
        {
            public DigitsAndLettersComparer():
                base("MixedLettersAndDigits")
            {
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var result = CompareResult.NoMatch;
                if (base.EqualsPlus(searchContext, token) == CompareResult.FullMatch && token.Text.Length > 2)
                {
                    // Make sure that, once converted, the first char we find is either an alpha or a digit. When any
                    // intermediate character returns a different category type, count it. If the count equals one, 
                    // then success.
                    var isDigit = Char.IsDigit(token.Text[0]);
                    var count = 0;
                    // Counts switches between digit and non-digit and stops at the second. '12AB'
                    // has one switch and matches; '1A2' has two and fails.
                    for (int i = 1; i < token.Text.Length; ++i)
                    {
                        if (Char.IsDigit(token.Text[i]) != isDigit)
                        {
                            ++count;
                            if (count > 1)
                            {
                                break;
                            }
                            isDigit = !isDigit;
                        }
                    }
                    if (count == 1)
                    {
                        result = CompareResult.FullMatch;
                    }
                }
                return result;
            }
        }
    }
}
