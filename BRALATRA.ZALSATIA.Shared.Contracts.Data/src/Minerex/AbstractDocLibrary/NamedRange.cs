/*
 * Named span of text with its own Range copy; Delete removes it from the named-range list of the
 * segment that Range points to.
 */
using System;
using System.Runtime.Serialization;

namespace Minerex.AbstractDocLibrary
{
    [DataContract(IsReference = true)]
    public class NamedRange
    {
        [DataMember]
        public String Name;
        [DataMember]
        public Range Range;

        [DataMember(Order = 2)]
        public String foundBy;
        [DataMember(Order = 2)]
        public String pattern;
        [DataMember(Order = 2)]
        public String tabName;

        public NamedRange(String n, Range r)
        {
            Name = n;
            // Shallow copy: later edits to r's bounds do not move this range, but both still share
            // one segment.
            Range = r.Duplicate;
        }

        public NamedRange() { }

        public void Delete()
        {
            Range.ts.Delete(this);
        }
    }
}
