/*
 * Computes inconsistent-phrase results for the primary document, then records them on the document
 * and in the response. Think walks the response's documents and runs the phrase analyser over each
 * kept document's token linked list. It stores the results on the document's matches, then
 * registers that same list with the response.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.InconsistentPhrases
{
    public class MicroEngineInconsistentPhrases : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<Symenex.DocumentAnalysis.Core.Common.Plus.SequentialTokenPlus> document in response.Documents)
            {
                // Only the document with Id 0 is analysed; every other document is passed over
                // unchanged.
                if (document.Id != 0)
                {
                    continue;
                }

                Symenex.NaturalLanguageProcessor.InconsistentPhrases inconsistentPhrases =
                    new Symenex.NaturalLanguageProcessor.InconsistentPhrases(document.TokenLinkedList, false);

                document.Matches.InconsistentPhrases = inconsistentPhrases.GetResults();
                // Registered with an empty group name, grouped under the most popular form of each phrase.
                response.Register(document.Matches.InconsistentPhrases, document.Id, GetMicroEngineType(),
                    string.Empty, Member.GetName(() => document.Matches.InconsistentPhrases), EResultGroupingType.TextInMostPopularForm);
            }
        }
    }
}
