/*
 * Holds one abbreviation row of a master list and builds it from a PreferenceData whose element
 * map stores the id, both forms and two rule names as strings. The constructor copies whatever
 * keys are present. The explicit cast wraps it and returns null unless both the abbreviated and
 * expanded forms contain non-whitespace text.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// DTO for the Master List table.
    /// </summary>
    public class MasterListAbbreviation
    {
        /// <summary>
        /// Gets or sets the id of the master list table containing this row.
        /// </summary>
        public int MasterListId { get; set; }

        /// <summary>
        /// Gets or sets the abbreviated form.
        /// </summary>
        public string AbbreviatedForm { get; set; }

        /// <summary>
        /// Gets or sets the expanded form.
        /// </summary>
        public string ExpandedForm { get; set; }

        /// <summary>
        /// Gets or sets the LOA QC rule.
        /// </summary>
        public ELoaRule LoaRule { get; set; }

        /// <summary>
        /// Gets or sets the Usage QC rule.
        /// </summary>
        public EExpandRule ExpandRule { get; set; }

        public MasterListAbbreviation()
        {
        }

        /// <summary>
        /// Requires a non-null preference and element map, else ArgumentNullException. Only
        /// MasterListAbbr fills fields; the other listed types throw NotSupportedException, and
        /// None or unlisted types leave the defaults.
        /// </summary>
        public MasterListAbbreviation(PreferenceData preference)
        {
            if (preference?.PreferenceDataElementsByElementType == null)
            {
                throw new ArgumentNullException();
            }

            EPreferenceDataType dataType = preference.EngineDataType;
            switch (dataType)
            {
                case EPreferenceDataType.MasterListAbbr:
                {
                    string id;
                    if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.MasterListId, out id))
                    {
                        // An unparsable id is stored as 0 rather than left unchanged.
                        int.TryParse(id, out int id_tmp);
                        this.MasterListId = id_tmp;
                    }

                    string abbreviatedForm;
                    if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.AbbreviatedForm, out abbreviatedForm))
                    {
                        this.AbbreviatedForm = abbreviatedForm;
                    }

                    string expandedForm;
                    if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.ExpandedForm, out expandedForm))
                    {
                        this.ExpandedForm = expandedForm;
                    }

                    string expandRuleStr;
                    if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.UsageQcRule, out expandRuleStr))
                    {
                        // On failure the rule falls back to the enum's zero value. This
                        // Enum.TryParse overload is case-sensitive and also accepts numeric
                        // strings, so "3" parses even if no member has that value.
                        Enum.TryParse(expandRuleStr, out EExpandRule expandRule);
                        this.ExpandRule = expandRule;
                    }

                    string loaRuleStr;
                    if (preference.PreferenceDataElementsByElementType.TryGetValue(EPreferenceElementType.TableQcRule, out loaRuleStr))
                    {
                        Enum.TryParse(loaRuleStr, out ELoaRule loaRule);
                        this.LoaRule = loaRule;
                    }
                }
                    break;
                case EPreferenceDataType.Pattern:
                case EPreferenceDataType.Title:
                case EPreferenceDataType.Graphics:
                case EPreferenceDataType.Addendum:
                case EPreferenceDataType.MasterList:
                    throw new NotSupportedException();
                case EPreferenceDataType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike MasterList's cast, this one has no type check: a preference of another listed
        /// type throws NotSupportedException from the constructor, and one of type None yields null
        /// because its forms stay empty.
        /// </summary>
        public static explicit operator MasterListAbbreviation(PreferenceData preference)
        {
            if (preference != null)
            {
                MasterListAbbreviation masterList = new MasterListAbbreviation(preference);

                // The UI sends a blank array when it has an existing Raw MasterList with no abbreviations.
                if (!string.IsNullOrWhiteSpace(masterList.AbbreviatedForm) && !string.IsNullOrWhiteSpace(masterList.ExpandedForm))
                {
                    return masterList;
                }
            }
            return null;
        }
    }
}
