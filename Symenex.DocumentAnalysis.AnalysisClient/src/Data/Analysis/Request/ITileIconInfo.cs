/*
 * Contract pairing a tile icon's file id with its file name.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public interface ITileIconInfo
    {
        string FileId { get; set; }
        string FileName { get; set; }
    }
}
