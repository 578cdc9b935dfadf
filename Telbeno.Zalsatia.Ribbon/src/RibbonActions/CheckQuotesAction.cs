/*
 * Opens or closes the quotation-checking task pane for the active Word document when its ribbon
 * toggle is clicked. The click handler first lets SwitchPanes decide whether to go on. It then
 * finds the office window and document wrapper and runs its gating prompts: appended jump links,
 * form validation, empty document, and a first-run confirmation kept in a document property. Last,
 * it calls CheckQuotesPane to build or remove the pane. Once a pane is opened, its VisibleChanged
 * event is hooked so that any later show or hide refreshes the related ribbon buttons. Each path
 * through the try block, including early returns and every catch, ends in the finally block, which
 * hides the progress bar, restores the saved TrackRevisions setting and shows any pending progress
 * message.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Manager;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class CheckQuotesAction
    {
        /// <summary>
        /// Ribbon handle used only to invalidate controls by id, which makes the ribbon query their
        /// callbacks again so icons and pressed states follow the new state.
        /// </summary>
        private IRibbonUI m_ribbon = null;
        /// <summary>
        /// May be null after construction; the click handler then fills it from the control's
        /// context and keeps it for later clicks, for DisplayWarningMessage and for the
        /// VisibleChanged handler.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _application;
        /// <summary>
        /// Taken once from OfficeWindowManager.Current at construction and used to find the office
        /// window that belongs to a ribbon context.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }

        public CheckQuotesAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            m_ribbon = ribbon;
            this.Manager = OfficeWindowManager.Current;
            _application = Application;
        }

        /// <summary>
        /// isPressed true means the user is opening the pane and false means closing it; the three
        /// ref flags are passed straight to SwitchPanesBetweenOldAndNew, so any change it makes
        /// reaches the caller.
        /// </summary>
        public void CheckQuotes_Click(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow officeWindow = null;
            bool trackRevisions = false;
            DocumentWrapper dw = null;
            object context = new object();
            if (ctrl != null)
            {
                // The control's context is the window the button was clicked in; it is what
                // Manager uses to find the matching office window.
                context = ctrl.Context;
            }

            if (_application == null)
            {
                // Late-bound, so any context object with an Application member works; the result
                // is cached in the field.
                _application = ((dynamic)context).Application;
            }
            // With no active document the method does nothing: no try block, no finally, no ribbon
            // refresh.
            if (_application.ActiveDocument != null)
            {
                var app = _application;
                try
                {

                    SwitchPanes switchPanes = new SwitchPanes(m_ribbon, app);
                    // When SwitchPanes returns false, the only work left is refreshing the quote
                    // button in the else branch.
                    bool switchOldandnew = switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                    // Pairs with ShowPerformanceMessage in the finally block, which runs only when
                    // the pane is being opened.
                    InstrumentationHelper.SetPerformanceParameters();
                    if (switchOldandnew)
                    {
                        officeWindow = Manager.GetOfficeWindow(context, false);
                        if (officeWindow != null)
                        {
                            // Saved so the finally block can put the revision-tracking setting
                            // back. Both the save and the restore are skipped when no office
                            // window is found.
                            trackRevisions = officeWindow.Document.TrackRevisions;
                        }
                        if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(app.ActiveDocument))
                        {
                            // If the user declines, the append-cited-documents button is reset to
                            // not clicked and the method returns. The finally block still runs.
                            if (MessageBox.Show("If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                            {
                                m_ribbon.Invalidate();
                                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.AppendCitedDocuments, officeWindow);
                                return;
                            }
                        }

                        // When form validation fails, only the quote button is refreshed before
                        // returning, so its pressed state is read again.
                        if (!Facade.ValidateAndOpenForms())
                        {
                            m_ribbon.InvalidateControl("btnDTPaneCQ");
                            return;
                        }
                        // An active drafting display is undone and its flag cleared before the
                        // pane changes; its button is invalidated so its state follows the cleared
                        // flag.
                        if (officeWindow.IsCCActiveDraftingClicked)
                        {
                            officeWindow.Notifier.UndoShowActiveDraftingCC();
                            officeWindow.IsCCActiveDraftingClicked = false;
                            m_ribbon.InvalidateControl("button_ActiveDrafting");
                        }
                        // Removes the appended jump links named in the prompt above; this runs
                        // whether or not such links were found.
                        officeWindow.Notifier.UndoAppendCitedLinks();
                        officeWindow.IsProcessing = true;
                        officeWindow.AnalyzeLabel = string.Empty;
                        officeWindow.LinktoCiteLabel = string.Empty;
                        var doc = app.ActiveDocument;
                        dw = AddinContext.GetDocumentWrapper(doc);
                        if (dw != null)
                        {
                            // The wrapper can exist without a linked window; it is resolved here
                            // from ctrl.Context rather than from the local context variable.
                            if (dw.OfficeWindow == null)
                            {
                                dw.OfficeWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                            }
                            // Document tools are set up lazily, the first time a window needs
                            // them.
                            if (!dw.OfficeWindow.IsDocumentToolsInitialized)
                            {
                                DTHelpers.ValidateAndInitializeDocumentTools(dw.OfficeWindow);
                            }
                            // The checks and prompts below apply only when opening. A closing
                            // click goes straight to the button refreshes and the pane removal.
                            if (isPressed)
                            {
                                // An empty document gets a warning, and the pane flag is cleared
                                // so the toggle shows as not pressed.
                                if (CommonFunctions.IsDocumentEmtpy(app.ActiveDocument))
                                {
                                    DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                                    dw.CQVisible = false;
                                    m_ribbon.InvalidateControl("btnDTPaneCQ");
                                    officeWindow.IsProcessing = false;
                                    return;
                                }
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, TaskPane.NetInsightResources.Ribbon, OfficeAppType.Word.ToString(), null, null, null, null, TaskPane.NetInsightResources.CqRibbonClick));

                                // Creating the property as false first means the read on the next
                                // line never sees null. For a new document the property is absent,
                                // is added as false, and reads false, so the prompt is shown.
                                // After OK it is set true, so later openings skip the prompt.
                                if (ManageDocumentProperties.ReadDocumentProperty(doc, "IS_CQ_EXECUTED") == null)
                                    ManageDocumentProperties.AddDocumentProperty(doc, "IS_CQ_EXECUTED", MsoDocProperties.msoPropertyTypeBoolean, false);

                                if (!ManageDocumentProperties.ReadDocumentProperty(doc, "IS_CQ_EXECUTED").ToBool())
                                {
                                    WordControl wc = new WordControl(doc);
                                    // The wording depends on whether the citation-format check has
                                    // already run on this document. On Cancel the property stays
                                    // false, so the prompt comes back on the next opening.
                                    string message = wc.hasRunCCF() ? "Telbeno® for Microsoft® Office will now verify quotations in your document.                      " : "You have selected to verify the quotations in your document. However, before you do this, we recommend you first check your citations using the Check Cite Format tool. \n\nTo continue verifying your quotations without first checking your citations, click OK. Otherwise, click Cancel and then run Check Cite Format.                       ";
                                    if (MessageBox.Show(message, "Telbeno® for Microsoft® Office", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                                    {
                                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, TaskPane.NetInsightResources.CQPopupCancel, OfficeAppType.Word.ToString(), null, null, null, null, TaskPane.NetInsightResources.CQPopupCancel));

                                        dw.CQVisible = false;
                                        m_ribbon.InvalidateControl("btnDTPaneCQ");
                                        officeWindow.IsProcessing = false;
                                        return;
                                    }
                                    ManageDocumentProperties.UpdateDocumentProperty(doc, "IS_CQ_EXECUTED", true);
                                }
                            }
                            // CheckQuotesPane clears the citation-format and table-of-authorities
                            // visibility flags, so these buttons are invalidated to read that
                            // state again.
                            m_ribbon.InvalidateControl("btnDTPaneCCF");	// In case the task pane is already visible, update its icon.
                            m_ribbon.InvalidateControl("btnDTPaneTOA");	// In case the task pane is already visible, update its icon.
                            m_ribbon.InvalidateControl("btnPrepareTOA");
                            m_ribbon.InvalidateControl("btnUpdateTOA");

                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, TaskPane.NetInsightResources.CQRHPOpen, OfficeAppType.Word.ToString(), null, null, null, null, TaskPane.NetInsightResources.CQRHPOpen));
                            // Exceptions from building or removing the pane propagate to the catch
                            // blocks below, which clear the pane flag and the processing state.
                            CheckQuotesPane(dw, isPressed);
                            m_ribbon.InvalidateControl("btnDTPaneCQ");      // Update the button's icon.

                            // These buttons are refreshed after the pane change because their
                            // enabled state may depend on which pane is open.
                            m_ribbon.InvalidateControl("btnRemoveCitationMetadata");
                            m_ribbon.InvalidateControl("btnRemoveHyperlink");
                            m_ribbon.InvalidateControl("btnBacKToTOA");

                            // Subscribed only when opening and only after CreateTaskPane has set
                            // AddInTaskPane, so hiding the pane from its own close button still
                            // refreshes the ribbon.
                            if (isPressed && dw.AddInTaskPane != null)
                            {
                                dw.AddInTaskPane.VisibleChanged += AddInTaskPane_VisibleChanged;
                            }
                        }
                        officeWindow.IsProcessing = false;
                    }
                    else
                    {
                        m_ribbon.InvalidateControl("btnDTPaneCQ");
                    }
                }
                catch (TelbenoServiceException lex)
                {
                    // Every catch repeats the same recovery: hide the progress bar, clear
                    // processing, refresh the toggle and mark the pane not visible. Service errors
                    // then show the exception's own message.
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }
                    m_ribbon.InvalidateControl("btnDTPaneCQ");
                    if (dw != null)
                    {
                        dw.CQVisible = false;
                    }
                    MessageBox.Show(lex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                    AddInTrace.WriteException(lex);
                    // The instrumentation detail string has the form "wa_ErrorMessage:" + message
                    // + "|" + session id + "||"; each catch builds it the same way.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, InstrumentationCategory.ErrorOccured.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + lex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (NullReferenceException nullEx)
                {
                    // Null references show a generic resource message rather than the exception
                    // text, which goes only to the trace and the log.
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }
                    m_ribbon.InvalidateControl("btnDTPaneCQ");
                    if (dw != null)
                    {
                        dw.CQVisible = false;
                    }
                    MessageBox.Show(CommonFunctions.GetFromResource("CheckQuotesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                    AddInTrace.WriteException(nullEx);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, InstrumentationCategory.ErrorOccured.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + nullEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (JobSubmissionServerException jobEx)
                {
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }
                    m_ribbon.InvalidateControl("btnDTPaneCQ");
                    if (dw != null)
                    {
                        dw.CQVisible = false;
                    }
                    // Job submission errors show the exception's dedicated server message property
                    // instead of Message.
                    MessageBox.Show(jobEx.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                    AddInTrace.WriteException(jobEx);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, InstrumentationCategory.ErrorOccured.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + jobEx.JobSubmissionServerExceptionMessage.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (TelbenoAuthenticationException authEx)
                {
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }
                    m_ribbon.InvalidateControl("btnDTPaneCQ");
                    if (dw != null)
                    {
                        dw.CQVisible = false;
                    }
                    // Authentication failures show no message box here; the user is signed out
                    // instead.
                    Facade.SignOutFromZalsatia();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, InstrumentationCategory.ErrorOccured.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + authEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (Exception ex)
                {
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }
                    m_ribbon.InvalidateControl("btnDTPaneCQ");
                    if (dw != null)
                    {
                        dw.CQVisible = false;
                    }
                    // The catch-all must stay after the specific catches. Unlike the others, it
                    // logs before showing the generic error box.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TaskPane.NetInsightResources.CheckQuotes, InstrumentationCategory.ErrorOccured.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                    MessageBox.Show(CommonFunctions.GetFromResource("CheckQuotesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0); 
                    AddInTrace.WriteException(ex);
                }
                finally
                {
                    // The progress bar is hidden again even though each catch already did so,
                    // because an early return inside the try skips the catches and reaches only
                    // this block.
                    m_ribbon.InvalidateControl("menuSetCiteFormat");
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.ShowNormalCursor();
                        officeWindow.Document.TrackRevisions = trackRevisions;
                    }
                    // ProgressMessageText is shared static state that work during the call may
                    // set. A message of only spaces fails the Trim check and is not shown, and the
                    // text is always cleared so it cannot reappear on a later click.
                    if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                    {
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    ProgressBarStatus.ProgressMessageText = string.Empty;
                    if (isPressed)
                    {
                        InstrumentationHelper.ShowPerformanceMessage("Check Quotes");
                    }
                }
            }
        }
        /// <summary>
        /// Opening sets only the quote flag and clears the citation-format and table-of-authorities
        /// flags, then removes whatever pane the wrapper holds and creates a CheckQuotes pane in
        /// its place. Closing only removes the pane. The catch blocks pass every exception on, so
        /// the caller's catches decide what the user sees.
        /// </summary>
        private void CheckQuotesPane(DocumentWrapper dw, bool isPressed)
        {
            try
            {
                if (isPressed)
                {
                    dw.CCFVisible = false;
                    dw.CQVisible = true;
                    dw.TOAVisible = false;
                    dw.RemoveTaskPane();
                    dw.CreateTaskPane(TaskPaneType.CheckQuotes);
                }
                else
                {
                    dw.RemoveTaskPane();
                }
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Word is activated before and after the box, so the warning appears over the document and
        /// focus goes back to it afterwards. If ActiveWindow is not an IWin32Window, the as-cast
        /// yields null and the box is shown with no owner.
        /// </summary>
        private void DisplayWarningMessage(string message)
        {
            _application.Activate();
            MessageBox.Show(_application.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
            _application.Activate();
        }

        /// <summary>
        /// Runs whenever the opened pane is shown or hidden, including from its own close button,
        /// and invalidates every button whose state depends on which pane is visible, so the ribbon
        /// stays in step without a click.
        /// </summary>
        private void AddInTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                var doc = _application.ActiveDocument;
                m_ribbon.InvalidateControl("btnDTPaneCCF");	// Update the button's icon.
                m_ribbon.InvalidateControl("btnDTPaneCQ");	// Update the button's icon.
                m_ribbon.InvalidateControl("btnDTPaneTOA");	// Update the button's icon.
                m_ribbon.InvalidateControl("btnPrepareTOA");
                m_ribbon.InvalidateControl("btnUpdateTOA");
                m_ribbon.InvalidateControl("menuSetCiteFormat");

                m_ribbon.InvalidateControl("btnRemoveCitationMetadata");
                m_ribbon.InvalidateControl("btnRemoveHyperlink");
                m_ribbon.InvalidateControl("btnBacKToTOA");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
