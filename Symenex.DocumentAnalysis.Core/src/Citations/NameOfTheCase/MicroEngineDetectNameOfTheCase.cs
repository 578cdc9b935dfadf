/*
 * Runs two detection passes over the document with Id 0 of a micro-engine response: docket numbers
 * first, then case names followed by party-name marking. Both passes read the same two seed
 * dictionaries, one keyed by token text and one by token category, which match the seed types this
 * engine reports from GetSeedType. Docket candidates are stored on the document's matches. The
 * case-name matcher comes from a static store, selected by the analysis language in the
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber;

namespace Symenex.DocumentAnalysis.Core.Citations.NameOfTheCase
{
    public class MicroEngineDetectNameOfTheCase : AEngine
    {
        private static readonly LocalizedObjectStore MatcherStore = new LocalizedObjectStore();
        
        public override EMicroEngineSeedType GetSeedType()
        {
            // Both flags are combined so that both the text-keyed and the category-keyed seed
            // dictionaries read in Think are requested.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in ((MicroEngineResponse<SequentialTokenPlus>)response).Documents)
            {
                // Only the document with Id 0 is processed; every other document is skipped.
                if (document.Id != 0)
                {
                    continue;
                }

                Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                // If either dictionary is missing, an error message naming the document is added
                // to the response and neither matcher runs for it.
                if (sortedTokensByText == null || sortedTokensByCategory == null)
                {
                    ((MicroEngineResponse<SequentialTokenPlus>)response).Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Error,
                        Message = String.Format("Document: {0} - missing seed data", document.Name)
                    });
                }
                else
                {
                    // categoryId is passed by ref, so each matcher may advance it.
                    Int32 categoryId = 0;
                    UsCitationDocketNumberPatternMatcher docketPatternMatcher = new UsCitationDocketNumberPatternMatcher();
                    
                    // process the docket numbers
                    document.Matches.DocketNumberCandidates = docketPatternMatcher.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref categoryId, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    
                    // Reset so the case-name pass starts numbering from zero again, whatever value
                    // the docket pass left behind.
                    categoryId = 0;
                    DetectCitationNameOfTheCaseMatcher nameOfTheCaseMatcher =
                        MatcherStore.GetMatcher<DetectCitationNameOfTheCaseMatcher>(preferences.AnalysisLanguage);
                    nameOfTheCaseMatcher.ProcessTokens(sortedTokensByText, sortedTokensByCategory,
                        ref categoryId, SpecializedTokenCategories.ExcludedFromCaseNameResults);

                    // Party names are marked over all tokens of the document, cast to
                    // ISequentialTokenPlus, not only over the matched ones.
                    nameOfTheCaseMatcher.MarkPartyNames(document.Tokens.ConvertAll(x => (ISequentialTokenPlus)x).ToList());
                }
            }
        }
    }
}
