/*
 * Piece of document text tagged with a story name, owning a Range over its whole text and a list
 * of named ranges that can be removed by reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Minerex.AbstractDocLibrary
{
    [DataContract(IsReference = true)]
    public class TextSegment
    {
        [DataMember]
        public int End;

        [DataMember]
        public int Offset;

        [DataMember]
        public int Start;

        [DataMember]
        public int nref;

        [DataMember]
        public int nind;

        [DataMember]
        public String story;

        [DataMember]
        public Range Range;

        [DataMember]
        public List<NamedRange> namedRanges = new List<NamedRange>();

        public TextSegment(int s, String t)
        {
            Offset = s;
            Start = 0;
            End = t.Length;
            Range = new Range(Start, End, t);
            // Back-link from the range to this segment, which NamedRange.Delete follows to reach
            // namedRanges.
            Range.ts = this;
        }

        public TextSegment() { }

        public void Delete(NamedRange nr)
        {
            foreach (var n in namedRanges)
                if (n == nr)
                {
                    // Returning right after Remove matters: continuing to enumerate a modified
                    // List throws InvalidOperationException.
                    namedRanges.Remove(nr);  // Since this loop contains the remove, it will not loop again!
                    return;
                }
        }
    }
}
