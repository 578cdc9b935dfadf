/*
 * Builds one phrase entry from a PreferenceData record: its id, its group id, its text and whether
 * it is proper. Each is read from the record's element dictionary. The constructor throws
 * ArgumentNullException for a null record or dictionary, and NotSupportedException when the data
 * type is not PhraseValue; the explicit cast returns null for other types instead. EscapedValue
 * turns the placeholder codes in Value into real characters and computes that text lazily on first
 * read.
 */
using System;
using System.Xml.Serialization;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class PhraseValueSetting
    {
        /// <summary>
        /// Holds the escaped text after the first read of EscapedValue; null means it has not been
        /// computed yet.
        /// </summary>
        private string _escapedValue;

        public PhraseValueSetting()
        {
            
        } 

        /// <summary>
        /// Missing elements leave their properties at defaults: 0 for the ids, null for Value and
        /// false for IsProper. The date properties are never set here.
        /// </summary>
        public PhraseValueSetting(PreferenceData preference)
        {
            if (preference?.PreferenceDataElementsByElementType == null)
            {
                throw new ArgumentNullException();
            }

            switch (preference.EngineDataType)
            {
                case EPreferenceDataType.PhraseValue:
                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseId,
                            out string phraseIdElement))
                    {
                        // TryParse writes 0 on failure, so a non-numeric id gives Id 0 without an
                        // error.
                        Int32.TryParse(phraseIdElement, out int phraseId);
                        Id = phraseId;
                    }

                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseGroupId,
                            out string phraseGroupIdElement))
                    {
                        // Links this phrase to its group's Id; a bad value silently becomes 0.
                        Int32.TryParse(phraseGroupIdElement, out int phraseGroupId);
                        PhraseGroupId = phraseGroupId;
                    }


                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseValue,
                            out string phrase))
                    {
                        Value = phrase;
                    }

                    if (preference.PreferenceDataElementsByElementType
                        .TryGetValue(EPreferenceElementType.PhraseIsProper,
                            out string phraseIsProper))
                    {
                        // Boolean.TryParse accepts "true" or "false" in any letter case; anything
                        // else, e.g. "yes", yields false.
                        Boolean.TryParse(phraseIsProper, out bool isProper);
                        IsProper = isProper;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public static explicit operator PhraseValueSetting(PreferenceData preference)
        {
            // A null record gives null through ?., and a record of any other type also returns
            // null rather than throwing.
            if (preference?.EngineDataType != EPreferenceDataType.PhraseValue)
            {
                return null;
            }

            return new PhraseValueSetting(preference);
        }

        /// <summary>
        /// XmlSerializer skips Id, so it comes back as 0 after an XML round trip, while
        /// PhraseGroupId and Value are kept.
        /// </summary>
        [XmlIgnore]
        public int Id { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Computed from Value on the first read and stored in _escapedValue; later reads return
        /// the stored text without calling Escape again.
        /// </summary>
        public string EscapedValue
        {
            get
            {
                if (_escapedValue == null)
                {
                    _escapedValue = Escape(Value);
                }

                return _escapedValue;
            }
        }

        private string Escape(string text)
        {
            // Replaces "^nbs" with the Characters.SpaceNonbreaking character first and then "^nbh"
            // with the substitute string; e.g. "a^nbsb^nbhc" becomes "a", that space character,
            // "b", the hyphen substitute, "c".
            return text
                .Replace("^nbs", Characters.SpaceNonbreaking.ToString())
                .Replace("^nbh", StringHelper.NonBreakingHyphenSubstituteString);
        }

        public int PhraseGroupId { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime ModifiedDateTime { get; set; }

        public bool IsProper { get; set; }
    }
}
