/*
 * Finds credit card numbers in each document whose Id is 0 by running a sequence matcher over its
 * token list. The results are stored on the document's matches and registered under the credit
 * card group. Unlike the company name engine, it passes no grouping type to Register.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.CreditCard
{
    public class MicroEngineCreditCardNumber : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id != 0) continue;
                var tokens = document.TokenLinkedList;
                var values = CreditCardTokenSequenceMatcher.GetResults(tokens);
				
                document.Matches.CreditCards = values;

                response.Register(values, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.CreditCard].GroupNameId, Member.GetName(() => document.Matches.CreditCards));
            }
        }
    }
}
