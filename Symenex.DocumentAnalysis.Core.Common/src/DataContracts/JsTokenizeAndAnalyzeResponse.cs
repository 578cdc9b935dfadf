/*
 * Response that adds a list of MicroEngineResult entries to TokenizeAndAnalyzeResponse.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    public class JsTokenizeAndAnalyzeResponse : TokenizeAndAnalyzeResponse
    {
        public List<MicroEngineResult> Lists { get; set; }
    }
}
