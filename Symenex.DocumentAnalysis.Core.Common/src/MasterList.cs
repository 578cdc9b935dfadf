/*
 * Holds a master list's id, name and minimum abbreviation occurrence count, and can be built from
 * a PreferenceData whose element map carries those values as strings. The explicit cast is the
 * guarded entry point that only converts MasterList-typed data.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// DTO for Master List and matching access table.
    /// </summary>
    public class MasterList
    {
        public MasterList()
        {

        }

        /// <summary>
        /// Throws ArgumentNullException when the preference or its element map is null. Only the
        /// MasterList type fills fields; the other listed types throw NotSupportedException, while
        /// None and unlisted values leave every property at its default. Abbreviations is never set
        /// here and stays null.
        /// </summary>
        public MasterList(PreferenceData preference)
        {
            if (preference?.PreferenceDataElementsByElementType == null)
            {
                throw new ArgumentNullException();
            }

            EPreferenceDataType dataType = preference.EngineDataType;
            switch (dataType)
            {
                case EPreferenceDataType.MasterList:
                    {
                        string id;
                        if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.MasterListId, out id))
                        {
                            // A value that does not parse still overwrites Id, with 0: "12" gives
                            // 12, and "abc" gives 0. A missing key leaves the property untouched.
                            int.TryParse(id, out int id_tmp);
                            this.Id = id_tmp;
                        }

                        string name;
                        if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.MasterListName, out name))
                        {
                            this.Name = name;
                        }

                        string minCountStr;
                        if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.QcMinimumAbbrOccurCount, out minCountStr))
                        {
                            int.TryParse(minCountStr, out int minCount);
                            this.MinimumAbbrOccurCount = minCount;
                        }
                    }
                    break;
                case EPreferenceDataType.Pattern:
                case EPreferenceDataType.Title:
                case EPreferenceDataType.Graphics:
                case EPreferenceDataType.Addendum:
                case EPreferenceDataType.MasterListAbbr:
                    throw new NotSupportedException();
                case EPreferenceDataType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets or sets the master list id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the Master List.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Master List minimum abbreviation occurrence count.
        /// </summary>
        public int MinimumAbbrOccurCount { get; set; }

        /// <summary>
        /// Gets or sets the abbreviations in the Master List table.
        /// </summary>
        public List<MasterListAbbreviation> Abbreviations { get; set; }

        public static explicit operator MasterList(PreferenceData preference)
        {
            // Null input or any other data type yields null, so the cast never reaches the
            // NotSupportedException branch; a null element map still throws.
            if (preference?.EngineDataType != EPreferenceDataType.MasterList)
            {
                return null;
            }
            return new MasterList(preference);
        }
    }
}
