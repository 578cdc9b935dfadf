// A stand-in for Microsoft Office's custom document properties (docProps/custom.xml) and custom XML parts
// (customXml/item*.xml) of a Word document held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word.InMemory
{
    /// <summary>A document held in memory carries no rights management: Enabled is false until set.</summary>
    public sealed class PermissionImpl : Permission
    {
        public bool Enabled { get; set; }
    }

    public sealed class DocumentPropertiesImpl : DocumentProperties
    {
        private static readonly XNamespace Cp = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
        private static readonly XNamespace Vt = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
        private const string PartName = "/docProps/custom.xml";
        private readonly DocumentClass _doc;
        internal DocumentPropertiesImpl(DocumentClass doc) { _doc = doc; }

        private XElement Root => _doc.Package.PartXml(PartName);
        private IEnumerable<XElement> Props => Root?.Elements(Cp + "property") ?? Enumerable.Empty<XElement>();

        private XElement EnsureRoot()
        {
            if (Root != null) return Root;
            _doc.Package.AddRelationship("/", "custom-properties", "docProps/custom.xml", false);
            return _doc.Package.AddPart(PartName, "application/vnd.openxmlformats-officedocument.custom-properties+xml",
                new XElement(Cp + "Properties", new XAttribute(XNamespace.Xmlns + "vt", Vt)));
        }

        public int Count => Props.Count();

        /// <summary>By name or 1-based index; an unknown name gives ArgumentException, as Word's does.</summary>
        public DocumentProperty this[object Index] => Index is string name
            ? Props.FirstOrDefault(p => string.Equals((string)p.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)) is XElement e ? new DocumentPropertyImpl(_doc, e) : throw new ArgumentException("Value does not fall within the expected range.")
            : new DocumentPropertyImpl(_doc, Props.ElementAt(Convert.ToInt32(Index) - 1));

        /// <summary>
        /// LinkToContent and LinkSource are ignored in this stub, so a property is never linked to
        /// document content, unlike Office, which links it when LinkToContent is true.
        /// </summary>
        public DocumentProperty Add(string Name, bool LinkToContent, object Type, object Value, object LinkSource)
        {
            var root = EnsureRoot();
            var pid = Props.Select(p => (int?)p.Attribute("pid") ?? 1).DefaultIfEmpty(1).Max() + 1;
            var el = new XElement(Cp + "property", new XAttribute("fmtid", "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}"), new XAttribute("pid", pid), new XAttribute("name", Name));
            root.Add(el);
            var property = new DocumentPropertyImpl(_doc, el);
            property.Write(DocumentClass.Value(Type) == null ? MsoDocProperties.msoPropertyTypeString : (MsoDocProperties)Convert.ToInt32(Type), DocumentClass.Value(Value));
            return property;
        }

        internal object ValueOf(string name) => Props.Any(p => (string)p.Attribute("name") == name) ? this[name].Value : null;

        internal void Set(string name, bool value)
        {
            if (Props.Any(p => (string)p.Attribute("name") == name)) this[name].Value = value;
            else Add(name, false, MsoDocProperties.msoPropertyTypeBoolean, value, null);
        }

        public IEnumerator GetEnumerator() => Props.Select(p => new DocumentPropertyImpl(_doc, p)).ToList().GetEnumerator();
    }

    public sealed class DocumentPropertyImpl : DocumentProperty
    {
        private static readonly XNamespace Vt = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
        private readonly DocumentClass _doc;
        private readonly XElement _el;
        internal DocumentPropertyImpl(DocumentClass doc, XElement el) { _doc = doc; _el = el; }
        private XElement ValueEl => _el.Elements().FirstOrDefault();
        public string Name => (string)_el.Attribute("name");

        public MsoDocProperties Type
        {
            get
            {
                switch (ValueEl?.Name.LocalName)
                {
                    case "bool": return MsoDocProperties.msoPropertyTypeBoolean;
                    case "i4": case "r8": return MsoDocProperties.msoPropertyTypeNumber;
                    case "filetime": return MsoDocProperties.msoPropertyTypeDate;
                    default: return MsoDocProperties.msoPropertyTypeString;
                }
            }
        }

        public object Value
        {
            get
            {
                var v = ValueEl;
                switch (Type)
                {
                    case MsoDocProperties.msoPropertyTypeBoolean: return (string)v == "true" || (string)v == "1";
                    case MsoDocProperties.msoPropertyTypeNumber: return v.Name.LocalName == "i4" ? (object)(int)v : (double)v;
                    case MsoDocProperties.msoPropertyTypeDate: return (DateTime)v;
                    default: return (string)v ?? "";
                }
            }
            set => Write(Type, value);
        }

        internal void Write(MsoDocProperties type, object value)
        {
            _el.RemoveNodes();
            switch (type)
            {
                case MsoDocProperties.msoPropertyTypeBoolean: _el.Add(new XElement(Vt + "bool", Convert.ToBoolean(value) ? "true" : "false")); break;
                case MsoDocProperties.msoPropertyTypeNumber: _el.Add(new XElement(Vt + "i4", Convert.ToInt32(value))); break;
                case MsoDocProperties.msoPropertyTypeDate: _el.Add(new XElement(Vt + "filetime", Convert.ToDateTime(value).ToUniversalTime().ToString("s") + "Z")); break;
                default: _el.Add(new XElement(Vt + "lpwstr", Convert.ToString(value))); break;
            }
            _doc.Changed();
        }

        public void Delete()
        {
            _el.Remove();
            _doc.Changed();
        }
    }

    public sealed class CustomXMLPartsImpl : CustomXMLParts
    {
        private readonly DocumentClass _doc;
        private readonly string _namespace;
        internal CustomXMLPartsImpl(DocumentClass doc, string ns) { _doc = doc; _namespace = ns; }

        private List<CustomXMLPartImpl> Parts => _doc.Package.Xml.Root.Elements(Package.Pkg + "part")
            .Select(p => (string)p.Attribute(Package.Pkg + "name"))
            .Where(n => n.StartsWith("/customXml/item", StringComparison.OrdinalIgnoreCase) && !n.Contains("Props") && n.EndsWith(".xml"))
            .Select(n => new CustomXMLPartImpl(_doc, n))
            .Where(p => _namespace == null || p.NamespaceURI == _namespace).ToList();

        public int Count => Parts.Count;
        public CustomXMLPart this[object Index] => Parts[Convert.ToInt32(Index) - 1];

        /// <summary>
        /// SchemaCollection is ignored here, so the XML is never validated. The default empty XML
        /// throws in this stub because XElement.Parse needs a root element, unlike Office, which
        /// adds an empty part.
        /// </summary>
        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            int n = 1;
            while (_doc.Package.PartElement("/customXml/item" + n + ".xml") != null) n++;
            var name = "/customXml/item" + n + ".xml";
            _doc.Package.AddPart(name, "application/xml", XElement.Parse(XML));
            _doc.Package.AddRelationship(_doc.MainPart, "customXml", "../customXml/item" + n + ".xml", false);
            _doc.Changed();
            return new CustomXMLPartImpl(_doc, name);
        }

        public CustomXMLParts SelectByNamespace(string NamespaceURI) => new CustomXMLPartsImpl(_doc, NamespaceURI);
        public IEnumerator GetEnumerator() => Parts.GetEnumerator();
    }

    public sealed class CustomXMLPartImpl : CustomXMLPart
    {
        private readonly DocumentClass _doc;
        private readonly string _name;
        internal CustomXMLPartImpl(DocumentClass doc, string name) { _doc = doc; _name = name; }
        private XElement Root => _doc.Package.PartXml(_name);
        public string NamespaceURI => Root?.Name.NamespaceName ?? "";
        public string XML => Root?.ToString(SaveOptions.DisableFormatting) ?? "";

        public void Delete()
        {
            _doc.Package.PartElement(_name)?.Remove();
            var rels = _doc.Package.PartXml(Package.RelsNameOf(_doc.MainPart));
            rels?.Elements().Where(r => ((string)r.Attribute("Target")).EndsWith(_name.Substring(_name.LastIndexOf('/')))).Remove();
            _doc.Changed();
        }
    }
}
