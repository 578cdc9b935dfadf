/*
 * One analysis finding as deserialized from JSON: title and message, group and engine names, the
 * token sources it points to, display state, severity, risk flag, path data, child findings,
 * citation lookups and replacements. Because Children holds further Results, findings form a tree
 * that can nest to any depth.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class Result
    {
        [JsonProperty(Required = Required.Always)]
        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The JSON key is Group. Title, Group, EngineName and Sources must be present, while the
        /// other properties fall back to null, zero or false when absent.
        /// </summary>
        [JsonProperty("Group", Required = Required.Always)]
        public string GroupName { get; set; }

        public string GroupNameId { get; set; }
        public string GroupId { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string EngineName { get; set; }
        public string BaseEngineName { get; set; }

        [JsonProperty(Required = Required.Always)]
        public List<Source> Sources { get; set; }

        public EGuiState GuiState { get; set; }
        public Severity Severity { get; set; }
        public bool IsRisk { get; set; }

        public string ReferenceContainingPath { get; set; }
        public string ReferenceContainingPathFirstChild { get; set; }

        public List<string> ReferenceContainingPathAsComponents { get; set; }

        /// <summary>
        /// The JSON keys TitleIsWordML and MessageIsWordML map to these two flags.
        /// </summary>
        [JsonProperty("TitleIsWordML")]
        public bool IsTitleWordML { get; set; }

        [JsonProperty("MessageIsWordML")]
        public bool IsMessageWordML { get; set; }

        public List<Result> Children { get; set; }

        public int Type { get; set; }

        public List<CitationLookup> CitationLookups { get; set; }

        public List<string> Replacements { get; set; }

        public int TableOfAuthoritiesCategory { get; set; }

        public string TaCodeShortForm { get; set; }
    }
}
