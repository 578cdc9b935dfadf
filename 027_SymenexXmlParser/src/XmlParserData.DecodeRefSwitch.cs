using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.XmlParser
{
    using System.Linq;
    using System.Text;
    using NETCore = Symenex.DocumentAnalysis.Core.Common;

    public partial class XmlParserData
    {
        public partial class DecodeReferenceDefinitionResult
        {
            /// <summary>
            /// Builds the switch part of a cross-reference field code from a flag set. Switches are
            /// emitted in a fixed order (w, n, d, h, f, p, r, t, then format switches), not in flag
            /// order, so callers get the same text for the same flags.
            /// </summary>
            private static string DecodeRefSwitch(NETCore.ERefSwitch refSwitch, string refDString)
            {
                StringBuilder sb = new StringBuilder();
                if (refSwitch.HasFlag(NETCore.ERefSwitch.W))
                    sb.Append(@"\w "); 
                if (refSwitch.HasFlag(NETCore.ERefSwitch.N))
                    sb.Append(@"\n ");
                if (refSwitch.HasFlag(NETCore.ERefSwitch.D))
                {
                    // The d switch always carries an argument. When refDString is null or empty a
                    // single space is written through dTextTemplate instead, so the switch is
                    // never left without its argument.
                    sb.Append(@"\d ");

                    if (!string.IsNullOrEmpty(refDString))
                        sb.Append(string.Format(dTextTemplate, refDString));
                    else
                        sb.Append(string.Format(dTextTemplate, NETCore.Characters.Space));
                } 
                if (refSwitch.HasFlag(NETCore.ERefSwitch.H))
                    sb.Append(@"\h ");
                if (refSwitch.HasFlag(NETCore.ERefSwitch.F))
                    sb.Append(@"\f ");
                if (refSwitch.HasFlag(NETCore.ERefSwitch.P))
                    sb.Append(@"\p ");
                if (refSwitch.HasFlag(NETCore.ERefSwitch.R))
                    sb.Append(@"\r ");
                if (refSwitch.HasFlag(NETCore.ERefSwitch.T))
                    sb.Append(@"\t ");
                // Format switches are written only when the asterisk flag is set. Caps, Upper,
                // Roman and the other format flags are ignored without it.
                if (refSwitch.HasFlag(NETCore.ERefSwitch.Star))
                {
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Caps))
                    {
                        // Each format switch starts with a leading space and has no trailing one.
                        // The plain switches above end in a space, so the result reads, for
                        // example, "\h  \* MERGEFORMAT".
                        sb.Append(" \\* ");
                        sb.Append("Caps");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.FirstCap))
                    {
                        sb.Append(" \\* ");
                        sb.Append("FirstCap");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Upper))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Upper");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Lower))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Lower");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.ALPHABETIC))
                    {
                        sb.Append(" \\* ");
                        sb.Append("ALPHABETIC");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.alphabetic))
                    {
                        sb.Append(" \\* ");
                        sb.Append("alphabetic");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Arabic))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Arabic");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.CardText))
                    {
                        sb.Append(" \\* ");
                        sb.Append("CardText");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.DollarText))
                    {
                        sb.Append(" \\* ");
                        sb.Append("DollarText");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Hex))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Hex");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.OrdText))
                    {
                        sb.Append(" \\* ");
                        sb.Append("OrdText");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Ordinal))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Ordinal");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Roman))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Roman");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Charformat))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Charformat");
                    }
                    if (refSwitch.HasFlag(NETCore.ERefSwitch.Mergeformat))
                    {
                        sb.Append(" \\* ");
                        sb.Append("MERGEFORMAT");
                    }
                }
                // With no flags set the result is an empty string.
                return sb.ToString();
            }
        }

        /// <summary>
        /// These values name the three parts of a content control: properties, end properties and
        /// content.
        /// </summary>
        public enum EControlControlParts
        {
            SdtPr,
            SdtEndPr,
            SdtContent
        }
    }
}
