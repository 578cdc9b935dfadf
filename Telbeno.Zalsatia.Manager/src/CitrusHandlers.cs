using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;
using Minerex.Common.Data;
using System.Diagnostics;
using Action=System.Action;
using Minerex.Common.Utilities;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.ExceptionHandler;
using System.Collections;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Logger;
using Minerex.AbstractDocLibrary;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Telbeno.Zalsatia.Manager
{
    /// <summary>
    ///   Handlers for event handling and helper functions
    /// </summary>
    public partial class CitrusHandlers
    {
        private Microsoft.Office.Interop.Word.Application wdApp;
        private Microsoft.Office.Interop.Word.Document activeDoc;
        private IZalsatiaAPI _zalsatiaApi;

        private Range selRange;

        private ClipboardData clipData;
        private CitrusState state;

        //Constants for the methods in other partner projects like Telbeno.Zalsatia.Word.ZalsatiaAPI.SetDocumentCiteFormat
        private string SetDocumentCiteFormatMethodName = "Telbeno.Zalsatia.Word.ZalsatiaAPI.SetDocumentCiteFormat";

        private Stack<object> undoObjects = new Stack<object>();

        public enum PasteVariant
        {
            textAndCite = 0,
            quoteAndCite = 1,
            citeOnly = 2,
            normal = 3,
            textOnly = 4
        };

        public class CiteRefreshEventArgs : EventArgs
        {
            public Microsoft.Office.Interop.Word.Document document;
            public CiteRefreshEventArgs(Microsoft.Office.Interop.Word.Document doc) { document = doc; }
        }

        public delegate void CiteRefreshHandler(object sender, EventArgs e);
        public static event CiteRefreshHandler citeRefreshed;

        /// <summary>
        /// Constructor sets up the Word objects and other variables.
        /// </summary>
        /// <param name="app">Microsoft Word application</param>
        public CitrusHandlers(Microsoft.Office.Interop.Word.Application app, IZalsatiaAPI zalsatiaApi)
        {
            wdApp = app;
            clipData = ClipboardData.Instance;
            state = CitrusState.Instance;
            _zalsatiaApi = zalsatiaApi;

            UpdateWordState();

            SetEventHandlers();
        }

        /// <summary>
        /// This is the private method to fix citrus bookmarks that silently get removed
        /// </summary>
        /// <param name="bm">Changing bookmark.</param>
        /// <param name="text">The new text of the bookmark.</param>
        private void ReplaceBookmarkText(Bookmark bm, string text)
        {
            // The range and name are read before the text is replaced, because setting the range
            // text can drop the bookmark and they are needed to add it again.
            Range rng = bm.Range;
            string name = bm.Name;

            // Strips anything shaped like a tag, non-greedily, so "<i>Roe</i> v. Wade" becomes
            // "Roe v. Wade" rather than losing everything between the first "<" and the last ">".
            text = Regex.Replace(text, @"<.*?>", "");
            rng.Text = text;
            // Adding under the same name re-creates the bookmark over the new text.
            activeDoc.Bookmarks.Add(name, rng);
        }

        /// <summary>
        /// Format text to be a quote and prepare a new location to place the cite at the end of the text
        /// </summary>
        /// <param name="text">The text to format</param>
        /// <returns>True if the text is formatted as a block quote</returns>
        private bool FormatTextAsQuote(string text)
        {
            bool quoteAdded = false;
            // Empty text returns false with nothing written to the document.
            if (text.Length < 1)
            {
                return quoteAdded;
            }

            //See if it ends with a " or a '
            text = text.Trim();
            // Counts words by single spaces, so fifty or more space-separated pieces turn into an
            // indented, justified block quote instead of an inline quote.
            if (text.Split(' ').Length >= 50)
            {
                wdApp.Selection.TypeText("\r\n");
                wdApp.Selection.Text = text + "\r\n";
                wdApp.Selection.ParagraphFormat.LeftIndent = wdApp.InchesToPoints(0.5f);
                wdApp.Selection.ParagraphFormat.RightIndent = wdApp.InchesToPoints(0.5f);
                wdApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                wdApp.Selection.ParagraphFormat.FirstLineIndent = wdApp.InchesToPoints(0);
                // Collapses the selection to its end so the cite that follows lands after the
                // block, not over it.
                wdApp.Selection.Start = wdApp.Selection.End;
                selRange = wdApp.Selection.Range;
                quoteAdded = true;
                // Only the block quote path returns true; the caller uses that to decide whether
                // to add a closing period after the cite.
                return quoteAdded;
            }
          
            char ch = text[text.Length - 1];
            bool seenQuoteChar = false;
            // ptr walks back from the last character over any run of trailing quote characters,
            // leaving it on the last character before them.
            int ptr = text.Length - 1;
            //Get rid of the trailing " or '  or “ or ‘ or ” or ’ and close quote with  "
            if (LevHelpers.is_double_quote(ch) || LevHelpers.is_single_quote(ch))
            {
                seenQuoteChar = true;
                ptr--;
                ch = text[ptr];
            }
            // Stops at index zero, so text made only of quote characters leaves ptr at 0.
            while (ptr > 0 && (LevHelpers.is_double_quote(ch) || LevHelpers.is_single_quote(ch)))
            {
                ptr--;
                ch = text[ptr];
            }
            //If the text contains other quotes, then switch the quotes "->" and '-> '
            text = text.Replace("\"", "'");

            //See trailing character
            string punctuation = ".,?!;:";
            // ptr is still measured against the text as it was before the quote swap above; the
            // swap keeps the length, so the index still lines up.
            if (text.Substring(ptr, 1).IndexOfAny(punctuation.ToCharArray()) >= 0)
            {
                text = "\"" + text + "\" ";  //Put a space at the end
            }
            else if (seenQuoteChar)
            {
                // Puts a comma before the trailing quote run and replaces its last character with
                // a closing quote, e.g. Hello world' becomes "Hello world," which keeps any other
                // trailing quote characters.
                text = "\"" + text.Substring(0, ptr + 1) + "," + text.Substring(ptr + 1, text.Length - ptr - 2) + "\" ";  //Put a space at the end
            }
            else
            {
                text = "\"" + text + ",\" ";  //Put a space at the end
            }

            // The inline quote is written at the current selection range, and the range then
            // collapses to its end so the cite follows it.
            selRange.Text = text;
            selRange.Start = selRange.End;
            WordHelpers.SetSelection(selRange);
            return quoteAdded;
        }

        /// <summary>
        /// This is called when a document has been opened that has citations in it.
        ///   It removes stale citation bookmark variables and sets the cite format from the document's jurisdiction.
        /// </summary>
        /// <param name="doc">
        ///   The document which has been opened
        /// </param>
        public void HandleDocumentOpen(Microsoft.Office.Interop.Word.Document doc)
        {
            var methodLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            try
            {
                UpdateWordState();

                // When handlers are disabled the document is left untouched.
                if (state.HandlersDisabled)
                {
                    return;
                }

                string jurid = "";
                try
                {
                    // Remove citrus_bookmark variables that don't have a corresponding bookmark in the document
                    foreach (Microsoft.Office.Interop.Word.Variable v in doc.Variables.Cast<Microsoft.Office.Interop.Word.Variable>().ToList())
                    {
                        string vName = v.Name;
                        // Cite variables are named after their bookmark plus a three-character
                        // suffix; a variable whose bookmark is gone is deleted. Names shorter than
                        // three characters cannot reach here because the prefix alone is longer.
                        if ((vName.StartsWith("CITRUS_BOOKMARK") && !doc.Bookmarks.Exists(vName.Substring(0, vName.Length - 3))))
                        {
                            v.Delete();
                        }
                    }

                    // Runs after the cleanup, so a failure in either step is logged and the
                    // document still opens.
                    jurid = Utility.Instance.getJurisdictionOfOpenDocument(doc, _zalsatiaApi);
                    SetDocumentCiteFormat(jurid);
                }
                catch (Exception ex)
                {
                    //Log the original exception
                    MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
                }
            }
            finally
            {
                methodLogger.LogMethodExit();
            }
            return;
        }

        /// <summary>Word's own copy always runs; the handlers' view of Word is brought up to date first.</summary>
        public void HandleCopy(ref bool cancelDefault)
        {
            UpdateWordState();
            cancelDefault = false;
        }

        /// <summary>Word's own cut always runs; the handlers' view of Word is brought up to date first.</summary>
        public void HandleCut(ref bool cancelDefault)
        {
            UpdateWordState();
            cancelDefault = false;
        }

        public void HandlePaste(ref bool cancelDefault)
        {
            var methodLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            try
            {
                UpdateWordState();

                if (state.HandlersDisabled)
                {
                    cancelDefault = false;
                    return;
                }

                // Every path sets cancelDefault to false, so Word's own paste always runs from
                // here.
                if (!clipData.ContainsCite())
                {
                    cancelDefault = false;
                    return;
                }
                cancelDefault = false;
                return;
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
            finally
            {
                methodLogger.LogMethodExit();
            }
        }


        public void HandlePasteZALSATIA(int whichType, string text, string cite, ref bool cancelDefault)
        {
            var methodLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            try
            {
                string sName = string.Empty;
                UpdateWordState();

                // The normal variant only takes over the paste when the selection touches a cite
                // bookmark or the clipboard RTF holds a CITRUS_TEMP name; all other variants
                // always take it over.
                if (whichType == (int)PasteVariant.normal)
                {
                    try
                    {
                        cancelDefault = false;

                        if (WordHelpers.IsWrongStoryType(selRange))
                        {
                            cancelDefault = false;
                            return;
                        }

                        // Pasting over a cite bookmark is handled here so the bookmark is not
                        // lost.
                        foreach (Bookmark bm in selRange.Bookmarks)
                        {
                            if (WordHelpers.IsCitrusBookmark(bm))
                            {
                                cancelDefault = true;
                                break;
                            }
                        }

                        // Now that we no longer guarantee that the clipboard data contains a citation (in cases such
                        // as screen scrape, or any application that doesn't use CTDL), check whether we have a lexislink 
                        // that should be preserved in this instance.  This is done by having a bookmark named
                        // CITRUS_TEMP<n> where n is a string of digits
                        if (System.Windows.Forms.Clipboard.ContainsData(DataFormats.Rtf))
                        {
                            string str = (string)System.Windows.Forms.Clipboard.GetData(DataFormats.Rtf);
                            // Only the first CITRUS_TEMP match is kept, and its whole text, digits
                            // included, becomes the bookmark name passed to DoPaste.
                            Regex re = new Regex("CITRUS_TEMP(\\d+)");

                            Match m = re.Match(str);
                            if (m.Success)
                            {
                                cancelDefault = true;
                                sName = m.Value;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
                    }
                }
                else
                {
                    cancelDefault = true;   //Take over the pasting.
                }

                // Taking over the paste calls the overload that writes the text; cancelDefault
                // stays true so Word skips its own paste.
                if (cancelDefault)
                {
                    HandlePasteZALSATIA(whichType, text, cite, sName);
                }
            }
            finally
            {
                methodLogger.LogMethodExit();
            }
        }

        /// <summary>
        /// Do the actual pasting of the cite, quoting, text.
        /// </summary>
        /// <param name="whichType">
        /// The paste type ie: text and cite (0), quote and cite (1), cite only (2), normal (3) or text only (4).
        /// </param>
        /// <param name="text">
        /// the long text.
        /// </param>
        /// <param name="cite">
        /// the short cite.
        /// </param>
        public void HandlePasteZALSATIA(int whichType, string text, string cite, string bookmarkName = "")
        {
            var methodLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            try
            {
                UpdateWordState();

                // Get an extra char so we can skip over the citrus space we're pasting.
                Range selRangeClone = selRange.Duplicate;
                selRangeClone.Start = selRange.End;
                selRangeClone.End = selRangeClone.Start + 1;

                switch (whichType)
                {
                    case (int)PasteVariant.textAndCite:
                        selRange.Text = text + " ";
                        selRange.Start = selRange.End;
                        WordHelpers.SetSelection(selRange);
                        // The cite is written into the collapsed range so the range then covers
                        // just the cite, and that is what the bookmark is created over.
                        selRange.Text = cite;

                        WordHelpers.CreateCitrusBookmark(activeDoc, "CITRUS_BOOKMARK", selRange, null, true);
                        ProcessDoc(activeDoc);
                        break;
                    case (int)PasteVariant.quoteAndCite:
                        // The name is misleading: the flag is true only when a block quote was
                        // made.
                        bool addPeriod = FormatTextAsQuote(text);
                        selRange.ParagraphFormat.FirstLineIndent = wdApp.InchesToPoints(0);
                        selRange.Text = cite;
                        WordHelpers.CreateCitrusBookmark(activeDoc, "CITRUS_BOOKMARK", selRange, null, true);
                        // A period is added when a block quote's cite lacks one, or whenever the
                        // quoted text ended with "." or ".\"", whatever the cite ends with.
                        if ((addPeriod && !cite.EndsWith(".")) || (text.EndsWith(".") || text.EndsWith(".\"")))
                        {
                            selRange.InsertAfter(".");
                        }

                        ProcessDoc(activeDoc);
                        break;
                    case (int)PasteVariant.citeOnly:
                        selRange.Text = cite;
                        WordHelpers.CreateCitrusBookmark(activeDoc, "CITRUS_BOOKMARK", selRange, null, true);
                        ProcessDoc(activeDoc);
                        // Collapses to the start so the cite just pasted is not left selected.
                        wdApp.Selection.End = wdApp.Selection.Start;
                        break;
                    case (int)PasteVariant.normal:
                        DoPaste(text, bookmarkName);
                        break;
                    case (int)PasteVariant.textOnly:
                        selRange.Text = text;
                        selRange.Start = selRange.End;
                        WordHelpers.SetSelection(selRange);
                        break;
                }
                // Pulls the clone back to zero width so the cursor lands just before the character
                // that followed the paste; a range ending at position 1 or 0 is left as it is.
                if (selRangeClone.End > 1)
                {
                    selRangeClone.End -= 1;
                }
                selRangeClone.Select();
                selRange.Application.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
                throw ex;
            }
            finally
            {
                methodLogger.LogMethodExit();
            }
        }

        public void ProcessDoc(Microsoft.Office.Interop.Word.Document doc, bool includeSerializedData = false)
        {
            var methodLogger = new ClientMethodManager(MethodBase.GetCurrentMethod(), _zalsatiaApi);
            try
            {
                // First, try extracting as little as possible from the doc (unless includeSerializeData is true)
                WordAbstractDoc aDoc = new WordAbstractDoc(doc, _zalsatiaApi);
                string strXml = aDoc.extractCompleteText(includeSerializedData, false, null);
                // Documents with no managed cites never contact the service.
                if (!aDoc.hasManagedCites)
                {
                    return;
                }
                // This call returns null when the service call fails, so the IndexOf below then
                // throws; that is logged and rethrown.
                string result = methodLogger.CallMinerexManagerProcessDoc(strXml);

                // If the Citrus server is missing the XML from a cite, try again with nodelta (which will cause
                // the add-in to reserialize its data and send to the server).
                if (result.IndexOf("<NOT_CACHED>") != -1)
                {
                    strXml = aDoc.extractCompleteText(true, false, null);
                    result = methodLogger.CallMinerexManagerProcessDoc(strXml);
                }

                aDoc.applyAbstractDoc(result, false);

                // Check to see if we have any listeners subscribed to user-specified cite change events
                CiteRefreshHandler handler = CitrusHandlers.citeRefreshed;
                if (handler != null)
                    handler(this, new CiteRefreshEventArgs(doc));

            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
                throw;
            }
            finally
            {
                methodLogger.LogMethodExit();
            }
        }


        /// <summary>
        /// Marks the event handlers as set, unless they are already set or the handlers are disabled.
        /// </summary>
        public void SetEventHandlers()
        {
            // Only sets the flag; once set it stays set for the whole session because the state is
            // a singleton.
            if (state.EventHandlersSet || state.HandlersDisabled)
                return;
            state.EventHandlersSet = true;
        }

        /// <summary>
        /// Setup and handle the prefs for the document
        /// </summary>
        public void SetDocumentCiteFormat(string citeFormat)
        {
            MethodBase callingMethod = MethodInfo.GetCurrentMethod();
            string methodName = callingMethod.DeclaringType.Name + "." + callingMethod.Name.TrimStart('.');

            try
            {
                AddInTrace.WriteInfo(methodName, TraceLevel.Info);
                AddInTrace.WriteInfo("Calling " + SetDocumentCiteFormatMethodName + "(" + citeFormat + ")");
                // Applies the format to the active document, not to one passed in, so it relies on
                // the document being active when it is called.
                _zalsatiaApi.SetDocumentCiteFormat(citeFormat, (Microsoft.Office.Interop.Word._Document)wdApp.ActiveDocument);
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(callingMethod, ex);
                throw ex; //bubbling exception to parent that will handle in whatever manner 
            }
            finally
            {
                AddInTrace.WriteInfo(methodName, TraceLevel.Info);
                AddInTrace.WriteInfo(methodName, TraceLevel.Info);
            }
        }

        /// <summary>
        /// This method checks the selected area of text if we are already inside a citation
        /// When inside we don't allow the user to start a new citation
        /// </summary>
        private bool CanStartACitation()
        {
            bool isCitation = false;
            bool isToa = false;

            // The first matching bookmark decides; a table-of-authorities bookmark found first
            // wins over a cite bookmark later in the list.
            foreach (Bookmark bookmark in activeDoc.Application.Selection.Bookmarks)
            {
                string bkMarkName = bookmark.Name;
                if (bkMarkName == "CITRUS_TOA")
                {
                    isToa = true;
                    break;
                }
                else if (WordHelpers.IsCitrusBookmark(bkMarkName) || WordHelpers.IsCitrusTempBookmark(bkMarkName))
                {
                    isCitation = true;
                    break;
                }
            }

            if (isToa)
            {
                MessageBox.Show("The selected text is contained in a ZalsaRen® for Microsoft® Office Table of Authorities." + Environment.NewLine + "Citations within a Table of Authorities cannot be managed.", "Telbeno® for Microsoft® Office", MessageBoxButtons.OK);
                return false;
            }
            else if (isCitation)
            {
                MessageBox.Show("The selected text already contains a ZalsaRen® for Microsoft® Office citation." + Environment.NewLine + "If you want to edit the existing cite,  please select the citation and then click the Check Cite Format button.", "Telbeno® for Microsoft® Office", MessageBoxButtons.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Updates the local variables used in the handlers when indicated by an event.
        /// </summary>
        private void UpdateWordState()
        {
            // Must run at the start of every handler because the active document and selection
            // change between events.
            activeDoc = wdApp.ActiveDocument;
            selRange = wdApp.Selection.Range;
        }
            /// <summary>
        /// Plain paste of the text over the selection; a CITRUS_TEMP name found on the clipboard is
        /// put back on the pasted text so its link survives.
        /// </summary>
        private void DoPaste(string text, string bookmarkName)
        {
            selRange.Text = text;
            if (!string.IsNullOrEmpty(bookmarkName))
            {
                object rng = selRange;
                activeDoc.Bookmarks.Add(bookmarkName, ref rng);
            }
            selRange.Start = selRange.End;
            WordHelpers.SetSelection(selRange);
        }
    }
}
