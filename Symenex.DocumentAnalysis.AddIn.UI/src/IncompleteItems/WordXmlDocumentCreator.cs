/*
 * Wraps a fragment of WordML run markup in a minimal document, w:wordDocument > w:body > wx:sect >
 * w:p, so it can be read as XML or as text. Each GetWordMlXmlDocument call builds a new
 * XmlDocument. Markup that is not well formed makes the InnerXml assignment throw an XmlException.
 */
using System.Xml;

namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems
{
    public class WordXmlDocumentCreator
    {
        private const string WordMlNamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
        private const string AuxHintNamespace = "http://schemas.microsoft.com/office/word/2003/auxHint";

        public WordXmlDocumentCreator(string runs)
        {
            Runs = runs;
        }

        private string Runs { get; }

        public XmlDocument GetWordMlXmlDocument()
        {
            XmlDocument doc = new XmlDocument();

            XmlNode docWdNode = CreateRootDocumentNode(doc, WordMlNamespace);

            XmlNode bodyNode = CreateBodyNode(doc, docWdNode, WordMlNamespace);

            XmlNode sectNode = CreateSectionNode(doc, bodyNode);

            CreateParagraphNode(doc, sectNode, WordMlNamespace);

            return doc;
        }

        private XmlNode CreateRootDocumentNode(XmlDocument doc, string mlNamespace)
        {
            // Declaring both prefixes on the root puts them in scope for the fragment assigned in
            // CreateParagraphNode.
            XmlElement docWdNode = doc.CreateElement("w", "wordDocument", mlNamespace);
            docWdNode.SetAttribute("xmlns:w", WordMlNamespace);
            docWdNode.SetAttribute("xmlns:wx", AuxHintNamespace);
            doc.AppendChild(docWdNode);

            return docWdNode;
        }

        private XmlNode CreateBodyNode(XmlDocument doc, XmlNode parent, string mlNamespace)
        {
            XmlElement bodyNode = doc.CreateElement("w", "body", mlNamespace);
            parent.AppendChild(bodyNode);

            return bodyNode;
        }

        private XmlNode CreateSectionNode(XmlDocument doc, XmlNode parent)
        {
            XmlElement sectNode = doc.CreateElement("wx", "sect", AuxHintNamespace);
            parent.AppendChild(sectNode);

            return sectNode;
        }

        private void CreateParagraphNode(XmlDocument doc, XmlNode parent, string mlNamespace)
        {
            // The paragraph is attached before InnerXml is set, so the fragment's w: and wx:
            // prefixes resolve against the root's declarations.
            XmlElement runNode = doc.CreateElement("w", "p", mlNamespace);
            parent.AppendChild(runNode);
            runNode.InnerXml = Runs;
        }
    }
}
