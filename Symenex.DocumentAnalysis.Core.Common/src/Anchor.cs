/*
 * Anchor links a footnote or endnote id, given with its story type and line numbers, to the tokens
 * that host it in each story, and Symbol holds a font, a hex value and an implicit flag. Both are
 * data contracts, but each exposes only some of its properties to serialization.
 */
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class Anchor
    {
        /// <summary>
        /// LineNumbers is the only Anchor member marked for serialization, so the story type, id,
        /// text and hosting tokens are not written by the data contract serializer.
        /// </summary>
        [DataMember]
        public List<int> LineNumbers { get; private set; }
        public EStoryType StoryType { get; private set; }
        public string FootnoteEndnoteText { get; set; }
        public string FootnoteEndnoteId { get; private set; }
        public Dictionary<EStoryType, ISequentialTokenPlus> HostingTokens { get; set; }
        public Anchor(string footnoteEndnoteId, EStoryType storyType, List<int> lineNumbers)
        {
            LineNumbers = lineNumbers;
            StoryType = storyType;
            FootnoteEndnoteId = footnoteEndnoteId;
        }
        /// <summary>
        /// This requires HostingTokens to be set, because it is enumerated without a null check.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append($"[{StoryType}] id({FootnoteEndnoteId}) ");
            for (var i = 0; i < LineNumbers.Count; i++)
            {
                // The header is appended first, so the length is already above zero here and a
                // comma and space go before every line number, including the first.
                if (sb.Length > 0)
                {
                    sb.Append(Characters.Coma);
                    sb.Append(Characters.Space);
                }
                sb.Append(LineNumbers[i]);
            }
            foreach (var o in HostingTokens)
                sb.Append($" =>S[{o.Key}] Line/Char({o.Value.LineNumber},{o.Value.ParagraphCharacterOffset}) ");
            return sb.ToString();
        }
    }
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class Symbol
    {
        /// <summary>
        /// With EmitDefaultValue false, a null Font or HexValue and an Implicit of false are left
        /// out of the serialized form.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Font { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public string HexValue { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public bool Implicit { get; private set; }
        public Symbol(string font, string hexValue, bool @implicit = false)
        {
            Font = font;
            HexValue = hexValue;
            Implicit = @implicit;
        }
        public override string ToString()
        {
            return $"{Font}, {HexValue} , ({(Implicit ? "Implicit" : "Explicit")})";
        }
    }
}
