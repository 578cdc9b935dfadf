/*
 * Converts a package document into worksheets whose cells hold shared-string text rewritten as
 * WordprocessingML paragraph markup; each part of the package is a pkg:part element named by
 * pkg:name. Parsing runs once, in the constructor: the document is split into per-part XML text,
 * then the parts are read in a fixed order so that shared strings, cell styles and sheet
 * relationships exist before the sheet rows that look them up. Each reader method fills a
 * dictionary or list that later ones read: shared strings by index, font attributes by cell style
 * index, relationship id by target path, and worksheets by relationship id. Cells with a
 * shared-string value get that string's markup, with the cell style's bold, italic, underline and
 * vertical alignment added as run properties. Rows with no such cell are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Symenex.DocumentAnalysis.Core.Common;

// ReSharper disable CheckNamespace
// ReSharper disable InconsistentNaming
// ReSharper disable CommentTypo
// ReSharper disable StringLiteralTypo
namespace Symenex.ExcelXmlParser
// ReSharper restore StringLiteralTypo
// ReSharper restore CommentTypo
// ReSharper restore InconsistentNaming
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Parsing happens entirely in the constructor, so XML errors and failed lookups in the input
    /// are thrown from it rather than later.
    /// </summary>
    public class ExcelXmlParserData : IDisposable
    {
        public ExcelXmlParserData(int docId, string stringXml)
        {
            DocumentId = docId;
            // SheetsByName is keyed by worksheet name, so a workbook with two sheets of the same
            // name makes this throw ArgumentException from Dictionary.Add.
            SheetsByName = GetParsedData(this, stringXml);
        }

        public int DocumentId { get; set; }

        public Dictionary<string, Worksheet> SheetsByName { get; set; }

        /// <summary>
        /// Builds the working tables, fills them part by part, then re-keys the worksheets by name.
        /// If no named pkg:part is found, the loop is skipped and an empty dictionary is returned.
        /// Worksheets whose rows hold no values are still included, with Rows left null.
        /// </summary>
        private static Dictionary<string, Worksheet> GetParsedData(ExcelXmlParserData mapData, string stringXml)
        {
            var dictionaryContent = new Dictionary<string, StringBuilder>();
            var rels = new Dictionary<string, string>();
            var sharedStrings = new Dictionary<int, string>();
            var styles = new Dictionary<int, FontAttributes>();
            var sheets = new List<Worksheet>();

            // Each key is a pkg:name value such as "/xl/worksheets/sheet1.xml", and each value is
            // the outer XML of that part.
            SplitDocumentIntoProcessingChunks(stringXml, dictionaryContent);

            if (dictionaryContent.Count > 0)
            {
                // Order matters: ProcessSheet reads sharedStrings, styles and rels and looks up
                // the worksheet list, so all four must be complete before any sheet part is read.
                for (int i = 0; i < ListPackagesToProcessInOrderOfExecution.Count; i++)
                {
                    ProcessPackage(ListPackagesToProcessInOrderOfExecution[i], dictionaryContent, rels, sharedStrings,
                                   styles, sheets);
                }
                dictionaryContent.Clear();
            }
            var out_sheets = new Dictionary<string, Worksheet>();
            foreach (var worksheet in sheets)
            {
                // Dictionary.Add throws on a duplicate or null sheet name.
                out_sheets.Add(worksheet.Name, worksheet);
            }
            return out_sheets;
        }

        /// <summary>
        /// Reads every part whose name starts with stringPkgName, ignoring case, through its own
        /// XmlReader and hands each node to the matching reader method. Most of these methods act
        /// on the current node and return, so this loop drives them node by node; ProcessStyles
        /// instead reads on by itself to the end of the style sheet. Because matching is by prefix,
        /// "/xl/worksheets/sheet" covers sheet1.xml, sheet2.xml and so on.
        /// </summary>
        private static void ProcessPackage(string stringPkgName, Dictionary<string, StringBuilder> dictionaryContent,
                                           Dictionary<string, string> rels, Dictionary<int, string> sharedStrings,
                                           Dictionary<int, FontAttributes> styles, List<Worksheet> sheets)
        {
            foreach (KeyValuePair<string, StringBuilder> keyValuePair in dictionaryContent)
            {
                if (!keyValuePair.Key.StartsWith(stringPkgName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                using (var stringReader = new StringReader(dictionaryContent[keyValuePair.Key].ToString()))
                {
                    // Skipping whitespace, comments and processing instructions means the per-node
                    // methods see only elements, text and end tags.
                    var settings = new XmlReaderSettings
                    {
                        IgnoreWhitespace = true,
                        IgnoreComments = true,
                        IgnoreProcessingInstructions = true
                    };
                    using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                    {
                        while (xmlReader.Read())
                        {
                            // The switch is on the prefix from the fixed list, not on the part's
                            // own name, so each case label must equal a list entry exactly.
                            switch (stringPkgName)
                            {
                                case "/xl/sharedStrings.xml":
                                    ProcessSharedStrings(xmlReader, sharedStrings);
                                    break;

                                case "/xl/styles.xml":
                                    ProcessStyles(xmlReader, styles);
                                    break;
                                       
                                case "/xl/_rels/workbook.xml.rels":
                                    ProcessRelationships(xmlReader, rels);
                                    break;

                                case "/xl/workbook.xml":
                                    ProcessWorkbook(xmlReader, sheets);
                                    break;


                                case "/xl/worksheets/sheet":
                                    // Removing "/xl/" turns "/xl/worksheets/sheet1.xml" into
                                    // "worksheets/sheet1.xml", the form ProcessRelationships
                                    // stores as the key in rels.
                                    var sheetPath = keyValuePair.Key.Replace("/xl/", "");
                                    string rid;
                                    // A sheet part with no relationship entry is passed over node
                                    // by node, so none of its rows are read.
                                    if (rels.TryGetValue(sheetPath, out rid))
                                    {
                                        ProcessSheet(xmlReader, sheets, rid, sharedStrings, styles);    
                                    }
                                    
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole styles part in one call. Fonts are numbered by their order in the part
        /// (0, 1, 2 and so on), and each xf found after cellXfs gets the next index in styles and
        /// points at its font. That index is what a cell's s attribute refers to, so cell style 2
        /// is the third such xf.
        /// </summary>
        private static void ProcessStyles(XmlReader xmlReader, Dictionary<int, FontAttributes> styles)
        {
            var fonts = new Dictionary<int, FontAttributes>(); 
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "font")
                {
                    var font = new FontAttributes();
                    // An empty font element still takes a font index, with default attributes,
                    // keeping later fontId numbers aligned.
                    var isEmptyFont = xmlReader.IsEmptyElement;
                    if (isEmptyFont)
                    {
                        fonts.Add(fonts.Count, font);
                    }

                    while (!isEmptyFont && xmlReader.Read())
                    {
                        // The first end tag closes the font; its child elements such as b or sz
                        // are normally empty and give no end tag of their own.
                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            fonts.Add(fonts.Count, font);
                            break;
                        }
                        if (xmlReader.NodeType != XmlNodeType.Element) continue;

                        var element = xmlReader.Name;

                        switch (element)
                        {
                            case "b":
                                font.FontStyle = font.FontStyle | EFontStyle.Bold;
                                break;
                            case "i":
                                font.FontStyle = font.FontStyle | EFontStyle.Italic; 
                                break;
                            // Any u element counts as single underline, whatever its val attribute
                            // says.
                            case "u":
                                font.FontUnderlineStyle = EFontUnderlineStyle.Single;
                                break;
                            // Only "superscript" and "subscript" set an effect; any other val,
                            // such as "baseline", leaves the font unchanged.
                            case "vertAlign":
                                var alignValue = xmlReader.GetAttribute("val");
                                if (alignValue == "superscript")
                                {
                                    font.FontEffect = font.FontEffect | EFontEffect.Superscript;
                                    break;
                                }
                                if (alignValue == "subscript")
                                {
                                    font.FontEffect = font.FontEffect | EFontEffect.Subscript;
                                }
                                break;
                            default:
                                continue;
                        }
                    }
                }

                // The inner loop does not stop at the cellXfs end tag. It reads to the end of the
                // part, so every xf element from here on is added to styles, and the outer loop
                // then ends because Read returns false.
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "cellXfs")
                {
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "xf")
                        {
                            // A missing fontId converts to 0; a fontId with no matching font makes
                            // the indexer throw KeyNotFoundException.
                            int fontId = Convert.ToInt32(xmlReader.GetAttribute("fontId"));
                            styles.Add(styles.Count, fonts[fontId]);
                        }
                    }
                }

                // Ends the read at the style sheet's end tag when the part has no cellXfs.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "styleSheet")
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Maps each relationship's Target to its Id, for example "worksheets/sheet1.xml" to
        /// "rId1", so a sheet part can find the workbook's r:id for itself. Entries lacking either
        /// attribute are ignored.
        /// </summary>
        private static void ProcessRelationships(XmlReader xmlReader, Dictionary<string, string> rels)
        {
            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Relationship")
            {
                var rid = xmlReader.GetAttribute("Id");
                var target = xmlReader.GetAttribute("Target");
                if (rid != null && target != null)
                {
                    // A second relationship with the same Target throws ArgumentException.
                    rels.Add(target, rid);    
                }
            }
        }

        /// <summary>
        /// Acts only when the reader is on a row start tag, then reads forward through that row, so
        /// the caller's loop resumes after it. rid must match the RId of a worksheet added by
        /// ProcessWorkbook.
        /// </summary>
        private static void ProcessSheet(XmlReader xmlReader, List<Worksheet> sheets, string rid,
                                         Dictionary<int, string> sharedStrings, Dictionary<int, FontAttributes> styles)
        {
            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "row")
            {
                // A missing r attribute gives row Id 0.
                var row = new Row {Id = Convert.ToInt32(xmlReader.GetAttribute("r"))};
                var cells = new List<Cell>();
                var isEmptyRow = xmlReader.IsEmptyElement;


                // For an empty row element the loop is skipped, and the row, having no cells, is
                // not stored.
                while (!isEmptyRow && xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "c")
                    {
                        // Empty c elements are not added to the row at all.
                        if(!xmlReader.IsEmptyElement)
                        {
                            string colName = null;
                            var colRef = xmlReader.GetAttribute("r");
                            if (colRef != null)
                            {
                                // Keeps the letters of a reference such as "AB12", giving "AB"; a
                                // cell without r keeps Column null.
                                colName = Regex.Match(colRef, "[A-Z]+", RegexOptions.Compiled).ToString();
                            }
                            // A missing s attribute converts to style 0.
                            var cell = new Cell {Column = colName, StyleId = Convert.ToInt32(xmlReader.GetAttribute("s"))};
                            var styleId = Convert.ToInt32(xmlReader.GetAttribute("s"));
                            var cellType = xmlReader.GetAttribute("t");
                            while (xmlReader.Read())
                            {
                                // Reads the cell's children up to its end tag. The loop also ends
                                // early once a shared-string value is handled, leaving the reader
                                // inside the cell, and the row loop then steps over the remaining
                                // end tags.
                                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "c")
                                {
                                    break;
                                }
                                // For a shared string cell (t="s") the text node is taken as an
                                // index into the shared strings. Other cells are left with no
                                // value, and an index outside the table also leaves the cell
                                // with no value.
                                if (xmlReader.NodeType == XmlNodeType.Text && cellType == "s")
                                {
                                    // The text must be an integer; anything else makes
                                    // Convert.ToInt32 throw FormatException.
                                    int index = Convert.ToInt32(xmlReader.Value);
                                    string value;
                                    if (!sharedStrings.TryGetValue(index, out value))
                                    {
                                        break;
                                    }
                                    FontAttributes fontAttributes;
                                    if (styles.TryGetValue(styleId, out fontAttributes))
                                    {
                                        var bold = fontAttributes.FontStyle.HasFlag(EFontStyle.Bold);
                                        var italic = fontAttributes.FontStyle.HasFlag(EFontStyle.Italic);
                                        var underline = fontAttributes.FontUnderlineStyle != EFontUnderlineStyle.None;
                                        var superscript =
                                            fontAttributes.FontEffect.HasFlag(EFontEffect.Superscript);
                                        var subscript = fontAttributes.FontEffect.HasFlag(
                                            EFontEffect.Subscript);

                                        // Both positions come from the stored markup before any
                                        // insert, and only one spot receives the cell formatting:
                                        // the first run properties, or else the first run.
                                        var startRunIndex = value.IndexOf("<w:r>", StringComparison.Ordinal);
                                        var startRunPropertiesIndex =
                                            value.IndexOf("<w:rPr>", StringComparison.Ordinal);

                                        var stringBuilder = new StringBuilder();
                                        if (bold)
                                        {
                                            stringBuilder.Append("<w:b />");
                                        }
                                        if (italic)
                                        {
                                            stringBuilder.Append("<w:i />");
                                        }
                                        if (underline)
                                        {
                                            stringBuilder.Append("<w:u />");
                                        }
                                        if (superscript)
                                        {
                                            stringBuilder.Append("<w:vertAlign w:val=\"superscript\" />");
                                        }
                                        if (subscript)
                                        {
                                            stringBuilder.Append("<w:vertAlign w:val=\"subscript\" />");
                                        }
                                        var formatting = stringBuilder.ToString();

                                        // With no formatting flags set, nothing is inserted.
                                        if (!string.IsNullOrEmpty(formatting))
                                        {
                                            // If run properties exist, the tags go straight after
                                            // the first "<w:rPr>"; otherwise a new rPr is opened
                                            // right after the first "<w:r>". For a bold style,
                                            // "<w:r><w:t>Hi</w:t></w:r>" becomes "<w:r><w:rPr><w:b
                                            // /></w:rPr><w:t>Hi</w:t></w:r>". With neither tag
                                            // present, the value is stored unchanged.
                                            if (startRunPropertiesIndex >= 0)
                                            {
                                                value = value.Insert(startRunPropertiesIndex + "<w:rPr>".Length, formatting);
                                            }
                                            else if (startRunIndex >= 0)
                                            {
                                                value = value.Insert(startRunIndex + "<w:r>".Length,
                                                                     string.Format("<w:rPr>{0}</w:rPr>", formatting));
                                            }
                                        }
                                    }

                                    // The first shared-string text handled sets the value, and the
                                    // break stops any later text in the cell from being read.
                                    cell.XmlValue = value;
                                    break;
                                }
                            }
                            cells.Add(cell);
                        }
                    }
                    // Inner cell loops stop at the cell's end tag, so this is where the row loop
                    // sees the row close.
                    if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "row")
                    {
                        break;
                    }
                }

                row.Cells = cells;

                // A row is stored only if at least one cell got a non-empty value, so rows holding
                // only numbers or inline text are dropped.
                if (row.Cells.Any(x => !string.IsNullOrEmpty(x.XmlValue)))
                {
                    // First throws InvalidOperationException when no worksheet has this rid, for
                    // example when the relationships point to a sheet part that workbook.xml does
                    // not list.
                    Worksheet sheet = sheets.First(x => x.RId == rid);
                    int index = sheets.IndexOf(sheet);
                    // Rows stays null until the first row with a value, so readers of
                    // Worksheet.Rows must allow null.
                    if (sheet.Rows == null)
                    {
                        sheet.Rows = new List<Row> {row};
                    }
                    else
                    {
                        sheet.Rows.Add(row);    
                    }
                    
                    sheets[index] = sheet;
                }

            }
        }

        /// <summary>
        /// Adds one Worksheet for each sheet element in workbook.xml, in document order. RId is
        /// read by the qualified name "r:id", so it is found only when the relationships namespace
        /// uses the prefix r. A missing sheetId converts to 0.
        /// </summary>
        private static void ProcessWorkbook(XmlReader xmlReader, List<Worksheet> sheets)
        {
            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "sheet")
            {
                var sheet = new Worksheet
                {
                    Name = xmlReader.GetAttribute("name"),
                    SheetId = Convert.ToInt32(xmlReader.GetAttribute("sheetId")),
                    RId = xmlReader.GetAttribute("r:id")
                };
                sheets.Add(sheet);
            }
        }

        /// <summary>
        /// Prefixes of part names, in the order GetParsedData reads them; the last entry matches
        /// every worksheet part.
        /// </summary>
        private static readonly List<string> ListPackagesToProcessInOrderOfExecution =
            new List<string>
                {
                    "/xl/sharedStrings.xml",
                    "/xl/styles.xml",
                    "/xl/_rels/workbook.xml.rels",
                    "/xl/workbook.xml",
                    "/xl/worksheets/sheet"
                };

        /// <summary>
        /// Shared-string element names copied into the output as w: elements; any other element tag
        /// is dropped, though text inside it is still kept.
        /// </summary>
        private static readonly List<string> SupportedXmlTags =
            new List<string>
                {
                    "t", "r", "rPr", "b", "i", "u", "vertAlign"
                };

        /// <summary>
        /// Names that ProcessSharedStrings writes as self-closing tags, even when the source
        /// element is not empty.
        /// </summary>
        private static readonly List<string> SelfClosingTags =
            new List<string>
                {
                    "b", "i", "u", "vertAlign"
                };

        /// <summary>
        /// Converts one si element into a w:p paragraph string and stores it under the next index,
        /// which matches the string's position in the table that cells refer to. Like the other
        /// per-node methods, it acts only when the reader is on an si start tag, then reads forward
        /// to the matching end tag. For example,
        /// &lt;si&gt;&lt;r&gt;&lt;rPr&gt;&lt;b/&gt;&lt;/rPr&gt;&lt;t&gt;Hi&lt;/t&gt;&lt;/r&gt;&lt;/si&gt;
        /// gives &lt;w:p xmlns:w="..."&gt;&lt;w:r&gt;&lt;w:rPr&gt;&lt;w:b
        /// /&gt;&lt;/w:rPr&gt;&lt;w:t&gt;Hi&lt;/w:t&gt;&lt;/w:r&gt;&lt;/w:p&gt;.
        /// </summary>
        private static void ProcessSharedStrings(XmlReader xmlReader, Dictionary<int, string> sharedStrings)
        {
            var modifiedCellString = new StringBuilder();

            if (xmlReader.Name == "si" && (xmlReader.NodeType == XmlNodeType.Element))
            {
                modifiedCellString.Append(
                    "<w:p xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">");
                bool hasRun = false;
                var isEmptyString = xmlReader.IsEmptyElement;
                // An empty si element still stores an empty paragraph, so later indexes stay
                // aligned.
                if (isEmptyString)
                {
                    modifiedCellString.Append("</w:p>");
                }
                while (!isEmptyString && xmlReader.Read())
                {
                    if (xmlReader.Name == "si" && (xmlReader.NodeType == XmlNodeType.EndElement))
                    {
                        modifiedCellString.Append("</w:p>");
                        break;
                    }

                    var elementName = xmlReader.Name;

                    // Only element, text and end-tag nodes are handled; other node kinds, such as
                    // CDATA, add nothing.
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                if (SupportedXmlTags.Contains(elementName))
                                {
                                    modifiedCellString.Append(string.Format("<w:{0}", elementName));
                                    
                                    if (elementName == "r")
                                    {
                                        hasRun = true;
                                    }

                                    // Each attribute keeps its value and local name under the w:
                                    // prefix, so xml:space="preserve" on t becomes
                                    // w:space="preserve".
                                    while (xmlReader.MoveToNextAttribute())
                                    {
                                        modifiedCellString.Append(string.Format(" w:{0}=\"{1}\"",
                                                                                xmlReader.LocalName,
                                                                                xmlReader.GetAttribute(
                                                                                    xmlReader.Name)));
                                    }
                                    // Names in SelfClosingTags are closed here whether or not the
                                    // source element is empty; other elements stay open until
                                    // their end tag.
                                    if (xmlReader.IsEmptyElement || SelfClosingTags.Contains(elementName))
                                    {
                                        modifiedCellString.Append(" />");
                                    }
                                    else
                                    {
                                        modifiedCellString.Append(">");
                                    }
                                }
                            }
                            break;


                        case XmlNodeType.Text:
                            {
                                var s = xmlReader.Value;
                                // "&" must be replaced first. Doing it later would double-escape
                                // the "&" in the "&lt;" and "&gt;" already produced.
                                s = s.Replace("&", "&amp;");
                                s = s.Replace("<", "&lt;");
                                s = s.Replace(">", "&gt;");
                                modifiedCellString.Append(string.Format("{0}", s));
                            }
                            break;

                        // End tags of supported elements close the matching w: element; end tags
                        // of dropped elements are dropped as well.
                        case XmlNodeType.EndElement:
                            {
                                if (SupportedXmlTags.Contains(elementName))
                                {
                                    modifiedCellString.Append(string.Format("</w:{0}>", elementName));
                                }
                            }
                            break;
                    }
                }
                //Wrap the text within a run when the string holds none
                if (!hasRun)
                {
                    // For example, "<w:p ...><w:t>Hello</w:t></w:p>" becomes "<w:p
                    // ...><w:r><w:t>Hello</w:t></w:r></w:p>". The lazy match wraps each t element
                    // separately, and the space the pattern requires after "<w:t" stops it from
                    // matching other tag names that begin with those letters.
                    modifiedCellString = new StringBuilder(Regex.Replace(modifiedCellString.ToString(),
                        "<w:t(?: [^>]*)?/>|<w:t(?: [^>]*)?>.*?</w:t>", "<w:r>$0</w:r>", RegexOptions.Singleline));
                }
                string modifiedCellStringValue = modifiedCellString.ToString();
                // Indexes are assigned by count, so they start at 0 and follow the order of the si
                // elements.
                sharedStrings.Add(sharedStrings.Count, modifiedCellStringValue);
                modifiedCellString.Clear();
            }
        }

        /// <summary>
        /// Walks the XML once and copies the outer XML of each pkg:part into dictionaryContent
        /// under its pkg:name. Parts that share a name are concatenated into one entry.
        /// </summary>
        private static void SplitDocumentIntoProcessingChunks(string stringXml,
                                                              Dictionary<string, StringBuilder> dictionaryContent)
        {
            using (var stringReader = new StringReader(stringXml))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                {
                    bool canRead = xmlReader.Read();
                    while (canRead)
                    {
                        if (xmlReader.Name == "pkg:part")
                        {
                            var packageName = xmlReader.GetAttribute("pkg:name");
                            if (packageName == null)
                            {
                                // A part without pkg:name is still read past, and its content is
                                // discarded.
                                xmlReader.ReadOuterXml();
                            }
                            else
                            {
                                if (!dictionaryContent.ContainsKey(packageName))
                                {
                                    dictionaryContent.Add(packageName, new StringBuilder());
                                }
                                dictionaryContent[packageName].Append(xmlReader.ReadOuterXml());
                            }
                            // ReadOuterXml has already moved the reader past the part, so calling
                            // Read here would skip the node that follows it.
                            continue;
                        }
                        canRead = xmlReader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Empties and releases the sheet table. SheetsByName is null afterwards, so any later use,
        /// including a second Dispose, throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            SheetsByName.Clear();
            SheetsByName = null;
        }

        /// <summary>
        /// One sheet listed in workbook.xml. RId links it to its part through the relationships,
        /// and Rows holds only rows with at least one shared-string value, in part order.
        /// </summary>
        public class Worksheet
        {
            public string RId { get; set; }

            public string Name { get; set; }

            public int SheetId { get; set; }

            public List<Row> Rows { get; set; }
        }

        /// <summary>
        /// One sheet row. Id is the row's r attribute, and Cells holds every non-empty c element,
        /// including cells that got no value.
        /// </summary>
        public class Row
        {
            public int Id { get; set; }

            public List<Cell> Cells { get; set; }
        }

        /// <summary>
        /// One cell. Column is the letter part of its reference, StyleId is an index into the
        /// cellXfs styles, and XmlValue is the paragraph markup of a shared string, or null.
        /// </summary>
        public class Cell
        {
            public string Column { get; set; }

            public int StyleId { get; set; }

            public string XmlValue { get; set; }

            /// <summary>
            /// Reads the letters as a base-26 number with A=1 through Z=26, so "A" is 1, "Z" is 26
            /// and "AB" is 1*26+2 = 28. A null Column makes the loop throw NullReferenceException.
            /// </summary>
            public int ColumnValue
            {
                get
                {
                    var value = 0;

                    foreach (char letter in Column)
                    {
                        value = value * 26;
                        // (int)'A' is 65, so subtracting 64 maps A to 1; the regex in ProcessSheet
                        // keeps only upper-case letters.
                        value = value + ((int) letter - 64);
                    }
                    return value;
                }
            }

            /// <summary>
            /// Returns null for a cell whose value was never set.
            /// </summary>
            public override string ToString()
            {
                return XmlValue;
            }
        }


    }
}
