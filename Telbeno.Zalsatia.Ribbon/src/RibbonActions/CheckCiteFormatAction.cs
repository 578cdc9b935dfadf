/*
 * Runs Word's Check Cite Format ribbon command and opens its task pane. OnCheckCiteFormatClick
 * ignores clicks that have no control or context, then calls CheckCiteFormat_Click with isPressed
 * set to true. That method asks SwitchPanes whether the click should open Check Cite Format, gets
 * confirmation when needed and records a document property so the style-guide prompt appears only
 * once per document. CCFAction then rebuilds the document's task pane, and
 * AddInTaskPane_VisibleChanged refreshes ribbon buttons whenever that pane is shown or hidden. The
 * methods share the ribbon, the Word application and the window manager, and each exit from the
 * main try block runs a finally step that restores revision tracking and shows any queued progress
 * error.
 */
using ExtensionFunctions = Telbeno.Zalsatia.Manager.ExtensionMethods;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.TaskPaneManager;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// CheckCiteFormat Action is class for implementing the CCF action when button pressed.
    /// </summary>
    public class CheckCiteFormatAction
    {
        #region Properties

        /// <summary>
        /// Every pane change ends by invalidating named controls through this ribbon, so that Word
        /// asks their callbacks for fresh state.
        /// </summary>
        private IRibbonUI m_ribbon; // declare a member variable - stores the instance passed into your constructor
        /// <summary>
        /// Can be null after construction; CheckCiteFormat_Click then fills it from the clicked
        /// control's context and keeps it for later calls.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _application;
        /// <summary>
        /// Taken once from OfficeWindowManager.Current when the action is built, and used to find
        /// the IOfficeWindow for a ribbon context.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }
        private bool AuthenticationExceptionThrown { get; set; }

        /// <summary>
        /// set the flag true if the exception occurs.
        /// </summary>
        private bool ExceptionThrown { get; set; }

        /// <summary>
        /// set the flag true on service error. 
        /// </summary>
        private bool JobExceptionThrown { get; set; }

        #endregion Properties

        /// <summary>
        /// private constructor
        /// </summary>
        private CheckCiteFormatAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckCiteFormatAction"/> class
        /// </summary>
        /// <param name="ribbon">ribbon</param>
        public CheckCiteFormatAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            m_ribbon = ribbon;
            // Later changes to OfficeWindowManager.Current are not seen by this instance, because
            // the value is copied here.
            Manager = OfficeWindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }

        /// <summary>
        /// check cite format button on ribbon
        /// </summary>
        /// <param name="ctrl">IRibbonControl</param>
        /// <param name="_permanentLinkPressed">permanentlink pressed is boolean property</param>
        /// <param name="_permanentShepLinkPressed">permanent shepargs link pressed is boolean property.</param>
        /// <param name="_isWordCtrlClickHyperlinkToOpenChanged">IsWordCtrlClickHyperlinkToOpen value changed.</param>
        public void OnCheckCiteFormatClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            try
            {
                // Callbacks without a control or window context are dropped silently, so the click
                // handler always receives a usable ctrl.Context.
                if (ctrl == null || ctrl.Context == null)
                {
                    return;
                }

                // isPressed is always true from this entry point, so the instrumentation,
                // empty-document check, style-guide prompt and pane creation all run.
                CheckCiteFormat_Click(ctrl, true, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
            }
            catch (ArgumentNullException ex)
            {
                // Only ArgumentNullException is caught here, so any other exception that escapes
                // CheckCiteFormat_Click reaches the ribbon caller.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Inner override button action to work with button name id and to activate the corresponding option in CKSearch task pane.
        /// </summary>
        /// <param name="ctrl">Ribbon Control</param>
        /// <param name="isPressed">Boolean value for checking button pressed state</param>
        public void CheckCiteFormat_Click(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow officeWindow = null;
            bool isTrackingRevisions = false;
            // Stays a plain object when ctrl is null, so the dynamic lookup below only works when
            // _application was already supplied.
            object _context = new object();
            DocumentWrapper dw = null;
            if (ctrl != null)
                _context = ctrl.Context;
            if (_application == null)
            {
                // Late-bound read of the context window's Application property, stored in the
                // field so later calls skip this lookup.
                _application = ((dynamic)_context).Application;
            }
            // With no active document the command does nothing and shows nothing, and the finally
            // block below is not entered.
            if (_application.ActiveDocument != null)
            {
                try
                {
                    var controlClicked = new SwitchPanes(m_ribbon, _application);
                    // SwitchPanes decides whether this click should open Check Cite Format and may
                    // update the caller's link and hyperlink flags through the ref parameters;
                    // when it returns false, only the button is refreshed.
                    var IsCCFClicked = controlClicked.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                    // Performance parameters are set before any work begins, so that
                    // ShowPerformanceMessage in the finally block can report on this run.
                    InstrumentationHelper.SetPerformanceParameters();
                    if (IsCCFClicked)
                    {
                        officeWindow = Manager.GetOfficeWindow(_context, false);
                        // Records the tracking state before anything changes, and the finally
                        // block writes it back; with no window the saved value is false and is
                        // never restored.
                        isTrackingRevisions = officeWindow != null && officeWindow.Document.TrackRevisions;
                        // Short-circuit evaluation shows the dialog only when Append Cited Docs
                        // links exist; answering No clears the clicked state and refreshes the
                        // whole ribbon.
                        if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(_application.ActiveDocument) && MessageBox.Show("If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                        {
                            SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.None, officeWindow);
                            m_ribbon.Invalidate();
                            return;
                        }
                        // When form validation fails, the button is refreshed and the method
                        // returns before the document or the processing flag is touched.
                        if (!Facade.ValidateAndOpenForms())
                        {
                            m_ribbon.InvalidateControl("btnDTPaneCCF");
                            return;
                        }
                        // Any active-drafting display is undone and its flag cleared, and its
                        // button is refreshed so that it shows as off.
                        if (officeWindow.IsCCActiveDraftingClicked)
                        {
                            officeWindow.Notifier.UndoShowActiveDraftingCC();
                            officeWindow.IsCCActiveDraftingClicked = false;
                            m_ribbon.InvalidateControl("button_ActiveDrafting");
                        }
                        // Runs after the user has confirmed, or when no appendix links exist,
                        // removing the jump links that the dialog above warns about.
                        officeWindow.Notifier.UndoAppendCitedLinks();
                        // Marks the window busy; every later return, the end of this branch and
                        // each catch block with a known window set it back to false.
                        officeWindow.IsProcessing = true;
                        officeWindow.AnalyzeLabel = string.Empty;
                        officeWindow.LinktoCiteLabel = string.Empty;
                        Microsoft.Office.Interop.Word.Document doc = _application.ActiveDocument;
                        // When no wrapper exists, the pane steps are skipped and the processing
                        // flag is still cleared after the block.
                        dw = AddinContext.GetDocumentWrapper(doc);
                        if (dw != null)
                        {
                            if (dw.OfficeWindow == null)
                            {
                                // Links the wrapper to its window on first use; this uses
                                // ctrl.Context directly rather than the _context fallback.
                                dw.OfficeWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                            }
                            // Document tools are set up only once per window; later clicks skip
                            // this because the flag is already set.
                            if (!dw.OfficeWindow.IsDocumentToolsInitialized)
                                DTHelpers.ValidateAndInitializeDocumentTools(dw.OfficeWindow);

                            CitationFormat selectedCitationFormat = null;
                            if (dw.OfficeWindow.CurrentCitationFormat != null)
                            {
                                // Stays null when no format is stored, and then the style-guide
                                // prompt below is skipped.
                                selectedCitationFormat = CitationFormat.GetCitationFormat(dw.OfficeWindow.CurrentCitationFormat);
                            }
                            
                            // checking if button or menu item is pressed
                            if (isPressed)
                            {
                                // The button ID tells a ribbon click apart from the context-menu
                                // entry, so that instrumentation records where the command came
                                // from.
                                if (ctrl.Id == "btnDTPaneCCF")
                                {
                                    //Instrumentation Info
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.Ribbon,
                                        OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.CcfRibbonClick));
                                }
                                else
                                {
                                    //Instrumentation Info
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.ContextMenuText,
                                        OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.CCFContextMenuClick));
                                }
                                // For a document with no text, a warning is shown, the pane is
                                // marked hidden, the button refreshed and processing ended before
                                // any property is written.
                                if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                                {
                                    DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                                    dw.CCFVisible = false;
                                    m_ribbon.InvalidateControl("btnDTPaneCCF");
                                    officeWindow.IsProcessing = false;//Finishing the process
                                    return;
                                }

                                // IS_CCF_EXECUTED is a custom document property kept with the
                                // file; it is created as false when missing so that the read below
                                // always finds a value.
                                object isCCFExecuted = ManageDocumentProperties.ReadDocumentProperty(doc, "IS_CCF_EXECUTED");
                                if (isCCFExecuted == null)
                                {
                                    ManageDocumentProperties.AddDocumentProperty(doc, "IS_CCF_EXECUTED", MsoDocProperties.msoPropertyTypeBoolean, false);
                                }

                                // The prompt appears only while the flag is false. For example, a
                                // new document reads false, shows the prompt and on OK sets true,
                                // so the next click goes straight to the pane.
                                if (selectedCitationFormat != null && !ExtensionFunctions.ToBool(ManageDocumentProperties.ReadDocumentProperty(doc, "IS_CCF_EXECUTED")))
                                {
                                    string styleGuide = selectedCitationFormat.Title;
                                    string textformat = CitationFormat.GetCitationFormatTextStyle(selectedCitationFormat.Value);
                                    // When the format has no text style, no prompt is shown, but
                                    // the flag is still set to true below.
                                    if (textformat != null)
                                    {
                                        // Texas adds a paragraph about petition and writ history;
                                        // {0} receives the style guide title and {1} the
                                        // lowercased text style. On Cancel the flag stays false,
                                        // so the prompt returns on the next click.
                                        if (MessageBox.Show(string.Format((styleGuide.Equals("Texas", StringComparison.OrdinalIgnoreCase) ? "Telbeno® for Microsoft® Office will now check the format of your citations based on the following style guide: {0}\r\n\r\nCase names will be {1}.\r\n\r\nTelbeno® for Microsoft® Office will not suggest the addition of petition or writ history to any case citations. To obtain that information, click the Get Shepard's® Report button in a citation's individual dialog box.\r\n\r\nClick OK to check the format of your citations." : "Telbeno® for Microsoft® Office will now check the format of your citations based on the following style guide: {0}\r\n\r\nCase names will be {1}.\r\n\r\nClick OK to check the format of your citations."), styleGuide, textformat.ToLower()), "Telbeno® for Microsoft® Office", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                                        {
                                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.CCFPopupCancel,
                                            OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.CCFPopupCancel));
                                            dw.CCFVisible = false;
                                            m_ribbon.InvalidateControl("btnDTPaneCCF");
                                            officeWindow.IsProcessing = false;//Finishing the process
                                            return;
                                        }
                                    }
                                    // Written only after OK or after a skipped prompt, so a
                                    // cancelled prompt never marks the document as checked.
                                    ManageDocumentProperties.UpdateDocumentProperty(doc, "IS_CCF_EXECUTED", true);
                                }
                            }
                            // The other pane and TOA buttons are refreshed because they depend on
                            // which pane is now active.
                            m_ribbon.InvalidateControl("btnDTPaneCQ");
                            m_ribbon.InvalidateControl("btnDTPaneTOA");
                            m_ribbon.InvalidateControl("btnPrepareTOA");
                            m_ribbon.InvalidateControl("btnUpdateTOA");
                            //Instrumentation Info
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.CCFRHPOpen,
                                OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.CCFRHPOpen));

                            // Receives the caller's isPressed value; false would only remove the
                            // pane.
                            CCFAction(dw, isPressed);
                            m_ribbon.InvalidateControl("btnDTPaneCCF");
                            m_ribbon.InvalidateControl("btnRemoveCitationMetadata");
                            m_ribbon.InvalidateControl("btnRemoveHyperlink");
                            m_ribbon.InvalidateControl("btnBacKToTOA");
                            // A handler is attached to the pane that CCFAction just created, so
                            // that closing or reopening it later refreshes the ribbon.
                            if (isPressed && dw.AddInTaskPane != null)
                            {
                                dw.AddInTaskPane.VisibleChanged += AddInTaskPane_VisibleChanged;
                            }
                        }
                        officeWindow.IsProcessing = false;//Finishing the process
                    }
                    else
                    {
                        m_ribbon.InvalidateControl("btnDTPaneCCF");
                    }
                    // Returns through the finally block, which still restores tracking and reports
                    // any queued progress error.
                    return;
                }
                catch (TelbenoServiceException telbenoServiceException)
                {
                   // Each catch hides the progress bar, clears processing, refreshes the button
                   // and logs the message with the session ID; they differ in the message shown
                   // and in extra steps.
                   if (officeWindow != null)
                   {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                   }
                   m_ribbon.InvalidateControl("btnDTPaneCCF");
                   // For service errors the user sees the service's own message, not a generic
                   // resource text.
                   MessageBox.Show(telbenoServiceException.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                   AddInTrace.WriteException(telbenoServiceException);

                   Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat.ToString(), InstrumentationCategory.ERROR.ToString(),
                                    OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + telbenoServiceException.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (NullReferenceException nullException)
                {
                   if (officeWindow != null)
                   {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                   }
                   m_ribbon.InvalidateControl("btnDTPaneCCF");
                   // Null references get the generic Check Cite Format error text from resources
                   // instead of the raw exception message.
                   MessageBox.Show(CommonFunctions.GetFromResource("CheckCitationFormatError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                   AddInTrace.WriteException(nullException);

                   Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat.ToString(), InstrumentationCategory.ERROR.ToString(),
                                    OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + nullException.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (TelbenoAuthenticationException authenticationException)
                {
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }

                    m_ribbon.InvalidateControl("btnDTPaneCCF");
                    if (dw != null)
                    {
                        dw.CCFVisible = false;
                    }
                    // Authentication failures show no message box and sign the user out, after the
                    // pane has been marked hidden.
                    Facade.SignOutFromZalsatia();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat.ToString(), InstrumentationCategory.ERROR.ToString(),
                                   OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + authenticationException.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (JobSubmissionServerException jobSubmissionServerException)
                {
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }

                    m_ribbon.InvalidateControl("btnDTPaneCCF");
                    if (dw != null)
                    {
                        dw.CCFVisible = false;
                    }
                    // Shows the server's job-specific message property rather than the exception's
                    // Message.
                    MessageBox.Show(jobSubmissionServerException.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    AddInTrace.WriteException(jobSubmissionServerException);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat.ToString(), InstrumentationCategory.ERROR.ToString(),
                                    OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + jobSubmissionServerException.JobSubmissionServerExceptionMessage.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (Exception ex)
                {
                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.IsProcessing = false;
                    }
                    m_ribbon.InvalidateControl("btnDTPaneCCF");
                    if (dw != null)
                    {
                        dw.CCFVisible = false;
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat.ToString(), InstrumentationCategory.ERROR.ToString(),
                                    OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                    MessageBox.Show(CommonFunctions.GetFromResource("CheckCitationFormatError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                    AddInTrace.WriteException(ex);
                }
                finally
                {
                    // Runs after every outcome inside the try, including the early returns after
                    // confirmation or validation, so the cite-format menu is always refreshed.
                    m_ribbon.InvalidateControl("menuSetCiteFormat");

                    if (officeWindow != null)
                    {
                        officeWindow.Notifier.HideProgressBaronRightPane();
                        officeWindow.ShowNormalCursor();
                        // Restores the tracking state saved at the start, undoing any change made
                        // to it while the pane was prepared.
                        officeWindow.Document.TrackRevisions = isTrackingRevisions;
                    }
                    // Shows a progress error queued during processing, skipping text that is only
                    // whitespace.
                    if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Cleared after the check so a message is shown once and does not reappear on
                    // the next command.
                    ProgressBarStatus.ProgressMessageText = string.Empty;
                    if (isPressed)
                    {
                        // Reported only for pressed runs, matching the parameters set before the
                        // work began.
                        InstrumentationHelper.ShowPerformanceMessage("Check Cite Format");
                    }
                }
            }
        }

        /// <summary>
        ///  In CCF setting AddInTaskPane location and visible properties
        /// </summary>
        /// <param name="dw">The Doc wrapper.</param>
        /// <param name="isPressed">If the button is pressed or not.</param>
        private void CCFAction(DocumentWrapper dw, bool isPressed)
        {
            try
            {
                // When pressed, the visibility flags are set first so that only Check Cite Format
                // is marked visible, then the old pane is removed and a new one of that type is
                // created.
                if (isPressed)
                {
                    dw.CCFVisible = true;
                    dw.CQVisible = false;
                    dw.TOAVisible = false;
                    dw.RemoveTaskPane();
                    dw.CreateTaskPane(TaskPaneType.CheckCiteFormat);
                }
                else
                {
                    dw.RemoveTaskPane();
                }
            }
            catch (TelbenoAuthenticationException)
            {
                // Authentication and job-server failures are thrown again to
                // CheckCiteFormat_Click, whose catch blocks choose sign-out or the server message
                // by exception type.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException jobException)
            {
                throw jobException;
            }
            catch
            {
                // Any other failure is rethrown unchanged and ends in the general catch block of
                // the caller.
                throw;
            }
        }

        /// <summary>
        /// Display warning message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void DisplayWarningMessage(string message)
        {
            // Word is activated before and after the dialog, so that the warning appears over the
            // document and focus returns to it afterwards.
            _application.Activate();
            MessageBox.Show(_application.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            _application.Activate();
        }

        /// <summary>
        /// Handles the VisibleChanged event of the AddInTaskPane control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AddInTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                Microsoft.Office.Interop.Word.Document doc = _application.ActiveDocument;
                // Fires when the user shows or closes the pane, and refreshes every pane, TOA and
                // metadata button so that their toggled states match the pane.
                m_ribbon.InvalidateControl("btnDTPaneCCF");
                m_ribbon.InvalidateControl("btnDTPaneCQ");
                m_ribbon.InvalidateControl("btnDTPaneTOA");
                m_ribbon.InvalidateControl("btnPrepareTOA");
                m_ribbon.InvalidateControl("btnUpdateTOA");
                m_ribbon.InvalidateControl("menuSetCiteFormat");
                m_ribbon.InvalidateControl("btnRemoveCitationMetadata");
                m_ribbon.InvalidateControl("btnRemoveHyperlink");
                m_ribbon.InvalidateControl("btnBacKToTOA");
            }
            catch (Exception)
            {
                // Ribbon errors are not handled here and reach the code that raised the
                // VisibleChanged event.
                throw;
            }
        }
    }
}
