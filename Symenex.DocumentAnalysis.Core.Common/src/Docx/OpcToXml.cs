using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Symenex.DocumentAnalysis.Core.Common.Docx
{
    /// <summary>
    /// Turns a zipped OPC package (.docx) into a Flat OPC document (pkg:package, as Word saves it as
    /// XML): each entry becomes a pkg:part, XML parts as pkg:xmlData and the others as base64
    /// pkg:binaryData; the content type of each part comes from [Content_Types].xml.
    /// </summary>
    public static class OpcToXml
    {
        private static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
        private static readonly XNamespace ContentTypes = "http://schemas.openxmlformats.org/package/2006/content-types";

        public static XDocument ConvertOpcToXml(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return ConvertOpcToXml(stream);
            }
        }

        public static XDocument ConvertOpcToXml(byte[] docx)
        {
            using (var stream = new MemoryStream(docx))
            {
                return ConvertOpcToXml(stream);
            }
        }

        public static XDocument ConvertOpcToXml(Stream docx)
        {
            using (var zip = new ZipArchive(docx, ZipArchiveMode.Read, true))
            {
                var types = XDocument.Load(zip.GetEntry("[Content_Types].xml").Open()).Root;
                var package = new XElement(Pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", Pkg));
                foreach (var entry in zip.Entries.Where(e => e.FullName != "[Content_Types].xml" && !e.FullName.EndsWith("/")))
                {
                    var name = "/" + entry.FullName;
                    var contentType = (string)types.Elements(ContentTypes + "Override").FirstOrDefault(o => string.Equals((string)o.Attribute("PartName"), name, StringComparison.OrdinalIgnoreCase))?.Attribute("ContentType")
                        ?? (string)types.Elements(ContentTypes + "Default").FirstOrDefault(d => string.Equals((string)d.Attribute("Extension"), Path.GetExtension(name).TrimStart('.'), StringComparison.OrdinalIgnoreCase))?.Attribute("ContentType");
                    var part = new XElement(Pkg + "part", new XAttribute(Pkg + "name", name), new XAttribute(Pkg + "contentType", contentType ?? "application/octet-stream"));
                    using (var data = entry.Open())
                    {
                        if (contentType != null && contentType.EndsWith("xml", StringComparison.OrdinalIgnoreCase))
                        {
                            part.Add(new XElement(Pkg + "xmlData", XDocument.Load(data, LoadOptions.PreserveWhitespace).Root));
                        }
                        else
                        {
                            var bytes = new MemoryStream();
                            data.CopyTo(bytes);
                            part.Add(new XElement(Pkg + "binaryData", Convert.ToBase64String(bytes.ToArray(), Base64FormattingOptions.InsertLineBreaks)));
                        }
                    }
                    package.Add(part);
                }
                return new XDocument(new XProcessingInstruction("mso-application", "progid=\"Word.Document\""), package);
            }
        }

        /// <summary>
        /// Returns the Flat OPC XML without its picture parts (pkg:part of an image/* content type),
        /// which are not needed for the analysis. Unreadable XML throws a FormatException with
        /// errorMessage when one is given.
        /// </summary>
        public static string XmlToXmlNoGraphics(string xml, string errorMessage = null)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
            }
            catch (XmlException e) when (errorMessage != null)
            {
                throw new FormatException(errorMessage, e);
            }
            document.Descendants(Pkg + "part")
                .Where(p => ((string)p.Attribute(Pkg + "contentType") ?? string.Empty).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                .Remove();
            return document.Declaration != null ? document.Declaration + document.ToString(SaveOptions.DisableFormatting) : document.ToString(SaveOptions.DisableFormatting);
        }
    }
}
