/*
 * Link row joining one TileCollection to one Tile with its own Id, so a tile can sit in many
 * collections.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    public class TileCollection_Tile
    {
        public int Id { get; set; }
        public int TileCollectionId { get; set; }
        public int TileId { get; set; }
    
        public virtual TileCollection TileCollection { get; set; }
        public virtual Tile Tile { get; set; }
    }
}
