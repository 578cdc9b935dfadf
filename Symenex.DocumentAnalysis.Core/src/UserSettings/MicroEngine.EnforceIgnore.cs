/*
 * Hides detected results that the user has asked to ignore. GetEnforceIgnoreDictionary turns the
 * user's preferences into a map from each group to a set of normalized texts. Think then walks
 * each result in the response. Where a result's group and engine line up with a group in that map
 * and its normalized title is in the set, it sets the Deleted flag on the result's GUI state.
 * Results are flagged, not removed from the list.
 */
using Symenex.DocumentAnalysis.Core.Common;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.UserSettings
{
    internal class MicroEngineEnforceIgnore : AEngine
    {       
        /// <summary>
        /// Only results already in response.Lists are checked. The localization update comes before
        /// the early return, so it runs even when the user ignores nothing.
        /// </summary>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            Common.Localization.UpdateLocalizationGroupInfo(response);
            Dictionary<EGroupName, HashSet<string>> dictionaryEnforceIgnore = GetEnforceIgnoreDictionary(preferences);
            
            if (dictionaryEnforceIgnore == null || dictionaryEnforceIgnore.Count == 0)
            {
                return;
            }
            
            // A result's localized group name can map to several group entries, and each one is
            // checked against the ignore map in turn.
            foreach (MicroEngineResult result in response.Lists)
            {
                List<MicroEngineGroupName> groupNames;
                if (result != null && response.GroupsByLocalizedGroupName.TryGetValue(result.GroupName, out groupNames) && groupNames != null && groupNames.Count > 0)
                {
                    foreach (MicroEngineGroupName groupName in groupNames)
                    {
                        HashSet<string> hashSet;
                        if (dictionaryEnforceIgnore.TryGetValue(groupName.Group, out hashSet) == true && hashSet != null)
                        {
                            // An entry applies only to a result from the same engine, so entries
                            // for other engines are passed over without ending the loop.
                            if (groupName.EngineName == result.EngineName)
                            {
                                // This is the same GetNormalizedText,
                                // GetNormalizedTextSpacesHyphensApostrophes, GetNormalizedText
                                // chain used when the set was built. Changing it on one side alone
                                // stops every title from matching.
                                if (hashSet.Contains(Shared.GetNormalizedText(Shared.GetNormalizedTextSpacesHyphensApostrophes(Shared.GetNormalizedText(result.Title)))) == true)
                                {
                                    MicroEngineResultPlus result2 = result as MicroEngineResultPlus;
                                    if (result2 != null)
                                    {
                                        // The OR keeps any GUI flags already set. A result that is
                                        // not a MicroEngineResultPlus cannot take the flag and
                                        // stays as it is.
                                        result2.GuiState |= EGuiState.Deleted;                                    
                                    }
                                }
                                else
                                {                                    
                                    // The first same-engine entry whose set lacks the title ends
                                    // the search for this result, so later entries are not
                                    // checked.
                                    break;
                                }
                            }                           
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a new map, never null. Only EnforceIgnore preferences marked Subtract that carry
        /// a TokenResultText element add texts, and every other element type is skipped.
        /// </summary>
        private static Dictionary<EGroupName, HashSet<string>> GetEnforceIgnoreDictionary(PreferencesPlus preferences)
        {
            Dictionary<EGroupName, HashSet<string>> dictionaryEnforceIgnore = new Dictionary<EGroupName, HashSet<string>>();

            // With no preferences the map is empty, which makes Think return early.
            if (preferences.PreferencesByGroupName == null)
            {
                return dictionaryEnforceIgnore;
            }

            foreach (KeyValuePair<EGroupName, List<PreferenceData>> kvpPreferenceData in preferences.PreferencesByGroupName)
            {
                EGroupName groupName = kvpPreferenceData.Key;

                foreach (PreferenceData preferenceData in kvpPreferenceData.Value)
                {
                    if (preferenceData.EngineDataType != EPreferenceDataType.EnforceIgnore)
                    {
                        continue;
                    }

                    bool subtract = preferenceData.Subtract;

                    foreach (KeyValuePair<EPreferenceElementType, string> kvpPreferenceDataElementType in preferenceData.PreferenceDataElementsByElementType)
                    {
                        EPreferenceElementType preferenceElementType = kvpPreferenceDataElementType.Key;
                        string value = kvpPreferenceDataElementType.Value;

                        switch (preferenceElementType)
                        {
                            case EPreferenceElementType.TokenResultText:
                                {
                                    if (subtract == true)
                                    {
                                        if (dictionaryEnforceIgnore.ContainsKey(groupName) == false)
                                        {
                                            dictionaryEnforceIgnore[groupName] = new HashSet<string>();
                                        }
                           
                                        dictionaryEnforceIgnore[groupName].Add(Shared.GetNormalizedText(Shared.GetNormalizedTextSpacesHyphensApostrophes(Shared.GetNormalizedText(value))));
                                    }
                                }                                
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            HashSet<string> hashSetPersonNames;
            // The four person-name subgroups get the PersonsName set itself, not a copy, so a name
            // ignored once is ignored in all of them. Any set built earlier for those subgroups is
            // replaced, not merged.
            if (dictionaryEnforceIgnore.TryGetValue(EGroupName.PersonsName, out hashSetPersonNames) == true)
            {
                dictionaryEnforceIgnore[EGroupName.PersonsNameTitle] = hashSetPersonNames;
                dictionaryEnforceIgnore[EGroupName.PersonsNameFirstLast] = hashSetPersonNames;
                dictionaryEnforceIgnore[EGroupName.PersonsNameAbbreviated] = hashSetPersonNames;
                dictionaryEnforceIgnore[EGroupName.PersonsNameList] = hashSetPersonNames;
            }

            HashSet<string> hashSetReferencesExternal;
            // The same sharing applies to external references: the ReferenceExternal set replaces
            // the sets of its four subgroups.
            if (dictionaryEnforceIgnore.TryGetValue(EGroupName.ReferenceExternal, out hashSetReferencesExternal) == true)
            {
                dictionaryEnforceIgnore[EGroupName.ReferenceExternalTinyCode] = hashSetReferencesExternal;
                dictionaryEnforceIgnore[EGroupName.ReferenceExternalTextString] = hashSetReferencesExternal;
                dictionaryEnforceIgnore[EGroupName.ReferenceExternalBookCode] = hashSetReferencesExternal;
                dictionaryEnforceIgnore[EGroupName.ReferenceExternalPersonsName] = hashSetReferencesExternal;
            }

            return dictionaryEnforceIgnore;
        }
    }
}
