/*
 * Replaces group-name identifiers on a response's populated result sets, their token results and
 * its tile groups with localized display names. Think first has the shared localization helper
 * fill response.LocalizedGroupNames and only then passes that dictionary to ApplyLocalizedStrings,
 * so the lookup exists before any name is applied. When an identifier has no localized entry,
 * result sets and token results fall back to the identifier itself, while tile groups keep the
 * name they already hold.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Localization
{
    internal class MicroEngineLocalizeResults : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // ensrure that populated result sets have localized group names available for use in response
            Common.Localization.UpdateLocalizationGroupInfo(response);

            // localize populated result sets
            ApplyLocalizedStrings(response, response.LocalizedGroupNames);

            return;
        }

        /// <summary>
        /// Changes the response in place and returns nothing. Only sets with at least one token
        /// result are touched. For example, a set whose GroupNameId has no dictionary entry ends
        /// with GroupName equal to GroupNameId.
        /// </summary>
        public static void ApplyLocalizedStrings(SoftResponse rawResponse, Dictionary<string, string> localizedGroupNamesDictionary)
        {
            foreach (var lazyPopulationSet in rawResponse.LazyPopulationSets)
            {
                // A set whose TokenResults is null or empty is skipped entirely, so its GroupName
                // and any stale names stay as they were.
                if (lazyPopulationSet.TokenResults != null && lazyPopulationSet.TokenResults.Count != 0)
                {
                    // localize the group name
                    if (lazyPopulationSet.GroupNameId != null)
                    {
                        string groupName;
                        if (lazyPopulationSet.GroupNameId != null && localizedGroupNamesDictionary.TryGetValue(lazyPopulationSet.GroupNameId, out groupName))
                        {
                            lazyPopulationSet.GroupName = groupName;
                        }
                        else
                        {
                            lazyPopulationSet.GroupName = lazyPopulationSet.GroupNameId;
                        }
                    }

                    // localize the subresult group names
                    foreach (var tokenResult in lazyPopulationSet.TokenResults)
                    {
                        // Null entries and results without an identifier are left alone; the rest
                        // get either the localized name or their identifier as a fallback.
                        if (tokenResult != null && tokenResult.GroupNameId != null)
                        {
                            string groupName;
                            if (localizedGroupNamesDictionary.TryGetValue(tokenResult.GroupNameId, out groupName))
                            {
                                tokenResult.GroupName = groupName;
                            }
                            else
                            {
                                tokenResult.GroupName = tokenResult.GroupNameId;
                            }
                        }
                    }
                }
            }

            // localize tile group names
            foreach (var tile in rawResponse.Tiles)
            {
                // Tiles with no group list are skipped rather than treated as an error.
                if (tile.Groups == null)
                {
                    continue;
                }

                foreach (var microEngineGroup in tile.Groups)
                {
                    // the group name in this group is actually the GroupNameId until it is replaced by the localized group name.
                    string groupName;
                    // There is no else branch here, so a tile group whose name has no entry keeps
                    // its current value.
                    if (localizedGroupNamesDictionary.TryGetValue(microEngineGroup.GroupName, out groupName))
                    {
                        microEngineGroup.GroupName = groupName;
                    }
                }
            }

        }
    }
}
