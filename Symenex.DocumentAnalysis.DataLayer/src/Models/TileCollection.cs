/*
 * Tile collection identified by a string TileSetId with a Description, linked to its tiles through
 * TileCollection_Tile rows that start as an empty set.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Collections.Generic;


    public class TileCollection
    {
        public TileCollection()
        {
            this.TileCollection_Tile = new HashSet<TileCollection_Tile>();
        }

        public int Id { get; set; }
        public string TileSetId { get; set; }
        public string Description { get; set; }

        public virtual ICollection<TileCollection_Tile> TileCollection_Tile { get; set; }
    }
}
