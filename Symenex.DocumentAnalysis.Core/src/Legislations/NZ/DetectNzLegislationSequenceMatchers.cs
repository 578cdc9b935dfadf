/*
 * Supplies the New Zealand legislation patterns and turns each named condition token in them into
 * a comparer, passing any name it does not handle to the base class. Two conditions get comparers
 * nested here: a block name, made of capitalized words and prepositions ending in a number, and
 * the tail of a reported case, made of a comma, a bracketed year, a number, a reporter
 * abbreviation and a number. Both nested comparers keep their progress in the SearchContext. Each
 * call records its result through PushResultIfMatch, and the next call reads GetResultsCount to
 * learn which step it is on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.NZ
{
    // <RULE> RULE1080: Detect New Zealand Legislations </RULE>
    /// <summary>
    /// This is a collection of sequence matchers (patterns) to be used in searching for a hierarchial
    /// acts of legislation within a document.
    /// </summary>
    /// <remarks>It is used by the class, <see cref="DetectNzLegislationsMatcher"/>.</remarks>
    internal class DetectNzLegislationSequenceMatchers : LegislationSequenceMatcherBase
    {
        #region Overriding SequenceMatcherBase.Pattern
        /// <summary>
        /// These are the sequence matcher condition strings, which are made up of tokens delimited by the space characters.
        /// The tokens make up the condition (or simple) sequence components, of which 1-n (0-n including optional) can exist
        /// to make up a pattern that is to be tested/compared against a sequence list of tokens.
        /// </summary>
        protected override IEnumerable<string> Patterns => ReplaceQuotes(NaturalLanguageProcessor.MicroDictionaries.Shared.NzLegislationPatterns);
        /// <summary>
        /// Condition names are compared without regard to case. Most of them map to a dictionary
        /// group id that DetectNzLegislationsMatcher builds triggers for. For example, NzCity is
        /// looked up under NzAddressPostTown, not under its own name. NameOfAct passes false where
        /// the other branches pass Optional, so its comparer never takes this object's Optional
        /// value.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // AuthorAndLegislationTitle maps to NzAuthorAndLegislationTitle, the id that
            // DetectNzLegislationsMatcher.OnPatternMatch later searches for. MixedLettersAndDigits
            // sets EnforcedCategories, pairing that category with Uppercase.
            if (string.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzLegislationNameOfAct", false, true, false);
            else if (string.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzCourtAbbreviation", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzCourtName", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzReporterAbbreviation", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzReporterName", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzAuthorAndLegislationTitle", Optional, false, false);
            else if (string.Compare(tokenCondition.Text, "NzMaoriLandCourtName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "NzMaoriLandCourtName", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "BlockName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new BlockNameComparer(Optional);
            else if (string.Equals(tokenCondition.Text, "MixedLettersAndDigits", StringComparison.OrdinalIgnoreCase))
                comparer = new TokenComparerPlus(false, Optional, false, false, "MixedLettersAndDigits")
                {
                    EnforcedCategories = new Dictionary<string, HashSet<string>>()
                    {
                        ["MixedLettersAndDigits"] = new HashSet<string> { "Uppercase" }
                    }
                };
            else if (string.Equals(tokenCondition.Text, "NzCity", StringComparison.OrdinalIgnoreCase))
                comparer = new TokenComparerPlus(false, "NzAddressPostTown", Optional, true, false);
            else if (string.Equals(tokenCondition.Text, "ReportedCaseAdditionalPart", StringComparison.OrdinalIgnoreCase))
                comparer = new ReportedCaseAdditionalPartComparer(Optional);
            else
                comparer = base.GetComparer(tokenCondition, comparerCount);
            // Names not matched above come back from base.GetComparer, so patterns can still use
            // the base class's own condition tokens.
            return comparer;
        }
        #endregion Overriding SequenceMatcherBase.Pattern

        // <RULE> RULE1081: Detect New Zealand Legislations Comparers </RULE>
        #region Comparers
        internal class BlockNameComparer : CustomComparerBase
        {
            /// <summary>
            /// These three comparers are static and shared by every BlockNameComparer. The count
            /// for a run lives in BlockNameState, not here.
            /// </summary>
            private static readonly TokenComparerPlus MixedNumberComparer = new TokenComparerPlus(false, false, false, false, "Integer", "MixedLettersAndDigits");
            private static readonly TokenComparerPlus CapitalizedComparer = new TokenComparerPlus(SequenceMatcherBase.CapitalizedCategories, false);
            private static readonly TokenComparerPlus PrepositionComparer = new TokenComparerPlus(false, "Preposition", false, false, false);

            /// <summary>
            /// This is the most words, capitalized or preposition, allowed before the number. The
            /// constructor sets it to 5, and the first word counts toward it.
            /// </summary>
            protected readonly int MaxCapitalizedWords;

            internal BlockNameComparer(bool optional)
                : base("", true)
            {
                MaxCapitalizedWords = 5;

                Optional = optional;
            }
            /// <summary>
            /// Clears the word count kept in this search context before the base release, so a
            /// later run in the same context starts from zero. EqualsPlus never resets the count
            /// itself.
            /// </summary>
            public override void ReleaseResult(SearchContext searchContext)
            {
                BlockNameState state = GetState<BlockNameState>(searchContext);
                state.RepeatsCount = 0;
                base.ReleaseResult(searchContext);
            }
            /// <summary>
            /// Fetched per SearchContext through GetState, so separate contexts keep separate
            /// counts.
            /// </summary>
            private class BlockNameState
            {
                public int RepeatsCount;
            }

            /// <summary>
            /// The result is the base text followed by the criteria of the capitalized, preposition
            /// and number comparers and by the word limit tagged MCW. Every part is written with
            /// true, and only the final ApplyOptionalFormattingIfRequired call uses ignoreOptional.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                var sb = new StringBuilder(base.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, CapitalizedComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, PrepositionComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, MixedNumberComparer.ToString(true));
                TokenComparer.GetCriteria(sb, this.MaxCapitalizedWords.ToString(CultureInfo.InvariantCulture), "MCW");
                return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
            }
            /// <summary>
            /// Only a capitalized word can start a block: with no results recorded yet, a
            /// preposition or a number gives NoMatch. After that, each capitalized word or
            /// preposition raises RepeatsCount and stays PartialMatch while the count is at most
            /// MaxCapitalizedWords, and a number gives FullMatch. Trace for a capitalized word, a
            /// preposition, a capitalized word and then 12: the counts go 1, 2, 3, and 12 gives
            /// FullMatch. Six words in a row give NoMatch on the sixth, whose count is 6. A token
            /// that passes the word test is counted as a word, even if it would also pass the
            /// number test.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                // A null token returns before anything is recorded, so the step count stays
                // unchanged.
                if (token == null)
                    return CompareResult.NoMatch;
                var compareResult = CompareResult.NoMatch;
                var state = this.GetState<BlockNameState>(searchContext);
                if (GetResultsCount(searchContext) > 0)
                {
                    if (CapitalizedComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch || PrepositionComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        state.RepeatsCount++;
                        // Words only keep the match open. A number after them is what gives
                        // FullMatch.
                        compareResult = state.RepeatsCount > MaxCapitalizedWords ? CompareResult.NoMatch : CompareResult.PartialMatch;
                    }
                    else if (MixedNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        compareResult = CompareResult.FullMatch;
                    }
                }
                else if (CapitalizedComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    state.RepeatsCount++;
                    compareResult = CompareResult.PartialMatch;
                }
                // The next call's GetResultsCount reads what is recorded here, which is how this
                // method tells whether a block has started.
                PushResultIfMatch(searchContext, compareResult);
                return compareResult;
            }
        }



        /// <summary>
        /// Matches the tail of a reported-case reference as a fixed run of steps. The number of
        /// results recorded in the search context chooses the step: a comma, an opening bracket, a
        /// year, a closing bracket, a number, then reporter abbreviation tokens until a final
        /// number gives FullMatch.
        /// </summary>
        internal class ReportedCaseAdditionalPartComparer : CustomComparerBase
        {
            private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
            private static readonly TokenComparerPlus YearComparer = new TokenComparerPlus(false, "Year", false, false, false);
            private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, false, false);
            /// <summary>
            /// The opening step accepts ( or [, and the closing step separately accepts ) or ].
            /// Each bracket is checked on its own.
            /// </summary>
            private static readonly TokenComparerPlus AnyOpenBracketTextComparer = new AnySingleTokenComparer(new List<ITokenComparerPlus>
            {
                new TokenComparerPlus("(", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("[", StringComparison.OrdinalIgnoreCase, false, false)
            }, false);
            private static readonly TokenComparerPlus AnyCloseBracketTextComparer = new AnySingleTokenComparer(new List<ITokenComparerPlus>
            {
                new TokenComparerPlus(")", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("]", StringComparison.OrdinalIgnoreCase, false, false)
            }, false);
            /// <summary>
            /// Uses the same group id as the ReporterAbbreviation condition in GetComparer, whose
            /// triggers DetectNzLegislationsMatcher builds.
            /// </summary>
            private static readonly TokenComparerPlus NzReporterAbbreviationComparer = new TokenComparerPlus(false, "NzReporterAbbreviation", false, true, false);


            /// <summary>
            /// The base receives the comma comparer's texts, and the comma is also what step 0
            /// requires.
            /// </summary>
            public ReportedCaseAdditionalPartComparer(bool optional)
                : base(true, CommaTextComparer.Texts, true)
            {
                Optional = optional;
            }
            /// <summary>
            /// Trace for , ( 2005 ) 3, then abbreviation tokens, then 45. Counts 0 to 4 take the
            /// comma, the bracket, the year, the bracket and 3 as PartialMatch. From count 5 a
            /// completed abbreviation keeps PartialMatch, and 45 gives FullMatch. A number at count
            /// 5 or later ends the match even when no abbreviation came before it. A token that
            /// fails its step gives NoMatch.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var compareResult = CompareResult.NoMatch;
                // The count of results already recorded is the index of the step this token must
                // satisfy.
                switch (GetResultsCount(searchContext))
                {
                    case 0:
                        if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            compareResult = CompareResult.PartialMatch;
                        break;
                    case 1:
                        if (AnyOpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            compareResult = CompareResult.PartialMatch;
                        break;
                    case 2:
                        if (YearComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            compareResult = CompareResult.PartialMatch;
                        break;
                    case 3:
                        if (AnyCloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            compareResult = CompareResult.PartialMatch;
                        break;
                    case 4:
                        if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            compareResult = CompareResult.PartialMatch;
                        break;
                    default:
                        // The reporter abbreviation, a sequence comparer, is tested for
                        // FullMatch | PartialMatch, not FullMatch alone. It completes this step only
                        // once the whole abbreviation has been read.
                        if (NzReporterAbbreviationComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
                            compareResult = CompareResult.PartialMatch;
                        else if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            compareResult = CompareResult.FullMatch;
                        break;
                }
                // Recording a match moves GetResultsCount on, so the following token is tested
                // against the next step.
                PushResultIfMatch(searchContext, compareResult);
                return compareResult;
            }
            /// <summary>
            /// Lists the criteria of every step in the order EqualsPlus applies them. Only the
            /// final formatting uses ignoreOptional.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                var sb = new StringBuilder(base.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, CommaTextComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, AnyOpenBracketTextComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, YearComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, AnyCloseBracketTextComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, NumberComparer.ToString(true));
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, NzReporterAbbreviationComparer.ToString(true));
                return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
            }
        }
        #endregion Comparers
    }
}
