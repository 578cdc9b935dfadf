/*
 * Handles the ribbon controls that open precedent search in one of four modes: cases; briefs,
 * motions and pleadings; clauses and contracts; and forms and samples. A click finds the Office
 * window and lets SwitchPanes decide whether to go on. Only for an idle window that passes the
 * Facade form check does it map the control id to a PrecedentsMode and call ExecuteShowPrecedents.
 * That helper reads the selected text, shortens long selections, and either opens the precedents
 * pane with only the mode set or runs a search, then shows the task pane. Errors appear in message
 * boxes or the progress-bar text and are traced and sent to instrumentation; an authentication
 * failure signs the user out instead.
 */
using System;
using System.Globalization;
using Telbeno.Zalsatia.ExceptionHandler;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.TaskPaneManager;
using System.Windows.Forms;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Logger;
using Application = Microsoft.Office.Interop.Word.Application;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    ///  Class Precedent Mode Action
    /// </summary>
    public class PrecedentModeAction
    {
        /// <summary>
        /// Get Ribbon object
        /// </summary>
        IRibbonUI m_ribbon;

        /// <summary>
        /// Word application used to build SwitchPanes. When the constructor receives null, it is
        /// taken from the control's context on the first click.
        /// </summary>
        Application _application;

        /// <summary>
        /// Gets the manager.
        /// </summary>
        /// <value>The manager.</value>
        private OfficeWindowManager Manager { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [authentication exception thrown].
        /// </summary>
        /// <value><c>true</c> if [exception thrown]; otherwise, <c>false</c>.</value>
        private bool AuthenticationExceptionThrown { get; set; }

        private bool ExceptionThrown { get; set; }

        private bool JobExceptionThrown { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrecedentModeAction" /> class.
        /// </summary>
        private PrecedentModeAction()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrecedentModeAction" /> class.
        /// </summary>
        /// <param name="ribbon">The ribbon.</param>
        public PrecedentModeAction(IRibbonUI ribbon, Application Application)
        {
            m_ribbon = ribbon;
            // Shared current window manager, captured once and used by both the click handler and
            // ExecuteShowPrecedents.
            Manager = OfficeWindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }

        /// <summary>
        /// On precedents mode click.
        /// </summary>
        /// <param name="ctrl"></param>
        public void OnPrecedentsModeClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, OfficeAppType CurAppType, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {

            AddInTrace.WriteInfo("Case mode or BMP Mode is clicked");
            // The context is held as dynamic so that its Application member can be read late-bound
            // when no application was supplied.
            dynamic context = ctrl.Context;

            // Defaults kept when the control id matches none of the checks below: case mode, and
            // "cases" as the name placed in error messages.
            PrecedentsMode currentCaseMode = PrecedentsMode.CaseMode;

            string modeFriendlyName = "cases";
            if (_application == null)
                _application = context.Application;

            // Marks a right-click menu item, which adds a category to the instrumentation entry.
            bool executeMenu = false;

            IOfficeWindow window = null;
            try
            {
                // The lookup runs inside the try, so a failure here reaches the handlers below
                // with window still null; each handler checks for that before clearing the flag.
                window = Manager.GetOfficeWindow(ctrl.Context);

                SwitchPanes _switchPanes = new SwitchPanes(m_ribbon, _application);

                var switchpanes = _switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                // A false result from SwitchPanes ends the click with no search and no message,
                // though the three ref flags may already have changed.
                if (switchpanes)
                {
                    // A busy window ignores the click. The form check runs only after this, so a
                    // failing check also ends silently and leaves the flag untouched.
                    if (!window.IsProcessing)
                    {
                        if (Facade.ValidateAndOpenForms())
                        {
                            // Set before dispatch so that clicks re-entering while the pane opens
                            // are ignored; every catch below clears it again.
                            window.IsProcessing = true;
                            // Exact ids set both the mode and the friendly name for error
                            // messages. For example, "btnBMP" gives BMPMode and "briefs, motions,
                            // and pleadings".
                            if (ctrl.Id == "btnCaseMode")
                            {
                                currentCaseMode = PrecedentsMode.CaseMode;
                                modeFriendlyName = "cases";
                            }
                            else if (ctrl.Id == "btnBMP")
                            {
                                currentCaseMode = PrecedentsMode.BMPMode;
                                modeFriendlyName = "briefs, motions, and pleadings";
                            }
                            else if (ctrl.Id == "btnClausesContract")
                            {
                                currentCaseMode = PrecedentsMode.DocumentType;
                                modeFriendlyName = "clauses and contracts";
                            }
                            else if (ctrl.Id == "btnFormsSamples")
                            {
                                currentCaseMode = PrecedentsMode.FormsSamples;
                                modeFriendlyName = "samples and forms";
                            }


                            // Menu ids are matched by substring and override only the mode. An id
                            // containing "btnMenuClause" gives DocumentType, but it matches none
                            // of the exact ids, so the friendly name stays "cases".
                            if (ctrl.Id.Contains("btnMenuCaseMode"))
                            {
                                currentCaseMode = PrecedentsMode.CaseMode;
                            }
                            else if (ctrl.Id.Contains("btnMenuBMPMode"))
                            {
                                currentCaseMode = PrecedentsMode.BMPMode;
                            }
                            else if (ctrl.Id.Contains("btnMenuClause"))
                            {
                                currentCaseMode = PrecedentsMode.DocumentType;
                            }
                            else if (ctrl.Id.Contains("btnMenuForm"))
                            {
                                currentCaseMode = PrecedentsMode.FormsSamples;
                            }

                            // Any id containing "Menu" counts as a menu invocation, which covers
                            // all four menu prefixes above.
                            if (ctrl.Id.Contains("Menu"))
                            {
                                executeMenu = true;
                            }

                            // The entry name joins the functionality and the mode, e.g.
                            // "PrecedentsInBrief:BMPMode". Menu clicks add the right-click
                            // category; other clicks pass null.
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PrecedentsInBrief + ":" + currentCaseMode.ToString(), executeMenu ? InstrumentationCategory.Btn_Right_Click_Change_PIB_mode.ToString() : null, CurAppType.ToString()));
                            // ExecuteShowPrecedents handles service and null-reference errors
                            // itself, so after those the flag is still reset on the next line.
                            // Authentication, COM and all other errors come back to the handlers
                            // here.
                            ExecuteShowPrecedents(ctrl.Context, currentCaseMode, CurAppType);
                            window.IsProcessing = false;
                        }
                    }
                }
            }
            catch (TelbenoServiceException telbenoServiceException)
            {
                // A service error shows its own message as a warning. It is then traced and
                // recorded both as an instrumentation error and as an error-tagged log entry.
                if (window != null)
                    window.IsProcessing = false;
                AddInTrace.WriteException(telbenoServiceException);

                MessageBox.Show(telbenoServiceException.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);

                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Internal_Serivce_Error.ToString(), telbenoServiceException.Message,
                    telbenoServiceException.StackTrace,
                    OfficeAppType.Word.ToString()));
                
                // The log detail packs the error text and session id as "wa_ErrorMessage:" +
                // message + "|" + session id + "||".
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PrecedentsInBrief.ToString(), InstrumentationCategory.InstrumentationOnError.ToString(),
                    OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + telbenoServiceException.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));

            }
            catch (NullReferenceException nullReferenceException)
            {
                if (window != null)
                    window.IsProcessing = false;
                // Null references, COM errors and any other exception all show the same resource
                // message filled with the mode's friendly name, e.g. "cases".
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, CommonFunctions.GetFromResource("PrecedentsError"), modeFriendlyName), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);

                AddInTrace.WriteException(nullReferenceException);

                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Internal_Serivce_Error.ToString(), nullReferenceException.Message, nullReferenceException.StackTrace, OfficeAppType.Word.ToString()));
                
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PrecedentsInBrief.ToString(), InstrumentationCategory.InstrumentationOnError.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                         "wa_ErrorMessage:" + nullReferenceException.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                if (window != null)
                    window.IsProcessing = false;
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, CommonFunctions.GetFromResource("PrecedentsError"), modeFriendlyName), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);

                AddInTrace.WriteException(comException);

                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Internal_Serivce_Error.ToString(), comException.Message, comException.StackTrace, OfficeAppType.Word.ToString()));
                
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PrecedentsInBrief.ToString(), InstrumentationCategory.InstrumentationOnError.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                        "wa_ErrorMessage:" + comException.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));
            }
            catch (TelbenoAuthenticationException lae)
            {
                if (window != null)
                    window.IsProcessing = false;
                // An authentication failure signs the user out and logs the event, with no message
                // box and no trace entry.
                Facade.SignOutFromZalsatia();
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PrecedentsInBrief.ToString(), InstrumentationCategory.InstrumentationOnError.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                        "wa_ErrorMessage:" + lae.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));

            }
            catch (Exception ex)
            {
                if (window != null)
                    window.IsProcessing = false;
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, CommonFunctions.GetFromResource("PrecedentsError"), modeFriendlyName), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);

                AddInTrace.WriteException(ex);

                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Internal_Serivce_Error.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Word.ToString()));
                
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PrecedentsInBrief.ToString(), InstrumentationCategory.InstrumentationOnError.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                        "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));
            }
        }

        #region private methods

        /// <summary>
        /// Executes the show precedents.
        /// </summary>
        private void ExecuteShowPrecedents(object activeWindow, PrecedentsMode precedentMode, OfficeAppType CurAppType)
        {
            // A null context gives no window to show, so the method returns without opening a
            // pane.
            if (activeWindow == null)
                return;

            IOfficeWindow window = null;
            try
            {
                window = Manager.GetOfficeWindow(activeWindow, false);
                window.IsClosed = false;
                var searchText = window.SelectedText;
                #region Setting search text
                // A selection whose trimmed length is over 250 becomes its first 249 trimmed
                // characters; for example, 300 characters become 249. Selections of 250 or fewer
                // are kept as they are, untrimmed.
                if (searchText.Trim().Count() > 0 && searchText.Trim().Count() > 250)
                {
                    searchText = searchText.Trim().Substring(0, 249);
                }
                #endregion Setting search text
                // Only one of the two branches runs. An empty selection opens the precedents pane
                // with only the mode set, passing whether the pane is visible now. A
                // whitespace-only selection is not empty, so it takes the search branch.
                if (string.IsNullOrEmpty(searchText))
                {
                    PrecedentSearchCriteria searchCriteria = new PrecedentSearchCriteria() { PrecedentMode = precedentMode };
                    ((IView)window).Notifier.OpenPrecedentsModeRhp(window.Pane.Visible, PreferenceCallerType.DefaultCall, searchCriteria);
                }

                if (!string.IsNullOrEmpty(searchText))
                {
                    PrecedentSearchCriteria searchCriteria = new PrecedentSearchCriteria() { PrecedentMode = precedentMode };
                    ((IView)window).Notifier.ShowPrecedents(searchText, searchCriteria);
                }

                // The task pane is shown after either branch.
                window.ShowCustomTaskPane();

            }
            catch (TelbenoServiceException ex)
            {
                // When a progress bar is showing, the message goes to its text instead of a
                // message box. The error is not rethrown, so the caller carries on and clears its
                // busy flag.
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ex.Message;
                }
                AddInTrace.WriteException(ex);

                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Internal_Serivce_Error.ToString(), ex.Message,
                        ex.StackTrace,
                        CurAppType.ToString()));
            }
            catch (NullReferenceException exe)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    // A null reference shows a fixed resource message in the box but puts the
                    // exception's own message on the progress bar.
                    MessageBox.Show(CommonFunctions.GetFromResource("PrecedentError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = exe.Message;
                }
                AddInTrace.WriteException(exe);

                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Internal_Serivce_Error.ToString(), exe.Message,
                         exe.StackTrace,
                         CurAppType.ToString()));
            }
            catch (TelbenoAuthenticationException)
            {
                // An authentication failure is rethrown as a new exception so that the caller's
                // handler signs the user out.
                throw new TelbenoAuthenticationException();
            }
            catch
            {
                // Every other exception, COM errors included, goes unchanged to the caller's
                // handlers.
                throw;
            }
        }

        #endregion
    }
}
