/*
 * Read-only view of one analysis result: lookups between group enum values, ids and names, all
 * tokens keyed by integer, the success flag, messages, server version, the raw Response and the
 * reference hierarchy.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    public interface IAnalysisContext
    {
        Dictionary<EGroupName, string> EGroupNameToGroupNameId { get; }
        Dictionary<string, EGroupName> GroupNameIdToEGroupName { get; }
        Dictionary<EGroupName, string> EGroupNameToGroupName { get; }
        Dictionary<int, Token> AllDocumentTokens { get; }
        bool IsSuccess { get; }
        List<MicroEngineMessage> Messages { get; }
        string ServerVersion { get; }
        Response Response { get; }
        List<Result> DocumentReferencesHierarchy { get; }

        /// <summary>
        /// Selects by a set of EGroupName values; includeRisk defaults to false.
        /// </summary>
        List<AnalysisDataResult> Retrieve(HashSet<EGroupName> dataGroup, bool includeRisk = false);

        bool IsAnyTokenInARevision(Source source);
    }
}
