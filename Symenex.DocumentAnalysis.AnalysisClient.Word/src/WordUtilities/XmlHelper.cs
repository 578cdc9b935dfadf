using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Globalization;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities
{
    public static class XmlHelper
    {
        /// <summary>
        /// Control characters found in Word text that are replaced or dropped before the text is
        /// put into XML.
        /// </summary>
        private static readonly char HyphenH = Convert.ToChar(30);
        private static readonly char Nak = Convert.ToChar(21);
        private static readonly char Footnote = Convert.ToChar(2);
        private const char NonBreakingHyphen = '‑';// Use that instead of regular h ypehen '-',because it cause problems to open word document in older versions of word ( <= 2007).
        private const char LineBrake = '\u000B';// Do not need it in the second round because it only referes to manual line breaks. In first round we cannot find manual line breaks
        private const char ParagraphInsideTable = '\u0007'; //Do not need it in the second round because Cells are encoded in the third round and all within a cell are already removed in the second round.
        private const string DefaultWordMlNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        public static string ProcessInvalidXmlCharacters(string strWordMl)
        {
            return strWordMl
                .Replace(HyphenH, NonBreakingHyphen)
                .Replace(LineBrake.ToString(CultureInfo.InvariantCulture), string.Empty)
                .Replace(Nak.ToString(CultureInfo.InvariantCulture), string.Empty)
                .Replace(Footnote.ToString(CultureInfo.InvariantCulture), string.Empty)
                .Replace(ParagraphInsideTable.ToString(CultureInfo.InvariantCulture), string.Empty);
        }

        public static string AddLeadingSpace(string sourceXml)
        {
            var xmlDoc = new XmlDocument();
            // No resolver, so external entities and DTDs are not fetched while loading.
            xmlDoc.XmlResolver = null;

            using (var stringReader = new StringReader(sourceXml))
            {
                xmlDoc.Load(stringReader);
            };

            var paragraph = GetFirstParagraphNode(xmlDoc);
            // Nothing is added when the package has no document part or body paragraph.
            paragraph?.PrependChild(CreateSingleSpaceRuns(xmlDoc));

            using (var stringWriter = new StringWriter())
            {
                xmlDoc.Save(stringWriter);
                stringWriter.Flush();
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Follows the flat package layout pkg:package, then the /word/document.xml part, then its
        /// xmlData, document, body and first paragraph.
        /// </summary>
        private static XmlNode GetFirstParagraphNode(XmlDocument xmlDoc) =>
            xmlDoc.ChildNodes.FirstOrDefault(node => node.Name == "pkg:package")?.ChildNodes
                .FirstOrDefault(node => node.Attributes?["pkg:name"].Value == "/word/document.xml")
                ?.ChildNodes.FirstOrDefault(node => node.Name == "pkg:xmlData")
                ?.ChildNodes.FirstOrDefault(node => node.Name == "w:document")
                ?.ChildNodes.FirstOrDefault(node => node.Name == "w:body")
                ?.ChildNodes.FirstOrDefault(node => node.Name == "w:p");

        private static XmlNode CreateSingleSpaceRuns(XmlDocument doc)
        {
            var spaceText = doc.CreateElement("w:t", DefaultWordMlNamespace);
            // Without xml:space="preserve" Word would drop the single-space text.
            var preserveAttr = doc.CreateAttribute("xml:space");
            preserveAttr.Value = "preserve";
            spaceText.Attributes.Append(preserveAttr);
            spaceText.InnerText = " ";

            var spaceRun = doc.CreateElement("w:r", DefaultWordMlNamespace);
            spaceRun.AppendChild(spaceText);

            return spaceRun;
        }

        /// <summary>
        /// Stands in for LINQ FirstOrDefault, which XmlNodeList lacks because it is not generic; a
        /// null list or filter returns null.
        /// </summary>
        private static XmlNode FirstOrDefault(this XmlNodeList xmlNodes, Func<XmlNode, bool> filter)
        {
            if (xmlNodes != null && filter != null)
            {
                foreach (XmlNode xmlNode in xmlNodes)
                {
                    if (filter(xmlNode))
                    {
                        return xmlNode;
                    }
                }
            }
            return null;
        }
    }
}
