/*
 * Entity holding a Description and the DefinedTermFormatValue rows linked to it; the constructor
 * starts that collection as an empty HashSet, so it is not null on a newly built object.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Collections.Generic;

    public class DefinedTermDescriptionGroup
    {
        public DefinedTermDescriptionGroup()
        {
            this.DefinedTermFormatValues = new HashSet<DefinedTermFormatValue>();
        }

        public int Id { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<DefinedTermFormatValue> DefinedTermFormatValues { get; set; }
    }
}
