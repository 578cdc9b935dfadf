using Minerex.ClientFunctionality.Properties;
using Minerex.Common.Utilities;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Minerex.ClientFunctionality {
	/// <summary>
	/// Wraps one XML preference document. Every property reads and writes the parsed element
	/// directly, so the root must be parsed successfully before any property is used.
	/// </summary>
	public class TOAPreferenceHelper {
		#region Data members

		/// <summary>
		/// 'PreferenceString' represents a string which contains all the TOA related preferene
		/// </summary>
		string toaPreferenceString;

		/// <summary>
		/// 'toaPreferencesElement' represents 'ToaPreferencesString' as XmlElement to perform dom functionality
		/// </summary>
		XElement toaPreferencesElement;

		#endregion Data members

		#region Properties

		/// <summary>
		/// Whether TOA should be general purpose authority
		/// </summary>
		public bool isGenPurposeTOA {
			get {
				// The radio element with this id must exist and carry a value attribute; otherwise
				// FirstOrDefault yields null and this line throws rather than returning false.
				return Convert.ToBoolean(toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "GenPurposeTOA").FirstOrDefault().Attribute("value").Value, CultureInfo.CurrentCulture);
			}
			set {
				// Setting any layout flag to true clears the other three, keeping at most one
				// layout radio set. Setting false clears nothing, so all four can end up false.
				toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "GenPurposeTOA").FirstOrDefault().Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
				// The cascade runs after the string is refreshed. Each nested setter refreshes it
				// again with a false value, so it stops after one level.
				if (value) {
					isCasesStatutesTOA = false;
					isJurisdictionTOA = false;
					isCustomTOA = false;
				}
			}
		}

		/// <summary>
		/// Whether TOA Should be Jurisdiction TOA
		/// </summary>
		public bool isJurisdictionTOA {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "JurisdictionTOA").FirstOrDefault().Attribute("value").Value, CultureInfo.CurrentCulture);
			}
			set {
				toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "JurisdictionTOA").FirstOrDefault().Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
				if (value) {
					isGenPurposeTOA = false;
					isCasesStatutesTOA = false;
					isCustomTOA = false;
				}
			}
		}

		/// <summary>
		/// Whether TOA Should be Cases and Statutes TOA
		/// </summary>
		public bool isCasesStatutesTOA {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "CasesStatutesTOA").FirstOrDefault().Attribute("value").Value, CultureInfo.CurrentCulture);
			}
			set {
				toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "CasesStatutesTOA").FirstOrDefault().Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
				if (value) {
					isGenPurposeTOA = false;
					isJurisdictionTOA = false;
					isCustomTOA = false;
				}
			}
		}

		/// <summary>
		/// Whether TOA should be Custom TOA
		/// </summary>
		public bool isCustomTOA {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "CustomTOA").FirstOrDefault().Attribute("value").Value, CultureInfo.CurrentCulture);
			}
			set {
				toaPreferencesElement.Elements("radio").Where(a => a.Attribute("id").Value == "CustomTOA").FirstOrDefault().Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
				if (value) {
					isGenPurposeTOA = false;
					isJurisdictionTOA = false;
					isCasesStatutesTOA = false;
					// Only the custom layout also clears the rule heading and state/federal split
					// flags; the other layouts leave those two untouched.
					isIncludeRuleHeading = false;
					isSeparateStateFed = false;
				}
			}
		}

		/// <summary>
		/// Whether is TOA is sorted by Alphabetically
		/// </summary>
		public bool isAlphabetic {
			get {
				// Any stored text other than "alphabetic" (case-insensitive, after compacting)
				// counts as order of appearance.
				if (General.compact(toaPreferencesElement.Element("sortbytableofauthority").Attribute("value").Value).ToLower().Equals("alphabetic", StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
				else {
					return false;
				}
			}
			set {
				// The stored text must stay "Alphabetic" or "Order of appearance", because the
				// getter matches on these words.
				toaPreferencesElement.Element("sortbytableofauthority").Attribute("value").Value = value ? "Alphabetic" : "Order of appearance";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether to remove modifiers
		/// </summary>
		public bool removeModifiersFromSort {
			get {
				XElement sortByTableElement = toaPreferencesElement.Element("sortbytableofauthority");
				// An older document without this element or attribute reads as false.
				if (sortByTableElement != null) {
					XAttribute removeModifiersAttribute = sortByTableElement.Attribute("RemoveModifiersFromSort");
					if (removeModifiersAttribute != null) {
						return Convert.ToBoolean(removeModifiersAttribute.Value);
					}
				}
				return false;
			}
			set {
				XElement sortByTableElement = toaPreferencesElement.Element("sortbytableofauthority");
				if (sortByTableElement != null) {
					// SetAttributeValue adds the attribute if an older document lacks it.
					sortByTableElement.SetAttributeValue("RemoveModifiersFromSort", value ? "true" : "false");
				}
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Should non-standard TOA citations be standardized
		/// </summary>
		public bool ShouldNotStandardizeTOACitation {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("DontStandardizeMyCitation").Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("DontStandardizeMyCitation").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether case name is in separate line
		/// </summary>
		public bool isCaseNameSeparateLine {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("partyNamesOnSeparateLines").Value);
			}
			set {
				toaPreferencesElement.Element("partyNamesOnSeparateLines").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether cites are to be included in parentheticals
		/// </summary>
		public bool isCitesInParentheticals {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("includeCitationsInParentheticals").Value);
			}
			set {
				toaPreferencesElement.Element("includeCitationsInParentheticals").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether to treated 'Rec.','Supp.' as cites
		/// </summary>
		public bool isRecordsCites {
			get {
				XElement element = toaPreferencesElement.Element("includeRecordsCites");
				// A missing element reads as true here, unlike most flags, which throw when their
				// element is missing.
				if (element == null)
					return true;

				return Convert.ToBoolean(element.Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("includeRecordsCites").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// If the user wants to put paragraph numbers in TOA
		/// </summary>
		public bool IncludeParagraphNumbersTag {
			get {
				XElement element = toaPreferencesElement.Element("includeParagraphNumbers");
				// Defaults to true when the element is absent; the setter still needs the element
				// and its value attribute.
				if (element == null)
					return true;

				return Convert.ToBoolean(element.Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("includeParagraphNumbers").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether to merge statutory and regular case citations together
		/// </summary>
		public bool isMergeStatutoryCitations {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("mergetoaentries").Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("mergetoaentries").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether to exclude the TOA heading when inserting TOA
		/// </summary>
		public bool isExcludeToaHeading {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("excludetoaheading").Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("excludetoaheading").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether to separate State and Federal categories in the TOA
		/// </summary>
		public bool isSeparateStateFed {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("separateFederalState").Value);
			}
			set {
				toaPreferencesElement.Element("separateFederalState").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether to Include Rule heading in Cases and Statutes TOA
		/// </summary>
		public bool isIncludeRuleHeading {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("includeruleheading").Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("includeruleheading").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Whether not to reset page number while inserting a page break at page reference
		/// </summary>
		public bool DoNotResetPageNumber {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("donotresetpagenumber").Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("donotresetpagenumber").Attribute("value").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		///  Distance between the case name and the index number
		/// </summary>
		public int CaseNameIndentCount {
			get {
				// Falls back to 16 when the element is missing or its text does not parse.
				// Convert.ToInt16 also throws on values outside -32768..32767, e.g. "40000" gives
				// 16.
				int indentTabs = 16;
				try {
					XElement element = toaPreferencesElement.Element("CaseNameIndent");
					if (element != null) {
						indentTabs = Convert.ToInt16(element.Value);
					}
				}
				catch (Exception) {
					indentTabs = 16;
				}
				return indentTabs;
			}
			set {
				toaPreferencesElement.Element("CaseNameIndent").Value = Convert.ToString(value);
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Court used for the Jurisdiction TOA
		/// </summary>
		public string JurisdictionCourt {
			get {
				return toaPreferencesElement.Element("JurisdictionCourt").Value;
			}
			set {
				toaPreferencesElement.Element("JurisdictionCourt").Value = value;
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// Font for the Headings
		/// </summary>
		public string HeadingsFont {
			get {
				return toaPreferencesElement.Element("headings").Attribute("font").Value;
			}
			set {
				// The font and formatting setters from here on do not refresh the cached
				// preference string. Those changes appear only through ToString(), which
				// serializes the element.
				toaPreferencesElement.Element("headings").Attribute("font").Value = value;
			}
		}

		/// <summary>
		/// Font size for the Headings
		/// </summary>
		public string HeadingsFontSize {
			get {
				return toaPreferencesElement.Element("headings").Attribute("fontSize").Value;
			}
			set {
				toaPreferencesElement.Element("headings").Attribute("fontSize").Value = value;
			}
		}

		/// <summary>
		/// Status of Bold for Headings.
		/// </summary>
		public bool isHeadingsFontBold {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("headings").Attribute("bold").Value);
			}
			set {
				// SetAttributeValue adds the attribute if absent, so this setter works on older
				// documents, but the getter throws until the attribute exists.
				toaPreferencesElement.Element("headings").SetAttributeValue("bold", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of Uppercase for Headings.
		/// </summary>
		public bool isCategoryHeadingAllCaps {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("headings").Attribute("UpperCase").Value);
			}
			set {
				XElement element = toaPreferencesElement.Element("headings");
				element.SetAttributeValue("UpperCase", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of Uppercase for Page Header.
		/// </summary>
		public bool isHeaderAllCaps {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("pageHeader").Attribute("UpperCase").Value);
			}
			set {
				XElement element = toaPreferencesElement.Element("pageHeader");
				element.SetAttributeValue("UpperCase", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of Italics for Headings.
		/// </summary>
		public bool isHeadingItalics {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("headings").Attribute("Italics").Value);
			}
			set {
				XElement element = toaPreferencesElement.Element("headings");
				element.SetAttributeValue("Italics", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of sub header alignment center
		/// </summary>
		public bool isTOASubHeaderCentered {
			get {
				XElement element = toaPreferencesElement.Element("headings");
				if (element != null) {
					XAttribute subHeaderCenterAttribute = element.Attribute("CenterSubHeader");
					if (subHeaderCenterAttribute != null) {
						return Convert.ToBoolean(subHeaderCenterAttribute.Value);
					}
				}
				return false;
			}
			set {
				XElement element = toaPreferencesElement.Element("headings");
				element.SetAttributeValue("CenterSubHeader", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of Underlined for Headings.
		/// </summary>
		public bool isHeadingUnderlined {
			get {
				XElement headerElement = toaPreferencesElement.Element("headings");
				// A missing headings element reads as false; an element without the Underline
				// attribute still throws.
				return headerElement != null && Convert.ToBoolean(headerElement.Attribute("Underline").Value);
			}
			set {
				XElement element = toaPreferencesElement.Element("headings");
				element.SetAttributeValue("Underline", value ? "true" : "false");
			}
		}

		/// <summary>
		///  Font for the Page Header
		/// </summary>
		public string PageHeaderFont {
			get {
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				if (pageHeaderElement != null) {
					XAttribute pageHeaderFontAttribute = pageHeaderElement.Attribute("font");
					if (pageHeaderFontAttribute != null) {
						return pageHeaderFontAttribute.Value;
					}
				}
				// Falls back to the resource default font when the element or attribute is absent.
				return Resources.TOADefaultFontName;
			}
			set {
				toaPreferencesElement.Element("pageHeader").SetAttributeValue("font", value);
			}
		}

		/// <summary>
		/// Whether to include the pages heading while inserting TOA
		/// </summary>
		public bool IncludePagesHeadinginTOA {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("includepagesheading").Value);
			}
			set {
				toaPreferencesElement.Element("includepagesheading").Value = value ? "true" : "false";
			}
		}

		/// <summary>
		/// Whether to line up with the pleading line
		/// </summary>
		public bool LineUpWithPleadingLine {
			get {
				return Convert.ToBoolean(toaPreferencesElement.Element("setpleadingline").Value);
			}
			set {
				toaPreferencesElement.Element("setpleadingline").Value = value ? "true" : "false";
			}
		}

		/// <summary>
		/// Whether to exclude page break when TOA is inserted
		/// </summary>
		public bool ExcludePageBreak {
			get {
				XElement element = toaPreferencesElement.Element("excludepagebreak");
				// A missing element reads as false; the setter still requires the element and its
				// value attribute.
				return element != null && Convert.ToBoolean(element.Attribute("value").Value);
			}
			set {
				toaPreferencesElement.Element("excludepagebreak").Attribute("value").Value = value ? "true" : "false";
			}
		}

		/// <summary>
		/// Font Size for the Page Header
		/// </summary>
		public string PageHeaderFontSize {
			get {
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				if (pageHeaderElement != null) {
					XAttribute pageHeaderFontSizeAttribute = pageHeaderElement.Attribute("fontSize");
					if (pageHeaderFontSizeAttribute != null) {
						return pageHeaderFontSizeAttribute.Value;
					}
				}
				return Resources.TOADefaultFontSize;

			}
			set {
				toaPreferencesElement.Element("pageHeader").SetAttributeValue("fontSize", value);
			}
		}

		/// <summary>
		/// Status of underlined for the Page Header
		/// </summary>
		public bool isHeaderUnderlined {
			get {
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				return pageHeaderElement != null && Convert.ToBoolean(pageHeaderElement.Attribute("Underline").Value); ;

			}
			set {
				XElement element = toaPreferencesElement.Element("pageHeader");
				element.SetAttributeValue("Underline", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of Italics for the Page Header
		/// </summary>
		public bool isHeaderItalics {
			get {
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				return pageHeaderElement != null && Convert.ToBoolean(pageHeaderElement.Attribute("Italics").Value); ;
			}
			set {
				XElement element = toaPreferencesElement.Element("pageHeader");
				element.SetAttributeValue("Italics", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of page header alignment center
		/// </summary>
		public bool isHeaderCentered {
			get {
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				if (pageHeaderElement != null) {
					XAttribute pageHeaderCenterAttribute = pageHeaderElement.Attribute("CenterHeader");
					if (pageHeaderCenterAttribute != null) {
						return Convert.ToBoolean(pageHeaderCenterAttribute.Value);
					}
				}
				return false;
			}
			set {
				XElement element = toaPreferencesElement.Element("pageHeader");
				element.SetAttributeValue("CenterHeader", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Status of bold for the page header
		/// </summary>
		public bool isHeaderBold {
			get {
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				// Unlike the other header styles, a missing pageHeader element reads as bold
				// (true).
				return pageHeaderElement == null || Convert.ToBoolean(pageHeaderElement.Attribute("bold").Value);
			}
			set {
				XElement element = toaPreferencesElement.Element("pageHeader");
				element.SetAttributeValue("bold", value ? "true" : "false");
			}
		}

		/// <summary>
		/// Text of the Page Heading
		/// </summary>
		public string HeadingTitle {
			get {
				// Returns an empty string, not null, when the element or attribute is missing.
				string pageHeaderHeading = string.Empty;
				XElement pageHeaderElement = toaPreferencesElement.Element("pageHeader");
				if (pageHeaderElement != null) {
					XAttribute pageHeaderHeadingAttribute = pageHeaderElement.Attribute("headingName");
					if (pageHeaderHeadingAttribute != null) {
						pageHeaderHeading = pageHeaderHeadingAttribute.Value;
					}
				}
				return pageHeaderHeading;
			}
			set {
				toaPreferencesElement.Element("pageHeader").Attribute("headingName").Value = value;
			}
		}

		/// <summary>
		/// Font for the Entries
		/// </summary>
		public string EntriesFont {
			get {
				return toaPreferencesElement.Element("entries").Attribute("font").Value;
			}
			set {
				toaPreferencesElement.Element("entries").Attribute("font").Value = value;
			}
		}

		/// <summary>
		/// Font Size for the Entries
		/// </summary>
		public string EntriesFontSize {
			get {
				return toaPreferencesElement.Element("entries").Attribute("fontSize").Value;
			}
			set {
				toaPreferencesElement.Element("entries").Attribute("fontSize").Value = value;
			}
		}

		/// <summary>
		/// Whether to use passim in the case
		/// </summary>
		public bool UsePassm {
			get {
				// Any missing element or unparsable text reads as false, so passim use is off by
				// default.
				bool result = false;
				try {
					XElement element = toaPreferencesElement.Element("usepassim");
					if (element != null) {
						result = Convert.ToBoolean(element.Value);
					}
				}
				catch (Exception) {
					result = false;
				}
				return result;
			}
			set {
				toaPreferencesElement.Element("usepassim").Value = value ? "true" : "false";
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		/// <summary>
		/// If 'Use Passim' option is selected, this property indicates the pageFrequency Count
		/// </summary>
		public int PasmPageReference {
			get {
				// Falls back to 5 when the element is missing or its text is not a valid Int16.
				int passmPageReferece = 5;
				try {
					XElement element = toaPreferencesElement.Element("passimPageReference");
					if (element != null) {
						passmPageReferece = Convert.ToInt16(element.Value);
					}
				}
				catch (Exception) {
					passmPageReferece = 5;
				}
				return passmPageReferece;
			}
			set {
				toaPreferencesElement.Element("passimPageReference").Value = Convert.ToString(value);
				toaPreferenceString = toaPreferencesElement.ToString();
			}
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// A parse failure is swallowed and only sets isInvalid. The element stays null, so every
		/// property then throws; callers should check isInvalid first.
		/// </summary>
		public TOAPreferenceHelper(string toaPrefs) {
			toaPreferenceString = toaPrefs;
			try {
				toaPreferencesElement = XElement.Parse(toaPreferenceString);
			}
			catch {
				isInvalid = true;
			}
		}

		#endregion Contructor

		#region Methods

		/// <summary>
		/// Serializes the live element, indented and without an XML declaration, so it includes
		/// changes the cached string may have missed. Throws if parsing failed.
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder();
			XmlWriterSettings setting = new XmlWriterSettings {
				OmitXmlDeclaration = true,
				Indent = true
			};
			using (XmlWriter writer = XmlWriter.Create(builder, setting)) {
				toaPreferencesElement.WriteTo(writer);
			}
			return builder.ToString();
		}
		#endregion Methods

		#region Overloaded Operators
		/// <summary>
		/// Neither operand may be null, because the cached strings are dereferenced directly.
		/// Identical cached strings are equal without parsing any flags.
		/// </summary>
		public static Boolean operator ==(TOAPreferenceHelper a, TOAPreferenceHelper b) {
			if (a.toaPreferenceString.Equals(b.toaPreferenceString))
				return true;
			// Otherwise only the layout, state/federal split, rule heading and jurisdiction court
			// are compared. Fonts, sorting, passim and custom layout are ignored.
			if (a.isGenPurposeTOA != b.isGenPurposeTOA)
				return false;
			if (a.isJurisdictionTOA != b.isJurisdictionTOA)
				return false;
			if (a.isCasesStatutesTOA != b.isCasesStatutesTOA)
				return false;
			if (a.isSeparateStateFed != b.isSeparateStateFed)
				return false;
			if (a.isIncludeRuleHeading != b.isIncludeRuleHeading)
				return false;
			// The court is compared only when the left operand uses the jurisdiction layout; by
			// that point both sides agree on it.
			if (a.isJurisdictionTOA && !a.JurisdictionCourt.Equals(b.JurisdictionCourt))
				return false;
			return true;
		}

		public static Boolean operator !=(TOAPreferenceHelper a, TOAPreferenceHelper b) {
			return !(a == b);
		}
		#endregion Overloaded Operators

		#region IsValidPreferences
		/// <summary>
		/// Set by the constructor only when the input cannot be parsed as XML.
		/// </summary>
		public bool isInvalid {
			get;
			set;
		}
		#endregion IsValidPreferences
	}
}
