/*
 * Runs the date categorizer over the token list of the document whose Id is 0. It stores the
 * results in that document's Matches.Dates and registers them with the response under this
 * engine's type and the SafetySummaryCalculations group. Documents with any other Id are skipped.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Dates
{
   public class MicroEngineDates : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0)
                {
                    var results = new TokenDateCategorizer().GetResults(document.TokenLinkedList).Cast<TokenResult>().ToList();

                    document.Matches.Dates = results;
                    // Register Searched Text
                    response.Register(results, document.Id, GetMicroEngineType(), 
                      MicroEngineGroupNames.GroupsByGroup[EGroupName.SafetySummaryCalculations].GroupNameId,
                      Member.GetName(() => document.Matches.Dates));
                }
            }
        }
    }
}
