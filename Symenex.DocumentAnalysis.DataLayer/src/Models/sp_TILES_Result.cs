/*
 * Flat row shape returned by sp_TILES that carries, in one object, fields that the entities spread
 * over Tile, Sort, Graphic, Group, GroupRisk and Tile_Group.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    public class sp_TILES_Result
    {
        public string TileName { get; set; }
        public string TileSetId { get; set; }
        public string TileName2 { get; set; }
        public string TileIndex { get; set; }
        /// <summary>
        /// Several fields that are non-nullable on the entities, such as ShowSeverity, TileId and
        /// AllowForget, are nullable here, so callers must handle null before using them as bool or
        /// int.
        /// </summary>
        public Nullable<bool> ShowSeverity { get; set; }
        public string Type { get; set; }
        public string SortName { get; set; }
        public string SortOrder { get; set; }
        public string FileName { get; set; }
        public Nullable<int> FileId { get; set; }
        public string GroupName { get; set; }
        public string EngineName { get; set; }
        public int GroupId { get; set; }
        public Nullable<int> TileId { get; set; }
        public string TileAbbreviation { get; set; }
        public string TileHelpUrl { get; set; }
        /// <summary>
        /// Strings here, while GroupRisk stores RiskObjectToCount and RiskType as ints.
        /// </summary>
        public string RiskObjectToCount { get; set; }
        public string RiskType { get; set; }
        public Nullable<int> RiskCorrection { get; set; }
        public Nullable<bool> InTotal { get; set; }
        public Nullable<bool> AllowForget { get; set; }
        public Nullable<bool> DoubleHighlight { get; set; }
        public string ReportGroup { get; set; }
        public string ReportPrefix { get; set; }
        /// <summary>
        /// Non-nullable, unlike the earlier bool fields, so a null for these columns from the
        /// procedure makes materializing the row fail.
        /// </summary>
        public bool SortWarningsFirst { get; set; }
        public bool VisibleOnDashboard { get; set; }
        public bool ShowBackButton { get; set; }
        public string Tooltip { get; set; }
    }
}
