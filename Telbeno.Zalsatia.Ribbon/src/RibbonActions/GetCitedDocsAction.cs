/*
 * Handles the Get Cited Docs ribbon toggle in Word: it finds the citations in the active document
 * or the user's selection, analyzes them, and shows the results in a task pane.
 * OnShowCitedCasesJobClick validates, switches panes and removes earlier link and analysis markup.
 * A press then starts the job, while an unpress restores Word's Ctrl+click hyperlink option.
 * ShowCitedCasesJob picks the operation type, opens a modal ProgressForm and queues ShowCitedCases
 * on the dispatcher. ShowCitedCases calls GetCitedCases to find and analyze citations, then runs
 * the background action and sends the first citation to the pane. The exception flags set by the
 * two worker methods are read by the worker's finally block and by the click handler's finally
 * block, which signs out after an authentication failure.
 */
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Diagnostics.Service;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Ribbon.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// Class to handle event of the Get Cited Docs button
    /// </summary>
    public class GetCitedDocsAction
    {
        #region Private Members
        /// <summary>
        /// Ribbon used to invalidate controls so Word re-reads their labels and pressed states;
        /// InvalidateRibbon skips the call when this is null.
        /// </summary>
        IRibbonUI m_ribbon;
        /// <summary>
        /// Taken from OfficeWindowManager.Current in the public constructor and used to look up the
        /// IOfficeWindow that belongs to the clicked control's context.
        /// </summary>
        private Telbeno.Zalsatia.Client.OfficeWindowManager Manager { get; set; }
        /// <summary>
        /// Word application that every document access goes through; if the constructor received
        /// null, the click handler fills it from the control context.
        /// </summary>
        Microsoft.Office.Interop.Word.Application _application;
        /// <summary>
        /// Set by GetCitedCases or ShowCitedCases when the authentication exception is caught; the
        /// click handler's finally block clears it and signs the user out.
        /// </summary>
        bool AuthenticationExceptionThrown { get; set; }
        /// <summary>
        /// Set by the general catch blocks in GetCitedCases and ShowCitedCases; ShowCitedCases
        /// reads it in its finally block to hide the pane and skip the no-citations warning.
        /// </summary>
        bool ExceptionThrown { get; set; }
        /// <summary>
        /// Set when a job submission exception is caught in either worker method and read alongside
        /// the other two flags when ShowCitedCases finishes.
        /// </summary>
        bool JobExceptionThrown { get; set; }
        #region Methods
        // methods

        /// <summary>
        /// This is a private constructor
        /// </summary>
        private GetCitedDocsAction()
        {

        }

        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="ribbon"> Ribbon instance</param>
        public GetCitedDocsAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            // The ribbon may be null here; only InvalidateRibbon guards against that.
            m_ribbon = ribbon;
            // Captured once, so every later click on this instance uses the same window manager.
            Manager = OfficeWindowManager.Current;
            _application = Application;
            // Only this flag is set explicitly; the other two bool properties start at their
            // default of false.
            AuthenticationExceptionThrown = false;
        }
        #endregion Methods
        #endregion Private Members

        /// <summary>
        /// Method to execute the  Get Cited Docs job
        /// </summary>
        /// <param name="ctrl">button control</param>
        /// <param name="isPressed">Property to check if the button is pressed or not</param>
        public void OnShowCitedCasesJobClick(IRibbonControl ctrl, bool isPressed, ref bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // With no control, the lookup below receives this plain object instead of a ribbon
            // context.
            object parameter = new object();
            if (ctrl != null)
                parameter = ctrl.Context;

            var researcher = default(IOfficeWindow);
            if (_application == null)
                _application = (parameter as dynamic).Application;
            var docWindow = default(DocumentWindow);

            // If validation fails, both button variants are reset and the method returns before
            // the try block, so no instrumentation, pane switching or finally-block work happens.
            if (!Telbeno.Zalsatia.Client.Facade.ValidateAndOpenForms())
            {
                {
                    InvalidateRibbon("btnShowCitedCases");
                    InvalidateRibbon("btnShowCitedCasesForNonDT");
                    return;
                }
            }

            try
            {
                // Starts performance measurement; the matching ShowPerformanceMessage call in the
                // finally block runs only when the button was pressed.
                InstrumentationHelper.SetPerformanceParameters();
                Telbeno.Zalsatia.Ribbon.Helpers.SwitchPanes switchPanes = new Telbeno.Zalsatia.Ribbon.Helpers.SwitchPanes(m_ribbon, _application);
                // SwitchPanes decides whether the pane should be used and may update the caller's
                // ref flags; a false result leads to the else branch, which only refreshes the two
                // buttons.
                Boolean paneToOpen = switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);

                // May return null, in which case the pane branch does nothing at all and only the
                // finally block runs.
                researcher = Manager.GetOfficeWindow(parameter, false);
                docWindow = DocumentWindowManager.GetDocumentWindow(this._application.ActiveDocument);

                // The selection is read before the undo steps below change the document, so it
                // reflects what the user had selected at click time.
                Microsoft.Office.Interop.Word.Range selectedRange = _application.ActiveDocument.Application.Selection.Range;

                if (paneToOpen) // Execute the jobs and close the previous pane If user has chosen to use the pane
                {
                    // The IsProcessing check stops a second click from starting another run while
                    // one is still in progress.
                    if (researcher != null && !researcher.IsProcessing)
                    {
                        researcher.AnalyzeLabel = string.Empty;
                        researcher.LinktoCiteLabel = string.Empty;
                        // Removing earlier Append Cited Docs jump links needs the user's consent;
                        // on No the button is unpressed, the whole ribbon is invalidated and
                        // nothing else changes.
                        if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(_application.ActiveDocument))
                        {
                            if (MessageBox.Show("If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                            {
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.GetCitedDocs, researcher, false, false, false);
                                m_ribbon.Invalidate();
                                return;
                            }
                        }

                        // show a warning message if the document is empty and we are doing the Get Cited Docs
                        if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                        {
                            // Reports the empty document to the user; ShowCitedCasesJob repeats
                            // the same check later but returns silently.
                            DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                            InvalidateRibbon("btnShowCitedCases");
                            InvalidateRibbon("btnShowCitedCasesForNonDT");
                            return;
                        }
                        // Marks the window busy; it is cleared at the end of this branch, by
                        // ShowCitedCases on success, on a cancelled progress dialog, and in every
                        // catch block.
                        researcher.IsProcessing = true;
                        #region ExecuteJobs
                        // Execute the Get Cited Docs job
                        AddInTrace.WriteInfo("Pull cite is clicked");
                        // The cleanup and job steps below run only when the click came from a
                        // ribbon control that carries a context.
                        if (ctrl != null && ctrl.Context != null)
                        {
                            // Undo CL links
                            researcher.Notifier.UndoAppendCitedLinks(); 

                            // Undo Active Drafting if it was clicked
                            if (researcher.IsCCActiveDraftingClicked)
                            {
                                // Active Drafting output is removed and its flag cleared before
                                // its button is refreshed, so the ribbon shows it as unpressed.
                                researcher.Notifier.UndoShowActiveDraftingCC();
                                researcher.IsCCActiveDraftingClicked = false;
                                m_ribbon.InvalidateControl("button_ActiveDrafting");
                            }
                            
                            researcher.Notifier.UndoShowCitedCases(); // Undo CitedCases Notifier 

                            // Pending window messages are processed first, before screen updating
                            // is turned off for the bulk document changes that follow.
                            System.Windows.Forms.Application.DoEvents();
                            // Screen updating stays off while the earlier analysis and permanent
                            // hyperlinks are removed and is turned back on after the labels are
                            // reset.
                            docWindow.CurrentDocument.Application.ScreenUpdating = false;
                            researcher.Notifier.UndoAnalyze(); // Undo analyse or citecases
                            researcher.IsPermanentHyperlinkPressed = false;
                            researcher.IsPermanentShepLinkPressed = false;
                            researcher.LinktoCiteLabel = string.Empty;
                            researcher.Notifier.UndoPermanentHyperlink(null, null);
                            // Every feature label goes back to its default text, so the ribbon
                            // starts from a clean state before the job sets the Undo labels on
                            // success.
                            researcher.AnalyzeButtonLabel = "Analyse";
                            researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                            researcher.PermaLinkButtonLabel = "Create Permalinks";
                            researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                            researcher.LinktoCiteButtonLabel = "Link to Cites";
                           
                            // Makes the ribbon re-read the labels just reset above.
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            docWindow.CurrentDocument.Application.ScreenUpdating = true;
                            InvalidateRibbon("btnPermanentHyperlink");

                            // isPressed true means the toggle was switched on and a run starts;
                            // false means it was switched off and the Ctrl+click option is
                            // restored.
                            if (isPressed)
                            {
                                //Saving the original state of the Ctrl option defined in document in case Get Cited Docs is run for the first time.
                                if (!_isWordCtrlClickHyperlinkToOpenChanged)
                                {
                                    // The original option is saved only on the first run. For
                                    // example, if the user had it set to true, this run saves true
                                    // and sets false. A later run sees the changed flag and does
                                    // not overwrite the saved true with false. The saved value
                                    // lives in the caller's ref variable.
                                    WordCtrlClickHyperlinkToOpen = _application.Options.CtrlClickHyperlinkToOpen;
                                    _application.Options.CtrlClickHyperlinkToOpen = false;
                                }

                                // A selection shorter than 3 characters counts as no selection, so
                                // a bare caret or a two-character selection such as "ab" runs the
                                // job on the whole document.
                                if (selectedRange == null || string.IsNullOrEmpty(selectedRange.Text) || selectedRange.Text.Length < 3)
                                {
                                    selectedRange = null;
                                    ShowCitedCasesJob(researcher, docWindow, DocumentOperation.GetCitedDocs, selectedRange);
                                    // Recording the change only after the job has run lets the
                                    // unpress path know there is an original option value to
                                    // restore.
                                    _isWordCtrlClickHyperlinkToOpenChanged = true;
                                }
                                else if (Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Raw))
                                {
                                    // In the Raw adaptation the user chooses between the selected
                                    // text and the whole document.
                                    CustomMessageReturn msgReturn = CustomMessageBox.Show("You have selected text in the document. You can perform Get Cited Documents on just the selected text, or you can review the full document.", Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question);
                             
                                    // On NO the run is abandoned: the button is unpressed and the
                                    // busy and pressed flags are cleared without starting the job.
                                    if (msgReturn.Equals(CustomMessageReturn.NO))
                                    {
                                        SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.GetCitedDocs, researcher, false, false, false);
                                        researcher.IsProcessing = false;
                                        researcher.IsShepardPressed = false;
                                         InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                                    }
                                    else
                                    {
                                        // On YES the selection is stored on the window so the job
                                        // works on that range only.
                                        if (msgReturn.Equals(CustomMessageReturn.YES))
                                        {
                                            researcher.WordRange = selectedRange;
                                            researcher.IsRangeSelected = true;
                                        }
                                        // A CANCEL result falls back to the whole document by
                                        // clearing the range.
                                        if (msgReturn.Equals(CustomMessageReturn.CANCEL))
                                            selectedRange = null;

                                        ShowCitedCasesJob(researcher, docWindow, DocumentOperation.GetCitedDocs, selectedRange);
                                        // ShowCitedCasesJob blocks on the modal progress dialog,
                                        // so the range flag is cleared only after the run has
                                        // finished or been cancelled.
                                        researcher.IsRangeSelected = false;
                                        _isWordCtrlClickHyperlinkToOpenChanged = true;
                                    }
                                }
                                else
                                {
                                    // Outside the Raw adaptation, a selection of 3 or more
                                    // characters always runs on the selected text without asking.
                                    researcher.WordRange = selectedRange;
                                    researcher.IsRangeSelected = true;
                                    ShowCitedCasesJob(researcher, docWindow, DocumentOperation.GetCitedDocs, selectedRange);
                                    researcher.IsRangeSelected = false;
                                    _isWordCtrlClickHyperlinkToOpenChanged = true;
                                }
                            }
                            else
                            {
                                // On unpress, Word's Ctrl+click option is restored from the saved
                                // value and the flag is cleared, so the next press saves the
                                // option again.
                                _application.Options.CtrlClickHyperlinkToOpen = WordCtrlClickHyperlinkToOpen;
                                _isWordCtrlClickHyperlinkToOpenChanged = false;
                                researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                                researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                                m_ribbon.InvalidateControl("btnShowCitedCases");
                            }

                            // Flags the document as modified, since the undo steps and the job
                            // have changed its contents.
                            researcher.Document.Saved = false;
                            researcher.IsProcessing = false;
                        }
                        #endregion ExecuteJobs
                    }
                }
                else
                {
                    // The pane was not chosen, so only the two button variants are refreshed to
                    // drop their pressed look.
                    InvalidateRibbon("btnShowCitedCases");
                    InvalidateRibbon("btnShowCitedCasesForNonDT");
                }

            }
            catch (TelbenoServiceException exp)
            {
                // Each catch block first resets both buttons and the busy flag, then shows or logs
                // the error; this one uses a Stop icon and the exception's own message.
                InvalidateRibbon("btnShowCitedCases");
                InvalidateRibbon("btnShowCitedCasesForNonDT");
                if (researcher != null)
                    researcher.IsProcessing = false;
                MessageBox.Show(exp.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, 0);
                 AddInTrace.WriteException(exp);
                 Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Application.ToString(), exp.Message, exp.StackTrace, OfficeAppType.Word.ToString()));
                 // The log payload is built as "wa_ErrorMessage:" plus the message, "|", the
                 // session id and "||"; the same format is used in every catch block below.
                 Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.getCitedDocs.ToString(), InstrumentationCategory.getCitedDocs.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + exp.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (JobSubmissionServerException exp)
            {
                // Job submission failures raised inside the worker methods are caught there, so
                // this block handles only those that reach the handler directly.
                InvalidateRibbon("btnShowCitedCases");
                InvalidateRibbon("btnShowCitedCasesForNonDT");
                if (researcher != null)
                    researcher.IsProcessing = false;
                MessageBox.Show(exp.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                 AddInTrace.WriteException(exp);
                 Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Application.ToString(), exp.Message, exp.StackTrace, OfficeAppType.Word.ToString()));
                 Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.getCitedDocs.ToString(), InstrumentationCategory.getCitedDocs.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + exp.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));

            }
            catch (NullReferenceException expNew)
            {

                // A null reference shows a generic resource message instead of the exception text.
                InvalidateRibbon("btnShowCitedCases");
                InvalidateRibbon("btnShowCitedCasesForNonDT");
                if (researcher != null)
                    researcher.IsProcessing = false;
                MessageBox.Show(CommonFunctions.GetFromResource("GenericUserMessageOnFinalException"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                 AddInTrace.WriteException(expNew);
                 Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Application.ToString(), expNew.Message, expNew.StackTrace, OfficeAppType.Word.ToString()));
                 Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.getCitedDocs.ToString(), InstrumentationCategory.getCitedDocs.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + expNew.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (Exception exp)
            {
                // Any other exception is traced and instrumented without a message box.
                InvalidateRibbon("btnShowCitedCases");
                InvalidateRibbon("btnShowCitedCasesForNonDT");
                if (researcher != null)
                    researcher.IsProcessing = false;
                 AddInTrace.WriteException(exp);
                 Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Application.ToString(), exp.Message, exp.StackTrace, OfficeAppType.Word.ToString()));
                 Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.getCitedDocs.ToString(), InstrumentationCategory.getCitedDocs.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + exp.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            finally
            {
                // Runs on every path inside the try, including the early returns after the consent
                // prompt and the empty-document warning.
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }
                // The authentication flag is set by the worker methods; here it is cleared first
                // and then the user is signed out, so one failure leads to exactly one sign-out.
                if (AuthenticationExceptionThrown)
                {
                    AuthenticationExceptionThrown = false;
                    Facade.SignOutFromZalsatia();
                }
                if (isPressed)
                {
                    InstrumentationHelper.ShowPerformanceMessage("Get Cited Docs");

                }
              
                #region Check for Global Progress Bar Status
                // The Trim check skips a message that contains only whitespace, so only real text
                // opens the dialog.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                #endregion

            }
        }

        /// <summary>
        /// Method to run the Get Cited Docs job on the document or the selected text
        /// </summary>
        /// <param name="researcher">Telbeno Office Window</param>
        /// <param name="docWindow">Doc Window</param>
        /// <param name="docOperation">Document Operation</param>
        /// <param name="selectedRange">Range Selected</param>
        private void ShowCitedCasesJob(IOfficeWindow researcher, DocumentWindow docWindow, DocumentOperation docOperation, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            // Reset before the try block so the window is treated as open for this run.
            researcher.IsClosed = false;
            try
            {
                // Marked pressed before the empty check, which clears it again on an empty
                // document.
                researcher.IsCitedCasesPressed = true;
                researcher.AnalyzeLabel = string.Empty;
                // Verify if the document is not empty
                if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                {
                    // This empty-document path returns without a warning, unlike the click
                    // handler's check.
                    researcher.IsShepardPressed = false;

                    researcher.IsCitedCasesPressed = false;
                    m_ribbon.InvalidateControl("btnShowCitedCasesForNonDT");
                    m_ribbon.InvalidateControl("btnShowCitedCases");
                    return;
                }

                //Instrumentation
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.getCitedDocs.ToString(), null, OfficeAppType.Word.ToString(), null, null, null, null, null));

                // The default is GetCitedDocs; with hyperlinks excluded and signals hidden it
                // becomes GetCitedDocsWithoutHyperLinkAndSignal. This value only configures the
                // ProgressForm, while ShowCitedCases receives docOperation unchanged.
                DocumentOperation docType = DocumentOperation.GetCitedDocs;
                if (!Preferences.Current.IncludeHyperlinkinGCD && Preferences.Current.DoNotShowSignalsGCD)
                    docType = DocumentOperation.GetCitedDocsWithoutHyperLinkAndSignal;
                if (selectedRange != null)
                {
                    // Selected-text variants apply only outside the Raw adaptation. For example, a
                    // selection with hyperlinks included gives GetCitedDocsForSelectedText, while
                    // hyperlinks excluded plus signals hidden gives the WithoutHyperLinkAndSignal
                    // selected-text variant.
                    if (!Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Raw))
                    {
                        if (Preferences.Current.IncludeHyperlinkinGCD || !Preferences.Current.DoNotShowSignalsGCD)
                            docType = DocumentOperation.GetCitedDocsForSelectedText;

                        else
                            docType = DocumentOperation.GetCitedDocsWithoutHyperLinkAndSignalForSelectedText;
                    }
                }
                // The task pane is shown before the progress dialog opens, so results have
                // somewhere to appear.
                researcher.ShowCustomTaskPane();
                // The using block disposes the progress form after the modal dialog closes.
                using (Telbeno.Zalsatia.Helper.ProgressForm progressScreen = new Telbeno.Zalsatia.Helper.ProgressForm(docType, false))
                {
                    // Stored on the window so other code, including the worker's catch blocks, can
                    // reach and close the progress form.
                    researcher.ProgressBar = progressScreen;
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        // The dispatcher is captured lazily from the current thread the first time
                        // a run needs it.
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // The work is queued at Render priority instead of being called directly, so
                    // ShowDialog can display the form first and the queued ShowCitedCases runs
                    // while the dialog is open.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
                    {
                        ShowCitedCases(researcher, docOperation, docWindow, progressScreen, selectedRange);
                    }));

                    // Blocks until the dialog closes; ShowCitedCases sets ScreenResult to true
                    // only when citations were found without any exception flag set.
                    progressScreen.ShowDialog();//Show Custom Progress Bar
                    
                    // If the boolean value is false the progress bar appears to be cancelled so we 
                    // need to undo the clicked color to show that it has been cancelled
                    if (!progressScreen.ScreenResult)
                    {
                        // A false result undoes the pressed state and labels and returns before
                        // the success labels are applied.
                        SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                        researcher.IsProcessing = false;
                        researcher.IsShepardPressed = false;
                        researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                        researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }
                    
                    // On success the two features that now hold document markup switch their
                    // labels to their Undo text, so the next press acts as an undo.
                    researcher.AnalyzeButtonLabel = "Analyse";
                    researcher.CasesandLegislationButtonLabel = "Undo C&&L Links";
                    researcher.PermaLinkButtonLabel = "Create Permalinks";
                    researcher.GetCitedDocButtonLabel = "Undo Get Cited Docs";
                    researcher.LinktoCiteButtonLabel = "Link to Cites";
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    // Cleared once the dialog is done, so nothing keeps a reference to a form that
                    // is about to be disposed.
                    researcher.ProgressBar = null;
                }//End progressScack
                // Writes the performance log only after a successful run, since the cancel path
                // returns earlier.
                PerformanceLogMethods.PerformanceLog(researcher);
            }
            finally
            {
                // Restores the normal cursor on every exit, including exceptions that propagate to
                // the click handler.
                if (researcher != null)
                    researcher.ShowNormalCursor();
            }
        }
        #region ExecuteGetCitedDocs

        /// <summary>
        /// Method to execute the Get Cited Docs job
        /// </summary>
        /// <param name="researcher">IZalsatiaOffice Window</param>
        /// <param name="docOperation">Document Operation</param>
        /// <param name="docWindow">Document Window</param>
        /// <param name="progressScreen">Progress screen</param>
        /// <param name="selectedRange">Selected Range</param>
        /// <param name="citesList">Citations</param>
        /// <param name="zalsatiaContext">Citation Context</param>
        /// <param name="backgroundAction">BackgroundFunction method</param>
        /// <param name="progressView">Progress Form View Model</param>
        public void GetCitedCases(IOfficeWindow researcher, DocumentOperation docOperation, DocumentWindow docWindow, Telbeno.Zalsatia.Helper.ProgressForm progressScreen,
            Microsoft.Office.Interop.Word.Range selectedRange, out List<DTCitations> citesList, out Context zalsatiaContext, out BackgroundFunction backgroundAction, out Telbeno.Zalsatia.Helper.ViewModels.ProgressFormViewModel progressView,bool isAppendCitedDoc=false)
        {
            // C# requires every out parameter to be assigned before a normal return, including
            // returns through the catch blocks, so all four get fresh objects before any work
            // starts.
            citesList = new List<DTCitations>();
            zalsatiaContext = new Context();
            backgroundAction = new BackgroundFunction(docWindow);
            progressView = new Telbeno.Zalsatia.Helper.ViewModels.ProgressFormViewModel();

            // A new analyze manager is created for each call.
            Telbeno.ZALSATIA.Manager.Client.AnalyzeManager analyzeManager = new Telbeno.ZALSATIA.Manager.Client.AnalyzeManager();

            try
            {
                // Replaces the placeholder with the form's own view model, so progress updates
                // appear on the dialog being shown.
                progressView = progressScreen.ViewModel;

                // Update the Progress form
                progressView.UpdateProgress("PreparingDoc");

                // Lets the dialog repaint the PreparingDoc step before the long citation search
                // starts.
                System.Windows.Forms.Application.DoEvents();
                TelbenoDocument researcherlexisDocument = null;
                // The Raw adaptation uses a fresh document whose CustomXml is "<Doc></Doc>"
                // instead of the window's TelbenoDocument.
                if (Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Raw))
                {
                    researcherlexisDocument = new TelbenoDocument();
                    researcherlexisDocument.CustomXml = "<Doc></Doc>";
                }
                else
                {
                    researcherlexisDocument = researcher.TelbenoDocument;
                }

                // This static string is cleared before the search, so the value read after
                // GetCitationQueryString belongs to this run and not to an earlier one.
                MinerexServiceClient.CitationsAndEntites = string.Empty;
                FindDTCitations findCiteMethod = new FindDTCitations();
                // Finds the citations in the whole document or only in selectedRange, reporting
                // progress through the view model.
                citesList = findCiteMethod.Execute(researcher.Document, researcherlexisDocument, docOperation, progressView, selectedRange, progressScreen);

                // The window's context is reused, and its citation offsets are reset from the
                // document's RangeOffsets before analysis.
                zalsatiaContext = researcher.Context;
                zalsatiaContext.InitCitationRangeOffsets(researcherlexisDocument.RangeOffsets);
                BackgroundFunction.GetCitationQueryString(citesList);
                string citationString = MinerexServiceClient.CitationsAndEntites;
                System.Windows.Forms.Application.DoEvents();

                // Analysis always runs, but an empty citation string then replaces the result with
                // null, which ShowCitedCases passes on in the event arguments.
                zalsatiaContext = analyzeManager.Analyze(citationString, zalsatiaContext, researcherlexisDocument, citesList);
                if (string.IsNullOrEmpty(citationString))
                    zalsatiaContext = null;

                // The Append Cited Docs flow passes true to leave the button's pressed state
                // untouched; ShowCitedCases uses the default false, so the button is marked
                // pressed here.
                if (!isAppendCitedDoc)
                {
                    SetRibbonButtonClicked.SetControlClicked(true, docOperation, researcher, false, false, false);
                }
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoAuthenticationException)
            {
                // An authentication failure closes the progress dialog and resets the button
                // without a message; the sign-out happens later in the click handler's finally
                // block.
                AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

            }
            catch (Telbeno.Zalsatia.ExceptionHandler.JobSubmissionServerException jobExp)
            {
                // A job submission failure closes the dialog, resets the button and shows the
                // exception's own job message.
                JobExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(jobExp.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);

            }
            catch (Exception expnew)
            {
                // Any other failure shows the generic BackgroundError message and writes the
                // exception to the trace.
                ExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(expnew);
            }
        }
        /// <summary>
        /// Method to execute the show cited cases
        /// </summary>
        /// <param name="researcher">Researcher</param>
        /// <param name="docOperation">Doc Operatio</param>
        /// <param name="docWindow">Doc Window</param>
        /// <param name="progressScreen">Progress Screen</param>
       
        private void ShowCitedCases(IOfficeWindow researcher, DocumentOperation docOperation, DocumentWindow docWindow, Telbeno.Zalsatia.Helper.ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            // These start as null, but GetCitedCases assigns all of them through its out
            // parameters before it returns.
            List<DTCitations> citesList = null;
            Context zalsatiaContext = null;
            BackgroundFunction backgroundAction = null;
            Telbeno.Zalsatia.Helper.ViewModels.ProgressFormViewModel progressView = null;
            try
            {
                // GetCitedCases catches its own exceptions and sets the shared flags, so execution
                // continues here with whatever out values it assigned.
                GetCitedCases(researcher, docOperation, docWindow, progressScreen, selectedRange, out citesList, out zalsatiaContext, out backgroundAction, out progressView);

                // IsDTCitation is true whenever citesList is not null, even if the list is empty.
                var shepAnalyzeArgs = new AnalyzeEventArgs
                {
                    Context = zalsatiaContext,
                    IsDTCitation = citesList == null ? false : true
                };

                // All three display preferences are read once and passed to ExecuteShepardize
                // together with whether the Raw adaptation is active.
                bool negativeOnly = Preferences.Current.OnlyShowNegativeSignalsGCD;
                bool noSignals = Preferences.Current.DoNotShowSignalsGCD;
                bool includeHyperlink = Preferences.Current.IncludeHyperlinkinGCD;

                backgroundAction.ExecuteShepardize(shepAnalyzeArgs, progressView, Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Raw) ? true : false, negativeOnly, noSignals, includeHyperlink);

                // The pane is updated only when citations were found: they are sorted, the new
                // context is announced, the analyzed fonts are copied to the window, and the first
                // citation is shown as number 1 of CitationCount.
                if (backgroundAction.CitationsCount != 0)
                {
                    backgroundAction.SortAllCitations();
                    researcher.Notifier.ContextChanged(backgroundAction.Context);
                    ((Telbeno.Zalsatia.Client.OfficeWindow)researcher).AnalyzedRangeFonts = backgroundAction.m_analyzedRangeFonts;
                    ICitation firstCitation = backgroundAction.FirstCitation;
                    if (firstCitation != null)
                    {
                        researcher.Notifier.ShowCitedCases(firstCitation, 1, backgroundAction.Context, backgroundAction.Context.CitationCount);
                    }
                }

                System.Windows.Forms.Application.DoEvents();
                // The document's saved state is copied from the background action's document, so
                // Word's modified flag matches the changes the run made.
                researcher.Document.Saved = backgroundAction.CurrentDocument.Saved;
                researcher.IsProcessing = false;
                
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoAuthenticationException)
            {
                // These catch blocks repeat GetCitedCases' handling for failures in the background
                // step and the pane notifications.
                AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.JobSubmissionServerException jobExp)
            {
                JobExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(jobExp.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                
            }
            catch (Exception expnew)
            {
                ExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(expnew);
               
            }
            finally
            {
                // Runs after both success and failure; it is the only place here where the
                // exception flags decide whether the pane stays visible.
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                    // hide the pane when an exception was thrown
                    if ((AuthenticationExceptionThrown|| JobExceptionThrown || ExceptionThrown))
                    {
                        // Any exception flag hides the Get Cited Docs pane, so no partial results
                        // are left on screen.
                        researcher.HideGcdCustomTaskPane();
                    }
                }
                #region Check for Global Progress Bar Status
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                #endregion
                if (researcher != null && backgroundAction != null && progressScreen != null)
                {
                    // ScreenResult is set only with no exception flag and at least one citation;
                    // ShowCitedCasesJob reads it after the dialog closes to choose between the
                    // success labels and the reset path.
                    if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown && backgroundAction.CitationsCount > 0)
                    {
                        progressScreen.ScreenResult = true;
                    }

                    // A run cancelled through the dialog skips the no-results handling below.
                    if (!progressScreen.CancelToken.IsCancellationRequested) // if the process is not Cancelled
                    {
                        // No citations on a document that is not analyzed closes the dialog,
                        // resets the button, and warns only if no exception has already been
                        // reported.
                        if (!researcher.IsAnalyzed && backgroundAction.CitationsCount == 0)
                        {
                            if (progressScreen != null)
                            {
                                researcher.ProgressBar = null;
                                progressScreen.Close();
                            }
                            SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                            researcher.AnalyzeLabel = string.Empty;
                            researcher.LinktoCiteLabel = string.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            if (!(AuthenticationExceptionThrown || JobExceptionThrown || ExceptionThrown))
                            { DisplayWarningMessage(CommonFunctions.GetFromResource("NoCitations")); };
                           
                        }
                        else if ((researcher.IsAnalyzed && backgroundAction.CitationsCount == 0 && backgroundAction.EntitiesCount == 0))
                        {
                            if (progressScreen != null)
                            {
                                researcher.ProgressBar = null;
                                progressScreen.Close();
                            }
                            SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                            researcher.AnalyzeLabel = string.Empty;
                            researcher.LinktoCiteLabel = string.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            if (!(AuthenticationExceptionThrown || JobExceptionThrown || ExceptionThrown))
                            { DisplayWarningMessage(CommonFunctions.GetFromResource("NoCitations")); };
                            
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// A private method to display warning Messages
        /// </summary>
        /// <param name="message">String Message</param>
        private void DisplayWarningMessage(string message)
        {
            // Word is activated before the message box and again after it, so the box appears over
            // Word and focus returns to the document afterwards.
            _application.Activate();
            MessageBox.Show(_application.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
            _application.Activate();
        }
        /// <summary>
        /// Method to invalidate the ribbon 
        /// </summary>
        /// <param name="control">Control name</param>
        private void InvalidateRibbon(string control)
        {
            // The null check lets these calls work even when the instance was created without a
            // ribbon.
            if (m_ribbon != null)
                m_ribbon.InvalidateControl(control);

        }
    }
}
