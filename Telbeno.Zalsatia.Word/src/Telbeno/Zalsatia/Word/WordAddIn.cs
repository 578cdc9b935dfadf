/*
 * Implements IClient for Word and reacts to Word application events for the Telbeno tools.
 * Per-window tool state (analysis, Shepard, background markup) is read through the shared
 * OfficeWindowManager singleton. The ribbon built in CreateRibbonExtensibilityObject is
 * invalidated whenever that state or the active document changes. Startup work prepares trace
 * logging, registers the task pane collection with the window manager and deletes old temporary
 * PDFs. The close, selection and mail-merge handlers then consult window state to prompt the user,
 * cancel the operation or pass hyperlink clicks on. Failures from Word calls are mostly logged
 * through AddInTrace rather than rethrown.
 */
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Ribbon.RibbonActions;
using Telbeno.Zalsatia.TaskPaneManager;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Telbeno.Zalsatia.WordRake;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Enumerations;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Manager;

namespace Telbeno.Zalsatia.Word
{
    public sealed partial class WordAddIn : IClient
    {
        /// <summary>
        /// The same object as Ribbon, kept with its concrete type; it stays null until Office asks
        /// for the ribbon object.
        /// </summary>
        private WordRibbon _wordRibbon;
        /// <summary>
        /// Stream behind the main trace listener; once it is set, SetupLogging no longer opens a
        /// log file.
        /// </summary>
        private FileStream _objStream;
        private Stopwatch _sWatch;
        /// <summary>
        /// Created on the first qualifying selection change and bound to the document that is
        /// active at that moment; later selections, in any document, reuse this same instance.
        /// </summary>
        private VBAMacros VbaMacros;
        /// <summary>
        /// Random identifier fixed for the lifetime of this add-in object and handed to the window
        /// manager when task panes are registered.
        /// </summary>
        private readonly string m_myId = Guid.NewGuid().ToString();
        /// <summary>
        /// Documents whose window has been activated at least once. Membership decides whether
        /// WindowActivate only refreshes the ribbon or also checks for a task pane left without a
        /// tracked window.
        /// </summary>
        private readonly List<Document> m_wordDocuments = new List<Document>();

        /// <summary>
        /// Holds the same object as _wordRibbon, typed as the shared base class so ribbon helpers
        /// can invalidate controls through it.
        /// </summary>
        internal AbstractRibbon Ribbon { get; private set; }

        /// <summary>
        /// Reads the process-wide OfficeWindowManager instance on every access instead of caching
        /// it in this class.
        /// </summary>
        private OfficeWindowManager Manager
        {
            get { return OfficeWindowManager.Current; }
        }

        /// <summary>
        /// Null until CreateRibbonExtensibilityObject has run successfully.
        /// </summary>
        public WordRibbon WordRibbonProperty
        {
            get { return _wordRibbon; }
        }

        #region IClient 

        /// <summary>
        /// Gets the type of the app.
        /// </summary>
        /// <value>The type of the app.</value>
        public OfficeAppType AppType
        {
            get { return OfficeAppType.Word; }
        }

        /// <summary>
        /// Returns current office version
        /// </summary>
        public string OfficeVersion
        {
            // Reads through Globals.WordAddIn, so it only works after Initialize has stored this
            // instance there.
            get { return Globals.WordAddIn.Application.Version; }
        }

        /// <summary>
        /// Returns the VSTO wrapper for a native Word document, or null after logging if the
        /// factory call throws.
        /// </summary>
        public Microsoft.Office.Tools.Word.Document GetToolDocument(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                return Globals.Factory.GetVstoObject(doc);
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// This method setup logging mechanism
        /// </summary>
        private void SetupLogging()
        {
            // The guard stops a second call from opening another log file, but the PostSharp
            // listener further down is still set up on every call.
            if (_objStream == null)
            {
                // A missing or empty TraceLevel setting leaves AddInTrace at its current level.
                var logLevel = CommonFunctions.GetConfigValue("TraceLevel");
                if (logLevel != null && logLevel.Length > 0)
                {
                    AddInTrace.AddInTraceLevel = logLevel;
                }
                var logfilePath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderLogPath + "WordLog.txt";
                try
                {
                    // Opening the file can fail while another Word process holds it open. The
                    // fallback below runs only when the file already exists; if opening failed for
                    // some other reason, no file listener is added.
                    WriteLog(logfilePath);
                }
                catch (Exception)
                {
                    //File locked and re-write with date and time in the file name
                    if (File.Exists(logfilePath))
                    {
                        char[] chrDateFormat = { '/', ':', ' ' };
                        // Enumerable.Except is a set difference, so the separators are dropped and
                        // each remaining digit appears only once, in order of first appearance.
                        // The suffix is therefore shorter than the full timestamp whenever digits
                        // repeat.
                        var dateString = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss").Except(chrDateFormat).ToArray();
                        var index = new string(dateString);
                        // If this second file cannot be opened either, the exception propagates
                        // out of SetupLogging.
                        var logfilePath2 = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderLogPath + "WordLog_" + index + ".txt";
                        WriteLog(logfilePath2);
                    }
                }
            }
            // Convert.ToBoolean treats a null string as false and accepts "true" or "false" in any
            // letter case; any other text throws a FormatException out of this method.
            if (Convert.ToBoolean(CommonFunctions.GetConfigValue("PostSharpLoggingOn")))
            {
                CommonFunctions.GetConfigValue("PostSharpLoggingLevel");
                using (var postSharpLogStream = new TextWriterTraceListener(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderLogPath + "WordPostSharpLog.txt"))
                {
                    // Only events of Error severity reach the PostSharp log file.
                    postSharpLogStream.Filter = new EventTypeFilter(SourceLevels.Error);
                    Trace.Listeners.Add(postSharpLogStream);
                }
                // Flushes every listener after each write, so log lines reach the disk even if
                // Word ends abruptly.
                Trace.AutoFlush = true;
            }
        }

        /// <summary>
        /// This method write log message
        /// </summary>
        /// <param name="logfileName">The log file path.</param>
        private void WriteLog(string logfileName)
        {
            // FileMode.Append creates the file when it is missing and writes at its end, so
            // entries from earlier sessions are kept.
            _objStream = new FileStream(logfileName, FileMode.Append, FileAccess.Write);
            var listener = new TextWriterTraceListener(_objStream);
            Trace.Listeners.Add(listener);
            Trace.AutoFlush = true;
            // The load timestamp uses a 12-hour clock and includes milliseconds.
            AddInTrace.WriteInfo("ZALSATIA started loading on " + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff"));
            AddInTrace.WriteInfo("Word Add-in Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version + " loaded.");
        }

        /// <summary>
        /// Mails the merge before event.
        /// </summary>
        /// <param name="Doc">The document.</param>
        /// <param name="StartRecord">The start record.</param>
        /// <param name="EndRecord">The end record.</param>
        /// <param name="Cancel">if set to <c>true</c> [cancel].</param>
        private void MailMergeBeforeEvent(Document Doc, int StartRecord, int EndRecord, ref bool Cancel)
        {
            try
            {
                // Looks up the tool window that tracks this document's active window; when there
                // is none, the merge goes ahead untouched.
                var officeWindow = Manager.HaveOfficeWindowUsingDocument(Doc.ActiveWindow, true);
                if (officeWindow != null)
                {
                    // Any one of the three active tool states is enough to block the merge.
                    if (officeWindow.IsBackgroundClicked || officeWindow.IsCitedCasesPressed || officeWindow.IsShepardPressed)
                    {
                        var dialogResult = System.Windows.Forms.MessageBox.Show("To complete a Mail Merge, you should not be using any Telbeno® for Microsoft® Office tools. To turn off any tools you might be using, close this message box and make sure any buttons on the Telbeno® for Microsoft® Office ribbon are toggled off. Once you do this, try Mail Merge again.", "Telbeno® for Microsoft® Office");
                        // The box has only an OK button; both results are checked so that the
                        // merge is cancelled however the message is dismissed.
                        if (dialogResult == System.Windows.Forms.DialogResult.OK || dialogResult == System.Windows.Forms.DialogResult.Cancel)
                        {
                            Cancel = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // After a failure, Cancel keeps its incoming value, so the merge proceeds.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This method loads all custom pane for a word iterations
        /// </summary>
        private void InitialiseCustomTaskPanes()
        {
            // Registers the task pane collection with the shared window manager under this
            // add-in's id. It must run after CustomTaskPanes has been created during Initialize.
            OfficeWindowManager.Current.Init(CustomTaskPanes, this, m_myId);
        }

        /// <summary>
        /// This method handles the word window activate event 
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="wn">The word window.</param>
        private void ApplicationWindowActivate(Microsoft.Office.Interop.Word.Document doc, Microsoft.Office.Interop.Word.Window wn)
        {
            // A document that has already been seen only needs its ribbon buttons refreshed.
            if (m_wordDocuments.Contains(doc))
            {
                Ribbon.Invalidate(); // required to enable / disable ribbon buttons when entering a document.
            }
            else
            {
                if (!m_wordDocuments.Contains(doc))
                {
                    // This is the document's first activation; recording it sends later
                    // activations down the short path above.
                    AddInTrace.WriteInfo("Application_WindowActivate - New document " + doc.Name + " is opened");
                    m_wordDocuments.Add(doc);
                    Ribbon.Invalidate();
                    try
                    {
                        // The stale-pane check is skipped when Word reports the version string
                        // "12.0".
                        if (Globals.WordAddIn.Application.Version != "12.0")
                        {
                            // Looks for a task pane already attached to this document's active
                            // window.
                            var tempPane = CustomTaskPanes.FirstOrDefault(pane => pane.Window != null && pane.Window == doc.ActiveWindow);
                            if (tempPane != null)
                            {
                                // A pane whose window the manager tracks is kept; a pane whose
                                // window the manager does not know is removed.
                                var officeWindow = Manager.HaveOfficeWindow(doc.ActiveWindow);
                                if (officeWindow != null)
                                {
                                    // Indicating that the taskpanes exists for current Word-window instance
                                    return;
                                }
                                else
                                {
                                    // Remove taskpane that exists for the document
                                    CustomTaskPanes.Remove(tempPane);
                                    AddInTrace.WriteError("Invalid pane removed from the document, " + doc.Name);
                                }
                            }
                        }
                    }
                    catch (COMException comExc)
                    {
                        // Only COM failures are caught here; any other exception leaves the
                        // handler.
                        AddInTrace.WriteException(comExc);
                    }
                }
            }
        }

        /// <summary>
        /// if ZALSATIA opens a new document that needs to be saved and the document hasn't been closed yet a leave alert message must be fired.
        /// If a sequence of a new document opening is using the Save button of the ZALSATIA pane the IRMA analysis should tirgger a custom leave alert messagebox.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cancel"></param>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        private void ApplicationDocumentBeforeClose(Microsoft.Office.Interop.Word.Document doc, ref bool cancel)
        {
            // Runs when Word is about to close a document, and setting cancel to true keeps it
            // open. When the add-in saves the document itself, it cancels Word's own close and
            // then calls Close directly.
            try
            {
                Ribbon.Invalidate();
                var wordApplicationVersion = Globals.WordAddIn.Application.Version;
                var wordVersion = wordApplicationVersion.Substring(0, 2);
                var folderName = Path.GetDirectoryName(doc.FullName);
                var saveSendFolder = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "SaveSend";

                //If the doc is in SaveSend folder then dont do saveClose
                if (!string.IsNullOrEmpty(folderName) && saveSendFolder.Contains(folderName))
                {
                    return;
                }

                // In the CaseCheck adaptation, the prompt appears only when one of the three tool
                // panes is showing for this document.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.CaseCheck)
                {
                    var documentWrapper = AddinContext.GetDocumentWrapper(doc);
                    if (documentWrapper != null)
                    {
                        //Unified Leave Alert message to be raised only if panes are visible and disable the buttons right away
                        //so that analysis are disabled before the pane's docked window is getting disposed
                        if (documentWrapper.CCFVisible || documentWrapper.CQVisible || documentWrapper.TOAVisible)
                        {
                            var dialogResult = MessageBox.Show(
                            string.Format("Do you want to save the changes to {0}?", doc.Name), "Microsoft Word",
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                            if (dialogResult == DialogResult.Yes)
                            {
                                // Yes: the panes are hidden before saving, Word's close is
                                // cancelled, and the document is then closed again with changes
                                // saved.
                                try
                                {
                                    documentWrapper.CCFVisible = false;
                                    documentWrapper.CQVisible = false;
                                    documentWrapper.TOAVisible = false;
                                    documentWrapper.AddInTaskPane.Visible = false;
                                    doc.Save();
                                    cancel = true;
                                    var multipleDocs = false;
                                    // Marshal.GetActiveObject returns the running Word instance.
                                    // Its document count is read before Close, so a count of 1
                                    // means this is the last open document and Word is quit
                                    // afterwards.
                                    if (((Microsoft.Office.Interop.Word.Application)Marshal.GetActiveObject("Word.Application")).Documents.Count == 1)
                                    {
                                        multipleDocs = true;
                                    }

                                    doc.Close(true, Type.Missing, Type.Missing);

                                    if (multipleDocs)
                                        Globals.WordAddIn.Application.Quit(WdSaveOptions.wdSaveChanges, Type.Missing, Type.Missing);
                                }
                                catch (Exception)
                                {
                                    // Any failure while saving or closing leaves the document
                                    // open.
                                    cancel = true;
                                }
                            }
                            else if (dialogResult == DialogResult.No)
                            {
                                // Close the doc without saving
                                documentWrapper.CCFVisible = false;
                                documentWrapper.CQVisible = false;
                                documentWrapper.TOAVisible = false;
                                documentWrapper.AddInTaskPane.Visible = false;
                                // No: the panes are hidden and the document is marked as saved, so
                                // Word closes it without its own save prompt.
                                doc.Saved = true;
                            }
                            else
                            {
                                // Don't close the Word Document
                                cancel = true;
                            }
                        }
                    }
                }

                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.ResearchCheck
                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.QualityCheckPro)
                {
                    var officeWindow = Manager.HaveOfficeWindow(doc.ActiveWindow);
                    if (officeWindow != null)
                    {
                        // undoRake asks first about removing the suggestions. True means the user
                        // answered Yes or No there; false means there were no suggestions or the
                        // user chose Cancel.
                        if (undoRake(doc, true))
                        {
                            var dialogResult = MessageBox.Show(
                            string.Format("Do you want to save the changes to {0}?", doc.Name), "Microsoft Word",
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                            if (dialogResult == DialogResult.Yes)
                            {
                                try
                                {
                                    // undoMarkUp runs before Save, so any background undo takes
                                    // place before the file is written.
                                    undoMarkUp(doc);
                                    doc.Save();
                                    cancel = true;
                                    var multipleDocs = false;
                                    if (((Microsoft.Office.Interop.Word.Application)Marshal.GetActiveObject("Word.Application")).Documents.Count == 1)
                                    {
                                        multipleDocs = true;
                                    }

                                    doc.Close(true, Type.Missing, Type.Missing);
                                    if (multipleDocs)
                                        Globals.WordAddIn.Application.Quit(WdSaveOptions.wdSaveChanges, Type.Missing, Type.Missing);
                                }
                                catch (Exception)
                                {
                                    cancel = true;
                                }
                            }
                            else if (dialogResult == DialogResult.No)
                            {
                                //Close the doc without saving
                                undoMarkUp(doc);
                                // No: the markup is undone, but the document is marked as saved so
                                // Word does not prompt a second time.
                                doc.Saved = true;
                            }
                            else
                            {
                                cancel = true;
                            }
                        }
                        else
                        {
                            // A Cancel choice in undoRake leaves the suggestions in place, which
                            // stops the close.
                            cancel = WRManager.Current.NavigationModel != null && WRManager.Current.NavigationModel.WRMatches.Count > 0;
                        }
                    }
                }

                // The count still includes the document being closed, so a count of 1 means it is
                // the last one; the flag lets the ribbon handle this close differently.
                if (Application.Documents.Count == 1)
                {
                    WordRibbon.IsLastDocumentCloseEvent = true;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged, and cancel keeps whatever value it had reached by then.
                AddInTrace.WriteException(ex);
            }
        }

        #region Event handlers

        /// <summary>
        /// This method will be called when selecting text on the document and will set active office window
        /// </summary>
        /// <param name="selection">The selection.</param>        
        private void ApplicationWindowSelectionChange(Selection selection)
        {
            try
            {
                // Returns early when there is no selection, the window manager holds an empty
                // window list, Word's screen updating is off, or the LN tab check fails. A null
                // window list does not stop processing.
                if ((selection == null) || (Manager.Windows != null && Manager.Windows.Count == 0) || (!selection.Document.Application.ScreenUpdating) || !RibbonHelper.IsLNTabClicked(selection.Document))
                    return;

                IOfficeWindow officeWindow = null;
                // Prefers the window found through the document, and falls back to GetOfficeWindow
                // for the active window.
                officeWindow = Manager.HaveOfficeWindowUsingDocument(selection.Document.ActiveWindow, true);
                if (officeWindow == null)
                    officeWindow = Manager.GetOfficeWindow(selection.Document.ActiveWindow, true);

                if (officeWindow != null && officeWindow is WordWindow)
                {
                    // The document-level refresh applies only while the window has been neither
                    // Shepardized nor analyzed.
                    if (!officeWindow.IsShepardized && !officeWindow.IsAnalyzed)
                    {
                        if (Preferences.Current.TelbenoUserEntitlement.DocTools && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.CaseCheck)
                        {
                            if (VbaMacros == null)
                            {
                                IZalsatiaAPI zalsatiaAPI = Minerex.ClientFunctionality.ZalsatiaAPI.Instance;
                                VbaMacros = new VBAMacros(selection.Application.ActiveDocument, zalsatiaAPI);
                            }

                            // RegenerateAfterDrop runs only when the selection holds
                            // non-whitespace text. HandleWindowSelectionChange runs for every
                            // selection that reaches this point.
                            if (!string.IsNullOrWhiteSpace(selection.Text))
                            {
                                VbaMacros.RegenerateAfterDrop();
                            }

                            VbaMacros.HandleWindowSelectionChange(selection);

                            //To make sure that button gets invalidated whenever user is doing document level analysis
                            Globals.WordAddIn.Ribbon.Invalidate("btnBacKToTOA");
                            Globals.WordAddIn.Ribbon.Invalidate("btnDTPaneTOA");
                            Globals.WordAddIn.Ribbon.Invalidate("btnPrepareTOA");
                            Globals.WordAddIn.Ribbon.Invalidate("btnUpdateTOA");
                        }
                    }

                    // QualityCheck with the Table of Authorities entitlement refreshes the same
                    // four buttons whatever the window state is.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.QualityCheck && Preferences.Current.TelbenoUserEntitlement.TableOfAuthorities)
                    {
                        //To make sure that button gets invalidated whenever user is doing document level analysis
                        Globals.WordAddIn.Ribbon.Invalidate("btnBacKToTOA");
                        Globals.WordAddIn.Ribbon.Invalidate("btnDTPaneTOA");
                        Globals.WordAddIn.Ribbon.Invalidate("btnPrepareTOA");
                        Globals.WordAddIn.Ribbon.Invalidate("btnUpdateTOA");
                    }
                }

                // Example: a caret click gives Start equal to End, a length of 0, and continues. A
                // two-character selection returns. A one-character selection continues only when
                // it contains an inline shape.
                int selectedTextLength = (selection.End - selection.Start);

                //ZALSATIA performs analysis only if the selected text is not greater than 1 or selection
                //selects more than one content control & not a hyperlink.
                if (selectedTextLength > 1)
                {
                    return;
                }
                if (selectedTextLength == 1 && selection.InlineShapes.Count == 0)
                {
                    return;
                }

                // Only the first hyperlink in the selection is considered.
                var wordHyperlinks = selection.Hyperlinks.Cast<Hyperlink>().ToList();
                var wordHyperlink = wordHyperlinks.FirstOrDefault();
                if ((wordHyperlink == null))
                    return;

                var linkType = TelbenoLinkManager.GetLinkType(wordHyperlink, true);

                if (linkType == TelbenoLinkType.None)
                {
                    // Selection or hyperlink-click in the document does not point to any LN link.
                    return;
                }


                // The click is passed on only after a left click, and only in a window that is
                // already analyzed or Shepardized. Analyzed takes precedence and selects the
                // Background category; otherwise Shepards is used.
                if (officeWindow != null)
                {
                    if (officeWindow.IsShepardized || officeWindow.IsAnalyzed)
                    {
                        if (WindowsHooks.IsLeftClicked)
                        {
                            if (officeWindow.IsAnalyzed)
                            {
                                officeWindow.HyperlinkClicked(wordHyperlink, linkType, officeWindow.Context, TelbenoDocumentSelection.Background.ToString(), PreferenceCallerType.Automatic);
                            }
                            else if (officeWindow.IsShepardized)
                            {
                                officeWindow.HyperlinkClicked(wordHyperlink, linkType, officeWindow.Context, TelbenoDocumentSelection.Shepards.ToString(), PreferenceCallerType.Automatic);
                            }
                        }
                    }
                }
            }
            catch (COMException comEx)
            {
                // Only COM exceptions are caught; any other exception leaves the handler.
                AddInTrace.WriteException(comEx);
            }
        }

        /// <summary>
        /// This method will be called when a protected document gets deactivated
        /// </summary>
        /// <param name="PvWindow">The protected view window.</param>
        private void App_ProtectedWindowDeactivate(Microsoft.Office.Interop.Word.ProtectedViewWindow PvWindow)
        {
            ProtectedViewWindow doc = Application.ActiveProtectedViewWindow;
            if (doc == null)
                return;
        }
        #endregion

        /// <summary>
        /// Copies Word's Ctrl+Click hyperlink option into the ribbon, then writes the active
        /// document's Saved flag back with the value just read from it. COM failures are ignored
        /// without logging.
        /// </summary>
        private void EnableSingleClickOnDocumentHyperlinks()
        {
            try
            {
                if (_wordRibbon != null)
                    _wordRibbon.WordCtrlClickHyperlinkToOpen = Application.Options.CtrlClickHyperlinkToOpen;

                if (Application.Documents.Count > 0)
                {
                    var saved = Application.ActiveDocument.Saved;
                    Application.ActiveDocument.Saved = saved;
                }
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// To enable Active Matters dropdown
        /// </summary>
        public void EnableActiveMatters()
        {
            // Refreshes the Active Matters control only when a ribbon exists.
            try
            {
                if (Globals.WordAddIn.Ribbon != null)
                    Globals.WordAddIn.Ribbon.Invalidate("btnActiveMatters");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void Activate()
        {
            try
            {
                // Brings Word to the foreground; a failure is only logged.
                Application.Activate();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The VSTO runtime calls this to obtain the ribbon. It returns null while
        /// Globals.WordAddIn is still unset, since that value is assigned in Initialize.
        /// </summary>
        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            try
            {
                // The stopwatch is started on the first call only.
                if (_sWatch == null)
                {
                    _sWatch = System.Diagnostics.Stopwatch.StartNew();
                }

                if (Globals.WordAddIn == null)
                    return null;

                // The ribbon is given the Word version string, and the same object is then exposed
                // as both Ribbon and WordRibbonProperty.
                _wordRibbon = new WordRibbon(Globals.WordAddIn.Application.Version);
                Ribbon = _wordRibbon;
                return _wordRibbon;
            }
            catch (NullReferenceException nEx)
            {
                AddInTrace.WriteException(nEx);//log exception and return null
                return null;
            }
        }

        /// <summary>
        /// Called from FinishInitialization before OnStartup, so both handlers are attached before
        /// the Startup event is raised.
        /// </summary>
        private void InternalStartup()
        {
            try
            {
                this.Startup += new EventHandler(ThisAddInStartup);
                this.Shutdown += new EventHandler(ThisAddInShutdown);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Gets the active window.
        /// </summary>
        /// <value>The active window.</value>
        public object ActiveWindow
        {
            // Returns null, after logging, when Word throws a COMException for ActiveWindow.
            get
            {
                try
                {
                    return Application.ActiveWindow;
                }
                catch (COMException comEx)
                {
                    AddInTrace.WriteException(comEx);
                }

                return null;
            }
        }

        public void PaneVisibilityChanged(bool isVisible)
        {
        }

        /// <summary>
        /// This method calls when the task pane tab count changes and invalidate the Make Checks button
        /// </summary>
        /// <param name="tabCount">The tab count.</param>
        public void OnTabCountChange(int tabCount)
        {
            try
            {
                // Refreshes btnShowPane whatever the new tab count is.
                Globals.WordAddIn.Ribbon.Invalidate("btnShowPane");
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Undos the rake.
        /// </summary>
        /// <param name="Doc">The document.</param>
        /// <returns></returns>
        private bool undoRake(Microsoft.Office.Interop.Word.Document Doc, bool showPopup)
        {
            // Get the current window of doc
            var officeWindow = Manager.HaveOfficeWindow(Doc.ActiveWindow);
            // Possible outcomes: with no tracked window, false. With no suggestions, false once
            // tracking is restored. With suggestions and showPopup, Yes rejects them all and
            // returns true, No keeps them and returns true, and Cancel keeps them and returns
            // false. Without the popup, all suggestions are rejected and true is returned.
            if (officeWindow != null)
            {
                // Tracking is switched off so that rejecting suggestions is not recorded as
                // revisions, and restored before returning.
                var trackRevisions = officeWindow.Document.TrackRevisions;
                officeWindow.Document.TrackRevisions = false;

                // Suggestions exist only when a navigation model is present and holds at least one
                // match.
                if (WRManager.Current.NavigationModel != null && WRManager.Current.NavigationModel.WRMatches.Count > 0)
                {
                    if (showPopup)
                    {
                        var dialogResult = MessageBox.Show(
                                                    string.Format("Do you want to remove the Rake suggestions?"), "Microsoft Word",
                                                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                        if (dialogResult == DialogResult.Yes)
                        {
                            WRManager.Current.RejectAll(Doc);
                            officeWindow.Document.TrackRevisions = trackRevisions;
                            return true;
                        }
                        else if (dialogResult == DialogResult.No)
                        {
                            officeWindow.Document.TrackRevisions = trackRevisions;
                            return true;
                        }
                        else if (dialogResult == DialogResult.Cancel)
                        {
                            officeWindow.Document.TrackRevisions = trackRevisions;
                            return false;
                        }
                    }
                    // Reached only when showPopup is false.
                    WRManager.Current.RejectAll(Doc);
                    officeWindow.Document.TrackRevisions = trackRevisions;
                    return true;
                }
                officeWindow.Document.TrackRevisions = trackRevisions;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Undo Markup
        /// </summary>
        /// <param name="Doc">The document.</param>
        private void undoMarkUp(Microsoft.Office.Interop.Word.Document Doc)
        {
            // Get the current window of doc
            var officeWindow = Manager.HaveOfficeWindow(Doc.ActiveWindow);
            // Nothing is undone when the document's window is not tracked.
            if (officeWindow != null)
            {
                var trackRevisions = officeWindow.Document.TrackRevisions;
                officeWindow.Document.TrackRevisions = false;

                // Only background markup is undone here. As in undoRake, revision tracking is
                // turned off for the undo and restored afterwards.
                if ((officeWindow).IsBackgroundClicked)
                {
                    AnalyzeAction.ExecuteUndoBackground(officeWindow);
                    (officeWindow).IsBackgroundClicked = false;
                    // Both the whole ribbon and the Analyze button are refreshed, so the toggle
                    // shows as off.
                    if (this.Ribbon != null)
                    {
                        this.Ribbon.Invalidate();
                        this.Ribbon.Invalidate("btnAnalyze");
                    }
                }
                officeWindow.Document.TrackRevisions = trackRevisions;
            }
        }

        /// <summary>
        /// Clears the user session.
        /// </summary>
        private static void ClearUserSession()
        {
            try
            {
                // Clears session cookies first and then stored tokens; a failure in the first step
                // skips the second and is logged.
                CookieHelper.ClearSessionCookies();
                CommonFunctions.RemoveTokensFromTokensXml(true);
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }

        private static bool IsClearSessionFilePresent
        {
            get
            {
                // True only when ClearSession.xml exists in the user folder; any error counts as
                // absent.
                try
                {
                    //Checks to see whether the ClearSessionFilePath xml file exists or not.......
                    //We are checking the file exists or not.
                    if (File.Exists((TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "ClearSession.xml")))
                        return true;
                    else
                        return false;
                }
                catch (Exception exc)
                {
                    AddInTrace.WriteException(exc);
                    return false;
                }
            }
        }

        /// <summary>
        /// Initiates PDF file clean up process
        /// </summary>
        private void InitiatePdfCleanUp()
        {
            try
            {
                // The setting is a number of days; zero or less turns cleanup off.
                var cleanUpValue = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnableTempPdfFilesCleanUp");
                var days = cleanUpValue.ToInt();

                if (days > 0)
                {
                    string fileCachePath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempPdfFiles";
                    if (Directory.Exists(fileCachePath))
                    {
                        var fileEntries = Directory.GetFiles(fileCachePath);

                        foreach (var fileEntry in fileEntries)
                        {
                            try
                            {
                                var fileInfo = new FileInfo(fileEntry);
                                var cTime = fileInfo.CreationTime;
                                var aTime = fileInfo.LastWriteTime;

                                var timeSpan = DateTime.Now.Subtract(cTime);
                                var timeSpanModification = aTime.Subtract(cTime);

                                // Files written more than five minutes after they were created are
                                // skipped and never deleted here.
                                if ((int)timeSpanModification.TotalDays > 0 || (int)timeSpanModification.TotalMinutes > 5)
                                {
                                    // invoked due to an file read activity
                                    continue;
                                }

                                // Example with a setting of 7: a file 10 days old is deleted,
                                // while one 7.9 days old truncates to 7 and is kept.
                                if ((int)timeSpan.TotalDays > days)
                                {
                                    // A failure on one file is logged, and the loop continues with
                                    // the next file.
                                    File.Delete(fileEntry);
                                }
                            }
                            catch (IOException)
                            {
                                // if file deletion fails, presume that it is still open or in used by other process, so log and don't continue
                                AddInTrace.WriteError(String.Format("Deleting file: {0} failed because it is either still open or used by other process", fileEntry));
                            }
                            catch (Exception exc)
                            {
                                AddInTrace.WriteException(exc);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures outside the per-file loop, such as listing the folder, are logged and
                // end the cleanup.
                AddInTrace.WriteException(exc);
            }
        }

        /// <summary>
        /// This method is used to remove the current document from document list.
        /// </summary>
        /// <param name="doc">The doc.</param>
        public void RemoveDocumentFromDocList(Document doc)
        {
            // Delegates to the document list that AbstractRibbon keeps at type level.
            AbstractRibbon.RemoveDocumentFromDocList(doc);
        }
    }
}
