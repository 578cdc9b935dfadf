using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// DTO for the Master List Abbreviations
    /// </summary>
    public class MasterListValueSetting
    {
        /// <summary>
        /// Gets or sets the master list row id.
        /// </summary>
        public int Id { get; set; }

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
        /// Gets or sets the LOA QC rule ("Always Require Exact Instances", "Never Require", "Require Until First Use").
        /// </summary>
        public string LoaRule { get; set; }

        /// <summary>
        /// Gets or sets the Usage QC rule ("Only Require Usage Within LOA", "Never Require", "Require Usage Prior To LOA").
        /// </summary>
        public string ExpandRule { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the raw term was created.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the raw term was modified.
        /// </summary>
        public DateTime ModifiedDateTime { get; set; }

        public MasterListValueSetting()
        {            
        }

        /// <summary>
        /// Rules are stored as enum names, not the display phrases, and Id and the timestamps are
        /// left unset. A null argument throws.
        /// </summary>
        public MasterListValueSetting(MasterListAbbreviation masterListabbreviation)
        {
            MasterListId = masterListabbreviation.MasterListId;
            AbbreviatedForm = masterListabbreviation.AbbreviatedForm;
            ExpandedForm = masterListabbreviation.ExpandedForm;
            ExpandRule = masterListabbreviation.ExpandRule.ToString();
            LoaRule = masterListabbreviation.LoaRule.ToString();
        }

        /// <summary>
        /// Rows lacking either form become null, the same filter used when converting from
        /// PreferenceData.
        /// </summary>
        public static explicit operator MasterListValueSetting(MasterListAbbreviation masterListAbbreviation)
        {
            if (masterListAbbreviation != null && !string.IsNullOrWhiteSpace(masterListAbbreviation.AbbreviatedForm) && !string.IsNullOrWhiteSpace(masterListAbbreviation.ExpandedForm))
            {
                return new MasterListValueSetting(masterListAbbreviation);
            }
            return null;
        }
    }
}
