/*
 * Read-only view of a named XML document part.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public interface IDocumentXml
    {
        string DocumentName { get; }

        string Xml { get; }
    }
}
