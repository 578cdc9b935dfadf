/*
 * Routes Word ribbon callbacks to action objects and handles a few clicks directly. Most handlers
 * build a fresh action from m_ribbon and m_WordApp and pass the ribbon's shared toggle fields by
 * ref, so whatever the action changes stays on this ribbon instance for the next click. Some
 * handlers pass the hyperlink-to-open setting by value through WordCtrlClickHyperlinkToOpen, so
 * the action can read it but not change it. File callbacks build OnFileActions from
 * AbstractRibbon.Application and forward Word's cancel flag by ref. The tab-initialization
 * worker's completion handler updates the window's suggestion state, runs tab-click processing on
 * the active document and releases the worker.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.TaskPaneManager;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Gadgets;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Ribbon.RibbonActions;
using System.Diagnostics;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Word ribbon class
    /// </summary>
    public partial class WordRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// Runs when the tab-initialization background worker finishes. Both exit paths clear
        /// _initTabWorker through AsyncUtilities.ClearBackgroundWorker, so another initialization
        /// can start later; tab-click processing runs only after a successful, uncancelled run.
        /// </summary>
        private void IntiTabBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                // A cancellation with no error is not logged; only a non-null Error reaches the
                // trace.
                if (e.Error != null)
                    AddInTrace.WriteException(e.Error);
                AsyncUtilities.ClearBackgroundWorker(ref _initTabWorker);
                return;
            }

            // The result is read late-bound, so it must expose Ctrl and WordRakeHasSuggestions
            // members; a missing member fails at run time rather than at compile time.
            dynamic result = e.Result;

            // Ctrl must be an IRibbonControl, because ctrl.Context is read below without a null
            // check.
            IRibbonControl ctrl = result.Ctrl as IRibbonControl;
            bool wordRakeHasSuggestions = result.WordRakeHasSuggestions;
            // The start time is taken here, so the logged response time covers only the window
            // lookup and the suggestion-state update.
            DateTime startTime = DateTime.Now;

            // The lookup may return null; in that case the suggestion flag and the button
            // invalidation are skipped.
            IOfficeWindow officeWindow = Manager.GetOfficeWindow(ctrl.Context, false);

            // The flag is only ever set here, never cleared, so a run that finds no suggestions
            // leaves any earlier value on the window unchanged.
            if (wordRakeHasSuggestions && officeWindow != null)
            {
                officeWindow.IsWordRakeClicked = true;
                InvalidateWordRakeButtons();
            }

            // Logs at Verbose level, giving start time, end time and elapsed seconds; for example,
            // a one-and-a-half-second lookup logs a ResponseTime of 1.5.
            Logger.AddInTrace.WriteInfo("EventName: WordRibbon- TabSelected_GetOfficeWindow; StartTime: " + startTime.ToString() + "; EndTime: " + DateTime.Now.ToString()    + "; ResponseTime: " + (DateTime.Now - startTime).TotalSeconds.ToString(), TraceLevel.Verbose);

            //Calling LNTabClicked method
            var myContextObject = ctrl.Context;

            // m_WordApp is filled from the control's context the first time it is needed, so the
            // action objects built by later handlers receive a non-null application.
            if (m_WordApp == null)            
                m_WordApp = myContextObject.Application;    
            
            // An active document is required; with no document open, Word raises an error when
            // ActiveDocument is read.
            RibbonHelper.LNTabClicked(m_WordApp.ActiveDocument);

            AsyncUtilities.ClearBackgroundWorker(ref _initTabWorker);
        }
        #region Event Handlers

        /// <summary>
        /// Each click builds a new action. All four shared fields are passed by ref, so the
        /// action's changes to the link toggles persist in this ribbon.
        /// </summary>
        public void OnShepardJobClick(IRibbonControl ctrl, bool isPressed)
        {
            ShepardAction shepardAction = new ShepardAction(m_ribbon, m_WordApp);

            shepardAction.OnShepardJobClick(ctrl, isPressed, ref _wordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        public void OnPermanentHyperLinkJobClick(IRibbonControl ctrl, bool isPressed)
        {
            PermanentHyperLinkAction permanentHyperLinkAction = new PermanentHyperLinkAction(m_ribbon, m_WordApp);

            permanentHyperLinkAction.OnPermanentHyperLinkJobClick(ctrl, isPressed, ref _wordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }      

        /// <summary>
        /// Activates Word before showing the box, so the dialog appears over Word, and again after
        /// it closes, so focus returns to the document. The caption comes from the resource
        /// "ZalsaRenCaption".
        /// </summary>
        private void DisplayWarningMessage(string message)
        {
            m_WordApp.Activate();
            System.Windows.Forms.MessageBox.Show(m_WordApp.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"),
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
            m_WordApp.Activate();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the backstage view is shown. It marks both the window and the document
        /// wrapper as backstage-clicked, so later code can check either object. Any failure, such
        /// as having no active window or document, is logged and swallowed so that it does not
        /// propagate into Word.
        /// </summary>
        public void OnShow(object contextObject)
        {
            try
            {
                if (m_WordApp == null)
                    m_WordApp = ((dynamic)contextObject).Application;

                // The window is used without a null check; a null result surfaces in the catch as
                // a NullReferenceException and is only logged.
                IOfficeWindow window = Manager.GetOfficeWindow(m_WordApp.ActiveWindow, false);

                window.IsBackStageClicked = true;

                var documentWrapper = AddinContext.GetDocumentWrapper(m_WordApp.ActiveDocument);

                documentWrapper.IsBackStageClicked = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Passes all four shared fields by ref, as the first job-click handler does.
        /// </summary>
        public void OnShowCitedCasesJobClick(IRibbonControl ctrl, bool isPressed)
        {
            GetCitedDocsAction getCitedDocsAction = new GetCitedDocsAction(m_ribbon, m_WordApp);

            getCitedDocsAction.OnShowCitedCasesJobClick(ctrl, isPressed, ref _wordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// The hyperlink setting goes in by value through the property, so this action cannot
        /// change it; the other three flags go in by ref.
        /// </summary>
        public void OnAppendCitedDocsJobClick(IRibbonControl ctrl, bool isPressed)
        {
            AppendCitedDocsAction appendCitedDocsAction = new AppendCitedDocsAction(m_ribbon, m_WordApp);

            appendCitedDocsAction.OnAppendCitedDocsJobClick(ctrl, isPressed, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Overrides the base ribbon handler. The default isPressed of true lets callers start the
        /// job without supplying toggle state.
        /// </summary>
        public override void OnBackgroundJobClick(IRibbonControl ctrl, bool isPressed = true)
        {
            AnalyzeAction analyzeAction = new AnalyzeAction(m_ribbon, m_WordApp);

            analyzeAction.OnBackgroundJobClick(ctrl, isPressed, ref _wordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Shows Preferences form
        /// </summary>
        public void OnCitePreferencesClick(IRibbonControl ctrl)
        {
            AddInTrace.WriteInfo("Preferences is clicked");

            // A null control shows an error and returns before any window state is touched.
            if (ctrl == null)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("PreferenceControlNullMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            IOfficeWindow window = null;
            try
            { 

                // If the lookup throws, window stays null, which is why each catch checks it
                // before resetting the flag.
                window = Manager.GetOfficeWindow(ctrl.Context);

                // IsProcessing guards against re-entry: a second click while this window is busy
                // does nothing and shows no message.
                if (!window.IsProcessing)
                {
                    window.IsProcessing = true;

                    // The control Id picks both the instrumentation functionality and the
                    // preference page. For example, "btnPracticeAdvicePreferences" logs
                    // PracticeAdvicePreferences and opens CiteTabPracticeAdvice; any unmatched Id
                    // logs PreferencesSuggestionWindow and opens the suggestion-dialog entry.
                    if (ctrl.Id == "btnEditthislist")
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.HomeCitePreferences.ToString(), InstrumentationCategory.Preferences.ToString(), OfficeAppType.Microsoft_Word.ToString()));
                        Facade.ShowPreferenceForm(PreferenceCallerType.CiteTabWithCitationList);
                    }
                    else if (ctrl.Id == "btnPracticeAdvicePreferences")
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PracticeAdvicePreferences.ToString(), InstrumentationCategory.Preferences.ToString(), OfficeAppType.Microsoft_Word.ToString()));
                        Facade.ShowPreferenceForm(PreferenceCallerType.CiteTabPracticeAdvice);
                    }
                    else if (ctrl.Id == "btnFromsPreferences")
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PreferencesForm.ToString(), InstrumentationCategory.Preferences.ToString(), OfficeAppType.Microsoft_Word.ToString()));
                        Facade.ShowPreferenceForm(PreferenceCallerType.CiteTabForms);
                    }
                    else
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PreferencesSuggestionWindow.ToString(), InstrumentationCategory.Preferences.ToString(), OfficeAppType.Microsoft_Word.ToString()));
                        Facade.ShowPreferenceFormFromSuggestionDialog();
                    }
                    // IsProcessing is cleared on normal completion and in the catches below.
                    window.IsProcessing = false;
                    // Invalidation makes the ribbon query the button states again, now that
                    // processing has ended.
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                }
            }
            catch (TelbenoServiceException lsex)
            {
                if (window != null)
                {
                    window.IsProcessing = false;
                }
                MessageBox.Show(lsex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.AddInTrace.WriteException(lsex);
            }
            catch (NullReferenceException nrfex)
            {
                if (window != null)
                {
                    window.IsProcessing = false;
                }
                MessageBox.Show(CommonFunctions.GetFromResource("PreferencesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.AddInTrace.WriteException(nrfex);
            }
            catch (Exception ex)
            {
                if (window != null)
                {
                    window.IsProcessing = false;
                }
                Logger.AddInTrace.WriteException(ex);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void OnPrecedentsModeClick(IRibbonControl ctrl)
        {
            // Unlike the other actions, this one also receives CurAppType along with the hyperlink
            // setting by value.
            PrecedentModeAction precedentModeAction = new PrecedentModeAction(m_ribbon, m_WordApp);

            precedentModeAction.OnPrecedentsModeClick(ctrl, WordCtrlClickHyperlinkToOpen, CurAppType, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);            
        }
      
        /// <summary>
        /// The menu entry reuses the mode click. A null control is ignored, and any exception is
        /// logged and swallowed so the menu callback never throws.
        /// </summary>
        public void OnMenuPrecedentsClick(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl != null)
                {
                    OnPrecedentsModeClick(ctrl);
                }                
            }
            catch (Exception exMenuPrecedents)
            {
                AddInTrace.WriteException(exMenuPrecedents);
            }
        }
        /// <summary>
        /// isPressed defaults to true, so this can be called outside a toggle-button callback.
        /// </summary>
        public void OnPracticeAdviceClick(IRibbonControl ctrl, bool isPressed = true)
        {
            PracticeAdviceAction practiceAdviceAction = new PracticeAdviceAction(m_ribbon, m_WordApp);

            practiceAdviceAction.OnPracticeAdviceClick(ctrl, isPressed, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// isPressed defaults to true here as well; the hyperlink setting is passed by value.
        /// </summary>
        public void OnFormsClick(IRibbonControl ctrl, bool isPressed = true)
        {
            OnFormsClickAction onFormsClickAction = new OnFormsClickAction(m_ribbon, m_WordApp);

            onFormsClickAction.OnFormsClick(ctrl, isPressed, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }
        /// <summary>
        /// The search action receives the hyperlink setting by value and the three other flags by
        /// ref.
        /// </summary>
        public void OnRhpSearchClick(IRibbonControl ctrl)
        {
            SearchAction searchAction = new SearchAction(m_ribbon, m_WordApp);

            searchAction.OnRhpSearchClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }        

        /// <summary>
        /// Upload and open-work-folders both use WorkfolderAction, each with a fresh instance and
        /// the same shared flags.
        /// </summary>
        public void OnUploadClick(IRibbonControl ctrl)
        {
            WorkfolderAction workfolderAction = new WorkfolderAction(m_ribbon, m_WordApp);

            workfolderAction.OnUploadClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// The shared flags are passed the same way as in the other menu handlers.
        /// </summary>
        public void OnMenuAddToClauseBankClick(IRibbonControl ctrl)
        {
            AddToClauseBankAction addToClauseBankAction = new AddToClauseBankAction(m_ribbon, m_WordApp);

            addToClauseBankAction.OnMenuAddToClauseBankClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        public void OnOpenWorkFoldersClick(IRibbonControl ctrl)
        {
            WorkfolderAction workfolderAction = new WorkfolderAction(m_ribbon, m_WordApp);

            workfolderAction.OnOpenWorkFoldersClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// cancel is passed by ref so that the action can stop Word's built-in save.
        /// </summary>
        public void OnFileSave(IRibbonControl ctrl, ref bool cancel)
        {
            OnFileActions onFileActions = new OnFileActions(m_ribbon, AbstractRibbon.Application);

            onFileActions.OnFileSaveAction(ctrl, ref cancel);
        }

        /// <summary>
        /// The same cancel contract applies to Save As.
        /// </summary>
        public void OnFileSaveAs(IRibbonControl ctrl, ref bool cancel)
        {
            OnFileActions onFileActions = new OnFileActions(m_ribbon, AbstractRibbon.Application);

            onFileActions.OnFileSaveAs(ctrl, ref cancel);
        }

        /// <summary>
        /// The same cancel contract applies to sending the document as an attachment.
        /// </summary>
        public void OnFileSendAsAttachment(IRibbonControl ctrl, ref bool cancel)
        {
            OnFileActions onFileActions = new OnFileActions(m_ribbon, AbstractRibbon.Application);

            onFileActions.OnFileSendAsAttachment(ctrl, ref cancel);
        }

        /// <summary>
        /// firstTimeSaveOrSaveAs and saveAsOnSaveWithChange are passed by ref, so their values
        /// carry over between successive saves on this ribbon.
        /// </summary>
        private void OnFileSaveOrSaveAs(IRibbonControl ctrl, bool saveAs)
        {
            OnFileActions onFileActions = new OnFileActions(m_ribbon, AbstractRibbon.Application);

            onFileActions.OnFileSaveOrSaveAs(ctrl, saveAs, ref firstTimeSaveOrSaveAs, ref saveAsOnSaveWithChange);
        }

        /// <summary>
        /// cancel lets the action block Word's close.
        /// </summary>
        public void OnFileClose(IRibbonControl ctrl, ref bool cancel)
        {
            OnFileActions onFileActions = new OnFileActions(m_ribbon, AbstractRibbon.Application);

            onFileActions.OnFileClose(ctrl, ref cancel);
        }

        /// <summary>
        /// Toggle callback; the hyperlink setting is passed by value and the remaining flags by
        /// ref.
        /// </summary>
        public void OnWordRakeClick(IRibbonControl ctrl, bool isPressed)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnWordRakeClick(ctrl, isPressed, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// The accept and reject handlers come in pairs: the control overloads serve ribbon clicks,
        /// and the Document overloads act on a given document without a ribbon control.
        /// </summary>
        public void OnAcceptGotoNextClick(IRibbonControl ctrl)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnAcceptGotoNextClick(ctrl);
        }

        public void OnAcceptAllClick(IRibbonControl ctrl)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnAcceptAllClick(ctrl);
        }

        /// <summary>
        /// Document overload of accept-and-go-to-next.
        /// </summary>
        public void OnAcceptGotoNextClick(Document doc)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnAcceptGotoNextClick(doc);
        }

        /// <summary>
        /// Document overload of accept-all.
        /// </summary>
        public void OnAcceptAllClick(Document doc)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnAcceptAllClick(doc);
        }

        public void OnRejectClick(IRibbonControl ctrl)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnRejectClick(ctrl);
        }

        /// <summary>
        /// Document overload of reject.
        /// </summary>
        public void OnRejectClick(Document doc)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnRejectClick(doc);
        }

        /// <summary>
        /// Reject-all exists only as a control overload.
        /// </summary>
        public void OnRejectAllClick(IRibbonControl ctrl)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnRejectAllClick(ctrl);
        }

        /// <summary>
        /// Reject-and-go-to-next exists only as a control overload.
        /// </summary>
        public void OnRejectGotoNextClick(IRibbonControl ctrl)
        {
            WordRakeActions wordRakeActions = new WordRakeActions(m_ribbon, m_WordApp);

            wordRakeActions.OnRejectGotoNextClick(ctrl);
        }

        #endregion
    }
}
