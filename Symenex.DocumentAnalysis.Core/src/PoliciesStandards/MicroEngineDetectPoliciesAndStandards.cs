/*
 * Runs the policy and standard matcher over the main document only (Id 0), using its token-text
 * seed dictionary. The result list is stored on the document's matches and registered with the
 * response under the PolicyStandard group. A document with no seed dictionary gets an
 * auto-rejected message instead, and nothing is matched for it.
 */
using System.Collections.Generic;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.PoliciesStandards
{
    public class MicroEngineDetectPoliciesAndStandards : AEngine
    {
        /// <summary>
        /// Method - GetSeedType
        /// </summary>
        /// <returns>
        /// The <see cref="EMicroEngineSeedType"/>.
        /// </returns>
        public override EMicroEngineSeedType GetSeedType()
        {
            // Asks for both token text seeds and token category seeds as one flag set.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// Method - The 'Think' method.
        /// </summary>
        /// <param name="response">The <see cref="SoftResponse"/>.</param>
        /// <param name="preferences">The Preferences.</param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> doc in response.Documents)
            {
                if (doc.Id != 0)
                {
                    continue;
                }

                var seedTerms = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                var seedHeaders = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);

                //if no seed terms, don't run
                if (seedTerms == null)
                {
                    response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.AutoRejected, Message = $"Document: {doc.Name} - missing seed data" });
                    continue;
                }

                // This is the start position for ProcessTokens, which takes it by reference.
                var index = 0;
                // A new matcher per document still reads the one static trigger tree.
                var microEngine = new DetectPolicyAndStandardMatcher();
                List<TokenResult> results = microEngine.ProcessTokens(seedTerms, seedHeaders, ref index, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                doc.Matches.PoliciesAndStandards = results;
                // The last argument names the property the results were stored in.
                response.Register(results, doc.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.PolicyStandard].GroupNameId, Member.GetName(() => doc.Matches.PoliciesAndStandards));
            }
        }
    }
}
