using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>One place of a citation or entity: position and length in the text sent, and its story.</summary>
    public class Offset
    {
        public int Position { get; set; }
        public int Length { get; set; }
        public StoryType WordStoryType { get; set; }
    }

    /// <summary>The Word story a place lies in; IsDTEntity when the positions are Word's own (found locally).</summary>
    public class StoryType
    {
        public WdStoryType WordStoryType { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public bool IsDTEntity { get; set; }
    }

    /// <summary>Ties a span of the text sent (OffsetStart..OffsetEnd) to the Word range it came from.</summary>
    public class RangeOffsetBinder
    {
        public int OffsetStart { get; set; }
        public int OffsetEnd { get; set; }
        public int RangeStart { get; set; }
        public int RangeEnd { get; set; }
        public WdStoryType WordStoryType { get; set; }
    }

    /// <summary>A signal span the service returned for a citation's context.</summary>
    public class CiteContext
    {
        public int Start { get; set; }
        public int End { get; set; }
        public string Href { get; set; }
        public int Number { get; set; }
        public int Signal { get; set; }
    }
}
