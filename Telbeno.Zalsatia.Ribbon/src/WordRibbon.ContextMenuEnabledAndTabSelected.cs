/*
 * Ribbon callbacks for a Word add-in decide which ribbon and context-menu controls are enabled,
 * and react to tab selection and document close. GetSearchWorkFolderSettingsEnabled routes each
 * control Id to its own visibility helper. The two context-menu callbacks share the cached
 * m_WordApp field and test the current selection. TabSelected clears IsLastDocumentCloseEvent,
 * invalidates the ribbon, and, for a document whose wrapper has not recorded a tab click, reads
 * the entitlement and starts a background worker if none exists. DocumentClose hides the closing
 * window's task pane and invalidates the ribbon so every enabled callback is queried again.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;
using Microsoft.Win32;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using System.Windows;
using Telbeno.Zalsatia.TaskPane;
using System.ComponentModel;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Client;
using System.Diagnostics;

namespace Telbeno.Zalsatia.Ribbon
{
    public partial class WordRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable

    {
        #region public boolean methods

        /// <summary>
        /// to get the search work folder setting enabled or not
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool GetSearchWorkFolderSettingsEnabled(IRibbonControl ctrl)
        {
            try
            {
                // While the last document is closing, or when Office supplies no window context,
                // every control is reported disabled.
                if (IsLastDocumentCloseEvent == true || ctrl == null || ctrl.Context == null)
                    return false;

                if ((ctrl.Id == "menuribbonsearch"))
                {
                    return GetSearchVisibility(ctrl);
                }
                else if (ctrl.Id == "btnTelbenoAdvance")
                {
                    return GetTelbenoAdvanceVisibility(ctrl);
                }
                else if (ctrl.Id == "menuUopenWorkFolders")
                {
                    return GetOpenWorkFoldersVisibility(ctrl);
                }
                else if (ctrl.Id == "menuUploadfile")
                {
                    return GetUploadWorkFoldersVisibility(ctrl);
                }
                else if (ctrl.Id == "btnPDF")
                {
                    return GetPdfImportVisible(ctrl);
                }
                else if ((ctrl.Id == "btnAskTheExpert"))
                {
                    // The ask-the-expert button reuses the Telbeno Advance check, so both controls
                    // change state together.
                    return GetTelbenoAdvanceVisibility(ctrl);
                }
                else if ((ctrl.Id == "btnPreferences") || (ctrl.Id == "btnHelp"))
                {
                    return true;
                }
                else
                {
                    // The guard above already proved ctrl and Context non-null, so any unlisted Id
                    // effectively gets true.
                    return ctrl != null && ctrl.Context != null;
                }
            }
            catch (TelbenoServiceException ex)
            {
                // Only TelbenoServiceException is caught; any other exception type leaves the
                // callback.
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// sets the word application instance to the get enabled tool strip item menu
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool ContextMenuFeedbackGetEnabled(IRibbonControl ctrl)
        {
            // Until the add-in tab has been selected, the menu item stays disabled without
            // touching the Word object model.
            if (!tabselected || ctrl == null) return false;
            var window = ctrl.Context;
            // The Application is cached from the first control's window and reused by later
            // callbacks in this class.
            if (m_WordApp == null)
                m_WordApp = (Microsoft.Office.Interop.Word.Application)(window.Application);

            try
            {
                var isEnabled = true;
                // A bare caret has equal bounds, for example Start 120 and End 120, so there is no
                // text to act on.
                if (m_WordApp.Selection.Start == m_WordApp.Selection.End)
                    isEnabled = false;
                // A selection of exactly one character that contains an inline shape is a selected
                // picture, not text.
                if (m_WordApp.Selection.InlineShapes.Count > 0 && m_WordApp.Selection.Characters.Count == 1)
                    isEnabled = false;
                // This tests the whole document, so any one-character selection is rejected as
                // soon as the document holds an inline shape anywhere.
                if (m_WordApp.Selection.Document.InlineShapes.Count > 0 && m_WordApp.Selection.Characters.Count == 1)
                    isEnabled = false;
                if (m_WordApp.Selection.Range.Text == null)
                    isEnabled = false;

                // This checks only that the Outlook ProgID is registered on the machine, not that
                // Outlook is running.
                if (Type.GetTypeFromProgID("Outlook.Application") == null)
                {
                    isEnabled = false;
                }

                // The checks do not short-circuit; any one failing condition leaves the result
                // false.
                return isEnabled;
            }
            catch (TelbenoServiceException ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// sets the word application instance to the get enabled tool strip item menu
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool ContextMenuAddToClauseBankGetEnabled(IRibbonControl ctrl)
        {
            // These checks repeat the feedback item's checks line for line; editing only one makes
            // the two menu items disagree.
            if (!tabselected || ctrl == null) return false;
            var window = ctrl.Context;
            if (m_WordApp == null)
                m_WordApp = (Microsoft.Office.Interop.Word.Application)(window.Application);

            try
            {
                var isEnabled = true;
                if (m_WordApp.Selection.Start == m_WordApp.Selection.End)
                    isEnabled = false;
                if (m_WordApp.Selection.InlineShapes.Count > 0 && m_WordApp.Selection.Characters.Count == 1)
                    isEnabled = false;
                if (m_WordApp.Selection.Document.InlineShapes.Count > 0 && m_WordApp.Selection.Characters.Count == 1)
                    isEnabled = false;
                if (m_WordApp.Selection.Range.Text == null)
                    isEnabled = false;

                if (Type.GetTypeFromProgID("Outlook.Application") == null)
                {
                    isEnabled = false;
                }

                return isEnabled;
            }
            catch (TelbenoServiceException ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Document close event to hide and show the task pane.
        /// </summary>
        /// <param name="activeWindow"></param>
        public void DocumentClose(object activeWindow)
        {
            try
            {
                //remove the custom taskpane
                var wordDocument = (Microsoft.Office.Interop.Word.Window)(activeWindow);

                // When the manager finds no window for this Word window, there is no pane to hide.
                var window = Manager.HaveOfficeWindow(wordDocument);
                if (window != null)
                    window.HideCustomTaskPane();
                // Invalidating makes Office re-run every get-enabled callback for the remaining
                // windows.
                m_ribbon.Invalidate();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Tab selection event
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public override bool TabSelected(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null || ctrl.Context == null) return false;

                // The base result is what this method returns, but only on the first-click path
                // below.
                var isTabSelected = base.TabSelected(ctrl);

                m_ribbon.Invalidate();

                // Clearing the flag lets GetSearchWorkFolderSettingsEnabled report real states
                // again after a close.
                IsLastDocumentCloseEvent = false;

                var window = ctrl.Context;

                if (m_WordApp == null)
                    m_WordApp = (Microsoft.Office.Interop.Word.Application)(window.Application);
                // If the active document's wrapper already records a tab click, the method returns
                // false rather than the base result.
                if (!AddinContext.GetDocumentWrapper(m_WordApp.ActiveDocument).IsLNTabClicked )
                {

                    InstrumentationHelper.SetPerformanceParameters();
                    var tabStartTime = DateTime.Now;
                    var stepStartTime = tabStartTime;
                    //Reading setting values from preferences instead of Web Service.
                    _isDocToolEnabled = Preferences.Current.TelbenoUserEntitlement != null && Preferences.Current.TelbenoUserEntitlement.DocTools;
                    AddInTrace.WriteInfo("EventName: WordRibbon- TabSelected_Begin; StartTime: " + stepStartTime.ToString() + "; EndTime: " + DateTime.Now.ToString() + "; ResponseTime: " + (DateTime.Now - stepStartTime).TotalSeconds.ToString(), TraceLevel.Verbose);
                    stepStartTime = DateTime.Now;
                    // The worker is created only while the field is null, so a selection made
                    // while one exists starts no second worker.
                    if (ctrl.Context != null && _initTabWorker == null)
                    {
                        AsyncUtilities.CreateNewBackgroundWorker(ref _initTabWorker);
                        _initTabWorker.DoWork += IntiTabBackgroundWorker_DoWork;
                        _initTabWorker.RunWorkerCompleted += IntiTabBackgroundWorker_RunWorkerCompleted;

                        // The control travels as the worker argument and comes back in the result
                        // for the completion handler.
                        _initTabWorker.RunWorkerAsync(ctrl);
                    }
                    AddInTrace.WriteInfo("EventName: WordRibbon- TabSelected_ValidateAndInitializeDocumentTools; StartTime: " + stepStartTime.ToString() + "; EndTime: " + DateTime.Now.ToString() + "; ResponseTime: " + (DateTime.Now - stepStartTime).TotalSeconds.ToString(), TraceLevel.Verbose);
                    AddInTrace.WriteInfo("EventName: WordRibbon- TabSelected_Complete; StartTime: " + tabStartTime.ToString() + "; EndTime: " + DateTime.Now.ToString() + "; ResponseTime: " + (DateTime.Now - tabStartTime).TotalSeconds.ToString(), TraceLevel.Verbose);
                    return isTabSelected;
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        private void IntiTabBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var startTime = DateTime.Now;
            var argument = e.Argument as IRibbonControl;
            bool hasPendingSuggestion = false;
            // This waits with no timeout, yielding the time slice or sleeping 10 ms when no other
            // thread is ready, until the window manager reports it is initialized.
            while (OfficeWindowManager.Current.IsInitialized == false)
            {
                if (!Thread.Yield())
                {
                    Thread.Sleep(10);
                }
            }
            // Pending suggestions are looked up only for these two adaptations; otherwise the flag
            // stays false.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.CanadaMultiOffice || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Telbeno8)
            {
                // This reads ActiveDocument from the worker thread through the cached m_WordApp,
                // so TabSelected must have set that field before starting the worker.
                hasPendingSuggestion = HasPendingWordRakeSuggestion(m_WordApp.ActiveDocument);
            }
            AddInTrace.WriteInfo("EventName: WordRibbon- TabSelected_DispatcherBeginInvoke; StartTime: " + startTime.ToString() + "; EndTime: " + DateTime.Now.ToString() + "; ResponseTime: " + (DateTime.Now - startTime).TotalSeconds.ToString(), TraceLevel.Verbose);
          
            // The result pairs the original control with the suggestion flag so the completed
            // handler gets both.
            e.Result = new AsyncValues<Microsoft.Office.Core.IRibbonControl, bool>(argument, hasPendingSuggestion);

        }

        #endregion
    }
}
