/*
 * Entity with a TileSetId, a Dep_EngineName and a nullable Order; it has no Id property.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    public class EXE_MAPS
    {
        public string TileSetId { get; set; }
        public string Dep_EngineName { get; set; }
        public Nullable<int> Order { get; set; }
    }
}
