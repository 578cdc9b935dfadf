/*
 * Turns a combination of ERefSwitch flags into the switch text of a field instruction, written as
 * backslash switches followed by format switches. DecodeRefSwitch tests each flag with HasFlag and
 * appends text in a fixed order, so the output order does not depend on how the flags were
 * combined. The \d switch is followed by dTextTemplate, formatted with the given separator text or
 * with a space. The file also declares the EControlControlParts enum inside XmlParserData.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.XmlParser
{
    using System.Linq;
    using System.Text;
    using CoreCommon = Symenex.DocumentAnalysis.Core.Common;

    public partial class XmlParserData
    {
        public partial class DecodeReferenceDefinitionResult
        {
            /// <summary>
            /// Each plain switch appends its text plus a trailing space; with no flags set, the
            /// result is an empty string. Example: W | N gives "\w \n ".
            /// </summary>
            private static string DecodeRefSwitch(CoreCommon.ERefSwitch refSwitch, string refDString)
            {
                StringBuilder sb = new StringBuilder();
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.W))
                    sb.Append(@"\w "); 
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.N))
                    sb.Append(@"\n ");
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.D))
                {
                    sb.Append(@"\d ");

                    // A null or empty refDString is replaced by a space, so the template always
                    // receives a value.
                    if (!string.IsNullOrEmpty(refDString))
                        sb.Append(string.Format(dTextTemplate, refDString));
                    else
                        sb.Append(string.Format(dTextTemplate, CoreCommon.Characters.Space));
                } 
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.H))
                    sb.Append(@"\h ");
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.F))
                    sb.Append(@"\f ");
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.P))
                    sb.Append(@"\p ");
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.R))
                    sb.Append(@"\r ");
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.T))
                    sb.Append(@"\t ");
                // Format names are written only when Star itself is set, so a flag such as Upper
                // without Star adds nothing. Each set format appends its own \* prefix: Star |
                // Upper | Mergeformat yields " \* Upper \* MERGEFORMAT".
                if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Star))
                {
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Caps))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Caps");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.FirstCap))
                    {
                        sb.Append(" \\* ");
                        sb.Append("FirstCap");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Upper))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Upper");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Lower))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Lower");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.ALPHABETIC))
                    {
                        sb.Append(" \\* ");
                        sb.Append("ALPHABETIC");
                    }
                    // ALPHABETIC and alphabetic are separate flags, and each keeps its own case in
                    // the output.
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.alphabetic))
                    {
                        sb.Append(" \\* ");
                        sb.Append("alphabetic");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Arabic))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Arabic");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.CardText))
                    {
                        sb.Append(" \\* ");
                        sb.Append("CardText");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.DollarText))
                    {
                        sb.Append(" \\* ");
                        sb.Append("DollarText");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Hex))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Hex");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.OrdText))
                    {
                        sb.Append(" \\* ");
                        sb.Append("OrdText");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Ordinal))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Ordinal");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Roman))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Roman");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Charformat))
                    {
                        sb.Append(" \\* ");
                        sb.Append("Charformat");
                    }
                    if (refSwitch.HasFlag(CoreCommon.ERefSwitch.Mergeformat))
                    {
                        sb.Append(" \\* ");
                        // Written in upper case, unlike the other names, which match their flag
                        // names.
                        sb.Append("MERGEFORMAT");
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Nested in XmlParserData, so outside code refers to it as
        /// XmlParserData.EControlControlParts.
        /// </summary>
        public enum EControlControlParts
        {
            SdtPr,
            SdtEndPr,
            SdtContent
        }
    }
}
