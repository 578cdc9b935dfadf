/*
 * Handles the Contract Companion buttons on the Word ribbon. Each public click handler runs the
 * same sequence. It validates through Facade.ValidateAndOpenForms, traces a readable button label
 * and asks SwitchPanes whether to go on. It then resolves the clicked window through
 * OfficeWindowManager, may show a one-time alert, refuses an empty document, marks the window
 * busy, queues ContractCompanionModule.Instance.CC_OnAction on a shared dispatcher and writes an
 * instrumentation record. Failures are recorded, traced and rethrown, and every exit clears the
 * window's busy flag and invalidates the clicked control. The shared state is the stored ribbon, a
 * Word application filled in lazily, the configuration's alert acknowledgement,
 * UIThreadSynchronization.Dispatcher and each window's IsProcessing flag.
 */
#region "Using Block"

using System;
using System.Windows;
using System.Linq;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Dialogs;
using System.Windows.Threading;
using Telbeno.Zalsatia.Diagnostics.Service;

#endregion

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// Keeps only the ribbon, the Word application and the window manager in fields. Everything
    /// else a click needs comes from the control passed in, or from shared objects such as
    /// TelbenoConfiguration, Preferences and UIThreadSynchronization, so the handlers never hand
    /// state to one another through this instance.
    /// </summary>
    public class ContractCompanionActions
    {
        #region Private Constructor

        /// <summary>
        /// Because this parameterless constructor is private, code outside the class cannot create
        /// an instance without supplying a ribbon and a Word application through the public
        /// constructor.
        /// </summary>
        private ContractCompanionActions()
        {
        }

        #endregion Private Constructor

        #region Constructor
        /// <param name="ribbon"></param>
        /// <param name="Application"></param>
        public ContractCompanionActions(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            // Stored for the ribbon refreshes in the finally blocks. InvalidateRibbon checks it
            // for null, so those refreshes do not throw when no ribbon was supplied.
            m_ribbon = ribbon;
            // Read once at construction. Every handler uses this copy to map a ribbon context to
            // its IOfficeWindow.
            Manager = OfficeWindowManager.Current;
            // May be null here. Each handler replaces a null value with the Application reachable
            // from the clicked control's context before it first touches
            // _application.ActiveDocument.
            _application = Application;
            AuthenticationExceptionThrown = false;
        }
        #endregion Constructor

        #region Properties
        //The Office Window manager which manages all the avaialble panes for all open Word Documents
        private OfficeWindowManager Manager
        {
            get;
            set;
        }

        // This property determines if an Authentication exception is already thrown, user will not get any more error dialogues.
        private bool AuthenticationExceptionThrown
        {
            get;
            set;
        }
        
        private bool ExceptionThrown
        {
            get;
            set;
        }

        // Determines if a JobException with Not Authorized message has been thrown. If we have authentication related problem we do not
        // show any other alert dialogs, just res/ui error in the Task Pane, that's why we have this flag
        private bool JobExceptionThrown
        {
            get;
            set;
        }

        #endregion Properties

        #region Public Methods
        /// <summary>
        /// show common terms clicked from ribbon
        /// </summary>
        public void ShowCommonClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow ccWindow = null;
            try
            {
                // Gate shared by every handler. When the facade returns false the click ends at
                // once, but the return still passes through finally, so the button is invalidated
                // even then.
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // The Id becomes a label only for the trace line. An Id missing from
                // GetContractCompanionButtonName yields an empty label, and the trace then ends
                // right after the dash.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                // The context is held as dynamic so that its Application member is resolved late,
                // at run time, when the lazy fill below needs it.
                dynamic temp = ctrl.Context;
                // A new SwitchPanes is built for each click from the stored ribbon and
                // application. On a first click _application can still be null here, because it is
                // only filled after the switch returns true.
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                // The three flags are passed by ref, so anything SwitchPanesBetweenOldAndNew
                // writes to them lands in the caller's variables. A false result skips all
                // remaining work and goes straight to finally.
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, 
                    ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    // Lazy fill: when the constructor received no application, the one reachable
                    // from the ribbon context is stored. Later clicks and DisplayWarningMessage
                    // then reuse it.
                    if (_application == null)
                    {                        
                        _application = temp.Application;
                    }                     
                    // Maps the ribbon context to the manager's window object. A null result means
                    // there is nothing to work on, so the click ends with only the ribbon refresh
                    // in finally.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        // The alert block runs only when all three conditions hold:
                        // IsLatestIEBrowserInstalled reports false, the ShowVersionAlert
                        // preference is on, and the configuration has not recorded
                        // acknowledgement. The acknowledgement lives on
                        // TelbenoConfigurationInstance rather than on this object. So the first
                        // handler to reach this point sets it, and every handler skips the block
                        // afterwards while that configuration instance keeps the value.
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            // LAD002 and RES get a message built from one resource string. ASP and
                            // FFX get a four-part message made of heading, begin text, link text
                            // and end text. Any other adaptation sees no dialog but still reaches
                            // the acknowledgement below.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                // The dialog is given the key suppressalertversion, the same
                                // element name that decides below whether preferences are written
                                // back.
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                // ShowDialog is modal, so the rest of the click waits until the
                                // user closes the message.
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            // Set after the dialog closes, whichever branch ran. The alert
                            // therefore appears at most once per configuration instance, and
                            // adaptations that had no dialog are marked acknowledged as well.
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            // Preferences are written back only when the preferences element
                            // exists and has at least one suppressalertversion child. With a null
                            // element or no such child nothing is saved, and only the in-memory
                            // acknowledgement remains.
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                // The whole preferences element is serialized to a string and
                                // saved, not just the suppressalertversion entry.
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // A window already marked as processing ignores the click: nothing is
                        // checked, queued or logged, and control drops to finally.
                        if (!ccWindow.IsProcessing)
                        {
                            // The empty-document check runs before the busy flag is set.
                            // _application is non-null by now because of the fill above, and the
                            // check looks at the application's active document.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                // DisplayWarningMessage blocks on a modal box. The return that
                                // follows still runs finally, which clears IsProcessing and
                                // refreshes the button.
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            // Marks the window busy, so a click that reaches the check above while
                            // this method is still running is turned away.
                            ccWindow.IsProcessing = true;
                            // Only the Id this handler is wired to goes on. Any other Id sets the
                            // flag here and has it cleared in finally, with nothing queued or
                            // logged.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowCommon"))
                            {
                                // The shared dispatcher is created lazily. The first handler to
                                // arrive stores the calling thread's Dispatcher.CurrentDispatcher,
                                // which WPF creates for the thread if it has none, and every later
                                // handler reuses it.
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                // BeginInvoke only queues the call at Render priority and returns.
                                // CC_OnAction runs later on the dispatcher's thread, so exceptions
                                // it throws never reach this method's catch, and it can run after
                                // finally has already cleared IsProcessing.
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    // Every button uses this single module entry point. The
                                    // control itself is the only per-click input passed to it.
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // The usage record is written right after queueing, so it exists
                                // before the queued action has run. LAD002 logs under CybraryLAW
                                // and every other adaptation under CybraryASP, both with the
                                // CybraryLAW category.
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAW.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                                else
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASP.ToString(), InstrumentationCategory.CybraryLAW.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure record picks its functionality the same way as the usage record:
                // CybraryLAW for LAD002, CybraryASP otherwise, with the Exception category.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                {
                    // The detail has the form wa_ErrorMessage:message|session id||. For a message
                    // Timeout and a session id 42 it reads wa_ErrorMessage:Timeout|42||.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASP.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                // Besides the instrumentation record, the full exception goes to the trace log.
                AddInTrace.WriteException(ex);
                // A bare throw rethrows the same exception with its original stack trace, so the
                // ribbon caller still sees the failure. finally runs before the exception leaves.
                throw;
            }
            finally
            {
                // Null here means the click stopped before a window was found, so there is no flag
                // to reset.
                if (ccWindow != null)
                {                    
                    // Cleared on every exit that reached a window. That includes early returns,
                    // exceptions, a mismatched Id and clicks that found the flag already set and
                    // did nothing themselves.
                    ccWindow.IsProcessing = false;
                }
                // Invalidation makes Office query this control's callbacks again. InvalidateRibbon
                // skips the call when no ribbon was supplied.
                InvalidateRibbon("button_ShowCommon");
            }
        }

        /// <summary>
        /// show definition list clicked from ribbon
        /// </summary>
        public void ShowDefinitionsListClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Same flow as ShowCommonClick. ccWindow again starts null, so finally can tell
            // whether a window was reached.
            IOfficeWindow ccWindow = null;
            try
            {
                // A false facade result ends the click before anything is traced or logged.
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // For this Id the traced label depends on the adaptation: LAD002 traces Term
                // Risks, the others trace Definition List.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                // SwitchPanes receives _application before the lazy fill below, as in every
                // handler.
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                // The pane switch decides whether this handler continues. The ref flags are
                // updated in place for the caller whatever the result.
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    // Filled from the dynamic context only while still null, so the first stored
                    // application is kept for all later clicks.
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }
                    
                    // With no window for this context there is no alert, no empty check and no
                    // queued action.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        // Same alert gate as ShowCommonClick. If any other button already set the
                        // acknowledgement, this block is skipped.
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            // Recorded even when the adaptation matched neither branch above and
                            // no dialog was shown.
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            // The save happens only if the preferences element holds a
                            // suppressalertversion child, as in the other handlers.
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // A busy window drops the click without queueing anything.
                        if (!ccWindow.IsProcessing)
                        {
                            // An empty active document produces a warning instead of the list. The
                            // busy flag has not been set yet at this point.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            // Set before the Id test, so even a mismatched Id holds the flag until
                            // finally clears it.
                            ccWindow.IsProcessing = true;
                            // Exact, case-sensitive match against the definitions list button Id.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowDefinitionsList"))
                            {
                                // The same lazy dispatcher set-up that every other handler shares.
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                // Only queued: the definitions list work happens after this method
                                // has returned.
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // Under LAD002 this button logs CybraryLAW like ShowCommonClick.
                                // Other adaptations log CybraryASPDefinitionsList instead of the
                                // plain CybraryASP functionality, both with the CybraryLAW
                                // category.
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAW.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                                else
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASPDefinitionsList.ToString(), InstrumentationCategory.CybraryLAW.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures use the same adaptation split, so outside LAD002 they are recorded
                // under CybraryASPDefinitionsList.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                {
                    // Message and session id are joined with pipes and end with two more pipes,
                    // the same layout as every handler.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASPDefinitionsList.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                AddInTrace.WriteException(ex);
                // Rethrown after logging. finally still clears the window flag before the
                // exception leaves.
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the definitions list button on every path, including validation
                // failure.
                InvalidateRibbon("button_ShowDefinitionsList");
            }
        }

        /// <summary>
        /// show term risks clicked from ribbon
        /// </summary>
        public void ShowTermRisksClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Term risks follow the common handler flow. Only the Id compared and the
            // instrumentation names differ.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Term Risks for every adaptation. Under LAD002 the definitions list
                // button also traces that label.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                // A false result from the pane switch ends the click with only the refresh in
                // finally.
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        // The application is taken from the ribbon context only on a null field,
                        // as in the handlers above.
                        _application = temp.Application;
                    }

                    // The window lookup uses the same manager instance that was captured in the
                    // constructor.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        // Skipped once any handler has recorded the acknowledgement on the shared
                        // configuration.
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // If another click on this window is still inside its handler, this one
                        // does nothing beyond finally.
                        if (!ccWindow.IsProcessing)
                        {
                            // An empty document is refused with a warning before any work is
                            // queued.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            // The flag guards only the span of this method, because finally clears
                            // it before the queued action can be relied on to have finished.
                            ccWindow.IsProcessing = true;
                            // Only button_ShowTermRisks queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowTermRisks"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                // The queued action sees the same ctrl object captured by the
                                // lambda.
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // LAD002 logs CybraryLAW. Other adaptations log
                                // CybraryASPTermRisks, and both use the CybraryLAW category.
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAW.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                                else
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASPTermRisks.ToString(), InstrumentationCategory.CybraryLAW.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failure records follow the same split, so outside LAD002 they name
                // CybraryASPTermRisks.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASPTermRisks.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                AddInTrace.WriteException(ex);
                // The exception propagates to the ribbon caller once it has been traced.
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // The term risks button is invalidated whether the click succeeded, returned early
                // or threw.
                InvalidateRibbon("button_ShowTermRisks");
            }
        }

        /// <summary>
        /// show summary clicked from ribbon
        /// </summary>
        public void ShowSummaryClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Summary differs from the handlers above only in its instrumentation, which ignores
            // the adaptation.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Summary.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        // Lazy application fill, needed before the empty-document check reads
                        // ActiveDocument.
                        _application = temp.Application;
                    }

                    // Null means there is no window for this context and nothing further happens.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        // The one-time alert gate shared with every handler.
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        if (!ccWindow.IsProcessing)
                        {
                            // An empty document stops the summary before the busy flag is set.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ShowSummary proceeds to queue the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowSummary"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                // Queued at Render priority; the summary runs after this method
                                // returns.
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // One record for every adaptation: CybraryLAW functionality with
                                // the CybraryLAS category.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAS.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No adaptation split on failure either. The record always uses CybraryLAW with
                // the Exception category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the summary button on every exit.
                InvalidateRibbon("button_ShowSummary");
            }
        }

        /// <summary>
        /// show specifics clicked from ribbon
        /// </summary>
        public void ShowSpecificsClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Specifics follow the common flow, with an adaptation split in both the usage and the
            // failure records.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Specifics.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                // Pane switching runs before any window lookup. Its ref flags reach the caller
                // even when it returns false.
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // The window is resolved only after the pane switch succeeded.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        // Shown at most once per configuration instance, across all buttons.
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        if (!ccWindow.IsProcessing)
                        {
                            // An empty document is refused with the shared warning text.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            // Busy from here until finally.
                            ccWindow.IsProcessing = true;
                            // Only button_ShowSpecifics queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowSpecifics"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // Split by adaptation like ShowCommonClick, but both branches use
                                // the CybraryLAS category. Outside LAD002 the functionality is
                                // CybraryASPSpecifics.
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAS.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                                else
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASPSpecifics.ToString(), InstrumentationCategory.CybraryLAS.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failure records are split the same way: CybraryLAW for LAD002,
                // CybraryASPSpecifics otherwise.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LAD002)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryASPSpecifics.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the specifics button on every exit.
                InvalidateRibbon("button_ShowSpecifics");
            }
        }

        /// <summary>
        /// show inconsistent phrases clicked from ribbon
        /// </summary>
        public void ShowInconsistentPhrasesClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Inconsistent phrases use the common flow with fixed, adaptation-independent
            // instrumentation.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Inconsistent Phrases.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }
                    
                    // Window lookup through the shared manager; null skips the rest of the click.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // A busy window ignores the click.
                        if (!ccWindow.IsProcessing)
                        {
                            // Empty documents are refused before the busy flag is set.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ShowInconsistentPhrases queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowInconsistentPhrases"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                // The action is queued on the shared dispatcher and runs after
                                // this method returns.
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // Always CybraryLAW functionality with the CybraryLAWDOC category,
                                // with no adaptation split.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAWDOC.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are always recorded under CybraryLAW with the Exception category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the inconsistent phrases button on every exit.
                InvalidateRibbon("button_ShowInconsistentPhrases");
            }
        }

        /// <summary>
        /// show references clicked from ribbon
        /// </summary>
        public void ShowReferencesClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // References use the common flow with fixed instrumentation.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as References.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // A null window ends the click without the alert or the empty check.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // Only a window that is not already processing goes on.
                        if (!ccWindow.IsProcessing)
                        {
                            // The empty check reads the active document of the stored application.
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ShowReferences queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowReferences"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // CybraryLAW functionality with the CybraryLAWDR category, for
                                // every adaptation.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.CybraryLAWDR.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure record uses CybraryLAW and the Exception category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CybraryLAW.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the references button on every exit.
                InvalidateRibbon("button_ShowReferences");
            }
        }

        /// <summary>
        /// show editing mistakes clicked from ribbon
        /// </summary>
        public void ShowEditingMistakesClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Editing mistakes use the common flow but log under ContractCompanion names rather
            // than Cybrary ones.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Editing Mistakes.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed,
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // Window lookup; null ends the click.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // Clicks on a busy window fall through to finally.
                        if (!ccWindow.IsProcessing)
                        {
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ShowEditingMistakes queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowEditingMistakes"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // Uses ContractCompanion for both the functionality and the
                                // category.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ContractCompanion.ToString(), InstrumentationCategory.ContractCompanion.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are recorded under ContractCompanion with the Exception category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ContractCompanion.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the editing mistakes button on every exit.
                InvalidateRibbon("button_ShowEditingMistakes");
            }
        }

        /// <summary>
        /// show inconsistent numbering clicked from ribbon
        /// </summary>
        public void ShowInconsistentNumberingClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Inconsistent numbering uses the common flow with ContractCompanion instrumentation.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Inconsistent Numbering.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed,
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // Window lookup; null ends the click.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // The busy check keeps overlapping clicks on one window from queueing
                        // twice while this method runs.
                        if (!ccWindow.IsProcessing)
                        {
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ShowInconsistentNumbering queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowInconsistentNumbering"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // ContractCompanion functionality with the CompanionWord category.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ContractCompanion.ToString(), InstrumentationCategory.CompanionWord.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are recorded under ContractCompanion with the Exception category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ContractCompanion.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the inconsistent numbering button on every exit.
                InvalidateRibbon("button_ShowInconsistentNumbering");
            }
        }
        /// <summary>
        /// mark incomplete clicked from ribbon
        /// </summary>
        public void MarkIncompleteClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Mark incomplete uses the common flow with CompanionWordMarkIncomplete
            // instrumentation.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Mark Incomplete.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // Window lookup; null ends the click.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // A busy window ignores the click.
                        if (!ccWindow.IsProcessing)
                        {
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // The Id compared here is buttonMarkIncomplete, written without the
                            // underscore form the other buttons use.
                            if (ctrl.Id != null && ctrl.Id.Equals("buttonMarkIncomplete"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // CompanionWordMarkIncomplete is used for both the functionality
                                // and the category.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CompanionWordMarkIncomplete.ToString(), InstrumentationCategory.CompanionWordMarkIncomplete.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are recorded under CompanionWordMarkIncomplete with the Exception
                // category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CompanionWordMarkIncomplete.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the control whose Id is button64. InvalidateControl acts on whichever
                // ribbon control carries that Id, independent of the Id compared above.
                InvalidateRibbon("button64");
            }
        }

        /// <summary>
        /// show incomplete items clicked from ribbon
        /// </summary>
        public void ShowIncompleteItemsClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Incomplete items use the common flow and share their functionality name with
            // MarkIncompleteClick.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Incomplete Items.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                
                // The pane switch decides whether the click continues, as in every handler.
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // Window lookup; null ends the click.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // A busy window ignores the click.
                        if (!ccWindow.IsProcessing)
                        {
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ShowIncompleteItems queues the action.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ShowIncompleteItems"))
                            {
                                if (UIThreadSynchronization.Dispatcher == null)
                                {
                                    UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                }
                                UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                {
                                    ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                }));
                                // CompanionWordMarkIncomplete functionality, as in
                                // MarkIncompleteClick, but with the
                                // contractCompanionMarkIncomplete category.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CompanionWordMarkIncomplete.ToString(), InstrumentationCategory.contractCompanionMarkIncomplete.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are recorded under CompanionWordMarkIncomplete with the Exception
                // category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CompanionWordMarkIncomplete.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;
                }
                // Refreshes the incomplete items button on every exit.
                InvalidateRibbon("button_ShowIncompleteItems");
            }
        }

        /// <summary>
        /// show active drafting clicked from ribbon
        /// </summary>
        public void ShowActiveDraftingClick(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, 
            ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Unlike the other handlers, this one also receives isPressed, the toggle state
            // reported by the ribbon. It either starts the action or undoes it.
            IOfficeWindow ccWindow = null;
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }
                // Traced as Display.
                string contractCompanionButtonName = GetContractCompanionButtonName(ctrl.Id.ToString());
                AddInTrace.WriteInfo("Contract Companion Button clicked -" + contractCompanionButtonName);
                dynamic temp = ctrl.Context;
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                if (switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, 
                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    if (_application == null)
                    {
                        _application = temp.Application;
                    }

                    // Window lookup; null ends the click before either toggle branch can run.
                    ccWindow = Manager.GetOfficeWindow(ctrl.Context, false);
                    if (ccWindow != null)
                    {
                        if (!CommonFunctions.IsLatestIEBrowserInstalled() && Preferences.Current.ShowVersionAlert && !TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RES))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ASP) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.FFX))
                            {
                                CustomMessage msg = new CustomMessage(new string[] { CommonFunctions.GetFromResource("CustomCCHeading"), CommonFunctions.GetFromResource("CustomCCBeginMessage"), CommonFunctions.GetFromResource("CustomCCLinkText"), CommonFunctions.GetFromResource("CustomCCEndMessage") }, "suppressalertversion");
                                msg.ShowDialog();
                            }
                            TelbenoConfiguration.TelbenoConfigurationInstance.IsAlertAcknowledged = true;
                            if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressalertversion").Any())
                            {
                                Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                            }
                        }
                        // The busy check applies to both pressing and releasing the toggle.
                        if (!ccWindow.IsProcessing)
                        {
                            if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                            {
                                DisplayWarningMessage(CommonFunctions.GetFromResource("EENoTextFoundMsg"));
                                return;
                            }
                            ccWindow.IsProcessing = true;
                            // Only button_ActiveDrafting reaches the toggle branches.
                            if (ctrl.Id != null && ctrl.Id.Equals("button_ActiveDrafting"))
                            {
                                // Pressed: record the clicked state, queue the action, log and
                                // refresh the toggle. Released: undo, clear the clicked state and
                                // refresh the background buttons.
                                if (isPressed)
                                {
                                    // The clicked state is recorded with DocumentOperation.Related
                                    // on this window before the action is queued, so it is already
                                    // set when the queued CC_OnAction runs.
                                    SetRibbonButtonClicked.SetControlClicked(true, DocumentOperation.Related, ccWindow);
                                    if (UIThreadSynchronization.Dispatcher == null)
                                    {
                                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                                    }
                                    UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                                    {
                                        ContractCompanionModule.Instance.CC_OnAction(ctrl);
                                    }));
                                    // The usage record for the active drafting start uses
                                    // CompanionWordMarkIncomplete functionality with the
                                    // CompanionWordActiveDrafting category. Releasing the toggle
                                    // writes no usage record.
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CompanionWordMarkIncomplete.ToString(), InstrumentationCategory.CompanionWordActiveDrafting.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                                    // Refreshes the toggle at once. finally refreshes it a second
                                    // time through InvalidateRibbon.
                                    m_ribbon.InvalidateControl("button_ActiveDrafting");
                                }
                                else
                                {
                                    // The undo is called directly on this thread rather than
                                    // queued, so it returns before the clicked state is cleared on
                                    // the next line.
                                    ContractCompanionModule.Instance.CCActiveDraftingUndo();
                                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.Related, ccWindow);
                                    // The background buttons are refreshed through
                                    // InvalidateRibbonButtons with the stored ribbon as it is.
                                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in either toggle branch are recorded under CompanionWordMarkIncomplete
                // with the Exception category.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CompanionWordMarkIncomplete.ToString(), InstrumentationCategory.Exception.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
                throw;
            }
            finally
            {
                if (ccWindow != null)
                {                    
                    ccWindow.IsProcessing = false;                    
                }
                // The toggle is refreshed on every exit, including after a release.
                InvalidateRibbon("button_ActiveDrafting");
            }
        }
        #endregion
        /// <summary>
        /// Gets the Button name to be logged in Log file w.r.t to button clicked
        /// </summary>
        /// <param name="buttonId"></param>
        static string GetContractCompanionButtonName(string buttonId)
        {
            // Maps a ribbon Id to a trace label by trimmed, case-sensitive comparison. The first
            // matching branch wins, and an unknown Id returns an empty string. For example, "
            // button_ShowSummary " trims to button_ShowSummary and yields Summary.
            string buttonName = string.Empty;
            string ccButtonId = string.Empty;

            // The Id is trimmed afresh in each comparison. A null Id throws at the first Trim,
            // which in the handlers happens inside their try blocks.
            ccButtonId = buttonId;

            if (ccButtonId.Trim().Equals("button_ShowCommon"))
            {
                buttonName = "Common Terms";
            }
            else if (ccButtonId.Trim().Equals("button_ShowDefinitionsList"))
            {
                // The only label that depends on the adaptation. Under LAD002,
                // button_ShowDefinitionsList and button_ShowTermRisks both trace as Term Risks.
                buttonName = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LAD002) ? "Term Risks" : "Definition List";
            }
            else if (ccButtonId.Trim().Equals("button_ShowTermRisks"))
            {
                buttonName = "Term Risks";
            }
            else if (ccButtonId.Trim().Equals("button_ShowSummary"))
            {
                buttonName = "Summary";
            }
            else if (ccButtonId.Trim().Equals("button_ShowSpecifics"))
            {
                buttonName = "Specifics";
            }
            else if (ccButtonId.Trim().Equals("button_ShowReferences"))
            {
                buttonName = "References";
            }
            else if (ccButtonId.Trim().Equals("button_ShowInconsistentNumbering"))
            {
                buttonName = "Inconsistent Numbering";
            }
            else if (ccButtonId.Trim().Equals("button_ShowInconsistentPhrases"))
            {
                buttonName = "Inconsistent Phrases";
            }
            else if (ccButtonId.Trim().Equals("button_ShowEditingMistakes"))
            {
                buttonName = "Editing Mistakes";
            }
            else if (ccButtonId.Trim().Equals("button_ShowIncompleteItems"))
            {
                buttonName = "Incomplete Items";
            }
            else if (ccButtonId.Trim().Equals("buttonMarkIncomplete"))
            {
                buttonName = "Mark Incomplete";
            }
            else if (ccButtonId.Trim().Equals("button_ActiveDrafting"))
            {
                // The active drafting toggle is traced as Display.
                buttonName = "Display";
            }
            // Still empty when no branch matched.
            return buttonName;
        }
        /// <summary>
        /// ribbon invalidation for Word Start tab buttons
        /// </summary>
        private void InvalidateRibbon(string control)
        {
            // Called from every handler's finally. A throw there would replace any exception being
            // rethrown, so a null ribbon is simply skipped.
            if (m_ribbon != null)
            {
                m_ribbon.InvalidateControl(control);
            }
        }
        /// <summary>
        /// this function is used to show warning messages to user
        /// </summary>
        /// <param name="message">message displayed to user</param>
        private void DisplayWarningMessage(string message)
        {
            // Activates Word before the box appears and again after it closes, so focus returns to
            // Word once the user clicks OK.
            _application.Activate();
            // The active Word window is cast to IWin32Window with as. If that object does not
            // implement the interface, the cast gives null and the box is shown without an owner.
            // The call is modal and returns only after OK, with the caption taken from the
            // ZalsaRenCaption resource.
            System.Windows.Forms.MessageBox.Show((object)_application.ActiveWindow as System.Windows.Forms.IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            _application.Activate();
        }
        #region protected and private variables

        /// <summary>
        /// Set only in the constructor and possibly null. InvalidateRibbon tolerates null.
        /// </summary>
        private Microsoft.Office.Core.IRibbonUI m_ribbon;
        /// <summary>
        /// Filled by the constructor or lazily from the first handled control context.
        /// DisplayWarningMessage and the empty-document checks read it after the handlers' fill.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _application;

        #endregion
    }
}
