/*
 * Points a finding at document tokens through TokenIds, which must be present; MarkTokenId, the
 * anchor flag, the type and the integer-keyed FixMarkups are optional.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class Source
    {
        [JsonProperty(Required = Required.Always)]
        public TokenId[] TokenIds { get; set; }

        public bool Anchor { get; set; }
        public short Type { get; set; }
        public Dictionary<int, string> FixMarkups { get; set; }
        public TokenId MarkTokenId { get; set; }
    }
}
