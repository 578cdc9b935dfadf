/*
 * Collects risk results for a response in three lookups: risk containers by document id and three
 * string keys, raw engine results by document id, and group definitions by the same three string
 * keys. The constructor creates only the outer dictionaries, empty, so callers add every inner
 * level.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class ResponseRisk
    {
        public ResponseRisk()
        {
            RiskByDocumentTileMicroEngineAndGroup =
                new Dictionary<int, Dictionary<string, Dictionary<string, Dictionary<string, RiskContainer>>>>();
            
            RiskDataByDocumentId = new Dictionary<int, List<MicroEngineResultPlus>>();

            RiskDefinitionsByTileMicroEngineAndGroup =
                new Dictionary<string, Dictionary<string, Dictionary<string, GroupRiskDefinition>>>();
        }

        /// <summary>
        /// Lookup runs document id, then tile, micro engine and group keys, e.g.
        /// [0]["tile"]["engine"]["group"]; each inner dictionary must be created before its first
        /// use.
        /// </summary>
        public Dictionary<int, Dictionary<string, Dictionary<string, Dictionary<string, RiskContainer>>>>
            RiskByDocumentTileMicroEngineAndGroup { get; set; }

        public Dictionary<int, List<MicroEngineResultPlus>> RiskDataByDocumentId { get; set; }

        public Dictionary<string, Dictionary<string, Dictionary<string, GroupRiskDefinition>>>
            RiskDefinitionsByTileMicroEngineAndGroup { get; set; }
    }
}
