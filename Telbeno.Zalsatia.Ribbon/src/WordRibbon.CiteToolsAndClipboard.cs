/*
 * Routes Word ribbon callbacks for word-rake suggestions, citation cleanup, cite format, the table
 * of authorities and quote checking to RibbonActions objects, building a new one from m_ribbon and
 * m_WordApp on each call. Handlers that pass WordCtrlClickHyperlinkToOpen and three fields by ref
 * let those action objects read and change hyperlink and link-press state that lives on this
 * ribbon between calls. get_Pressed answers toggle-state queries from the active document's
 * DocumentWrapper, and the task pane's visibility change invalidates those controls so Word asks
 * again. Copy, cut and paste are intercepted so that text the add-in copied can be pasted back
 * with its stored quote and cite. The clipboard handlers and See Cite catch exceptions and write
 * them to AddInTrace instead of letting them reach Word.
 */
using Minerex.ClientFunctionality;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy.ZalsatiaApi;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.TaskPaneManager;
using Microsoft.Office.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Application = Microsoft.Office.Interop.Word.Application;
using Document = Microsoft.Office.Interop.Word.Document;
using WordRakeManager = Telbeno.Zalsatia.WordRake.WordRakeManager;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Class WordRibbon
    /// </summary>
    public partial class WordRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// Function to handle the Gotonext click in ZALSATIA Adin
        /// </summary>
        /// <param name="doc"></param>
        public void OnRejectGotoNextClick(Document doc)
        {
            // A fresh WordRakeActions is made for every callback, so nothing is kept in the action
            // object between clicks; state that must last has to live on m_ribbon, m_WordApp or
            // this ribbon.
            RibbonActions.WordRakeActions actions = new RibbonActions.WordRakeActions(m_ribbon, m_WordApp);
            actions.OnRejectGotoNextClick(doc);
        }

        /// <summary>
        /// Function to handle the IsSuggestionSelected in ZALSATIA Adin
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool IsSuggestionSelected(IRibbonControl ctrl)
        {
            RibbonActions.WordRakeActions actions = new RibbonActions.WordRakeActions(m_ribbon, m_WordApp);
            return actions.IsSuggestionSelected(ctrl);
        }

        /// <summary>
        /// Function to handle the IsSuggestionNotSelected in ZALSATIA Adin
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool IsSuggestionNotSelected(IRibbonControl ctrl)
        {
            RibbonActions.WordRakeActions actions = new RibbonActions.WordRakeActions(m_ribbon, m_WordApp);
            return actions.IsSuggestionNotSelected(ctrl);
        }

        /// <summary>
        /// Function to handle the Word Rake Undo
        /// </summary>
        /// <param name="document"></param>
        public void UndoWordRake(Document document)
        {
            RibbonActions.WordRakeActions actions = new RibbonActions.WordRakeActions(m_ribbon, m_WordApp);
            actions.UndoWordRake(document);
        }

        /// <summary>
        /// Function to check if Word Rake is applied on the doc.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool HasPendingWordRakeSuggestion(Document doc)
        {
            RibbonActions.WordRakeActions actions = new RibbonActions.WordRakeActions(m_ribbon, m_WordApp);
            return actions.HasPendingWordRakeSuggestion(doc);
        }

        /// <summary>
        /// Unlike the surrounding word-rake handlers, this goes through the shared
        /// WordRakeManager.Current instance rather than a per-call action object.
        /// </summary>
        public void InitWordRake()
        {
            WordRakeManager.Current.InitWordRake();
        }

        /// <summary>
        /// Function to handle the remove citation metadata button click in word
        /// </summary>
        /// <param name="ctrl"></param>
        public void OnRemoveCitationMetadataClick(IRibbonControl ctrl)
        {
            RibbonActions.DocumentCleanupActions actions = new RibbonActions.DocumentCleanupActions(m_ribbon, m_WordApp);
            // The three fields go by ref so the cleanup action can update the ribbon's
            // link-pressed flags and the hyperlink-setting flag, and those changes remain on this
            // ribbon after the call returns.
            actions.OnRemoveCitationMetadataClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        public void OnRemoveCitationMetadataForNonDTClick(IRibbonControl ctrl)
        {
            RibbonActions.DocumentCleanupActions actions = new RibbonActions.DocumentCleanupActions(m_ribbon, m_WordApp);
            // Same state handoff as the citation metadata handler above, routed to the variant for
            // the non-DT case.
            actions.OnRemoveCitationMetadataForNonDTClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function to handle the Remove Hyperlink button click in Word
        /// </summary>
        /// <param name="ctrl"></param>
        public void OnRemoveHyperlinkClick(IRibbonControl ctrl)
        {
            RibbonActions.DocumentCleanupActions actions = new RibbonActions.DocumentCleanupActions(m_ribbon, m_WordApp);
            actions.OnRemoveHyperlinkClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function used to launch the See Cite feature
        /// </summary>
        public void OnSeeCiteClick(IRibbonControl ctrl)
        {
            try
            {
                // The throw lands in the catch below, so a null control is only logged and never
                // reaches Word.
                if (ctrl == null)
                    throw (new ArgumentNullException("ctrl"));

                // The See Cite details open only when SwitchPanesBetweenOldAndNew returns true for
                // this control; otherwise the click does nothing more.
                if (SwitchPanesBetweenOldAndNew(ctrl))
                {
                    SeeCitationAsDetails(ctrl.Context);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Function to handle the CheckCite button click in Word
        /// </summary>
        /// <param name="ctrl"></param>
        public void OnCheckCiteFormatClick(IRibbonControl ctrl)
        {
            // CheckCiteFormatAction serves both this handler and CheckCiteFormat_Click; this one
            // has no pressed state to pass.
            RibbonActions.CheckCiteFormatAction action = new RibbonActions.CheckCiteFormatAction(m_ribbon, m_WordApp);
            action.OnCheckCiteFormatClick(ctrl,
                                            WordCtrlClickHyperlinkToOpen,
                                            ref _permanentLinkPressed,
                                            ref _permanentShepLinkPressed,
                                            ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function to handle onSetCiteFormat click of Word
        /// </summary>
        /// <param name="ctrl"></param>
        public void OnSetCiteFormatClick(IRibbonControl ctrl)
        {
            // Unlike the other cite handlers, this one hands over the current application type
            // instead of the hyperlink and link-press state.
            RibbonActions.SetCiteFormatAction action = new RibbonActions.SetCiteFormatAction(m_ribbon, m_WordApp);
            action.OnSetCiteFormatClick(ctrl, CurAppType);
        }

        /// <summary>
        /// Function to handle onInsertTOA click of Word
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isPressed"></param>
        public void OnInsertTOAClick(IRibbonControl ctrl, bool isPressed)
        {
            // TOAAction backs this handler, InsertTOA_Click and ScrollToTOA_Click, each getting
            // the same ref fields so pane toggles can update the shared link state.
            RibbonActions.TOAAction action = new RibbonActions.TOAAction(m_ribbon, m_WordApp);
            action.OnInsertTOAClick(ctrl,
                                   isPressed,
                                   WordCtrlClickHyperlinkToOpen,
                                   ref this._permanentLinkPressed,
                                   ref this._permanentShepLinkPressed,
                                   ref this._isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function to handle the CheckQuotes Click of Word
        /// </summary>
        /// <param name="ctrl"></param>
        public void CheckQuotes_Click(IRibbonControl ctrl, bool isPressed)
        {
            // isPressed carries the toggle button's new state from Word to the action.
            RibbonActions.CheckQuotesAction action = new RibbonActions.CheckQuotesAction(m_ribbon, m_WordApp);
            action.CheckQuotes_Click(ctrl,
                                     isPressed,
                                     WordCtrlClickHyperlinkToOpen,
                                     ref _permanentLinkPressed,
                                     ref _permanentShepLinkPressed,
                                     ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function to handle the TaskPane VisibleChanged of Word
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddInTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                Document curDocument = m_WordApp.ActiveDocument;
                // InvalidateControl makes Word query each listed control's callbacks again, such
                // as get_Pressed, so the pane toggle buttons and TOA buttons follow the pane's new
                // visibility.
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
                // The catch only rethrows, so any error here still propagates to whoever raised
                // VisibleChanged.
                throw;
            }
        }

        /// <summary>
        /// Function to handle the Click of CheckCiteFormat button in Word
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isPressed"></param>
        public void CheckCiteFormat_Click(IRibbonControl ctrl, bool isPressed)
        {
            RibbonActions.CheckCiteFormatAction action = new RibbonActions.CheckCiteFormatAction(m_ribbon, m_WordApp);
            // Forwards the toggle state with the shared link flags; the ref fields may be changed
            // by the action.
            action.CheckCiteFormat_Click(ctrl,
                                         isPressed,
                                         WordCtrlClickHyperlinkToOpen,
                                         ref _permanentLinkPressed,
                                         ref _permanentShepLinkPressed,
                                         ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function ti handle the Click of InsertTOA button in Word
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isPressed"></param>
        public void InsertTOA_Click(IRibbonControl ctrl, bool isPressed)
        {
            RibbonActions.TOAAction action = new RibbonActions.TOAAction(m_ribbon, m_WordApp);
            action.InsertTOA_Click(ctrl,
                                   isPressed,
                                   WordCtrlClickHyperlinkToOpen,
                                   ref this._permanentLinkPressed,
                                   ref this._permanentShepLinkPressed,
                                   ref this._isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Function to handle the Click of Back To TOA button of Word
        /// </summary>
        /// <param name="ctrl"></param>
        public void ScrollToTOA_Click(IRibbonControl ctrl)
        {
            RibbonActions.TOAAction action = new RibbonActions.TOAAction(m_ribbon, m_WordApp);
            action.ScrollToTOA_Click(ctrl,
                                     WordCtrlClickHyperlinkToOpen,
                                    ref _permanentLinkPressed,
                                    ref _permanentShepLinkPressed,
                                    ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Returns a toggle's pressed state from the active document's wrapper. It returns false
        /// for a null control or context, no active document, no wrapper, an id not listed below,
        /// or any exception, which is swallowed without logging.
        /// </summary>
        public bool get_Pressed(IRibbonControl ctrl)
        {
            if (ctrl == null || ctrl.Context == null)
            {
                return false;
            }
            // When the ribbon has no application yet, it takes one from the control's context and
            // keeps it in m_WordApp for later callbacks.
            if (m_WordApp == null)
            {
                m_WordApp = ctrl.Context.Application;
            }
            try
            {
                if (m_WordApp != null && m_WordApp.ActiveDocument != null)
                {
                    Document activeDocument = m_WordApp.ActiveDocument;
                    DocumentWrapper docWrapper = AddinContext.GetDocumentWrapper(activeDocument);
                    if (docWrapper != null)
                    {
                        switch (ctrl.Id)
                        {
                            case "btnDTPaneCQ":
                                return docWrapper.CQVisible;
                            case "btnDTPaneCCF":
                                return docWrapper.CCFVisible;
                            case "btnDTPaneTOA":
                                return docWrapper.TOAVisible;
                            case "btnPrepareTOA":
                                // Prepare and Update split on whether a table of authorities
                                // already exists, so at most one of them shows pressed. Example:
                                // TOAVisible true and TOAExists false gives Prepare true and
                                // Update false; once a table exists they swap; with TOAVisible
                                // false both are false.
                                return docWrapper.TOAVisible && !(new WordControl(activeDocument)).TOAExists(activeDocument);
                            case "btnUpdateTOA":
                                return (docWrapper.TOAVisible && (new WordControl(activeDocument)).TOAExists(activeDocument));
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Word's built-in paste is cancelled according to PasteAsCitation's result, and only when
        /// the DocTools entitlement is on; without it cancel is false and Word pastes normally.
        /// </summary>
        public void handlePaste(IRibbonControl ctrl, ref bool cancel)
        {
            try
            {
                if (ctrl == null)
                    throw (new ArgumentNullException("ctrl"));

                if (Preferences.Current.TelbenoUserEntitlement.DocTools)
                {
                    cancel = PasteAsCitation(ctrl.Context);
                }
                else
                {
                    cancel = false;
                }
            }
            catch (Exception ex)
            {
                // An exception before the assignment leaves cancel as Word passed it in.
                AddInTrace.WriteException(ex);
            }
        }

        public void OnPasteWithCitationClick(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                    throw (new ArgumentNullException("ctrl"));
                // Logs a Copy functionality event for Word before pasting; the result of
                // PasteAsCitation is discarded because this button has no built-in command to
                // cancel.
                var instrumentationData = InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Copy.ToString(),
                                                InstrumentationCategory.Functionality.ToString(),
                                                OfficeAppType.Word.ToString());
                Instrumentation.Current.InstrumentLog(instrumentationData);
                PasteAsCitation(ctrl.Context);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool PasteAsCitation(dynamic window)

        {
            // copyType is the method's result and is set only by PasteTextAndCite through ref;
            // every path that does not reach that call ends with false.
            bool copyType = false;
            try
            {
                if (m_WordApp == null)
                {
                    // Same fallback as get_Pressed: the application is taken from the window and
                    // kept for later calls.
                    m_WordApp = window.Application;
                }
                // Without the cookie the method always ends with false; if managed cites exist it
                // signs out first and then falls through to the final return.
                if (CookieHelper.IsTelbenoCookieFound())
                {
                    VBAMacros objMacros = new VBAMacros(m_WordApp, _zalsatiaApi);
                    string clipboardData = Clipboard.GetText(TextDataFormat.UnicodeText);
                    // TrimEnd with an empty array strips trailing white space, so clipboard text
                    // "Smith v. Jones\r\n" compares equal to a stored selection of "Smith v.
                    // Jones".
                    clipboardData = clipboardData.TrimEnd(Array.Empty<char>());
                    if (!string.IsNullOrEmpty(clipboardData) && Preferences.Current.TelbenoUserEntitlement.DocTools)
                    {
                        // The stored first clipboard object is used only when its trimmed
                        // SelectedText matches the clipboard text, ignoring case under the current
                        // culture; text copied from elsewhere afterwards fails the match and takes
                        // the plain path below.
                        if (ZalsatiaClipboardManager.ZalsatiaClipboardObjects != null && ZalsatiaClipboardManager.ZalsatiaClipboardObjects[0] != null
                            && clipboardData.Equals(ZalsatiaClipboardManager.ZalsatiaClipboardObjects[0].SelectedText.TrimEnd(Array.Empty<char>()), StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Pastes with the stored copy type, quote and cite of the matching
                            // object.
                            objMacros.PasteTextAndCite(ZalsatiaClipboardManager.ZalsatiaClipboardObjects[0].CopyType, ZalsatiaClipboardManager.ZalsatiaClipboardObjects[0].CitrusQuote, ZalsatiaClipboardManager.ZalsatiaClipboardObjects[0].CitrusCite, ref copyType);
                            return copyType;
                        }
                        // No matching object: the raw clipboard text is passed as the quote with a
                        // null cite and the fixed copy type 3.
                        objMacros.PasteTextAndCite(3, clipboardData, null, ref copyType);
                        return copyType;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (HasManagedCites())
                {
                    // After signing out, control reaches the final return with copyType still
                    // false.
                    Facade.SignOutFromZalsatia();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return copyType;
        }

        public bool OnPasteWithCiteGetEnabled(IRibbonControl ctrl)
        {
            try
            {
                // The button is enabled whenever the clipboard holds non-empty Unicode text,
                // whatever the cookie or entitlement; any failure reading the clipboard is logged
                // and disables it.
                string txt = Clipboard.GetText(TextDataFormat.UnicodeText);
                return !string.IsNullOrEmpty(txt);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }

        // Function to handle when user click Ctrl + C or select copy menu
        public void handleCopy(IRibbonControl ctrl, ref Boolean cancel)
        {
            try
            {
                if (ctrl == null)
                    throw (new ArgumentNullException("ctrl"));

                // With doc tools on, CitrusFeatures for the active document decides cancel;
                // otherwise cancel is false so Word copies normally.
                if (IsDocToolEnabled)
                {
                    CitrusFeatures citrusFeature = new CitrusFeatures(m_WordApp.ActiveDocument);
                    citrusFeature.HandleCopy(ref cancel);
                }
                else
                {
                    cancel = false;
                }

            }
            catch (Exception ex)
            {
                // An exception before the assignment leaves cancel unchanged, so Word's copy runs
                // unless it was already cancelled.
                AddInTrace.WriteException(ex);
            }
        }

        // Function to handle when user click Ctrl + X or select cut menu
        public void handleCut(IRibbonControl ctrl, ref Boolean cancel)
        {
            try
            {
                if (ctrl == null)
                    throw (new ArgumentNullException("ctrl"));

                // Mirrors handleCopy: CitrusFeatures decides whether Word's own cut is cancelled,
                // and with doc tools off the cut proceeds normally.
                if (IsDocToolEnabled)
                {
                    CitrusFeatures citrusFeature = new CitrusFeatures(m_WordApp.ActiveDocument);
                    citrusFeature.HandleCut(ref cancel);
                }
                else
                {
                    cancel = false;
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
