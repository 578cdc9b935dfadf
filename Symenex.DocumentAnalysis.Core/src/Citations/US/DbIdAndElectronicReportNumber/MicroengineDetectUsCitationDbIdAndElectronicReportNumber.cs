/*
 * Runs the database-id and electronic-report-number pattern matcher over seeded documents. For
 * each document with Id 0, it reads seed dictionaries from the document's seeds and hands them to
 * a new UsCitationDbIdAndElectronicReportNumberPatternMatcher. When seed data is missing, it
 * records an error message in the response instead of matching. GetSeedType reports both token
 * text and token category seeds.
 */
using System;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US.DbIdAndElectronicReportNumber
{
    public class MicroengineDetectUsCitationDbIdAndElectronicReportNumber : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }


        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Only documents whose Id is 0 are processed; every other document in the response is
            // skipped.
            foreach (var document in response.Documents.Where(x => x.Id == 0))
            {
                var doc = document as MicroEngineDocument<SequentialTokenPlus>;
                var sections = doc.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var otherSeeds = doc.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                // If either dictionary is null, an error naming the document is added to the
                // response and the loop continues with the next document.
                if (sections == null || otherSeeds == null)
                {
                    response.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Error,
                        Message = String.Format("Document: {0} - missing seed data", document.Name)
                    });
                    continue;
                }

                var tokenResults = 0;
                var dummyMatcher = new UsCitationDbIdAndElectronicReportNumberPatternMatcher();
                // tokenResults starts at zero and is passed by reference, together with
                // SpecializedTokenCategories.ExcludedFromResultsEmpty.
                dummyMatcher.ProcessTokens(sections, otherSeeds, ref tokenResults, SpecializedTokenCategories.ExcludedFromResultsEmpty);
            }
        }
    }
}
