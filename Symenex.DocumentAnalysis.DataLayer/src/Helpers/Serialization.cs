using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// XmlSerializer round trips for settings and WordML fragments. Reading returns null on any
    /// error, including XML that fails the optional schema.
    /// </summary>
    public static class Serialization
    {
        public static T DeserializeFromXmlStream<T>(Stream stream, string xmlSchemaDefinitionPath = null) where T : class
        {
            try
            {
                // With no resolver and DTDs prohibited, external resources are never fetched, and
                // any DOCTYPE makes the read fail and return null.
                var settings = new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit };
                if (!string.IsNullOrEmpty(xmlSchemaDefinitionPath))
                {
                    // A missing or unreadable schema file throws here, which also yields null.
                    settings.Schemas.Add(null, xmlSchemaDefinitionPath);
                    settings.ValidationType = ValidationType.Schema;
                    // Only errors abort the read; warnings are ignored.
                    settings.ValidationEventHandler += (sender, e) => { if (e.Severity == XmlSeverityType.Error) throw e.Exception; };
                }

                using (var reader = XmlReader.Create(stream, settings))
                {
                    // Also null when the root deserializes to some other type.
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static T DeserializeFromXmlString<T>(string xml, string xmlSchemaDefinitionPath = null) where T : class
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return DeserializeFromXmlStream<T>(stream, xmlSchemaDefinitionPath);
            }
        }

        public static Stream SerializeToXmlStream<T>(T value, bool indent, bool omitXmlDeclaration, bool omitNamespaces)
        {
            var stream = new MemoryStream();
            // UTF-8 without a byte order mark, so the string read back does not start with U+FEFF.
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = indent, OmitXmlDeclaration = omitXmlDeclaration };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                var namespaces = new XmlSerializerNamespaces();
                if (omitNamespaces)
                    namespaces.Add(string.Empty, string.Empty);
                new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
            }

            // Rewound for the caller, who owns the stream and must dispose it.
            stream.Position = 0;
            return stream;
        }

        public static string SerializeToXmlString<T>(T value, bool indent, bool omitXmlDeclaration, bool omitNamespaces)
        {
            // Disposing the reader also disposes the stream.
            using (var reader = new StreamReader(SerializeToXmlStream(value, indent, omitXmlDeclaration, omitNamespaces), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Returns false when the value cannot be serialized or the file cannot be written.
        /// </summary>
        public static bool SerializeToXmlFile<T>(T value, string filePath, FileMode mode, bool indent, bool omitXmlDeclaration, bool omitNamespaces)
        {
            try
            {
                // Serialization failures land in the same catch as file errors.
                using (var source = SerializeToXmlStream(value, indent, omitXmlDeclaration, omitNamespaces))
                using (var file = new FileStream(filePath, mode, FileAccess.Write))
                {
                    source.CopyTo(file);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
