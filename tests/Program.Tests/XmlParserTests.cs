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
    }
}
