/*
 * Contract adding wait time, engine messages and server version to the success flag shared by
 * analysis responses.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public interface IAnalysisResponseBase : IAnalysisResponseIsSucess
    {
        int LiveLinkWaitTime { get; set; }
        List<MicroEngineMessage> Messages { get; set; }
        string Version { get; set; }
    }
}
