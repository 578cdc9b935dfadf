/*
 * Graphic entity naming a file, with an optional FileId, and holding a Tiles collection that the
 * constructor starts empty.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;

    public class Graphic
    {
        public Graphic()
        {
            this.Tiles = new HashSet<Tile>();
        }

        public int Id { get; set; }
        public string FileName { get; set; }
        public Nullable<int> FileId { get; set; }
    
        public virtual ICollection<Tile> Tiles { get; set; }
    }
}
