/*
 * Holds one run of character formatting, as offsets relative to a range start, with its underline
 * and other font attributes.
 */
using Microsoft.Office.Interop.Word;

namespace Telbeno.ZALSATIA.Manager.Client
{
    public class ContentFont
    {
        public int Position { get; set; }
        public int start { get; set; }
        public int end { get; set; }
        public WdUnderline Underline { get; set; }
        public WdColor Color { get; set; }
        public int Italic { get; set; }
        public int Bold { get; set; }
    }
}
