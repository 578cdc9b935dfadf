/*
 * Adds user-supplied texts as recognized matches in the document with Id 0. For each group in the
 * preference adds, Think picks a measurement name and an older measurement text. It then asks
 * EnforceRecognizeMatcher.ProcessTokens to find those texts among the document's TokenText seeds.
 * The hits are appended to the document's match list for that group, and that list is registered
 * with the response. Only five groups are handled, and adds for any other group are skipped; a
 * document without seed data gets a warning and no matches.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.UserSettings
{
    internal class MicroEngineEnforceRecognize : AEngine
    {
        /// <summary>
        /// Requests both token-text and token-category seeds as OR-combined flags, although Think
        /// itself reads only the TokenText seed dictionary.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }
		public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Maps each group to the set of texts the user wants recognized; it is fetched once,
            // before the document loop.
            Dictionary<EGroupName, HashSet<string>> adds = preferences.GetAdds();
            			
            foreach (MicroEngineDocument<SequentialTokenPlus> doc in response.Documents)
            {
                // Only the document with Id 0 is processed. Every other document is skipped, so
                // user adds never reach it.
                if (doc.Id != 0)
                {
                    continue;
                }
				
                var seeds = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                if (seeds == null)
                {
                    // Missing seeds are reported as a warning that names the document rather than
                    // thrown as an error, and the loop moves on to the next document.
                    response.Messages.Add(new MicroEngineMessage() { EngineName = GetMicroEngineType(), Severity = Severity.Warning, Message = string.Format("Document: {0} - missing seed data", doc.Name) });
                    continue;
                }

                foreach (KeyValuePair<EGroupName, HashSet<string>> kvpEnforceRecognize in adds)
                {
                    EGroupName groupName = kvpEnforceRecognize.Key;
                    HashSet<string> trimmedEnforceRecognize = kvpEnforceRecognize.Value;
					
					// The count is reset for each group and handed to the matcher by ref.
					int totalEnforceRecognizeCount = 0;
                    
                    // Both values stay null for any group the switch does not handle, and the null
                    // check below relies on that to skip the group.
                    string measurementName = null;
                    string measurementTextOld = null;

                    // PersonsNameUser and ReferenceExternalUser drop the User suffix for the old
                    // text, while the other three add it for the new name. For example,
                    // CompanyName passes "CompanyNameUser" and "CompanyName".
                    switch (groupName)
                    {
                        // Designee Names
                        case EGroupName.PersonsNameUser:
                            {
                                measurementName = "PersonsNameUser";
                                measurementTextOld = "PersonsName";
                            }
                            break;
                        case EGroupName.WorldLocation:
                            {
                                measurementName = "WorldLocationUser";
                                measurementTextOld = "WorldLocation";
                            }
                            break;  
                        case EGroupName.CompanyName:
                            {
                                measurementName = "CompanyNameUser";
                                measurementTextOld = "CompanyName";
                            }
                            break;
                        case EGroupName.Miscellaneous:
                            {
                                measurementName = "MiscellaneousUser";
                                measurementTextOld = "Miscellaneous";
                            }
                            break;                      

                        // External References
                        case EGroupName.ReferenceExternalUser:
                            {
                                measurementName = "ReferenceExternalUser";
                                measurementTextOld = "ReferenceExternal";
                            }
                            break;
                        default:
                            break;
                    }

                    // A null name means the group is not one of the five handled above.
                    if (measurementName != null)
                    {
                        // The engine name and group id are read from
                        // MicroEngineGroupNames.GroupsByGroup, so each handled group must have an
                        // entry there.
                        List<TokenResult> foundMatches = EnforceRecognizeMatcher.ProcessTokens(seeds, trimmedEnforceRecognize, measurementName, MicroEngineGroupNames.GroupsByGroup[groupName].EngineName, MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId, groupName, measurementTextOld, ref totalEnforceRecognizeCount);

                        // When there are no matches, the document's lists and the response are
                        // left untouched.
                        if (foundMatches != null && foundMatches.Count > 0)
                        {
                            switch (groupName)
                            {
                                // Designee Names
                                case EGroupName.PersonsNameUser:
                                    {
                                        // If the document has no list yet, or only an empty one,
                                        // the matcher's list itself becomes the document's list.
                                        // Otherwise the new hits are appended after the existing
                                        // ones, so earlier matches are kept.
                                        if (doc.Matches.PersonNames == null || doc.Matches.PersonNames.Count == 0)
                                        {
                                            doc.Matches.PersonNames = foundMatches;
                                        }
                                        else
                                        {
                                            doc.Matches.PersonNames.AddRange(foundMatches);
                                        }
                                        // Registers the whole list, old and new entries together,
                                        // under the group's engine name and id, along with the
                                        // name Member.GetName returns for the list's member
                                        // expression.
                                        response.Register(doc.Matches.PersonNames, doc.Id, MicroEngineGroupNames.GroupsByGroup[groupName].EngineName, MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId, Member.GetName(() => doc.Matches.PersonNames));
                                    }
                                    break;
                                // WorldLocation, CompanyName and Miscellaneous follow the same
                                // replace-or-append and register steps, each on its own list.
                                case EGroupName.WorldLocation:
                                    {
                                        if (doc.Matches.WorldLocations == null || doc.Matches.WorldLocations.Count == 0)
                                        {
                                            doc.Matches.WorldLocations = foundMatches;
                                        }
                                        else
                                        {
                                            doc.Matches.WorldLocations.AddRange(foundMatches);
                                        }
                                        response.Register(doc.Matches.WorldLocations, doc.Id, MicroEngineGroupNames.GroupsByGroup[groupName].EngineName, MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId, Member.GetName(() => doc.Matches.WorldLocations));                                        
                                    }
                                    break; 
                                case EGroupName.CompanyName:
                                    {
                                        if (doc.Matches.CompanyNames == null || doc.Matches.CompanyNames.Count == 0)
                                        {
                                            doc.Matches.CompanyNames = foundMatches;
                                        }
                                        else
                                        {
                                            doc.Matches.CompanyNames.AddRange(foundMatches);
                                        }
                                        response.Register(doc.Matches.CompanyNames, doc.Id, MicroEngineGroupNames.GroupsByGroup[groupName].EngineName, MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId, Member.GetName(() => doc.Matches.CompanyNames));
                                    }
                                    break;
                                case EGroupName.Miscellaneous:
                                    {
                                        if (doc.Matches.Miscellaneous == null || doc.Matches.Miscellaneous.Count == 0)
                                        {
                                            doc.Matches.Miscellaneous = foundMatches;
                                        }
                                        else
                                        {
                                            doc.Matches.Miscellaneous.AddRange(foundMatches);
                                        }
                                        response.Register(doc.Matches.Miscellaneous, doc.Id, MicroEngineGroupNames.GroupsByGroup[groupName].EngineName, MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId, Member.GetName(() => doc.Matches.Miscellaneous));
                                    }
                                    break;
                                    
                                    
                                // External References
                                case EGroupName.ReferenceExternalUser:
                                    {                                            
                                        // External references go into
                                        // SectionReferencesExternalDocuments, with the same
                                        // replace-or-append rule as the name groups.
                                        if (doc.Matches.SectionReferencesExternalDocuments == null || doc.Matches.SectionReferencesExternalDocuments.Count == 0)
                                        {
                                            doc.Matches.SectionReferencesExternalDocuments = foundMatches;
                                        }
                                        else
                                        {
                                            doc.Matches.SectionReferencesExternalDocuments.AddRange(foundMatches);
                                        }
                                        response.Register(doc.Matches.SectionReferencesExternalDocuments, doc.Id, MicroEngineGroupNames.GroupsByGroup[groupName].EngineName, MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId, Member.GetName(() => doc.Matches.SectionReferencesExternalDocuments));
                                    }
                                    break;                     
                                default:
                                    break;
                            }
                        }
                    }
                }
            }			
        }
    }
}
