/*
 * Builds the settings for one phrase group list from a PreferenceData record by reading its id and
 * name from the record's element dictionary. The constructor throws ArgumentNullException when the
 * record or its dictionary is null, and NotSupportedException for any data type other than
 * PhraseGroupList. The explicit cast returns null for a null record or another data type. The
 * contained phrase group settings are not filled here; a caller must assign them.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /**
     * Represents a GROUP of phrase group file (docx) preference settings.
     */
    public class PhraseGroupListSetting
    {
        public PhraseGroupListSetting()
        {
            
        }

        /// <summary>
        /// Missing elements are not errors; the matching property keeps its default, 0 for Id and
        /// null for Name.
        /// </summary>
        public PhraseGroupListSetting(PreferenceData preference)
        {
            if (preference?.PreferenceDataElementsByElementType == null)
            {
                throw new ArgumentNullException();
            }

            switch (preference.EngineDataType)
            {
                case EPreferenceDataType.PhraseGroupList:
                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseListId,
                            out string phraseListIdElement))
                    {
                        // TryParse writes 0 when parsing fails, so an element such as "abc" sets
                        // Id to 0 without an error.
                        Int32.TryParse(phraseListIdElement, out int phraseListId);
                        Id = phraseListId;
                    }

                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseListName,
                            out string phraseListNameElement))
                    {
                        Name = phraseListNameElement;
                    }

                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public static explicit operator PhraseGroupListSetting(PreferenceData preference)
        {
            // With a null record, ?. yields null, which differs from PhraseGroupList, so null is
            // returned. A matching record with a null element dictionary still reaches the
            // constructor and throws.
            if (preference?.EngineDataType != EPreferenceDataType.PhraseGroupList)
            {
                return null;
            }

            return new PhraseGroupListSetting(preference);
        }

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Null until assigned; neither constructor fills it.
        /// </summary>
        public List<PhraseGroupSetting> PhraseGroupSettings { get; set; }
    }
}
