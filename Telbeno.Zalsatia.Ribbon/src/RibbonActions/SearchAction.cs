/*
 * Handles the Search ribbon click in Word. It checks credentials through
 * Facade.ValidateAndOpenForms and finds the office window for the clicked control. SwitchPanes
 * then decides whether a search should go ahead and may update three flags that the caller owns.
 * When the search goes ahead, the right-hand pane opens through the window's Notifier, guarded by
 * the window's IsProcessing flag. Any exception hides the pane's progress bar, resets the flag,
 * refreshes two ribbon controls and logs an error record.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class SearchAction
    {
        #region variables

        private IRibbonUI m_ribbon;
        private Microsoft.Office.Interop.Word.Application _application;
        private OfficeWindowManager Manager { get; set; }

        private bool AuthenticationExceptionThrown { get; set; }
        private bool ExceptionThrown { get; set; }
        private bool JobExceptionThrown { get; set; }
        #endregion

        /// <summary>
        /// The private parameterless constructor stops callers from creating the action without a
        /// ribbon and a Word application.
        /// </summary>
        private SearchAction()
        {

        }

        /// <summary>
        /// Keeps the ribbon for refreshing controls after errors, the shared window manager, and
        /// the Word application that is handed to SwitchPanes.
        /// </summary>
        public SearchAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }

        /// <summary>
        /// The three ref flags belong to the caller, and any change SwitchPanes makes to them
        /// reaches the caller. The method returns without logging when validation fails or when
        /// ctrl is null.
        /// </summary>
        public void OnRhpSearchClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow officeWindow = null;
            Boolean performSearch = false;
            try
            {
                //If exception is thrown when validating the credentials, do not proceed.
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }

                AddInTrace.WriteInfo("Search is clicked");
                Object obj = new Object();

                if (ctrl != null)
                {
                    obj = ctrl.Context;
                }
                else
                {
                    return;
                }


                // The lookup may return null; that case is checked only after the pane switch
                // below.
                officeWindow = Manager.GetOfficeWindow(obj, false);
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                // SwitchPanes runs before the null window check, so pane switching and flag
                // updates happen even when no window was found. Its return value alone decides
                // whether the pane opens.
                performSearch = switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);

                if (officeWindow != null)
                {
                    if (performSearch)
                    {
                        // Skips the click while another action on this window is still marked as
                        // processing.
                        if (officeWindow.IsProcessing == false)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ZalsaRen_Word_Search.ToString(), null, OfficeAppType.Word.ToString()));
                            officeWindow.IsProcessing = true;
                            // Passes the pane's current visibility and a caller type that records
                            // where the request came from.
                            officeWindow.Notifier.OpenRhp(officeWindow.Pane.Visible, PreferenceCallerType.Search_SideToggle_Opened_From_LxNx_Menu);
                            // Cleared once the pane call returns; a click the guard skipped leaves
                            // the flag to the request that set it.
                            officeWindow.IsProcessing = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The window is null if the failure happened before or during the lookup, so there
                // is nothing to reset.
                if (officeWindow != null)
                {
                    officeWindow.Notifier.HideProgressBaronRightPane();
                    officeWindow.IsProcessing = false;
                }

                // InvalidateControl makes Office call the callbacks of the search menu and the
                // toggle button again, so both controls redraw after the failure.
                m_ribbon.InvalidateControl("menuribbonsearch");
                m_ribbon.InvalidateControl("togglbtnSearch");

                // The error record's message has the form "wa_ErrorMessage:<message>|<session
                // id>||".
                AddInTrace.WriteException(ex);
                //Call error event.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ZalsaRen_Word_Search.ToString(),
                    InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                    "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "|" + "|"));
            }
        }
    }
}
