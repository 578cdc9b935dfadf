/*
 * Full analysis reply, adding the Response payload to the base fields; this is the type
 * RequestAnalysis requires for TResult.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response")]
    public class AnalysisResponse : AnalysisResponseBase
    {
        [DataMember]
        public Response Response { get; set; }
    }
}
