/*
 * Turns the NZ citation patterns into token comparers. The pattern list is the shared NZ pattern
 * set after ReplaceQuotes, and GetComparer maps each named placeholder in a pattern to a comparer,
 * passing any other name to the base class. Most placeholders become single-token lookups against
 * NZ categories. Two need multi-token logic and get the nested comparers below. BlockNameComparer
 * and ReportedCaseAdditionalPartComparer walk a token run one step per call. They keep their place
 * in per-search state or in the search context's result count, while their static sub-comparers
 * are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations.NZ
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// Citation sequence matcher for NZ patterns: the NZ-specific parts are Patterns and the
    /// GetComparer override, and the rest comes from CitationSequenceMatcherBase.
    /// </summary>
    internal class DetectNzCitationSequenceMatchers : CitationSequenceMatcherBase
    {
        #region Protected Properties

        /// <summary>
        /// Each read calls ReplaceQuotes on Shared.NzCitationPatterns again, because nothing is
        /// stored by this getter.
        /// </summary>
        protected override IEnumerable<string> Patterns
        {
            get
            {
                return SequenceMatcherBase.ReplaceQuotes(Shared.NzCitationPatterns);
            }
        }

        #endregion

        /// <summary>
        /// Placeholder names are compared ordinally, ignoring case, in the order written, so
        /// "courtname" picks the same branch as "CourtName" and the first equal name wins.
        /// comparerCount is not used here and is only handed to base.GetComparer for names this
        /// method does not list.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(
            ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;

            if (string.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // NameOfAct is the only placeholder in this method built with optional fixed to
                // false. A pattern containing it cannot match without an act name, whatever the
                // inherited Optional value is.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzLegislationNameOfAct",
                    false /* optional */, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzCourtAbbreviation",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzCourtName",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzReporterAbbreviation",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzReporterName",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // RegnalYear is looked up in the UkRegnalYear category rather than an NZ one, so
                // NZ patterns use the same regnal year dictionary as the UK.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UkRegnalYear",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzAuthorAndLegislationTitle",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "NzMaoriLandCourtName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzMaoriLandCourtName",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "BlockName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // BlockName needs a run of up to five words with an optional closing number, which
                // a single-token comparer cannot express, so it gets the nested comparer defined
                // below.
                comparer = new BlockNameComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "MixedLettersAndDigits", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This branch uses the overload whose trailing arguments are type names and adds
                // an EnforcedCategories entry that pairs MixedLettersAndDigits with Uppercase. The
                // dictionary key repeats the type name passed just above, so renaming one means
                // renaming the other.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, Optional,
                    false /* isCategorized */, false /* isSequence */, "MixedLettersAndDigits")
                    {
                        EnforcedCategories =
                            new Dictionary<string, HashSet<string>>
                            { { "MixedLettersAndDigits", new HashSet<string>(new[] { "Uppercase" }) } }
                    };
            }
            else if (string.Compare(tokenCondition.Text, "NzCity", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The NzCity placeholder reads the NzAddressPostTown category, so the towns
                // accepted here come from that address dictionary.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "NzAddressPostTown",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReportedCaseAdditionalPart", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new ReportedCaseAdditionalPartComparer(Optional);
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }

        /// <summary>
        /// Matches a block name as a short run of tokens: a capitalised first word, then
        /// capitalised words or prepositions up to MaxCapitalizedWords in total, optionally closed
        /// by an integer or letter-digit token. The running count lives in BlockNameState inside
        /// the search context, so it belongs to the search rather than to this comparer instance.
        /// </summary>
        internal class BlockNameComparer : CustomComparerBase
        {
            #region Constructor

            /// <summary>
            /// MaxCapitalizedWords is fixed at 5 for every instance, while Optional follows the
            /// value GetComparer passes in.
            /// </summary>
            internal BlockNameComparer(bool optional) :
                base("", true /* ignoreCase */)
            {
                MaxCapitalizedWords = 5;
                Optional = optional;
            }

            #endregion

            #region Overridden Methods

            /// <summary>
            /// Resets the repeat counter before the base release. Without this, the next attempt in
            /// the same search context would start from the earlier run's total and reach the cap
            /// too soon.
            /// </summary>
            public override void ReleaseResult(SearchContext searchContext)
            {
                var state = GetState<BlockNameState>(searchContext);
                state.RepeatsCount = 0;

                base.ReleaseResult(searchContext);
            }

            /// <summary>
            /// Inner comparers are described with ToString(true), so their own optional flags are
            /// left out, and this comparer's Optional is applied once at the end. The cap is added
            /// under the MCW label so it appears in the description.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                var builder = new StringBuilder(base.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, CapitalizedComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, PrepositionComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, MixedNumberComparer.ToString(true));
                GetCriteria(builder, MaxCapitalizedWords.ToString(CultureInfo.InvariantCulture), "MCW");
                return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
            }

            /// <summary>
            /// The first token must be capitalised; a preposition or number cannot start a block
            /// name. Once a result exists, capitalised words and prepositions keep the repeat
            /// going, while a number or letter-digit mix ends the run with FullMatch.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                // A null token returns NoMatch before any state is fetched or any result is
                // pushed.
                if (token == null)
                    return CompareResult.NoMatch;

                CompareResult result = CompareResult.NoMatch;

                // State is fetched per search context, so RepeatsCount carries across calls within
                // one attempt until ReleaseResult clears it.
                var state = GetState<BlockNameState>(searchContext);
                if (GetResultsCount(searchContext) > 0)
                {
                    // With the cap of 5, tokens such as "Lot" (count 1), "of" (2), "Green" (3),
                    // "Hill" (4) and "Road" (5) each give PartialMatch. A sixth such word raises
                    // the count to 6 and gives NoMatch, while "12" after any of them gives
                    // FullMatch. A token that fits none of the three comparers leaves NoMatch.
                    if (CapitalizedComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch
                     || PrepositionComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        state.RepeatsCount++;
                        // The counter is incremented before the test, so with a cap of 5 the sixth
                        // capitalised or preposition token returns NoMatch.
                        result = state.RepeatsCount > MaxCapitalizedWords ? CompareResult.NoMatch : CompareResult.PartialMatch;
                    }
                    else if (MixedNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        // FullMatch rather than PartialMatch, so the trailing number closes the
                        // name and nothing after it is consumed.
                        result = CompareResult.FullMatch;
                    }
                }
                else
                {
                    // The first token is tried against CapitalizedComparer only. It counts toward
                    // the cap, which is why five words in total are allowed, not five after the
                    // first.
                    if (CapitalizedComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        state.RepeatsCount++;
                        result = CompareResult.PartialMatch;
                    }
                }

                // The count was already raised above, so a NoMatch on the sixth word still leaves
                // RepeatsCount at 6 until ReleaseResult resets it.
                PushResultIfMatch(searchContext, result);

                return result;
            }

            #endregion

            #region Private Properties

            /// <summary>
            /// Mutable per-search data, needed because the comparer's own fields here are readonly.
            /// </summary>
            private class BlockNameState
            {
                public int RepeatsCount;
            }

            /// <summary>
            /// These three static comparers are shared by every BlockNameComparer instance, and
            /// each call hands them the caller's searchContext.
            /// </summary>
            private static readonly TokenComparerPlus MixedNumberComparer =
                new TokenComparerPlus(false /* ignoreCase */, false /* optional */,
                                      false /* isCategorized */, false /* isSequence */,
                                      "Integer", "MixedLettersAndDigits");

            private static readonly TokenComparerPlus CapitalizedComparer =
                new TokenComparerPlus(CapitalizedCategories, false /* optional */);

            private static readonly TokenComparerPlus PrepositionComparer =
                new TokenComparerPlus(false /* ignoreCase */, "Preposition",
                                      false /* optional */, false /* isCategorized */, false /* isSequence */);

            #endregion

            #region Private Fields

            /// <summary>
            /// Set only in the constructor and compared against RepeatsCount after each increment,
            /// so it is an inclusive upper bound.
            /// </summary>
            protected readonly int MaxCapitalizedWords;

            #endregion
        }

        /// <summary>
        /// Matches the tail that can follow a reported case: comma, opening bracket, year, closing
        /// bracket, an integer, then any reporter abbreviations and a closing integer. The value of
        /// GetResultsCount picks the step, so the tokens must arrive in exactly this order.
        /// </summary>
        internal class ReportedCaseAdditionalPartComparer : CustomComparerBase
        {
            #region Constructor

            /// <summary>
            /// The base receives the texts of CommaTextComparer, which is built from ",". Static
            /// fields are set up before any instance constructor runs, so that field is ready here.
            /// </summary>
            public ReportedCaseAdditionalPartComparer(bool optional)
                : base(true /* ignoreCase */, CommaTextComparer.Texts, true /* ignore incomplete */)
            {
                Optional = optional;
            }

            #endregion

            #region Overridden Methods

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var result = CompareResult.NoMatch;
                // Example: ", [1990] 2" gives PartialMatch at each of the five steps. A reporter
                // abbreviation after it keeps the run open, and "100" then ends it with FullMatch.
                // "100" directly after "2" also ends it, because the default branch does not
                // require an abbreviation first. A first token other than a comma gives NoMatch.
                switch (GetResultsCount(searchContext))
                {
                    case 0: // ,
                        if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            result = CompareResult.PartialMatch;
                        break;
                    case 1: // (
                        // Open and close brackets are checked by separate comparers, so each side
                        // accepts either of its two forms without regard to the other side.
                        if (AnyOpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            result = CompareResult.PartialMatch;
                        break;
                    case 2: // year
                        if (YearComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            result = CompareResult.PartialMatch;
                        break;
                    case 3: // )
                        if (AnyCloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            result = CompareResult.PartialMatch;
                        break;
                    // Every step up to here returns PartialMatch, so the sequence cannot end
                    // before it reaches the reporter and page part.
                    case 4: // reporter or case number of a volume
                        if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            result = CompareResult.PartialMatch;
                        break;
                    default:
                        // A complete reporter abbreviation keeps the sequence open for more
                        // tokens. A number after the fifth token finishes it as FullMatch, and any
                        // other token is a mismatch.
                        if (NzReporterAbbreviationComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
                            result = CompareResult.PartialMatch;
                        else if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                            result = CompareResult.FullMatch;
                        break;
                }

                PushResultIfMatch(searchContext, result);

                return result;
            }

            /// <summary>
            /// Criteria are appended in the same order as the switch steps, with the reporter
            /// abbreviation last, and this comparer's Optional is applied once at the end.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                var builder = new StringBuilder(base.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, CommaTextComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, AnyOpenBracketTextComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, YearComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, AnyCloseBracketTextComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, NumberComparer.ToString(true));
                builder.Append(" ");
                GetCriteria(builder, NzReporterAbbreviationComparer.ToString(true));
                return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
            }

            #endregion

            #region Private Fields

            /// <summary>
            /// Static comparers shared by all instances. NumberComparer serves both the fifth step
            /// and the closing number in the default branch.
            /// </summary>
            private static readonly TokenComparerPlus NumberComparer =
                new TokenComparerPlus(false /* ignoreCase */, "Integer",
                                      false /* optional */, false /* isCategorized */, false /* isSequence */);

            private static readonly TokenComparerPlus YearComparer =
                new TokenComparerPlus(false /* ignoreCase */, "Year",
                                      false /* optional */, false /* isCategorized */, false /* isSequence */);

            private static readonly TokenComparerPlus CommaTextComparer =
                new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, false /* optional */, false /* isSequence */);

            private static readonly TokenComparerPlus AnyOpenBracketTextComparer =
                new AnySingleTokenComparer(new List<ITokenComparerPlus>
                              {
                                  new TokenComparerPlus("(", StringComparison.OrdinalIgnoreCase,
                                            false /* optional */, false /* isSequence */),
                                  new TokenComparerPlus("[", StringComparison.OrdinalIgnoreCase,
                                      false /* optional */, false /* isSequence */)
                              });

            private static readonly TokenComparerPlus AnyCloseBracketTextComparer =
                new AnySingleTokenComparer(new List<ITokenComparerPlus>
                              {
                                  new TokenComparerPlus(")", StringComparison.OrdinalIgnoreCase,
                                                        false /* optional */, false /* isSequence */),
                                  new TokenComparerPlus("]", StringComparison.OrdinalIgnoreCase,
                                      false /* optional */, false /* isSequence */)
                              });

            private static readonly TokenComparerPlus NzReporterAbbreviationComparer =
                new TokenComparerPlus(false /* ignoreCase */, "NzReporterAbbreviation",
                                      false /* optional */, true /* isCategorized */, false /* isSequence */);

            #endregion
        }
    }
}
