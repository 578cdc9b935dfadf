/*
 * Immutable pairing of a document name with its XML, set once in the constructor. The optional
 * story-type arguments default to false and EStoryType.Unknown, and ForcedStoryType is not exposed
 * through IDocumentXml.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public class DocumentXml : IDocumentXml
    {
        public string DocumentName { get; }
        public string Xml { get; }
        public bool IsForcedStoryType { get; }
        public EStoryType ForcedStoryType { get; }

        public DocumentXml(string documentName,
            string xml,
            bool isForcedStoryType = false,
            EStoryType forcedStoryType = EStoryType.Unknown)
        {
            DocumentName = documentName;
            Xml = xml;
            IsForcedStoryType = isForcedStoryType;
            ForcedStoryType = forcedStoryType;
        }
    }
}
