/*
 * Finds Ca legislation references in two stages. First it builds a text-trigger tree from the
 * shared act, court, reporter and regnal-year lists, then it runs
 * DetectCaLegislationSequenceMatchers over the tokens those triggers mark. The trigger tree and
 * the sequence matcher are held in static fields, so all instances share them, and the base
 * receives Lock as its locking object. A candidate becomes a result only when an author and title
 * are found in it. Its tokens are then trimmed at the end, tagged CaLegislation and returned under
 * the DetectCaLegislations group id.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.CA
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectCaLegislationsMatcher : PatternMatcherBase
    {
        private static readonly object Lock = new object();
        private static readonly HashSet<string> MatchCategories = new HashSet<string>{ "CaLegislation" } ;
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.DetectCaLegislations].GroupNameId;

        private static TextTreeNode _textTriggers;
        private static DetectCaLegislationSequenceMatchers _matchers;

        protected override object LockingObject => Lock;
        protected override TextTreeNode TextTriggers { get { return _textTriggers; } set { _textTriggers = value; } }

        protected override void BuildTriggers()
        {
            // Every act in the shared list is merged under the single trigger
            // CaLegislationNameOfAct.
            const string regexTrigger = "CaLegislationNameOfAct";
            var regexTriggers = new HashSet<string> { regexTrigger };
            MergeTriggers(CacheVersion, "CaLegislationActs", TextTriggers, Shared.CaLegislationActs, regexTriggers, true, false);

            const string courtAbbreviationTrigger = "CaCourtAbbreviation";
            const string courtNameTrigger = "CaCourtName";
            var courtAbbreviationTriggers = new HashSet<string> { courtAbbreviationTrigger };
            var courtNameTriggers = new HashSet<string> { courtNameTrigger };
            // Each key of the court-name dictionary becomes a CaCourtAbbreviation trigger, while
            // the call below merges the values, chosen through EValueToList.Values, as CaCourtName
            // triggers.
            foreach (var courtName in Shared.CaCourtNames)
            {
                MergeTriggers(TextTriggers, courtName.Key, courtAbbreviationTriggers);
            }
            MergeTriggers(CacheVersion, "CaCourtNames", TextTriggers, Shared.CaCourtNames, courtNameTriggers, true, false, true, true, true, false, EValueToList.Values, false);

            const string reporterAbbreviationTrigger = "CaReporterAbbreviation";
            const string reporterNameTrigger = "CaReporterName";
            var reporterAbbreviationTriggers = new HashSet<string> { reporterAbbreviationTrigger };
            var reporterNameTriggers = new HashSet<string> { reporterNameTrigger };
            // The reporter dictionary is handled the same way: its keys become
            // CaReporterAbbreviation triggers and its values are merged under CaReporterName.
            foreach (var reporterAbbreviation in Shared.CaReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, reporterAbbreviation.Key, reporterAbbreviationTriggers);
            }
            MergeTriggers(CacheVersion, "CaReporterNames", TextTriggers, Shared.CaReporterAbbreviations, reporterNameTriggers, true, false, true, true, true, false, EValueToList.Values, false);

            // Regnal years use the Uk list and the UkRegnalYear trigger name.
            const string regnalYearTrigger = "UkRegnalYear";
            var regnalYearTriggers = new HashSet<string> { regnalYearTrigger };
            MergeTriggers(CacheVersion, "UkRegnalYears", TextTriggers, Shared.UkRegnalYears, regnalYearTriggers, true, false);
        }

        /// <summary>
        /// Created on first use and then kept in the static field for every instance.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new DetectCaLegislationSequenceMatchers());

        /// <summary>
        /// A new SearchCriteria is built on each access.
        /// </summary>
        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, null);

        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override string GroupNameId => GrpName;

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult tokenResult = null;
            var matchers = searchResults.GetSequenceMatchers();
            // The match is copied into a new list, so the trimming below does not change
            // searchResults.Match.
            var tokens = new List<ISequentialToken>(searchResults.Match.AsReadOnly());
            // When no author and title are found, null is returned and the candidate is dropped.
            if (DetectLegislationsMatcher.TryToFindAuthorAndTitle(matchers, tokens, "CaAuthorAndLegislationTitle"))
            {
                DetectLegislationsMatcher.RemoveUnnecessaryTokenFromTheEnd(tokens, matchers);
                Token.AddCategory(tokens, MatcherCategories);
                tokenResult = new TokenResult(new List<IToken>(tokens), GroupNameId);
            }
            return tokenResult;
        }

        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            // The base fills the list first, then the legislation-name extension and the helper
            // call for "(" add to that same list.
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
            DetectLegislationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", null, tokens);
        }
    }
}
