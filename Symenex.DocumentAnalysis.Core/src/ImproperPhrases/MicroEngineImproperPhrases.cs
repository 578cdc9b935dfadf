/*
 * Runs the improper-phrase search over the documents in an engine response and registers what it
 * finds. Think fetches the token-text seed dictionary, lets DocumentPhrases find phrases and their
 * instances, stores the TokenResult matches on the document and passes them to RegisterResults.
 * RegisterResults registers matches that have children, sorted by position, in one call. It
 * registers childless matches, grouped by text, in a second call.
 */
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    public class MicroEngineImproperPhrases : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            var engineResponse = (MicroEngineResponse<SequentialTokenPlus>)response;

            foreach (var document in engineResponse.Documents)
            {
                // Only the document with Id 0 is analysed; every other document in the response is
                // skipped.
                if (document.Id != 0) continue;
                var inclusiveList = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var exclusiveList = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                // Without seed data there is nothing to match against, so an error message is
                // recorded for this document and the loop moves on without setting its matches.
                if (inclusiveList == null)
                {
                    engineResponse.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Error,
                        Message = string.Format("Document: {0} - missing seed data", document.Name)
                    });

                    continue;
                }

                preferences.GetAdds(EGroupName.ImproperPhrase);

                var docPhrases = new DocumentPhrases(document, inclusiveList, exclusiveList);
                docPhrases.FindPhrases(preferences);

                var matchedInstances = new List<TokenResult>();
                var matchedPhrases = docPhrases.FindAllInstances(inclusiveList);
                
                // A null result from FindAllInstances leaves the list empty, so ImproperPhrases is
                // still assigned and registration still runs; OfType drops any entries that are
                // not TokenResult.
                if (matchedPhrases != null)
                {
                    var matchedInstancesList = matchedPhrases.OfType<TokenResult>().ToList();
                    matchedInstances.AddRange(matchedInstancesList);
                }
                document.Matches.ImproperPhrases = matchedInstances;

                RegisterResults(matchedInstances, document, response);
            }
        }

        private void RegisterResults(ICollection<TokenResult> results, MicroEngineDocument<SequentialTokenPlus> document, SoftResponse response)
        {
            
            // Results are split by whether they have children: a null or empty Children list goes
            // to the text-grouped registration, anything else to the position-sorted one.
            var removedChildren = results.Where(result => result.Children == null || result.Children.Count <= 0).ToList();
            var remainingChildren = results.Where(result => result.Children != null && result.Children.Count > 0).ToList();

            if (remainingChildren.Count > 1)
            {
                remainingChildren.Sort(Comparisons.GetCompareITokenResultAndChildrenPositionAsc());
            }

            response.Register(remainingChildren, document.Id, GetMicroEngineType(), string.Empty, Member.GetName(() => document.Matches.ImproperPhrases));
            
            foreach (var item in removedChildren) //strip anchors for removed children
            {
                if (item.TextSources?.Count == 1 && item.TextSources[0].Anchor)
                {
                    item.TextSources[0].Anchor = false;
                }
            }

            response.Register(removedChildren, document.Id, GetMicroEngineType(), string.Empty, Member.GetName(() => document.Matches.ImproperPhrases), EResultGroupingType.Text);
        }
    }
}
