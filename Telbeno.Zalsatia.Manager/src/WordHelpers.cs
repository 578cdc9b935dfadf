/*
 * Static helpers for the Word add-in's marks, document variables and character formatting. Each
 * bookmark's kind is decided only by its name prefix, and the collectors, the clear_ routines and
 * the metadata cleanup all rely on those prefixes and on the variable names tied to a mark: its
 * name plus "[0]" or "_NODE_DATA", or a name ending in "_IS_CONFIRMED". CreateCitrusBookmark
 * numbers each new mark and stores its serialized cite, and the clear_ routines later remove marks
 * and their variables. A second group turns Word bold, italic and underline into inline DLSB, DLSI
 * and DLSU tags, and applies such tags back onto a range. Both directions carry a FontStyle flag
 * set forward from one character or tag to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Word;
using System.Reflection;
using System.Drawing;
using System.Text.RegularExpressions;

using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Telbeno.Zalsatia.Manager
{
    public static partial class WordHelpers
    {
        #region Public Methods

        /// <summary>
        /// Sends the cites found in the range to the manager service and returns the parent it
        /// reports, or an empty string when the reply holds an error element. The two document tags
        /// are added before extractSpecificCites runs, so they are already set when the range is
        /// extracted.
        /// </summary>
        public static string GetParentInRange(Document doc, Range rng, IZalsatiaAPI zalsatiaApi)
        {
            string output = string.Empty;
            string allCitesInRange = "";
            string processed = "";
            Regex errorRegex = new Regex(@"<error>(.+?)</error>", RegexOptions.IgnoreCase);

            WordAbstractDoc wordAbsDoc = new WordAbstractDoc(doc, zalsatiaApi, null);
            ClientMethodManager mm = new ClientMethodManager(MethodBase.GetCurrentMethod(), zalsatiaApi);
            wordAbsDoc.addDocumentTag("transient", "");
            wordAbsDoc.addDocumentTag("use_master_pattern", "");
            allCitesInRange = wordAbsDoc.extractSpecificCites(rng);

            processed = mm.CallMinerexManagerProcessDoc(allCitesInRange);


            // An <error>...</error> element anywhere in the reply, in any letter case, returns the
            // empty output here, so getParentinRangeAdoc never sees the reply.
            if (errorRegex.Match(processed).Success)
                return output;// empty string

            output = wordAbsDoc.getParentinRangeAdoc(processed);

            return output;
        }

        ///////////////////////////////////////////////////////////////
        public static List<string> GetCitrusMarksInRange(Document doc, Range rng)
        {
            // Collects CITRUS_BOOKMARK marks inside the range. For a main-story range it also
            // collects marks inside footnotes and endnotes whose references fall in the range,
            // because notes are separate stories that rng.Bookmarks does not reach.
            List<Bookmark> bmList = new List<Bookmark>();
            List<string> bmNameList = new List<string>();



            bmNameList.Clear();
            foreach (Bookmark bm in rng.Bookmarks)
            {
                if (WordHelpers.IsCitrusBookmark(bm.Name))
                    bmList.Add(bm);
            }
            if (rng.StoryType == WdStoryType.wdMainTextStory)
            {
                foreach (Endnote endnote in rng.Endnotes)
                {
                    foreach (Bookmark bm in endnote.Range.Bookmarks)
                    {
                        if (WordHelpers.IsCitrusBookmark(bm.Name))
                        {
                            bmList.Add(bm);
                        }
                    }

                }
                foreach (Footnote footnote in rng.Footnotes)
                {
                    foreach (Bookmark bm in footnote.Range.Bookmarks)
                    {
                        if (WordHelpers.IsCitrusBookmark(bm.Name))
                        {
                            bmList.Add(bm);
                        }
                    }

                }
            }
            // Sorting is done on the Bookmark objects and only then reduced to names, so the order
            // of the returned names is whatever BmComparer defines.
            WordAbstractDoc.BmComparer bmC = new WordAbstractDoc.BmComparer();

            bmList.Sort(bmC);

            foreach (Bookmark bm in bmList)
            {
                bmNameList.Add(bm.Name);
            }

            return bmNameList;
        }

        ///////////////////////////////////////////////////////////////
        public static List<string> GetDocToolsMarksInRange(Document doc, Range rng)
        {
            // Same walk as GetCitrusMarksInRange, but a mark qualifies by any of the add-in's
            // prefixes: CITRUS_BOOKMARK, Psych_Cite and CITRUS_KEYBOARD_TMP. In the range's own
            // story, CITRUS_IGNORE_BOOKMARK and Ignore_This marks qualify as well.
            List<Bookmark> bmList = new List<Bookmark>();
            List<string> bmNameList = new List<string>();

            bmNameList.Clear();
            foreach (Bookmark bm in rng.Bookmarks)
            {
                var bmName = bm.Name;
                if (WordHelpers.IsCitrusBookmark(bmName) || WordHelpers.IsPsychBookmark(bmName)
                    || WordHelpers.IsKeyboardTempBookmark(bmName) || WordHelpers.IsCitrusIgnoreBookmark(bmName))
                    bmList.Add(bm);
            }
            if (rng.StoryType == WdStoryType.wdMainTextStory)
            {
                foreach (Endnote endnote in rng.Endnotes)
                {
                    foreach (Bookmark bm in endnote.Range.Bookmarks)
                    {
                        var bmName = bm.Name;
                        if (WordHelpers.IsCitrusBookmark(bmName) || WordHelpers.IsPsychBookmark(bmName)
                            || WordHelpers.IsKeyboardTempBookmark(bmName))
                            bmList.Add(bm);
                    }

                }
                foreach (Footnote footnote in rng.Footnotes)
                {
                    foreach (Bookmark bm in footnote.Range.Bookmarks)
                    {
                        var bmName = bm.Name;
                        if (WordHelpers.IsCitrusBookmark(bmName) || WordHelpers.IsPsychBookmark(bmName)
                            || WordHelpers.IsKeyboardTempBookmark(bmName))
                            bmList.Add(bm);
                    }

                }
            }
            WordAbstractDoc.BmComparer bmC = new WordAbstractDoc.BmComparer();

            bmList.Sort(bmC);

            foreach (Bookmark bm in bmList)
            {
                bmNameList.Add(bm.Name);
            }


            return bmNameList;
        }

        public static bool IsAnyDocToolsBookmark(Bookmark bm)
        {
            return IsAnyDocToolsBookmark(bm.Name);
        }


        /// <summary>
        /// True when the name has any of the six prefix kinds the add-in uses for its marks. For
        /// example, "CITRUS_UTEMP3" passes through IsCitrusTempUnmanagedBookmark and
        /// "Psych_Cite_12" passes through IsPsychBookmark.
        /// </summary>
        public static bool IsAnyDocToolsBookmark(string name)
        {
            return IsCitrusBookmark(name) || IsPsychBookmark(name) || IsKeyboardTempBookmark(name) || IsCitrusTempBookmark(name) || IsCitrusTempUnmanagedBookmark(name) || IsCitrusIgnoreBookmark(name);
        }

        public static bool IsCitrusBookmark(Bookmark bm)
        {
            // This is a plain prefix test, so "CITRUS_BOOKMARK" alone and "CITRUS_BOOKMARK_X" both
            // count. The number after the prefix matters only to IsCitrusUnmanagedBookmark.
            return bm.Name.StartsWith("CITRUS_BOOKMARK");
        }
        public static bool IsCitrusBookmark(string bookmarkName)
        {
            return bookmarkName.StartsWith("CITRUS_BOOKMARK");
        }

        public static bool IsCitrusIgnoreBookmark(Bookmark bm)
        {
            return bm.Name.StartsWith("CITRUS_IGNORE_BOOKMARK") || bm.Name.StartsWith("Ignore_This");
        }

        public static bool IsCitrusIgnoreBookmark(string bookmarkName)
        {
            return bookmarkName.StartsWith("CITRUS_IGNORE_BOOKMARK") || bookmarkName.StartsWith("Ignore_This");
        }

        public static bool IsCitrusKeyboardTempBookmark(string bm)
        {
            return bm.StartsWith("CITRUS_KEYBOARD_TMP");
        }
        public static bool IsCitrusTempBookmark(string bm)
        {
            return bm.StartsWith("CITRUS_TEMP");
        }
        public static bool IsCitrusTempUnmanagedBookmark(string bm)
        {
            return bm.StartsWith("CITRUS_UTEMP");
        }

        public static bool IsCitrusUnmanagedBookmark(Bookmark bm)
        {
            return IsCitrusUnmanagedBookmark(bm.Name);
        }
        /// <summary>
        /// Unmanaged cite marks are CITRUS_BOOKMARK marks whose suffix is a number of at least
        /// 1000000000. "CITRUS_BOOKMARK1000000001" gives true and "CITRUS_BOOKMARK12" gives false.
        /// A suffix that is empty, is not a number or exceeds the Int32 range makes Convert.ToInt32
        /// throw; the exception is only logged and the result stays false.
        /// </summary>
        public static bool IsCitrusUnmanagedBookmark(string bm)
        {
            if (!IsCitrusBookmark(bm))
                return false;
            int length = bm.Length;
            string numberString = bm.Substring("CITRUS_BOOKMARK".Length);
            long number = 0;
            bool unmanaged = false;
            try
            {
                number = Convert.ToInt32(numberString);
                if (number >= 1000000000)
                    unmanaged = true;
            }
            catch (Exception e)
            {
                Logger.AddInTrace.WriteInfo(e.Message);
            }
            return unmanaged;
        }

        public static bool IsKeyboardTempBookmark(string bookmarkName)
        {
            return bookmarkName.StartsWith("CITRUS_KEYBOARD_TMP");
        }

        public static bool IsPsychBookmark(Bookmark bm)
        {
            return bm.Name.StartsWith("Psych_Cite");
        }

        public static bool IsPsychBookmark(string bookmarkName)
        {
            return bookmarkName.StartsWith("Psych_Cite");
        }

        /// <summary>
        /// The prefix comes from the static QUOTE_BOOKMARK_IS_CONFIRMED field. Assigning that field
        /// therefore changes which marks both this test and clear_quote_is_confirmed_bookmarks
        /// treat as confirmed quotes.
        /// </summary>
        public static bool IsQuoteUserConfirmedBookmark(string bookmarkName)
        {
            return bookmarkName.StartsWith(WordHelpers.QUOTE_BOOKMARK_IS_CONFIRMED);
        }

        /// <summary>
        /// Extension method that returns false only for ranges in the main text, footnotes or
        /// endnotes story. A null range, any other story (headers, comments, text frames and so on)
        /// and any COM error while reading StoryType all give true.
        /// </summary>
        public static bool IsWrongStoryType(this Range rng)
        {
            try
            {
                if (rng == null)
                    return true;
                else if (rng.StoryType == WdStoryType.wdMainTextStory || rng.StoryType == WdStoryType.wdFootnotesStory || rng.StoryType == WdStoryType.wdEndnotesStory)
                    return false;
                else
                    return true;
            }
            catch
            {
            }
            return true;
        }

        public static string QUOTE_BOOKMARK_IS_CONFIRMED = "QUOTE_BOOKMARK_IS_CONFIRMED";

        /// <summary>
        /// Maps a story type's enum name to its value, e.g. "wdFootnotesStory" to
        /// WdStoryType.wdFootnotesStory. Only the three stories that IsWrongStoryType accepts are
        /// present, so any other name is not found.
        /// </summary>
        public static Dictionary<string, WdStoryType> stories = new Dictionary<string, WdStoryType>()
        {
          { WdStoryType.wdMainTextStory.ToString(), WdStoryType.wdMainTextStory },
          { WdStoryType.wdFootnotesStory.ToString(), WdStoryType.wdFootnotesStory },
          { WdStoryType.wdEndnotesStory.ToString(), WdStoryType.wdEndnotesStory }
        };


        public static void SetActiveDocument(Document doc)
        {
            doc.Activate();
        }

        public static void SetSelection(Range rng)
        {
            rng.Select();
        }


        /// <summary>
        /// Tests for the CITRUS_TOA bookmark, the same mark that WordControl.ScrollToTOA looks up
        /// by name. Calling this first avoids indexing a bookmark that is not there.
        /// </summary>
        public static bool TOAExists(Document doc)
        {
            if (doc.Bookmarks.Exists("CITRUS_TOA")) return true;
            return false;
        }



        #endregion
        /// <summary>
        /// Returns the Index of the first footnote whose reference lies inside the mark's range.
        /// With none, it returns the active document's footnote count: the 1-based index of the
        /// last footnote, or 0 when the document has no footnotes.
        /// </summary>
        public static int getMyFootnote(Bookmark bm)
        {
            if (bm.Range.Footnotes.Count > 0)
                return bm.Range.Footnotes[1].Index;
            return bm.Application.ActiveDocument.Footnotes.Count;
        }

        public static int getMyEndnote(Bookmark bm)
        {
            if (bm.Range.Endnotes.Count > 0)
                return bm.Range.Endnotes[1].Index;
            return bm.Application.ActiveDocument.Endnotes.Count;
        }

        /// <summary>
        /// Returns the position where we should be reading to ascertain order. If the bookmark is in the main document, return its start.
        /// If a footnote, return the start of the footnote reference of the footnote in which the bookmark resides. 
        /// </summary>
        /// <param name="bm"></param>
        /// <returns></returns>
        public static int getReadOrderIndex(Bookmark bm)
        {
            // Marks outside the footnote and endnote stories keep their own start. For a note, the
            // note is looked up in the active document by the index that getMyFootnote or
            // getMyEndnote returns, so a cite in endnote 3 sorts where endnote 3's reference sits.
            int outInt = bm.Range.Start;

            if (bm.Range.StoryType == WdStoryType.wdFootnotesStory)
            {
                int footIndex = getMyFootnote(bm);
                outInt = bm.Range.Application.ActiveDocument.Footnotes[footIndex].Reference.Start;
            }
            else if (bm.Range.StoryType == WdStoryType.wdEndnotesStory)
            {
                int endIndex = getMyEndnote(bm);
                outInt = bm.Range.Application.ActiveDocument.Endnotes[endIndex].Reference.Start;
            }

            return outInt;
        }

        /// <summary>
        /// Removes ignore marks (CITRUS_IGNORE_BOOKMARK, Ignore_This), keyboard temp marks and the
        /// __CITRUS_CORRECTED_CITE variable. It then calls clear_psych_bookmarks, which removes
        /// every Psych_Cite mark and the CITRUS_TEMP marks, and clear_psych_variables. Names are
        /// gathered first and deleted afterwards, so the Bookmarks collection is not changed while
        /// it is being walked.
        /// </summary>
        public static void clear_all_psych_bookmarks(Document oDoc)
        {
            List<string> bmNames = new List<string>();

            foreach (Bookmark bm in oDoc.Bookmarks)
            {
                var name = bm.Name;
                if (WordHelpers.IsCitrusIgnoreBookmark(name) || WordHelpers.IsCitrusKeyboardTempBookmark(name))
                {
                    bmNames.Add(bm.Name);
                }
            }
            foreach (string todelete in bmNames)
            {
                DeleteMarkIfExists(oDoc, todelete);
            }
            // An exception from the variable pass or from the two calls below is logged and
            // swallowed. Anything not yet removed at that point stays in the document, and the
            // caller is not told.
            try
            {
                foreach (Variable variable in oDoc.Variables)
                {
                    if (variable.Name.Equals("__CITRUS_CORRECTED_CITE"))
                    {
                        variable.Delete();
                    }
                }


                clear_psych_bookmarks(oDoc);
                clear_psych_variables(oDoc);
            }
            catch (Exception e)
            {
                Logger.AddInTrace.WriteInfo(e.Message);
            }
            
        }
        /// <summary>
        /// Deletes the per-mark variables of Psych_Cite marks: names ending "[0]" (the serialized
        /// cite that CreateCitrusBookmark and loadNodeData write) or "_NODE_DATA". Other Psych_Cite
        /// variables stay. Variables are gathered first and deleted after the walk.
        /// </summary>
        private static void clear_psych_variables(Document oDoc)
        {
            List<Variable> bmS = new List<Variable>();
            foreach (Variable var in oDoc.Variables)
            {
                if (var.Name.StartsWith("Psych_Cite"))
                {
                    if (var.Name.EndsWith("_NODE_DATA") || var.Name.EndsWith("[0]"))
                    {
                        bmS.Add(var);
                    }
                }

            }
            foreach (Variable var in bmS)
            {
                var.Delete();
            }
        }

        /// <summary>
        /// Deletes content controls whose tag starts with "LN". Passing false to Delete removes the
        /// control but keeps the text it wrapped, and controls with a null Tag are skipped.
        /// </summary>
        public static void ClearContentControls(Document oDoc)
        {
            // Walks a copy of the passed document's controls.
            foreach (ContentControl contentControl in oDoc.ContentControls.Cast<ContentControl>().ToList())
            {
                if (contentControl.Tag != null && contentControl.Tag.StartsWith("LN"))
                {
                    contentControl.Delete(false);
                }
            }
        }

        /// <summary>
        /// Removes CITRUS_BOOKMARK marks and every mark starting with CITRUS_TOA, including the
        /// table-of-authorities mark that TOAExists checks. The marks' "[0]" variables are left in
        /// place.
        /// </summary>
        public static void clear_citrus_bookmarks(Document oDoc)
        {
            List<string> bmNames = new List<string>();

            foreach (Bookmark bm in oDoc.Bookmarks)
            {
                if (WordHelpers.IsCitrusBookmark(bm.Name) || bm.Name.StartsWith("CITRUS_TOA"))
                {
                    bmNames.Add(bm.Name);
                }
            }
            foreach (string todelete in bmNames)
            {
                DeleteMarkIfExists(oDoc, todelete);
            }
        }

        /// <summary>
        /// Full reset of the add-in's marks in a fixed order. Each step handles its own kinds:
        /// Psych_Cite, ignore, keyboard and temp marks; CITRUS_BOOKMARK and CITRUS_TOA marks;
        /// "_IS_CONFIRMED" and "UNDO_" variables; IGNORE_QUOTE_BOOKMARK marks; and confirmed-quote
        /// marks. Variables such as a CITRUS_BOOKMARK mark's "[0]" remain for
        /// clear_document_metadata.
        /// </summary>
        public static void clear_doctools_bookmarks(Document oDoc)
        {
            clear_all_psych_bookmarks(oDoc);
            clear_citrus_bookmarks(oDoc);
            clear_confirmed_variables(oDoc);
            ClearUndoVariables(oDoc);
            Clear_Ignore_Quote_Bookmarks(oDoc);
            clear_quote_is_confirmed_bookmarks(oDoc);
        }

        /// <summary>
        /// Deletes every variable whose name ends in "_IS_CONFIRMED", e.g.
        /// "Psych_Cite_4_IS_CONFIRMED". clear_psych_bookmarks reads these variables when told to
        /// keep confirmed cites, so that call has to come before this one.
        /// </summary>
        public static void clear_confirmed_variables(Document oDoc)
        {
            // Deletes while enumerating a copy of the Variables collection.
            foreach (Variable variable in oDoc.Variables.Cast<Variable>().ToList())
            {
                if (variable.Name.EndsWith("_IS_CONFIRMED"))
                {
                    variable.Delete();
                }
            }
        }

        /// <summary>
        /// Matches "UNDO_" anywhere in the name, not only at the start.
        /// </summary>
        private static void ClearUndoVariables(Document doc)
        {
            foreach (Variable variable in doc.Variables.Cast<Variable>().ToList())
            {
                if (variable.Name.Contains("UNDO_"))
                {
                    variable.Delete();
                }
            }
        }
        
        private static void Clear_Ignore_Quote_Bookmarks(Document doc)
        {
            // Deletes while enumerating a copied list of the bookmarks, not the live Bookmarks
            // collection.
            foreach (Bookmark bookmark in doc.Bookmarks.Cast<Bookmark>().ToList())
            {
                if (bookmark.Name.StartsWith("IGNORE_QUOTE_BOOKMARK"))
                {
                    WordHelpers.DeleteMarkIfExists(doc, bookmark.Name);
                    
                }
            }
        }


        /// <summary>
        /// Deletes Psych_Cite marks, then all CITRUS_TEMP marks. With leaveConfirmedCites set, a
        /// mark survives when the variable named after it plus "_IS_CONFIRMED" is found:
        /// "Psych_Cite_7" stays when "Psych_Cite_7_IS_CONFIRMED" exists.
        /// </summary>
        public static void clear_psych_bookmarks(Document oDoc, bool leaveConfirmedCites = false)
        {
            List<string> bmNames = new List<string>();
            foreach (var bm in oDoc.Bookmarks)
            {
                string bmName = ((Bookmark)bm).Name;
                if (WordHelpers.IsPsychBookmark(bmName))
                {
                    if (!leaveConfirmedCites || WordHelpers.WordVariableExists(oDoc, (bmName + "_IS_CONFIRMED")) == null)
                    { 
                        bmNames.Add(bmName);
                    }
                    
                }
            }
            foreach (string todelete in bmNames)
            {
                DeleteMarkIfExists(oDoc, todelete);
            }
            clear_citrus_temp_bookmarks(oDoc);

            
        }

        /// <summary>
        /// With leaveConfirmedCites set, nothing is removed at all. Otherwise every mark with the
        /// QUOTE_BOOKMARK_IS_CONFIRMED prefix is deleted.
        /// </summary>
        public static void clear_quote_is_confirmed_bookmarks(Document oDoc, bool leaveConfirmedCites = false)
        {
            List<string> bmNames = new List<string>();

            if (leaveConfirmedCites)
                return;

            foreach (Bookmark bm in oDoc.Bookmarks)
            {
                if (WordHelpers.IsQuoteUserConfirmedBookmark(bm.Name))
                {
                    bmNames.Add(bm.Name);
                }
            }

            foreach (string todelete in bmNames)
            {
                DeleteMarkIfExists(oDoc, todelete);
            }   
        }

        /// <summary>
        /// Called at the end of clear_psych_bookmarks. It removes marks starting with CITRUS_TEMP,
        /// which does not include CITRUS_UTEMP marks.
        /// </summary>
        public static void clear_citrus_temp_bookmarks(Document oDoc)
        {
            List<string> bmNames = new List<string>();
            foreach (var bm in oDoc.Bookmarks)
            {
                string bmName = ((Bookmark)bm).Name;
                if (WordHelpers.IsCitrusTempBookmark(bmName))
                {
                    bmNames.Add(bmName);
                }
            }
            foreach (string todelete in bmNames)
            {
                DeleteMarkIfExists(oDoc, todelete);
            }
        }


        /// <summary>
        /// wraps the text with dls formatting tags (DLSB, DLSI, DLSU)
        /// for each of bold, italic and underline set in the style
        /// </summary>
        /// <param name="input"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static string WrapInDLSFormatTags(string input, FontStyle style)
        {
            // Tags nest in a fixed order, bold innermost and underline outermost: "x" with
            // Bold|Underline becomes "<DLSU><DLSB>x</DLSB></DLSU>". Strikeout and other flags add
            // no tag.
            if (style == FontStyle.Regular)
            {
                return input;
            }
            if (style.HasFlag(FontStyle.Bold))
            {
                input = "<DLSB>" + input + "</DLSB>";
            }
            if (style.HasFlag(FontStyle.Italic))
            {
                input = "<DLSI>" + input + "</DLSI>";
            }
            if (style.HasFlag(FontStyle.Underline))
            {
                input = "<DLSU>" + input + "</DLSU>";
            }
            return input;

        }

        /// <summary>
        /// Builds the tag for exactly one of Bold, Italic or Underline. A combined style, any other
        /// flag and Regular all yield "".
        /// </summary>
        private static string GetDLSFormattingTag(FontStyle style, bool closing = false)
        {
            if (style == FontStyle.Regular)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<");
            if (closing)
            {
                sb.Append("/");
            }
            switch (style)
            {
                case FontStyle.Bold:
                    sb.Append("DLSB");
                    break;
                case FontStyle.Italic:
                    sb.Append("DLSI");
                    break;
                case FontStyle.Underline:
                    sb.Append("DLSU");
                    break;
                default:
                    return "";
            }
            sb.Append(">");
            return sb.ToString();
        }

        /// <summary>
        /// Extension method that reads the range one character position at a time and emits an
        /// opening or closing tag only where a style differs from the previous character. For
        /// example, "ab" with only b bold becomes "a&lt;DLSB&gt;b". A style still open after the
        /// last character gets no closing tag, and ApplyDLSFormattingToWordRange then carries that
        /// style to the end of the text.
        /// </summary>
        public static string GetDLSTextFormattedStringFromWordRange(this Range theRange)
        {
            if(string.IsNullOrEmpty(theRange.Text))
            {
                return theRange.Text;
            }
            Range currRange = theRange.Duplicate;
            string text = "";
            FontStyle currFontStyle = FontStyle.Regular;
            // Positions run from Start to End of the original range, so the output holds one text
            // piece per position, each with any tags placed before it.
            for (int i = theRange.Start; i < theRange.End; i++)
            {
                currRange.Start = i;
                currRange.End = i+1;
                string char0 = currRange.Text;
                // Bold and Italic are compared with < 0 because Word reports true as -1. The three
                // checks prepend to the same piece in this order, so a character where bold and
                // italic both begin comes out as "<DLSI><DLSB>x".
                CheckStyleAndAddTagToText(FontStyle.Bold, currRange.Bold < 0, ref currFontStyle, ref char0);
                CheckStyleAndAddTagToText(FontStyle.Italic, currRange.Italic < 0, ref currFontStyle, ref char0);
                CheckStyleAndAddTagToText(FontStyle.Underline, currRange.Underline != WdUnderline.wdUnderlineNone, ref currFontStyle, ref char0);
                text += char0;
            }
            return text;
        }

        /// <summary>
        /// Keeps currStyle in step with the characters. When a style changes, it prepends the
        /// opening or closing tag to the character's text and sets or clears that one flag; when
        /// the style is unchanged, the text is left as it is.
        /// </summary>
        private static void CheckStyleAndAddTagToText(FontStyle styleToCheckCurrStyleFor, bool styleExists, ref FontStyle currStyle, ref string textToWrap)
        {
            if (styleExists)
            {
                if (!currStyle.HasFlag(styleToCheckCurrStyleFor))
                {
                    textToWrap = GetDLSFormattingTag(styleToCheckCurrStyleFor) + textToWrap;
                }
                currStyle = (currStyle | styleToCheckCurrStyleFor);
            }
            else
            {
                if (currStyle.HasFlag(styleToCheckCurrStyleFor))
                {
                    textToWrap = GetDLSFormattingTag(styleToCheckCurrStyleFor, true) + textToWrap;
                }
                currStyle = (currStyle & ~styleToCheckCurrStyleFor);

            }
        }

        /// <summary>
        /// takes DLS formatted tags and applies Word Styles to it; all tags applied earlier will be carried forward to text later on;
        /// tags may stack up DLS formatting style and close styles if justified
        /// will erase processed text
        /// </summary>
        /// <param name="dlsFormatTaggedText"></param>
        /// <param name="wordRange"></param>
        /// <param name="currStyle"></param>
        public static void ApplyDLSFormattingToWordRange(string dlsFormatTaggedText, Range wordRange, FontStyle currStyle = FontStyle.Regular)
        {
            // Formats the range one run at a time and recurses on the rest. Example: for
            // "<DLSB>ab</DLSB>c" over positions 10..13, the first call reads the bold tag, narrows
            // the range to 10..12 and makes it bold. It then recurses on "</DLSB>c" over 12..13,
            // which clears bold and formats "c" plain, and the next call gets "" and stops.
            // Offsets count only text characters, so each character must occupy one range
            // position. DoEvents lets Word process pending messages between runs.
            System.Windows.Forms.Application.DoEvents(); 
            if (string.IsNullOrEmpty(dlsFormatTaggedText))
            {
                return;
            }
            int currEnd = wordRange.End;

            // Leading tags are consumed into currStyle, and m is the next tag in the remaining
            // text, if any.
            Match m = RemoveTagsAndUpdateStyle(ref dlsFormatTaggedText, ref currStyle);

            // A later tag ends the current run at its offset. With no later tag, the run extends
            // to the range's end and no text is left, so the next call returns at once.
            if (m.Success && m.Index > 0)
            {
                wordRange.End = wordRange.Start + m.Index;
                dlsFormatTaggedText = dlsFormatTaggedText.Substring(m.Index);//will chop till end of text
            }
            else
            {
                dlsFormatTaggedText = string.Empty;
            }
            
            // Convert.ToInt32 of the flag gives 1 or 0 for Bold and Italic.
            wordRange.Bold = Convert.ToInt32(currStyle.HasFlag(FontStyle.Bold));
            wordRange.Italic = Convert.ToInt32(currStyle.HasFlag(FontStyle.Italic));
            if (currStyle.HasFlag(FontStyle.Underline))
            {
                wordRange.Underline = WdUnderline.wdUnderlineSingle;
            }
            else
            {
                wordRange.Underline = WdUnderline.wdUnderlineNone;
            }
            // Moves the range so it starts where this run ended and ends at the original end saved
            // in currEnd.
            wordRange.Start = wordRange.End;
            wordRange.End = currEnd;

            ApplyDLSFormattingToWordRange(dlsFormatTaggedText, wordRange, currStyle);
        }
        
        /// <summary>
        /// Strips every opening and closing DLSB, DLSI and DLSU tag and leaves the text; the named
        /// groups play no part in the replacement.
        /// </summary>
        public static string RemoveAllDLSFormattingTags(this string dlsFormattedText)
        {
            return Regex.Replace(dlsFormattedText, @"(?<Bold><(?<close>/)?DLSB>)|(?<Italic><(?<close>/)?DLSI>)|(?<Underline><(?<close>/)?DLSU>)", "");
        }

        /// <summary>
        /// parses the tag text and updates formatting style;
        /// chops off preceding tag text
        /// returns match for the next tag if found
        /// </summary>
        /// <param name="dlsFormatTaggedText"></param>
        /// <param name="currStyle"></param>
        /// <returns></returns>
        public static Match RemoveTagsAndUpdateStyle(ref string dlsFormatTaggedText, ref FontStyle currStyle)
        {
            //remove tags, store length so we can chop off preceding text once done
            int processedLength = 0;
            // Only tags at index 0 are consumed, each one setting or clearing its flag before the
            // search restarts after it. For "</DLSI><DLSU>abc<DLSB>", the two leading tags clear
            // italic and set underline, the text becomes "abc<DLSB>", and the returned match is
            // the bold tag at index 3.
            Match m = Regex.Match(dlsFormatTaggedText, @"(?<Bold><(?<close>/)?DLSB>)|(?<Italic><(?<close>/)?DLSI>)|(?<Underline><(?<close>/)?DLSU>)");
            
            //check for formatting tags processing them one by one and removing from string
            while (m.Success && m.Index == 0)
            {
                //for BOLD
                if (m.Groups["Bold"].Success)
                {
                    if (!m.Groups["close"].Success)
                    {
                        currStyle = (currStyle | FontStyle.Bold);
                    }
                    else
                    {
                        currStyle = (currStyle & ~FontStyle.Bold);
                    }
                }
                //for Italic
                if (m.Groups["Italic"].Success)
                {
                    if (!m.Groups["close"].Success)
                    {
                        currStyle = (currStyle | FontStyle.Italic);
                    }
                    else
                    {
                        currStyle = (currStyle & ~FontStyle.Italic);
                    }
                }
                //for underline
                if (m.Groups["Underline"].Success)
                {
                    if (!m.Groups["close"].Success)
                    {
                        currStyle = (currStyle | FontStyle.Underline);
                    }
                    else
                    {
                        currStyle = (currStyle & ~FontStyle.Underline);
                    }
                }
                processedLength += m.Length;
                // Each new search runs on the unconsumed tail, so the returned match's Index is
                // relative to the shortened text assigned below.
                m = Regex.Match(dlsFormatTaggedText.Substring(processedLength), @"(?<Bold><(?<close>/)?DLSB>)|(?<Italic><(?<close>/)?DLSI>)|(?<Underline><(?<close>/)?DLSU>)");
            }
            dlsFormatTaggedText = dlsFormatTaggedText.Substring(processedLength);
            return m;//m may have tags and we may need that for later stuffing in text
        }


        //checks to see if the current range is in one of the NON-cited containers
        public static string range_in_word_object_that_we_dont_check(Range rangeToCheck )
        {
            
            // Returns a label for the first table of contents, table of figures or content control
            // that contains the range or lies within it, checked in that order. It returns an
            // empty string when none match, and a COM error is logged and also gives an empty
            // string.
            try
            {
                Document oDoc = rangeToCheck.Document;
                foreach ( TableOfContents toc in oDoc.TablesOfContents )
                {
                    if ( toc.Range.InRange(rangeToCheck) || rangeToCheck.InRange(toc.Range) )
                    {
                        return "Table of Contents";
                    }
                }
                foreach ( TableOfFigures tof in oDoc.TablesOfFigures )
                {
                    if ( tof.Range.InRange(rangeToCheck) || rangeToCheck.InRange(tof.Range) )
                    {
                        return "Table of Figures";
                    }
                }
                foreach ( ContentControl cc in oDoc.ContentControls )
                {
                    if ( rangeToCheck.InRange(cc.Range) || cc.Range.InRange(rangeToCheck) )
                    {
                        return "content control";
                    }

                }
            }
            catch (Exception e)
            {
                Logger.AddInTrace.WriteInfo(e.Message);
            }

            return string.Empty;
        }

            /// <summary>Value of the document variable, or null when the document has none of that name.</summary>
        public static string WordVariableExists(Document doc, string name)
        {
            // Because this returns the value rather than a bool, callers such as hasRunCCF and
            // clear_psych_bookmarks compare the result with null to learn whether the variable
            // exists.
            Variable v = doc.Variables.Cast<Variable>().FirstOrDefault(x => x.Name == name);
            return v == null ? null : v.Value;
        }

        public static void DeleteMarkIfExists(Document doc, string name)
        {
            // Checking Exists first keeps a missing name away from the indexer, so an absent mark
            // is simply skipped.
            if (doc.Bookmarks.Exists(name))
                doc.Bookmarks[name].Delete();
        }

        /// <summary>Deletes the bookmark and returns a copy of the range it covered (null when there is none).</summary>
        public static Range CopyAndDeleteMarkIfExists(Document doc, string name)
        {
            // The range is duplicated before the mark is deleted, so the caller keeps the covered
            // span after the mark is gone. SetCiteUnmanagedCitation uses that span to put a new
            // mark over the same text.
            if (!doc.Bookmarks.Exists(name))
                return null;
            Range rng = doc.Bookmarks[name].Range.Duplicate;
            DeleteMarkIfExists(doc, name);
            return rng;
        }

        /// <summary>
        /// Adds a bookmark named after the prefix and the next free number (managed cites count from 1,
        /// unmanaged ones from 1000000001) and keeps the serialized cite in the variable name + "[0]".
        /// </summary>
        public static Bookmark CreateCitrusBookmark(Document doc, string prefix, Range rng, string serializedData, bool isManaged = true)
        {
            // A prefix starting with Psych_Cite becomes "Psych_Cite_", and other prefixes are used
            // as given. Managed marks take the next number after getMaxBMNum, and unmanaged ones
            // the next after getMaxCitrusBMNum(doc, false). For example, when getMaxBMNum returns
            // 41, the prefix "CITRUS_BOOKMARK" gives "CITRUS_BOOKMARK42".
            string name = (IsPsychBookmark(prefix) ? "Psych_Cite_" : prefix)
                + ((isManaged ? Utility.Instance.getMaxBMNum(doc) : Utility.Instance.getMaxCitrusBMNum(doc, false)) + 1);
            object range = rng;
            Bookmark bm = doc.Bookmarks.Add(name, ref range);
            // A null serializedData adds the mark alone, with no "[0]" variable.
            if (serializedData != null)
                WordControl.SetVariable(doc, name + "[0]", serializedData); // a mark cleared before may have left its variable
            return bm;
        }

        /// <summary>Removes the variables the add-in keeps in the document, except the cite format.</summary>
        public static void clear_document_metadata(Document oDoc)
        {
            // Matches the add-in's variables by name: names containing CITRUS, Psych_Cite names,
            // confirmed-quote names, and any name ending "[0]" or "_NODE_DATA".
            // _CITRUS_JURISDICTION is spared so WordControl.documentJurisdiction still finds it
            // instead of using its default. Bookmarks are not touched.
            foreach (Variable v in oDoc.Variables.Cast<Variable>().ToList())
            {
                if (v.Name != "_CITRUS_JURISDICTION" && (v.Name.Contains("CITRUS") || IsPsychBookmark(v.Name) || IsQuoteUserConfirmedBookmark(v.Name) || v.Name.EndsWith("[0]") || v.Name.EndsWith("_NODE_DATA")))
                    v.Delete();
            }
        }
    }
}
