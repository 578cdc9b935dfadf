/*
 * Builds, on first use, a tree of phrase group lists from a micro engine's flat preference records
 * and keeps it for later calls. The constructor only fetches the records. The PhraseGroupLists
 * getter calls GetPhraseGroupLists once, which sorts each record by its data type into an Id-keyed
 * dictionary. It then attaches groups to lists and phrases to groups through their parent Id
 * fields. Failures and missing preferences both end as an empty collection, which is cached like
 * any other result.
 */
namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DatabasePhraseList
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Symenex.DocumentAnalysis.Core.Common;

    /// <summary>
    /// Volatile store container for <see cref="PhraseValueSetting">Phrases</see> and <see cref="PhraseGroupSetting">PhraseGroups</see> loaded from the preferences
    /// </summary>
    internal class PhraseDataStoreAgent : IPhraseDataStoreAgent
    {
        /// <summary>
        /// Stays null until PhraseGroupLists is first read. Once set it is never cleared, so later
        /// preference changes are not seen by this instance.
        /// </summary>
        private ICollection<PhraseGroupListSetting> _phraseGroupLists;
        private List<PreferenceData> PhraseGroupListPreferences { get; }

        /// <summary>
        /// Gets the phrase group lists
        /// </summary>
        public ICollection<PhraseGroupListSetting> PhraseGroupLists => this._phraseGroupLists ?? (this._phraseGroupLists = this.GetPhraseGroupLists());

        internal PhraseDataStoreAgent(PreferencesPlus preferences, string microEngineName)
        {
            // A null preferences object leaves this null, which the conversion turns into an empty
            // result.
            this.PhraseGroupListPreferences = preferences?.GetMicroEnginePreferences(microEngineName);
        }

        private ICollection<PhraseGroupListSetting> GetPhraseGroupLists()
        {
            List<PhraseGroupListSetting> phraseGroupLists = null;

            try
            {
                // Any exception thrown while converting is swallowed and the getter falls back to
                // an empty list, so a caller cannot tell a failure from having no lists.
                phraseGroupLists = ConvertPhraseGroupListPreferences(this.PhraseGroupListPreferences);
            }
            catch (Exception)
            {
            }

            return phraseGroupLists ?? new List<PhraseGroupListSetting>();
        }

        private List<PhraseGroupListSetting> ConvertPhraseGroupListPreferences(ICollection<PreferenceData> phraseGroupListPreferences)
        {
            List<PhraseGroupListSetting> phraseGroupLists = null;

            if (phraseGroupListPreferences != null)
            {
                var preferencePhraseGroupList = new Dictionary<int, PhraseGroupListSetting>();
                var preferencePhraseGroups = new Dictionary<int, PhraseGroupSetting>();
                var preferencePhrases = new Dictionary<int, PhraseValueSetting>();
                // Records of other data types are ignored. When two records of one type share an
                // Id, the first one seen is kept and the later one is dropped.
                foreach (var pref in phraseGroupListPreferences)
                {
                    var type = pref.EngineDataType;
                    switch (type)
                    {
                        case EPreferenceDataType.PhraseGroupList: // lists
                            var phraseGroupList = (PhraseGroupListSetting)pref;
                            if (phraseGroupList != null)
                            {
                                if (!preferencePhraseGroupList.ContainsKey(phraseGroupList.Id))
                                {
                                    preferencePhraseGroupList.Add(phraseGroupList.Id, phraseGroupList);
                                }
                            }
                            break;

                        case EPreferenceDataType.PhraseGroup: // Groups
                            var phraseGroup = (PhraseGroupSetting)pref;
                            if (phraseGroup != null)
                            {
                                if (!preferencePhraseGroups.ContainsKey(phraseGroup.Id))
                                {
                                    preferencePhraseGroups.Add(phraseGroup.Id, phraseGroup);
                                }
                            }
                            break;

                        case EPreferenceDataType.PhraseValue: // Phrases
                            var phrase = (PhraseValueSetting)pref;
                            if (phrase != null)
                            {
                                if (!preferencePhrases.ContainsKey(phrase.Id))
                                {
                                    preferencePhrases.Add(phrase.Id, phrase);
                                }
                            }
                            break;
                    }
                }

                // Link Groups->Lists
                foreach (var phraseGroupListSetting in preferencePhraseGroupList.Values)
                {
                    // Groups whose PhraseGroupListId matches no list are never attached, and
                    // phrases whose PhraseGroupId matches no attached group are dropped, so only
                    // records reachable from a list appear in the result. Each list scans every
                    // group, and each attached group scans every phrase.
                    phraseGroupListSetting.PhraseGroupSettings = preferencePhraseGroups.Values
                        .Where(x => x.PhraseGroupListId == phraseGroupListSetting.Id)
                        .ToList();

                    // and Phrases->Groups
                    foreach (var phraseGroupSetting in phraseGroupListSetting.PhraseGroupSettings)
                    {
                        // Overwrites any Phrases the group already had. A group with no matching
                        // phrases gets an empty list, not null.
                        phraseGroupSetting.Phrases = preferencePhrases.Values.Where(x => x.PhraseGroupId == phraseGroupSetting.Id).ToList();
                    }
                }

                // Returns the list records themselves, with their group and phrase properties now
                // set.
                phraseGroupLists = preferencePhraseGroupList.Values.ToList();
            }

            return phraseGroupLists;
        }
    }
}
