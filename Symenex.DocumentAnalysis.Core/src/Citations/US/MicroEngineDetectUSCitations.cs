/*
 * Adapts MicroEngineDetectCitationsBase to US citations. It supplies DetectUsCitationsMatcher, the
 * citation categories and the docket-candidate category name. CategorizeCitationComponents runs
 * UsCitationCourtAndDatePatternMatcher over the seed token dictionaries.
 * RecategorizeCitationComponents turns docket-number candidates in the results into docket
 * numbers. Register stores the results on the document and with the response, and Think delegates
 * to ProcessResponse.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Citations.US.CourtAndDate;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US
{
    public class MicroEngineDetectUsCitations : MicroEngineDetectCitationsBase
    {
        private static readonly HashSet<string> CitationCategories = new HashSet<string> { "UsCitation", "NameOfCaseParty" };
        /// <summary>
        /// The same string appears as literals in RecategorizeCitationComponents, so a rename must
        /// change both.
        /// </summary>
        private static readonly string DocketNbrCandidateCategory = "UsCitationDocketNbrCandidate";

        protected override HashSet<string> GetCitationCategories()
        {
            return CitationCategories;
        }

        protected override string GetDocketNumberCandidateCategory()
        {
            return DocketNbrCandidateCategory;
        }

        /// <summary>
        /// Creates a new matcher on each call; its triggers and sequence matchers are static and
        /// shared.
        /// </summary>
        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectUsCitationsMatcher();
        }

        protected override EGroupName GroupName => EGroupName.DetectUSCitations;

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            // The document keeps the same list that is registered; the name of the CitationsUs
            // property is passed as the response key.
            document.Matches.CitationsUs = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.CitationsUs));
        }

        private void CategorizeCourtNameAndDate(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory)
        {
            // Skips the pass if either dictionary is null. The match count is needed only as a ref
            // argument and is then discarded.
            if (seedDataSortByText == null || seedDataSortByCategory == null) { return; }
            var numberOfTokensMatched = 0;

            // A fresh matcher is created on each call, so its per-instance lock and sequence
            // matcher are not reused.
            var preDetermineCitationsUsCaseSearch = new UsCitationCourtAndDatePatternMatcher();
            preDetermineCitationsUsCaseSearch.ProcessTokens(seedDataSortByText, seedDataSortByCategory, ref numberOfTokensMatched, SpecializedTokenCategories.ExcludedFromResultsEmpty);
        }

        protected override void CategorizeCitationComponents(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory)
        {
            CategorizeCourtNameAndDate(seedDataSortByText, seedDataSortByCategory);
        }

        protected override void RecategorizeCitationComponents(List<TokenResult> tokenResults)
        {
            // A null list or null entries are skipped.
            if (tokenResults == null) { return; }
            foreach (var tokenResult in tokenResults.Where(tokenResult => tokenResult != null))
            {
                // A token holding "UsCitationDocketNbrCandidate" loses that category and gains
                // "UsCitationDocketNbr", so afterwards it carries only the confirmed form.
                foreach (var sToken in tokenResult.Tokens.Where(sToken => sToken != null && sToken.HasCategory("UsCitationDocketNbrCandidate")))
                {
                    sToken.RemoveCategories("UsCitationDocketNbrCandidate");
                    sToken.AddCategories("UsCitationDocketNbr");
                }
            }
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences, true);
        }
    }
}
