/*
 * Reference to a token: Id is required, and DocumentId defaults to zero when absent.
 */
using Newtonsoft.Json;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class TokenId
    {
        [JsonProperty(Required = Required.Always)]
        public int Id { get; set; }

        public int DocumentId { get; set; }
    }
}
