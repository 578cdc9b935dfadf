/*
 * Named list owned by a profile, with timestamps, a minimum occurrence count and its
 * MasterListValue entries; the entry collection is created empty by the constructor.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;

    public class MasterList
    {
        public MasterList()
        {
            this.MasterListValues = new HashSet<MasterListValue>();
        }

        public int Id { get; set; }
        /// <summary>
        /// A string, matching the type of Profile.Guid.
        /// </summary>
        public string ProfileId { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
        public string Name { get; set; }
        public int MinimumAbbrOccurCount { get; set; }
    
        public virtual Profile Profile { get; set; }
        public virtual ICollection<MasterListValue> MasterListValues { get; set; }
    }
}
