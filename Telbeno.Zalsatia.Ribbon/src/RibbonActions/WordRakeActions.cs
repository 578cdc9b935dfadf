/*
 * Handles the Word ribbon and task-pane callbacks that run WordRake on the active document, close
 * it, and accept or reject its suggestions. A new instance is built for each command with the
 * ribbon and the Word Application, and every handler resolves the Application from the control's
 * context if it is missing. The ribbon overloads call WordRakeManager.Current and reset the
 * WordRake button when its undoRake flag is set. The Document overloads call WRManager.Current and
 * close the rake UI through UndoWordRake once no suggestions are pending. Most handlers catch
 * every exception, log it through AddInTrace and show a resource-based error box, so a failure
 * never reaches Office.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Gadgets;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;

using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Word.Application;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// Holds no rake state of its own: suggestions, navigation and pending state live in
    /// WordRakeManager and WRManager, and the pressed state of the buttons lives on the
    /// IOfficeWindow through SetRibbonButtonClicked.
    /// </summary>
    public class WordRakeActions
    {
        // Fields
        private IRibbonUI m_ribbon;
        /// <summary>
        /// May start as null and is then filled from the ribbon control's context by the first
        /// handler that needs it, so later calls on the same instance reuse that Application.
        /// </summary>
        private Application _application;

        /// <summary>
        /// Captured once from OfficeWindowManager.Current at construction and used only by
        /// OnWordRakeClick. The other handlers read OfficeWindowManager.Current directly.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }        
        //This should never called as ribbon actions always invoke with constructor below
        private WordRakeActions()
        {

        }

        //Constructor each call for command
        public WordRakeActions(IRibbonUI ribbon, Application Application)
        {
            // The ribbon may be null. InvalidateRibbon checks for that, so the button refreshes
            // that go through it are skipped instead of throwing.
            m_ribbon = ribbon;                 
            this.Manager = OfficeWindowManager.Current;
            _application = Application;
        }

        /// <summary>
        /// Toggle handler for the WordRake button, where isPressed is the new state of the button.
        /// The three ref flags are passed unchanged to SwitchPanes, which may update them for the
        /// caller. The rake runs only on the pressed path, and only when the pane switch succeeds,
        /// the window checks pass, the document has text and it is not in Word 2003 compatibility
        /// mode.
        /// </summary>
        public void OnWordRakeClick(IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen,
                                    ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed,
                                    ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            IOfficeWindow ioWindow = null;
            Microsoft.Office.Interop.Word.Document document = null;
            // The document is read before the try block, so the wrapper and any failure here refer
            // to the document that was active when the button was clicked.
            document = _application.ActiveDocument;
            DocumentWrapper documentWrapper = AddinContext.GetDocumentWrapper(document);
            try
            {
                SwitchPanes switchPanesObj = new SwitchPanes(m_ribbon, _application);
                // Every later step depends on this switch. When it reports failure, the only
                // action left is refreshing the WordRake button, so the ribbon re-queries its
                // pressed state and shows it as it actually is.
                bool IsSwitchPaneSucceded = switchPanesObj.SwitchPanesBetweenOldAndNew(ctrl,
                                                                                       WordCtrlClickHyperlinkToOpen,
                                                                                       ref _permanentLinkPressed,
                                                                                        ref _permanentShepLinkPressed,
                                                                                        ref _isWordCtrlClickHyperlinkToOpenChanged);
                if (IsSwitchPaneSucceded)
                {

                    // A plain object is the fallback context. If ctrl is null and _application is
                    // also null, the dynamic Application lookup below throws, and the outer catch
                    // shows the error box.
                    object ctrlContext = new object();
                    if (ctrl != null)
                    {
                        ctrlContext = ctrl.Context;
                    }
                    if (_application == null)
                    {
                        _application = ((dynamic)ctrlContext).Application;
                    }

                    // Maps the ribbon context to its Office window wrapper. That wrapper carries
                    // the per-window flags read and written below, such as IsProcessing,
                    // IsWordRakeClicked and IsCCActiveDraftingClicked.
                    ioWindow = Manager.GetOfficeWindow(ctrlContext, false);
                    // The form validation runs only when the window is not already processing.
                    // When it fails, the handler returns at once and no ribbon control is
                    // refreshed.
                    if ((!ioWindow.IsProcessing) && (!Facade.ValidateAndOpenForms()))
                    {
                        return;
                    }
                    ioWindow.IsWordRakeClicked = false; //Reseting the Wrdrake Click to avoid issues at the time of close Wordrake.
                    if (isPressed)
                    {
                        // Before raking, any Active Drafting display on this window is undone and
                        // its button is refreshed, so WordRake does not start while that display
                        // is still shown.
                        if (ioWindow.IsCCActiveDraftingClicked)
                        {
                            ioWindow.Notifier.UndoShowActiveDraftingCC();
                            ioWindow.IsCCActiveDraftingClicked = false;
                            m_ribbon.InvalidateControl("button_ActiveDrafting");
                        }
                        // A document with no text gets a warning and a refresh of the WordRake
                        // button, so the button drops back to unpressed and nothing is raked.
                        if (CommonFunctions.IsDocumentEmtpy(_application.ActiveDocument))
                        {
                            DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                            InvalidateRibbon("btnWordRake");
                            return;
                        }
                        // Only the Word 2003 compatibility mode is blocked here, and the other
                        // modes fall through to the rake. The user is asked whether to convert the
                        // document, and whichever way they answer, this click ends without raking.
                        if (document.CompatibilityMode == (int)WdCompatibilityMode.wdWord2003)
                        {
                            DialogResult dialogResult = MessageBox.Show(_application.ActiveWindow as IWin32Window, CommonFunctions.GetFromResource("WordCompatibilityMode"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);                            
                            if (dialogResult.Equals(DialogResult.Yes))                            
                            {
                                try
                                {
                                    // The greedy pattern matches up to the last backslash or
                                    // slash, so the match is the folder of the document with its
                                    // separator. For example, "C:\Docs\brief.doc" yields
                                    // "C:\Docs\".
                                    const string FULL_PATH_REGEX = ".*(\\\\|/)";
                                    var fullPath = Regex.Match(document.FullName, FULL_PATH_REGEX, RegexOptions.IgnoreCase);
                                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                                    saveFileDialog.DefaultExt = "*.docx";
                                    saveFileDialog.Filter = "Docx files (*.docx)|*.docx|All files (*.*)|*.*";
                                    saveFileDialog.InitialDirectory = fullPath.ToString();
                                    // Only a trailing ".doc" is replaced, ignoring case, so
                                    // "brief.DOC" becomes "brief.docx" and "brief.docx" stays as
                                    // it is.
                                    saveFileDialog.FileName = Regex.Replace(document.Name, "\\.doc$", ".docx", RegexOptions.IgnoreCase);
                                    // This WPF-style dialog returns a nullable bool. The save
                                    // happens only on true, and a cancelled dialog (false) or a
                                    // null result skips it.
                                    bool? dialogResultData = saveFileDialog.ShowDialog();
                                    const bool trueVal = true;
                                    if (dialogResultData == trueVal)
                                    {
                                        // Saves as the XML-based .docx format with the current
                                        // compatibility mode, so a later WordRake click on the
                                        // saved document no longer meets the Word 2003 check.
                                        document.SaveAs2(saveFileDialog.FileName, WdSaveFormat.wdFormatXMLDocument, false, "", false, "", false, false, false, false, false, 1252, false, false, WdLineEndingType.wdCRLF, false, WdCompatibilityMode.wdCurrent);                                        
                                    }
                                }
                                catch (Exception ex)
                                {                                    
                                    // A failed save is only logged. The outer error box is not
                                    // shown, and the button refresh below still runs.
                                    AddInTrace.WriteException(ex);                                    
                                }
                            }
                            // This runs for both dialog answers, so the pressed button drops back
                            // and the user has to click WordRake again to rake the converted
                            // document.
                            InvalidateRibbon("btnWordRake");
                            return;
                        }

                        // The rake runs on this document's wrapper, and only then is the button
                        // marked clicked for this window.
                        documentWrapper.PerformRake();
                        SetRibbonButtonClicked.SetControlClicked(true, DocumentOperation.WordRake, ioWindow, false, false, false);

                        // If WordRakeManager reports undoRake right after the rake, the pressed
                        // state is cleared again and all three WordRake buttons are refreshed, so
                        // the ribbon does not stay in rake mode.
                        if (WordRakeManager.Current.undoRake)
                        {
                            SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRake, ioWindow, false, false, false);
                            InvalidateRibbon("btnWordRake");
                            InvalidateRibbon("btnWordRakeAccept");
                            InvalidateRibbon("btnWordRakeReject");
                        }


                        // Usage is logged only when the pressed path reaches its end. The early
                        // returns above and the unpressed path log nothing.
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnWordRake.ToString(),
                                                              InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
                    }
                    else // wordrake button is clicked weh it's unpressed.
                    {
                        // Unpressed path: closes the rake for the active document, collapses the
                        // selection and removes this document's task pane.
                        WordRakeManager.Current.CloseRake(_application.ActiveDocument);
                        Microsoft.Office.Interop.Word.Selection Selection = _application.ActiveWindow.Selection;
                        object endKey = System.Type.Missing;
                        // Passing Type.Missing lets Word use its default direction for Collapse,
                        // which is the start of the selection.
                        Selection.Collapse(ref endKey);
                        documentWrapper.RemoveTaskPane();
                    }
                    // The accept and reject buttons are refreshed after both the pressed and the
                    // unpressed paths, so they can follow the rake state.
                    InvalidateRibbon("btnWordRakeAccept");
                    InvalidateRibbon("btnWordRakeReject");
                }

                else
                {
                    InvalidateRibbon("btnWordRake");
                }
            }
            catch (Exception ex)
            {
                // Every failure in the handler, including errors from COM calls or dynamic
                // lookups, ends here with a generic error box followed by a log entry.
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// A null document is ignored. Otherwise the three WordRake buttons are invalidated first
        /// and then WRManager rejects every suggestion in the document.
        /// </summary>
        private void InvalidataRakeIcon(Microsoft.Office.Interop.Word.Document searchDoc)
        {
            if (searchDoc != null)
            {
                InvalidateWordRakeButtons();
                WRManager.Current.RejectAll(searchDoc);
            }
        }

        /// <summary>
        /// Refreshes the main WordRake button together with its accept and reject buttons. Each
        /// call does nothing when there is no ribbon.
        /// </summary>
        private void InvalidateWordRakeButtons()
        {
            InvalidateRibbon("btnWordRake");
            InvalidateRibbon("btnWordRakeAccept");
            InvalidateRibbon("btnWordRakeReject");
        }

        /// <summary>
        /// Ribbon version of accept-and-next. It delegates to WordRakeManager and clears the
        /// WordRake pressed state once the manager sets undoRake, for example when the last
        /// suggestion has been handled.
        /// </summary>
        public void OnAcceptGotoNextClick(IRibbonControl ctrl)
        {
            try
            {
                object ctrlContext = new object();
                // The window is looked up from the active document before the null check on
                // _application, so this line needs a non-null Application.
                IOfficeWindow ioWindow = OfficeWindowManager.Current.GetOfficeWindow(_application.ActiveDocument, true);
                if (ctrl != null)
                {
                    ctrlContext = ctrl.Context;
                }
                if (_application == null)
                {
                    _application = ((dynamic)ctrlContext).Application;
                }
                WordRakeManager.Current.AcceptGotoNext(_application.ActiveDocument);
                if (WordRakeManager.Current.undoRake)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRake, ioWindow, false, false, false);
                    InvalidateRibbon("btnWordRake");
                    InvalidateRibbon("btnWordRakeAccept");
                    InvalidateRibbon("btnWordRakeReject");
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnAcceptGoToNext.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Ribbon version of accept-all. It follows the same pattern as accept-and-next: delegate
        /// to WordRakeManager, reset the buttons if undoRake is set, then log the click.
        /// </summary>
        public void OnAcceptAllClick(IRibbonControl ctrl)
        {
            try
            {
                object ctrlContext = new object();
                IOfficeWindow ioWindow = OfficeWindowManager.Current.GetOfficeWindow(_application.ActiveDocument, true);
                if (ctrl != null)
                {
                    ctrlContext = ctrl.Context;
                }
                if (_application == null)
                {
                    _application = ((dynamic)ctrlContext).Application;
                }

                WordRakeManager.Current.Accept(_application.ActiveDocument);
                if (WordRakeManager.Current.undoRake)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRake, ioWindow, false, false, false);
                    InvalidateRibbon("btnWordRake");
                    InvalidateRibbon("btnWordRakeAccept");
                    InvalidateRibbon("btnWordRakeReject");
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnAcceptAll.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Keeps the navigation entry in step with the current Word selection; despite its name,
        /// the parameter is the Word Application. The entry is looked up again when there is none,
        /// when its trimmed text differs from the trimmed selection, or when the selection starts
        /// after the entry.
        /// </summary>
        private void RakeSetDocumentSelectionEntry(Application activeDoc)
        {
            if ((WRManager.Current.NavigationModel.DocumentSelectionWRNavigationEntry == null) ||
                (!(activeDoc.Application.Selection.Text.Trim().Equals(WRManager.Current.NavigationModel.DocumentSelectionWRNavigationEntry.Entry.Trim()))) ||
                (activeDoc.Application.Selection.Start > WRManager.Current.NavigationModel.DocumentSelectionWRNavigationEntry.Start))
            {
                // Picks the first match whose text equals the untrimmed selection and that does
                // not end before the selection starts, and picks null if there is none. For
                // example, with the entry at Start 120 and the same text selected at 150, only
                // matches with End of 150 or more qualify.
                WRManager.Current.NavigationModel.DocumentSelectionWRNavigationEntry =
                WRManager.Current.NavigationModel.WRMatches.Where(nvEntry => ((nvEntry.Entry.Equals(activeDoc.Application.Selection.Text)) &&
                    (!(nvEntry.End < activeDoc.Application.Selection.Range.Start)))).FirstOrDefault();
                // Set whenever the entry is looked up again, so the suggestion list is rebuilt to
                // match the new entry.
                WRManager.Current.NavigationModel.IsSuggestionListRepopulationNeeded = true;
            }
        }
        /// <summary>
        ///  Heler method for calling Word Interop.
        /// </summary>
        private bool IsWordRakeuggestion(Application activeDoc)
        {
            // Word's StrikeThrough is an int: 0 means off, -1 means on, and wdUndefined (9999999)
            // means mixed. Any non-zero value counts, so a selection that is only partly struck
            // through also returns true.
            bool IsStrikeThrough = false;
            if ((activeDoc.Application.Selection.Font.StrikeThrough > 0) || (activeDoc.Application.Selection.Font.StrikeThrough < 0))
            {
                IsStrikeThrough = true;
            }

            return IsStrikeThrough;
        }

        /// <summary>
        /// Task-pane version of accept-and-next, which works on the given document through
        /// WRManager rather than on the active document.
        /// </summary>
        public void OnAcceptGotoNextClick(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                if (doc != null)
                {
                    // Pending suggestions are checked after the accept, so accepting the last one
                    // closes the rake UI in the same click.
                    WRManager.Current.AcceptGotoNext(doc);
                    // After accepting, the rake UI is closed only when no suggestions remain.
                    if (!WRManager.Current.IsDocHasPendingSuggestion(doc))
                    {
                        UndoWordRake(doc);
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnAcceptGoToNext.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// A null document is ignored. As after accept-and-next, the rake UI is closed once no
        /// suggestions remain.
        /// </summary>
        public void OnAcceptAllClick(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                if (doc != null)
                {
                    WRManager.Current.Accept(doc);
                    if (!WRManager.Current.IsDocHasPendingSuggestion(doc))
                    {
                        UndoWordRake(doc);
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnAcceptAll.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Ribbon version of reject for the current suggestion. It resets the WordRake buttons when
        /// WordRakeManager sets undoRake after the reject.
        /// </summary>
        public void OnRejectClick(IRibbonControl ctrl)
        {
            try
            {
                object ctrlContext = new object();
                IOfficeWindow ioWindow = OfficeWindowManager.Current.GetOfficeWindow(_application.ActiveDocument, true);
                if (ctrl != null)
                {
                    ctrlContext = ctrl.Context;
                }
                if (_application == null)
                {
                    _application = ((dynamic)ctrlContext).Application;
                }

                WordRakeManager.Current.Reject(_application.ActiveDocument);
                if (WordRakeManager.Current.undoRake)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRake, ioWindow, false, false, false);
                    InvalidateRibbon("btnWordRake");
                    InvalidateRibbon("btnWordRakeAccept");
                    InvalidateRibbon("btnWordRakeReject");
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnReject.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Task-pane reject. A null document is ignored, and the rake UI is left open even when no
        /// suggestions remain.
        /// </summary>
        public void OnRejectClick(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                if (doc != null)
                {
                    WRManager.Current.Reject(doc);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnReject.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Rejects every suggestion in the active document and always closes the rake UI
        /// afterwards. No IOfficeWindow is fetched here, because UndoWordRake resets the pressed
        /// state itself.
        /// </summary>
        public void OnRejectAllClick(IRibbonControl ctrl)
        {
            try
            {
                object ctrlContext = new object();
                if (ctrl != null)
                {
                    ctrlContext = ctrl.Context;
                }
                if (_application == null)
                {
                    _application = ((dynamic)ctrlContext).Application;
                }
                WordRakeManager.Current.RejectAll(_application.ActiveDocument);
                // Runs right after the reject-all, so closing the rake always follows clearing the
                // suggestions.
                UndoWordRake(_application.ActiveDocument);
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnRejectAll.ToString(),
                                                                          InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Ribbon version of reject-and-next. It works like OnAcceptGotoNextClick but calls
        /// RejectGotoNext.
        /// </summary>
        public void OnRejectGotoNextClick(IRibbonControl ctrl)
        {
            try
            {
                object ctrlContext = new object();
                IOfficeWindow ioWindow = OfficeWindowManager.Current.GetOfficeWindow(_application.ActiveDocument, true);
                if (ctrl != null)
                {
                    ctrlContext = ctrl.Context;
                }
                if (_application == null)
                {
                    _application = ((dynamic)ctrlContext).Application;
                }

                WordRakeManager.Current.RejectGotoNext(_application.ActiveDocument);
                if (WordRakeManager.Current.undoRake)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRake, ioWindow, false, false, false);
                    InvalidateRibbon("btnWordRake");
                    InvalidateRibbon("btnWordRakeAccept");
                    InvalidateRibbon("btnWordRakeReject");
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnRejectGoToNext.ToString(), InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Task-pane reject-and-next. A null document is ignored, and this overload never closes
        /// the rake UI.
        /// </summary>
        public void OnRejectGotoNextClick(Document doc)
        {
            try
            {
                if (doc != null)
                {
                    WRManager.Current.RejectGotoNext(doc);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.btnRejectGoToNext.ToString(), InstrumentationCategory.Ribbon.ToString(), OfficeAppType.Word.ToString()));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Helper method to check whether the Suggestion based button should be enabled/disabled based on the underneth text.
        /// </summary>
        /// <param name="ctrl">IRibbonControl</param>
        public bool IsSuggestionSelected(IRibbonControl ctrl)
        {
            try
            {
                // Without the WordRake entitlement, or on any exception, this returns false, which
                // disables the suggestion-based controls.
                if (Preferences.Current.TelbenoUserEntitlement.WordRakeWord)
                {
                    object ctrlContext = new object();
                    if (ctrl != null)
                    {
                        ctrlContext = ctrl.Context;
                    }
                    if (_application == null)
                    {
                        _application = ((dynamic)ctrlContext).Application;
                    }
                    // The answer comes from WRManager for the active document, so the enabled
                    // state follows the current selection each time the ribbon asks.
                    return WRManager.Current.IsSuggestionSelected(_application.ActiveDocument);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// Helper method to check whether the Suggestion based button should be enabled/disabled based on the underneth text.
        /// </summary>
        /// <param name="ctrl">IRibbonControl</param>
        public bool IsSuggestionNotSelected(IRibbonControl ctrl)
        {
            try
            {
                // Returns true when the tab is not selected, when the user lacks the entitlement,
                // or on an exception. Only when both checks pass is it the negation of
                // IsSuggestionSelected.
                if (AbstractRibbon.tabselected && Preferences.Current.TelbenoUserEntitlement.WordRakeWord)
                {
                    object ctrlContext = new object();
                    if (ctrl != null)
                    {
                        ctrlContext = ctrl.Context;
                    }
                    if (_application == null)
                    {
                        _application = ((dynamic)ctrlContext).Application;
                    }
                    // IsSuggestionSelected repeats the entitlement check and returns false on its
                    // own errors, so an error there makes this method return true.
                    return !IsSuggestionSelected(ctrl);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return true;
        }
        /// <summary>
        /// Undo the WordRake Wider UI.
        /// </summary>
        /// <param name="document"></param>
        public void UndoWordRake(Microsoft.Office.Interop.Word.Document document)
        {
            // Failures are only logged here, without an error box, so callers such as the accept
            // handlers go on to their instrumentation call.
            try
            {
                DocumentWrapper wrapperDoc = AddinContext.GetDocumentWrapper(document);
                // The order matters: the rake is closed first, then the selection is collapsed to
                // its start, then the window's pressed state is cleared, and finally all three
                // buttons are refreshed.
                WordRakeManager.Current.CloseRake(document);
                var selection = document.ActiveWindow.Selection;
                object endKey = System.Type.Missing;
                selection.Collapse(ref endKey);
                // The window is looked up from the document's own window rather than from the
                // active one. When no wrapper is found, only the button refresh runs.
                IOfficeWindow ioWindow = OfficeWindowManager.Current.GetOfficeWindow(document.ActiveWindow, true);
                if (ioWindow != null)
                {
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRake, ioWindow, false, false, false);
                }
                InvalidateWordRakeButtons();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// HasPendingWordRakeSuggestion method is used for 'Save All' button of TaskPane, checks whether the
        /// given document has pending suggestion so that the save all button can be enabled
        /// </summary>
        /// <param name="doc"></param>
        public bool HasPendingWordRakeSuggestion(Document doc)
        {
            // Returns false both when nothing is pending and when the check throws, so an error
            // leaves the Save All button disabled.
            bool IsDocActivate = false;
            try
            {
                IsDocActivate = WRManager.Current.IsDocHasPendingSuggestion(doc);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return IsDocActivate;
        }
        /// <summary>
        /// Every ribbon refresh in this class goes through here except the Active Drafting one in
        /// OnWordRakeClick. Without a ribbon it does nothing.
        /// </summary>
        private void InvalidateRibbon(string control)
        {
            if (m_ribbon != null)
            {
                m_ribbon.InvalidateControl(control);
            }
        }
        /// <summary>
        /// Displaying the warning messages to the user.
        /// </summary>
        /// <param name="message"></param>
        private void DisplayWarningMessage(String message)
        {
            // Word is activated before and after the modal box, so the message is shown over Word
            // and the focus goes back to Word when the box closes. If the window cast yields null,
            // the box is shown without an owner.
            _application.Activate();
            MessageBox.Show(_application.ActiveWindow as IWin32Window,
                message,
                CommonFunctions.GetFromResource("ZalsaRenCaption"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1, 0);
            _application.Activate();
        }
    }
}
