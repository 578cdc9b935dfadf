/*
 * Runs and undoes background analysis of the active Word document from ribbon buttons, depending
 * on whether the clicked toggle is now pressed. OnBackgroundJobClick checks the preconditions: the
 * pane switch, an empty document, existing append-cited-docs links, the processing flag and form
 * validation. It then turns off track changes and Ctrl+click hyperlink opening, maps the control
 * Id to a DocumentOperation and calls ExecuteBackgroundJob. That method clears results left by
 * other features, opens a modal ProgressForm and queues ExecuteBackground on the UI dispatcher, so
 * the work runs while the dialog is showing. ExecuteBackground gathers citations, sends the query
 * for analysis and applies the results, then reports success through ProgressForm.ScreenResult.
 * Instance flags carry failures from ExecuteBackground back to the click handler's finally block,
 * which signs out after an authentication failure.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.ZALSATIA.Manager.Client;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// Each instance is bound to one ribbon and one Word application. The exception flags are
    /// instance fields, so they are shared by every click handled through the same instance.
    /// </summary>
    public class AnalyzeAction
    {
        #region Private members
        /// <summary>
        /// The ribbon whose controls are invalidated, so Office queries their labels and pressed
        /// state again after each state change.
        /// </summary>
        IRibbonUI m_ribbon = null;
        /// <summary>
        /// Taken from OfficeWindowManager.Current when the instance is built. It resolves a ribbon
        /// control's context to the IOfficeWindow that holds the per-window analysis state.
        /// </summary>
        OfficeWindowManager Manager { get; set; }
        /// <summary>
        /// Can be null if the constructor received null; OnBackgroundJobClick then takes the
        /// application from the control's context before it uses this field.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _application = null;
        /// <summary>
        /// Set by ExecuteBackground when authentication fails. OnBackgroundJobClick's finally block
        /// clears it and signs out, after the progress dialog has closed.
        /// </summary>
        private bool AuthenticationExceptionThrown { get; set; }
        /// <summary>
        /// Set by the non-authentication catch blocks in ExecuteBackground. It blocks the success
        /// result and the "no entities" warning in that method's finally block.
        /// </summary>
        private bool ExceptionThrown { get; set; }
        /// <summary>
        /// Read together with the other two flags in ExecuteBackground's finally block when
        /// deciding the dialog result and whether to warn.
        /// </summary>
        private bool JobExceptionThrown { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Kept private so an instance can only be made with a ribbon and an application.
        /// </summary>
        private AnalyzeAction()
        {
        }

        /// <summary>
        /// AnalyzeAction Constructor
        /// </summary>
        public AnalyzeAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            m_ribbon = ribbon;
            // The window manager is captured once, so every later click uses the same instance.
            Manager = OfficeWindowManager.Current;
            this._application = Application;
            // Starts clear, so the first click's finally block does not sign the user out.
            AuthenticationExceptionThrown = false;
        }
        #endregion

        #region Handlers
        /// <summary>
        /// handler for background analyze click
        /// </summary>
        public void OnBackgroundJobClick(IRibbonControl ctrl,
            bool isPressed,
            ref bool WordCtrlClickHyperlinkToOpen,
            ref bool _permanentLinkPressed,
            ref bool _permanentShepLinkPressed,
            ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Declared outside the try so the catch and finally blocks can reset its state. It
            // stays null if an exception occurs before the window lookup, which is why those
            // blocks check for null.
            IOfficeWindow researcher = null;
            // Stays false unless track changes was on. Only a true value makes the finally block
            // switch track changes back on.
            bool revisionOption = false;
            try
            {
                // The logger is disposed when this block exits, including through the early
                // returns below.
                using (new MethodEntryLogger("OnBackgroundJobClick", "C:\\Main\\Source\\LN.ZALSATIA.LA.Client\\Telbeno.Zalsatia.Ribbon\\RibbonActions\\AnalyzeAction.cs"))
                {
                    SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                    // A false result means the click should not run or undo analysis; the else
                    // branch at the end then only refreshes the background buttons. The ref flags
                    // passed here may also be changed by the pane switch.
                    bool panesSwitched = switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                    InstrumentationHelper.SetPerformanceParameters();
                    // The control's Context is the window the click came from. It falls back to a
                    // plain object when no control is given.
                    object context = new object();
                    if (ctrl != null)
                        context = ctrl.Context;

                    if (panesSwitched)
                    {
                        // The Application property is read through dynamic binding because the
                        // context type is not known at compile time.
                        if (_application == null)
                            this._application = ((dynamic)context).Application;

                        researcher = this.Manager.GetOfficeWindow(context, false);
                        Microsoft.Office.Interop.Word.Document doc = _application.ActiveDocument;
                        DocumentWindow docWindow = DocumentWindowManager.GetDocumentWindow(doc);
                        // The selection is captured before any dialog can change it, so the range
                        // test later uses what was selected at the moment of the click.
                        Microsoft.Office.Interop.Word.Range selectedRange = _application.ActiveDocument.Application.Selection.Range;

                        // An empty document only produces a warning. Nothing has been changed yet,
                        // so refreshing the buttons is enough to show the toggle as unpressed.
                        if (CommonFunctions.IsDocumentEmtpy(doc))
                        {
                            DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            return;
                        }
                        // The user must confirm removing the jump links. Answering No clears the
                        // Background button state and invalidates the whole ribbon before leaving.
                        if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(_application.ActiveDocument))
                        {
                            string message = "If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?";
                            string caption = "Telbeno® for Microsoft® Office";
                            DialogResult result;

                            // Displays the MessageBox.
                            result = System.Windows.Forms.MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                            if (result == System.Windows.Forms.DialogResult.No)
                            {
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.Background, researcher, false, false, false);
                                m_ribbon.Invalidate();
                                return;
                            }
                        }
                        // The click proceeds only when this window is not already running a job.
                        if (!researcher.IsProcessing)
                        {
                            // If validation fails, the buttons are refreshed and nothing else is
                            // changed.
                            if (!Facade.ValidateAndOpenForms())
                            {
                                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                                return;
                            }
                            // An active drafting display is undone before analysis, and its button
                            // is refreshed so its pressed state matches.
                            if (researcher.IsCCActiveDraftingClicked)
                            {
                                researcher.Notifier.UndoShowActiveDraftingCC();
                                researcher.IsCCActiveDraftingClicked = false;
                                m_ribbon.InvalidateControl("button_ActiveDrafting");
                            }

                            // Marked as processing before any work starts; the finally block
                            // clears the flag again on every path.
                            researcher.IsProcessing = true;
                            researcher.LinktoCiteLabel = string.Empty;

                            // Track changes is off for the whole job, so Word does not record the
                            // job's edits as revisions. The finally block restores it through
                            // researcher.Document only when it was on.
                            if (docWindow.CurrentDocument.TrackRevisions)
                            {
                                revisionOption = docWindow.CurrentDocument.TrackRevisions;
                                docWindow.CurrentDocument.TrackRevisions = false;
                            }

                            // True means the toggle has just been pressed and analysis should run;
                            // false means it was released and analysis is undone.
                            if (isPressed)
                            {
                                // The user's Ctrl+click setting is saved into the ref parameter
                                // only when no value is held yet. This stops a repeated run from
                                // overwriting the saved value with the false written on the next
                                // line. Setting the option to false makes a plain click open the
                                // inserted hyperlinks.
                                if (!_isWordCtrlClickHyperlinkToOpenChanged)
                                {
                                    WordCtrlClickHyperlinkToOpen = _application.Options.CtrlClickHyperlinkToOpen;
                                    _application.Options.CtrlClickHyperlinkToOpen = false;
                                }
                                if (ctrl != null)
                                {
                                    // For these three buttons under the FindDocLegalWS adaptation,
                                    // the instrumentation name gets a "CA" marker before the
                                    // control Id. For example, btnFindAll logs
                                    // "Analyze:CAbtnFindAll"; any other case logs
                                    // "Analyze:btnFindAll".
                                    if (ctrl.Id.ToString().Equals("btnFindAll")
                                        || ctrl.Id.ToString().Equals("btnAttorneys")
                                        || ctrl.Id.ToString().Equals("btnCompanies"))
                                    {
                                        TelbenoAdaptation adaptation = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;
                                        if (adaptation.Equals(TelbenoAdaptation.FindDocLegalWS))
                                        {
                                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Analyze.ToString() + ":CA" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString(), null, null, null, null, null));
                                        }
                                        else
                                        {
                                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Analyze.ToString() + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString(), null, null, null, null, null));
                                        }
                                    }

                                    else
                                    {
                                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Analyze.ToString() + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString(), null, null, null, null, null));
                                    }
                                }
                                else
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Analyze.ToString() + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                                // Stays None for any control Id not listed in the switch.
                                DocumentOperation docOperation = DocumentOperation.None;
                                // btnAnalyze and btnFindAll map to Background under the PLC
                                // adaptation and to AnalyzeBackground otherwise. Every other
                                // listed Id maps to one fixed operation.
                                switch (ctrl.Id)
                                {
                                    case "btnAnalyze":
                                    case "btnFindAll":
                                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.PLC)
                                        {
                                            docOperation = DocumentOperation.Background;
                                        }
                                        else
                                        {
                                            docOperation = DocumentOperation.AnalyzeBackground;
                                        }
                                        break;
                                    case "btnCompanies":
                                        docOperation = DocumentOperation.AnalyzeBackgroundCompany;
                                        break;
                                    case "btnLawyers":
                                        docOperation = DocumentOperation.AnalyzeBackgroundLawyer;
                                        break;
                                    case "btnLegalTerms":
                                        docOperation = DocumentOperation.AnalyzeBackgroundLegalTerms;
                                        break;
                                    case "btnLinkShepSignals":
                                        docOperation = DocumentOperation.LinkShepSignals;
                                        break;
                                    case "btnDefinedTerms":
                                        docOperation = DocumentOperation.AnalyzeBackgroundDefinedTerms;
                                        break;
                                    case "btnPrecedents":
                                        docOperation = DocumentOperation.AnalyzeBackgroundPrecedents;
                                        break;
                                    case "btnClauses":
                                        docOperation = DocumentOperation.AnalyzeBackgroundClauses;
                                        break;
                                    case "btnLawfirms":
                                        docOperation = DocumentOperation.AnalyzeBackgroundLawFirm;
                                        break;
                                    case "btnJudges":
                                        docOperation = DocumentOperation.AnalyzeBackgroundJudges;
                                        break;
                                    case "btnOrganizations":
                                        docOperation = DocumentOperation.AnalyzeBackgroundOrganizations;
                                        break;
                                    case "btnAttorneys":
                                        docOperation = DocumentOperation.AnalyzeBackgroundAttorneys;
                                        break;
                                    case "btnLegislationtitles":
                                        docOperation = DocumentOperation.AnalyzeBackgroundlegislationtitles;
                                        break;
                                    case "btnForms":
                                        docOperation = DocumentOperation.AnalyzeBackgroundForms;
                                        break;
                                }

                                // Contract companion task panes are hidden before analysis, but
                                // only when that module is installed.
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled)
                                {
                                    ContractCompanionModule.Instance.HideCCTaskPanes(true);
                                }
                                // The control's Tag becomes the label for the running analysis;
                                // the undo path clears it.
                                researcher.AnalyzeLabel = ctrl.Tag;


                                // A selection is used only under the PLC adaptation and only when
                                // it has at least three characters. Selecting "ab" gives a length
                                // of 2, so the range becomes null and the whole document is
                                // analyzed. Under any other adaptation the selection is always
                                // discarded.
                                if (selectedRange != null
                                    && !string.IsNullOrEmpty(selectedRange.Text)
                                    && selectedRange.Text.Length >= 3)
                                {
                                    TelbenoAdaptation adaptation = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;
                                    if (adaptation.Equals(TelbenoAdaptation.PLC))
                                    {
                                        researcher.WordRange = selectedRange;
                                        researcher.IsRangeSelected = true;
                                    }
                                    else
                                    {
                                        selectedRange = null;
                                    }
                                }
                                else
                                {
                                    selectedRange = null;
                                }


                                // Returns only after the modal progress dialog opened inside
                                // ExecuteBackgroundJob has closed.
                                ExecuteBackgroundJob(researcher, docWindow, docOperation, selectedRange);

                                researcher.IsRangeSelected = false;
                                // Marks the saved Ctrl+click value as held, so the undo path knows
                                // it must restore it. OfficeWindow.IsBackgroundClick is static, so
                                // it is shared by all windows.
                                _isWordCtrlClickHyperlinkToOpenChanged = true;
                                OfficeWindow.IsBackgroundClick = true;
                                m_ribbon.InvalidateControl("btnAnalyze");
                            }
                            else
                            {
                                // Undo path: clears the analysis, puts the user's Ctrl+click
                                // setting back and returns the labels and buttons to their
                                // unpressed state.
                                ExecuteUndoBackground(researcher);
                                // Restores the value saved on the pressed path. The caller must
                                // pass the same storage on every click for the right setting to
                                // come back.
                                _application.Options.CtrlClickHyperlinkToOpen = WordCtrlClickHyperlinkToOpen;
                                _isWordCtrlClickHyperlinkToOpenChanged = false;
                                OfficeWindow.IsBackgroundClick = false;
                                researcher.IsProcessing = false;
                                researcher.AnalyzeButtonLabel = "Analyse";
                                researcher.AnalyzeLabel = string.Empty;
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.AnalyzeBackground, researcher, false, false, false);
                                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            }
                        }
                    }
                    else
                    {
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    }
                }
            }
            catch (TelbenoServiceException ex)
            {
                // The button state and processing flag are reset only when the window had been
                // resolved before the failure.
                if (researcher != null)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.None, researcher, false, false, false);
                    researcher.IsProcessing = false;
                }
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                // The instrumentation functionality is BackgroundError for the two total-drafting
                // adaptations and Analyze for every other adaptation. The last field joins the
                // message and the session id, as in "wa_ErrorMessage:<message>|<session>||".
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoTotalDrafting) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CanadianTotalDrafting)) ? InstrumentationFunctionality.BackgroundError.ToString() : InstrumentationFunctionality.Analyze.ToString(), InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.APIError.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Word.ToString()));
                // A service exception shows its own message; the other two handlers show the
                // generic BackgroundError resource text instead.
                System.Windows.Forms.MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
            catch (NullReferenceException ex)
            {
                // Handled like the general case below, including the generic error text.
                if (researcher != null)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.None, researcher, false, false, false);
                    researcher.IsProcessing = false;
                }
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoTotalDrafting) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CanadianTotalDrafting)) ? InstrumentationFunctionality.BackgroundError.ToString() : InstrumentationFunctionality.Analyze.ToString(), InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.APIError.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Word.ToString()));
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                if (researcher != null)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.None, researcher, false, false, false);
                    researcher.IsProcessing = false;
                }
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoTotalDrafting) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CanadianTotalDrafting)) ? InstrumentationFunctionality.BackgroundError.ToString() : InstrumentationFunctionality.Analyze.ToString(), InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.APIError.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Word.ToString()));
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // Restores the normal cursor on every path. Track changes is switched back on only
                // when it was on before the click.
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                    if (revisionOption)
                        researcher.Document.TrackRevisions = revisionOption;
                }

                // The flag is cleared before signing out, so a later click does not sign out
                // again.
                if (AuthenticationExceptionThrown)
                {
                    AuthenticationExceptionThrown = false;
                    Facade.SignOutFromZalsatia();
                }

                // ProgressBarStatus.ProgressMessageText is static and may have been set during the
                // job. Text made only of whitespace is ignored. The text is then cleared so the
                // next click does not show it again.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ProgressBarStatus.ProgressMessageText = string.Empty;
                // The performance message is shown only for the run path, not for undo.
                if (isPressed)
                {
                    InstrumentationHelper.ShowPerformanceMessage("OnBackgroundClick");
                }

                // Clears the processing flag on every exit, including the early returns inside the
                // try.
                if (researcher != null)
                    researcher.IsProcessing = false;
            }
        }
        #endregion

        #region Private method
        /// <summary>
        /// Execute Undo background
        /// </summary>
        /// <param name="researcher"></param>
        public static void ExecuteUndoBackground(IOfficeWindow researcher)
        {
            // Static, so it needs no instance. A null window does nothing. Exceptions are logged
            // and not rethrown, so the caller still restores its own state. The wait cursor set
            // here is reset by the caller's finally block.
            try
            {
                if (researcher != null)
                {
                    researcher.ShowWaitCursor();
                    researcher.IsBackgroundClicked = false;
                    researcher.IsShepardPressed = false;
                    researcher.IsCitedCasesPressed = false;
                    researcher.IsPermanentHyperlinkPressed = false;
                    researcher.IsPermanentShepLinkPressed = false;
                    researcher.IsHighlightAllClicked = false;
                    researcher.AnalyzeLabel = string.Empty;
                    // The pressed flags are cleared before the notifier undoes the analysis
                    // markup.
                    researcher.Notifier.UndoAnalyze();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Clears results left by other features, runs ExecuteBackground under a modal progress
        /// dialog, then sets the button labels from the dialog's ScreenResult. Every exception is
        /// logged and swallowed, so the caller always sees a normal return.
        /// </summary>
        private void ExecuteBackgroundJob(IOfficeWindow researcher, DocumentWindow docWindow, DocumentOperation docOperation, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            using (new MethodEntryLogger("ExecuteBackgroundJob", "C:\\Main\\Source\\LN.ZALSATIA.LA.Client\\Telbeno.Zalsatia.Ribbon\\RibbonActions\\AnalyzeAction.cs"))
            {
                try
                {
                    // Earlier results are undone in a fixed order: appended cited-doc links,
                    // analysis, cited cases, then permalinks. Each step is followed by a label
                    // reset and invalidation of the affected buttons.
                    researcher.Notifier.UndoAppendCitedLinks();
                    researcher.ShowWaitCursor();

                    researcher.IsShepardPressed = false;
                    researcher.IsShepardized = false;
                    researcher.Notifier.UndoAnalyze();

                    researcher.IsCitedCasesPressed = false;
                    researcher.Notifier.UndoShowCitedCases();
                    researcher.AnalyzeButtonLabel = "Analyse";
                    researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                    researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                    m_ribbon.InvalidateControl("btnShowCitedCases");
                    m_ribbon.InvalidateControl("btnShowCitedCasesForNonDT");

                    researcher.IsPermanentHyperlinkPressed = false;
                    researcher.IsPermanentShepLinkPressed = false;
                    researcher.LinktoCiteLabel = string.Empty;
                    researcher.Notifier.UndoPermanentHyperlink(null, null);
                    researcher.PermaLinkButtonLabel = "Create Permalinks";
                    researcher.LinktoCiteButtonLabel = "Link to Cites";
                    m_ribbon.InvalidateControl("btnLinktoCite");
                    m_ribbon.InvalidateControl("btnPermanentHyperlink");

                    // The active document is checked again after the undo calls. If it is empty,
                    // the operation's button is released and the method returns before any dialog
                    // opens.
                    if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                    {
                        SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                        researcher.AnalyzeLabel = string.Empty;
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }
                    // The progress dialog shows the Background style unless a selection was passed
                    // under an adaptation other than PLC. In that case it shows the Analyze style.
                    var inprogressScreenDisplay = DocumentOperation.Background;
                    if (selectedRange != null)
                    {
                        if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.PLC))
                        {
                            inprogressScreenDisplay = DocumentOperation.Analyze;
                        }
                    }
                    using (ProgressForm progressScreen = new ProgressForm(inprogressScreenDisplay, false))
                    {
                        // The dispatcher is captured on first use from the current thread, which
                        // is the ribbon's UI thread.
                        if (UIThreadSynchronization.Dispatcher == null)
                        {
                            UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        }
                        // BeginInvoke must come before ShowDialog, because ShowDialog blocks. The
                        // queued call runs on this same thread once the dialog's message loop is
                        // pumping, so the dialog is already visible while the work runs.
                        UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() => ExecuteBackground(researcher, docOperation, docWindow, progressScreen, selectedRange)));
                        progressScreen.ShowDialog();
                        // ScreenResult becomes true only in ExecuteBackground's finally block. A
                        // false value releases the button and resets the processing, analyzed and
                        // label state.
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
                        // After a successful run, the analyze button reads as an undo action and
                        // the other feature labels return to their defaults.
                        researcher.AnalyzeButtonLabel = "Undo Analyse Links";
                        researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                        researcher.PermaLinkButtonLabel = "Create Permalinks";
                        researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                        researcher.LinktoCiteButtonLabel = "Link to Cites";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                    }
                    // Performance is logged only after the dialog has closed and the job is
                    // complete.
                    PerformanceLogMethods.PerformanceLog(researcher);
                }
                catch (Exception e)
                {
                    AddInTrace.WriteException(e);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread inside the progress dialog's message loop. The DoEvents calls let
        /// the dialog repaint between steps. Closing progressScreen in the finally block ends the
        /// ShowDialog call in ExecuteBackgroundJob.
        /// </summary>
        private void ExecuteBackground(IOfficeWindow researcher, DocumentOperation docOperation, DocumentWindow docWindow, ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            using (new MethodEntryLogger("ExecuteBackground", "C:\\Main\\Source\\LN.ZALSATIA.LA.Client\\Telbeno.Zalsatia.Ribbon\\RibbonActions\\AnalyzeAction.cs"))
            {
                // Stays null if an exception occurs before construction; the finally block checks
                // for that.
                BackgroundFunction bgEvent = null;
                AnalyzeManager Analyzer = new AnalyzeManager();
                try
                {
                    bgEvent = new BackgroundFunction(docWindow);
                    progressScreen.ViewModel.UpdateProgress("PreparingDoc");
                    System.Windows.Forms.Application.DoEvents();
                    TelbenoDocument telbenoDocument = researcher.TelbenoDocument;
                    MinerexServiceClient.CitationsAndEntites = string.Empty;
                    // Returns null when citation gathering fails with an error that is neither an
                    // authentication nor a job-submission error. IsDTCitation below is then false.
                    List<DTCitations> dtcitations = GetDTCitations(researcher.Document, telbenoDocument, docOperation, progressScreen.ViewModel, selectedRange);
                    // The operation's button is marked pressed before the server call, so the
                    // ribbon shows it as active while the job runs.
                    SetRibbonButtonClicked.SetControlClicked(true, docOperation, researcher, false, false, false);
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                    Context context = researcher.Context;
                    // The context gets the document's range offsets before Analyze uses it.
                    context.InitCitationRangeOffsets(telbenoDocument.RangeOffsets);

                    // This fills the static MinerexServiceClient.CitationsAndEntites as a side
                    // effect. It was cleared above so a previous run's query cannot leak into this
                    // one.
                    BackgroundFunction.GetCitationQueryString(dtcitations);
                    var query = MinerexServiceClient.CitationsAndEntites;
                    // Analyze is called even when the query is empty. In that case its context is
                    // replaced with null just below, so the notifier and ExecuteAnalyze receive
                    // null.
                    context = Analyzer.Analyze(query, context, telbenoDocument, dtcitations);

                    if (string.IsNullOrEmpty(query))
                        context = null;

                    AnalyzeEventArgs analyzeEventArgs = new AnalyzeEventArgs() { Context = context, IsDTCitation = dtcitations != null ? true : false };

                    // The third argument is true only under the PLC adaptation.
                    bgEvent.ExecuteAnalyze(analyzeEventArgs, progressScreen.ViewModel, TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.PLC) ? true : false);
                    researcher.Notifier.ContextChanged(context);
                    ((OfficeWindow)researcher).AnalyzedRangeFonts = bgEvent.m_analyzedRangeFonts;
                    researcher.IsAnalyzed = true;
                    System.Windows.Forms.Application.DoEvents();
                    // Marks the document as changed, so Word treats it as unsaved after links are
                    // added.
                    researcher.Document.Saved = false;
                    researcher.IsProcessing = false;
                }
                catch (TelbenoAuthenticationException)
                {
                    // No message is shown here. The sign-out happens in OnBackgroundJobClick's
                    // finally block once the dialog has returned.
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
                catch (JobSubmissionServerException ex)
                {
                    // A job-submission failure shows the server-supplied message rather than the
                    // generic resource text.
                    ExceptionThrown = true;
                    if (progressScreen != null)
                    {
                        progressScreen.Close();
                    }
                    SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                    researcher.AnalyzeLabel = string.Empty;
                    researcher.LinktoCiteLabel = string.Empty;
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    System.Windows.Forms.MessageBox.Show(ex.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                catch (Exception ex)
                {
                    ExceptionThrown = true;
                    if (progressScreen != null)
                    {
                        progressScreen.Close();
                    }
                    SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                    researcher.AnalyzeLabel = string.Empty;
                    researcher.LinktoCiteLabel = string.Empty;
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                    AddInTrace.WriteException(ex);
                }
                finally
                {
                    if (researcher != null)
                    {
                        researcher.ShowNormalCursor();
                    }
                    // Shows any status message that was set during the job.
                    if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                    {
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    if (researcher != null)
                    {
                        if (bgEvent != null)
                        {
                            if (progressScreen != null)
                            {
                                // Because && binds tighter than ||, this reads as (no flag set and
                                // CitationsCount > 0) or EntitiesCount > 0. For example, 0
                                // citations and 2 entities gives true even when a flag is set.
                                if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown && bgEvent.CitationsCount > 0 || bgEvent.EntitiesCount > 0)
                                    progressScreen.ScreenResult = true;
                                progressScreen.Close();
                            }
                            // A cancelled run produces no "nothing found" warning.
                            if (!progressScreen.CancelToken.IsCancellationRequested)
                            {
                                // Warns when nothing was analyzed and no citations were found, or
                                // when analysis ran but found 0 citations and 0 entities. An
                                // analyzed run with 0 citations and 3 entities gives no warning.
                                if ((!researcher.IsAnalyzed && bgEvent.CitationsCount == 0) || (researcher.IsAnalyzed && bgEvent.CitationsCount == 0 && bgEvent.EntitiesCount == 0))
                                {
                                    SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                                    researcher.AnalyzeLabel = string.Empty;
                                    researcher.LinktoCiteLabel = string.Empty;
                                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                                    // The warning is suppressed when a failure has already been
                                    // reported to the user.
                                    if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown)
                                    {
                                        DisplayWarningMessage(CommonFunctions.GetFromResource("NoEntitiesOrCitations"));
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Authentication and job-submission failures propagate to ExecuteBackground's matching
        /// handlers. Any other failure is logged and turned into a null result, so analysis
        /// continues without citations. The Word and document arguments are dynamic and bound at
        /// run time.
        /// </summary>
        private List<DTCitations> GetDTCitations(dynamic wordDocumentInstance, dynamic telbenoDocument, DocumentOperation operation, ProgressFormViewModel progressViewModel = null, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            try
            {
                FindDTCitations findDt = new FindDTCitations();
                return findDt.Execute(wordDocumentInstance, telbenoDocument, operation, progressViewModel, selectedRange);
            }
            catch (TelbenoAuthenticationException)
            {
                // Rethrown as a new instance, which ExecuteBackground's authentication handler
                // catches.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex2)
            {
                throw ex2;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Word is activated before and after the box, so focus returns to Word when it closes. The
        /// as cast yields null when the window does not implement IWin32Window, and the box is then
        /// shown without an owner.
        /// </summary>
        private void DisplayWarningMessage(string message)
        {
            _application.Activate();
            System.Windows.Forms.MessageBox.Show(_application.ActiveWindow as System.Windows.Forms.IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"),
                 MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
            _application.Activate();
        }


        #endregion

    }
}
