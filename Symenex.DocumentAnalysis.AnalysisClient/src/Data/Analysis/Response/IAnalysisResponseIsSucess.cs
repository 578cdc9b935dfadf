/*
 * Minimal contract exposing whether an analysis response succeeded.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public interface IAnalysisResponseIsSucess
    {
        bool IsSuccess { get; set; }
    }
}
