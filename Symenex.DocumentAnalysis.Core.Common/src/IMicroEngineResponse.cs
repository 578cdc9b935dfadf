/*
 * Engine response contract with a success flag, documents, issue and list results, messages and
 * timings. It also has helpers to add messages and times and to look up tokens by id.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// The new() constraint lets implementations create T without arguments.
    /// </summary>
    public interface IMicroEngineResponse<T> where T : class, ITokenId, new()
    {
        bool IsSuccess { get; set; }
        List<MicroEngineDocument<T>> Documents { get; set; }
        List<MicroEngineResult> Issues { get; set; }
        List<MicroEngineResult> Lists { get; set; }
        List<MicroEngineMessage> Messages { get; set; }
        Dictionary<string, long> ProcessingTimeInMilliseconds { get; set; }

        void AddMessage(string engineName, Severity severity, string text);

        void AddProcessingTime(string title, long milliseconds);

        T GetToken(ITokenId tokenId);

        void RebuildResults();

        bool ResultExists(ITokenId tokenId);
    }
}
