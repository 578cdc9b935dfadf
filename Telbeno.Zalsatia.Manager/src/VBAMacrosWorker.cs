/*
 * Connects Word events and user commands to the add-in's cite handling. Utility trims ranges,
 * reads and writes the _CITRUS_JURISDICTION document variable, and finds the highest numbers in
 * the add-in's bookmark names. ClipboardData remembers the last copied text and where it came
 * from, and uses that to pick Word's paste formatting. VBAMacros keeps the Word application, a
 * drag-and-drop snapshot and the selection-tracking state in static fields shared by every
 * instance, and passes selection changes to VBAMacrosWorker. It also raises static events when a
 * cite is clicked or the format changes. Cite regeneration turns the selection handler off first
 * and back on in a finally block.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Range = Microsoft.Office.Interop.Word.Range;
using System;
using System.Linq;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Helper;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Timers;
using System.Reflection;

namespace Telbeno.Zalsatia.Manager
{
    public sealed class Utility
    {
        private static readonly Lazy<Utility> _instance = new Lazy<Utility>(() => new Utility());
        public static Utility Instance { get { return _instance.Value; } }

        /// <summary>
        /// Shrinks the range in place and selects it, then returns how far its end moved. Leading
        /// and trailing separators, spaces, control characters, dashes and quotes are cut, then
        /// trailing periods. Example: ", Foo.; " spanning 92 to 100 becomes "Foo" at 94 to 97, and
        /// the method returns 3.
        /// </summary>
        public int trimRange(Microsoft.Office.Interop.Word.Range range)
        {
            int retPos = 0;

            String trimMarks = ", \u00A0;:\u000B\r\u0007\t\u000C\u0002"+ //---spaces
                               Minerex.Common.Data.PsychConstants.DASH_PACKAGE +
                               Minerex.Common.Data.PsychConstants.SINGLE_QUOTES +
                               Minerex.Common.Data.PsychConstants.DOUBLE_QUOTES;

            // Stops once the range collapses to empty text.
            while (!string.IsNullOrEmpty(range.Text) && trimMarks.IndexOf(range.Text[0]) != -1)
            {
                range.Start++;
            }

            // Leading trimming never moves the end, so the return counts only characters cut from
            // the tail.
            retPos = (range.End);

            while (!string.IsNullOrEmpty(range.Text) && trimMarks.IndexOf(range.Text[range.Text.Length - 1]) != -1)
            {
                range.End--;
            }

            // A trailing ".." always loses a character. A single trailing period is dropped unless
            // the text ends with "Id." in any case, so "Id." is kept but "Id.." becomes "Id.".
            while (!string.IsNullOrEmpty(range.Text) && ((range.Text.EndsWith("..")) || //unsure why, but it was in the original code and takes care of some aras where Ids are../..
                         (!range.Text.EndsWith("Id.",StringComparison.InvariantCultureIgnoreCase) && range.Text.EndsWith("."))))
            {
                range.End--;
            }

            retPos -= range.End;

            // Selecting moves Word's visible selection to the trimmed range.
            range.Select();
            return retPos;
        }

        /// <summary>
        /// Starts from "bluebook" and replaces it with the defaultformat value from the cite
        /// preferences. The _CITRUS_JURISDICTION document variable, when present, replaces that in
        /// turn, so the document's own value wins.
        /// </summary>
        public string getJurisdictionOfOpenDocument(Microsoft.Office.Interop.Word.Document doc, IZalsatiaAPI zalsatiaApi)
        {
            ClientMethodManager methodManager = new ClientMethodManager(MethodInfo.GetCurrentMethod(), zalsatiaApi);
            string retVal = "bluebook";
            try
            {
                String citePrefs = methodManager.CallGetCitePreferences();
                // The lazy pattern takes the first value="..." that follows defaultformat.
                Regex dformat = new Regex("defaultformat.+?value=\"(.+?)\"");

                if (dformat.Match(citePrefs).Success)
                    retVal = dformat.Match(citePrefs).Result("$1");

                foreach (Variable varItem in doc.Variables)
                {
                    // Pumps Windows messages once per variable, so other UI events can run partway
                    // through this loop.
                    System.Windows.Forms.Application.DoEvents();
                    if (varItem.Name ==  "_CITRUS_JURISDICTION")
                    {
                        retVal = varItem.Value;
                        break;
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), ex);
                // Logs, then rethrows the same exception; throw ex restarts its stack trace at
                // this line.
                throw ex;
            }
            finally
            {
                methodManager.LogMethodExit();
            }
        }

        /// <summary>
        /// Overwrites the first _CITRUS_JURISDICTION variable found, or adds one if none exists.
        /// </summary>
        public void setJurisdictionOfOpenDocument(Microsoft.Office.Interop.Word.Document doc, string juris = "Bluebook")
        {
            bool exists = false;
            
            foreach (Variable varItem in doc.Variables)
            {
                if (varItem.Name ==  "_CITRUS_JURISDICTION")
                {
                    varItem.Value = juris;
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                doc.Variables.Add("_CITRUS_JURISDICTION", juris);
            }
        }

        //this method returns the number next to the citrus bookmark with the highest number.
        public int getMaxCitrusBMNum(Microsoft.Office.Interop.Word.Document oDoc, bool isManaged = true)
        {
            // Managed mode starts at 0 and skips unmanaged bookmarks. Otherwise the start is
            // 1000000000, so the result never falls below that. Example: CITRUS_BOOKMARK3 and
            // CITRUS_BOOKMARK12 in managed mode give 12.
            int maxBMNum = isManaged ? 0 : 1000000000;
            int thisBMNum;

            foreach (Bookmark oBm in oDoc.Bookmarks)
            {
                // check managed list only
                if (isManaged)
                {
                    if (WordHelpers.IsCitrusUnmanagedBookmark(oBm.Name))
                        continue;
                }

                if (WordHelpers.IsCitrusBookmark(oBm.Name))
                {
                    // Convert.ToInt32 throws OverflowException for a digit run above int.MaxValue.
                    thisBMNum = Convert.ToInt32(Regex.Match(oBm.Name, @"CITRUS_BOOKMARK(\d+)").Result("$1"));
                    maxBMNum = Math.Max(maxBMNum, thisBMNum);
                }

            }
            return maxBMNum;

        }

        /// <summary>
        /// Returns the largest trailing number among recognised add-in bookmarks, skipping
        /// unmanaged ones, or 0 when none carries a number.
        /// </summary>
        public int getMaxBMNum(Microsoft.Office.Interop.Word.Document oDoc)
        {
            int maxBMNum = 0;
            int thisBMNum;

            // Captures the final digit run: the lazy prefix stops at the shortest match, so "X_45"
            // gives 45 and "ABC123" gives 123.
            Regex rs_num = new Regex(@".+?(?:_?)(\d+)$");
            String bm;

            foreach (Bookmark oBm in oDoc.Bookmarks)
            {
                bm = oBm.Name;
                if (WordHelpers.IsCitrusUnmanagedBookmark(bm))
                    continue;

                if (WordHelpers.IsCitrusBookmark(bm) ||
                    WordHelpers.IsCitrusIgnoreBookmark(bm) ||
                    WordHelpers.IsPsychBookmark(bm) ||
                    WordHelpers.IsKeyboardTempBookmark(bm))
                {
                    Match m = rs_num.Match(bm);
                    if (m.Success)
                    {
                        thisBMNum = Convert.ToInt32(m.Result("$1"));
                        maxBMNum = Math.Max(maxBMNum, thisBMNum);
                    }
                }
            }
            return maxBMNum;
        }

        Regex citrusBM = new Regex(@"CITRUS_BOOKMARK(\d+)");
    }

    /// <summary>
    /// One shared record of the last text the add-in noted as copied, with its source and whether
    /// it held cites. The checks compare that record with the live clipboard text.
    /// </summary>
    public sealed class ClipboardData 
    {
        private static readonly ClipboardData _instance = new ClipboardData();

        public static ClipboardData Instance { get { return _instance; } }

        private string lastText="";
        public string LastText
        {
            get
            {
                return lastText;
            }
            set
            {
                lastText = value;
            }
        }

        private string lastTextSource="";
        public string LastTextSource
        {
            get
            {
                return lastTextSource;
            }
            set
            {
                lastTextSource = value;
            }
        }

        //0-this doc
        //1-other doc
        //2-external (could still be word - from another instance)
        public enum TextSource
        {thisDoc=0,otherDoc=1,external=2};

        bool lastContainedCites = false;
        public bool LastContainedCites
        {
            get
            {
                return lastContainedCites;
            }
            set
            {
                lastContainedCites = value;
            }
        }


        private ClipboardData()
        {
        }

        /// <summary>
        /// True only while the clipboard still holds exactly LastText and that copy was flagged as
        /// holding cites. Any change to the clipboard text makes it false.
        /// </summary>
        public  bool ContainsCite()
        {
            string currentClip = Clipboard.GetText();
            
            //only return the last if the last contained a managed cite
            if (currentClip == lastText && LastContainedCites)
                return true;
            else
                return false;
        }

        public Microsoft.Office.Interop.Word.WdPasteOptions GetPasteFormatting(Microsoft.Office.Interop.Word.Application wdApp)
        {
            Microsoft.Office.Interop.Word.WdPasteOptions currentFormat;
            // LastTextSource is compared with the active document's name, so a copy noted from
            // another document with the same name counts as within-document.
            if (LastTextSource == wdApp.ActiveDocument.Name)           //check if paste within doc
            {
                currentFormat = wdApp.Options.PasteFormatWithinDocument;        //else general setting for within document paste
            }
            else
            {                                                       //else not within doc
                if (IsLastCopyFromWord())                           //check if Office copy
                    currentFormat = wdApp.Options.PasteFormatBetweenDocuments;  //within word formatting
                else                                                //else external source copy
                    currentFormat = wdApp.Options.PasteFormatFromExternalSource;    //external app formatting
            }
            return currentFormat;
        }

        /// <summary>
        /// Any clipboard text equal to LastText counts as a copy from Word, whatever its real
        /// source.
        /// </summary>
        public bool IsLastCopyFromWord()
        {
            string currentClip = Clipboard.GetText();

            //return true if its same as last text copied from any instance of Word App
            if (currentClip == lastText)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes straight to the system clipboard and leaves LastText and LastTextSource
        /// unchanged.
        /// </summary>
        public void SetText(string text)
        {
            Clipboard.SetText(text);
        }
    }


    public partial class VBAMacros
    {
        #region private variables

        /// <summary>
        /// Shared by all instances and static methods; each constructor overwrites it with its own
        /// application.
        /// </summary>
        private static Microsoft.Office.Interop.Word.Application wdApp;
        //------
        //for drag and drop
        private static Microsoft.Office.Interop.Word.Range range;
        /// <summary>
        /// _text and range snapshot the selection between RegenerateAfterDrop calls, which compares
        /// later selections against them.
        /// </summary>
        private static string _text;
        private static string citeFormat;
        //-------
        
        private static readonly Minerex.Common.Utilities.ManagedCiteWorker ManagedCiteWorker = new Minerex.Common.Utilities.ManagedCiteWorker();

        private static bool _hooksPlaced = false;
        private IZalsatiaAPI _zalsatiaApi;

        public static bool recordOn { get; set; }
        public static bool graphOn { get; set; }
        /// <summary>
        /// RegenerateAfterDrop does nothing while this is false; the drag-and-drop status helpers
        /// read and write it.
        /// </summary>
        public static bool TrackingOn = true;
        public static bool ReadLock = false;

        #endregion private variables

        #region vars

        /// <summary>
        /// Set on the first handled selection change, when lastRange is first seeded.
        /// </summary>
        private static bool selInitDone = false;
        /// <summary>
        /// These fields, down to selMarks, are passed by ref to VBAMacrosWorker on each selection
        /// event, so its updates carry over between events and instances.
        /// </summary>
        private static long LastEnd = 0L;
        private static long LastStart = 0L;
        private static Microsoft.Office.Interop.Word.WdColor lastBackgroundColor = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
        private static Microsoft.Office.Interop.Word.Range lastRange = null;
        private static String currentBMName = "";
        private static String currentText = "";
        private static List<String> selMarks = new List<String>();
        #endregion vars

        #region framework

        /// <summary>
        /// Points the shared wdApp at this document's application and clears ReadLock. The API goes
        /// to the worker only if the worker has none yet, so the first API supplied stays there.
        /// </summary>
        public VBAMacros(Microsoft.Office.Interop.Word.Document w, IZalsatiaAPI zalsatiaApi)
        {
            wdApp = w.Application;
            ReadLock = false;

            _zalsatiaApi = zalsatiaApi;
            if (VBAMacrosWorker.Instance.ZalsatiaApi == null)
            {
                VBAMacrosWorker.Instance.ZalsatiaApi = zalsatiaApi;
            }

            if (_hooksPlaced) return;

            _hooksPlaced = true;
            
        }

        /// <summary>
        /// Same as the document overload, but takes the application directly.
        /// </summary>
        public VBAMacros(Microsoft.Office.Interop.Word.Application app, IZalsatiaAPI zalsatiaApi)
        {
            wdApp = app;
            ReadLock = false;

            _zalsatiaApi = zalsatiaApi;
            if (VBAMacrosWorker.Instance.ZalsatiaApi == null)
            {
                VBAMacrosWorker.Instance.ZalsatiaApi = zalsatiaApi;
            }

            if (_hooksPlaced) return;

            _hooksPlaced = true;
            
        }



        #region public events
        public class ClickEventArgs : System.EventArgs
        {
            public Bookmark bookmark;
            public ClickEventArgs(Bookmark bm)
            {
                bookmark=bm;
            }
        }

        public class SetCiteFormatArgs : System.EventArgs
        {
            public string xmlRepresentation;
            public SetCiteFormatArgs(string xml)
            {
                xmlRepresentation=xml;
            }
        }

        public delegate void CiteClicked(object sender, ClickEventArgs e);
        public delegate void OnCiteFormatChanged(object sender, SetCiteFormatArgs e);

        /// <summary>
        /// Static events: handlers attached through any instance receive raises from every
        /// instance.
        /// </summary>
        public static event CiteClicked citeClicked;
        public static event OnCiteFormatChanged citeFormatChanged;


        #endregion public events

        #endregion framework

        /// <summary>
        /// True when any bookmark in the current selection is one of the add-in's document-tools
        /// bookmarks.
        /// </summary>
        public bool CitationDetailsEnabled()
        {
            foreach (Bookmark bm in wdApp.Selection.Bookmarks)
            {
                if (WordHelpers.IsAnyDocToolsBookmark(bm))
                    return true;
            }

            return false;
        }


        /// <summary>Makes the format the active document's cite format: kept in the document, applied, and the cite lists told.</summary>
        public void SetCiteFormat(string format)
        {
            Utility.Instance.setJurisdictionOfOpenDocument(wdApp.ActiveDocument, format);
            new CitrusHandlers(wdApp, _zalsatiaApi).SetDocumentCiteFormat(format);
            // The local copy keeps the null check and the call on the same delegate, even if a
            // handler is removed between them.
            OnCiteFormatChanged handler = citeFormatChanged;
            if (handler != null)
                handler(this, new SetCiteFormatArgs(format));
        }

        /// <summary>Pastes the copied text with its cite by paste type (see CitrusHandlers.PasteVariant); handled is true when the add-in did the paste.</summary>
        public void PasteTextAndCite(int whichType, string text, string cite, ref bool handled)
        {
            new CitrusHandlers(wdApp, _zalsatiaApi).HandlePasteZALSATIA(whichType, text, cite, ref handled);
        }

        #region misc

        #region startup

        public void DoStartupInit()
        {
        }

        #endregion startup

        #region handlers

        /// <summary>
        /// While false, HandleWindowSelectionChange returns at once; EnableSelectionHandler and
        /// DisableSelectionHandler toggle it.
        /// </summary>
        private static bool SelectionChangeHandlerEnabled = true;

        public static void EnableSelectionHandler()
        {
            EnableSelectionHandler(false);
        }

        /// <summary>
        /// Does nothing when already enabled. Otherwise it reprocesses the current selection before
        /// enabling, so tracking catches up with selection moves made while the handler was off.
        /// </summary>
        internal static void EnableSelectionHandler(bool internalCall) 
        {
            MinerexClientMethodLogger methodMngr = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
            try
            {


                if (!SelectionChangeHandlerEnabled)
                {
                    if (wdApp != null)
                    {
                        VBAMacrosWorker.Instance.processSelectionChange(wdApp.Selection, ref LastEnd, ref LastStart,
                            ref lastRange, ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor, selMarks);
                    }

                    SelectionChangeHandlerEnabled = true;
                }
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                methodMngr.LogMethodExit();
            }
        }

        public static void DisableSelectionHandler()
        {
            DisableSelectionHandler(false);
        }


        /// <summary>
        /// On the first call after enabling, resets tracking state and highlighting using an empty
        /// range at the document start, then empties selMarks. Further calls do nothing until the
        /// handler is enabled again.
        /// </summary>
        internal static void DisableSelectionHandler(bool internalCall) 
        {
            MinerexClientMethodLogger methodMngr = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());
            
            try
            {
                if (SelectionChangeHandlerEnabled)
                {
                    SelectionChangeHandlerEnabled = false;

                    if (wdApp != null)
                    {
                        VBAMacrosWorker.Instance.ResetStateOfSelectionHandlerVariablesAndClearAnyHighlighting
                        (wdApp.ActiveDocument.Range(0, 0), ref LastEnd, ref LastStart,
                            ref lastRange, ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor);
                        selMarks.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                methodMngr.LogMethodExit();
            }
        }

        #region managed cites methods

        /// <summary>
        /// Sends the active document's extracted text to the manager and applies the returned
        /// markup. Returns null without a server call when the document has no managed cites. If
        /// the reply contains &lt;NOT_CACHED&gt;, the text is extracted again with the first flag
        /// true and sent once more, and only that second reply is applied. The finally block
        /// re-enables the handler, including after the early null return; exceptions are logged and
        /// rethrown.
        /// </summary>
        public string ForceRegenerateCites()
        {
            //disable the selection change handler while these call is executing
            DisableSelectionHandler(true); 

            ClientMethodManager methodManager = new ClientMethodManager(MethodInfo.GetCurrentMethod(), _zalsatiaApi);
            try
            {
                WordAbstractDoc abstractDoc = new WordAbstractDoc(wdApp.ActiveDocument, _zalsatiaApi);
                string localStr = abstractDoc.extractCompleteText(false, false, null);
                if (!abstractDoc.hasManagedCites)
                    return null;

                string result = methodManager.CallMinerexManagerProcessDoc(localStr);

                if (result.IndexOf("<NOT_CACHED>",StringComparison.Ordinal) != -1)
                {
                    localStr = abstractDoc.extractCompleteText(true, false, null);
                    result = methodManager.CallMinerexManagerProcessDoc(localStr);
                }


                abstractDoc.applyAbstractDoc(result, false);
                

                return result;
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
                throw;
            }
            finally 
            {
                methodManager.LogMethodExit();
                EnableSelectionHandler(true);
            }
        }

        /// <summary>
        /// Both helpers work on the static TrackingOn, so a change affects every instance.
        /// </summary>
        private bool internalDragAndDropStatus()
        {
            return VBAMacros.TrackingOn;
        }
        
        private void setInternalDragAndDropStatus(bool status)
        {
            VBAMacros.TrackingOn = status;
        }
        #endregion managed cites methods

        /// <summary>
        /// Works in two steps across calls. A call records the selection's text and range unless
        /// the trimmed selection text equals the snapshot and starts at a different position; such
        /// a match counts as a drop and triggers cite regeneration. Nothing happens while tracking
        /// is off or the background toggle is on.
        /// </summary>
        public void RegenerateAfterDrop()
        {
            try
            {
                bool bgToggledOn = _zalsatiaApi.IsBackgroundToggledOn(wdApp.ActiveDocument);

                if (TrackingOn && !bgToggledOn)
                {
                    try
                    {
                        // Example: a snapshot "Smith, 1 U.S. 2" at start 100, followed by the same
                        // selected text at start 250, counts as a drop.
                        if ((_text != null) &&
                            (_text.Trim().Equals(wdApp.Selection.Text.Trim())) &&
                            (range.Start != wdApp.Selection.Range.Start))
                        {
                            IEnumerable<Bookmark> bookmarks = wdApp.Selection.Bookmarks.Cast<Bookmark>();

                            // Without a citrus bookmark in the selection, the snapshot is kept and
                            // nothing is regenerated.
                            if (!bookmarks.Any(b => WordHelpers.IsCitrusBookmark(b)))
                                return;

                            this.ForceRegenerateCites();
                        }
                        else
                        {
                            _text = wdApp.Selection.Text;
                            range = wdApp.Selection.Range;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Undoes the analysis and resets the document cite format to the preference's
        /// defaultformat, or "Bluebook". It then clears the add-in's bookmarks, document metadata,
        /// content controls and user layout.
        /// </summary>
        public void RemoveData()
        {
            MethodBase method = MethodInfo.GetCurrentMethod();
            try
            {
                string jurisToBeSet = "Bluebook";

                try
                {
                    _zalsatiaApi.UndoAnalysis(wdApp.ActiveDocument);

                    string citePrefs = string.Empty;
                    // Without a CitationFormatElement the regex sees an empty string, and
                    // "Bluebook" stays.
                    if (Preferences.Current.CitationFormatElement != null)
                    {
                        citePrefs = Preferences.Current.CitationFormatElement.ToString();
                    }

                    Regex dformat = new Regex("defaultformat.+?value=\"(.+?)\"");
                    
                    if (dformat.Match(citePrefs).Success)
                        jurisToBeSet = dformat.Match(citePrefs).Result("$1");

                    CitrusHandlers _citrusHandlers = new CitrusHandlers(wdApp, _zalsatiaApi);
                    _citrusHandlers.SetDocumentCiteFormat(jurisToBeSet);
                }
                catch (Exception ex)
                {
                    MinerexClientLoggingManager.Instance.LogException(method, ex);
                }
                // Runs even when the block above failed, using "Bluebook" unless defaultformat had
                // already been read.
                Utility.Instance.setJurisdictionOfOpenDocument(wdApp.ActiveDocument, jurisToBeSet);

                WordHelpers.clear_doctools_bookmarks(wdApp.ActiveDocument);
                WordHelpers.clear_document_metadata(wdApp.ActiveDocument);
                WordHelpers.ClearContentControls(wdApp.ActiveDocument);
                WordControl wordControl = new WordControl(wdApp.ActiveDocument);
                wordControl.RemoveUserLayout();
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(method, ex);
            }
            finally
            {
                // Only this exit-time trace line is written; there is no matching entry line.
                AddInTrace.WriteInfo(method.DeclaringType.Name + "." + method.Name.TrimStart('.'), 
                    System.Diagnostics.TraceLevel.Info);
            }
        }

        /// <summary>
        /// Only makes sure wdApp is set. When no constructor has set it, it attaches to a running
        /// Word through the COM running object table; GetActiveObject throws when none is running.
        /// </summary>
        public static void UpdatePreferences(String XMLString)
        {
            if (wdApp == null)
                wdApp = (Microsoft.Office.Interop.Word.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Word.Application");
        }

        /// <summary>
        /// Clears tracking state and highlighting at the document start, then reprocesses the
        /// current selection, so tracking follows the newly active document. Does nothing when no
        /// document is open.
        /// </summary>
        public void HandleDocumentChange()
        {
            if (wdApp.Documents.Count > 0)
            {
                VBAMacrosWorker.Instance.ResetStateOfSelectionHandlerVariablesAndClearAnyHighlighting
                        (wdApp.ActiveDocument.Range(0, 0), ref LastEnd, ref LastStart,
                            ref lastRange, ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor);

                VBAMacrosWorker.Instance.processSelectionChange(wdApp.Selection, ref LastEnd, ref LastStart, ref lastRange,
                                 ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor, selMarks);
            }
        }


        public void HandleDocumentOpen(Microsoft.Office.Interop.Word.Document doc)
        {
            // Duplicate gives a separate range, so later selection moves do not change lastRange.
            lastRange = wdApp.Selection.Range.Duplicate;
        }
        public void HandleNewDocument(Microsoft.Office.Interop.Word.Document doc)
        {
            lastRange = doc.Application.Selection.Range.Duplicate;
        }

        /// <summary>
        /// Returns at once when disabled. A selection inside a Word object the helper reports
        /// resets tracking state and stops. Otherwise lastRange is seeded once, citeClicked is
        /// raised for a collapsed caret inside a document-tools bookmark, and the selection is
        /// processed.
        /// </summary>
        public void HandleWindowSelectionChange(Microsoft.Office.Interop.Word.Selection Sel)
        {
            if (!SelectionChangeHandlerEnabled)
                return;

            if (!string.IsNullOrEmpty(WordHelpers.range_in_word_object_that_we_dont_check(Sel.Range)))
            {
                VBAMacrosWorker.Instance.ResetStateOfSelectionHandlerVariablesAndClearAnyHighlighting
                        (Sel.Range, ref LastEnd, ref LastStart,
                            ref lastRange, ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor);
                return;
            }

            if (!selInitDone)
            {
                lastRange = Sel.Range.Duplicate;
                selInitDone = true;
            }

            CiteClicked cClicked = citeClicked;

            // Both bookmark ends count: a caret at 120 in a bookmark spanning 100 to 120 fires the
            // event, and only for the first matching bookmark.
            if ((cClicked != null) && (Sel.Start == Sel.End) && (Sel.Bookmarks.Count > 0))
            {
                foreach (Bookmark bm in Sel.Bookmarks)
                {
                    if (WordHelpers.IsAnyDocToolsBookmark(bm) &&
                        (Sel.Start >= bm.Start) &&
                        (Sel.Start <= bm.End))
                    {
                        cClicked(this, new ClickEventArgs(bm));
                        break;
                    }
                }
            }

            VBAMacrosWorker.Instance.processSelectionChange(Sel, ref LastEnd, ref LastStart, ref lastRange, ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor, selMarks);
        }
        #endregion handlers
    


        #endregion misc
    }
}
