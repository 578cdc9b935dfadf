/*
 * Builds lookup tables of display names from the assembly's resource strings, keyed by the names
 * of the EGroupName, ETileName and EResourceType enum values. Most methods look up each enum name,
 * optionally with a suffix, in the requested or current UI culture and keep only non-empty
 * results. UpdateLocalizationGroupInfo fills the gaps in a SoftResponse: it settles the language
 * first, then the localized group names, then inverts those into groups keyed by display name,
 * with each step feeding the next. The versioned variant parses resource strings that hold several
 * version-tagged names and re-keys them by the caller's current versions.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using System.Globalization;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Properties;


namespace Symenex.DocumentAnalysis.Core.Common
{
    public static class Localization
    {
        /// <summary>
        /// Only fields that are null or empty are filled, so values the caller already set are
        /// kept. The order matters because each step reads the result of the one before it.
        /// </summary>
        public static void UpdateLocalizationGroupInfo(SoftResponse response)
        {
            if (string.IsNullOrEmpty(response.LanguageRequested))
            {
                response.LanguageRequested = Thread.CurrentThread.CurrentUICulture.ToString();
            }
                
            // we don't want to override any information that something has passed back to us
            if (response.LocalizedGroupNames == null)
            {
                response.LocalizedGroupNames = GetLocalizedGroupNames(response.LanguageRequested);
            }

            if (response.GroupsByLocalizedGroupName == null)
            {
                // LocalizedGroupNames is non-null at this point, set either by the caller or by
                // the step above, and the inversion relies on that.
                response.GroupsByLocalizedGroupName = GetGroupsByLocalizedGroupName(response.LocalizedGroupNames);
            }
        }

        /// <summary>
        /// Inverts id-to-display-name into display-name-to-groups by walking every entry of
        /// MicroEngineGroupNames.GroupsByGroupNameId. Ids with no localized name are left out, and
        /// ids that share one display name end up in the same list.
        /// </summary>
        private static Dictionary<string, List<MicroEngineGroupName>> GetGroupsByLocalizedGroupName(Dictionary<string, string> localizedGroupNames)
        {
            var groupsByLocalizedGroupName = new Dictionary<string, List<MicroEngineGroupName>>();
            foreach (var pair in MicroEngineGroupNames.GroupsByGroupNameId)
            {
                string localizedGroupName;
                if (localizedGroupNames.TryGetValue(pair.Key, out localizedGroupName))
                {
                    List<MicroEngineGroupName> microEngineGroups;
                    // A null display name is filed under the empty string, since a Dictionary key
                    // cannot be null.
                    if (!groupsByLocalizedGroupName.TryGetValue(localizedGroupName ?? string.Empty,
                        out microEngineGroups))
                    {
                        microEngineGroups = new List<MicroEngineGroupName>();
                        groupsByLocalizedGroupName[localizedGroupName ?? string.Empty] = microEngineGroups;
                    }
                    microEngineGroups.Add(pair.Value);
                }
            }
            return groupsByLocalizedGroupName;
        }        

        private static Dictionary<string, string> GetLocalizedGroupNames(string requestedLanguage, string nameSuffix = null)
        {
            return GetLocalizedDictionary(requestedLanguage, typeof(EGroupName), nameSuffix);
        }

        public static Dictionary<string, string> GetLocalizedTileNames(string requestedLanguage, string nameSuffix = null)
        {
            return GetLocalizedDictionary(requestedLanguage, typeof(ETileName), nameSuffix);
        }

        /// <summary>
        /// The result is keyed by the bare enum name, without the suffix, and holds only the values
        /// whose resource string is non-empty in the chosen culture.
        /// </summary>
        private static Dictionary<string, string> GetLocalizedDictionary(string requestedLanguage, Type enumerationType, string nameSuffix)
        {
            Dictionary<string, string> localizedGroupNames = new Dictionary<string, string>();
            // Any exception other than CultureNotFoundException, for instance one from a null
            // language, lands in the empty catch below, and the entries gathered so far are
            // returned.
            try
            {
                CultureInfo culture;
                try
                {
                    // it is possible that the supplied language string is malformed in which case it won't match any NLP.  If this happens
                    // we will default to the invariant culture.
                    culture = new CultureInfo(requestedLanguage);
                }
                catch (CultureNotFoundException)
                {
                    culture = CultureInfo.InvariantCulture;
                }

                ResourceManager rm = Resources.ResourceManager;
                foreach (object group in Enum.GetValues(enumerationType))
                {
                    // string.Concat calls ToString on the boxed enum value, so the key is the
                    // value's name followed by the suffix; for example, name Foo with suffix
                    // _Short looks up Foo_Short.
                    string temp = string.Concat(group, nameSuffix ?? string.Empty);
                    string localizedGroupName = rm.GetString(temp, culture);
                    if (!string.IsNullOrEmpty(localizedGroupName))
                    {
                        localizedGroupNames[group.ToString()] = localizedGroupName;
                    }
                }
                
            }
            catch
            {
            }            
            return localizedGroupNames;
        }

        /* --- Versioned Microtiles support --- */
        public static Dictionary<string, Dictionary<string, string>> GetVersionedLocalizedTileNames(Dictionary<string, string> currentVersion, string requestedLanguage, string nameSuffix = null)
        {
            return GetVersionedLocalizedDictionary(currentVersion, requestedLanguage, typeof(ETileName), nameSuffix);
        }

        /// <summary>
        /// The result's outer key is the version tag from the resource string, its inner key is the
        /// caller's current version of a tile, and its value is the localized name. An empty
        /// dictionary comes back when currentVersion is null or empty, or when no resource string
        /// has a version|name part.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> GetVersionedLocalizedDictionary(Dictionary<string, string> currentVersion, string requestedLanguage, Type enumerationType, string nameSuffix)
        {
            Dictionary<string, Dictionary<string, string>> localizedMicrotileNames = new Dictionary<string, Dictionary<string,string>>();
            Dictionary<string, Dictionary<string, string>> versionedMicrotileNames = new Dictionary<string, Dictionary<string, string>>();

            // retrieve all Microtile names from the localization file
            try
            {
                CultureInfo culture;
                try
                {
                    // it is possible that the supplied language string is malformed in which case it won't match any NLP.  If this happens
                    // we will default to the invariant culture.
                    culture = new CultureInfo(requestedLanguage);
                }
                catch (CultureNotFoundException)
                {
                    culture = CultureInfo.InvariantCulture;
                }

                ResourceManager rm = Resources.ResourceManager;
                foreach (object group in Enum.GetValues(enumerationType))
                {
                    string temp = string.Concat(group, nameSuffix ?? string.Empty);
                    string localizedGroupName = rm.GetString(temp, culture);
                    if (!string.IsNullOrEmpty(localizedGroupName))
                    {
                        // Resource strings hold '#'-separated entries of the form version|name.
                        // For example, 1|Alpha#2|Beta for tile T stores Alpha under version 1 and
                        // Beta under version 2, both keyed by T.
                        var splitNames = localizedGroupName.Split('#');
                        if (splitNames.Length > 0)
                        {
                            foreach (string splitName in splitNames)
                            {
                                string[] nameParts = splitName.Split('|');
                                // Entries without a '|' are skipped, and anything after the second
                                // part is ignored. A later entry with the same version for the
                                // same tile overwrites an earlier one.
                                if (nameParts.Length > 1)
                                {
                                    string version = nameParts[0];
                                    string name = nameParts[1];
                                    Dictionary<string, string> microtileNamesVersion;
                                    if (!localizedMicrotileNames.TryGetValue(version, out microtileNamesVersion))
                                    {
                                        microtileNamesVersion = new Dictionary<string, string>();
                                        localizedMicrotileNames[version] = microtileNamesVersion;
                                    }
                                    microtileNamesVersion[group.ToString()] = name;
                                }             
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // select the name based on the version of the Microtile
            if (currentVersion != null && currentVersion.Count > 0)
            {
                // Second pass: each tile name is looked up in currentVersion and is replaced by
                // the version string found there; tiles absent from currentVersion are dropped.
                foreach (KeyValuePair<string, Dictionary<string, string>> localizedMicrotileName in localizedMicrotileNames)
                {
                    string versionLocalized = localizedMicrotileName.Key;
                    var localizedNameByGroup = localizedMicrotileName.Value;
                    if (localizedNameByGroup != null)
                    {
                        foreach (KeyValuePair<string, string> nameByGroup in localizedNameByGroup)
                        {
                            string microtileGroupName = nameByGroup.Key;
                            string localizedName = nameByGroup.Value;
                            string microtileVersion;
                            if (currentVersion.TryGetValue(microtileGroupName, out microtileVersion))
                            {
                                Dictionary<string, string> microtileNamesVersioned;
                                if (!versionedMicrotileNames.TryGetValue(versionLocalized, out microtileNamesVersioned))
                                {
                                    versionedMicrotileNames[versionLocalized] = new Dictionary<string, string>();
                                    microtileNamesVersioned = versionedMicrotileNames[versionLocalized];
                                }
                                // The inner key is the caller's version value, not the tile name:
                                // with currentVersion {T: v7} and resource 1|Alpha, the result is
                                // [1][v7] = Alpha. Two tiles with the same current version under
                                // one resource version overwrite each other.
                                microtileNamesVersioned[microtileVersion] = localizedName;
                            }
                        }
                    }
                }
            }
            return versionedMicrotileNames;
        }

        /* --- end Microtile versioning --- */

        public static Dictionary<string, EGroupName> GetCategoriesLocalized()
        {
            Dictionary<string, EGroupName> groups = new Dictionary<string, EGroupName>();
            foreach (object group in Enum.GetValues(typeof(EGroupName)))
            {
                // GetString without a culture argument uses the current UI culture.
                string test = Resources.ResourceManager.GetString(group.ToString());
                // When several enum values share one display name, only the first in enum order is
                // kept; the rest are skipped rather than causing a duplicate-key error.
                if (!string.IsNullOrEmpty(test) && !groups.ContainsKey(test))
                {
                    groups.Add(Resources.ResourceManager.GetString(group.ToString()), (EGroupName)group);
                }
            }
            return groups;
        }

        /// <summary>
        /// Works like GetCategoriesLocalized but keeps every enum value that shares a display name,
        /// listed in enum order.
        /// </summary>
        public static Dictionary<string, List<EGroupName>> GetLocalizedGroups()
        {
            Dictionary<string, List<EGroupName>> groupsList = new Dictionary<string, List<EGroupName>>();
            foreach (object group in Enum.GetValues(typeof(EGroupName)))
            {
                if (group != null)
                {
                    string localizedString = Resources.ResourceManager.GetString(group.ToString());
                    if (!string.IsNullOrEmpty(localizedString))
                    {
                        if (!groupsList.TryGetValue(localizedString, out List<EGroupName> internalList))
                        {
                            internalList = new List<EGroupName>();
                            groupsList[localizedString] = internalList;
                        }
                        internalList.Add((EGroupName)group);
                    }
                }
            }
            return groupsList;
        }

        /// <summary>
        /// Filled once, at type initialization, with the display names in the UI culture current at
        /// that moment. The collection initializer calls Add, so both resource strings must be
        /// non-null and different.
        /// </summary>
        public static Dictionary<string, EResourceType> ResourceTypes = new Dictionary<string, EResourceType> 
        {
            { Resources.ResourceManager.GetString(EResourceType.Ignore.ToString()), EResourceType.Ignore},
            { Resources.ResourceManager.GetString(EResourceType.Recognize.ToString()), EResourceType.Recognize}
        };
    }
}
