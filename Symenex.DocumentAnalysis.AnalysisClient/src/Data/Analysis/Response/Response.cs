/*
 * Deserialized analysis response: success flag, per-document tokens, result lists, tiles, optional
 * groups and processing timings keyed by name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class Response
    {
        /// <summary>
        /// With Newtonsoft.Json, a Required.Always property that is absent or null in the JSON
        /// makes deserialization throw; only Groups may be left out.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public bool IsSuccess { get; set; }

        [JsonProperty(Required = Required.Always)]
        public List<ResponseDocument> Documents { get; set; }

        [JsonProperty(Required = Required.Always)]
        public List<Result> Lists { get; set; }

        [JsonProperty(Required = Required.Always)]
        public List<MicroEngineTile> Tiles { get; set; }

        public List<MicroEngineGroupName> Groups { get; set; }

        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, long> ProcessingTimeInMilliseconds { get; set; }
    }
}
