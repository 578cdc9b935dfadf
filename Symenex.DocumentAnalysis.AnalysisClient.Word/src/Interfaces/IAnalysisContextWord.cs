namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces
{
    using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
    using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;

    /// <summary>
    /// An analysis context of a Word document: the server's response and the navigation that maps
    /// its points back to the document.
    /// </summary>
    public interface IAnalysisContextWord : IAnalysisContext
    {
        AnalysisResponse AnalysisResponse { get; }

        DocumentNavigation Navigation { get; }

        /// <summary>
        /// Length of the XML sent for analysis, graphics removed.
        /// </summary>
        int RawXmlSize { get; }
    }
}
