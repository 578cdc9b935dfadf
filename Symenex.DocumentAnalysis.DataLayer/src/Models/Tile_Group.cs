/*
 * Link row tying one Tile to one Group, with an extra ReportGroup string stored for each pairing.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    public class Tile_Group
    {
        public int Id { get; set; }
        public int TileId { get; set; }
        public int GroupId { get; set; }
        public string ReportGroup { get; set; }
    
        public virtual Group Group { get; set; }
        public virtual Tile Tile { get; set; }
    }
}
