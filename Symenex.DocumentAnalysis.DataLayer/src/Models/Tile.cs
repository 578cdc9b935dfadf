/*
 * Tile entity holding display settings such as names, index, abbreviation, help URL, tooltip and
 * dashboard flags. It refers to one Sort and one Graphic. It joins groups and tile collections
 * through the Tile_Group and TileCollection_Tile link rows, whose sets the constructor starts
 * empty.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Tile
    {
        public Tile()
        {
            this.Tile_Group = new HashSet<Tile_Group>();
            this.TileCollection_Tile = new HashSet<TileCollection_Tile>();
        }
    
        public int Id { get; set; }
        public string TileName { get; set; }
        public string TileName2 { get; set; }
        /// <summary>
        /// Non-nullable ints, so every tile row carries both a sort id and a graphics id.
        /// </summary>
        public int SortId { get; set; }
        public int GraphicsId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Stored as a string, so sorting on it orders text, which puts "10" before "9".
        /// </summary>
        public string SortOrder { get; set; }
        public string TileIndex { get; set; }
        public bool ShowSeverity { get; set; }
        public string TileAbbreviation { get; set; }
        public string ReportPrefix { get; set; }
        public string TileHelpUrl { get; set; }
        public bool SortWarningsFirst { get; set; }
        public bool VisibleOnDashboard { get; set; }
        public bool ShowBackButton { get; set; }
        public string Tooltip { get; set; }
    
        public virtual Graphic Graphic { get; set; }
        public virtual Sort Sort { get; set; }
        public virtual ICollection<Tile_Group> Tile_Group { get; set; }
        public virtual ICollection<TileCollection_Tile> TileCollection_Tile { get; set; }
    }
}
