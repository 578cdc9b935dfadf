// A stand-in for Microsoft Word's file handling: reads a .docx (zip) or Word XML (Flat OPC) file into one Flat OPC
// document and writes it back, the way the in-memory Word stand-in keeps a document.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word.InMemory
{
    /// <summary>A Word package held as Flat OPC (pkg:package with one pkg:part per part).</summary>
    public sealed class Package
    {
        public static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
        public static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public static readonly XNamespace Rels = "http://schemas.openxmlformats.org/package/2006/relationships";
        public static readonly XNamespace Ct = "http://schemas.openxmlformats.org/package/2006/content-types";
        internal const string RelOfficeDocument = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";

        public XDocument Xml { get; private set; }

        private Package(XDocument xml)
        {
            Xml = xml;
        }

        public static Package Load(string path)
        {
            var bytes = File.ReadAllBytes(path);
            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K') return FromZip(bytes);
            return new Package(XDocument.Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')));
        }

        public static Package Parse(string flatOpc) => new Package(XDocument.Parse(flatOpc));

        /// <summary>A new document with one empty paragraph.</summary>
        public static Package Blank()
        {
            var doc = new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W), new XAttribute(XNamespace.Xmlns + "r", R),
                new XElement(W + "body", new XElement(W + "p"), new XElement(W + "sectPr")));
            var rels = new XElement(Rels + "Relationships",
                new XElement(Rels + "Relationship", new XAttribute("Id", "rId1"), new XAttribute("Type", RelOfficeDocument), new XAttribute("Target", "word/document.xml")));
            return new Package(new XDocument(new XElement(Pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", Pkg),
                Part("/_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml", rels),
                Part("/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml", doc))));
        }

        private static XElement Part(string name, string contentType, XElement xml) =>
            new XElement(Pkg + "part", new XAttribute(Pkg + "name", name), new XAttribute(Pkg + "contentType", contentType), new XElement(Pkg + "xmlData", xml));

        private static Package FromZip(byte[] bytes)
        {
            using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
            {
                var types = zip.GetEntry("[Content_Types].xml");
                var ct = types == null ? new XElement(Ct + "Types") : XElement.Load(types.Open());
                var package = new XElement(Pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", Pkg));
                foreach (var entry in zip.Entries.Where(e => e.FullName != "[Content_Types].xml" && !e.FullName.EndsWith("/")))
                {
                    var name = "/" + entry.FullName;
                    var contentType = ct.Elements(Ct + "Override").FirstOrDefault(o => string.Equals((string)o.Attribute("PartName"), name, StringComparison.OrdinalIgnoreCase))?.Attribute("ContentType")?.Value
                        ?? ct.Elements(Ct + "Default").FirstOrDefault(d => string.Equals((string)d.Attribute("Extension"), Path.GetExtension(name).TrimStart('.'), StringComparison.OrdinalIgnoreCase))?.Attribute("ContentType")?.Value
                        ?? "application/octet-stream";
                    var part = new XElement(Pkg + "part", new XAttribute(Pkg + "name", name), new XAttribute(Pkg + "contentType", contentType));
                    using (var stream = entry.Open())
                    {
                        if (contentType.EndsWith("xml")) part.Add(new XElement(Pkg + "xmlData", XElement.Load(stream)));
                        else
                        {
                            var data = new MemoryStream();
                            stream.CopyTo(data);
                            part.Add(new XAttribute(Pkg + "compression", "store"), new XElement(Pkg + "binaryData", Convert.ToBase64String(data.ToArray())));
                        }
                    }
                    package.Add(part);
                }
                return new Package(new XDocument(new XProcessingInstruction("mso-application", "progid=\"Word.Document\""), package));
            }
        }

        /// <summary>Writes the package: a .docx (zip) unless the name ends in .xml or the Flat OPC form is asked for.</summary>
        public void Save(string path, bool flat)
        {
            if (flat || path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) { Xml.Save(path, SaveOptions.DisableFormatting); return; }
            using (var file = File.Create(path))
            using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
            {
                var ct = new XElement(Ct + "Types");
                foreach (var part in Xml.Root.Elements(Pkg + "part"))
                {
                    var name = (string)part.Attribute(Pkg + "name");
                    ct.Add(new XElement(Ct + "Override", new XAttribute("PartName", name), new XAttribute("ContentType", (string)part.Attribute(Pkg + "contentType"))));
                    using (var stream = zip.CreateEntry(name.TrimStart('/')).Open())
                    {
                        var xml = part.Element(Pkg + "xmlData")?.Elements().FirstOrDefault();
                        if (xml != null) xml.Save(stream, SaveOptions.DisableFormatting);
                        else
                        {
                            var data = Convert.FromBase64String((string)part.Element(Pkg + "binaryData") ?? "");
                            stream.Write(data, 0, data.Length);
                        }
                    }
                }
                using (var stream = zip.CreateEntry("[Content_Types].xml").Open()) ct.Save(stream);
            }
        }

        public XElement PartElement(string name) =>
            Xml.Root.Elements(Pkg + "part").FirstOrDefault(p => string.Equals((string)p.Attribute(Pkg + "name"), name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The XML root of a part, or null.</summary>
        public XElement PartXml(string name) => PartElement(name)?.Element(Pkg + "xmlData")?.Elements().FirstOrDefault();

        public XElement AddPart(string name, string contentType, XElement xml)
        {
            PartElement(name)?.Remove();
            Xml.Root.Add(Part(name, contentType, xml));
            return xml;
        }

        public void AddBinaryPart(string name, string contentType, byte[] data) =>
            Xml.Root.Add(new XElement(Pkg + "part", new XAttribute(Pkg + "name", name), new XAttribute(Pkg + "contentType", contentType),
                new XAttribute(Pkg + "compression", "store"), new XElement(Pkg + "binaryData", Convert.ToBase64String(data))));

        /// <summary>The main document part's name, found through the package relationships.</summary>
        public string MainPartName =>
            "/" + ((string)PartXml("/_rels/.rels")?.Elements(Rels + "Relationship").FirstOrDefault(r => (string)r.Attribute("Type") == RelOfficeDocument)?.Attribute("Target") ?? "word/document.xml").TrimStart('/');

        public static string RelsNameOf(string partName)
        {
            var i = partName.LastIndexOf('/');
            return partName.Substring(0, i) + "/_rels" + partName.Substring(i) + ".rels";
        }

        /// <summary>The part a relationship of the main part points at, as a part name.</summary>
        public string ResolveTarget(string fromPart, string relId)
        {
            var rel = PartXml(RelsNameOf(fromPart))?.Elements(Rels + "Relationship").FirstOrDefault(r => (string)r.Attribute("Id") == relId);
            if (rel == null) return null;
            var target = (string)rel.Attribute("Target");
            if ((string)rel.Attribute("TargetMode") == "External") return target;
            return target.StartsWith("/") ? target : fromPart.Substring(0, fromPart.LastIndexOf('/') + 1) + target;
        }

        public XElement RelationshipOfType(string fromPart, string type) =>
            PartXml(RelsNameOf(fromPart))?.Elements(Rels + "Relationship").FirstOrDefault(r => ((string)r.Attribute("Type")).EndsWith("/" + type));

        /// <summary>Adds a relationship from a part and gives its id.</summary>
        public string AddRelationship(string fromPart, string type, string target, bool external)
        {
            var relsName = RelsNameOf(fromPart);
            var rels = PartXml(relsName) ?? AddPart(relsName, "application/vnd.openxmlformats-package.relationships+xml", new XElement(Rels + "Relationships"));
            var id = "rId" + (rels.Elements().Select(r => int.TryParse(((string)r.Attribute("Id")).Replace("rId", ""), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1);
            var rel = new XElement(Rels + "Relationship", new XAttribute("Id", id), new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/" + type), new XAttribute("Target", target));
            if (external) rel.Add(new XAttribute("TargetMode", "External"));
            rels.Add(rel);
            return id;
        }

        public Package Clone() => new Package(new XDocument(Xml));
    }
}
