/*
 * Turns WordML run markup into a list of runs, each holding plain body text, optional prefix and
 * postfix text, and the character formatting that Insertion applies. GetParsedRuns wraps the body
 * in a WordML document and reads it with an XmlReader, building one object per w:r. It then layers
 * the shared style markup over every run. Finally it attaches the prefix's plain text to the first
 * run and the postfix's to the last. Properties left at their defaults mean no formatting change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.Core.Common;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems
{
    public class ParsedRuns
    {
        private static readonly XmlReaderSettings XmlReaderSettings = new XmlReaderSettings
        {
            IgnoreWhitespace = true,
            IgnoreComments = true,
            IgnoreProcessingInstructions = true
        };

        public string Prefix { get; private set; }

        public string Postfix { get; private set; }

        public string Font { get; private set; }

        public float FontSize { get; private set; } = 0;

        public WdColor Color { get; private set; } = WdColor.wdColorAutomatic;

        public WdColorIndex Background { get; private set; }

        public string Body { get; private set; } = string.Empty;

        public int Italic { get; private set; }

        public int Bold { get; private set; }

        public int Subscript { get; private set; }

        public int Superscript { get; private set; }

        public int AllCaps { get; private set; }

        public int SmallCaps { get; private set; }

        public WdUnderline Underline { get; private set; }

        public static List<ParsedRuns> GetParsedRuns(string body, string prefix, string postfix, string styles)
        {
            List<ParsedRuns> runs = ParseBody(body);
            // With no w:r in the body, one empty run is added so the prefix and postfix still have
            // a run to belong to.
            if (!runs.Any())
                runs.Add(new ParsedRuns());

            foreach (ParsedRuns run in runs)
            {
                // Shared styles are parsed after each run's own properties, so any property they
                // set overrides the run's value.
                run.ParseStyles(styles);
            }

            // Only the plain text of the prefix and postfix is kept; Insertion copies their
            // formatting from the neighbouring text.
            string prefixString = new WordXmlDocumentCreator(prefix).GetWordMlXmlDocument().InnerText;
            string postfixString = new WordXmlDocumentCreator(postfix).GetWordMlXmlDocument().InnerText;

            runs.First().Prefix = prefixString;
            runs.Last().Postfix = postfixString;
            return runs;
        }

        private static List<ParsedRuns> ParseBody(string bodyXml)
        {
            List<ParsedRuns> runs = new List<ParsedRuns>();
            using (Stream stream = GenerateStreamFromString(new WordXmlDocumentCreator(bodyXml).GetWordMlXmlDocument().InnerXml))
            using (XmlReader reader = XmlReader.Create(stream, XmlReaderSettings))
            {
                ParsedRuns currentRun = null;
                bool positionedOnNextNode = false;
                // positionedOnNextNode skips the next Read after a w:t, because
                // ReadElementContentAsString has already moved the reader past that element;
                // reading again would skip the following node.
                while (positionedOnNextNode || reader.Read())
                {
                    positionedOnNextNode = false;
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    switch (reader.Name)
                    {
                        case "w:r":
                            currentRun = new ParsedRuns();
                            runs.Add(currentRun);
                            continue;

                        case "w:rPr":
                            // Passes the shared reader on, and ParseStyles consumes the properties
                            // up to the closing w:rPr, so they are not seen again here.
                            currentRun.ParseStyles(reader);
                            continue;

                        case "w:t":
                            currentRun.Body += reader.ReadElementContentAsString();
                            positionedOnNextNode = true;
                            continue;

                        case "w:noBreakHyphen":
                            currentRun.Body += Characters.HyphenH.ToString();
                            continue;

                        case "w:sym":
                            string symbolValue = reader.GetAttribute("w:char");
                            if (symbolValue == null)
                                continue;

                            // w:char is hex. Values above 7FFF parse to a negative short, and the
                            // cast to char keeps the same 16 bits, so F041 gives U+F041.
                            char symbol = (char)short.Parse(symbolValue, System.Globalization.NumberStyles.AllowHexSpecifier);

                            currentRun.Body += symbol.ToString();
                            // The symbol's font replaces the run's font only when w:font is
                            // present.
                            currentRun.Font = reader.GetAttribute("w:font") ?? currentRun.Font;
                            continue;
                    }
                }
            }

            return runs;
        }

        private void ParseStyles(string styles)
        {
            using (Stream stream = GenerateStreamFromString((new WordXmlDocumentCreator(styles).GetWordMlXmlDocument().InnerXml)))
                using (XmlReader reader = XmlReader.Create(stream, XmlReaderSettings))
                    ParseStyles(reader);
        }

        /// <summary>
        /// Reads until a node named w:rPr, which inside a run is the closing tag of the properties
        /// block; style markup without w:rPr is read to its end. Each element sets one property,
        /// and later elements win.
        /// </summary>
        private void ParseStyles(XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                if (xmlReader.Name == "w:rPr")
                    break;

                string val = xmlReader.GetAttribute("w:val");

                switch (xmlReader.Name)
                {
                    // Hex RRGGBB is put into Word's BGR order by swapping the outer bytes, e.g.
                    // FF0000 becomes 0x0000FF.
                    case "w:color":
                        // The w:val is an RGB hex code or auto; any other value is joined to
                        // "wdColor" and must match a WdColor member name exactly, or Enum.Parse throws.
                        int rgb;
                        if (val == "auto")
                            Color = WdColor.wdColorAutomatic;
                        else if (int.TryParse(val, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out rgb))
                            Color = (WdColor)(((rgb >> 16) & 0xFF) | (rgb & 0xFF00) | ((rgb & 0xFF) << 16));
                        else
                            Color = (WdColor)Enum.Parse(typeof(WdColor), $"wdColor{val}");
                        continue;

                    case "w:highlight":
                        // The converted highlight name is prefixed with "wd" and parsed as a
                        // WdColorIndex member; a name with no match makes Enum.Parse throw.
                        string hightlightColor = Core.Common.ColorsHelper.ConvertST_HighlightColorToSimilarWdColorIndex(val);
                        Background = (WdColorIndex)Enum.Parse(typeof(WdColorIndex), $"wd{hightlightColor}");
                        continue;

                    // A missing w:val counts as on; only "off", "0" and "false" turn italic or
                    // bold off.
                    case "w:i":
                        Italic = val == "off" || val == "0" || val == "false" ? 0 : 1;
                        continue;

                    case "w:b":
                        Bold = val == "off" || val == "0" || val == "false" ? 0 : 1;
                        continue;

                    case "w:u":
                        if (val == null)
                            continue;

                        // Capitalises the first letter to form the member name, so "single"
                        // becomes wdUnderlineSingle; a name with no matching member makes
                        // Enum.Parse throw.
                        char sentenceCaseHead = char.ToUpper(val[0]);
                        Underline = (WdUnderline)Enum.Parse(typeof(WdUnderline), $"wdUnderline{sentenceCaseHead}{val.Substring(1)}");
                        continue;

                    case "w:vertAlign":
                        if (val == null)
                            continue;

                        // Matched case-insensitively; any other value leaves both flags as they
                        // are.
                        switch (val.ToLower())
                        {
                            case "subscript":
                                Subscript = 1;
                                continue;

                            case "superscript":
                                Superscript = 1;
                                continue;
                        }

                        continue;

                    case "wx:font":
                        // The font name comes from the wx:val attribute, not from w:val.
                        Font = xmlReader.GetAttribute("wx:val");
                        continue;

                    // For example, a value of 24 becomes a 12-point size.
                    case "w:sz":

                        if (val == null)
                            continue;

                        // float.Parse uses the current culture. The w:sz value is in half-points,
                        // so it is halved before being passed to Word.
                        FontSize = float.Parse(val) / 2;
                        continue;

                    // Presence alone turns small caps or all caps on; w:val is not read.
                    case "w:smallCaps":
                        SmallCaps = 1;
                        continue;

                    case "w:caps":
                        AllCaps = 1;
                        continue;
                }
            }
        }

        /// <summary>
        /// The writer is not disposed, since that would close the stream the caller reads. The
        /// position is rewound so the reader starts at the first byte.
        /// </summary>
        private static Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
