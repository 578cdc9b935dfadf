/*
 * Resource type lookup entity: a name plus the Resources of that type, a collection the
 * constructor starts empty.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Collections.Generic;

    public class ResourceType
    {
        public ResourceType()
        {
            this.Resources = new HashSet<Resource>();
        }

        public int Id { get; set; }
        public string ResourceTypeName { get; set; }
    
        public virtual ICollection<Resource> Resources { get; set; }
    }
}
