using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// A citation format (style guide) of the configuration's
    /// configuration/citationformat/defaultformats/defaultformat list (value, title, textstyle).
    /// </summary>
    public class CitationFormat : IComparable<CitationFormat>
    {
        private const string FormatsPath = "configuration/citationformat/defaultformats/defaultformat";

        public CitationFormat(string value, string title)
        {
            Value = value;
            Title = string.IsNullOrEmpty(title) ? value : title;
            Id = string.IsNullOrEmpty(value) ? null : GenerateId(value);
        }

        public string Value { get; private set; }
        public string Title { get; private set; }
        public string Id { get; private set; }
        public bool HasValue { get { return !string.IsNullOrEmpty(Value); } }
        public bool HasId { get { return !string.IsNullOrEmpty(Id); } }

        /// <summary>The configured format whose value or id is <paramref name="valueOrId"/> (case ignored), or null.</summary>
        public static CitationFormat GetCitationFormat(string valueOrId)
        {
            XElement format = Find(valueOrId);
            return format == null ? null : new CitationFormat((string)format.Attribute("value"), (string)format.Attribute("title"));
        }

        /// <summary>The ribbon control id for a format value: "CF_" and the value's letters and digits.</summary>
        public static string GenerateId(string value)
        {
            return "CF_" + Regex.Replace(value ?? string.Empty, "[^A-Za-z0-9]", "_");
        }

        /// <summary>The citation with its white space collapsed and trimmed.</summary>
        public static string GetTrimmedCitation(string citation)
        {
            return citation == null ? null : Regex.Replace(citation, @"\s+", " ").Trim();
        }

        /// <summary>The "textstyle" of the configured format, or an empty string.</summary>
        public static string GetCitationFormatTextStyle(string value)
        {
            XElement format = Find(value);
            return format == null ? string.Empty : ((string)format.Attribute("textstyle") ?? string.Empty);
        }

        public int CompareTo(CitationFormat other)
        {
            return other == null ? 1 : string.Compare(Value, other.Value, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return Value ?? string.Empty;
        }

        private static XElement Find(string valueOrId)
        {
            XDocument config = Preferences.Current.ConfigDocument;
            if (config == null || string.IsNullOrEmpty(valueOrId))
            {
                return null;
            }
            return config.XPathSelectElements(FormatsPath).FirstOrDefault(e =>
                string.Equals((string)e.Attribute("value"), valueOrId, StringComparison.OrdinalIgnoreCase)
                || string.Equals(GenerateId((string)e.Attribute("value")), valueOrId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
