/*
 * Handles clicks on the Forms ribbon buttons. It first checks forms access with
 * Facade.ValidateAndOpenForms and stops when that fails. Next it finds the window for the
 * control's context and lets SwitchPanes decide whether the click may go ahead, which also updates
 * the caller's link flags by reference. An allowed click is logged to instrumentation as
 * "feature:controlId". The selected text then goes to the window's Notifier, either as a forms
 * search or as a browse request. On any exception the progress bar is hidden, the processing flag
 * is cleared, the error is logged, and the forms toggle is refreshed.
 */
using System;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Office = Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.TaskPaneManager;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class OnFormsClickAction
    {
        IRibbonUI m_ribbon;
        private OfficeWindowManager Manager { get; set; }
        private Microsoft.Office.Interop.Word.Application _application;
        private bool AuthenticationExceptionThrown { get; set; }
        private bool ExceptionThrown { get; set; }
        private bool JobExceptionThrown { get; set; }
        private OnFormsClickAction()
        {
        }

        public OnFormsClickAction(IRibbonUI ribbon, Office.Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }


        /// <summary>
        /// Routing by button: btnSearchforForms with no selection opens the forms right pane, and
        /// with a selection it searches. btnBrowseforForms browses, and so does togglbtnForms with
        /// no selection. Any other case, such as togglbtnForms with text selected, searches with
        /// that text.
        /// </summary>
        public void OnFormsClick(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow officeWindow = null;
            bool  canProcess = false;
            try
            {
                // When validation fails, only the background buttons are refreshed. The forms
                // toggle is left alone.
                if (!Facade.ValidateAndOpenForms())
                {
                    Helpers.InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    return;
                }
                AddinContext.GetDocumentWrapper(_application.ActiveDocument);
                AddInTrace.WriteInfo("Forms is clicked");
                object context = new object();
                string currentPane = string.Empty;
                // A click with no control returns without touching the ribbon.
                if (ctrl != null)
                {
                    context = ctrl.Context;
                    currentPane = ctrl.Id;
                }
                else
                {
                    return;
                }

                officeWindow = Manager.GetOfficeWindow(context, false);
                SwitchPanes switchPanes = new SwitchPanes(m_ribbon, _application);
                // canProcess comes from the pane switch. The three ref flags are passed through so
                // that changes reach the caller's state.
                canProcess = switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                if (officeWindow != null)
                {
                    if (canProcess)
                    {
                        // A request already in progress blocks a second one. The flag is set
                        // before each Notifier call and reset below once the call returns.
                        if (!officeWindow.IsProcessing)
                        {
                            // The search text is the selection at the moment of the click. An
                            // empty selection decides between opening the pane or browsing and
                            // searching.
                            officeWindow.SearchText = officeWindow.SelectedText;
                            if (currentPane == "btnSearchforForms")
                            {
                                if (string.IsNullOrEmpty(officeWindow.SearchText))
                                {
                                    // Instrumentation key example: the LPAForms feature name, a
                                    // colon, then the control Id, such as "...:btnSearchforForms".
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(((Common.InstrumentationFunctionality)ZalsatiaFeatures.LPAForms).ToString() + ":" + ctrl.Id, null, OfficeAppType.Word.ToString()));
                                    officeWindow.IsProcessing = true;
                                        
                                    // Passes whether the window's task pane is visible right now.
                                    officeWindow.Notifier.OpenFormsRhp(officeWindow.Pane.Visible);
                                    isPressed = false;

                                }
                                else
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(((Common.InstrumentationFunctionality)ZalsatiaFeatures.LPAForms).ToString() + ":" + ctrl.Id, null, OfficeAppType.Word.ToString()));
                                    officeWindow.IsProcessing = true;
                                    
                                    officeWindow.Notifier.ShowForms(officeWindow.SearchText, "LpaFormsSearch");
                                }
                            }
                            else if (currentPane == "btnBrowseforForms" || (string.IsNullOrEmpty(officeWindow.SearchText) && currentPane == "togglbtnForms"))
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(((Common.InstrumentationFunctionality)ZalsatiaFeatures.LPAForms).ToString() + ":" + ctrl.Id, null, OfficeAppType.Word.ToString()));
                                officeWindow.IsProcessing = true;
                                    
                                officeWindow.Notifier.ShowForms(officeWindow.SearchText, "LpaFormsBrowse");
                            }
                            else
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(((Common.InstrumentationFunctionality)ZalsatiaFeatures.LPAForms).ToString() + ":" + ctrl.Id, null, OfficeAppType.Word.ToString()));
                                officeWindow.IsProcessing = true;
                                officeWindow.Notifier.ShowForms(officeWindow.SearchText, "LpaFormsSearch");
                            }
                            officeWindow.IsProcessing = false;
                        }
                    }
                }
                // Refreshes the toggle so Word asks for its pressed state again after each click,
                // whether or not it was processed.
                m_ribbon.InvalidateControl("togglbtnForms");
            }
            catch (Exception ex)
            {
                // Clearing IsProcessing here keeps a failed request from blocking every later
                // click in this window.
                if (officeWindow != null)
                {
                    officeWindow.Notifier.HideProgressBaronRightPane();
                    officeWindow.IsProcessing = false;
                }
                m_ribbon.InvalidateControl("togglbtnForms");
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(((Common.InstrumentationFunctionality)ZalsatiaFeatures.LPAForms).ToString() + ":" + ctrl.Id, null, OfficeAppType.Word.ToString()));
            }
        }
    }
}
