/*
 * Runs business-title detection for each response document with Id 0; every other document is
 * skipped. The engine reads the document's token-text seed dictionary, and reports an error
 * message when the seeds are absent. Otherwise it runs the language-specific
 * DetectBusinessTitleMatcher over the seeds. The matches are stored on the document and also
 * registered with the response under the business-title group.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.BusinessTitle
{
    public class MicroEngineDetectBusinessTitle : AEngine
    {
        /// <summary>
        /// Holds matcher instances per analysis language, so each language reuses one matcher.
        /// </summary>
        private static readonly LocalizedObjectStore MatcherStore = new LocalizedObjectStore();

        public override EMicroEngineSeedType GetSeedType()
        {
            // Declares both token-text and token-category seeds as required inputs.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Only the document with Id 0 is analysed.
                if (document.Id == 0)
                {
                    var seeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    // This is the same TokenText seed dictionary as seeds, passed to the matcher
                    // as its second argument.
                    var fieldNames = document.Seeds
                        .GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    if ((seeds == null) || (fieldNames == null))
                    {
                        response.Messages.Add(new MicroEngineMessage
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = $"Document: {document.Name} - missing seed data"
                        });
                    }
                    else
                    {
                        // Filled in by reference by ProcessTokens and not read afterwards here.
                        var totalTextLengthAnalyzed = 0;

                        var allMatches = MatcherStore
                            .GetMatcher<DetectBusinessTitleMatcher>(preferences.AnalysisLanguage)
                            .ProcessTokens(seeds, fieldNames, ref totalTextLengthAnalyzed,
                                SpecializedTokenCategories.ExcludedFromResultsEmpty);
                        document.Matches.BusinessTitles = allMatches;
                        // Instance grouping joins results that start at the same token, so
                        // overlapping titles are reported once.
                        response.Register(allMatches, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.GrpDetectBusinessTitles].GroupNameId, Member.GetName(() => document.Matches.BusinessTitles), EResultGroupingType.InstanceChildrenNotNecessary);
                    }
                }
            }
        }
    }
}
