/*
 * Tokens of one analyzed document plus a total token count. Both must be present in the JSON, and
 * the count is read separately from the list length.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class ResponseDocument
    {
        [JsonProperty(Required = Required.Always)]
        public List<Token> Tokens { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int AllTokensCount { get; set; }
    }
}
