/*
 * Runs written-number detection as a micro engine over the seeds of the documents in a response.
 * Only a document with Id 0 is processed. Its matches are stored on the document and also
 * registered with the response under the written-number group, with text grouping.
 */
using System.Linq.Expressions;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.WrittenNumbers
{
    public class MicroEngineDetectWrittenNumbers : AEngine
    {
        /// <summary>
        /// GetSeedType
        /// </summary>
        /// <returns></returns>
        public override EMicroEngineSeedType GetSeedType()
        {
            // Both token text seeds and token category seeds are requested.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// Think
        /// </summary>
        /// <param name="response"></param>
        /// <param name="preferences"></param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // The response must be a MicroEngineResponse of SequentialTokenPlus; any other type
            // throws InvalidCastException here.
            var resp = (MicroEngineResponse<SequentialTokenPlus>) response;
            foreach(var microEngineDocument in resp.Documents)
            {
                if (microEngineDocument.Id == 0)
                {
                    var documentSeeds = microEngineDocument.Seeds.GetMicroEngineSeedDictionary(microEngineDocument.Id, EMicroEngineSeedType.TokenText);
                    var documentHeadingSeeds = microEngineDocument.Seeds.GetMicroEngineSeedDictionary(microEngineDocument.Id, EMicroEngineSeedType.TokenText);
                    // When either seed set is missing, an error message naming the document is
                    // recorded and the document is skipped, so no matches are stored for it.
                    if (documentSeeds == null || documentHeadingSeeds == null)
                    {
                        resp.Messages.Add(new MicroEngineMessage
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = $"Document: {microEngineDocument.Name} - missing seed data"
                        });
                        continue;
                    }
                    var matcher = new DetectWrittenNumbersMatcher();
                    var startingIndex = 0;
                    // A new matcher scans from index 0; the index is passed by reference but not
                    // read afterwards.
                    var tokenList1 = matcher.ProcessTokens(documentSeeds, documentHeadingSeeds, ref startingIndex, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    microEngineDocument.Matches.WrittenNumbers = tokenList1;
                    // Registration uses the same list just stored on the document, so both places
                    // hold identical results.
                    response.Register(tokenList1, microEngineDocument.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.WrittenNumber].GroupNameId,
                                    Member.GetName(() => microEngineDocument.Matches.WrittenNumbers), EResultGroupingType.Text);
                }
            }
        }
    }
}
