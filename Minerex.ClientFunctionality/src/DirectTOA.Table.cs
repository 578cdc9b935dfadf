using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Office.Interop.Word;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    /// <summary>
    /// The table of authorities' state and the writing of the table into the document.
    /// </summary>
    public partial class DirectTOA
    {
        private const string UserLayoutVariable = "CITRUS_USER_LAYOUT";
        private const string CustomLayoutVariable = "CITRUS_CUSTOM_USER_LAYOUT";
        private const string PageNumberLinkTarget = "toapagenumberlink";

        private IZalsatiaAPI _zalsatiaApi;
        private WordAbstractDoc _wDoc;
        private List<StoryRange> citations;
        private List<WordAbstractDoc.TOA_Entry> _toaEntries;
        private Dictionary<string, Action<Range>> _toaStyles;

        public List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> TOA_List = new List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>>();

        /// <summary>Marks the cite's text as not a cite; the cite takes the name of its ignore mark.</summary>
        private void MarkAsNotACite(DocToolsCite cite)
        {
            cite.name = new CheckCiteFormatHelpers(_oDoc).MarkAsNotACite(cite.name);
        }

        /// <summary>The cite's old mark gives way to its new boundary; its node data follows it.</summary>
        private void updateCite(string oldName, Bookmark newBookmark)
        {
            WordHelpers.DeleteMarkIfExists(_oDoc, oldName);
            new WordControl(_oDoc).renameVariable(oldName + "_NODE_DATA", newBookmark.Name + "_NODE_DATA");
            DocToolsCite cite = Cites == null ? null : Cites.Find(c => c.name == oldName);
            if (cite != null)
            {
                cite.name = newBookmark.Name;
                cite.current_string = newBookmark.Range.Text;
            }
        }

        /// <summary>A copy of the range of the cite's mark (null when the mark is gone).</summary>
        private Range get_toa_entry_start_range(string bookmarkName)
        {
            if (string.IsNullOrEmpty(bookmarkName) || !_oDoc.Bookmarks.Exists(bookmarkName))
                return null;
            return _oDoc.Bookmarks[bookmarkName].Range.Duplicate;
        }

        /// <summary>The page (or paragraph number, by preference) the cite is on.</summary>
        private string get_cite_page(DocToolsCite cite)
        {
            Range range = get_toa_entry_start_range(cite.name);
            if (range == null)
                return string.Empty;
            return _toaHelper.IncludeParagraphNumbersTag ? CalculateCitationParagraphNumber(range) : CalculateCitationPageNumber(range);
        }

        #region - User layout -

        private string loadUserLayout()
        {
            return WordHelpers.WordVariableExists(_oDoc, UserLayoutVariable);
        }

        /// <summary>Keeps the layout (base layout and user categories) in the document for the next analysis.</summary>
        private void Save_SnapShot(XmlElement toaElement)
        {
            WordControl.SetVariable(_oDoc, UserLayoutVariable, toaElement.InnerXml);
        }

        /// <summary>Keeps the headings with their entries in the user's order.</summary>
        private void Save_Custom_SnapShot(XmlElement toaElement)
        {
            WordControl.SetVariable(_oDoc, CustomLayoutVariable, toaElement.OuterXml);
        }

        /// <summary>
        /// Orders the heading's entries as the user left them (the saved custom layout); entries the
        /// layout does not hold follow, in the preference order.
        /// </summary>
        private void SortEntriesToCustomLayout(string heading, List<WordAbstractDoc.TOA_Entry> entries)
        {
            sort_category_entries(entries);
            string layout = WordHelpers.WordVariableExists(_oDoc, CustomLayoutVariable);
            if (string.IsNullOrEmpty(layout))
                return;
            XmlDocument layoutDoc = new XmlDocument();
            layoutDoc.LoadXml(layout);
            List<string> masters = new List<string>();
            foreach (XmlNode category in layoutDoc.GetElementsByTagName("user_category"))
            {
                XmlNode headingNode = category.SelectSingleNode("heading");
                if (headingNode != null && headingNode.InnerText.Equals(heading, StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (XmlNode master in category.SelectNodes("match_master/master"))
                        masters.Add(master.InnerText);
                }
            }
            List<WordAbstractDoc.TOA_Entry> ordered = entries
                .Select((entry, index) => new { entry, index, at = masters.IndexOf(Regex.Replace(entry.entry_text, "<[/iu]{1,2}>", "", RegexOptions.IgnoreCase)) })
                .OrderBy(e => e.at < 0 ? int.MaxValue : e.at).ThenBy(e => e.index)
                .Select(e => e.entry).ToList();
            entries.Clear();
            entries.AddRange(ordered);
        }

        #endregion

        #region - Writing the table (Canadian layout) -

        /// <summary>The look of the table's heading and entries, from the TOA preferences.</summary>
        private void setStyles_CA()
        {
            TOAPreferenceHelper prefs = _toaHelper;
            _toaStyles = new Dictionary<string, Action<Range>>
            {
                {
                    "Citrus TOA Heading", range =>
                    {
                        if (!string.IsNullOrEmpty(prefs.PageHeaderFont)) range.Font.Name = prefs.PageHeaderFont;
                        float size;
                        if (float.TryParse(prefs.PageHeaderFontSize, out size)) range.Font.Size = size;
                        range.Font.Bold = prefs.isHeaderBold ? 1 : 0;
                        range.Font.Italic = prefs.isHeaderItalics ? 1 : 0;
                        range.Font.AllCaps = prefs.isHeaderAllCaps ? 1 : 0;
                        range.Font.Underline = prefs.isHeaderUnderlined ? WdUnderline.wdUnderlineSingle : WdUnderline.wdUnderlineNone;
                        range.ParagraphFormat.Alignment = prefs.isHeaderCentered ? WdParagraphAlignment.wdAlignParagraphCenter : WdParagraphAlignment.wdAlignParagraphLeft;
                    }
                },
                {
                    "Citrus TOA Body", range =>
                    {
                        if (!string.IsNullOrEmpty(prefs.EntriesFont)) range.Font.Name = prefs.EntriesFont;
                        float size;
                        if (float.TryParse(prefs.EntriesFontSize, out size)) range.Font.Size = size;
                        range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
                    }
                }
            };
        }

        /// <summary>
        /// Fills the text the TOA scan sends: the main story without the table written before (its
        /// CITRUS_TOA mark), with one binder for the text before the table and one for the text after it.
        /// </summary>
        public string ReadMainStory(TelbenoDocument telbenoDocument)
        {
            Range story = _oDoc.Content;
            Range toa = WordHelpers.TOAExists(_oDoc) ? _oDoc.Bookmarks["CITRUS_TOA"].Range : _oDoc.Range(story.End, story.End);
            telbenoDocument.CustomXml = string.Empty;
            telbenoDocument.RangeOffsets.Clear();
            foreach (Range part in new[] { _oDoc.Range(story.Start, toa.Start), _oDoc.Range(toa.End, story.End) })
            {
                if (part.Start == part.End) continue;
                int offset = telbenoDocument.CustomXml.Length;
                telbenoDocument.CustomXml += part.Text;
                telbenoDocument.RangeOffsets.Add(new RangeOffsetBinder { OffsetStart = offset, OffsetEnd = telbenoDocument.CustomXml.Length, RangeStart = part.Start, RangeEnd = part.End, WordStoryType = WdStoryType.wdMainTextStory });
            }
            return telbenoDocument.CustomXml;
        }

        /// <summary>
        /// Takes out the table written before (its CITRUS_TOA mark) and puts the cursor where it
        /// stood; returns where the new table starts.
        /// </summary>
        private int remove_existing_TOA_CA()
        {
            Selection selection = _oDoc.Application.Selection;
            if (!WordHelpers.TOAExists(_oDoc))
                return selection.Start;

            Range oldToa = _oDoc.Bookmarks["CITRUS_TOA"].Range;
            int start = oldToa.Start;
            WordHelpers.DeleteMarkIfExists(_oDoc, "CITRUS_TOA");
            oldToa.Text = string.Empty;
            selection.SetRange(start, start);
            return start;
        }

        /// <summary>Writes the table's title (and the "Page" column heading when asked for) at the cursor.</summary>
        private void emit_TOA_Page_Heading_CA()
        {
            Selection selection = _oDoc.Application.Selection;
            string title = string.IsNullOrWhiteSpace(_toaHelper.HeadingTitle) ? "TABLE OF AUTHORITIES" : _toaHelper.HeadingTitle;
            WriteAtCursor(title, "Citrus TOA Heading");
            selection.TypeText("\r");
            if (_toaHelper.IncludePagesHeadinginTOA)
            {
                WriteAtCursor("\tPage", "Citrus TOA Body");
                selection.TypeText("\r");
            }
        }

        /// <summary>
        /// Writes one authority at the cursor: its text (a case name in &lt;cni&gt; tags is italic, or
        /// underlined when the document uses underline, and the comma after it is not), a tab and a
        /// link to the cite's mark whose text is later set to the cite's page. Each entry but the first
        /// starts with the paragraph mark that ends the line before it.
        /// </summary>
        private void writeToaElementAtCursorForCA(string text, string style, StoryRange element, bool useUnderline, string bookmarkName, bool isHeading, bool first)
        {
            Selection selection = _oDoc.Application.Selection;
            if (!first)
            {
                selection.TypeText("\r");
            }

            int lineStart = selection.Start;
            Match caseName = Regex.Match(text, "<cni>(.*?)</cni>");
            string plain = Regex.Replace(text, "</?cni>", string.Empty);
            WriteAtCursor(plain, style);
            if (caseName.Success)
            {
                Range nameRange = _oDoc.Range(lineStart + caseName.Index, lineStart + caseName.Index + caseName.Groups[1].Length);
                if (useUnderline)
                    nameRange.Font.Underline = WdUnderline.wdUnderlineSingle;
                else
                    nameRange.Font.Italic = 1;
            }

            if (isHeading)
                return;

            selection.TypeText("\t");
            Range anchor = _oDoc.Range(selection.Start, selection.Start);
            object address = string.Empty;
            object subAddress = bookmarkName;
            object screenTip = string.Empty;
            object textToDisplay = "0";
            object target = PageNumberLinkTarget;
            Hyperlink link = _oDoc.Hyperlinks.Add(anchor, ref address, ref subAddress, ref screenTip, ref textToDisplay, ref target);
            selection.SetRange(link.Range.End, link.Range.End);
        }

        private void WriteAtCursor(string text, string style)
        {
            Selection selection = _oDoc.Application.Selection;
            int start = selection.Start;
            selection.TypeText(text);
            Action<Range> applyStyle;
            if (_toaStyles != null && _toaStyles.TryGetValue(style, out applyStyle))
            {
                applyStyle(_oDoc.Range(start, selection.End));
            }
        }

        #endregion
    }

    public static class PageNumberExtensions
    {
        private static readonly int[] Values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        private static readonly string[] Numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        /// <summary>The page number in upper-case Roman numerals (4 gives "IV").</summary>
        public static string ArabicToRoman(this int number)
        {
            StringBuilder roman = new StringBuilder();
            for (int i = 0; i < Values.Length; i++)
            {
                while (number >= Values[i])
                {
                    roman.Append(Numerals[i]);
                    number -= Values[i];
                }
            }
            return roman.ToString();
        }
    }
}
