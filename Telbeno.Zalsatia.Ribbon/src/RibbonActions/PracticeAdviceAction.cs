/*
 * Handles the Practical Guidance ribbon controls in Word. A click must first pass the Facade form
 * check. It then registers the active document with the add-in context, finds the Office window
 * for the control's context, and asks SwitchPanes whether work may go on, handing it the caller's
 * ref flags. When the switch allows it and the window is idle, the window's notifier searches the
 * selected text, opens the guidance pane when nothing is selected, or opens browse mode, and each
 * request writes one instrumentation entry. Afterwards, and on any exception, the toggle button is
 * invalidated so the ribbon reads its state again.
 */
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    ///  Class Practice Advice Action
    /// </summary>
    public class PracticeAdviceAction
    {
        /// <summary>
        /// Get Ribbon object
        /// </summary>
        IRibbonUI m_ribbon;

        /// <summary>
        /// Word application whose ActiveDocument is handed to the add-in context on each click, and
        /// which each SwitchPanes is built with.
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
        /// Initializes a new instance of the <see cref="PracticeAdviceAction" /> class.
        /// </summary>
        private PracticeAdviceAction()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PracticeAdviceAction" /> class.
        /// </summary>
        /// <param name="ribbon">The ribbon.</param>
        public PracticeAdviceAction(IRibbonUI ribbon, Application Application)
        {
            m_ribbon = ribbon;
            // The shared current window manager is captured once here and used for every later
            // click.
            Manager = OfficeWindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }

        /// <summary>
        /// On practice advice click.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isPressed"></param>
        public void OnPracticeAdviceClick(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow window = null;
            bool switchpanes = false;

            try
            {
                // When the form check fails, nothing is opened and only the background buttons are
                // invalidated in the else branch.
                if (Facade.ValidateAndOpenForms())
                {

                    // Registers the active document before any window lookup; the returned wrapper
                    // is not kept.
                    TaskPaneManager.AddinContext.GetDocumentWrapper(_application.ActiveDocument);

                    AddInTrace.WriteInfo("Practical Guidance is clicked");

                    object context = new object();
                    // A null control gives no context to find a window for, so the click ends here
                    // without invalidating the ribbon.
                    if (ctrl != null)
                    {
                        context = ctrl.Context;
                    }
                    else
                    {
                        return;
                    }

                    window = Manager.GetOfficeWindow(context, false);


                    SwitchPanes _switchPanes = new SwitchPanes(m_ribbon, _application);

                    // SwitchPanes may change the three ref flags, which are the caller's own
                    // variables. A false result skips all pane work, but the toggle button is
                    // still invalidated below.
                    switchpanes = _switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);

                    if (window != null)
                    {
                        if (switchpanes)
                        {
                            // A window already busy with a request ignores the click.
                            if (!window.IsProcessing)
                            {
                                // The control id picks the request. The toggle button with
                                // selected text, the plain button and the menu search item all
                                // search. The toggle button with nothing selected, and any other
                                // id, fall to the browse branch.
                                if (ctrl != null && ctrl.Id == "togglbtnPracticeAdvice" && !string.IsNullOrEmpty(window.SelectedText) || ctrl.Id == "btnPracticeAdvice" || ctrl.Id == "btnMenuSearchInPracticeAdvice")
                                {
                                    window.SearchText = window.SelectedText;
                                    // An empty selection opens the guidance pane instead of
                                    // searching an empty string, passing whether the pane is
                                    // visible now.
                                    if (string.IsNullOrEmpty(window.SearchText))
                                    {
                                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.BMPLite + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString()));
                                        window.IsProcessing = true;
                                        ((IView)window).Notifier.OpenLPARhp(window.Pane.Visible, PreferenceCallerType.DefaultCall);
                                        isPressed = false;
                                    } 
                                    else
                                    {
                                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.BMPLite + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString()));
                                        window.IsProcessing = true;
                                        ((IView)window).Notifier.ShowPracticeAdvice(window.SearchText, "PracticeAdvice", PreferenceCallerType.DefaultCall);
                                    }                                    
                                }
                                else
                                {
                                    // Browse mode takes no search text; the empty string plus the
                                    // "LPABrowse" tag select it.
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.BMPLite + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString()));
                                    window.IsProcessing = true;
                                    ((IView)window).Notifier.ShowPracticeAdvice(string.Empty, "LPABrowse", PreferenceCallerType.DefaultCall);
                                }

                                // This is cleared as soon as the notifier call returns, so the guard
                                // only blocks clicks that re-enter during that call. An ignored
                                // click leaves the flag to the request that set it.
                                window.IsProcessing = false;
                            }
                        }
                    }

                    // Invalidating makes the ribbon call back for the toggle button's state after
                    // every pass that gets past the form check.
                    m_ribbon.InvalidateControl("togglbtnPracticeAdvice");
                }
                else
                {
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                }
                    
            }
            catch (Exception ex)
            {
                // On failure, the right pane's progress bar is hidden and the busy flag is
                // cleared, so the next click is not ignored.
                if (window != null)
                {
                    ((IView)window).Notifier.HideProgressBaronRightPane();
                    window.IsProcessing = false;
                }
                m_ribbon.InvalidateControl("togglbtnPracticeAdvice");

                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.BMPLite + ":" + ctrl.Id.ToString(), null, OfficeAppType.Word.ToString()));
            }
        }
    }
}
