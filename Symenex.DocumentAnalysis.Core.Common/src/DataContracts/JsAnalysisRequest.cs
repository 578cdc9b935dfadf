/*
 * Analysis request that adds the paragraphs as separate strings to every member of
 * AnalysisRequest.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class JsAnalysisRequest : AnalysisRequest
    {
        [DataMember]
        public IEnumerable<string> ParagraphTexts { get; set; }
    }
}
