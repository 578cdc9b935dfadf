/*
 * Does the same as MicroEngineIncompleteItems for the document with Id 0, but uses the
 * IncompleteItemsLS variant, so fewer groups are reported.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.IncompleteItems
{
    public class MicroEngineIncompleteItemsLS : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id != 0)
                    continue;

                var iifn = new IncompleteItemsLS();
                var results = new System.Collections.Generic.List<TokenResult>();
                // The list passed in is filled in place and then stored and registered as
                // Matches.IncompletedItems.
                iifn.GetResults(document.TokenLinkedList, results, true);
                document.Matches.IncompletedItems = results;
                response.Register(results, document.Id, GetMicroEngineType(), string.Empty, Member.GetName(()=>document.Matches.IncompletedItems));
            }
        }
    }
}
