/*
 * Runs agency detection on a document. It reads two seed dictionaries, one keyed by token category
 * type and one by token text, passes them to DetectAgenciesMatcher, and stores and registers the
 * resulting matches under the agencies result group. A document with missing seeds gets an error
 * message instead of results.
 */
#region

using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

#endregion

namespace Symenex.DocumentAnalysis.Core.Agencies
{
    public class MicroEngineDetectAgencies : AEngine
    {
        /// <summary>
        /// Both seed kinds are declared because Think reads a dictionary for each one.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            var microEngineResponse = (MicroEngineResponse<SequentialTokenPlus>) response;
            foreach (MicroEngineDocument<SequentialTokenPlus> document in microEngineResponse.Documents)
            {
                // Only the document with Id 0 is processed; every other document in the response
                // is skipped.
                if (document.Id != 0)
                    continue;

                Dictionary<string, List<ISequentialTokenPlus>>
                    stopWordSeedsAndSequenceAndExcludedWordCategories =
                        document.Seeds.GetMicroEngineSeedDictionary(document.Id,
                            EMicroEngineSeedType
                                .TokenCategoryType);
                Dictionary<string, List<ISequentialTokenPlus>> exclusiveTermsSeeds =
                    document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                // Frequent crashing on parsing test LOAs
                if (stopWordSeedsAndSequenceAndExcludedWordCategories == null || exclusiveTermsSeeds == null)
                {                
                    // Notifies the GUI that seeds are bad!!! Please fix it!
                    var message = new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Error,
                        Message = string.Format("Document: {0} - missing seed data", document.Name)
                    };

                    // The message goes onto the response, and the continue below leaves this
                    // document without agency matches.
                    microEngineResponse.Messages.Add(message);

                    continue;
                }

                // Receives, by ref, the matcher's count of the seeds it used.
                int numberOfSeedsUsed = 0;

                List<TokenResult> tokenResults = new DetectAgenciesMatcher().ProcessTokens(stopWordSeedsAndSequenceAndExcludedWordCategories, exclusiveTermsSeeds, ref numberOfSeedsUsed, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                // The results are stored on the document and also registered with the response
                // under the Td34Agencies group as text-grouped results.
                document.Matches.DepartmentsAndAgencies = tokenResults;

                response.Register(tokenResults, document.Id, GetMicroEngineType(),
                   MicroEngineGroupNames.GroupsByGroup[EGroupName.Td34Agencies].GroupNameId, Member.GetName(() => document.Matches.DepartmentsAndAgencies), EResultGroupingType.Text);
            }
        }
    }
}
