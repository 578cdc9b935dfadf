/*
 * Category entity; its constructor gives a new instance an empty Resources set, so code can add
 * resources without a null check.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Collections.Generic;

    public class Category
    {
        public Category()
        {
            this.Resources = new HashSet<Resource>();
        }

        public int Id { get; set; }
        public string CategoryName { get; set; }
    
        public virtual ICollection<Resource> Resources { get; set; }
    }
}
