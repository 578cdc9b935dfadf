/*
 * One text token of an analyzed document, with its location in the document's stories. Several
 * properties read differently named JSON keys: StoryLine, Offset, StoryLineEnd, OffsetEnd and
 * TrackChanges. Only Id and Text are required, so a token without OffsetEnd, for example, gets a
 * ParagraphCharacterOffsetEnd of zero.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class Token
    {
        public int DocumentId { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Id { get; set; }

        public EStoryType StoryType { get; set; }

        public int SectionIndex { get; set; }

        [JsonProperty("StoryLine")]
        public int StoryParagraphNumber { get; set; }

        [JsonProperty("Offset")]
        public int ParagraphCharacterOffset { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Text { get; set; }

        [JsonProperty("StoryLineEnd")]
        public int StoryParagraphNumberEnd { get; set; }

        [JsonProperty("OffsetEnd")]
        public int ParagraphCharacterOffsetEnd { get; set; }

        [JsonProperty("TrackChanges")]
        public RevisionType RevisionType { get; set; }

        public Dictionary<string, Bookmark> Bookmarks { get; set; }
    }
}
