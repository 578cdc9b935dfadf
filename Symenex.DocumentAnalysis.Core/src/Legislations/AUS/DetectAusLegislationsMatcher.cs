/*
 * Detects AUS legislation citations in a token stream as a PatternMatcherBase. BuildTriggers fills
 * a trigger tree from shared dictionaries of acts, court and reporter names and abbreviations,
 * regnal years and parenthetical clauses. The tree, the lock and the lazily built sequence
 * matchers sit in static fields, so every instance shares them. A found pattern goes to
 * OnPatternMatch, which keeps it only if an author and title can be found, then trims its end and
 * tags it into an Info-level TokenResult.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using MicroEngineTokenCategories = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS
{
    internal class DetectAusLegislationsMatcher : PatternMatcherBase
    {
        #region Properties

        private static readonly object Lock = new object();
        protected override object LockingObject { get { return Lock; } }

        /// <summary>
        /// The setter writes a static field, so a tree assigned through any instance is the one
        /// every instance reads.
        /// </summary>
        private static TextTreeNode _textTriggers;
        protected override TextTreeNode TextTriggers { get { return _textTriggers; } set { _textTriggers = value; } }

        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "AusLegislation" };
        /// <summary>
        /// Looked up once when the type is initialized; the AUS micro engines and the extended
        /// matcher use the same AusLegislationTreeTriggers group.
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AusLegislationTreeTriggers].GroupNameId;
        #endregion

        #region Initialization and cache version

        /// <summary>
        /// Each section builds a category set and merges dictionary entries into the shared tree.
        /// The dictionary-wide merges pass CacheVersion and a name, while the abbreviation loops
        /// merge single keys through a shorter overload.
        /// </summary>
        protected override void BuildTriggers()
        {
            // Acts
            var isCaseSensitiveCategories = new HashSet<string>
                {
                    "AusLegislationNameOfAct"
                };
            MergeTriggers(CacheVersion, "AusLegislationActs", TextTriggers, Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AusLegislationActs, isCaseSensitiveCategories, 
                true, false, true, true, true, false, EValueToList.NoList, false);

            // Court
            var courtAbbreviationCategories = new HashSet<string>
                {
                    MicroEngineTokenCategories.AusCourtAbbreviation
                };

            var courtNameCategories = new HashSet<string>
                {
                    MicroEngineTokenCategories.AusCourtName
                };

            // Courts take two passes over one dictionary: each key is merged alone as a court
            // abbreviation, then the whole AusCourtNames dictionary is merged under the court-name
            // category with EValueToList.List.
            foreach (var courtAbbreviationInDictionaryKVP in Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AusCourtNames)
            {
                MergeTriggers(TextTriggers, courtAbbreviationInDictionaryKVP.Key, courtAbbreviationCategories, true, false, true, true, true, false);
            }
            MergeTriggers(CacheVersion, "AusCourtNames", TextTriggers, Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AusCourtNames, courtNameCategories,
                true, false, true, true, true, false, EValueToList.List, false);

            // Reporter
            var reporterAbbreviationCategories = new HashSet<string>
                {
                    MicroEngineTokenCategories.AusReporterAbbreviation
                };
            var reporterNameCategories = new HashSet<string>
                {
                    MicroEngineTokenCategories.AusReporterName
                };

            // Reporters follow the same two passes, and the reporter-name merge also reads
            // AusReporterAbbreviations rather than a separate names dictionary.
            foreach (var reporterAbbreviationInDictionaryKVP in Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AusReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, reporterAbbreviationInDictionaryKVP.Key, reporterAbbreviationCategories, true, false, true, true, true, false);
            }
            MergeTriggers(CacheVersion, "AusReporterNames", TextTriggers, Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AusReporterAbbreviations, reporterNameCategories,
                true, false, true, true, true, false, EValueToList.List, false);

            // Regnal years
            var ukRegnalYearCategories = new HashSet<string>
                {
                    MicroEngineTokenCategories.UkRegnalYear,
                };
            // Regnal years and parenthetical clauses are merged with EValueToList.NoList, as the
            // acts are, unlike the court and reporter name merges.
            MergeTriggers(CacheVersion, "UkRegnalYears", TextTriggers, Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.UkRegnalYears, ukRegnalYearCategories,
                true, false, true, true, true, false, EValueToList.NoList, false);

            // Parenthetical Clauses
            var parentheticalClausesCategories = new HashSet<string>
                {
                    MicroEngineTokenCategories.AusParentheticalClause
                };
            MergeTriggers(CacheVersion, "AusParentheticalClauses", TextTriggers, Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AusParentheticalClauses, parentheticalClausesCategories,
                true, false, true, true, true, false, EValueToList.NoList, false);
        }

        private static DetectAusLegislationSequenceMatchers _matchers;
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Built on the first read and then kept in a static field, so all instances share
                // one set of sequence matchers.
                return _matchers ?? (_matchers = new DetectAusLegislationSequenceMatchers());
            }
        }

        protected override SearchCriteria SearchCriteria { get { return new SearchCriteria(); } }
        protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }
        protected override string GroupNameId { get { return GrpName; } }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult returnValue = null;

            var matchers = searchResults.GetSequenceMatchers();
            // Works on a copy of the match, so tokens trimmed later are removed from this list and
            // not from searchResults.Match.
            var list = new List<ISequentialToken>(searchResults.Match);
            // If no author and title are found, returnValue stays null and the match yields no
            // result.
            if (DetectLegislationsMatcher.TryToFindAuthorAndTitle(matchers, list, MicroEngineTokenCategories.AusAuthorAndLegislationTitle))
            {
                // Trimming comes before AddCategory, so tokens dropped from the end never receive
                // the AusLegislation category.
                DetectLegislationsMatcher.RemoveUnnecessaryTokenFromTheEnd(list, matchers);
                list.AddCategory(MatcherCategories);

                returnValue = new TokenResult(new List<IToken>(list), GroupNameId, null, null, TokenResultSeverity.Info);
            }
            return returnValue;
        }
        #endregion

        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            // The base selection runs first, and categoryId is passed by ref, so the case-name
            // helper starts from the value the base call left. The last call then adds tokens
            // whose text is "(".
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
            DetectLegislationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", null, tokens);
        }
    }
}
