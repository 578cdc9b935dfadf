/*
 * Declares the single WCF operation clients call to tokenize and analyze a batch of documents.
 */
using System.ServiceModel;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;

namespace Symenex.DocumentAnalysis.AnalysisService
{
    [ServiceContract]
    public interface IDocumentAnalysisService
    {
        [OperationContract]
        TokenizeAndAnalyzeResponse TokenizeAndAnalyzeDocument(TokenizeAndAnalyzeDocumentRequest request);
    }
}
