/*
 * Finds world-language mentions in the primary document and registers them under the
 * world-language group. Think skips documents whose Id is not 0 and reads the token-text seed
 * dictionary. If that dictionary is null, it adds an error message and moves on. Otherwise it gets
 * a DetectWorldLanguageMatcher for the analysis language from a shared static store and runs it
 * over the seeds. It then stores the results on the document and registers them with the response.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Languages
{
    public class MicroEngineDetectWorldLanguages : AEngine
    {
        /// <summary>
        /// One store shared by all instances of this engine, queried by analysis language in Think.
        /// </summary>
        private static readonly LocalizedObjectStore MatcherStore =
            new LocalizedObjectStore();

        /// <summary>
        /// Both seed kinds are requested, combined as flags with a bitwise OR.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<Symenex.DocumentAnalysis.Core.Common.Plus.SequentialTokenPlus> document in response.Documents)
            {
                if (document.Id != 0)
                {
                    continue;
                }

                Dictionary<string, List<Symenex.DocumentAnalysis.Core.Common.Plus.ISequentialTokenPlus>> seeds =
                    document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                // Requested with exactly the same document id and seed type as seeds above.
                Dictionary<string, List<Symenex.DocumentAnalysis.Core.Common.Plus.ISequentialTokenPlus>> globalSeeds =
                    document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                if (seeds == null)
                {
                    response.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Error,
                        Message = $"Document: {document.Name} - missing seed data"
                    });
                    continue;
                }

                // Starts at zero and is passed by reference for ProcessTokens to update; nothing
                // here reads it afterwards.
                int totalCheckSum = 0;
                List<TokenResult> results = MatcherStore.GetMatcher<DetectWorldLanguageMatcher>(preferences.AnalysisLanguage)
                    .ProcessTokens(seeds, globalSeeds, ref totalCheckSum, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                document.Matches.WorldLanguages = results;
                response.Register(results,
                    document.Id,
                    GetMicroEngineType(),
                    MicroEngineGroupNames.GroupsByGroup[EGroupName.WorldLanguage].GroupNameId,
                    Member.GetName(() => document.Matches.WorldLanguages));
            }
        }
    }
}
