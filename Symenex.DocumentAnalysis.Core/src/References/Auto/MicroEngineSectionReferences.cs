/*
 * Runs section-reference matching for the first document of a response and publishes the results.
 * Think skips every document whose Id is not 0. For document 0 it reads the TokenText seed
 * dictionary and passes the tokens, seeds and request source to SectionReferencesMatcher.Process.
 * Each of the three lists that come back (found, not found, out of date) goes through the same
 * steps: above/below post-processing, then storage in the document's Matches, then registration on
 * the response under its group.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Extensions;

namespace Symenex.DocumentAnalysis.Core.References.Auto
{
    /// <summary>
    /// Class MicroEngineSectionReferences.
    /// </summary>
    internal class MicroEngineSectionReferences : AEngine
    {
        /// <summary>
        /// Gets the type of the seed.
        /// </summary>
        /// <returns>EMicroEngineSeedType.</returns>
        public override EMicroEngineSeedType GetSeedType()
        {
            // Combines two seed flags with a bitwise OR, so the reported seed type covers both
            // token text and token category type; Think itself reads only the TokenText seed
            // dictionary.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// Thinks the specified response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="preferences">The preferences.</param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // for correct seed behavior, this should always be for (multi) document, loop of 1
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // only process for document 0
                if (document.Id != 0)
                    continue;

                //
                // get seeds
                //
                Dictionary<string, List<ISequentialTokenPlus>> seeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                // With no seed dictionary, Process is never called for this document: an error
                // naming the document is added to the response messages and the loop moves on.
                if (seeds == null)
                {
                    response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = string.Format("Document: {0} - missing seed data", document.Name) });
                    // Skipping here leaves document.Matches untouched and registers nothing for
                    // this document.
                    continue;
                }

                //
                // process
                //
                SectionReferencesMatcherReturn results = SectionReferencesMatcher.Process(document.Tokens, seeds, response.RequestSource);


                // Each result list is handled only when non-null; a null list leaves its Matches
                // list and the response unchanged. ApplyAboveBelowLogic runs first, so both the
                // stored list and the registered results receive the list after that processing.
                if (results.SectionReferences != null)
                {
                    // post process shared more/less logic, currently used in attention requests and autonumbering
                    results.SectionReferences.ApplyAboveBelowLogic();
                    // The first batch is copied into a new list, so Matches does not share the
                    // list object held by results; later batches are appended to it, e.g. 3 then 2
                    // leaves 5 entries.
                    if (document.Matches.SectionReferences == null)
                        document.Matches.SectionReferences = new List<TokenResult>(results.SectionReferences);
                    else
                        document.Matches.SectionReferences.AddRange(results.SectionReferences);

                    // soft response                   
                    response.Register(results.SectionReferences, document.Id, GetMicroEngineType(), null, MicroEngineGroupNames.GroupsByGroup[EGroupName.AutoSectionReferences].GroupNameId);
                }
                // Unlike found references, which register under GetMicroEngineType(), not-found
                // references register under their own group's engine name, with
                // InstanceChildrenNotNecessary grouping and a false final argument.
                if (results.SectionReferencesNotFound != null)
                {
                    // post process shared more/less logic, currently used in attention requests and autonumbering
                    results.SectionReferencesNotFound.ApplyAboveBelowLogic();
                    if (document.Matches.SectionReferencesNotFound == null)
                        document.Matches.SectionReferencesNotFound = new List<TokenResult>(results.SectionReferencesNotFound);
                    else
                        document.Matches.SectionReferencesNotFound.AddRange(results.SectionReferencesNotFound);

                    // soft response
                    response.Register(results.SectionReferencesNotFound, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.AutoSectionReferencesNotFound].EngineName, null, MicroEngineGroupNames.GroupsByGroup[EGroupName.AutoSectionReferencesNotFound].GroupNameId, EResultGroupingType.InstanceChildrenNotNecessary, false);
                }
                // Out-of-date references use their group's engine name and group id but keep the
                // default grouping arguments used for found references.
                if (results.SectionReferencesOutOfDate != null)
                {
                    // post process shared more/less logic, currently used in attention requests and autonumbering
                    results.SectionReferencesOutOfDate.ApplyAboveBelowLogic();
                    if (document.Matches.SectionReferencesOutOfDate == null)
                        document.Matches.SectionReferencesOutOfDate = new List<TokenResult>(results.SectionReferencesOutOfDate);
                    else
                        document.Matches.SectionReferencesOutOfDate.AddRange(results.SectionReferencesOutOfDate);

                    // soft response                    
                    response.Register(results.SectionReferencesOutOfDate, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.AutoSectionReferencesOutOfDate].EngineName, null, MicroEngineGroupNames.GroupsByGroup[EGroupName.AutoSectionReferencesOutOfDate].GroupNameId);
                }


            }
        }
    }
}
