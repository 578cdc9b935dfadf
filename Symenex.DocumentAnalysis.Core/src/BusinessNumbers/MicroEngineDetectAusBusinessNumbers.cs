/*
 * Runs Australian business number detection over a response. For each document whose Id is 0, it
 * loads token seed data and runs the pattern matcher over it. It then registers the matches with
 * the response under the BusinessNumbersAus group and appends them to the document's
 * AustralianBusinessNumbers list. Think is the entry point and calls ProcessResponse with
 * registration on. A document without seed data gets a critical message and is skipped, and the
 * remaining documents are still processed.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Properties;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
    /// <summary>
    /// Use this class to get all Australian business numbers found in documents.
    /// </summary>
    public class MicroEngineDetectAusBusinessNumbers : AEngine
    {
        /// <summary>
        /// Created on the first GetMatcher call and kept for the life of this engine instance.
        /// </summary>
        private PatternMatcherBase _matcher;
        /// <summary>
        /// Gets the matcher used to find business numbers.
        /// </summary>
        /// <returns></returns>
        protected PatternMatcherBase GetMatcher()
        {
            return _matcher ?? (_matcher = new BusinessNumberPatternMatcher());
        }

        /// <summary>
        /// GetGroupName
        /// </summary>
        protected EGroupName GroupName
        {
            get { return EGroupName.BusinessNumbersAus; }
        }



        /// <summary>
        /// Point of entry into the MicroEngine.
        /// </summary>
        /// <param name="response">
        /// The softResponse as returned by the MicroEngine at the end of
        /// the function
        /// </param>
        /// <param name="preferences">Preferences</param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            this.ProcessResponse(response, preferences);
        }

        /// <summary>
        /// Analyzes user response.
        /// </summary>
        /// <param name="response">SoftResponse object</param>
        /// <param name="preferences">Preferences</param>
        /// <param name="registerResults"></param>
        protected void ProcessResponse(SoftResponse response, PreferencesPlus preferences, bool registerResults = true)
        {
            foreach (var document in response.Documents)
            {
                // Only documents whose Id is 0 are processed; all others are passed over.
                if (document.Id == 0)
                {
                    var candidateSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var documentSentencesByNumber =
                        document.Seeds.GetMicroEngineSeedDictionary(document.Id,
                                                                    EMicroEngineSeedType.TokenText);

                    // If either seed lookup returns null, the document is reported by name with
                    // Critical severity and the loop moves on to the next document.
                    if (candidateSeeds == null || documentSentencesByNumber == null)
                    {
                        response.Messages.Add(new MicroEngineMessage()
                        {
                            EngineName = this.GetMicroEngineType(),
                            Severity = Severity.Critical,
                            Message = string.Format(Resources.DocumentMissingSeedDataMessage, document.Name)
                        });
                        continue;
                    }

                    var matcher = this.GetMatcher();

                    var numberOfMatchesIgnored = 0;

                    // numberOfMatchesIgnored is passed by reference so that the matcher can update
                    // it; ExcludedFromResultsEmpty is passed as the exclusion category.
                    var matches = matcher.ProcessTokens(candidateSeeds,
                                        documentSentencesByNumber,
                                        ref numberOfMatchesIgnored,
                                        SpecializedTokenCategories.ExcludedFromResultsEmpty
                                        );

                    if (matches != null)
                    {

                        if (registerResults)
                        {
                            // Registration uses the engine name and group id of the
                            // BusinessNumbersAus group, the name of the AustralianBusinessNumbers
                            // property as the result field, and text grouping.
                            response.Register(
                                    matches, 
                                    document.Id,
                                    MicroEngineGroupNames.GroupsByGroup[EGroupName.BusinessNumbersAus].EngineName,
                                    MicroEngineGroupNames.GroupsByGroup[EGroupName.BusinessNumbersAus].GroupNameId,
                                    Member.GetName(() => document.Matches.AustralianBusinessNumbers),
                                    EResultGroupingType.Text,
                                    false
                                );
                            
                            // Appending keeps any matches already on the document; when the list
                            // is missing, a new list holding a copy of these matches replaces it.
                            if (document.Matches.AustralianBusinessNumbers != null)
                            {
                                document.Matches.AustralianBusinessNumbers.AddRange(matches);
                            }
                            else
                            {
                                document.Matches.AustralianBusinessNumbers = new List<TokenResult>(matches);
                            }
                        }
                        
                    }
                }
            }
        }
    }
}
