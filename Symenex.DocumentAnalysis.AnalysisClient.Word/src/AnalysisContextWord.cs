namespace Symenex.DocumentAnalysis.AnalysisClient.Word
{
    using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;

    using Range = Microsoft.Office.Interop.Word.Range;

    public class AnalysisContextWord : AnalysisContext, IAnalysisContextWord
    {
        public AnalysisContextWord(AnalysisResponse analysisResponse, DocumentNavigation navigation, int rawXmlSize)
            : base(analysisResponse)
        {
            Navigation = navigation;
            RawXmlSize = rawXmlSize;
        }

        public DocumentNavigation Navigation { get; }

        public int RawXmlSize { get; }

        /// <summary>
        /// The document range between two points of the response.
        /// </summary>
        public Range CreateRange(DocumentPoint startPoint, DocumentPoint endPoint)
        {
            return Navigation.GetNavigationRange(startPoint, endPoint);
        }
    }
}
