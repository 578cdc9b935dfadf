/*
 * Handles the ribbon toggle that turns citations in the active Word document into links, and
 * removes them when the toggle is released. The click handler checks pane switching, entitlement
 * and document content, resets other features' state on the shared IOfficeWindow, picks the
 * operation from the control id and decides whether the selection or the whole document is used.
 * PermanentHyperLinkJob opens a modal ProgressForm and queues ExecutePermanentHyperlink on the UI
 * dispatcher, so the work runs while the dialog is showing. The worker finds citations through
 * GetDTCitations, analyzes them, applies the links and reports success back through the form's
 * ScreenResult. The three exception flags are instance state that the worker sets and that its
 * finally block and the click handler's finally block read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.ExceptionHandler;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using System.Windows.Threading;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.ZALSATIA.Manager.Client;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class PermanentHyperLinkAction
    {
        /// <summary>
        /// Ribbon used to make Office re-query control labels and pressed state. InvalidateRibbon
        /// checks it for null before use.
        /// </summary>
        IRibbonUI m_ribbon = null;
        /// <summary>
        /// Window manager captured at construction. The click handler uses it to map the ribbon
        /// context to the IOfficeWindow whose state this action reads and changes.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }
        /// <summary>
        /// Word application for every document access. If it is null when a click arrives, the
        /// click handler takes it from the ribbon control's context.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _application;
        /// <summary>
        /// Set by ExecutePermanentHyperlink when authentication fails. The click handler's finally
        /// block signs out of the service when it is set, then clears it.
        /// </summary>
        private bool AuthenticationExceptionThrown { get; set; }
        /// <summary>
        /// Set when the worker hits any other exception. Its finally block then withholds
        /// ScreenResult and the no-citations warning.
        /// </summary>
        private bool ExceptionThrown { get; set; }
        /// <summary>
        /// Set when the job server rejects the submission. It blocks success and the no-citations
        /// warning in the same way as ExceptionThrown.
        /// </summary>
        private bool JobExceptionThrown { get; set; }
        /// <summary>
        /// Private parameterless constructor, so instances are built only with a ribbon and an
        /// application.
        /// </summary>
        private PermanentHyperLinkAction()
        {
        }
        /// <summary>
        /// Application may be null here. In that case the click handler falls back to the
        /// Application of the control's context object.
        /// </summary>
        public PermanentHyperLinkAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            _application = Application;
            this.AuthenticationExceptionThrown = false;
        }
        /// <summary>
        /// This function is responsible for Permanenet Hyperlink button
        /// </summary>
        public void OnPermanentHyperLinkJobClick(IRibbonControl ctrl, bool isPressed, ref bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // isPressed true creates links and false removes them. WordCtrlClickHyperlinkToOpen
            // holds the user's own Word setting so it can be restored on undo.
            // _isWordCtrlClickHyperlinkToOpenChanged records that the add-in has already
            // overwritten that setting. All four ref flags are written back to the caller.
            AddInTrace.WriteInfo("Permanent HyperLink is clicked");
            OfficeWindow.IsBackgroundClick = false;
            // The context is the window the ribbon was clicked in. It is used both to find the
            // matching IOfficeWindow and as the fallback source of the Application.
            object context = new object();
            if (ctrl != null)
            {
                context = ctrl.Context;
            }
            if (_application == null)
            {
                _application = ((dynamic)context).Application;
            }
            IOfficeWindow researcher = null;
            // Stays false unless SwitchPanes allows the action. The finally block relies on it, so
            // sign-out and the progress status dialog happen only when the action really ran.
            bool ShouldWord2013RibbonActionBePerformed = false;
            DocumentWindow docWindow = null;
            try
            {
                InstrumentationHelper.SetPerformanceParameters();
                researcher = this.Manager.GetOfficeWindow(context);
                docWindow = DocumentWindowManager.GetDocumentWindow(_application.ActiveDocument);
                // The selection is read before any dialog appears, so it reflects what the user
                // had selected at the moment of the click.
                Microsoft.Office.Interop.Word.Range selRange = _application.ActiveDocument.Application.Selection.Range;
                SwitchPanes switching = new SwitchPanes(m_ribbon, _application);
                // SwitchPanesBetweenOldAndNew may update the pressed flags through ref. When it
                // returns false, only the two hyperlink buttons are invalidated and nothing else
                // happens.
                ShouldWord2013RibbonActionBePerformed = switching.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                if (ShouldWord2013RibbonActionBePerformed)
                {
                    // IsProcessing guards this window against a second operation starting while
                    // one is running. While it is true, the click is silently ignored.
                    if (researcher != null && !researcher.IsProcessing)
                    {
                        // Existing Append Cited Docs jump links must be removed first. If the user
                        // answers No, the button is shown unpressed again and the whole ribbon is
                        // refreshed.
                        if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(_application.ActiveDocument))
                        {
                            DialogResult eval = MessageBox.Show("If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                            if (eval == DialogResult.No)
                            {
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.CreatePermanentHyperlinks, researcher);
                                m_ribbon.Invalidate();
                                return;
                            }
                        }
                        // Check the Validation of Entitlement & ProductOption and open respective forms if not available 
                        bool isValidationPassed = Facade.ValidateAndOpenForms();
                        // This exit and the empty-document exit come before IsProcessing is set,
                        // so they only need to refresh the two buttons.
                        if (!isValidationPassed)
                        {
                            InvalidateRibbon("btnPermanentHyperlink");
                            InvalidateRibbon("btnShepPermanentHyperlink");
                            return;
                        }
                        if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                        {
                            DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                            InvalidateRibbon("btnPermanentHyperlink");
                            InvalidateRibbon("btnShepPermanentHyperlink");
                            return;
                        }
                        // From here on, every exit path has to clear IsProcessing again. The
                        // Cancel branch, the worker, the closing lines and each catch block do
                        // this.
                        researcher.IsProcessing = true;
                        if (isPressed)
                        {
                            // Turning links on first undoes the other features that mark up the
                            // same document: active drafting, earlier links, shepardizing, cited
                            // cases, appended links and analysis. It then resets their button
                            // labels.
                            if (researcher.IsCCActiveDraftingClicked)
                            {
                                researcher.Notifier.UndoShowActiveDraftingCC();
                                researcher.IsCCActiveDraftingClicked = false;
                                // Remove Show All Active Drafting Changes state
                                m_ribbon.InvalidateControl("button_ActiveDrafting");
                            }
                            researcher.Notifier.UndoPermanentHyperlink();
                            researcher.Notifier.UndoShepardize();
                            researcher.Notifier.UndoShowCitedCases();
                            researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                            researcher.PermaLinkButtonLabel = "Create Permalinks";
                            researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                            researcher.LinktoCiteButtonLabel = "Link to Cites";
                            researcher.LinktoCiteLabel = string.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            // The control's Tag selects the link kind. ExecutePermanentHyperlink
                            // later maps "Link to Cites" or "Create Permalinks" to LinktoCite and
                            // any other value to Permalink.
                            if (ctrl != null)
                            {
                                researcher.LinktoCiteLabel = ctrl.Tag; // getting tag from ribbon for identify the perma funcality type Ex:LinkToCite-Generic or LineToCite-NV
                            }
                            // When the control has no Tag, the adaptation decides the label. The
                            // IB and IndexOfLegalCases adaptations get "Create Permalinks" and all
                            // others get "Link to Cites".
                            if (string.IsNullOrWhiteSpace(researcher.LinktoCiteLabel))
                            {
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Adaptation_IB)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.IndexOfLegalCases))
                                {
                                    researcher.LinktoCiteLabel = "Create Permalinks";
                                }
                                else
                                {
                                    researcher.LinktoCiteLabel = "Link to Cites";
                                }
                            }
                            researcher.Notifier.UndoAppendCitedLinks();
                            researcher.Notifier.UndoAnalyze();
                            researcher.AnalyzeButtonLabel = "Analyse";
                            m_ribbon.InvalidateControl("btnAnalyze");
                            // The user's setting is saved only when the add-in has not already
                            // replaced it. For example, if the user had true, the first press
                            // saves true and the option becomes false. A second press without undo
                            // keeps the saved true instead of saving the add-in's false.
                            if (!_isWordCtrlClickHyperlinkToOpenChanged)
                            {
                                WordCtrlClickHyperlinkToOpen = _application.Options.CtrlClickHyperlinkToOpen;
                            }                        
                            // set CtrlClickHyperlinkToOpen to false to avoid Access Deny Exception thrown in Word 2016
                            _application.Options.CtrlClickHyperlinkToOpen = false;
                            _isWordCtrlClickHyperlinkToOpenChanged = true;
                            //show shepard's permanent hyperlink message when the Shepard's button is used
                            if (ctrl.Id.Equals("btnShepPermanentHyperlink", StringComparison.CurrentCultureIgnoreCase))
                            {
                                //if message reurns cancel, return from function without perma-linking
                                if (MessageBox.Show("When you create links to citations, the Shepard's Signal™ indicator will be included with the link. However, to keep the indicators current, you must run Get Cited Docs or Link to Cites each time you edit the document.", "Telbeno® for Microsoft® Office", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                                {
                                    researcher.LinktoCiteLabel = string.Empty;
                                    InvalidateRibbon("btnPermanentHyperlink");
                                    InvalidateRibbon("btnShepPermanentHyperlink");
                                    researcher.IsProcessing = false;
                                    return;
                                }
                            }

                            DocumentOperation documentOperation = DocumentOperation.CreatePermanentHyperlinks;
                            // The operation passed to the job depends on which button was clicked.
                            // The same value also decides which ribbon button is marked pressed or
                            // released later.
                            documentOperation = ctrl.Id.Equals("btnShepPermanentHyperlink", StringComparison.CurrentCultureIgnoreCase) ? DocumentOperation.CreateShepardizedPermanentHyperlinks : DocumentOperation.CreatePermanentHyperlinks; 
                            // A selection shorter than three characters counts as no selection, so
                            // the whole document is processed. For example, a collapsed caret or a
                            // two-character selection ends up here with selRange set to null.
                            if (selRange == null || string.IsNullOrEmpty(selRange.Text) || selRange.Text.Length < 3)
                            {
                                selRange = null;
                                PermanentHyperLinkJob(researcher, docWindow, documentOperation, selRange);
                                _isWordCtrlClickHyperlinkToOpenChanged = true;
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Adaptation_NV))
                            {
                                CustomMessageReturn result;
                                result = CustomMessageBox.Show("You have selected text in the document. You can perform Link to Cites on just the selected text, or you can review the full document.", TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.None);
                                if (result.Equals(CustomMessageReturn.Cancel))
                                {
                                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.CreatePermanentHyperlinks, researcher);
                                    researcher.IsProcessing = false;
                                    researcher.IsPermanentHyperlink = false;
                                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                                }
                                else
                                {
                                    if (result.Equals(CustomMessageReturn.Yes))
                                    {
                                        researcher.WordRange = selRange;
                                        researcher.IsRangeSelected = true;
                                    }

                                    if (result.Equals(CustomMessageReturn.No))
                                    {
                                        selRange = null;
                                    }

                                    PermanentHyperLinkJob(researcher, docWindow, documentOperation, selRange);
                                    // PermanentHyperLinkJob returns only after its modal progress
                                    // form closes. IsRangeSelected therefore stays true for the
                                    // whole run and is cleared afterwards.
                                    researcher.IsRangeSelected = false;
                                    _isWordCtrlClickHyperlinkToOpenChanged = true;
                                }
                            }

                            else
                            {
                                // Other adaptations use the selection directly without asking. The
                                // range is stored on the window as well as passed to the job.
                                researcher.WordRange = selRange;
                                researcher.IsRangeSelected = true;
                                PermanentHyperLinkJob(researcher, docWindow, documentOperation, selRange);
                                researcher.IsRangeSelected = false;
                                _isWordCtrlClickHyperlinkToOpenChanged = true;
                            }
                            // Refreshes the background buttons so their labels match whatever the
                            // job left on the window, whether the run succeeded or was cancelled.
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        }
                        else
                        {
                            // Undo branch: restores the user's saved Word setting and clears the
                            // changed flag, so the next press saves the setting afresh.
                            _application.Options.CtrlClickHyperlinkToOpen = WordCtrlClickHyperlinkToOpen;
                            _isWordCtrlClickHyperlinkToOpenChanged = false;
                            researcher.ShowWaitCursor();
                            researcher.IsPermanentHyperlink = false;
                            researcher.Notifier.UndoPermanentHyperlink();
                            researcher.PermaLinkButtonLabel = "Create Permalinks";
                            researcher.LinktoCiteButtonLabel = "Link to Cites";
                            researcher.LinktoCiteLabel = string.Empty;
                            m_ribbon.InvalidateControl("btnLinktoCite");
                            // The released button state is recorded under the operation that
                            // matches the clicked button, so the correct toggle appears unpressed.
                            if (ctrl.Id.Equals("btnShepPermanentHyperlink", StringComparison.CurrentCultureIgnoreCase))
                            {
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.CreateShepardizedPermanentHyperlinks, researcher);
                            }
                            else
                            {
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.CreatePermanentHyperlinks, researcher);
                            }
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        }
                        // The document is marked modified after either creating or removing links.
                        // The processing guard is then released.
                        researcher.Document.Saved = false;
                        researcher.IsProcessing = false;
                    }
                }
                else
                {
                    InvalidateRibbon("btnPermanentHyperlink");
                    InvalidateRibbon("btnShepPermanentHyperlink");
                }
            }
            catch (TelbenoServiceException ex)
            {
                InvalidateRibbon("btnPermanentHyperlink");
                InvalidateRibbon("btnShepPermanentHyperlink");
                //makeing the Tasks pane as Background from Foreground so IsProcessing is set to false to make it Foreground                        
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.PermanentHyperlink.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.PermanentHyperlink, InstrumentationCategory.ERROR.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (NullReferenceException ex)
            {
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                InvalidateRibbon("btnPermanentHyperlink");
                InvalidateRibbon("btnShepPermanentHyperlink");
                MessageBox.Show(CommonFunctions.GetFromResource("AnalyzeError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.PermanentHyperlink.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.PermanentHyperlink, InstrumentationCategory.ERROR.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (Exception ex)
            {
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.PermanentHyperlink, InstrumentationCategory.ERROR.ToString(), OfficeAppType.WORD.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.PermanentHyperlink.ToString(), ex.Message, ex.StackTrace, OfficeAppType.WORD.ToString()));
            }
            finally
            {
                // The performance message is shown on every exit. Sign-out and the progress status
                // dialog happen only when the action actually ran.
                InstrumentationHelper.ShowPerformanceMessage("Link to Cites");
                if (ShouldWord2013RibbonActionBePerformed)
                {
                    // The worker sets this flag on its dispatcher callback. Signing out here,
                    // after the progress dialog has closed, keeps sign-out out of the worker
                    // itself.
                    if (AuthenticationExceptionThrown)
                    {
                        AuthenticationExceptionThrown = false;
                        Facade.SignOutFromZalsatia();
                    }
                    // A non-blank progress status text left by the run is shown as an error
                    // dialog. Text made only of whitespace is ignored.
                    if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                    {
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one link-creation pass inside a modal progress dialog and returns after the dialog
        /// closes. selectedRange narrows the run to that range; null processes the whole document.
        /// </summary>
        private void PermanentHyperLinkJob(IOfficeWindow researcher, DocumentWindow docWindow, DocumentOperation docOperation, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            try
            {
                researcher.IsClosed = false;
                if (researcher != null)
                {
                    researcher.ShowWaitCursor();
                }
                researcher.ShowWaitCursor();
                researcher.AnalyzeLabel = string.Empty;
                // The document is checked for text again just before work starts. If it is empty,
                // every pressed flag is cleared and both buttons are refreshed.
                if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                {
                    researcher.LinktoCiteLabel = string.Empty;
                    researcher.IsPermanentHyperlink = false;
                    researcher.IsPermanentHyperlinkPressed = false;
                    researcher.IsPermanentShepLinkPressed = false;
                    InvalidateRibbon("btnPermanentHyperlink");
                    InvalidateRibbon("btnShepPermanentHyperlink");
                    return;
                }

                // This operation only configures the progress form. The selected-text variant is
                // used when a range is given and the adaptation is not NV. The work itself uses
                // docOperation.
                DocumentOperation operation = DocumentOperation.CreatePermanentHyperlinks;
                if(selectedRange != null)
                {
                    if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Adaptation_NV))
                    {
                        operation = DocumentOperation.CreatePermanentHyperlinkInSelectedText;
                    }
                }

                using (ProgressForm progressScreen = new ProgressForm(operation))
                {
                    // If no dispatcher has been stored yet, the current thread's dispatcher is
                    // stored, so the queued work runs on this same UI thread.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // BeginInvoke queues the worker at Render priority. ShowDialog then starts the
                    // modal loop, and the queued call runs from inside that loop while the form is
                    // displayed. The worker closes the form itself when it finishes.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                                                            (Action)(() =>
                                                                            {
                                                                                this.ExecutePermanentHyperlink(researcher, docOperation, docWindow, progressScreen, selectedRange);
                                                                            }));
                    progressScreen.ShowDialog();
                    // ScreenResult becomes true only when the worker finished without any
                    // exception flag and found at least one citation. Cancellation, errors and
                    // zero citations all reset the labels here and return before instrumentation.
                    if (!progressScreen.ScreenResult)
                    {
                        SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher);
                        researcher.LinktoCiteLabel = string.Empty;
                        researcher.IsProcessing = false;
                        researcher.PermaLinkButtonLabel = "Create Permalinks";
                        researcher.LinktoCiteButtonLabel = "Link to Cites";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }
                    // On success, the link buttons switch to their Undo labels so the next press
                    // removes the links.
                    researcher.AnalyzeButtonLabel = "Analyse";
                    researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                    researcher.PermaLinkButtonLabel = "Undo Permalinks";
                    researcher.LinktoCiteButtonLabel = "Undo Link to Cites";
                    researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                }
                // Send Instrumentation for number of citations
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.PermanentHyperlink, null, OfficeAppType.WORD.ToString(), null, null, null, null, "wa_NumCiteLinksCreated:" + researcher.CitationCount().ToString() + "|"));
                // Logs performance for the window, then forces a full collection and waits for
                // pending finalizers before the method returns.
                PerformanceLogMethods.PerformanceLog(researcher);
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            finally
            {
                // The normal cursor is restored on every exit, including the early returns.
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }
            }
        }

        /// <summary>
        /// Dispatcher callback that does the real work while the progress form is shown. The steps
        /// are: find citations, query and analyze them into the window's Context, apply the links
        /// through BackgroundFunction, then publish the new context.
        /// </summary>
        private void ExecutePermanentHyperlink(IOfficeWindow researcher, DocumentOperation docOperation, DocumentWindow docWindow, ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            BackgroundFunction backgroundFunction = null;
            try
            {
                backgroundFunction = new BackgroundFunction(docWindow);
                AnalyzeManager analyzeManager = new AnalyzeManager();
                var pScreen = progressScreen.ViewModel;
                pScreen.UpdateProgress("PreparingDoc");
                // DoEvents lets the progress form repaint the PreparingDoc step before the long
                // citation search begins.
                System.Windows.Forms.Application.DoEvents();
                TelbenoDocument docToSend = researcher.TelbenoDocument;
                // The static holder is cleared first. The value read after GetCitationQueryString
                // then comes from this run only, or stays empty.
                MinerexServiceClient.CitationsAndEntites = string.Empty;
                List<DTCitations> dtCitations = GetDTCitations(researcher.Document, docToSend, docOperation, pScreen, selectedRange);
                SetRibbonButtonClicked.SetControlClicked(true, docOperation, researcher);
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                string citationsAndEntitiesXMLData = string.Empty;
                Context context = researcher.Context;
                // The context is given the document's range offsets before analysis, so citation
                // positions line up with the text that was sent.
                context.InitCitationRangeOffsets(docToSend.RangeOffsets);
                BackgroundFunction.GetCitationQueryString(dtCitations);
                citationsAndEntitiesXMLData = MinerexServiceClient.CitationsAndEntites;
                context = analyzeManager.Analyze(citationsAndEntitiesXMLData, context, docToSend, dtCitations);
                // When no citation data came back, the context is set to null. That null reaches
                // both the link step and the ContextChanged notification.
                if (string.IsNullOrEmpty(citationsAndEntitiesXMLData))
                {
                    context = null;
                }
                // IsDTCitation is true whenever GetDTCitations returned a list, even an empty one.
                // It is false only when that call swallowed an error and returned null.
                AnalyzeEventArgs args = new AnalyzeEventArgs { Context = context, IsDTCitation = dtCitations != null ? true : false };
                // "Link to Cites" and "Create Permalinks" labels select LinktoCite. Any other
                // label, such as a control Tag with another value, selects Permalink.
                PermanentHyperlink hyperlinkToCite = researcher.LinktoCiteLabel.Equals("Link to Cites") || researcher.LinktoCiteLabel.Equals("Create Permalinks") ? PermanentHyperlink.LinktoCite : PermanentHyperlink.Permalink;//while performing Perma linking or linktocite get the context                
                backgroundFunction.ExecutePermanentHyperlink(args, pScreen, hyperlinkToCite);
                researcher.Notifier.ContextChanged(context);
                ((OfficeWindow)researcher).AnalyzedRangeFonts = backgroundFunction.m_analyzedRangeFonts;
                researcher.Document.Saved = backgroundFunction.CurrentDocument.Saved;
                researcher.IsProcessing = false;
            }
            catch (TelbenoAuthenticationException)
            {
                this.AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                    progressScreen.Close();
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
            }
            catch (JobSubmissionServerException ex)
            {
                this.JobExceptionThrown = true;
                if (progressScreen != null)
                    progressScreen.Close();
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(ex.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                return;
            }
            catch (Exception ex)
            {
                this.ExceptionThrown = true;
                if (progressScreen != null)
                    progressScreen.Close();
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
                return;
            }
            finally
            {
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // We close the progress screen only when the operation is performed successfully
                if (researcher != null && backgroundFunction != null)
                {
                    if (progressScreen != null)
                    {
                        // Success requires that no exception flag is set and that at least one
                        // citation was linked. Otherwise the form closes with ScreenResult left
                        // false, and the job resets the ribbon.
                        if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown && backgroundFunction.CitationsCount > 0)
                        {
                            progressScreen.ScreenResult = true;
                        }
                        progressScreen.Close();
                    }
                    // Skipped when the user cancelled. The zero-result check reads as (not
                    // analyzed and no citations) or (analyzed and neither citations nor entities).
                    // For example, analyzed with 0 citations and 3 entities gives no warning,
                    // while not analyzed with 0 citations does.
                    if (!progressScreen.CancelToken.IsCancellationRequested)
                    {
                        if (!researcher.IsAnalyzed && backgroundFunction.CitationsCount == 0 || researcher.IsAnalyzed && backgroundFunction.CitationsCount == 0 && backgroundFunction.EntitiesCount == 0)
                        {
                            SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher);
                            researcher.AnalyzeLabel = string.Empty;
                            researcher.LinktoCiteLabel = string.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            // The no-citations warning is suppressed when an exception was already
                            // reported or flagged.
                            if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown)
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("NoCitations"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs FindDTCitations on the Word and add-in documents. Authentication and job-server
        /// exceptions propagate to the worker's matching catch blocks. Any other failure is traced
        /// and returns null, which the worker treats as no citation list.
        /// </summary>
        private List<DTCitations> GetDTCitations(dynamic wordDocumentInstance, dynamic telbenoDocument, DocumentOperation operation, ProgressFormViewModel progressScreen, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            try
            {
                FindDTCitations findDTCitations = new FindDTCitations();
                return findDTCitations.Execute(wordDocumentInstance, telbenoDocument, operation, progressScreen, selectedRange);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Invalidates one control by id so Office calls its callbacks again. It does nothing when
        /// no ribbon is held.
        /// </summary>
        private void InvalidateRibbon(string control)
        {
            if (m_ribbon != null)
            {
                m_ribbon.InvalidateControl(control);
            }
        }

        /// <summary>
        /// Word is activated before and after the warning. The active window is passed as owner
        /// when it can be cast to IWin32Window; otherwise the owner is null.
        /// </summary>
        private void DisplayWarningMessage(string message)
        {
            _application.Activate();
            MessageBox.Show(_application.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
            _application.Activate();
        }
    }
}
