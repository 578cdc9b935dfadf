/*
 * Sort entity with a SortName and the Tiles that use it; the constructor creates the collection
 * empty.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Collections.Generic;
    
    public class Sort
    {
        public Sort()
        {
            this.Tiles = new HashSet<Tile>();
        }
    
        public int Id { get; set; }
        public string SortName { get; set; }
    
        public virtual ICollection<Tile> Tiles { get; set; }
    }
}
