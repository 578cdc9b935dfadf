using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// DTO for Master List and matching access table.
    /// </summary>
    public class MasterListSetting
    {
        public MasterListSetting()
        {

        }

        /// <summary>
        /// Copies only Id, Name and the minimum count. Abbreviations and the timestamps are left
        /// unset.
        /// </summary>
        public MasterListSetting(MasterList masterList)
        {
            Id = masterList.Id;
            Name = masterList.Name;
            MinimumAbbrOccurCount = masterList.MinimumAbbrOccurCount;
        }

        /// <summary>
        /// Gets or sets the master list id.
        /// (only used with V2 API, ignored in V3)
        /// </summary>
        [XmlIgnore]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the master list profile id.
        /// (only used with V3 API, ignored in V2)
        /// </summary>
        public string ProfileId { get; set; }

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
        public List<MasterListValueSetting> Abbreviations { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the raw term was created.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the raw term was modified.
        /// </summary>
        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// Maps null to null instead of throwing.
        /// </summary>
        public static explicit operator MasterListSetting(MasterList masterList)
        {
            if (masterList == null)
            {
                return null;
            }
            return new MasterListSetting(masterList);
        }
    }
}
