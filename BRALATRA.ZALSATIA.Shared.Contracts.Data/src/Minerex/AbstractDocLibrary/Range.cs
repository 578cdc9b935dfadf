/*
 * Span [Start, End) over a text string, with a back-link to the segment owning it; the setters
 * clamp bounds, reading Text repairs bounds that fell out of order, and assigning Text splices new
 * text between the bounds.
 */
using System;
using System.Runtime.Serialization;

namespace Minerex.AbstractDocLibrary
{
    [DataContract(IsReference = true)]
    public class Range
    {
        [DataMember]
        public TextSegment ts;

        [DataMember]
        private int _Start;

        [DataMember]
        private int _End;

        [DataMember]
        public String _Text;

        [IgnoreDataMember]
        public int Start
        {
            get { return _Start; }
            set
            {
                if (value < 0)
                    _Start = 0;
                else
                    _Start = value;
            }
        }

        [IgnoreDataMember]
        public int End
        {
            get { return _End; }
            set
            {
                if (_Text != null && value > _Text.Length)
                    _End = _Text.Length;
                else
                    _End = value;
            }
        }

        [IgnoreDataMember]
        public String Text
        {
            get
            {
                if (_Text == null || _Text.Length == 0) return "";

                // An inverted span reads as empty and collapses Start onto End, so this getter
                // changes state.
                if (_Start > _End)
                {
                    _Start = _End;
                    return "";
                }

                // Start beyond the text also reads as empty, moving Start onto End.
                if (_Start > _Text.Length)
                {
                    _Start = _End;
                    return "";
                }

                // Happens when End was set while the text was null or after the text shrank; End
                // is capped and the text from Start onward returned.
                if (_End > _Text.Length)
                {
                    _End = _Text.Length;
                    return _Text.Substring(this.Start);
                }
                else
                {
                    return _Text.Substring(this.Start, this.End - this.Start);
                }
            }
            // Example: text "hello", Start 1, End 3, value "X" gives "hXlo"; Start and End are
            // left unchanged afterwards.
            set
            {
                // Replacement keeps the text before Start and the text from End onwards.
                if (_Text == null || _Text.Length == 0)
                    _Text = value;
                else if (this.Start > 0 && this.End < _Text.Length)
                    _Text = _Text.Substring(0, this.Start) + value + _Text.Substring(this.End);
                else if (this.Start > 0)
                    _Text = _Text.Substring(0, this.Start) + value;
                else if (this.End < _Text.Length)
                    _Text = value + _Text.Substring(this.End);
                else
                    _Text = value;
            }
        }

        public Range(int s, int e, String t)
        {
            // Text is assigned before the bounds so the End setter can cap against its length:
            // Range(0, 10, "abc") ends at 3.
            _Text = t;
            Start = s;
            End = e;
        }

        public Range() { }

        public Range Duplicate
        {
            get
            {
                return (Range)this.MemberwiseClone();
            }
        }

        public void AppendText(String text)
        {
            _Text = _Text + text;
        }
    }
}
