namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces
{
    using System.Threading.Tasks;

    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// Analysis of a Word document as it is shown: its XML goes to the server and the findings
    /// come back with a navigation into the document.
    /// </summary>
    public interface IAnalysisClientWord
    {
        Task<IAnalysisContextWord> PerformAnalysis(Document document);
    }
}
