/*
 * Appends the documents cited in the active Word document as an appendix when the Append Cited
 * Docs ribbon button is clicked. The click handler checks forms and panes and rejects an empty
 * document. If an earlier appendix exists, it asks the user, then removes the earlier bookmarks
 * and links and restores the saved citation fonts. Next it resets the researcher window's flags
 * and labels. The job itself is queued on the UI dispatcher before a modal progress form is shown:
 * GetCitedDocsAction collects the citations, then AppendCitedDocManager appends them and returns
 * fonts kept on the window.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.Zalsatia.TaskPane;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Zalsatia.Dialogs;
using Application = Microsoft.Office.Interop.Word.Application;
using WindowManager = Telbeno.Zalsatia.Client.OfficeWindowManager;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// Class for Append Cited Docs Button event handler
    /// </summary>
    public class AppendCitedDocsAction
    {
        #region Fields

        /// <summary>
        /// May be null, which InvalidateRibbon checks for before use.
        /// </summary>
        private IRibbonUI m_ribbon;
        private WindowManager Manager { get; set; }
        /// <summary>
        /// Filled from the constructor, or later from the ribbon control's context if it is still
        /// null when a click arrives.
        /// </summary>
        private Application _application;
        /// <summary>
        /// When true at the end of a click, the finally block clears it and signs out of the
        /// service.
        /// </summary>
        private bool AuthenticationExceptionThrown { get; set; }        

        #endregion

        #region Constructors

        /// <summary>
        /// Private constructor
        /// </summary>
        private AppendCitedDocsAction()
        {
            //no implementation
        }

        /// <summary>
        /// initialize the event handler with the ribbon and the Word application
        /// </summary>
        public AppendCitedDocsAction(IRibbonUI ribbon, Application Application)
        {
            m_ribbon = ribbon;
            // Captured once at construction, so every click uses the window manager that was
            // current then.
            Manager = WindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Event Handler for Append Cited Docs
        /// </summary>
        public void OnAppendCitedDocsJobClick(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed
           , ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            object applicationContext = new object();

            if (ctrl != null)
                applicationContext = ctrl.Context;

            IOfficeWindow researcher = null;

            if (_application == null)
            {
                // Bound at run time through dynamic, so the actual type of the control's context
                // decides whether an Application member is found.
                _application = ((dynamic)applicationContext).Application;
            }

            DocumentWindow docWindow = null;

            // This runs before the try block, so on failure the finally block does not run and the
            // button is invalidated here instead.
            if (!Facade.ValidateAndOpenForms())
            {
                InvalidateRibbon("btnAppendCitedDocs");
                return;
            }

            try
            {
                InstrumentationHelper.SetPerformanceParameters();
                var helper = new SwitchPanes(m_ribbon, _application);
                // A return here still runs the finally block, which invalidates the button and
                // restores the cursor.
                if (!helper.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed
                    , ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    return;
                }

                researcher = Manager.GetOfficeWindow(applicationContext, false);
                docWindow = DocumentWindowManager.GetDocumentWindow(_application.ActiveDocument);

                // Captured here but set to null inside the queued job, so GetCitedCases receives
                // null rather than this selection.
                Range selectedRange = _application.ActiveDocument.Application.Selection.Range;


                // Cancels an active drafting display first, so it and the appendix are not shown
                // at once.
                if (researcher.IsCCActiveDraftingClicked)
                {
                    researcher.Notifier.UndoShowActiveDraftingCC();
                    researcher.IsCCActiveDraftingClicked = false;
                    m_ribbon.InvalidateControl("button_ActiveDrafting");
                }

                if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                {
                    DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                    InvalidateRibbon("btnAppendCitedDocs");
                    return;
                }

                // This bookmark marks an earlier run; answering No returns, and the finally block
                // still restores the button and cursor.
                if (_application.ActiveDocument.Bookmarks.Exists("Appendix_ACD_Bookmark"))
                {
                    DialogResult dr = System.Windows.Forms.MessageBox.Show("You have already performed Append Cited Docs. Do you want to run Append Cited Docs again and replace the existing appendix in your document?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

                    if (dr == DialogResult.No)
                        return;

                    // Matches are gathered first and deleted afterwards, because deleting ranges
                    // while enumerating the live Bookmarks collection would change it mid-loop.
                    var bookmarks = new List<Bookmark>();
                    foreach (Bookmark bookmark in _application.ActiveDocument.Bookmarks)
                    {
                        if (!string.IsNullOrEmpty(bookmark.Name) && bookmark.Name.StartsWith("ACDBookmark"))
                            bookmarks.Add(bookmark);
                        else if (!string.IsNullOrEmpty(bookmark.Name) && bookmark.Name.Equals("Appendix_ACD_Bookmark"))
                            bookmarks.Add(bookmark);
                    }
                    foreach (Bookmark Bookmark in bookmarks)
                    {
                        // Type.Missing fills Range.Delete's optional unit and count arguments, so
                        // each bookmarked range is deleted as a whole.
                        object missingType = Type.Missing;
                        Bookmark.Range.Delete(ref missingType, ref missingType);
                    }

                    // Links into the earlier appendix are found by an exact match on their Target
                    // and are removed the same way, collected first and then deleted.
                    var hyperlinks = new List<Hyperlink>();
                    foreach (Hyperlink hyperlink in _application.ActiveDocument.Hyperlinks)
                    {
                        if (hyperlink.Target == "LinktoAppendixDoc")
                            hyperlinks.Add(hyperlink);
                    }
                    foreach (Hyperlink hyperlink in hyperlinks)
                    {
                        hyperlink.Delete();
                    }

                    // Restores the fonts the earlier run changed, then empties the list so the
                    // same entries cannot be restored twice.
                    CitationRangeFont.RestoreCitationEntityFont(((OfficeWindow)researcher).CitationRangeFonts, TelbenoLinkType.TelbenoCitedDoc);
                    ((OfficeWindow)researcher).CitationRangeFonts.Clear();
                }

                // Usage is logged only when the call comes from an actual button press.
                if (isPressed)
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.AppendCitedDocs, NetInsightResources.ACDRibbonClick, OfficeAppType.WORD.ToString()));

                researcher.Notifier.UndoShowCitedCases();
                System.Windows.Forms.Application.DoEvents();
                // Screen updating is turned off while the notifier is undone and the labels are
                // reset, then turned back on after the ribbon buttons are invalidated.
                docWindow.CurrentDocument.Application.ScreenUpdating = false;
                researcher.Notifier.UndoAnalyze();
                researcher.IsPermanentHyperlinkPressed = false;
                researcher.IsPermanentShepLinkPressed = false;
                researcher.LinktoCiteLabel = String.Empty;
                researcher.Notifier.UndoPermanentHyperlink();
                researcher.AnalyzeButtonLabel = "Analyse";
                researcher.PermaLinkButtonLabel = "Create Permalinks";
                researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                researcher.LinktoCiteButtonLabel = "Link to Cites";

                //Set  buttons on Ribbon
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                docWindow.CurrentDocument.Application.ScreenUpdating = true;

                // Records that Append Cited Docs is no longer marked as clicked on this researcher
                // window.
                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.AppendCitedDocs, researcher);

                // Declared outside the lambda so the queued job can fill them as out arguments and
                // pass them from one step to the next.
                var progressDocOperation = DocumentOperation.AppendCitedDocs;
                List<DTCitations> citesList = null;
                Context zalsatiaContext = null;
                BackgroundFunction backgroundAction = null;
                ProgressFormViewModel progressView = null;
                ProgressForm progressScreen = null;
                // The using block disposes the progress form once ShowDialog returns.
                using (progressScreen = new ProgressForm(DocumentOperation.AppendCitedDocs, false))
                {
                    researcher.ProgressBar = progressScreen;


                    // The dispatcher is bound once, lazily, to the current thread, so later calls
                    // reuse the same dispatcher.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }
                    // BeginInvoke only queues the job and does not run it here. It runs when the
                    // thread next pumps messages, which the modal loop started on the ShowDialog
                    // line does, so the progress form is on screen while the citations are
                    // collected and appended.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        selectedRange = null;

                        var getCitedDocAction = new GetCitedDocsAction(m_ribbon, _application);

                        // Fills citesList, zalsatiaContext, backgroundAction and progressView,
                        // which the append step below uses; backgroundAction.CurrentDocument
                        // supplies the target document.
                        getCitedDocAction.GetCitedCases(researcher, progressDocOperation, docWindow, progressScreen, selectedRange, out citesList, out zalsatiaContext, out backgroundAction, out progressView, true);


                        // Appends citedAuthority documents.
                        var ACDAction = new AppendCitedDocManager(m_ribbon, _application);
                        ((OfficeWindow)researcher).CitationRangeFonts = ACDAction.AppendCitedCases(researcher, progressScreen, citesList, zalsatiaContext, backgroundAction.CurrentDocument,
                                                                   progressView);
                        // Lets pending window messages, such as progress form updates, be handled
                        // before the job returns.
                        System.Windows.Forms.Application.DoEvents();
                    }));

                    // Blocks until the progress form closes.
                    progressScreen.ShowDialog();
                }
                return;
            }
            catch (TelbenoServiceException ex)
            {
                // A service exception shows its own message with an error icon and clears the
                // window's processing flag.
                InvalidateRibbon("btnAppendCitedDocs");
                if (researcher != null) researcher.IsProcessing = false;
                System.Windows.Forms.MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);

                AddInTrace.WriteException(ex);
                // Sending to Inst Services
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ClientErrors.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
                // The log entry's message has the form "wa_ErrorMessage:" + message + "|" +
                // session id + "||"; for a message Timeout and a session S1 it is
                // wa_ErrorMessage:Timeout|S1||.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientErrors.ToString(), InstrumentationCategory.ClientErrors.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, ("wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "|" + "|")));
                return;
            }
            catch (JobSubmissionServerException ex)
            {
                // A job submission failure is shown with a warning icon rather than an error icon.
                InvalidateRibbon("btnAppendCitedDocs");
                if (researcher != null) researcher.IsProcessing = false;
                System.Windows.Forms.MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);

                AddInTrace.WriteException(ex);
                // Sending to Inst Services
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ClientErrors.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientErrors.ToString(), InstrumentationCategory.ClientErrors.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, ("wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "|" + "|")));
                return;
            }
            catch (NullReferenceException ex)
            {
                InvalidateRibbon("btnAppendCitedDocs");
                if (researcher != null) researcher.IsProcessing = false;
                // For null references, a generic message from resources is shown instead of
                // ex.Message.
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("GenericUserMessageOnFinalException"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);

                AddInTrace.WriteException(ex);
                // Sending to Inst Services
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ClientErrors.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientErrors.ToString(), InstrumentationCategory.ClientErrors.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, ("wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "|" + "|")));
                return;
            }
            catch (Exception ex)
            {
                // Any other exception is only traced and instrumented: no message box is shown and
                // IsProcessing is not reset here.
                AddInTrace.WriteException(ex);
                // Sending to Inst Services
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ClientErrors.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientErrors.ToString(), InstrumentationCategory.ClientErrors.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, ("wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "|" + "|")));
                return;
            }
            finally
            {
                // Runs after every path through the try, including the early returns, so the
                // button state is refreshed and the cursor restored each time.
                InvalidateRibbon("btnAppendCitedDocs");
                if (researcher != null) researcher.ShowNormalCursor();

                if (AuthenticationExceptionThrown)
                {
                    AuthenticationExceptionThrown = false;
                    Client.Facade.SignOutFromZalsatia();
                }

                // The performance message, like the usage log, is shown only for a real button
                // press.
                if (isPressed)
                    InstrumentationHelper.ShowPerformanceMessage("Append Cited Docs");


                // A progress message that is empty or only whitespace, such as "  ", is skipped;
                // any other text is shown as an error dialog.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// calls invalidate on given control
        /// </summary>
        /// <param name="control"></param>
        private void InvalidateRibbon(string control)
        {
            if (m_ribbon != null)
            {
                m_ribbon.InvalidateControl(control);
            }
        }

        /// <summary>
        /// to display warning message
        /// </summary>
        /// <param name="message"></param>
        private void DisplayWarningMessage(string message)
        {
            // Word is activated before and after the box so it stays in front. The cast with as
            // yields null if the active window is not an IWin32Window, and the box then opens
            // without an owner.
            _application.Activate();
            System.Windows.Forms.MessageBox.Show(_application.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
            _application.Activate();
        }
        #endregion
    }
}
