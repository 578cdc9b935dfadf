using System.IO;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Docx;
using Symenex.XmlParser;
using Xunit;

namespace Program.Tests
{
    public class XmlParserTests
    {
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private static string Part(string name, string type, string data) =>
            "<pkg:part pkg:name=\"" + name + "\" pkg:contentType=\"" + type + "\">" + data + "</pkg:part>";

        // A Word XML (Flat OPC) document: styles, and a body of two paragraphs, the first with a bold run.
        private static readonly string FlatOpc =
            "<?xml version=\"1.0\" standalone=\"yes\"?><pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\">"
            + Part("/_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml", "<pkg:xmlData><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships></pkg:xmlData>")
            + Part("/word/styles.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml", "<pkg:xmlData><w:styles xmlns:w=\"" + W + "\"><w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/></w:style></w:styles></pkg:xmlData>")
            + Part("/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml", "<pkg:xmlData><w:document xmlns:w=\"" + W + "\"><w:body>"
                + "<w:p><w:r><w:t xml:space=\"preserve\">The </w:t></w:r><w:r><w:rPr><w:b/></w:rPr><w:t>Buyer</w:t></w:r><w:r><w:t xml:space=\"preserve\"> shall pay.</w:t></w:r></w:p>"
                + "<w:p><w:r><w:t>Second paragraph</w:t></w:r></w:p></w:body></w:document></pkg:xmlData>")
            + Part("/word/media/image1.png", "image/png", "<pkg:binaryData>iVBORw0KGgo=</pkg:binaryData>")
            + "</pkg:package>";

        // The Flat OPC package above with another document body.
        private static string WithBody(string body) =>
            FlatOpc.Substring(0, FlatOpc.IndexOf("<w:body>") + "<w:body>".Length) + body + FlatOpc.Substring(FlatOpc.IndexOf("</w:body>"));

        private static XmlParserData Parse(string xml) =>
            new XmlParserData(0, xml, false, false, ETrackChangesView.None, NumberingFactory.HashSetNumberingKeyWords);

        [Fact]
        public void FlatOpcParsesIntoParagraphsAndRuns()
        {
            var data = Parse(FlatOpc);
            Assert.Equal(new[] { "The Buyer shall pay.\r", "Second paragraph\r" }, data.MapText.Values.ToArray());

            var chunk = new XmlParserChunk(data, data.GetChunkMap().First());
            chunk.SetParagraphIndex(0);
            Assert.Equal(EStoryType.Main, chunk.ParagraphStoryType);
            // Only the characters of the bold run "Buyer" (4..8) carry Bold.
            var bold = Enumerable.Range(0, chunk.ParagraphText.Length)
                .Where(i => { chunk.SetParagraphCharIndex(i); return chunk.FontStyle.HasFlag(EFontStyle.Bold); });
            Assert.Equal(Enumerable.Range(4, 5), bold);
        }

        // A Flat OPC document with the given style definitions and body paragraphs.
        private static string FlatOpcWith(string styles, string body, string numbering = null) =>
            "<?xml version=\"1.0\" standalone=\"yes\"?><pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\">"
            + Part("/_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml", "<pkg:xmlData><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships></pkg:xmlData>")
            + Part("/word/styles.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml", "<pkg:xmlData><w:styles xmlns:w=\"" + W + "\"><w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/></w:style>" + styles + "</w:styles></pkg:xmlData>")
            + (numbering == null ? "" : Part("/word/numbering.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml", "<pkg:xmlData><w:numbering xmlns:w=\"" + W + "\">" + numbering + "</w:numbering></pkg:xmlData>"))
            + Part("/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml", "<pkg:xmlData><w:document xmlns:w=\"" + W + "\"><w:body>" + body + "</w:body></w:document></pkg:xmlData>")
            + "</pkg:package>";

        // A paragraph style's own font, and a justification inherited from the style it is based on, reach the text.
        [Fact]
        public void ParagraphStyleFontAndInheritedJustificationApply()
        {
            var data = Parse(FlatOpcWith(
                "<w:style w:type=\"paragraph\" w:styleId=\"Code\"><w:name w:val=\"Code\"/><w:rPr><w:rFonts w:ascii=\"Courier New\" w:hAnsi=\"Courier New\"/></w:rPr></w:style>"
                + "<w:style w:type=\"paragraph\" w:styleId=\"Centered\"><w:name w:val=\"Centered\"/><w:pPr><w:jc w:val=\"center\"/></w:pPr></w:style>"
                + "<w:style w:type=\"paragraph\" w:styleId=\"Caption\"><w:name w:val=\"Caption\"/><w:basedOn w:val=\"Centered\"/></w:style>",
                "<w:p><w:pPr><w:pStyle w:val=\"Code\"/></w:pPr><w:r><w:t>int x;</w:t></w:r></w:p>"
                + "<w:p><w:pPr><w:pStyle w:val=\"Caption\"/></w:pPr><w:r><w:t>Figure 1</w:t></w:r></w:p>"));

            var chunk = new XmlParserChunk(data, data.GetChunkMap().First());
            chunk.SetParagraphIndex(0);
            chunk.SetParagraphCharIndex(0);
            Assert.Equal("Courier New", chunk.Font);
            chunk.SetParagraphIndex(1);
            Assert.Equal(EJustfication.Center, chunk.ParagraphJustification);
        }

        // A list whose first level starts at 0 ("0.", "0.1") parses: the second level's "%1" refers to a level left unrendered.
        [Fact]
        public void ListStartingAtZeroParses()
        {
            string Item(int ilvl, string text) => "<w:p><w:pPr><w:numPr><w:ilvl w:val=\"" + ilvl + "\"/><w:numId w:val=\"1\"/></w:numPr></w:pPr><w:r><w:t>" + text + "</w:t></w:r></w:p>";
            var data = Parse(FlatOpcWith("",
                Item(0, "Introduction") + Item(1, "Scope"),
                "<w:abstractNum w:abstractNumId=\"0\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"0\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.\"/></w:lvl>"
                + "<w:lvl w:ilvl=\"1\"><w:start w:val=\"1\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.%2\"/></w:lvl></w:abstractNum>"
                + "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>"));
            Assert.Equal(new[] { "Introduction\r", "Scope\r" }, data.MapText.Values.ToArray());
        }

        // A document of one paragraph per section; each section's default header is the part named (header1.xml, ...),
        // or none where the number is 0.
        private static XmlParserData ParseSections(params int[] headers)
        {
            const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            string SectPr(int n) => "<w:sectPr xmlns:r=\"" + R + "\">" + (n == 0 ? "" : "<w:headerReference w:type=\"default\" r:id=\"rIdH" + n + "\"/>")
                + "<w:pgSz w:w=\"12240\" w:h=\"15840\"/></w:sectPr>";
            var body = string.Concat(headers.Take(headers.Length - 1).Select((n, i) => "<w:p><w:pPr>" + SectPr(n) + "</w:pPr><w:r><w:t>Section " + i + "</w:t></w:r></w:p>"))
                + "<w:p><w:r><w:t>Last section</w:t></w:r></w:p>" + SectPr(headers.Last());
            var parts = Part("/word/_rels/document.xml.rels", "application/vnd.openxmlformats-package.relationships+xml", "<pkg:xmlData><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + string.Concat(headers.Where(n => n > 0).Select(n => "<Relationship Id=\"rIdH" + n + "\" Type=\"" + R + "/header\" Target=\"header" + n + ".xml\"/>")) + "</Relationships></pkg:xmlData>")
                + string.Concat(headers.Where(n => n > 0).Select(n => Part("/word/header" + n + ".xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml",
                    "<pkg:xmlData><w:hdr xmlns:w=\"" + W + "\"><w:p><w:r><w:t>Header " + n + "</w:t></w:r></w:p></w:hdr></pkg:xmlData>")));
            return Parse(FlatOpcWith("", body).Replace("</pkg:package>", parts + "</pkg:package>"));
        }

        // A section with no header references of its own takes the previous one's default header, so the header of a
        // later section that has its own is still read.
        [Fact]
        public void HeaderOfASectionAfterOneWithoutReferencesIsRead()
        {
            Assert.Contains("Header 2\r", ParseSections(1, 0, 2).MapText.Values);
        }

        // A first section without a header (a cover page) does not hide the header of the next section.
        [Fact]
        public void HeaderOfASectionAfterAFirstSectionWithoutHeaderIsRead()
        {
            Assert.Contains("Header 1\r", ParseSections(0, 1).MapText.Values);
        }

        // A list level in the "ordinal" format is numbered "1st", "2nd", as Word shows it.
        [Fact]
        public void OrdinalListLevelIsNumberedWithDigitsAndSuffix()
        {
            string Item(string text) => "<w:p><w:pPr><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"1\"/></w:numPr></w:pPr><w:r><w:t>" + text + "</w:t></w:r></w:p>";
            var data = Parse(FlatOpcWith("", Item("Scope") + Item("Term"),
                "<w:abstractNum w:abstractNumId=\"0\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"ordinal\"/><w:lvlText w:val=\"%1.\"/></w:lvl></w:abstractNum>"
                + "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>"));
            var chunk = new XmlParserChunk(data, data.GetChunkMap().First());
            Assert.Equal(new[] { "1st.", "2nd." }, Enumerable.Range(0, 2).Select(i => { chunk.SetParagraphIndex(i); return chunk.ParagraphNumbering.Text; }));
        }

        [Fact]
        public void OpcRoundTripKeepsTextAndNoGraphicsDropsPictures()
        {
            var docx = XmlToOpc.ConvertXmlToOpc(new MemoryStream(Encoding.UTF8.GetBytes(FlatOpc)));
            var back = OpcToXml.ConvertOpcToXml(docx).ToString();
            Assert.Contains("image/png", back);
            Assert.Equal(Parse(FlatOpc).MapText, Parse(back).MapText);

            var noGraphics = OpcToXml.XmlToXmlNoGraphics(back);
            Assert.DoesNotContain("image1.png", noGraphics);
            Assert.Equal(Parse(FlatOpc).MapText, Parse(noGraphics).MapText);
            Assert.Throws<System.FormatException>(() => OpcToXml.XmlToXmlNoGraphics("<pkg:package", "Invalid XML file format"));
        }

        [Fact]
        public void TrackedEmptyTablePropertiesDoNotHideTheRestOfTheDocument()
        {
            var data = Parse(WithBody(
                "<w:tbl><w:tblPr><w:tblW w:w=\"0\" w:type=\"auto\"/><w:tblPrChange w:id=\"1\" w:author=\"A\" w:date=\"2020-01-01T00:00:00Z\"><w:tblPr/></w:tblPrChange></w:tblPr>"
                + "<w:tr><w:tc><w:p><w:r><w:t>Cell</w:t></w:r></w:p></w:tc></w:tr></w:tbl>"
                + "<w:p><w:r><w:t>After the table</w:t></w:r></w:p>"));
            Assert.Contains("After the table\r", data.MapText.Values);
        }

        [Fact]
        public void ChunkMapEndsAtTheLastParagraphWhenItEndsInATrackedInsertion()
        {
            var data = Parse(WithBody(
                "<w:p><w:r><w:t>First</w:t></w:r></w:p>"
                + "<w:p><w:pPr><w:rPr><w:ins w:id=\"1\" w:author=\"A\" w:date=\"2020-01-01T00:00:00Z\"/></w:rPr></w:pPr>"
                + "<w:ins w:id=\"2\" w:author=\"A\" w:date=\"2020-01-01T00:00:00Z\"><w:r><w:t>Added</w:t></w:r></w:ins></w:p>"));
            Assert.Equal(data.MapText.Count - 1, data.GetChunkMap().Last().ParagraphEnd);
        }

        [Fact]
        public void WorkbookWithNumbersAndEmptyRowsKeepsEachRowsText()
        {
            const string S = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            var xml = "<?xml version=\"1.0\" standalone=\"yes\"?><pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\">"
                + Part("/xl/sharedStrings.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml", "<pkg:xmlData><sst xmlns=\"" + S + "\"><si><t>Item</t></si><si><t xml:space=\"preserve\">Total </t></si></sst></pkg:xmlData>")
                + Part("/xl/_rels/workbook.xml.rels", "application/vnd.openxmlformats-package.relationships+xml", "<pkg:xmlData><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships></pkg:xmlData>")
                + Part("/xl/workbook.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml", "<pkg:xmlData><workbook xmlns=\"" + S + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook></pkg:xmlData>")
                + Part("/xl/worksheets/sheet1.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", "<pkg:xmlData><worksheet xmlns=\"" + S + "\"><sheetData>"
                    + "<row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\"><v>2.5</v></c></row>"
                    + "<row r=\"2\"/>"
                    + "<row r=\"3\"><c r=\"A3\" t=\"s\"><v>1</v></c><c r=\"B3\"><v>1</v></c></row>"
                    + "</sheetData></worksheet></pkg:xmlData>")
                + "</pkg:package>";

            var rows = new Symenex.ExcelXmlParser.ExcelXmlParserData(0, xml).SheetsByName["Sheet1"].Rows;
            Assert.Equal(new[] { 1, 3 }, rows.Select(r => r.Id).ToArray());
            // Cell values are paragraphs whose text sits in a run; numbers are not shared strings.
            var texts = rows.Select(r => r.Cells.Where(c => c.XmlValue != null).Select(c => System.Xml.Linq.XElement.Parse(c.XmlValue))
                .Select(p => string.Concat(p.Elements(System.Xml.Linq.XName.Get("r", W)).Select(x => x.Value))).ToArray()).ToArray();
            Assert.Equal(new[] { new[] { "Item" }, new[] { "Total " } }, texts);
        }

        [Fact]
        public void ListNumSplitOverRunsKeepsItsLevel()
        {
            string Field(string instr) => "<w:p><w:r><w:t xml:space=\"preserve\">Item </w:t></w:r><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r>"
                + instr + "<w:r><w:fldChar w:fldCharType=\"end\"/></w:r></w:p>";
            string Level(XmlParserData data)
            {
                var chunk = new XmlParserChunk(data, data.GetChunkMap().First());
                chunk.SetParagraphIndex(0);
                return chunk.ListnumData.Values.Single().ListNumLevel;
            }
            // "\l 3" is stored zero-based, as "2".
            Assert.Equal("2", Level(Parse(WithBody(Field("<w:r><w:instrText xml:space=\"preserve\"> LISTNUM \\l 3 </w:instrText></w:r>")))));
            Assert.Equal("2", Level(Parse(WithBody(Field("<w:r><w:instrText xml:space=\"preserve\"> LISTNUM </w:instrText></w:r><w:r><w:instrText xml:space=\"preserve\">\\l 3 </w:instrText></w:r>")))));
        }
    }
}
