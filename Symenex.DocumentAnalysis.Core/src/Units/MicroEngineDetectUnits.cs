/*
 * Runs unit detection as a micro engine. For each document it reads the token text seed dictionary
 * and hands it to a fresh DetectUnitsMatcher. It then stores the matches on the document's Units
 * and registers them with the response under the Unit group name.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.DataLayer.Models;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Units
{
    public class MicroEngineDetectUnits : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            // Declares that the engine uses both token text and token category seed types.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var doc in response.Documents)
            {
                // Only documents whose Id is 0 are processed; every other document is skipped.
                if (doc.Id != 0) continue;
                var tokens = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                var triggers = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                // If either lookup returns null, a warning naming the document is added and the
                // loop moves to the next document without touching its Units.
                if (tokens == null || triggers == null)
                {
                    response.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Warning,
                        Message = string.Format("Document: {0} - missing seed data", doc.Name)
                    });
                    continue;
                }
                // The offset starts at zero and is passed by reference, so the matcher can change
                // it.
                var tokenOffset = 0;
                var matches = new DetectUnitsMatcher().ProcessTokens(tokens, triggers, ref tokenOffset, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                doc.Matches.Units = matches;
                response.Register(matches, doc.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.Unit].GroupNameId, nameof(doc.Matches.Units));
            }
        }
    }
}
