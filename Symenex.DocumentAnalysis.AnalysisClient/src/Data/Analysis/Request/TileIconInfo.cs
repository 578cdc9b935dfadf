/*
 * Plain settable holder for a tile icon's file id and name.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public class TileIconInfo : ITileIconInfo
    {
        public string FileId { get; set; }

        public string FileName { get; set; }
    }
}
