/*
 * Runs the duplicated-term check on the application document only. It builds reports from that
 * document's term-definition matches, stores them in its DuplicatedTerms, sorts them by title
 * length in descending order and registers them with the response under the defined-terms group.
 * Other documents are left unchanged.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;


namespace Symenex.DocumentAnalysis.Core.Terms.DuplicatedTerms
{
    public class MicroEngineDuplicatedTerms : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// TermDefinitions must already be filled for this document; when it is null or empty, an
        /// empty list is stored and registered.
        /// </summary>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            using (var documentEnumerator = response.Documents.GetEnumerator())
            {
                while (documentEnumerator.MoveNext())
                {
                    var document = documentEnumerator.Current;

                    if (document.Id == DocumentId.Inputs.ApplicationDocument)
                    {
                        document.Matches.DuplicatedTerms = DuplicatedTermsMatcher.ProcessTokens(document.Matches.TermDefinitions);
                        document.Matches.DuplicatedTerms.Sort(Comparisons.GetCompareTokenResultTitleLengthDesc());

                        response.Register(document.Matches.DuplicatedTerms, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.DefinedTermsGroup].GroupNameId, Member.GetName(() => document.Matches.DuplicatedTerms));
                    }
                }
            }
        }
    }
}
