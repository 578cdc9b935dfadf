/*
 * Supplies the agency sequence patterns and turns each condition word in them into a token
 * comparer. DepartmentAndAgency and its regional variants become category comparers over the
 * categories that DetectAgenciesMatcher assigns when it builds its triggers. State matches state
 * names that are not lowercase. CapitalizedText becomes the nested CapitalizedTextComparer, which
 * grows a run of capitalized words, prepositions and joining punctuation using per-search state.
 * Any other condition falls back to the base class, and literal pattern text is compared through
 * GetEnforcedTextComparer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Agencies
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    /// <summary>
    /// Sequence matchers used to detect government departments and agencies.
    /// </summary>
    internal class DetectAgencySequenceMatchers : SequenceMatcherBase
    {
        /// <summary>
        /// This property identifies the sequence patterns to look for.
        /// </summary>
        protected override IEnumerable<string> Patterns
        {
            // Pattern strings come from Shared and pass through ReplaceQuotes before they are
            // used.
            get { return ReplaceQuotes(Shared.DepartmentsAndAgenciesPatterns); }
        }

        /// <summary>
        /// Updates the comparer to guarantee that the goal token represents.
        /// </summary>
        /// <param name="token">Token</param>
        /// <returns>SequentialTokenPlus</returns>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            // A hyphen-like literal accepts any of the hyphen strings, so a pattern written with
            // one dash character still matches text that uses another. Any other literal compares
            // ignoring case, so 'of' matches 'Of'.
            if (StringHelper.HyphenStrings.Contains(token.Text))
            {
                return new TokenComparerPlus(true, StringHelper.HyphenStrings, false);
            }

            return new TokenComparerPlus(token.Text, StringComparison.OrdinalIgnoreCase, false, false);
        }

        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // Condition names are compared ignoring case, and the first name that matches decides
            // the comparer. DepartmentAndAgency passes false where the regional conditions pass
            // Optional.
            if (String.Compare(tokenCondition.Text, "DepartmentAndAgency", StringComparison.OrdinalIgnoreCase) == 0)
            {

                 comparer = new TokenComparerPlus(false, false, true, true, new string[] { "DepartmentAndAgencyPart" });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyCa", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartCa });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyEu", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartEu });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyUk", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartUk });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyUn", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartUn });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyUs", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartUs });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyAus", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartAus });
            }
            else if (String.Compare(tokenCondition.Text, "DepartmentAndAgencyNon", StringComparison.OrdinalIgnoreCase) == 0)
            {

                comparer = new TokenComparerPlus(false, Optional, true, true, new string[] { SpecializedTokenCategories.DepartmentAndAgencyPartNon });
            }
            else if (String.Compare(tokenCondition.Text, "State", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Accepts tokens carrying UsAddressState; the Lowercase exclusion keeps a
                // lowercase token from matching even when it has the state category.
                comparer = new TokenComparerPlus(false, SpecializedTokenCategories.UsAddressState, Optional, true, false);
                comparer.AddNotCategories("Lowercase");
            }
            else if (String.Compare(tokenCondition.Text, "CapitalizedText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new CapitalizedTextComparer(Optional);
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }
            return comparer;

        }

        #region Nested classes
        /// <summary>
        /// Extends a capitalized run one token at a time. The first token must be capitalized.
        /// After that, a capitalized word can continue or end the run, a preposition or a joining
        /// character can only continue it, and a stop word ends it. Capitalized words and
        /// prepositions count toward MaxCapitalizedWords; joining characters do not.
        /// </summary>
        internal class CapitalizedTextComparer : CustomComparerBase
        {
            /// <summary>
            /// Joining characters allowed inside a run: every hyphen string plus comma, ampersand
            /// and slash.
            /// </summary>
            private readonly HashSet<string> _allowedParts = new HashSet<string>(StringHelper.HyphenStrings) { ",", "&", "/" };

            internal CapitalizedTextComparer(bool optional)
                : base("", true)
            {
                MaxCapitalizedWords = 10;
                Optional = optional;
            }

            protected readonly int MaxCapitalizedWords;

            private static readonly TokenComparerPlus CapitalizedComparer = new TokenComparerPlus(SequenceMatcherBase.CapitalizedCategories, false);
            private static readonly TokenComparerPlus PrepositionComparer = new TokenComparerPlus(false, SpecializedTokenCategories.Preposition, false, false, false);

            /// <summary>
            /// Per-search count of the capitalized words and prepositions accepted so far, fetched
            /// through GetState.
            /// </summary>
            private class CapitalizedTextComparerState
            {
                public int RepeatsCount;
            }

            /// <summary>
            /// Zeroes the count before the base release so that the next attempt starts a fresh
            /// run.
            /// </summary>
            public override void ReleaseResult(SearchContext searchContext)
            {
                var state = GetState<CapitalizedTextComparerState>(searchContext);
                state.RepeatsCount = 0;
                base.ReleaseResult(searchContext);
            }

            /// <summary>
            /// Describes the comparer by its capitalized and preposition sub-comparers and by its
            /// word limit under the MCW label.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                var message = new StringBuilder(base.ToString(true))
                                .Append(" ");

                TokenComparer.GetCriteria(message, CapitalizedComparer.ToString(true));
                message.Append(" ");

                TokenComparer.GetCriteria(message, PrepositionComparer.ToString(true));
                TokenComparer.GetCriteria(message, MaxCapitalizedWords.ToString(CultureInfo.InvariantCulture), "MCW");

                return ApplyOptionalFormattingIfRequired(message, ignoreOptional);
            }


            /// <summary>
            /// Determines whether a token is valid given the state of the sequence matching.
            /// </summary>
            /// <param name="searchContext">Accumulated search data</param>
            /// <param name="token">Token to check</param>
            /// <returns>Yes or no</returns>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                if (token == null)
                {
                    return CompareResult.NoMatch;
                }

                if (token.HasCategory(SpecializedTokenCategories.DepartmentAndAgencyStopWord))
                {
                    return CompareResult.NoMatch; //Stop the process
                }
                var result = CompareResult.NoMatch;
                CapitalizedTextComparerState state = GetState<CapitalizedTextComparerState>(searchContext);

                // A result already recorded means this token continues a run; otherwise the token
                // must open one, and only a capitalized word can do that.
                if (GetResultsCount(searchContext) > 0)
                {
                    if (CapitalizedComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        state.RepeatsCount++;
                        result = state.RepeatsCount > MaxCapitalizedWords ? CompareResult.NoMatch : (CompareResult.FullMatch | CompareResult.PartialMatch);
                    }
                    else if (PrepositionComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        state.RepeatsCount++;
                        result = state.RepeatsCount > MaxCapitalizedWords ? CompareResult.NoMatch : CompareResult.PartialMatch;
                    }
                    else if (_allowedParts.Contains(token.Text))
                    {
                        // Joining characters leave the count unchanged, but they are refused once
                        // the limit has been passed.
                        result = state.RepeatsCount > MaxCapitalizedWords ? CompareResult.NoMatch : CompareResult.PartialMatch;
                    }
                }
                else if (CapitalizedComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    state.RepeatsCount++;
                    result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                }

                // Records the result for this step; later calls read the number of recorded
                // results to tell whether a run has already started.
                PushResultIfMatch(searchContext, result);
                return result;
            }
        }

        #endregion
    }
}
