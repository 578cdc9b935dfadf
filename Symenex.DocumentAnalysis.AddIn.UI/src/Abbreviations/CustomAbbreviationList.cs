/*
 * Keeps abbreviation definitions in a dictionary keyed by abbreviated form and round-trips them
 * through an XML string. Add, Find and Remove work directly on that dictionary. ToXml writes one
 * element per definition, embedding each form's wrapped-runs markup as a child element and writing
 * the rules and removed flag as text. Load reads that shape back, turning each embedded child into
 * a string for a new WordText. Load adds to whatever entries are already present rather than
 * replacing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
	public class CustomAbbreviationList
	{
		public void Add(AbbreviationDefinition abbreviationDefinition)
		{
			// Dictionary.Add throws ArgumentException when an entry with an equal abbreviated form
			// already exists, so callers must Remove first to replace one.
			_abbreviationDefinitions.Add(abbreviationDefinition.Abbreviation.AbbreviationForm, abbreviationDefinition);
		}

		public AbbreviationDefinition Find(WordText abbreviationForm)
		{
			AbbreviationDefinition abbreviationDefinition;
			// When the form is absent, TryGetValue leaves the out variable null, so Find returns
			// null instead of throwing.
			_abbreviationDefinitions.TryGetValue(abbreviationForm, out abbreviationDefinition);

			return abbreviationDefinition;
		}

		public void Remove(WordText abbreviationForm)
		{
			if (_abbreviationDefinitions.ContainsKey(abbreviationForm))
				_abbreviationDefinitions.Remove(abbreviationForm);
		}

		#region Convert to Xml and List

		/// <summary>
		/// Returns a new list in dictionary enumeration order; changing the list does not change
		/// the dictionary.
		/// </summary>
		public List<AbbreviationDefinition> ToList()
		{
			return _abbreviationDefinitions.Values.ToList();
		}

		public string ToXml()
		{
			var abbreviationsElement = new XElement(Abbreviations, new XAttribute(Version, 1));
			foreach (var definition in _abbreviationDefinitions.Values)
			{
				// XElement.Parse requires each AsWrappedRuns string to be one well-formed XML
				// element, or it throws XmlException. The parsed element becomes the single child
				// that Load reads back with Elements().First(). Enum and bool values are written
				// as their text, such as "True", which Load parses back.
				var abbreviationElement = new XElement(Abbreviation,
				                                       new XElement(AbbreviatedForm, XElement.Parse(definition.Abbreviation.AbbreviationForm.AsWrappedRuns)),
				                                       new XElement(ExpandedForm, XElement.Parse(definition.Abbreviation.DescriptionForm.AsWrappedRuns)),
				                                       new XElement(LoaRule, definition.LoaRule),
				                                       new XElement(ExpandRule, definition.ExpandRule),
				                                       new XElement(Removed, definition.Removed)
					);
				abbreviationsElement.Add(abbreviationElement);
			}

			return abbreviationsElement.ToString();
		}

		public void Load(string xmlString)
		{
			var xDoc = XElement.Parse(xmlString);
			// Descendants matches Abbreviation elements at any depth, and the root element's name
			// is not checked.
			foreach (var abbreviationXml in xDoc.Descendants(Abbreviation))
			{
				string abbreviationForm = null;
				string expandedForm = null;
				// A missing rule element keeps 0, and an unparsable one is reset to 0.
				ELoaRule loaRule = 0;
				bool removed = false;
				EExpandRule expandRule = 0;

				var element = abbreviationXml.Element(AbbreviatedForm);
				if (element != null)
				{
					// First() throws InvalidOperationException if the form element has no child
					// element.
					abbreviationForm = ElementToString(element.Elements().First());
				}
				element = abbreviationXml.Element(ExpandedForm);
				if (element != null)
				{
					expandedForm = ElementToString(element.Elements().First());
				}
				element = abbreviationXml.Element(LoaRule);
				if (element != null && !Enum.TryParse(element.Value, out loaRule))
				{
					loaRule = 0;
				}
				element = abbreviationXml.Element(ExpandRule);
				if (element != null && !Enum.TryParse(element.Value, out expandRule))
				{
					expandRule = 0;
				}
				element = abbreviationXml.Element(Removed);
				// An absent Removed element leaves removed false, but one whose text does not
				// parse becomes true. For example, "yes" gives removed = true.
				if (element != null && !Boolean.TryParse(element.Value, out removed))
				{
					removed = true;
				}

				// An entry that lacks either form is skipped without error. Duplicates of existing
				// forms throw in the Add below.
				if (abbreviationForm != null && expandedForm != null)
				{
					var abbreviatedFormText = new WordText(abbreviationForm);
					var expandedFormText = new WordText(expandedForm);
					var abbreviationDefinition = new AbbreviationDefinition(new Abbreviation(abbreviatedFormText, expandedFormText, false), expandRule, loaRule, removed);
					_abbreviationDefinitions.Add(abbreviationDefinition.Abbreviation.AbbreviationForm, abbreviationDefinition);
				}
			}

		}

		/// <summary>
		/// Serializes the element back to markup without an XML declaration, and leaves newline
		/// characters in the text as they are.
		/// </summary>
		private static string ElementToString(XElement child)
		{
			var stringBuilder = new StringBuilder();
			using (var stringWriter = new StringWriter(stringBuilder))
			{
				var xmlWriterSettings = new XmlWriterSettings {OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.None };
				// The writer must be disposed before the builder is read, so that all output is
				// flushed.
				using (var xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
				{
					child.WriteTo(xmlWriter);
				}
			}
			return stringBuilder.ToString();
		}

		public static readonly XNamespace Namespace = (XNamespace)"http://www.symenex.com/Abbreviations/CustomAbbreviations";
		private static readonly XName Abbreviations = Namespace + "Abbreviations";
		private static readonly XName Abbreviation = Namespace + "Abbreviation";

		private static readonly XName Version = (XName)"Version";
		private static readonly XName AbbreviatedForm = Namespace + "AbbreviatedForm";
		private static readonly XName ExpandedForm = Namespace + "ExpandedForm";
		private static readonly XName LoaRule = Namespace + "LoaRule";
		private static readonly XName ExpandRule = Namespace + "ExpandRule";
		private static readonly XName Removed = Namespace + "Removed";

		#endregion

		/// <summary>
		/// Shared by every member. The key is the definition's own abbreviated form, so key and
		/// value always agree.
		/// </summary>
		private readonly Dictionary<WordText, AbbreviationDefinition> _abbreviationDefinitions = new Dictionary<WordText, AbbreviationDefinition>();
	}
}
