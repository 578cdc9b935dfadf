/*
 * Runs citation analysis ("Shepard") over the active Word document from a ribbon toggle.
 * OnShepardJobClick switches panes and validates the document, then clears earlier link and
 * analysis output from the per-window state. When the button is pressed it turns off Ctrl+click
 * hyperlink opening and revision tracking and calls ShepardizeJob; when the button is released it
 * restores the saved Ctrl+click setting and resets labels. ShepardizeJob shows a modal
 * ProgressForm and queues Shepardize on the UI dispatcher, so the analysis runs while the dialog
 * is open. Shepardize finds the citations, analyses them and applies the results, then closes the
 * dialog; its ScreenResult tells ShepardizeJob whether the run succeeded.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.ZALSATIA.Manager.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.ClientProxy.TokenizationHelper;
using Telbeno.Zalsatia.WordRake;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Dialogs;
namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// This class implements the Shepard Action
    /// </summary>
    public class ShepardAction
    {
        #region private variables
        /// <summary>
        /// The ribbon whose controls are invalidated after any label or pressed-state change, so
        /// Office queries their callbacks again.
        /// </summary>
        private IRibbonUI m_ribbon;
        /// <summary>
        /// Can be null after construction; OnShepardJobClick then reads the application from the
        /// clicked control's context.
        /// </summary>
        private Word.Application m_WordApp;
        /// <summary>
        /// Taken from OfficeWindowManager.Current in the constructor; it maps a ribbon context to
        /// the IOfficeWindow state object for that window.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }
        /// <summary>
        /// These three flags are set only in Shepardize's catch blocks. Its finally reads them to
        /// decide whether the run counts as a success and whether the "no citations" warning may be
        /// shown.
        /// </summary>
        private bool AuthenticationExceptionThrown { get; set; }
        private bool ExceptionThrown { get; set; }
        private bool JobExceptionThrown { get; set; }
        #endregion

        #region constructor

        /// <summary>
        /// Private, so outside code must use the public constructor, which sets the ribbon and
        /// manager.
        /// </summary>
        private ShepardAction()
        {

        }

        /// <summary>
        /// Application may be null here; the click handler resolves it later from the control's
        /// context.
        /// </summary>
        public ShepardAction(IRibbonUI ribbon, Word.Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            m_WordApp = Application;
            AuthenticationExceptionThrown = false;
        }

        #endregion

        #region public methods
        /// <summary>
        /// to handles the Shepard click for DT and Non DT adaptations.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isPressed"></param>
        public void OnShepardJobClick(IRibbonControl ctrl, bool isPressed, ref bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            AddInTrace.WriteInfo("Shepard is clicked");
            OfficeWindow.IsBackgroundClick = false;
            bool? documentTrackChanges = null;
            IOfficeWindow researcher = null;
            DocumentWindow documentWindow = null;
            Microsoft.Office.Interop.Word.Range selectedRange = null;
            // Gates all of the work in the try block and the restore steps in finally. When pane
            // switching returns false, the method does nothing beyond logging, performance and
            // cursor handling.
            bool isPanesSwitched = false;
            try
            {
                SwitchPanes objSwitchPanes = new SwitchPanes(m_ribbon, m_WordApp);
                // The ref flags are passed through, so SwitchPanes may change the caller's
                // hyperlink and permalink state before anything else runs.
                isPanesSwitched = objSwitchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                InstrumentationHelper.SetPerformanceParameters();
                // With no control, context stays a plain object. If m_WordApp is also null, the
                // dynamic lookup below throws and is handled by the general catch.
                object context = new object();
                if (ctrl != null)
                {
                    context = ctrl.Context;
                }
                if (m_WordApp == null)
                {
                    m_WordApp = ((dynamic)context).Application;
                }
                // Fetched before any check because the catch and finally blocks use it to release
                // IsProcessing and restore the cursor.
                researcher = Manager.GetOfficeWindow(context);
                documentWindow = DocumentWindowManager.GetDocumentWindow(m_WordApp.ActiveDocument);


                // The selection is captured before the undo steps below change the document, so it
                // reflects what the user had selected at click time.
                selectedRange = m_WordApp.ActiveDocument.Application.Selection.Range;

                // IsProcessing keeps a second click on the same window from starting another run
                // while one is active.
                if (isPanesSwitched && !researcher.IsProcessing)
                {
                    // If the user declines, the toggle is set back to unpressed and the ribbon is
                    // invalidated, so the button does not stay down with nothing done.
                    if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(m_WordApp.ActiveDocument) && MessageBox.Show("If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                    {
                        SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.less_citations, researcher, false, false, false);
                        m_ribbon.Invalidate();
                        return;
                    }
                    // A false result returns without touching button state or IsProcessing.
                    if (!Facade.ValidateAndOpenForms())
                    {
                        return;
                    }
                    // An empty document gets a warning. Only the background buttons are refreshed,
                    // because nothing was changed.
                    if (CommonFunctions.IsDocumentEmtpy(m_WordApp.ActiveDocument))
                    {
                        DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }
                    researcher.IsProcessing = true;

                    documentTrackChanges = researcher.Document.TrackRevisions;
                    bool documentSavedStatus = researcher.Document.Saved;
                    researcher.ShowWaitCursor();
                    // Removes output left by other features (cited-doc links, active drafting,
                    // earlier analysis, cited cases, permalinks), so the new run starts from plain
                    // document text.
                    researcher.Notifier.UndoAppendCitedLinks();

                    if (researcher.IsCCActiveDraftingClicked)
                    {
                        researcher.Notifier.UndoShowActiveDraftingCC();
                        researcher.IsCCActiveDraftingClicked = false;
                        m_ribbon.InvalidateControl("button_ActiveDrafting");
                    }

                    researcher.Notifier.UndoShepardize();
                    researcher.Notifier.UndoShowCitedCases();

                    // Permalink flags and every related button label go back to their defaults to
                    // match the undone state.
                    researcher.IsPermanentHyperlinkPressed = false;
                    researcher.IsPermanentShepLinkPressed = false;
                    researcher.LinktoCiteLabel = string.Empty;
                    researcher.Notifier.UndoPermanentHyperlink();
                    researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                    researcher.PermaLinkButtonLabel = "Create Permalinks";
                    researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                    researcher.LinktoCiteButtonLabel = "Link to Cites";

                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    m_ribbon.InvalidateControl("btnPermanentHyperlink");
                    // isPressed is the toggle's new state: true starts an analysis, false switches
                    // the results off.
                    if (isPressed)
                    {
                        researcher.Notifier.UndoAnalyze();
                        researcher.AnalyzeButtonLabel = "Analyse";
                        m_ribbon.InvalidateControl("btnAnalyze");
                        // The user's setting is saved only if it was not saved already. Once the
                        // flag is true, the current option is the value this code forced to false,
                        // and copying it would overwrite the user's original.
                        if (!_isWordCtrlClickHyperlinkToOpenChanged)
                        {
                            WordCtrlClickHyperlinkToOpen = m_WordApp.Options.CtrlClickHyperlinkToOpen;
                        }
                        m_WordApp.Options.CtrlClickHyperlinkToOpen = false;
                        _isWordCtrlClickHyperlinkToOpenChanged = true;
                        // Turned off so that edits made by the analysis are not recorded as
                        // tracked revisions. The captured value is put back in finally.
                        researcher.Document.TrackRevisions = false;

                        if (ctrl != null)
                        {
                            researcher.AnalyzeLabel = ctrl.Tag;
                        }
                        //To show Progress Dialog when analyzing selected text feature
                        if (selectedRange == null || string.IsNullOrEmpty(selectedRange.Text) || selectedRange.Text.Length < 3 || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AU))
                        {
                            // An empty selection, one shorter than 3 characters, or the AU
                            // adaptation all fall back to the whole document. For example,
                            // selecting "ab" (length 2) analyses the entire document.
                            selectedRange = null;
                        }
                        else
                        {
                            researcher.WordRange = selectedRange;
                            researcher.IsRangeSelected = true;
                        }
                        // Blocks until the modal progress dialog closes, so the lines after it run
                        // only once the analysis has finished or failed.
                        ShepardizeJob(researcher, documentWindow, DocumentOperation.findcitations, selectedRange);

                        researcher.IsRangeSelected = false;
                        _isWordCtrlClickHyperlinkToOpenChanged = true;
                        m_ribbon.InvalidateControl("btnAnalyze");
                    }
                    else
                    {
                        // Puts back the Ctrl+click value saved when the button was pressed.
                        // Clearing the flag allows the next press to save it again.
                        m_WordApp.Options.CtrlClickHyperlinkToOpen = WordCtrlClickHyperlinkToOpen;
                        _isWordCtrlClickHyperlinkToOpenChanged = false;
                        m_ribbon.InvalidateControl("btnShowCitedCasesForNonDT");
                        researcher.IsShepardPressed = false;
                        researcher.IsCitedCasesPressed = false;
                        m_ribbon.InvalidateControl("btnShowCitedCases");
                        researcher.IsLinkShepSignalsClicked = false;
                        researcher.IsBackgroundClicked = false;
                        researcher.AnalyzeLabel = string.Empty;
                        researcher.LinktoCiteLabel = string.Empty;
                        m_ribbon.InvalidateControl("btnAnalyze");
                    }

                    researcher.Document.Saved = documentSavedStatus;
                    researcher.IsProcessing = false;
                }
            }
            catch (TelbenoServiceException telbenoException)
            {
                // Every catch releases IsProcessing so later clicks are not blocked. researcher is
                // null if the failure came before GetOfficeWindow.
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }

                // Service exceptions show their own message text. The other two handlers show the
                // generic AnalyzeError resource instead.
                System.Windows.Forms.MessageBox.Show(
                            telbenoException.Message,
                            CommonFunctions.GetFromResource("ZalsaRenCaption"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(telbenoException);
                // Each handler also reports the error to instrumentation under the Shepardize
                // error category, with the exception message and stack trace.
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ShepardizeErrors.ToString(), telbenoException.Message, telbenoException.StackTrace,OfficeAppType.Word.ToString()));
            }
            catch (NullReferenceException ex)
            {
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }

                // Handled the same way as the general catch below.
                MessageBox.Show(CommonFunctions.GetFromResource("AnalyzeError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ShepardizeErrors.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Word.ToString()));
            }
            catch (Exception ex)
            {
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                MessageBox.Show(CommonFunctions.GetFromResource("AnalyzeError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ShepardizeErrors.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Word.ToString()));
            }
            finally
            {
                // Runs on every path, including the early returns, so the performance message is
                // shown for each click.
                InstrumentationHelper.ShowPerformanceMessage(DocumentOperation.findcitations.ToString());

                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }
                if (isPanesSwitched)
                {
                    if (researcher != null && documentTrackChanges.HasValue)
                    {
                        researcher.Document.TrackRevisions = documentTrackChanges.Value;
                    }

                    // Shows any status text left in ProgressBarStatus. Blank or whitespace-only
                    // text is ignored.
                    if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                    {
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

        }
        #endregion
        #region private methods



        /// <summary>
        /// Runs the analysis with the progress dialog
        /// </summary>
        /// <param name="researcher"></param>
        /// <param name="docWindow"></param>
        /// <param name="docOperation"></param>
        private void ShepardizeJob(IOfficeWindow researcher, DocumentWindow docWindow, DocumentOperation docOperation, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {

            // Cleared at the start of each run, before the progress dialog is created.
            researcher.IsClosed = false;

            #region progress dialog
            try
            {
                if (researcher != null) { researcher.ShowWaitCursor(); }

                #region instrumentation data
                // The instrumentation event depends on the adaptation. AU with an LPAOnly
                // entitlement logs detect-citations; USLE or USLEM log shepard; LUK logs citator;
                // everything else, including AU without LPAOnly, logs keycite.
                if (Preferences.Current.TelbenoUserEntitlement.LPAOnly && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AU))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.RibbonDetectCitations.ToString(), null, OfficeAppType.Word.ToString()));
                }
                else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.USLE) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.USLEM))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.RibbonShepard.ToString(), null, OfficeAppType.Word.ToString()));
                }
                else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LUK))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.RibbonCitator.ToString(), null, OfficeAppType.Word.ToString()));
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.RibbonKeyCite.ToString(), null, OfficeAppType.Word.ToString()));
                }
                #endregion

                researcher.ShowWaitCursor();

                #region process the document if it is not empty
                // The document is checked again here. When it is empty, the pressed and
                // shepardized state is cleared so the toggle shows unpressed.
                if (CommonFunctions.IsDocumentEmtpy(m_WordApp.ActiveDocument))
                {
                    researcher.IsShepardPressed = false;
                    researcher.IsShepardized = false;
                    SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                    researcher.AnalyzeLabel = string.Empty;
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    return;
                }
                #endregion
                #region progress screen
                DocumentOperation progressScreenOperation = DocumentOperation.findcitations;
                // The selection-specific progress text is used only when a range was passed and
                // the adaptation is not AU. The caller already passes null for AU.
                if (selectedRange != null && !TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AU))
                {
                    progressScreenOperation = DocumentOperation.findcitationsselected;
                }
                ProgressForm progressScreen = new ProgressForm(progressScreenOperation); //Loader dialog.
                try
                {
                    // The dispatcher is bound lazily to the current thread, which is the thread
                    // that shows the dialog below.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }
                    // BeginInvoke only queues Shepardize, which cannot run until this thread pumps
                    // messages. That happens inside the ShowDialog modal loop, so the analysis
                    // runs on the UI thread while the dialog is visible.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(
                        DispatcherPriority.Render, (Action)delegate()
                        {
                            Shepardize(researcher, docOperation, docWindow, progressScreen, selectedRange);
                        });

                    // Returns when Shepardize's finally closes the form, or when the form is
                    // closed from its own UI.
                    progressScreen.ShowDialog();
                    // ScreenResult is true only if Shepardize finished without an exception and
                    // found at least one citation. Any other outcome resets the analyze state and
                    // labels.
                    if (!progressScreen.ScreenResult)
                    {
                        SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                        researcher.IsProcessing = false;
                        researcher.IsAnalyzed = false;
                        researcher.AnalyzeLabel = string.Empty;
                        researcher.AnalyzeButtonLabel = "Analyse";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }
                    else
                    {
                        researcher.AnalyzeButtonLabel = "Undo Analyse Links";
                    }
                }
                finally
                {
                    // The form is disposed on every path, including the early return above.
                    if (progressScreen != null)
                    {
                        progressScreen.Dispose();
                    }
                }
                #endregion progress screen

                // Reached only after a successful run, because the failed branch returned earlier.
                PerformanceLogMethods.PerformanceLog(researcher);
            }
            #endregion progress dialog

            finally
            {
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }
            }
        }

        /// <summary>
        /// Detects the citations and runs the analysis on them
        /// </summary>
        /// <param name="researcher"></param>
        /// <param name="docWindow"></param>
        /// <param name="docOperation"></param>
        /// <param name="progressScreen"></param>
        private void Shepardize(IOfficeWindow researcher, DocumentOperation docOperation, DocumentWindow docWindow, ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            BackgroundFunction function = null;
            AnalyzeManager analyzeManager = new AnalyzeManager();
            try
            {

                function = new BackgroundFunction(docWindow);
                dynamic progressViewModel = progressScreen.ViewModel;
                // This work runs on the UI thread, so DoEvents lets the progress dialog repaint
                // with the new step text.
                progressViewModel.UpdateProgress("PreparingDoc");
                System.Windows.Forms.Application.DoEvents();
                TelbenoDocument telbenoDocument = researcher.TelbenoDocument;
                MinerexServiceClient.CitationsAndEntites = string.Empty;
                // Null when detection fails with anything other than an authentication or
                // job-submission error (see GetDTCitations).
                List<DTCitations> dtCitations = GetDTCitations(researcher.Document, telbenoDocument, docOperation, progressViewModel, selectedRange);
                #region PreProcess
                // The button is marked pressed before analysis. Every failure path and the
                // no-citation path set it back to unpressed.
                SetRibbonButtonClicked.SetControlClicked(true, docOperation, researcher, false, false, false);
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                #endregion PreProcess
                #region Detection

                #region Stage 1: Analysis (Detect and Shepardize)

                #region Stage 2: Shepardization
                Context context = researcher.Context;
                // Offsets are set from the current TelbenoDocument before Analyze, which places
                // results using these citation ranges.
                context.InitCitationRangeOffsets(telbenoDocument.RangeOffsets);

                // Called with the detected citations before the shared CitationsAndEntites string
                // is read on the next line.
                BackgroundFunction.GetCitationQueryString(dtCitations);

                var CitationsAndEntites = MinerexServiceClient.CitationsAndEntites;
                // Analyze still runs on an empty string, but its result is replaced with null
                // below, so an empty service result carries no context forward.
                context = analyzeManager.Analyze(CitationsAndEntites, context, telbenoDocument, dtCitations);
                if (string.IsNullOrEmpty(CitationsAndEntites))
                {
                    context = null;
                }
                // IsDTCitation is true whenever detection returned a list, even an empty one, and
                // false when it returned null.
                var obj = new Telbeno.Zalsatia.Common.AnalyzeEventArgs() { Context = context, IsDTCitation = dtCitations != null};
                
                // Applies the results to the document and produces the CitationsCount and
                // EntitiesCount that finally reads.
                function.ExecuteShepardize(obj, progressViewModel, false);
                // Listeners receive the new context, which can be null.
                researcher.Notifier.ContextChanged(context);
                #endregion
                ((OfficeWindow)researcher).AnalyzedRangeFonts = function.m_analyzedRangeFonts;
                // Copies the saved flag from the document BackgroundFunction worked on, so the
                // analysis edits do not leave it changed here.
                researcher.Document.Saved = function.CurrentDocument.Saved;
                researcher.IsProcessing = false;
                #endregion


                #endregion


            }
            #region Exception Handling
            catch (TelbenoAuthenticationException)
            {
                // Authentication failures close the dialog without a message of their own.
                // ScreenResult stays false, so ShepardizeJob resets the button.
                AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
            }
            #region Job submission server telbeno exception
            catch (JobSubmissionServerException exc)
            {
                // The server's own message is shown. The ribbon state is reset as in the other
                // catch blocks.
                JobExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                System.Windows.Forms.MessageBox.Show(exc.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            #endregion
            catch (Exception ex)
            {
                // Any other failure shows the generic BackgroundError resource and is written to
                // the trace.
                ExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                AddInTrace.WriteException(ex);
            }
            #endregion
            finally
            {
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }

                // Any status text left in ProgressBarStatus is shown here, after the dialog work
                // ends.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                if (researcher != null && function != null)
                {
                    if (progressScreen != null)
                    {
                        // Success needs all three exception flags clear and at least one citation.
                        // For example, an error-free run with CitationsCount 0 leaves ScreenResult
                        // false, so ShepardizeJob resets the labels.
                        if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown && function.CitationsCount > 0)
                        {
                            progressScreen.ScreenResult = true;
                        }
                        // Closing the form ends ShowDialog in ShepardizeJob, which then reads
                        // ScreenResult.
                        progressScreen.Close();

                    }
                    // After a cancel, the no-citation reset and warning are skipped.
                    if (!progressScreen.CancelToken.IsCancellationRequested)
                    {
                        // && binds tighter than ||, so this reads (not analyzed and 0 citations)
                        // or (analyzed and 0 citations and 0 entities). For example, an analyzed
                        // document with 0 citations and 3 entities is not reset.
                        if (!researcher.IsAnalyzed && function.CitationsCount == 0 || researcher.IsAnalyzed && function.CitationsCount == 0 && function.EntitiesCount == 0)
                        {
                            SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                            researcher.AnalyzeLabel = string.Empty;
                            researcher.LinktoCiteLabel = string.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            // The warning is suppressed after an exception, because the catch
                            // blocks already reported the failure.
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
        /// Wraps FindDTCitations.Execute. Authentication and job-submission failures propagate to
        /// Shepardize's matching catch blocks; any other exception is traced and returns null, so
        /// the analysis goes on with no citation list.
        /// </summary>
        private List<DTCitations> GetDTCitations(dynamic wordDocumentInstance, dynamic telbenoDocument, DocumentOperation operation, ProgressFormViewModel progressViewModel = null, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            try
            {
                var findDTCitations = new FindDTCitations();
                return findDTCitations.Execute(wordDocumentInstance, telbenoDocument, operation, progressViewModel, selectedRange);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException exc)
            {
                throw exc;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
        /// <summary>
        /// Shows a warning message over the Word window
        /// </summary>
        /// <param name="message"></param>
        private void DisplayWarningMessage(string message)
        {
            // Word is activated before the message box and again after it closes, so the box
            // appears over Word and focus returns to the document.
            m_WordApp.Activate();
            MessageBox.Show(m_WordApp.ActiveWindow as System.Windows.Forms.IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            m_WordApp.Activate();
        }
        #endregion private methods
    }
}
