/*
 * Builds the settings for one phrase group from a PreferenceData record: its id, its
 * EProperPhraseSetting value and the id of the list it belongs to, each read from the record's
 * element dictionary. The constructor throws ArgumentNullException for a null record or
 * dictionary, and NotSupportedException when the data type is not PhraseGroup. The explicit cast
 * returns null for those other types instead. Its phrases are left for the caller to assign.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /**
     * Represents a single phrase group (ie, one spreadsheet tab)
     */
    public class PhraseGroupSetting
    {
        public PhraseGroupSetting()
        {
            
        }

        /// <summary>
        /// Each element is optional; a missing one leaves its property at the default, 0 or the
        /// enum's zero value.
        /// </summary>
        public PhraseGroupSetting(PreferenceData preference)
        {
            if (preference?.PreferenceDataElementsByElementType == null)
            {
                throw new ArgumentNullException();
            }

            switch (preference.EngineDataType)
            {
                case EPreferenceDataType.PhraseGroup:
                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseGroupId, 
                            out string phraseGroupIdElement))
                    {
                        // On a parse failure TryParse writes 0, so a bad id becomes 0 silently.
                        Int32.TryParse(phraseGroupIdElement, out int phraseGroupId);
                        Id = phraseGroupId;
                    }

                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseGroupSettings, 
                            out string phraseGroupSettingsElement))
                    {
                        // Unlike the id elements, this one is parsed strictly. Enum.Parse matches
                        // member names case-sensitively and also accepts numeric strings, even
                        // ones that match no member; an unknown name throws ArgumentException, and
                        // that exception leaves the constructor.
                        Settings = (EProperPhraseSetting)Enum
                            .Parse(typeof(EProperPhraseSetting), phraseGroupSettingsElement);
                    }

                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseListId, 
                            out string phraseListIdElement))
                    {
                        // Same silent fallback to 0 as the group id; this value links the group to
                        // its parent list's Id.
                        Int32.TryParse(phraseListIdElement, out int phraseListId);
                        PhraseGroupListId = phraseListId;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public static explicit operator PhraseGroupSetting(PreferenceData preference)
        {
            // A null record or any other data type returns null instead of throwing; a PhraseGroup
            // record with a null dictionary still throws in the constructor.
            if (preference?.EngineDataType != EPreferenceDataType.PhraseGroup)
            {
                return null;
            }

            return new PhraseGroupSetting(preference);
        }

        /// <summary>
        /// XmlSerializer skips Id, so after an XML round trip it is 0 while PhraseGroupListId and
        /// Settings are kept.
        /// </summary>
        [XmlIgnore]
        public int Id { get; set; }

        public int PhraseGroupListId { get; set; }

        public EProperPhraseSetting Settings { get; set; }

        /// <summary>
        /// Null until assigned; the constructors leave it unset.
        /// </summary>
        public List<PhraseValueSetting> Phrases { get; set; }

    }
}
