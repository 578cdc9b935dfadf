/*
 * Finds UK legislation citations in tokenised text and tags them as UkLegislation in the
 * Legislations group. BuildTriggers fills one static text-trigger tree with act names, court names
 * and abbreviations, reporter names and abbreviations, and regnal years. Each entry is tagged with
 * the category that DetectUkLegislationSequenceMatchers checks for. When the shared patterns
 * match, OnPatternMatch accepts the sequence only if an author and title can be found. It then
 * trims the tail and returns the tokens as one result. All instances share the trigger tree and
 * the sequence matcher through static fields, and Lock is handed to the base class as
 * LockingObject.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using CategoryLibrary = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectUkLegislationsMatcher : PatternMatcherBase
    {
        private static readonly object Lock = new object();

        private static readonly HashSet<string> MatchCategories = new HashSet<string>
            {
                CategoryLibrary.UkLegislation
            };
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.Legislations].GroupNameId;

        /// <summary>
        /// Static, so triggers built by one instance are seen by every instance.
        /// </summary>
        private static TextTreeNode _textTriggers;

        /// <summary>
        /// Created on first access through SequenceMatchers and reused after that.
        /// </summary>
        private static DetectUkLegislationSequenceMatchers _matchers;
        protected override object LockingObject => Lock;

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            HashSet<string> textCategories =
                new HashSet<string>
                {
                    "UkLegislationNameOfAct"
                };

            // The literal "UkLegislationNameOfAct" must match the category the NameOfAct comparer
            // looks for. This overload takes a cache name and CacheVersion, and EValueToList.First
            // selects which entries become triggers.
            MergeTriggers(CacheVersion, "UkLegislationActs", TextTriggers, Shared.UkLegislationActs, textCategories, true, false,
                true, keyOrValue: EValueToList.First);

            HashSet<string> textCategories2 =
                new HashSet<string>
                {
                    CategoryLibrary.UkCourtAbbreviation
                };
            HashSet<string> textCategories3 =
                new HashSet<string>
                {
                    CategoryLibrary.UkCourtName
                };

            // Each court entry adds two triggers: the key tagged as a court abbreviation and the
            // value tagged as a court name.
            foreach (KeyValuePair<string, string> item in Shared.UkCourtNames)
            {
                MergeTriggers(TextTriggers, item.Key, textCategories2, true, false, true, true);
                MergeTriggers(TextTriggers, item.Value, textCategories3, true, false, true, true);
            }

            HashSet<string> textCategories4 =
                new HashSet<string>
                {
                    CategoryLibrary.UkReporterAbbreviation
                };
            HashSet<string> textCategories5 =
                new HashSet<string>
                {
                    CategoryLibrary.UkReporterName
                };
            // Abbreviations come from the dictionary keys, one trigger each, while the names come
            // from its HashSet values through the cached overload with EValueToList.Last.
            foreach (KeyValuePair<string, HashSet<string>> item in Shared.UkReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, item.Key, textCategories4, true, false, true, true);
            }
            MergeTriggers(CacheVersion, "UkReporterNames", TextTriggers, Shared.UkReporterAbbreviations, textCategories5, true, false,
                true, keyOrValue: EValueToList.Last);

            HashSet<string> textCategories6 =
                new HashSet<string>
                {
                    CategoryLibrary.UkRegnalYear
                };

            MergeTriggers(CacheVersion, "UkRegnalYears", TextTriggers, Shared.UkRegnalYears, textCategories6, true, false,
                true, keyOrValue: EValueToList.First);
        }

        protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new DetectUkLegislationSequenceMatchers());

        /// <summary>
        /// A new, default SearchCriteria is built on every access.
        /// </summary>
        protected override SearchCriteria SearchCriteria => new SearchCriteria();

        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override string GroupNameId => GrpName;

        /// <summary>
        /// Returns null when no author and title are found, so the match is dropped.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult result = null;
            List<TokenSequenceMatcherPlus> sequenceMatches = searchResults.GetSequenceMatchers();
            // Works on a copy of the match, so trimming tokens below does not change
            // searchResults.Match.
            List<ISequentialToken> tokens = new List<ISequentialToken>(searchResults.Match);
            if (DetectLegislationsMatcher.TryToFindAuthorAndTitle(sequenceMatches, tokens, "UkAuthorAndLegislationTitle"))
            {
                DetectLegislationsMatcher.RemoveUnnecessaryTokenFromTheEnd(tokens, sequenceMatches);
                // Tags the kept tokens with UkLegislation before they are wrapped in a result.
                Token.AddCategory(tokens, MatcherCategories);
                result = new TokenResult(new List<IToken>(tokens), GroupNameId);
            }
            return result;
        }

        /// <summary>
        /// After the base selection, adds tokens from legislation names of cases and every token
        /// whose text is "(", the first token of a StatutoryNumberAdditional group.
        /// </summary>
        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
            DetectLegislationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", null, tokens);
        }
    }
}
