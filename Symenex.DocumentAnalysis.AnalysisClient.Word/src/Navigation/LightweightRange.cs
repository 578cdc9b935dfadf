namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation
{
    using System;

    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// The story and the two absolute positions of a Word range, without holding the COM range.
    /// Two values are equal when all three match, so they can be looked up in sets.
    /// </summary>
    public sealed class LightweightRange : IEquatable<LightweightRange>
    {
        public LightweightRange(WdStoryType storyType, int start, int end)
        {
            StoryType = storyType;
            Start = start;
            End = end;
        }

        public WdStoryType StoryType { get; }

        public int Start { get; }

        public int End { get; }

        public static LightweightRange FromRange(Range range)
        {
            return new LightweightRange(range.StoryType, range.Start, range.End);
        }

        public bool Equals(LightweightRange other)
        {
            return other != null && StoryType == other.StoryType && Start == other.Start && End == other.End;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LightweightRange);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (((int)StoryType * 397) ^ Start) * 397 ^ End;
            }
        }
    }
}
