/*
 * Row shape returned by sp_EXE_MAPS; its properties match those of the EXE_MAPS entity.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    public class sp_EXE_MAPS_Result
    {
        public string TileSetId { get; set; }
        public string Dep_EngineName { get; set; }
        public Nullable<int> Order { get; set; }
    }
}
