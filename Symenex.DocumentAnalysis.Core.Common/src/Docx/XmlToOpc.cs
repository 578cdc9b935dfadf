using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.DocumentAnalysis.Core.Common.Docx
{
    /// <summary>
    /// Turns a Flat OPC document (pkg:package, as Word saves it as XML) into the bytes of a zipped
    /// OPC package (.docx): each pkg:part becomes an entry, and [Content_Types].xml names each part's type.
    /// </summary>
    public static class XmlToOpc
    {
        private static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
        private static readonly XNamespace ContentTypes = "http://schemas.openxmlformats.org/package/2006/content-types";

        public static byte[] ConvertXmlToOpc(Stream flatOpc)
        {
            var package = XDocument.Load(flatOpc, LoadOptions.PreserveWhitespace);
            var types = new XElement(ContentTypes + "Types");
            using (var stream = new MemoryStream())
            {
                // leaveOpen is true so the MemoryStream outlives the archive; disposing the
                // archive first writes its central directory, so ToArray must come after this
                // block.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var part in package.Root.Elements(Pkg + "part"))
                    {
                        var name = (string)part.Attribute(Pkg + "name");
                        types.Add(new XElement(ContentTypes + "Override", new XAttribute("PartName", name), new XAttribute("ContentType", (string)part.Attribute(Pkg + "contentType"))));
                        // Zip entry names carry no leading slash, so "/word/document.xml" becomes
                        // "word/document.xml", while PartName keeps the slash.
                        using (var entry = zip.CreateEntry(name.TrimStart('/')).Open())
                        {
                            var binaryData = part.Element(Pkg + "binaryData");
                            if (binaryData != null)
                            {
                                var bytes = Convert.FromBase64String(binaryData.Value);
                                entry.Write(bytes, 0, bytes.Length);
                            }
                            else
                            {
                                // xmlData holds one root element; First throws if it has none.
                                new XDocument(part.Element(Pkg + "xmlData").Elements().First()).Save(entry, SaveOptions.DisableFormatting);
                            }
                        }
                    }
                    // Written last because the Override list is complete only after every part.
                    using (var entry = zip.CreateEntry("[Content_Types].xml").Open())
                    {
                        new XDocument(types).Save(entry, SaveOptions.DisableFormatting);
                    }
                }
                return stream.ToArray();
            }
        }
    }
}
