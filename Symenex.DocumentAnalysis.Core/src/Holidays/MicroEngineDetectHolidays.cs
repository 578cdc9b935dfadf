/*
 * Runs the holiday matcher over the token-text seeds of the document with Id 0 and ignores all
 * other documents. The results are stored in that document's Matches.Holidays and registered with
 * the response under the Holiday group id. When the seed dictionary is missing, an error message
 * is added and the document is skipped.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Holidays
{
    public class MicroEngineDetectHolidays : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            // The seed types are flags and are combined with a bitwise OR.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id != 0)
                    continue;

                var dateSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                // Both dictionaries are requested with the TokenText seed type.
                var monthSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                // Only dateSeeds is checked; when it is missing, Matches.Holidays is left as it
                // was.
                if (null == dateSeeds)
                {
                    response.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Error,
                        Message = string.Format("Document: {0} - missing seed data", document.Name)
                    });
                    continue;
                }

                // The value starts at 0 and is passed by ref to ProcessTokens.
                int lastParagraphW = 0;
                var matcher = new DetectHolidayMatcher();
                var results = matcher.ProcessTokens(dateSeeds, monthSeeds, ref lastParagraphW, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                document.Matches.Holidays = results;
                // The registration includes the property name taken from the lambda, alongside the
                // engine type and group id.
                response.Register(results, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.Holiday].GroupNameId, Member.GetName(()=>document.Matches.Holidays));
            }
        }
    }
}
