/*
 * Holds the four paragraph indent values and derives GuiIndent, a single offset, from them.
 * GuiIndent, Default and FirstLinePlusLeft are computed on each read, and only the four raw values
 * are serialized.
 */
using System.Runtime.Serialization;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.documents.example/2015/shared")]
    public class Indent
    {
        [DataMember]
        public int Right { get; set; }

        [DataMember]
        public int Left { get; set; }

        [DataMember]
        public int FirstLine { get; set; }

        [DataMember]
        public int Hanging { get; set; }

        /// <summary>
        /// GuiIndent is not serialized
        /// </summary>
        [IgnoreDataMember]
        public int GuiIndent
        {
            get
            {
                // Without a hanging indent the first-line offset adds to the left one, e.g. Left
                // 720 and FirstLine 360 give 1080; with Hanging 360, Left 720 gives 360 and Left
                // 200 gives 0.
                if (Hanging == 0)
                {
                    return FirstLine + Left;
                }

                // with a hanging indent the result is left - hanging indent, or 0 if that would be negative
                return Left >= Hanging
                       ? Left - Hanging
                       : 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Only the left indent is required; the other three default to 0.
        /// </summary>
        public Indent(int left, int firstLine = 0, int hanging = 0, int right = 0)
        {
            Left = left;
            FirstLine = firstLine;
            Hanging = hanging;
            Right = right;
        }

        public bool Default
        {
            // True when the four values add up to zero, as for a freshly built Indent(0).
            get { return Left + Right + FirstLine + Hanging == 0;}
        }

        /// <summary>
        /// This is not hanging
        /// </summary>
        public int FirstLinePlusLeft
        {
            get { return FirstLine + Left; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Each nonzero value is written as its name and <value>, and once the builder holds
            // text a Characters.Space separator is appended after each check; GuiIndent is always
            // written, so an all-zero indent yields just GuiIndent <0>.
            if (Left != 0)
            {
                sb.Append(string.Format("Left <{0}>", Left));
            }
            if (sb.Length > 0)
            {
                sb.Append(Characters.Space);
            }
            if (Right != 0)
            {
                sb.Append(string.Format("Right <{0}>", Right));
            }
            if (sb.Length > 0)
            {
                sb.Append(Characters.Space);
            }
            if (FirstLine != 0)
            {
                sb.Append(string.Format("FirstLine <{0}>", FirstLine));
            }
            if (sb.Length > 0)
            {
                sb.Append(Characters.Space);
            }
            if (Hanging != 0)
            {
                sb.Append(string.Format("Hanging <{0}>", Hanging));
                sb.Append(Characters.Space);
            }
            sb.Append(string.Format("GuiIndent <{0}>", GuiIndent));

            return sb.ToString();
        }
    }
}
