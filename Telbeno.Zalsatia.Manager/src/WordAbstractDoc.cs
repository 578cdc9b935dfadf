/*
 * Converts a Word document's text and cite bookmarks into XML requests and segmented content, and
 * writes the service's answers back into the document. The extract methods build a "doc" root that
 * begins with one element per entry in modifications. They then walk cite bookmarks in reading
 * order and interleave encoded plain text with cite elements that carry each bookmark's handle and
 * story flags. extractSegmentedText instead fills ADoc with TextSegments taken from paragraphs,
 * footnotes and endnotes; spans such as fields, quoted passages or text outside a selection are
 * left out, and each cite bookmark becomes a NamedRange whose offsets are corrected for comment
 * marks. The static CommentStart list shared by all instances is rebuilt at the start of every
 * extractSegments run, before any offset is corrected. applyAbstractDoc parses a response, stores
 * each cite's serialized data in a document variable named after its bookmark, and rewrites the
 * bookmark text.
 */
using System.Web;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Word=Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using System.Xml;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Minerex.AbstractDocLibrary;
using Microsoft.Win32;
using Telbeno.Zalsatia.Helper;
using System.Xml.Linq;
using Telbeno.Zalsatia.Logger;
using System.IO;
using System.Reflection;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System.Runtime.Serialization;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Manager
{
	[DataContract]
	public partial class WordAbstractDoc
	{
		/// <summary>
		/// Marker that replaces "&lt;/i&gt; &lt;i&gt;" before the response XML is parsed;
		/// getParentinRangeAdoc turns it back into "&lt;/i&gt; &lt;i&gt;" before stripping tags, so
		/// the space between two italic runs is kept while "&lt;/i&gt;&lt;i&gt;" disappears.
		/// </summary>
		private static string MINEREX_ENDITALICS_SPACE_START_ITALICS = "MINEREX_ENDITALICS_SPACE_START_ITALICS";
		/// <summary>
		/// Same kind of marker for "&lt;/u&gt; &lt;u&gt;" between two underlined runs.
		/// </summary>
		private static string MINEREX_ENDUNDERLINE_SPACE_START_UNDERLINE = "MINEREX_ENDUNDERLINE_SPACE_START_UNDERLINE";
		public Word.Bookmark CreatedBm = null;
		/// <summary>
		/// Document that every method reads bookmarks, variables and stories from; set once by the
		/// constructor, which rejects null.
		/// </summary>
		private readonly Word.Document _oDoc;
		private readonly IZalsatiaAPI _zalsatiaApi;
		/// <summary>
		/// Receives the segments, variables and named ranges from extractSegmentedText; addSegments
		/// and the Process methods add each NamedRange both here and to its own segment.
		/// </summary>
		public AbstractDoc ADoc;
		/// <summary>
		/// Tag name to value pairs that applyModifications writes as child elements of every
		/// request root. initializeDocumentConstants creates it with "juris"; the extract methods
		/// add entries, and none of these methods removes them, so later requests from the same
		/// instance carry them too.
		/// </summary>
		public Dictionary<string, string> modifications { get; set; }

		/// <summary>
		/// Set to true by the extract methods as soon as they collect at least one cite bookmark;
		/// no method here resets it.
		/// </summary>
		public bool hasManagedCites { get; set; }
		public bool NoHeadings = true;
		/// <summary>
		/// When true, ProcessFootnotes adds no footnote segments.
		/// </summary>
		public bool NoFootnotes = false;
		/// <summary>
		/// When true, ProcessEndNotes adds no endnote segments.
		/// </summary>
		public bool NoEndnotes = false;
		public bool NoQuotes = true;
		/// <summary>
		/// Left indent threshold, in points, for GetBlockQuoteRange; the constructor sets half an
		/// inch, which is 36 points.
		/// </summary>
		public float blockQuoteIndent { get; set; }

		/// <summary>
		/// Table of authorities entry: display text, category, a sort key derived from the text,
		/// and the cites gathered under it.
		/// </summary>
		public struct TOA_Entry
		{
			public string category;
			public string entry_text;
			public string sort_text;
			public List<DocToolsCite> cites;

			public TOA_Entry(string e, string cat, bool removeModifiersFromSort = false)
			{
				category = cat;
				entry_text = e;
				sort_text = e;
				cites = new List<DocToolsCite>();
				// sort_text was set to the raw text only so every field is assigned before the
				// struct calls a method; normalizeSortText overwrites it.
				normalizeSortText(removeModifiersFromSort);
			}

			/// <summary>
			/// Builds the sort key by lowercasing, dropping i and u tags and trimming. Example with
			/// removal on: "&lt;i&gt;In re&lt;/i&gt; Smith" becomes "in re smith", then " smith",
			/// then "smith". Lowercasing first is what makes the "in re" and "ex parte" removal
			/// case-insensitive.
			/// </summary>
			public void normalizeSortText(bool removeModifiersFromSort)
			{
				sort_text = entry_text.ToLower();
				sort_text = sort_text.Replace("<u>", "");
				sort_text = sort_text.Replace("</u>", "");
				sort_text = sort_text.Replace("<i>", "");
				sort_text = sort_text.Replace("</i>", "");
				// The modifier phrases are removed wherever they occur in the text, not only at
				// its start.
				if (removeModifiersFromSort)
					sort_text = sort_text.Replace("in re", "").Replace("ex parte", "");
				sort_text = sort_text.Trim();
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for a null document; zalsatiaApi is stored without a check.
		/// Preferences passed in are saved into Preferences.Current before anything else reads
		/// them.
		/// </summary>
		public WordAbstractDoc(Word.Document wordDoc, IZalsatiaAPI zalsatiaApi ,UserPreferenceDataResponse preferences = null)
		{
			if (wordDoc == null)
			{
				throw new ArgumentNullException("wordDoc");
			}

			if (preferences != null)
			{
				Preferences.Current.SavePreferences(preferences, true, false);
			}
			
			_oDoc = wordDoc;
			_zalsatiaApi = zalsatiaApi;
			ADoc = new AbstractDoc();
			// InchesToPoints(0.5) gives 36 points, the default block quote indent.
			blockQuoteIndent = _oDoc.Application.InchesToPoints(0.5f);

			// Must run after _oDoc is assigned, because it reads the document's jurisdiction from
			// it.
			initializeDocumentConstants();
		}

		/// <summary>
		/// Start positions of every comment's scope in the last document scanned. The list is
		/// static, so all instances share it; extractSegments refills it and GetUpdatedRange reads
		/// it.
		/// </summary>
		public static List<Int32> CommentStart = new List<Int32>();

		/// <summary>
		/// Clears the list before refilling it, so positions never pile up across documents or
		/// runs.
		/// </summary>
		public static void GetCommentsInDocument(Word.Document oDoc)
		{
			CommentStart.Clear();
			foreach (Word.Comment c in oDoc.Comments)
			{
				CommentStart.Add(c.Scope.Start);
			}
		}

		/// <summary>
		/// Adds or overwrites one request tag; with an empty value, applyModifications writes an
		/// empty element.
		/// </summary>
		public void addDocumentTag(string tagName, string value = "")
		{
			modifications[tagName] = value;
		}
		/// <summary>
		/// Sets ADoc.variables flags by matching the cite format preference text with regexes
		/// rather than parsing it as XML. ADoc.variables must already exist, and modifications must
		/// hold "juris", or the indexer throws.
		/// </summary>
		public void addDocumentTagAsVariable(string citeFormatPrefs)
		{
			// The "no id" flag is set only when no "true" follows a useIdInShortFormatCitation
			// tag.
			Regex modniic = new Regex("<useIdInShortFormatCitation.+?true", RegexOptions.IgnoreCase);
			if (!modniic.Match(citeFormatPrefs).Success)
			{
				ADoc.variables["modification_no_id_cites"] = "1";
			}
			// Underline is chosen only when the jurisdiction's format enables underline and the
			// caseName setting has value "underlined"; every other case picks italics.
			if (IsUnderlineEnabled(modifications["juris"]))
			{
				Regex mudl = new Regex("caseName.+?value=\"underlined\"", RegexOptions.IgnoreCase);
				if (mudl.Match(citeFormatPrefs).Success)
					ADoc.variables["modification_use_underline"] = "";
				else
					ADoc.variables["modification_use_italics"] = "";
			}
			else
			{
				ADoc.variables["modification_use_italics"] = "";
			}
			// The bold flag is added only on a match; without one the variable is not written at
			// all.
			Regex mub = new Regex("<PartyNameInBold.+?true", RegexOptions.IgnoreCase);
			if (mub.Match(citeFormatPrefs).Success)
				ADoc.variables["modification_use_bold"] = "1";
		}
		/// <summary>
		/// Looks up the defaultformats element whose value attribute equals the jurisdiction and
		/// returns its isUnderlineEnabled attribute as a bool, or false when that attribute is
		/// absent. When nothing matches, ElementAt(0) throws, and the catch makes the result true;
		/// any other failure while reading the config also gives true.
		/// </summary>
		public bool IsUnderlineEnabled(string currentJuris)
		{
			try
			{
				var formatElements = Preferences.Current.ConfigDocument.Root.Element("citationformat").Element("defaultformats").Elements().Where(elem => elem.Attribute("value").Value == currentJuris);
				if (formatElements != null)
				{
					bool underlineEnbaled = false;
					if (formatElements.ElementAt(0).Attribute("isUnderlineEnabled") != null)
						underlineEnbaled = formatElements.ElementAt(0).Attribute("isUnderlineEnabled").Value.ToBool();
					return underlineEnbaled;
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteInfo(ex.Message);
			}
			return true;
		}

		/// <summary>
		/// Returns the story flags for a cite element: footnote cites get is_in_footnotes plus
		/// footnote_index when their range holds a footnote, endnote cites get is_in_endnotes, and
		/// all others get an empty string. Example: a bookmark in footnote 3 yields
		/// "&lt;is_in_footnotes&gt;1&lt;/is_in_footnotes&gt;&lt;footnote_index&gt;3&lt;/footnote_index&gt;".
		/// </summary>
		internal string buildStoryTypeFlag(Word.Bookmark bm)
		{
			if (bm.StoryType.Equals(Word.WdStoryType.wdFootnotesStory))
			{
				if (bm.Range.Footnotes.Count > 0)
				{
					return "<is_in_footnotes>1</is_in_footnotes>" + addFootnoteIndex(bm);
				}
				else
					return "<is_in_footnotes>1</is_in_footnotes>";
			}
			else if (bm.StoryType.Equals(Word.WdStoryType.wdEndnotesStory))
				return "<is_in_endnotes>1</is_in_endnotes>";
			else return "";
		}

		/// <summary>
		/// Precondition: the bookmark range holds at least one footnote, since Footnotes[1] is the
		/// first one (1-based) and throws otherwise.
		/// </summary>
		internal string addFootnoteIndex(Word.Bookmark bm)
		{
			int ftIndex = bm.Range.Footnotes[1].Index;
			return "<footnote_index>" + ftIndex + "</footnote_index>";
		}

		/// <summary>
		/// Returns the markup text of the last cite in the response that has a markup child, with i
		/// and u tags removed; returns an empty string when there is none. A parse failure is
		/// logged and leaves the document empty, so the result is then empty as well.
		/// </summary>
		public string getParentinRangeAdoc(string xmlRepresentation)
		{
			MinerexClientMethodLogger methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());

			XmlDocument doc = new XmlDocument();
			string parent= string.Empty;
			//Temporary fix: Remove space after citation in superscript	
			//When changed to short form, remove extra space between italics and super.
			//Temporary fix: Remove italics from preceding comma and space after citation	
			//When changed to short form, remove preceding comma and space between italics and italics.

			string preCorruptXmlRepresentation_ii = "</i> <i>";
			string preCorruptXmlRepresentation_uu = "</u> <u>";
			string preCorruptXmlRepresentation_io = "</i><i>";
			string preCorruptXmlRepresentation_ui = "</u><u>";

			string fixedCorruptXmlRepresentation_ii = MINEREX_ENDITALICS_SPACE_START_ITALICS;
			string fixedCorruptXmlRepresentation_uu = MINEREX_ENDUNDERLINE_SPACE_START_UNDERLINE;
			string fixedCorruptXmlRepresentation_io = "";
			string fixedCorruptXmlRepresentation_ui = "";
				
			// Replacement order matters: the spaced pairs become markers first, then the unspaced
			// pairs are removed. Example: "a</i> <i>b</i><i>c" becomes "a" + marker + "bc".
			string correctedXmlRepresentation = 
				xmlRepresentation.Replace(preCorruptXmlRepresentation_ii, fixedCorruptXmlRepresentation_ii)
								 .Replace(preCorruptXmlRepresentation_uu, fixedCorruptXmlRepresentation_uu)
								 .Replace(preCorruptXmlRepresentation_io, fixedCorruptXmlRepresentation_io)
								 .Replace(preCorruptXmlRepresentation_ui, fixedCorruptXmlRepresentation_ui);

			try
			{
				doc.LoadXml(correctedXmlRepresentation);
			}
			catch (Exception exc)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
			}
			// Turns off change tracking and the selection handler while the cites are read, and
			// turns them back on before returning.
			VBAMacros.TrackingOn = false;
			VBAMacros.DisableSelectionHandler();

			// Each matching cite overwrites parent, so only the last cite in the response decides
			// the result.
			var cites = doc.GetElementsByTagName("cite");
			foreach (XmlNode cite in cites)
			{
				// The marker goes back to "</i> <i>" before the tags are stripped, so the example
				// above ends as "a bc" and keeps its space.
				var levelNode = cite.SelectSingleNode("markup");
				if (levelNode != null)
				{
					//Remove temporary fix.
					parent= levelNode.InnerXml.Replace(MINEREX_ENDITALICS_SPACE_START_ITALICS, preCorruptXmlRepresentation_ii)
								   .Replace(MINEREX_ENDUNDERLINE_SPACE_START_UNDERLINE, preCorruptXmlRepresentation_uu)
								   .Replace("<i>","")
								   .Replace("</i>","")
								   .Replace("<u>","")
								   .Replace("</u>","");
				}
			}
			VBAMacros.TrackingOn = true;
			VBAMacros.EnableSelectionHandler();
			return parent;
		}

		/// <summary>
		/// Parses the service's response and applies each cite back into the document. Tracking and
		/// the selection handler stay off while cites change, and are turned back on when the
		/// loop finishes or throws.
		/// </summary>
		public void applyAbstractDoc(string xmlRepresentation, bool isCheckQuotesRun = false)
		{
			MinerexClientMethodLogger methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
			try
			{
				// create the Word document
				XmlDocument doc = new XmlDocument();

				//Temporary fix: Remove space after citation in superscript	
				//When changed to short form, remove extra space between italics and super.
				//Temporary fix: Remove italics from preceding comma and space after citation	
				//When changed to short form, remove preceding comma and space between italics and italics.

				string preCorruptXmlRepresentation_ii = "</i> <i>";
				// Same marker substitution as getParentinRangeAdoc; here the markers are not
				// turned back, so they reach changeSuggestedCiteinDoc inside the serialized data.
				string preCorruptXmlRepresentation_uu = "</u> <u>";
				string preCorruptXmlRepresentation_io = "</i><i>";
				string preCorruptXmlRepresentation_ui = "</u><u>";

				string fixedCorruptXmlRepresentation_ii = MINEREX_ENDITALICS_SPACE_START_ITALICS;
				string fixedCorruptXmlRepresentation_uu = MINEREX_ENDUNDERLINE_SPACE_START_UNDERLINE;
				string fixedCorruptXmlRepresentation_io = "";
				string fixedCorruptXmlRepresentation_ui = "";

				string correctedXmlRepresentation =
					xmlRepresentation.Replace(preCorruptXmlRepresentation_ii, fixedCorruptXmlRepresentation_ii)
									 .Replace(preCorruptXmlRepresentation_uu, fixedCorruptXmlRepresentation_uu)
									 .Replace(preCorruptXmlRepresentation_io, fixedCorruptXmlRepresentation_io)
									 .Replace(preCorruptXmlRepresentation_ui, fixedCorruptXmlRepresentation_ui);

				try
				{
					// A parse failure is logged and not rethrown; the empty document then has no
					// cites, and the method only switches tracking off and on.
					doc.LoadXml(correctedXmlRepresentation);
				}
				catch (Exception exc)
				{
					MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
				}
				VBAMacros.TrackingOn = false;
				VBAMacros.DisableSelectionHandler();

				// Cites are applied one at a time in response order; DoEvents lets Word handle
				// pending messages between document edits.
				var cites = doc.GetElementsByTagName("cite");
				foreach (XmlNode cite in cites)
				{
					Application.DoEvents();
					string handle = cite["handle"].InnerText; // Includes Psych_Cite bms

					// Stores the cite's serialized data and, unless this is a check quotes run,
					// rewrites the bookmark text.
					changeSuggestedCiteinDoc(cite, isCheckQuotesRun);
					// The "not a citation" message appears only when the response holds exactly
					// one cite and its error text contains excNotACitation.
					if (cite.SelectSingleNode("error") != null && cite.SelectSingleNode("error").InnerText.IndexOf("excNotACitation", StringComparison.Ordinal) != -1 && cites.Count == 1)
					{
						MessageBox.Show("The selected text does not contain a citation recognized by ZalsaRen® for Microsoft® Office.", "Telbeno® for Microsoft® Office", MessageBoxButtons.OK);
					}
				}

				VBAMacros.TrackingOn = true;
				VBAMacros.EnableSelectionHandler();
			}
			catch (Exception exc)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
				// Rethrows after logging, so callers see the failure. Tracking is turned back on
				// first.
				VBAMacros.TrackingOn = true;
				VBAMacros.EnableSelectionHandler();
				throw;
			}
		}

		/// <summary>
		/// Appends one element per modifications entry to the root, in dictionary order. The tag
		/// names are used as element names, so each must be a valid XML name or CreateElement
		/// throws.
		/// </summary>
		private void applyModifications(XmlDocument doc, XmlElement docRoot)
		{
			foreach (string tagName in modifications.Keys)
			{
				Application.DoEvents();
				XmlElement tag = doc.CreateElement(tagName);
				if (tagName.Equals("TOA"))
				{
					// The TOA value is a run of simple "<name>text<...>" pairs. Example:
					// "<category>Cases</category><sort>alpha</sort>" yields two children, category
					// with text "Cases" and sort with text "alpha".
					Regex toaRegex = new Regex("<(.+?)>(.+?)<.+?>");
					for (Match m = toaRegex.Match(modifications[tagName]); m.Success; m = m.NextMatch())
					{
						XmlElement toaChild = doc.CreateElement(m.Result("$1"));
						toaChild.InnerText = m.Result("$2");
						tag.AppendChild(toaChild);
					}
				}
				else if (!modifications[tagName].Equals(""))
				{
					// The value goes in as InnerText, so markup characters in it are escaped
					// rather than parsed.
					tag.InnerText = modifications[tagName];
				}
				docRoot.AppendChild(tag);
			}
		}

		/// <summary>
		/// Builds a request for the whole document: modification tags, then every cite bookmark in
		/// reading order, with the plain text before each cite and the text after the last cite in
		/// each story. With includeSerializedData the full stored cite data is sent; otherwise only
		/// its current format is sent.
		/// </summary>
		public string extractCompleteText(bool includeSerializedData = false, bool includeSuspected = false, List<DocToolsCite> cites = null)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				XmlDeclaration xmldecl;
				// The declaration only names windows-1252; OuterXml still returns a .NET string.
				xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
				doc.AppendChild(xmldecl);
				XmlElement docRoot = doc.CreateElement("doc");
				doc.AppendChild(docRoot);
				// These entries stay in modifications after the call, so later requests from this
				// instance also send them.
				modifications["serialize_changed"] = "";
				modifications["client_version"] = "ZALSATIA 4.2";
				if (includeSerializedData)
					addDocumentTag("new_doc");
				applyModifications(doc, docRoot);

				// Collects the four managed kinds of bookmark; any other bookmark in the document
				// is ignored.
				List<Word.Bookmark> sortedBms = new List<Word.Bookmark>();

				foreach (Word.Bookmark bm in _oDoc.Bookmarks)
				{
					string bName = bm.Name;
					if (WordHelpers.IsCitrusBookmark(bName) || WordHelpers.IsKeyboardTempBookmark(bName) || WordHelpers.IsCitrusTempBookmark(bName) || WordHelpers.IsPsychBookmark(bName))
					{
						hasManagedCites = true;
						sortedBms.Add(bm);
					}
				}
				// Sorting by reading order lets each story be walked once from front to back.
				BmComparer bmComparer = new BmComparer();
				sortedBms.Sort(bmComparer);

				// For each story, the end offset of the last cite emitted and that bookmark; 0 and
				// null mean no cite has been seen in the story yet.
				Dictionary<Word.WdStoryType, Tuple<int, Word.Bookmark>> storyIndexes =
					new Dictionary<Word.WdStoryType, Tuple<int, Microsoft.Office.Interop.Word.Bookmark>>()
					{
						{Word.WdStoryType.wdMainTextStory, new Tuple<int, Word.Bookmark>(0, null)},
						{Word.WdStoryType.wdFootnotesStory, new Tuple<int, Word.Bookmark>(0, null)},
						{Word.WdStoryType.wdEndnotesStory, new Tuple<int, Word.Bookmark>(0, null)}
					};
				foreach (Word.Bookmark bm in sortedBms)
				{

					// The slice runs from the previous cite's end, or the story start, up to this
					// cite's start. Example: in "See Foo v. Bar, 1 U.S. 1." with a bookmark at 4
					// to 24, "See " is sent as text before the cite.
					Word.Range story = _oDoc.StoryRanges[bm.StoryType].Duplicate;
					story.Start = storyIndexes[bm.StoryType].Item1;
					story.End = bm.Range.Start;

					if (!String.IsNullOrEmpty(story.Text))
					{
						while (story.Text != null && story.Text[0] == 2)
						{
							// this is the endnote number; move past it.
							story.Start++;
						}
						if (!String.IsNullOrEmpty(story.Text))
						{
							// handle 0x20 (which is an escape character not an apparent space char) in VBA similarly
							docRoot.InnerXml += XmlTextEncoder.encode(story.Text);
						}
					}
					string buildStoryFlag = buildStoryTypeFlag(bm);
					// Unmanaged cites carry only their current text, with no stored data or
					// pattern.
					if (WordHelpers.IsCitrusUnmanagedBookmark(bm))
					{
						docRoot.InnerXml += "<cite>" + buildStoryFlag + "<unmanaged>1</unmanaged><handle>" + bm.Name + "</handle>"
							+ XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					}
					else
					{
						// Stored cite data lives in a document variable named after the bookmark
						// plus "[0]".
						string jsonDataString = WordHelpers.WordVariableExists(_oDoc, bm.Name + "[0]");
						string xt = "<cite>" + buildStoryFlag + "<get_serialized/><handle>" + bm.Name + "</handle>";
						// The full data goes inside CDATA so its markup is not parsed as part of
						// the request.
						if (includeSerializedData && !String.IsNullOrEmpty(jsonDataString))
						{
							// json data is enclosed in CDATA block
							XmlCDataSection data = doc.CreateCDataSection(jsonDataString);
							xt += "<serialized>" + data.OuterXml + "</serialized>";
						}
						else if (!String.IsNullOrEmpty(jsonDataString))
						{
							// Example: data holding
							// "<citation._current_format>short</citation._current_format>" adds
							// "<use_pattern>short</use_pattern>" to the cite.
							Match m = Regex.Match(jsonDataString, "<citation\\._current_format>(.+?)</citation\\._current_format>", RegexOptions.IgnoreCase);
							if (m.Success)
							{
								xt += "<use_pattern>" + m.Result("$1") + "</use_pattern>";
							}
						}
						docRoot.InnerXml += xt + XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					}
					// The next slice in this story starts at this bookmark's end.
					storyIndexes[bm.StoryType] = new Tuple<int, Word.Bookmark>(bm.End, bm);
				}

				// get the text that trails the last bookmark
				foreach (Word.WdStoryType wdStoryType in storyIndexes.Keys)
				{
					// A non-zero offset means the story had a cite. Only the rest of the last
					// cite's paragraph is sent, not the remainder of the story.
					if (storyIndexes[wdStoryType].Item1 != 0)
					{
						Word.Range damRng = storyIndexes[wdStoryType].Item2.Range.Paragraphs[1].Range.Duplicate;
						damRng.Start = storyIndexes[wdStoryType].Item2.Range.End;
						docRoot.InnerXml += XmlTextEncoder.encode(damRng.Text);
					}
				}
			}
			catch (Exception exc)
			{
				// Errors are written to a file only when C:\Temp exists. The error is then
				// rethrown to the caller.
				if (Directory.Exists("C:\\Temp"))
				{
					using (TextWriter tw = new StreamWriter("C:\\Temp\\MYDEBUGFILE.txt", true))
					{
						tw.WriteLine(exc.Message);
					}
				}
				throw;
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Builds a request for a new cite at the selection: only cites whose reading order index
		/// is not past the selection point are sent. The cite that starts exactly there carries str
		/// as its text with a new flag and the optional pattern, and every cite carries a clean
		/// flag.
		/// </summary>
		public string extractPartialText(string str, string pattern, bool includeIgnoredBMs = false)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				XmlDeclaration xmldecl;
				xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
				doc.AppendChild(xmldecl);
				XmlElement docRoot = doc.CreateElement("doc");
				doc.AppendChild(docRoot);
				applyModifications(doc, docRoot);
				// Holds the selection's start despite the name, and is compared with reading order
				// indexes and bookmark starts.
				int saveSelEnd = _oDoc.Application.Selection.Range.Start;

				//CITRUS_1034 Changed: WordApp.Selection Handling for Story Types in CLCite and Suppress
				if (_oDoc.Application.Selection.StoryType == Word.WdStoryType.wdFootnotesStory)
				{
					int ftIndex = _oDoc.Application.Selection.Footnotes[1].Index;
					saveSelEnd = _oDoc.Application.ActiveDocument.Footnotes[ftIndex].Reference.Start; //get the range of the reference point of the Footnote
				}
				else if (_oDoc.Application.Selection.StoryType == Word.WdStoryType.wdEndnotesStory)
				{
					int enIndex = _oDoc.Application.Selection.Endnotes[1].Index;
					saveSelEnd = _oDoc.Application.ActiveDocument.Endnotes[enIndex].Reference.Start;
				}


				List<Word.Bookmark> sortedBms = new List<Word.Bookmark>();
				foreach (Word.Bookmark bm in _oDoc.Bookmarks)
				{
					Application.DoEvents();
					// Cites past the selection are skipped before sorting, so the request never
					// describes text after it.
					if (WordHelpers.getReadOrderIndex(bm) > saveSelEnd) continue;
					// Unlike extractCompleteText, this includes ignore bookmarks and leaves out
					// keyboard temp bookmarks.
					if (WordHelpers.IsCitrusBookmark(bm) || WordHelpers.IsPsychBookmark(bm) || WordHelpers.IsCitrusIgnoreBookmark(bm))
					{
						hasManagedCites = true;
						sortedBms.Add(bm);
					}
				}
				BmComparer bmComparer = new BmComparer();
				sortedBms.Sort(bmComparer);

				// Only end offsets are kept here; the trailing text is taken inside the loop.
				Dictionary<Word.WdStoryType, int> storyIndexes =
					new Dictionary<Word.WdStoryType, int>()
					{
						{Word.WdStoryType.wdMainTextStory, 0},
						{Word.WdStoryType.wdFootnotesStory, 0},
						{Word.WdStoryType.wdEndnotesStory, 0}
					};
				foreach (Word.Bookmark bm in sortedBms)
				{
					Application.DoEvents();
					Word.Range rng = _oDoc.StoryRanges[bm.StoryType].Duplicate;
					rng.Start = storyIndexes[bm.StoryType];
					rng.End = bm.Range.Start;
					if (!String.IsNullOrEmpty(rng.Text))
					{
						while (rng.Text != null && rng.Text[0] == 2)
						{
							// this is the endnote number; move past it.
							rng.Start++;
						}
						if (!String.IsNullOrEmpty(rng.Text))
						{
							// handle 0x20 (which is an escape character not an apparent space char) in VBA similarly
							docRoot.InnerXml += XmlTextEncoder.encode(rng.Text);
						}
					}
					string storyChar = buildStoryTypeFlag(bm) + "<clean/>";
					// The bookmark starting exactly at the selection point is the one being
					// replaced by str.
					if (bm.Range.Start == saveSelEnd)
					{
						if (String.IsNullOrEmpty(pattern))
							docRoot.InnerXml += "<cite>" + storyChar + "<handle>" + bm.Name + "</handle><new/>" + XmlTextEncoder.encode(str) + "</cite>";
						else
							docRoot.InnerXml += "<cite>" + storyChar + "<handle>" + bm.Name + "</handle><new/><use_pattern>" + pattern + "</use_pattern>" + XmlTextEncoder.encode(str) + "</cite>";
					}
					else if (WordHelpers.IsCitrusUnmanagedBookmark(bm))
					{
						docRoot.InnerXml += "<cite>" + storyChar + "<unmanaged>1</unmanaged><handle>" + bm.Name + "</handle>" +
							XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					}
					else
					{
						docRoot.InnerXml += "<cite>" + storyChar + "<handle>" + bm.Name + "</handle>" + XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					}
					// The next slice in this story starts at this bookmark's end.
					storyIndexes[bm.StoryType] = bm.End;
					// The first cite at or past the selection point ends the request: the rest of
					// its paragraph is sent as text and the loop stops.
					if (saveSelEnd <= bm.Range.Start)
					{
						// don't include coming text when bm.Range.start == saveSelEnd
						// bug fix:  inside a footnote with only one bookmark.
						Word.Range damRng = bm.Range.Paragraphs[1].Range.Duplicate;
						damRng.Start = bm.Range.End;
						docRoot.InnerXml += XmlTextEncoder.encode(damRng.Text);
						break;
					}
				}
			}
			catch (Exception exc)
			{
				if (Directory.Exists("C:\\Temp"))
				{
					using (TextWriter tw = new StreamWriter("C:\\Temp\\MYDEBUGFILE.txt", true))
					{
						tw.WriteLine(exc.Message);
					}
				}
				throw;
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Builds a request holding only cite elements, with no text between them, in which the
		/// child cite is forced under newParent's master. With a null newParent the child is sent
		/// as unmanaged; with transient set, cites after the child are not sent.
		/// </summary>
		public string extractCitesAndForceParent(DocToolsCite child, DocToolsCite newParent, bool transient = false)
		{
			XmlDocument doc = new XmlDocument();
			XmlDeclaration xmldecl;
			xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
			doc.AppendChild(xmldecl);
			XmlElement docRoot = doc.CreateElement("doc");
			doc.AppendChild(docRoot);
			// These entries stay in modifications after the call.
			modifications["serialize_changed"] = "";
			modifications["get_refers_to"] = "";
			if (transient)
				modifications["transient"] = "1";
			applyModifications(doc, docRoot);

			List<Word.Bookmark> sortedBms = new List<Word.Bookmark>();

			foreach (Word.Bookmark bm in _oDoc.Bookmarks)
			{
				Application.DoEvents();
				// Gathers every bookmark that IsAnyDocToolsBookmark accepts, then sorts them in
				// reading order.
				if (WordHelpers.IsAnyDocToolsBookmark(bm))
				{
					hasManagedCites = true;
					sortedBms.Add(bm);
				}
			}
			BmComparer bmComparer = new BmComparer();
			sortedBms.Sort(bmComparer);

			foreach (Word.Bookmark bm in sortedBms)
			{
				Application.DoEvents();
				//CITRUS_1034 Changed: Verifying CITE Values and add news flags for handling CLCite and Suppress
				string storyChar = buildStoryTypeFlag(bm);
				// Every cite except the child carries the clean flag.
				if (child.name != bm.Name)
				{
					storyChar += "<clean />";
				}
				// Unmanaged cites other than the child, and the child itself when there is no new
				// parent, are sent with the unmanaged flag.
				if ((!bm.Name.Equals(child.name) && WordHelpers.IsCitrusUnmanagedBookmark(bm)) || (bm.Name.Equals(child.name) && (newParent == null)))
				{
					docRoot.InnerXml += "<cite>" + storyChar + "<unmanaged>1</unmanaged><handle>" + bm.Name + "</handle>"
						+ XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
				}
				else if (bm.Name.Equals(child.name))
				{
					// The force_master element comes before the story flags and holds
					// newParent.master as given.
					docRoot.InnerXml += "<cite><force_master>" + newParent.master + "</force_master>" + storyChar + "<handle>" + bm.Name + "</handle>" + XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					if (transient) // we only modify the first cite's parent in a transient
						break;
				}
				else
				{
					docRoot.InnerXml += "<cite>" + storyChar + "<handle>" + bm.Name + "</handle>" + XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
				}
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Deletes cite and psych bookmarks whose stored data no longer matches the document. A
		/// mark is dropped when its "[0]" variable is missing, when the expected key is missing, or
		/// when the stored string differs from the bookmark text; unmanaged cite marks are never
		/// checked.
		/// </summary>
		private void RemoveCorruptBookmarks(Word.Document document)
		{
			List<Word.Bookmark> corruptBookmarks = new List<Word.Bookmark>();
			foreach (Word.Bookmark bm in document.Bookmarks)
			{
				string bName = bm.Name;
				if (WordHelpers.IsCitrusBookmark(bName) || WordHelpers.IsPsychBookmark(bName))
				{
					// Unmanaged cite marks have no stored data, so they are kept.
					if (!WordHelpers.IsCitrusUnmanagedBookmark(bName))
					{
						string wordVarString = WordHelpers.WordVariableExists(document, bName + "[0]");
						if (wordVarString != null)
						{
							// Splits the stored cite data into named parts such as current_string
							// or original_string.
							Dictionary<string, string> parsedData = new Minerex.Common.Utilities.ManagedCiteWorker().decomposeCitrusCite(wordVarString, false);
							if (WordHelpers.IsCitrusBookmark(bName))
							{
								// Cite marks compare their current wording: stored "1 U.S. 1"
								// against text now reading "1 U.S. 2" marks the bookmark as
								// corrupt.
								if (parsedData.ContainsKey("current_string"))
								{
									string current_string = parsedData["current_string"];
									string range_string = bm.Range.Text;
									if (String.Compare(current_string, range_string) != 0)
										corruptBookmarks.Add(bm);
								}
								else
								{
									corruptBookmarks.Add(bm);
								}
							}
							else if (WordHelpers.IsPsychBookmark(bName))
							{
								// Psych marks compare the wording recorded when they were created,
								// not a current wording.
								if (parsedData.ContainsKey("original_string"))
								{
									string original_string_ = parsedData["original_string"];
									string range_string = bm.Range.Text;
									if (String.Compare(original_string_, range_string) != 0)
										corruptBookmarks.Add(bm);
								}
								else
								{
									corruptBookmarks.Add(bm);
								}
							}
						}
						else
							corruptBookmarks.Add(bm);
					}
				}
			}
			// Deletion waits until the scan is done, so the Bookmarks collection is not changed
			// while it is being enumerated.
			foreach (Word.Bookmark bm in corruptBookmarks)
			{
				WordHelpers.DeleteMarkIfExists(document, bm.Name);
			}
		}

		/// <summary>
		/// Builds a request for docRng only: cite marks returned by GetCitrusMarksInRange, in that
		/// order, with the text between them and after the last one up to docRng.End. Errors are
		/// logged and rethrown.
		/// </summary>
		public string extractSpecificCites(Word.Range docRng)
		{
			MinerexClientMethodLogger methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
			var doc = new XmlDocument();
			try
			{
				var xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
				doc.AppendChild(xmldecl);
				var docRoot = doc.CreateElement("doc");
				doc.AppendChild(docRoot);
				applyModifications(doc, docRoot);
				List<Word.Bookmark> bms = WordHelpers.GetCitrusMarksInRange(_oDoc, docRng).Select(bc => _oDoc.Bookmarks.Item(bc)).ToList<Word.Bookmark>();
				// The main story slice starts at docRng.Start, so text before the range is never
				// sent; note stories start at 0.
				Dictionary<Word.WdStoryType, int> storyIndexes = new Dictionary<Word.WdStoryType, int>()
				{
					{Word.WdStoryType.wdMainTextStory, docRng.Start},
					{Word.WdStoryType.wdFootnotesStory, 0},
					{Word.WdStoryType.wdEndnotesStory, 0}
				};
				// Collapsed at docRng.Start so that, without any bookmarks, the trailing step
				// sends all of docRng's text.
				Word.Range story = docRng.Duplicate;
				story.End = story.Start;
				foreach (Word.Bookmark bm in bms)
				{
					// story is reset to the whole story of this bookmark before being narrowed to
					// the slice.
					story = _oDoc.StoryRanges[bm.StoryType].Duplicate;
					story.Start = storyIndexes[bm.StoryType];
					// The slice ends where the bookmark starts.
					story.End = bm.Range.Start;
					if (!String.IsNullOrEmpty(story.Text))
					{
						while (story.Text != null && story.Text[0] == 2)
						{
							// this is the endnote number; move past it.
							story.Start++;
						}
						if (story.Text != null)
						{
							// handle 0x20 (which is an escape character not an apparent space char) in VBA similarly
							docRoot.InnerXml += XmlTextEncoder.encode(story.Text);
						}
					}
					if (WordHelpers.IsCitrusUnmanagedBookmark(bm))
					{
						docRoot.InnerXml += "<cite>" + buildStoryTypeFlag(bm) + "<unmanaged>1</unmanaged><handle>" + bm.Name + "</handle>"
							+ XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					}
					else
					{
						docRoot.InnerXml += "<cite>" + buildStoryTypeFlag(bm) + "<handle>" + bm.Name + "</handle>" + XmlTextEncoder.encode(bm.Range.Text) + "</cite>";
					}
					storyIndexes[bm.StoryType] = bm.End;
					// The range is collapsed to the bookmark's end, so after the loop it marks
					// where the trailing text starts. Without bookmarks it stays at the start of docRng.
					story.Start = bm.End;
					story.End = story.Start;
				}
				// Sends whatever lies between the last cite's end and docRng.End.
				if (story.End < docRng.End)
				{
					story.End = docRng.End;
					if (!String.IsNullOrEmpty(story.Text))
					{
						// The Start < End check stops the loop once the range is empty.
						while (story.Text != null && story.Start < story.End && story.Text[0] == 2)
						{
							// this is the endnote number; move past it.
							story.Start++;
						}
						if (story.Text != null)
						{
							// handle 0x20 (which is an escape character not an apparent space char) in VBA similarly
							docRoot.InnerXml += XmlTextEncoder.encode(story.Text);
						}
					}
				}
			}
			catch (Exception exc)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
				throw exc;
			}
			return doc.OuterXml;
		}
		/// <summary>
		/// Builds a request holding only the modification tags and a close element.
		/// </summary>
		public string extractCloseDocumentDoc()
		{
			MinerexClientMethodLogger methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
			var doc = new XmlDocument();
			try
			{
				var xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
				doc.AppendChild(xmldecl);
				var docRoot = doc.CreateElement("doc");
				doc.AppendChild(docRoot);
				applyModifications(doc, docRoot);
				// Appended after the tags, so close is the last child of the root.
				docRoot.InnerXml += "<close/>";
			}
			catch (Exception exc)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
				throw exc;
			}
			return doc.OuterXml;
		}
		/// <summary>
		/// Splits range into segments around badRanges and adds one segment for each piece that has
		/// text and no fields. Example with range 100 to 200 and bad range (120,130): the first
		/// pass emits 100 to 120; the second pass jumps from 120 to 130 and emits 130 to 200,
		/// ending the loop. reference and index become the segment's nref and nind: the note
		/// reference position and note index, or 0 for body text.
		/// </summary>
		public List<TextSegment> addSegments(List<TextSegment> retSegments, Word.Range range, List<Tuple<int, int>> badRanges, int reference, int index)
		{
			Word.Range tempRange = range.Duplicate;
			int tempRangeStart = tempRange.Start;
			int tempRangeEnd = tempRange.End;
			int originalRangeEnd = tempRangeEnd;
			do
			{
				tempRange.Start = tempRangeStart;
				tempRange.End = originalRangeEnd;
				foreach (Tuple<int, int> t in badRanges)
				{
					// Only a bad range starting exactly at the current position is jumped over.
					if (t.Item1 == tempRangeStart)
						tempRangeStart = t.Item2;
				}
				tempRange.Start = tempRangeStart;
				tempRangeEnd = originalRangeEnd;
				foreach (Tuple<int, int> t in badRanges)
				{
					int badRangeStart = t.Item1;
					// Each hit narrows the end, so the piece stops at the earliest bad range
					// starting inside it.
					if (badRangeStart >= tempRangeStart && badRangeStart < tempRangeEnd)
						tempRangeEnd = badRangeStart;
				}
				tempRange.End = tempRangeEnd;
				tempRangeStart = tempRangeEnd;
				// A piece that still holds a field is dropped rather than sent.
				if (tempRange.Fields.Count <= 0 && tempRange.Text != null)
				{
					TextSegment ts = new TextSegment(tempRange.Start, tempRange.Text) { nref = reference, nind = index };
					// Pieces in other stories are not added to the result.
					if (tempRange.StoryType == Word.WdStoryType.wdMainTextStory ||
						tempRange.StoryType == Word.WdStoryType.wdFootnotesStory ||
						tempRange.StoryType == Word.WdStoryType.wdEndnotesStory)
					{
						ts.story = tempRange.StoryType.ToString();
						foreach (Word.Bookmark bm in tempRange.Bookmarks)
						{
							if (bm.Range.InRange(tempRange) && anyBookmarkToFind(bm))
							{
								// Named range offsets are relative to the segment start: a segment
								// at 130 and a bookmark from 140 to 160 give 10 to 30.
								NamedRange nRange = new NamedRange(bm.Name, new Minerex.AbstractDocLibrary.Range(bm.Start - tempRange.Start, bm.End - tempRange.Start, ts.Range.Text)) { Range = { ts = ts } };
								//Adding node data for the bm
								string nodeData = WordHelpers.WordVariableExists(_oDoc, bm.Name + "_NODE_DATA");
								if (!string.IsNullOrEmpty(nodeData))
								{
									Node_Data node = new Node_Data(nodeData);
									nRange.tabName = node.getTabName;
									nRange.pattern = node.getPattern;
									nRange.foundBy = node.getFoundBy;
								}
								//CommentStart contains the indices of start of the comments. 
								if (CommentStart.Count > 0)
								{
									// The comment correction runs once per paragraph of the piece.
									foreach (Word.Paragraph p in tempRange.Paragraphs)
									{
										nRange = GetUpdatedRange(nRange, p, bm);
									}
								}

								// The same NamedRange object is shared by ADoc and the segment.
								ADoc.namedRanges.Add(nRange);
								ts.namedRanges.Add(nRange);
							}
						}
						retSegments.Add(ts);
					}
				}
			} while (tempRangeEnd < originalRangeEnd);
			return retSegments;
		}

		public TextSegment AddSegment(Word.Document oDoc, Word.Range range, CancellationToken cancelToken, string operation, OfficeAppType appType)
		{
			// Indexing [0] throws when the range yields no segment.
			return extractSegments(oDoc, range, cancelToken, false, operation, appType)[0];
		}

		/// <summary>
		/// Fills ADoc with the segments and variables of the range (null: the whole document). With
		/// removeCorruptMarks, cite marks whose text no longer matches their stored data go first.
		/// </summary>
		public void extractSegmentedText(Word.Range range, bool removeCorruptMarks, CancellationToken cancelToken, string operation, OfficeAppType appType, List<string> parentList = null)
		{
			if (removeCorruptMarks)
			{
				RemoveCorruptBookmarks(_oDoc);
			}
			// A non-empty parentList makes ProcessParagraphs clip paragraphs to the range whatever
			// the operation.
			ADoc.segments = extractSegments(_oDoc, range, cancelToken, false, operation, appType, parentList != null && parentList.Count > 0);
			// Variables are read after segments, from the same document.
			ADoc.variables = extractVariables(_oDoc, cancelToken, operation);
		}

		/// <summary>
		/// True when any paragraph that overlaps the range holds the named bookmark, even if the
		/// bookmark lies outside the range itself.
		/// </summary>
		public bool IsBookmarkPresentInParagraph(Word.Range range, string bookmarkName)
		{
			bool bookmarkPresent = false;
			foreach (Word.Paragraph para in range.Paragraphs)
			{
				if (para.Range.Bookmarks.Exists(bookmarkName))
				{
					bookmarkPresent = true;
				}
			}
			return bookmarkPresent;
		}

		/// <summary>
		/// Collects the document variables that go to the service: cite data whose bookmark still
		/// exists, psych confirmation flags and the jurisdiction, plus preference flags for some
		/// operations. A null document yields an empty dictionary; errors are logged and the
		/// entries gathered so far are returned.
		/// </summary>
		private SerializableDictionary<string, string> extractVariables(Word.Document document, CancellationToken cancelToken, string Operation = null)
		{
			SerializableDictionary<string, string> vars = new SerializableDictionary<string, string>();

			if (document == null)
			{
				return vars;
			}
			// Group 1 is the bookmark name: "CITRUS_BOOKMARK12[0]" yields "CITRUS_BOOKMARK12",
			// whose existence is then checked.
			Regex regex = new Regex("((CITRUS_BOOKMARK|Psych_Cite_|CITRUS_KEYBOARD_TMP(?:_)?)\\d+)\\[.+?\\]");
			MinerexClientMethodLogger methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
			try
			{
				foreach (Word.Variable var in document.Variables)
				{
					// A cancellation returns only the variables read so far.
					if (cancelToken.IsCancellationRequested)
					{
						return vars;
					}
					Application.DoEvents();
					string varName = var.Name;
					Match m = regex.Match(varName);
					// Data for deleted bookmarks is left out, so stale entries never reach the
					// service.
					if (m.Success)
					{
						string chunk = m.Result("$1");
						if (document.Bookmarks.Exists(chunk))
						{
							vars[var.Name] = var.Value;
						}
					}
					if (var.Name.StartsWith("Psych_Cite") && var.Name.EndsWith("_IS_CONFIRMED"))
					{
						vars[var.Name] = var.Value;
					}
					if (var.Name.Equals("_CITRUS_JURISDICTION"))
					{
						vars[var.Name] = var.Value;
					}

					// Set inside the loop, so the value is written again for each variable and
					// exists only when the document has at least one variable.
					vars["CITRUS_DOC_GUID"] = Guid.NewGuid().ToString();
				}

				//Based on the operation, add Preferences to the vars list.
				if (!string.IsNullOrWhiteSpace(Operation))
					if(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.COURTLINKATLAW))
						switch (Operation.ToLower())
						{
							// Only the COURTLINKATLAW adaptation adds preference flags. Operation
							// names are compared in lowercase, so "Shepardize" also matches.
							case "shepardize":
							case "background":
								vars["SEPARATE_LINK_FOR_CITE_IN_PARENS"] = Convert.ToString(Preferences.Current.SeparateParentheticalCiteinAnalysis);
								vars["IGNORE_SIGNAL_PARENTHETICAL"] = Convert.ToString(Preferences.Current.SeparateParentheticalCiteinAnalysis);// if SeparateParentheticalCiteinAnalysis is true, the signal and parenthetical are ignored.
								break;

							case "onetouchccf":
							case "checkciteformat":
							case "onetouchtoa":
								vars["Do_Not_Format_Citation_In_Quotes"] = Convert.ToString(Preferences.Current.ExcludeCiteinQuoteFlag);
								vars["Resolve_CCF_Signals"] = Convert.ToString(Preferences.Current.IsCcfShepSignal);
								// The spacing flag follows the preference only when both the
								// document jurisdiction and the default citation format are
								// "Bluebook"; otherwise it is "False".
								if (vars.ContainsKey("_CITRUS_JURISDICTION") && vars["_CITRUS_JURISDICTION"] == "Bluebook" && Preferences.Current.DefaultCitationFormat != null && Preferences.Current.DefaultCitationFormat.HasValue && Preferences.Current.DefaultCitationFormat.Value == "Bluebook")
									vars["Do_Not_Suggest_Spacing_In_BB_Reporter"] = Convert.ToString(Preferences.Current.DoNotSuggestSpacinginBBReporter);
								else
									vars["Do_Not_Suggest_Spacing_In_BB_Reporter"] = Convert.ToString(false);
								break;

							case "permanenthyperlink":
							case "permanentsheplink":
								// The ignore flag is the inverse of the include preference.
								vars["IGNORE_SIGNAL_PARENTHETICAL"] = Convert.ToString(!Preferences.Current.IncludeSignalParentheicalInLinkToCites);
								vars["SEPARATE_LINK_FOR_CITE_IN_PARENS"] = Convert.ToString(Preferences.Current.SeparateParentheticalCiteinLinkToCite);
								vars["DO_NOT_LINK_CITE_WITHOUT_FULLDOC"] = Convert.ToString(Preferences.Current.DoNotHyperlinkCitationsWithoutFullDoc);
								vars["CREATE_LINK_ON_CASE_CITATIONS_ONLY"] = Convert.ToString(Preferences.Current.CreateLinksonCaseCitations);
								break;

							case "getciteddocs":
							case "appendciteddocs":
								vars["IGNORE_SIGNAL_PARENTHETICAL"] = Convert.ToString(!Preferences.Current.IncludeSignalParentheicalInGCD);// Inverse of IncludeSignalParentheicalInGCD
								vars["SEPARATE_LINK_FOR_CITE_IN_PARENS"] = Convert.ToString(Preferences.Current.SeparateParentheticalCiteinGCD);
								break;
						}
			}
			catch (Exception exc)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
			}
			finally
			{
				methodLogger.LogMethodExit();
			}
			return vars;
		}

		/// <summary>
		/// True for the four kinds of bookmark that become named ranges in segments.
		/// </summary>
		internal bool anyBookmarkToFind(Word.Bookmark bm)
		{
			string bName = bm.Name;
			if (WordHelpers.IsCitrusBookmark(bName) || WordHelpers.IsCitrusIgnoreBookmark(bName) ||
				WordHelpers.IsPsychBookmark(bName) || WordHelpers.IsKeyboardTempBookmark(bName))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Collects text segments from paragraphs, footnotes and endnotes, in that order. Hidden
		/// text is shown during the run and restored at the end.
		/// </summary>
		private List<TextSegment> extractSegments(Word.Document document, Word.Range range, CancellationToken cancelToken, bool ignoreCiteWithInQuotes, string operation, OfficeAppType appType, bool isParentRange = false)
		{
			MinerexClientMethodLogger methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
			List<TextSegment> retSegments = new List<TextSegment>();
			// Holds whether fields exist; getBadRanges excludes field spans only when it is true.
			// With a range, it reflects that range's fields instead of the document's.
			bool fieldsCount = false;
			if (document == null)
			{
				return retSegments;
			}
			bool tobackup = false;
			try
			{
				// Screen updates are turned off for speed and turned back on in both the success
				// and the error path.
				document.Application.ScreenUpdating = false;
				if (appType.Equals(OfficeAppType.Word))
				{
					// The user's hidden text setting is saved so it can be restored afterwards.
					tobackup = document.ActiveWindow.View.ShowHiddenText;
					document.ActiveWindow.View.ShowHiddenText = true;
				}

				// Must run before any segment is built, because GetUpdatedRange reads
				// CommentStart.
				GetCommentsInDocument(document);
				Word.Paragraphs paragraphs = document.Paragraphs;
				Word.Footnotes footNotes = document.Footnotes;

				if (document.Fields.Count > 0)
				{
					fieldsCount = true;
				}
				if (range != null)
				{
					fieldsCount = false;
					paragraphs = range.Paragraphs;
					// On that one COM error code, footNotes keeps the document's whole footnote
					// collection; any other COM error is rethrown.
					try
					{
						footNotes = range.Footnotes;
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						if (ex.ErrorCode != -2146822438)
							throw ex;
					}

					if (range.Fields.Count > 0)
					{
						fieldsCount = true;
					}
				}
				//Process Paragraphs
				ProcessParagraphs(paragraphs, document, range, retSegments, operation, ignoreCiteWithInQuotes, cancelToken, fieldsCount, isParentRange);

				//Process Footnotes
				ProcessFootnotes(paragraphs, document, range, retSegments, footNotes, cancelToken, fieldsCount);

				//Process EndNotes
				ProcessEndNotes(document, range, retSegments, cancelToken, fieldsCount);

				if (appType.Equals(OfficeAppType.Word))
				{
					document.ActiveWindow.View.ShowHiddenText = tobackup;
				}
				document.Application.ScreenUpdating = true;
			}
			catch (Exception exc)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), exc);
				if (appType.Equals(OfficeAppType.Word))
				{
					document.ActiveWindow.View.ShowHiddenText = tobackup;
				}
				document.Application.ScreenUpdating = true;
				throw;
			}
			finally
			{
				methodLogger.LogMethodExit();
			}
			return retSegments;
		}

		/// <summary>
		/// Adds endnote segments, only for whole-document runs. An endnote without bad ranges
		/// becomes one segment with its named ranges; one with fields is split by addSegments.
		/// </summary>
		private void ProcessEndNotes(Word.Document document, Word.Range range, List<TextSegment> retSegments, CancellationToken cancelToken, bool fieldsCount)
		{
			List<Tuple<int, int>> badRanges = new List<Tuple<int, int>>();
			if (!NoEndnotes && range == null)
			{
				foreach (Word.Endnote endNote in document.Endnotes)
				{
					if (cancelToken.IsCancellationRequested)
					{
						return;
					}
					Application.DoEvents();
					//No range for endnotes, so looking for empty text. Bug(520407)  Testing for "" removes the endnote reference.
					if (endNote.Range.Text != null)
					{
						// Quoted passages are not excluded here, since ignoreCiteWithInQuotes is
						// left at false.
						badRanges = getBadRanges(endNote.Range, document, fieldsCount);
						if (badRanges.Count < 1)
						{
							// A trailing space is added when the text does not end with one: "See
							// id." becomes "See id. ".
							string text = (endNote.Range.Text[endNote.Range.Text.Length - 1] != ' ') ? endNote.Range.Text + " " : endNote.Range.Text;
							// nref is the endnote's reference mark position in the main text, and
							// nind its index.
							TextSegment ts = new TextSegment(endNote.Range.Start, text) { nref = endNote.Reference.Start, nind = endNote.Index };
							ts.story = Word.WdStoryType.wdEndnotesStory.ToString();

							foreach (Word.Bookmark bm in endNote.Range.Bookmarks)
							{
								if (bm.Range.InRange(endNote.Range) && anyBookmarkToFind(bm))
								{
									// Offsets are relative to the start of the endnote text.
									NamedRange nRange = new NamedRange(bm.Name, new Minerex.AbstractDocLibrary.Range(bm.Start - endNote.Range.Start, bm.End - endNote.Range.Start, ts.Range.Text)) { Range = { ts = ts } };
									string nodeData = WordHelpers.WordVariableExists(document, bm.Name + "_NODE_DATA");
									if (!string.IsNullOrEmpty(nodeData))
									{
										Node_Data node = new Node_Data(nodeData);
										nRange.tabName = node.getTabName;
										nRange.pattern = node.getPattern;
										nRange.foundBy = node.getFoundBy;
									}
									//CommentStart contains the indices of start of the comments. 
									if (CommentStart.Count > 0)
									{
										foreach (Word.Paragraph p in endNote.Range.Paragraphs)
										{
											nRange = GetUpdatedRange(nRange, p, bm);
										}
									}
									ADoc.namedRanges.Add(nRange);
									ts.namedRanges.Add(nRange);
								}
							}
							retSegments.Add(ts);
						}
						else
						{
							addSegments(retSegments, endNote.Range, badRanges, endNote.Reference.Start, endNote.Index);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds one segment per paragraph for each story type enabled in configuration, following
		/// NextStoryRange through linked ranges of the same type. Comment, primary and first page
		/// header and footer stories are always skipped, and footnote paragraphs are left out.
		/// </summary>
		private void ProcessStories(List<TextSegment> retSegments, Word.Document document)
		{
			List<Tuple<int, int>> badRanges = new List<Tuple<int, int>>();
			foreach (Word.Range story in document.StoryRanges)
			{
				Word.WdStoryType storyType = story.StoryType;
				// The configuration value is looked up by the story type's name; any value other
				// than "false" enables the story.
				string storySetting = Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue(storyType.ToString());
				if (storyType == Word.WdStoryType.wdCommentsStory ||
					storyType == Word.WdStoryType.wdPrimaryFooterStory ||
					storyType == Word.WdStoryType.wdPrimaryHeaderStory ||
					storyType == Word.WdStoryType.wdFirstPageHeaderStory ||
					storyType == Word.WdStoryType.wdFirstPageFooterStory)
				{
					storySetting = "false";
				}
				if (storySetting.ToLower(System.Globalization.CultureInfo.CurrentCulture) != "false")
				{
					Word.Range nextStory;
					for (nextStory = document.StoryRanges[storyType]; nextStory != null; nextStory = nextStory.NextStoryRange)
					{
						foreach (Word.Paragraph para in nextStory.Paragraphs)
						{
							if (!para.Range.StoryType.Equals(Word.WdStoryType.wdFootnotesStory))
							{
								string range_text = para.Range.Text; // reading the .Text property is a slow operation optimizing
								// badRanges is never filled in this method, so every paragraph
								// that gets here is added.
								if (badRanges.Count < 1)
								{
									TextSegment ts = new TextSegment(para.Range.Start, range_text) { nref = 0, nind = 0 };
									ts.story = para.Range.StoryType.ToString();
									retSegments.Add(ts);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds footnote segments when NoFootnotes is false and either the whole document is
		/// processed or the range holds footnotes, following the same pattern as ProcessEndNotes.
		/// </summary>
		private void ProcessFootnotes(Word.Paragraphs paragraphs, Word.Document document, Word.Range range, List<TextSegment> retSegments, Word.Footnotes footNotes, CancellationToken cancelToken, bool fieldsCount)
		{
			if (!NoFootnotes)
			{
				if (range == null || (footNotes != null && footNotes.Count > 0))
				{
					List<Tuple<int, int>> badRanges;
					foreach (Word.Footnote footNote in footNotes)
					{
						if (cancelToken.IsCancellationRequested)
						{
							return;
						}
						Application.DoEvents();
						if (footNote.Range.Text != null)
						{
							// Quoted passages are not excluded in footnotes either.
							badRanges = getBadRanges(footNote.Range, document, fieldsCount);
							if (badRanges.Count < 1)
							{
								// A trailing space is added when the footnote text lacks one.
								string text = (footNote.Range.Text[footNote.Range.Text.Length - 1] != ' ') ? footNote.Range.Text + " " : footNote.Range.Text;
								// nref is the footnote's reference mark position in the body, and
								// nind its index.
								TextSegment ts = new TextSegment(footNote.Range.Start, text) { nref = footNote.Reference.Start, nind = footNote.Index };
								ts.story = Word.WdStoryType.wdFootnotesStory.ToString();

								foreach (Word.Bookmark bm in footNote.Range.Bookmarks)
								{
									if (bm.Range.InRange(footNote.Range) && anyBookmarkToFind(bm))
									{
										NamedRange nRange = new NamedRange(bm.Name, new Minerex.AbstractDocLibrary.Range(bm.Start - footNote.Range.Start, bm.End - footNote.Range.Start, ts.Range.Text)) { Range = { ts = ts } };
										//Adding node data for the bm
										string nodeData = WordHelpers.WordVariableExists(document, bm.Name + "_NODE_DATA");
										if (!string.IsNullOrEmpty(nodeData))
										{
											Node_Data node = new Node_Data(nodeData);
											nRange.tabName = node.getTabName;
											nRange.pattern = node.getPattern;
											nRange.foundBy = node.getFoundBy;
										}
										//CommentStart contains the indices of start of the citations in the comments. 
										if (CommentStart.Count > 0)
										{
											foreach (Word.Paragraph p in footNote.Range.Paragraphs)
											{
												nRange = GetUpdatedRange(nRange, p, bm);
											}
										}
										ADoc.namedRanges.Add(nRange);
										ts.namedRanges.Add(nRange);
									}
								}
								retSegments.Add(ts);
							}
							else
							{
								// Footnotes with bad ranges are split, keeping the reference
								// position and index on each piece.
								addSegments(retSegments, footNote.Range, badRanges, footNote.Reference.Start, footNote.Index);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds body segments, skipping paragraphs that the adaptation and operation exclude
		/// (tables of contents or figures, bookmarked TOA headings, heading styles) and
		/// footnote-story paragraphs. The rest are split around bad ranges, which include the parts
		/// outside the range for the listed operations.
		/// </summary>
		private void ProcessParagraphs(Word.Paragraphs paragraphs, Word.Document document, Word.Range range, List<TextSegment> retSegments, string operation, bool ignoreCiteWithInQuotes, CancellationToken cancelToken, bool fieldsCount, bool isParentRange)
		{
			List<Tuple<int, int>> badRanges = new List<Tuple<int, int>>();
			TelbenoAdaptation adaptationName = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;
			// Computed once so hasUnacceptableElements can return early when the document has
			// neither kind of table.
			bool hasToa = document.TablesOfFigures.Count > 0;
			bool hasToc = document.TablesOfContents.Count > 0;
			// Analysis operations, compared case-insensitively, that clip paragraphs to the
			// selected range.
			bool isAnalyzeProcess = !String.IsNullOrWhiteSpace(operation) && (operation.ToLower().Equals("analyzeall")
				|| operation.ToLower().Equals("analyzecompanies")
				|| operation.ToLower().Equals("analyzeorganizations")
				|| operation.ToLower().Equals("analyzelegalterms")
				|| operation.ToLower().Equals("analyzelegislationtitles")
				|| operation.ToLower().Equals("shepardize")
				|| operation.ToLower().Equals("analyzeattorney")
				|| operation.ToLower().Equals("analyzelawfirms")
				|| operation.ToLower().Equals("analyzejudges"));
			bool isGCDProcess = !String.IsNullOrWhiteSpace(operation) && operation.ToLower().Equals("getciteddocs");
			bool isAppendProcess = !String.IsNullOrWhiteSpace(operation) && operation.ToLower().Equals("appendciteddocs");
			bool isOneTouchToaProcess = !String.IsNullOrWhiteSpace(operation) && operation.Equals("onetouchtoa", StringComparison.OrdinalIgnoreCase);
			bool isOneTouchCcfProcess = !String.IsNullOrWhiteSpace(operation) && operation.Equals("onetouchccf", StringComparison.OrdinalIgnoreCase);

			bool isPermanentLinkingProcess = !String.IsNullOrWhiteSpace(operation) && operation.Equals("permanenthyperlink", StringComparison.OrdinalIgnoreCase);
			bool isPermanentSheplingProcess = !String.IsNullOrWhiteSpace(operation) && operation.Equals("permanentsheplink", StringComparison.OrdinalIgnoreCase);

			// Read once before the loop instead of once per paragraph.
			bool ignoreHeading = Preferences.Current.ExcludeCitationsInDocHeading;
			bool createLinksInToa = Preferences.Current.CreateLtcHyperlinksInToa;
			var i = 0;
			// NOTE: reading Word.Range properties is slow.  Limit the number of times reading properties if possible.
			foreach (Word.Paragraph para in paragraphs)
			{
				i++;
				// NOTE: so we can ignore hidden parts of the document
				var pRange = para.Range;
				// Hidden text is included so offsets match the document's character positions.
				pRange.TextRetrievalMode.IncludeHiddenText = true;
				if (cancelToken.IsCancellationRequested)
				{
					return;
				}
				// On really big files, the application tries to process far too fast for itself to keep up in the beginning.
				if (i % 15 == 0)
				{
					// DoEvents on every fifteenth paragraph keeps Word responsive without slowing
					// the loop much.
					Application.DoEvents();
				}
				if (pRange.Text != null)
				{
					//CITRUS_1044 - Changed for court link already company/law firm documents will not have headings and we need not have exclusions.

					if (adaptationName.Equals(TelbenoAdaptation.COURTLINK))
					{
						// COURTLINK skips only paragraphs holding the CITRUS_TOA bookmark.
						if (pRange.Bookmarks.Exists("CITRUS_TOA"))
						{
							continue;
						}
					}
					else
					{
						//CITRUS_1066:Do not suggest Citations in Headings
						if (adaptationName.Equals(TelbenoAdaptation.COURTLINKATLAW))
						{
							// Paragraphs holding any bookmark whose name starts with ACDBookmark
							// are always skipped in this adaptation.
							if (pRange.Bookmarks.Cast<Word.Bookmark>().Where(x => x.Name.StartsWith("ACDBookmark")).Any())
							{
								continue;
							}
							// Heading-style paragraphs are skipped only for one-touch TOA or CCF
							// runs when the exclude-heading preference is on.
							if ((!string.IsNullOrWhiteSpace(operation)) && (isOneTouchToaProcess || isOneTouchCcfProcess) && (ignoreHeading) && ((para.get_Style() as Microsoft.Office.Interop.Word.Style).NameLocal.Contains("Heading", StringComparison.OrdinalIgnoreCase)))
							{
								continue;
							}
							// For permanent linking with TOA links allowed, paragraphs inside
							// tables are still skipped, but CITRUS_TOA paragraphs are kept.
							if ((!string.IsNullOrWhiteSpace(operation)) && ((isPermanentLinkingProcess) || (isPermanentSheplingProcess)) && (createLinksInToa))
							{
								if (hasUnacceptableElements(pRange, document, hasToc, hasToa))
								{
									continue;
								}
							}
							else
							{
								//CITRUS_1072: Exclude From TOA option is not working
								if (hasUnacceptableElements(pRange, document, hasToc, hasToa))
								{
									continue;
								}
								if (pRange.Bookmarks.Exists("CITRUS_TOA"))
								{
									continue; // ENCL_excludeFromTOA HEADINGS: this is a workaround
								}
							}
						}
						else
						{
							// All other adaptations skip table paragraphs and CITRUS_TOA
							// paragraphs.
							if (hasUnacceptableElements(pRange, document, hasToc, hasToa))
							{
								continue;
							}
							//CITRUS_1054 Exclude From Toa Feature Not working for most of the documents work.
							if (pRange.Bookmarks.Exists("CITRUS_TOA"))
							{
								continue; // ENCL_excludeFromTOA HEADINGS: this is a workaround
							}
						}
					}

					Word.WdStoryType para_type = pRange.StoryType;

					// Footnote paragraphs are left to ProcessFootnotes.
					if (!para_type.Equals(Word.WdStoryType.wdFootnotesStory))
					{
						badRanges = getBadRanges(pRange, document, fieldsCount, ignoreCiteWithInQuotes);
						// Example: a paragraph from 100 to 300 with a selection from 150 to 250
						// gains bad ranges (100,150) and (250,300), so only 150 to 250 is sent.
						if (range != null && (isGCDProcess || isAppendProcess || isParentRange || isAnalyzeProcess || isPermanentLinkingProcess || isPermanentSheplingProcess))
						{
							badRanges = getGcdBadRanges(para, range, badRanges);
						}

						string paraText = pRange.Text;

						if (badRanges.Count < 1)
						{
							// Body segments use 0 for both the note reference and the index.
							TextSegment ts = new TextSegment(pRange.Start, paraText) { nref = 0, nind = 0 };
							ts.story = pRange.StoryType.ToString();
							foreach (Word.Bookmark bm in pRange.Bookmarks)
							{
								if (bm.Range.InRange(pRange) && anyBookmarkToFind(bm))
								{
									NamedRange nRange = new NamedRange(bm.Name, new Minerex.AbstractDocLibrary.Range(bm.Start - pRange.Start, bm.End - pRange.Start, ts.Range.Text)) { Range = { ts = ts } };
									//Adding node data for the bm
									string nodeData = WordHelpers.WordVariableExists(document, bm.Name + "_NODE_DATA");
									if (!string.IsNullOrWhiteSpace(nodeData))
									{
										Node_Data node = new Node_Data(nodeData);
										nRange.tabName = node.getTabName;
										nRange.pattern = node.getPattern;
										nRange.foundBy = node.getFoundBy;
									}
									//CommentStart contains the indices of start of the citations in the comments. 
									if (CommentStart.Count > 0)
									{
										// Only this paragraph's comments are counted for body
										// cites.
										nRange = GetUpdatedRange(nRange, para, bm);
									}
									ADoc.namedRanges.Add(nRange);
									ts.namedRanges.Add(nRange);
								}
							}
							retSegments.Add(ts);
						}
						else
						{
							// Body pieces use 0 for reference and index.
							addSegments(retSegments, pRange, badRanges, 0, 0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves a named range's offsets left for comment marks. Comments from the paragraph start
		/// up to the bookmark start reduce Start; comments inside the bookmark reduce End. Example:
		/// comments at 10 and 45 and a bookmark from 40 to 60 give one before and one inside, so 40
		/// to 60 becomes 39 to 59. If the range's text is then still longer than the bookmark's
		/// text, End is cut by the difference, e.g. by 1 for 20 against 19.
		/// </summary>
		private NamedRange GetUpdatedRange(NamedRange nRange, Word.Paragraph para, Word.Bookmark bm)
		{
			int commentsBeforeBM = 0, commentsInBM = 0;
			foreach (int commentStart in CommentStart)
			{
				// Since the bookmark lies in the paragraph, this counts comments between the
				// paragraph start and the bookmark start, inclusive.
				if (para.Range.Start <= commentStart && bm.Range.Start < para.Range.End)
				{
					if (commentStart <= bm.Range.Start)
					{
						commentsBeforeBM++;
					}
				}
				// A comment starting exactly at the bookmark start counts both before and inside.
				if (commentStart >= bm.Range.Start && commentStart < bm.Range.End)
				{
					commentsInBM++;
				}
			}
			// Subtract the comments before BM - these are the comments that are outside the BM url and which are the part of segment
			// commentsBeforeBM belong to the segment that is being process not to any BM
			nRange.Range.Start = nRange.Range.Start - commentsBeforeBM;
			// Subtract the comments in BM - these are the comments that are inside the BM url and this reflect into the end of the range
			nRange.Range.End = nRange.Range.End - commentsInBM;
			// The above changes might not be right because of field handling or deletion
			int actualRangeLengthWithoutComments = bm.Range.Text.Length;
			int currentRangeLengthWithoutComments = nRange.Range.Text.Length; // This will include comments
			// Only an excess is trimmed; a shorter range is left as it is.
			if (currentRangeLengthWithoutComments > actualRangeLengthWithoutComments)
			{
				// if there is a difference, subtract from the end of the range
				nRange.Range.End = nRange.Range.End - (currentRangeLengthWithoutComments - actualRangeLengthWithoutComments);
			}
			return nRange;
		}

		/// <summary>
		/// Same counting as the paragraph overload, bounded by an arbitrary range instead of a
		/// paragraph.
		/// </summary>
		private NamedRange GetUpdatedRange(NamedRange nRange, Word.Range range, Word.Bookmark bm)
		{
			int commentsBeforeBM = 0, commentsInBM = 0;
			foreach (int commentStart in CommentStart)
			{
				if (range.Start <= commentStart && bm.Range.Start < range.End)
				{
					if (commentStart <= bm.Range.Start)
					{
						commentsBeforeBM++;
					}
				}
				if (commentStart >= bm.Range.Start && commentStart < bm.Range.End)
				{
					commentsInBM++;
				}
			}
			// Subtract the comments before BM - these are the comments that are outside the BM url and which are the part of segment
			// commentsBeforeBM belong to the segment that is being process not to any BM
			nRange.Range.Start = nRange.Range.Start - commentsBeforeBM;
			// Subtract the comments in BM - these are the comments that are inside the BM url and this reflect into the end of the range
			nRange.Range.End = nRange.Range.End - commentsInBM;
			// The above changes might not be right because of field handling or deletion
			int actualRangeLengthWithoutComments = bm.Range.Text.Length;
			int currentRangeLengthWithoutComments = nRange.Range.Text.Length; // This will include comments
			if (currentRangeLengthWithoutComments > actualRangeLengthWithoutComments)
			{
				// if there is a difference, subtract from the end of the range
				nRange.Range.End = nRange.Range.End - (currentRangeLengthWithoutComments - actualRangeLengthWithoutComments);
			}
			return nRange;
		}

		/// <summary>
		/// Appends the parts of range outside selectedRange to badRanges, changing the list passed
		/// in, or a new list when it is null, and returns it.
		/// </summary>
		private List<Tuple<int, int>> getGcdBadRanges(Word.Range range, Word.Range selectedRange, List<Tuple<int, int>> badRanges)
		{
			if (badRanges == null)
			{
				badRanges = new List<Tuple<int, int>>();
			}
			// Text before the selection, e.g. (100,150) for a range starting at 100 and a
			// selection starting at 150.
			if (range.Start < selectedRange.Start)
			{
				badRanges.Add(new Tuple<int, int>(range.Start, selectedRange.Start));
			}
			if (range.End > selectedRange.End)
			{
				badRanges.Add(new Tuple<int, int>(selectedRange.End, range.End));
			}
			return badRanges;
		}

		/// <summary>
		/// Paragraph form of the same clipping, used by ProcessParagraphs.
		/// </summary>
		private List<Tuple<int, int>> getGcdBadRanges(Word.Paragraph para, Word.Range selectedRange, List<Tuple<int, int>> badRanges)
		{
			if (badRanges == null)
			{
				badRanges = new List<Tuple<int, int>>();
			}
			if (para.Range.Start < selectedRange.Start)
			{
				badRanges.Add(new Tuple<int, int>(para.Range.Start, selectedRange.Start));
			}
			if (para.Range.End > selectedRange.End)
			{
				badRanges.Add(new Tuple<int, int>(selectedRange.End, para.Range.End));
			}
			return badRanges;
		}

		/// <summary>
		/// Returns the spans of paragraphs treated as block quotes: at least blockQuoteIndent of
		/// left indent, at least 50 words, and more indent than both neighbors wherever a neighbor
		/// was looked up.
		/// </summary>
		private List<Tuple<int, int>> GetBlockQuoteRange(Word.Range range, Word.Document document)
		{
			List<Tuple<int, int>> blockQuotes = new List<Tuple<int, int>>();
			foreach (Word.Paragraph para in range.Paragraphs)
			{
				float lIndent = para.LeftIndent;
				//Condition 1. if the text identation is greater than 0.5. (Blockquotes have 0.5 indentation by default.)
				//Condition 2. Citations that contains 50 characters should allow otherwise continue.
				//End if(Condition 1 && Condition 2)
				if (lIndent >= blockQuoteIndent && para.Range.Words.Count >= 50)
				{
					// The number of paragraphs from the document start to this paragraph's end,
					// i.e. this paragraph's 1-based position, from which the neighbors are found.
					int nextPr = document.Range(0, para.Range.End).Paragraphs.Count;
					Word.Paragraph lstPara = null;
					Word.Paragraph nstPara = null;
					// Below Condition to Determine Start and End range for the Blockquotes
					//---------------START--------
					//Condition 1. if the index of the next paragraph is greater than 2. Because we can't completely depend upon the paragraph index to consider next paragraph.
					//Condition 2. Preceding paragraph is not null.
					//Condition 3. Subsequent paragraph is not null
					//Condition 4. if the Character/Left indentation of the preceding paragraph is less than or equal to current one.
					//Condition 5. if the Character/Left indentation of the subsequesnt paragraph is less than or equal to current one.
					//--------------END--------- 
					if (nextPr > 2) lstPara = document.Paragraphs[nextPr - 1];
					// The following paragraph is looked up only when one exists after this
					// position.
					if (document.Paragraphs.Count > nextPr) nstPara = document.Paragraphs[nextPr + 1];
					if (lstPara == null || lIndent > lstPara.LeftIndent)
					{
						if (nstPara == null || lIndent > nstPara.LeftIndent)
						{
							blockQuotes.Add(new Tuple<int, int>(para.Range.Start, para.Range.End));
						}
					}
				}
			}
			return blockQuotes;
		}

		/// <summary>
		/// Orders tuples by Item1, with null first: (5,9) comes before (7,1), and null before both.
		/// </summary>
		public virtual int intTupleComparator(Tuple<int, int> t1, Tuple<int, int> t2)
		{
			if (t1 == null)
			{
				return t2 == null ? 0 : -1;
			}
			return t2 == null ? 1 : t1.Item1.CompareTo(t2.Item1);
		}

		/// <summary>
		/// True when the range touches any table of contents or table of figures, with inclusive
		/// ends: a table ending at 500 excludes a paragraph starting at 500. A null document gives
		/// true, and when both flags are false it returns false without scanning.
		/// </summary>
		public bool hasUnacceptableElements(Word.Range range, Word.Document document, bool hasC, bool hasF)
		{
			bool excludeToc = false, excludeToa = false;
			if (document != null)
			{
				// The flags come from the caller, so the tables are not scanned when the document
				// has none.
				if (!hasC && !hasF) return false;
				int start = range.Start, end = range.End;
				foreach (Word.TableOfContents toc in document.TablesOfContents)
				{
					int tocStart = toc.Range.Start;
					int tocEnd = toc.Range.End;
					if (tocStart <= end && tocEnd >= start)
					{
						excludeToc = true;
					}
				}
				// Same inclusive overlap test as the table of contents loop above.
				excludeToa = document.TablesOfFigures.Cast<Word.TableOfFigures>().Any(tof => tof.Range.Start <= range.End && !(tof.Range.End < range.Start));
			}
			else return true;
			return excludeToa || excludeToc;
		}

		/// <summary>
		/// TextReader that escapes the five XML special characters and drops characters that XML
		/// text cannot hold. Example: "A &amp; B &lt;c&gt;" reads as "A &amp;amp; B
		/// &amp;lt;c&amp;gt;".
		/// </summary>
		public class XmlTextEncoder : TextReader
		{
			private readonly Queue<char> _buf = new Queue<char>();
			private readonly bool _filterIllegalChars;
			private readonly TextReader _source;

			/// <summary>
			/// Each entity replaces one source character.
			/// </summary>
			private static readonly Dictionary<char, string> Entities = new Dictionary<char, string>
            {
                {'\"', "&quot;"},
                {'&', "&amp;"},
                {'\'', "&apos;"},
                {'<', "&lt;"},
                {'>', "&gt;"}
            };

			/// <summary>
			/// With filterIllegalChars false, an illegal character throws ArgumentException instead
			/// of being dropped.
			/// </summary>
			public XmlTextEncoder(TextReader source, bool filterIllegalChars = true)
			{
				_source = source;
				_filterIllegalChars = filterIllegalChars;
			}

			public static string encode(string s)
			{
				// Null yields an empty string, so callers can pass Range.Text without checking it.
				if (s == null) return "";
				using (StringReader reader = new StringReader(s))
				{
					return new XmlTextEncoder(reader).ReadToEnd();
				}
			}

			public override int Peek()
			{
				populateBuffer();
				if (_buf.Count == 0) return -1;
				return _buf.Peek();
			}

			public override int Read()
			{
				populateBuffer();
				if (_buf.Count == 0) return -1;
				return _buf.Dequeue();
			}

			private void populateBuffer()
			{
				// Refills only when the buffer is empty; one source character yields zero
				// characters (dropped), one, two (surrogate pair) or up to six (an entity).
				while (_buf.Count == 0 && _source.Peek() != -1)
				{
					// read
					char ch = (char)_source.Read();

					// Escaping is checked first, so the special characters never reach the
					// illegal-character test.
					if (Entities.ContainsKey(ch))
					{
						// replace
						string encoded = Entities[ch];
						for (int k = 0; k < encoded.Length; k++)
						{
							char x = encoded[k];
							_buf.Enqueue(x);
						}
					}
					else if (('\x00' <= ch && ch <= '\x08') ||
							 (new[] { '\x0b', '\x0c' }).Contains(ch) ||
							 ('\x0e' <= ch && ch <= '\x1F') ||
							 ('\x7F' <= ch && ch <= '\x84') ||
							 ('\x86' <= ch && ch <= '\x9F') ||
							 ('\xD800' <= ch && ch <= '\xDFFF') ||
							 (new[] { '\xFFFE', '\xFFFF' }).Contains(ch))
					{
						// keep surrogate pairs, skip other illegal xml chars
						if (Char.IsHighSurrogate(ch) && _source.Peek() != -1 && Char.IsLowSurrogate((char)_source.Peek()))
						{
							// A high surrogate followed by a low surrogate is copied as a pair; a
							// lone surrogate is dropped.
							_buf.Enqueue(ch);
							_buf.Enqueue((char)_source.Read());
						}
						else if (!_filterIllegalChars)
						{
							throw new ArgumentException(String.Format("Illegal character: '{0:X}'", (int)ch));
						}
					}
					else
					{
						_buf.Enqueue(ch);
					}
				}
			}
		}

		/// <summary>
		/// Writes text over the range. When the old text ends with "id.", "Id.", "ibid." or "Ibid."
		/// and the new text does not, a period is appended unless the character right after the
		/// range is one of ",.;:". Example: "Id." followed by a space, replaced by "Foo, 1 U.S. at
		/// 3", gives "Foo, 1 U.S. at 3."; followed by a comma, no period is added.
		/// </summary>
		public static void addPeriodWhenIdIsReplaced(Word.Range rng, string text)
		{
			// The group before "id" requires a word boundary or a non-word character, so "Said."
			// does not match.
			Regex idRegex = new Regex("(\\b|\\W)(([Ii]b)?[Ii]d)\\.$");
			Word.Range tempRng = rng.Duplicate;
			if (idRegex.Match(tempRng.Text).Success && !idRegex.Match(text).Success)
			{
				// The range is widened by one character to look at what follows it.
				int originalEnd = tempRng.End + 1;
				tempRng.End += 1;
				if (originalEnd == tempRng.End)
				{
					// Last character of the widened range, i.e. the one after the original range.
					if (",.;:".IndexOf(tempRng.Text[tempRng.Text.Length - 1]) != -1)
					{
						tempRng.End -= 1;
						tempRng.Text = text;
					}
					else
					{
						// The width is restored before writing, so the following character is
						// kept.
						tempRng.End -= 1;
						tempRng.Text = text + ".";
					}
				}
			}
			else
			{
				// When the old text has no trailing "id.", or the new text keeps one, the text is
				// replaced as is.
				tempRng.Text = text;
			}
		}

		/// <summary>
		/// Orders bookmarks by reading order index, then by range start; equal values on both give
		/// 0.
		/// </summary>
		public class BmComparer : IComparer<Word.Bookmark>
		{
			public int Compare(Word.Bookmark bm, Word.Bookmark nextBm)
			{
				int readOrderBm = WordHelpers.getReadOrderIndex(bm);
				int readOrderNextBm = WordHelpers.getReadOrderIndex(nextBm);
				if (readOrderBm < readOrderNextBm)
				{
					return -1;
				}
				else if (readOrderBm > readOrderNextBm)
				{
					return 1;
				}
				else if (readOrderBm == readOrderNextBm && bm.Range.Start < nextBm.Range.Start)
				{
					return -1;
				}
				else if (readOrderBm == readOrderNextBm && bm.Range.Start > nextBm.Range.Start)
				{
					return 1;
				}
				return 0;
			}
		}
			/// <summary>Starts the request tags with the document's cite format.</summary>
		private void initializeDocumentConstants()
		{
			// A new dictionary replaces any earlier one, so tags added before this call would be
			// lost; the constructor calls it once.
			modifications = new Dictionary<string, string>();
			modifications["juris"] = new WordControl(_oDoc).documentJurisdiction;
		}

		/// <summary>
		/// Spans of the range that are not sent as text: fields (when the story has any), and quoted
		/// passages when cites inside quotes are ignored.
		/// </summary>
		private List<Tuple<int, int>> getBadRanges(Word.Range range, Word.Document document, bool fieldsCount, bool ignoreCiteWithInQuotes = false)
		{
			List<Tuple<int, int>> badRanges = new List<Tuple<int, int>>();
			if (fieldsCount)
			{
				// Each field spans from its code start to its result end, clipped to the range: a
				// field from 150 to 170 in a range from 100 to 200 gives (150,170).
				foreach (Word.Field field in range.Fields)
					badRanges.Add(new Tuple<int, int>(Math.Max(range.Start, field.Code.Start), Math.Min(range.End, field.Result.End)));
			}
			if (ignoreCiteWithInQuotes && range.Text != null)
			{
				// Matches a straight or curly double-quoted passage with no quote inside; for a
				// range starting at 100, a match at index 8 of length 10 gives (108,118).
				foreach (Match m in Regex.Matches(range.Text, "[\"\u201C][^\"\u201C\u201D]*[\"\u201D]"))
					badRanges.Add(new Tuple<int, int>(range.Start + m.Index, range.Start + m.Index + m.Length));
			}
			return badRanges;
		}

		/// <summary>
		/// Stores the serialized cite the service returned with its bookmark and, outside a check
		/// quotes run, puts the cite's current wording into the document.
		/// </summary>
		private void changeSuggestedCiteinDoc(XmlNode cite, bool isCheckQuotesRun)
		{
			string handle = cite["handle"].InnerText;
			XmlNode serialized = cite["serialized"];
			// Nothing happens when the response has no serialized data or the bookmark no longer
			// exists.
			if (serialized == null || !_oDoc.Bookmarks.Exists(handle))
				return;
			// CDATA content is taken as plain text; otherwise the inner markup is kept as written.
			string data = serialized.FirstChild is XmlCDataSection ? serialized.InnerText : serialized.InnerXml;
			// The data is stored before the text changes, so the variable holds the service's
			// latest data even in a check quotes run.
			WordControl.SetVariable(_oDoc, handle + "[0]", data);
			// Singleline lets the current string span line breaks; the captured text is
			// HTML-decoded, so "&amp;" becomes "&".
			Match current = Regex.Match(data, "<citation\\._current_string>(.*?)</citation\\._current_string>", RegexOptions.Singleline);
			if (!isCheckQuotesRun && current.Success)
				changeSuggestedCiteinDoc(new DocToolsCite { name = handle, current_string = HttpUtility.HtmlDecode(current.Result("$1")) });
		}

		/// <summary>Replaces the text of the cite's bookmark with its current wording, keeping the bookmark.</summary>
		public void changeSuggestedCiteinDoc(DocToolsCite cite)
		{
			if (string.IsNullOrEmpty(cite.current_string) || !_oDoc.Bookmarks.Exists(cite.name))
				return;
			Word.Range rng = _oDoc.Bookmarks[cite.name].Range;
			// Tags are stripped: "<i>Foo</i> v. Bar" becomes "Foo v. Bar".
			string text = Regex.Replace(cite.current_string, "<.*?>", "");
			// Unchanged text is left alone, so no needless edit is made.
			if (rng.Text == text)
				return;
			// After the assignment, rng spans the new text.
			rng.Text = text;
			object range = rng;
			// Adding a bookmark under the existing name moves it onto rng, so the bookmark covers
			// exactly the new text.
			_oDoc.Bookmarks.Add(cite.name, ref range);
		}
	}
}
