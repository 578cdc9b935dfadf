/*
 * Finds New Zealand legislation references. BuildTriggers loads the shared dictionaries into one
 * static trigger tree, tagging each entry with a group id that a condition in
 * DetectNzLegislationSequenceMatchers looks up, and SequenceMatchers supplies those patterns.
 * OnPatternMatch receives each pattern match and keeps it only when an author and title can be
 * found. It then trims trailing tokens, tags them NzLegislation and returns them under the NZ
 * legislation references group name. PopulateTokensToProcess widens the set of tokens considered
 * before matching.
 */
using System.Collections.Generic;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.NZ
{
    /// <summary>
    ///     This is the Primary Matching class that finds and creates the New Zealand legislation patterns in a document.
    /// </summary>
    // <RULE> RULE1082: Detect New Zealand Acts Of Legislations </RULE>
    internal class DetectNzLegislationsMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Lock and the trigger tree are static, so every instance of this matcher shares them.
        /// Lock is what LockingObject returns.
        /// </summary>
        private static readonly object Lock = new object();
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "NzLegislation" };
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationReferencesNz].GroupNameId;

        #region Public Properties And Methods
        protected override object LockingObject => Lock;

        /// <summary>
        /// This backing field is static, so triggers built once are kept for all instances.
        /// </summary>
        private static TextTreeNode _textTriggers;
        protected override TextTreeNode TextTriggers { get { return _textTriggers; } set { _textTriggers = value; } }

        protected override void BuildTriggers()
        {
            // NzLegislationNameOfAct is the id that the NameOfAct condition looks up in
            // DetectNzLegislationSequenceMatchers.GetComparer.
            var groupIds = new HashSet<string> { "NzLegislationNameOfAct" };
            MergeTriggers(CacheVersion, "NzLegislationActs", TextTriggers, NaturalLanguageProcessor.MicroDictionaries.Shared.NzLegislationActs, groupIds, true);

            var groupIds1 = new HashSet<string> { "NzCourtAbbreviation" };
            var groupIds2 = new HashSet<string> { "NzCourtName" };
            // Each court key is merged on its own under NzCourtAbbreviation. The whole dictionary
            // is then merged again under NzCourtName with EValueToList.GroupNameId, and the
            // reporter dictionary below is loaded the same way for its two ids.
            foreach (var pair in NaturalLanguageProcessor.MicroDictionaries.Shared.NzCourtNames)
            {
                MergeTriggers(TextTriggers, pair.Key, groupIds1, true);
            }
            MergeTriggers(CacheVersion, "NzCourtNames", TextTriggers, NaturalLanguageProcessor.MicroDictionaries.Shared.NzCourtNames, groupIds2, true, false, true, true, true, false, EValueToList.GroupNameId);

            var groupIds3 = new HashSet<string> { "NzReporterAbbreviation" };
            var groupIds4 = new HashSet<string> { "NzReporterName" };
            foreach (var pair in NaturalLanguageProcessor.MicroDictionaries.Shared.NzReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, pair.Key, groupIds3, true);
            }
            MergeTriggers(CacheVersion, "NzReporterNames", TextTriggers, NaturalLanguageProcessor.MicroDictionaries.Shared.NzReporterAbbreviations, groupIds4, true, false, true, true, true, false, EValueToList.GroupNameId);



            // The RegnalYear condition looks up UkRegnalYear in both the Canadian and the New
            // Zealand comparers.
            var groupIds5 = new HashSet<string> { "UkRegnalYear" };
            MergeTriggers(CacheVersion, "UkRegnalYears", TextTriggers, NaturalLanguageProcessor.MicroDictionaries.Shared.UkRegnalYears, groupIds5, true);

            var groupIds6 = new HashSet<string> { "NzMaoriLandCourtName" };
            MergeTriggers(CacheVersion, "NzMaoriLandCourtNames", TextTriggers, NaturalLanguageProcessor.MicroDictionaries.Shared.NzMaoriLandCourtNames, groupIds6, true);

            // Stored under NzAddressPostTown because the NzCity condition in GetComparer looks up
            // that id.
            var groupIds7 = new HashSet<string> { "NzAddressPostTown" };
            MergeTriggers(CacheVersion, "NzAddressCities", Triggers, NaturalLanguageProcessor.MicroDictionaries.Shared.NzAddressCities, groupIds7, true);

        }

        /// <summary>
        /// Created on first access and kept in a static field, so all instances share one set of
        /// patterns.
        /// </summary>
        private static DetectNzLegislationSequenceMatchers _matchers;
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                if (_matchers == null)
                    _matchers = new DetectNzLegislationSequenceMatchers();
                return _matchers;
            }
        }
        /// <summary>
        /// Each read returns a new SearchCriteria.
        /// </summary>
        protected override SearchCriteria SearchCriteria => new SearchCriteria();
        protected override HashSet<string> MatcherCategories => MatchCategories;
        protected override string GroupNameId => GrpName;
        #endregion Public Properties And Methods

        #region OnPatternMatch(), PopulateTokensToProcess() and Constructor()

        /// <summary>
        /// Returns null, meaning no result, unless TryToFindAuthorAndTitle succeeds for
        /// NzAuthorAndLegislationTitle, the id used by the AuthorAndLegislationTitle condition. The
        /// tokens are first copied into a new list, so trimming the end leaves searchResults.Match
        /// unchanged.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult result = null;
            var matchers = searchResults.GetSequenceMatchers();
            var matchTokens = new List<ISequentialToken>(searchResults.Match);



            if (DetectLegislationsMatcher.TryToFindAuthorAndTitle(matchers, matchTokens, "NzAuthorAndLegislationTitle"))
            {
                DetectLegislationsMatcher.RemoveUnnecessaryTokenFromTheEnd(matchTokens, matchers);

                Token.AddCategory(matchTokens, this.MatcherCategories);
                result = new TokenResult(new List<IToken>(matchTokens), this.GroupNameId);
            }
            return result;
        }

        /// <summary>
        /// The base tokens come first. Legislation names of cases are added next, and then tokens
        /// with the text ( taken from sortedTokensByText.
        /// </summary>
        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);

            DetectLegislationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", null, tokens);
        }



        #endregion OnPatternMatch() , PopulateTokensToProcess() and Constructor()
    }
}
