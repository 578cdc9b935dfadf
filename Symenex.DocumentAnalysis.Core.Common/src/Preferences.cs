/*
 * Holds analysis preferences as DataContract-serializable data: lists of PreferenceData grouped by
 * micro-engine name and by EGroupName, plus AnalysisOptions per engine type. The lookup methods
 * return null or empty results when a dictionary or key is missing, and the Add methods create
 * dictionaries and lists on first use. GetAdds collects the token text of addendum entries that
 * are not marked Subtract. GetAnalysisOptions falls back from an engine's own options to a
 * "Default" entry and then to a new AnalysisOptions.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract]
    public class PreferencesPlus
    {
        [DataMember]
        public IDictionary<string, List<PreferenceData>> PreferencesByMicroEngine { get; set; }

        [DataMember]
        public IDictionary<EGroupName, List<PreferenceData>> PreferencesByGroupName { get; set; }
        /// <summary>
        /// Has no DataMember attribute, so DataContractSerializer leaves it out; the same holds for
        /// AnalysisLanguage.
        /// </summary>
        public Dictionary<int, EAuthorityType> WordCategoryToAuthorityType { get; set; }

        [DataMember]
        public Dictionary<string, AnalysisOptions> AnalysisEngineOptions { get; set; }

        public string AnalysisLanguage { get; set; }

        /// <summary>
        /// Returns the stored list itself, or null when the dictionary or the key is missing.
        /// </summary>
        public List<PreferenceData> GetGroupNamePreferences(EGroupName key)
        {
            if (PreferencesByGroupName != null && PreferencesByGroupName.TryGetValue(key, out List<PreferenceData> preferenceData))
            {
                return preferenceData;
            }

            return null;
        }

        /// <summary>
        /// Example: an Addendum entry whose TokenResultText is "alpha" contributes "alpha", while
        /// an entry with Subtract set or of another data type contributes nothing. Duplicate texts
        /// collapse in the set, and a missing group gives an empty set.
        /// </summary>
        public HashSet<string> GetAdds(EGroupName groupName)
        {
            var returnValue = new HashSet<string>();
            if (PreferencesByGroupName == null) return returnValue;

            List<PreferenceData> preferenceDataList;
            if (PreferencesByGroupName.TryGetValue(groupName, out preferenceDataList))
            {
                foreach (var preferenceData in preferenceDataList)
                {
                    if (preferenceData.EngineDataType == EPreferenceDataType.Addendum && !preferenceData.Subtract)
                    {
                        foreach (var kvp in preferenceData.PreferenceDataElementsByElementType)
                        {
                            var elementType = kvp.Key;
                            var value = kvp.Value;
                            if (elementType == EPreferenceElementType.TokenResultText)
                            {
                                returnValue.Add(value);
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Applies the same filter as the overload above to every group; a group appears as a key
        /// only when it contributes at least one text.
        /// </summary>
        public Dictionary<EGroupName, HashSet<string>> GetAdds()
        {
            var returnValue = new Dictionary<EGroupName, HashSet<string>>();
            if (PreferencesByGroupName == null) return returnValue;

            foreach (var kvp2 in PreferencesByGroupName)
            {
                foreach (var preferenceData in kvp2.Value)
                {
                    if (preferenceData.EngineDataType == EPreferenceDataType.Addendum && !preferenceData.Subtract)
                    {
                        foreach (var kvp in preferenceData.PreferenceDataElementsByElementType)
                        {
                            var elementType = kvp.Key;
                            var value = kvp.Value;
                            if (elementType == EPreferenceElementType.TokenResultText)
                            {
                                HashSet<string> strings;
                                if (!returnValue.TryGetValue(kvp2.Key, out strings))
                                {
                                    strings = new HashSet<string>();
                                    returnValue[kvp2.Key] = strings;
                                }

                                strings.Add(value);
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing is stored for the key.
        /// </summary>
        public List<PreferenceData> GetMicroEnginePreferences(string key)
        {
            if (PreferencesByMicroEngine != null && PreferencesByMicroEngine.TryGetValue(key, out List<PreferenceData> preferenceData))
            {
                return preferenceData;
            }

            return null;
        }

        /// <summary>
        /// Entries are appended to the existing list, so the same PreferenceData added twice
        /// appears twice.
        /// </summary>
        public void AddGroupNamePreferences(EGroupName key, PreferenceData preferenceData)
        {
            if (PreferencesByGroupName == null)
            {
                PreferencesByGroupName = new Dictionary<EGroupName, List<PreferenceData>>();
            }
            if (!PreferencesByGroupName.ContainsKey(key))
            {
                PreferencesByGroupName[key] = new List<PreferenceData>();
            }

            PreferencesByGroupName[key].Add(preferenceData);
        }

        public void AddMicroEnginePreferences(string key, PreferenceData preferenceData)
        {
            if (PreferencesByMicroEngine == null)
            {
                PreferencesByMicroEngine = new Dictionary<string, List<PreferenceData>>();
            }
            if (!PreferencesByMicroEngine.ContainsKey(key))
            {
                PreferencesByMicroEngine[key] = new List<PreferenceData>();
            }

            PreferencesByMicroEngine[key].Add(preferenceData);
        }

        /// <summary>
        /// A null analysisOptions removes the engine's entry, and the dictionary is only created
        /// when there is something to store; nothing happens when preferences is null.
        /// </summary>
        public static void SetAnalysisOptions(PreferencesPlus preferences, string engineType, AnalysisOptions analysisOptions)
        {
            if (preferences != null)
            {
                if (preferences.AnalysisEngineOptions == null && analysisOptions != null)
                {
                    preferences.AnalysisEngineOptions = new Dictionary<string, AnalysisOptions>();
                }
                if (preferences.AnalysisEngineOptions != null)
                {
                    if (analysisOptions == null)
                    {
                        preferences.AnalysisEngineOptions.Remove(engineType);
                    }
                    else
                    {
                        preferences.AnalysisEngineOptions[engineType] = analysisOptions;
                    }
                }
            }
        }

        /// <summary>
        /// Example: with only a "Default" entry, any engine type, including one stored with a null
        /// value, gets that entry. With no usable entry, or a null preferences, a new
        /// AnalysisOptions with all flags false is returned, so the result is never null.
        /// </summary>
        public static AnalysisOptions GetAnalysisOptions(PreferencesPlus preferences, string engineType)
        {
            AnalysisOptions analysisOptions = null;

            if (preferences != null && preferences.AnalysisEngineOptions != null)
            {
                if (!preferences.AnalysisEngineOptions.TryGetValue(engineType, out analysisOptions)
                    || analysisOptions == null)
                {
                    preferences.AnalysisEngineOptions.TryGetValue("Default", out analysisOptions);
                }
            }

            return analysisOptions ?? (new AnalysisOptions());
        }
    }

    [DataContract]
    public class PreferenceData
    {
        [DataMember(Order = 1)]
        public EPreferenceDataType EngineDataType { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a false value is left out of the serialized output and
        /// reads back as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Subtract;

        /// <summary>
        /// Holds at most one string per element type, since the type is the key.
        /// </summary>
        [DataMember(Order = 2)]
        public IDictionary<EPreferenceElementType, string> PreferenceDataElementsByElementType { get; set; }

        /// <summary>
        /// DataContractSerializer does not run constructors when deserializing, so after
        /// deserialization this dictionary holds only what the data supplied.
        /// </summary>
        public PreferenceData()
        {
            PreferenceDataElementsByElementType = new Dictionary<EPreferenceElementType, string>();
        }
    }

    /// <summary>
    /// Output switches stored per engine type in AnalysisEngineOptions; each is false unless set.
    /// </summary>
    [DataContract]
    public class AnalysisOptions
    {
        [DataMember]
        public bool IncludeDiagnostics { get; set; }

        [DataMember]
        public bool IncludeRejections { get; set; }

        [DataMember]
        public bool IncludeCounts { get; set; }
    }
}
