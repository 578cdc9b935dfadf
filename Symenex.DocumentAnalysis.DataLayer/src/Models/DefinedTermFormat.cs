/*
 * Entity tying a set of DefinedTermFormatValue rows to a Profile, with a creation date; the value
 * collection starts empty in the constructor.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;

    public class DefinedTermFormat
    {
        public DefinedTermFormat()
        {
            this.DefinedTermFormatValues = new HashSet<DefinedTermFormatValue>();
        }

        public int Id { get; set; }
        /// <summary>
        /// A string, matching the type of Profile.Guid rather than an integer id.
        /// </summary>
        public string ProfileId { get; set; }
        public System.DateTime CreatedDate { get; set; }
    
        public virtual Profile Profile { get; set; }
        public virtual ICollection<DefinedTermFormatValue> DefinedTermFormatValues { get; set; }
    }
}
