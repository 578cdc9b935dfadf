/*
 * Finds company names in each document whose Id is 0, stores them on that document's matches and
 * registers them with the response. The tokenizer's company name check runs on the document's
 * token list first. The categorizer then reads that same list, so the two calls must stay in this
 * order.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.CompanyName
{
    public class MicroEngineCompanyName : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Any other document is skipped without a message. If several documents have Id 0,
                // each one is analysed.
                if (document.Id != 0) continue;
				var children = document.TokenLinkedList;
                Tokenizer.CheckForCompanyNames(children);
				var results = new TokenCompanyCategorizer().GetResults(children);

                document.Matches.CompanyNames = results;
                
                // The company results are registered with text grouping.
                response.Register(results, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.CompanyName].GroupNameId, Member.GetName(() => document.Matches.CompanyNames), EResultGroupingType.Text);
            }
        }
    }
}
