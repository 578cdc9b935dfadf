/*
 * Carries only the success flag; RequestAnalysisBase throws BadResponseException when a parsed
 * reply has it false, even after a 2xx status.
 */
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response")]
    public class AnalysisResponseIsSuccess : IAnalysisResponseIsSucess
    {
        [DataMember]
        public bool IsSuccess { get; set; }
    }
}
