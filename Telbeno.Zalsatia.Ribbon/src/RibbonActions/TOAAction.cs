/*
 * Handles the Word ribbon commands that prepare, update and jump back to a table of authorities.
 * OnInsertTOAClick confirms the run, then opens a modal progress form in ShowTOAJob; the form's
 * message loop runs ShowTOA, which passes through GetToaDTCitations into FindToa to collect
 * citations from the document. InsertTOA_Click checks the document's stored preferences, asks for
 * confirmation once per document, and then builds or removes the TOA task pane through
 * TOAActionPane. ScrollToTOA_Click moves to an existing table. Each handler first calls
 * SwitchPanes and then refreshes ribbon controls by id so Office re-queries their state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Client;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.TaskPaneManager;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using MinerexCF = Minerex.ClientFunctionality;
using System.Windows.Forms;
using Telbeno.Zalsatia.Diagnostics.Service;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// Holds one ribbon and one Word application for all three click handlers. The flag properties
    /// are written by ShowTOA and FindToa during a background scan, and NoCitationsFound is read
    /// back by ShowTOA after FindToa returns.
    /// </summary>
    public class TOAAction
    {
        /// <summary>
        /// Ribbon whose controls are invalidated after each operation. InvalidateRibbon checks it
        /// for null, but AddInTaskPane_VisibleChanged and the Append Cited Docs branch call it
        /// directly.
        /// </summary>
        Office.IRibbonUI m_ribbon;

        /// <summary>
        /// Taken from OfficeWindowManager.Current once, in the public constructor, and used to map
        /// a ribbon control's context to its office window.
        /// </summary>
        private Telbeno.Zalsatia.Client.OfficeWindowManager Manager { get; set; }

        /// <summary>
        /// Set to true only in ShowTOA's authentication catch; the constructor starts it at false
        /// and nothing here resets it.
        /// </summary>
        private bool AuthenticationExceptionThrown { get; set; }

        /// <summary>
        /// Set to true in ShowTOA's general catch when a scan fails for a reason not handled by a
        /// more specific catch.
        /// </summary>
        private bool ExceptionThrown { get; set; }

        /// <summary>
        /// Set to true in ShowTOA when the job submission server rejects the scan.
        /// </summary>
        bool JobExceptionThrown { get; set; }

        /// <summary>
        /// Cleared by ShowTOA before each scan and set by FindToa when a finished, uncancelled scan
        /// counts no citations. ShowTOA reads it to decide whether to mark the button pressed and
        /// close the form as successful.
        /// </summary>
        bool NoCitationsFound { get; set; }

        /// <summary>
        /// Word application used for every document access. It may be null after construction, and
        /// each click handler then fills it from the control's context.
        /// </summary>
        Word.Application m_WordApp;

        /// <summary>
        /// Because it is private, the two-argument constructor is the only way to create an
        /// instance from outside the class.
        /// </summary>
        private TOAAction()
        {

        }

        /// <summary>
        /// Stores the ribbon and application, and binds the window manager that is current at this
        /// moment.
        /// </summary>
        public TOAAction(Office.IRibbonUI ribbon, Word.Application Application)
        {
            this.m_ribbon = ribbon;
            this.Manager = OfficeWindowManager.Current;
            this.m_WordApp = Application;
            AuthenticationExceptionThrown = false;
        }

        #region Prepare TOA
        /// <summary>
        /// Runs the progress-form path. A missing ctrl throws ArgumentNullException here, whereas
        /// the other two handlers accept a null ctrl. The three ref flags go straight to
        /// SwitchPanes, which may change them for the caller.
        /// </summary>
        public void OnInsertTOAClick(Office.IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");

            object context = ctrl.Context;
            bool success= false;
            Telbeno.Zalsatia.Common.IOfficeWindow researcher = null;
            if (m_WordApp == null)
            {
                // The dynamic cast binds Application at run time, so a context that has no such
                // member raises a binder exception at this point.
                m_WordApp = ((dynamic)context).Application;
            }
            DocumentWindow docWindow = null;
            try
            {
                InstrumentationHelper.SetPerformanceParameters();

                #region "Switch panes between old and new"

                SwitchPanes switchFromOldToNewPane = new SwitchPanes(m_ribbon, m_WordApp);
                // Nothing further happens unless the pane switch reports success, and the finally
                // block still refreshes the ribbon.
                success = switchFromOldToNewPane.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);

                // The window may be null. The if condition below checks for that before any member
                // is used.
                researcher = this.Manager.GetOfficeWindow(ctrl.Context, false);
                docWindow = DocumentWindowManager.GetDocumentWindow(m_WordApp.ActiveDocument);
                // The selection is captured before any dialog can appear and travels through
                // ShowTOAJob and ShowTOA to GetTOACiteList as the range to scan.
                Word.Range SearchRange = m_WordApp.ActiveDocument.Application.Selection.Range;
                // Requiring IsProcessing to be false keeps a second click from starting a run
                // while this window is busy with another operation.
                if (success && researcher != null && researcher.IsProcessing == false)
                {
                    // A document with no text ends the click here. The pressed state is cleared
                    // and the TOA buttons are refreshed so they do not stay highlighted.
                    if (CommonFunctions.IsDocumentEmtpy(m_WordApp.ActiveDocument))
                    {
                        DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                        SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.PrepareTOA, researcher, false, false, false);
                        InvalidateRibbon("btnDTPaneTOA");
                        InvalidateRibbon("btnPrepareTOA");
                        InvalidateRibbon("btnUpdateTOA");
                        researcher.IsProcessing = false;
                        return;
                    }
                    // The finally block clears this flag again on every exit, including exceptions
                    // thrown from the dialogs or the scan.
                    researcher.IsProcessing = true;

                    // When a table already exists, the else branch updates it without asking. When
                    // none exists, the prompt and the operation depend on which button was
                    // clicked.
                    bool isTOAExists = WordHelpers.TOAExists(m_WordApp.ActiveDocument);
                    if (!isTOAExists)
                    {
                        // Only these three ids start a job, and any other id falls through without
                        // action. The first two cases behave identically. btnUpdateTOA still runs
                        // UpdateTOA even though no table exists yet.
                        switch (ctrl.Id)
                        {
                            case "btnDTPaneTOA":
                                {
                                    if (System.Windows.Forms.MessageBox.Show(Telbeno.Zalsatia.TaskPane.TaskPaneResources.TOAInsertMessage, Telbeno.Zalsatia.TaskPane.TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.OK)
                                    {
                                        ShowTOAJob(researcher, docWindow, DocumentOperation.PrepareTOA, SearchRange);
                                    }
                                    break;
                                }
                            case "btnPrepareTOA":
                                {
                                    if (System.Windows.Forms.MessageBox.Show(Telbeno.Zalsatia.TaskPane.TaskPaneResources.TOAInsertMessage, Telbeno.Zalsatia.TaskPane.TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.OK)
                                    {
                                        ShowTOAJob(researcher, docWindow, DocumentOperation.PrepareTOA, SearchRange);
                                    }
                                    break;
                                }
                            case "btnUpdateTOA":
                                {
                                    if (System.Windows.Forms.MessageBox.Show(Telbeno.Zalsatia.TaskPane.TaskPaneResources.UpdateTOALabel, Telbeno.Zalsatia.TaskPane.TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.OK)
                                    {
                                        ShowTOAJob(researcher, docWindow, DocumentOperation.UpdateTOA, SearchRange);
                                    }                                    
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // An existing table is always updated rather than prepared again,
                        // whichever of the buttons triggered the click.
                        ShowTOAJob(researcher, docWindow, DocumentOperation.UpdateTOA, SearchRange);
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // This runs on every exit, including the empty-document return. The Back to TOA
                // and metadata buttons are refreshed too, because a finished job can change
                // whether a table exists.
                if (researcher != null)
                    researcher.IsProcessing = false;
                InvalidateRibbon("btnDTPaneTOA");
                InvalidateRibbon("btnPrepareTOA");
                InvalidateRibbon("btnUpdateTOA");
                InvalidateRibbon("btnBacKToTOA");
                InvalidateRibbon("btnRemoveCitationMetadataForNonDT");
            }
        }

        /// <summary>
        /// Drives the task-pane path. When isPressed is true, the button is being turned on: the
        /// document is checked, the user may be prompted, and the TOA pane is built. When it is
        /// false, TOAActionPane only removes the pane. The three ref flags pass through to
        /// SwitchPanes.
        /// </summary>
        public void InsertTOA_Click(Office.IRibbonControl ctrl, bool isPressed, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            Telbeno.Zalsatia.Common.IOfficeWindow researcher = null;
            bool success = false;
            DocumentWrapper dw = null;

            // With a null ctrl, context stays a bare object, so the dynamic Application lookup
            // below succeeds only when m_WordApp was already set.
            Object context = new object();
            if (ctrl != null)
            {
                context = ctrl.Context;
            }

            if (m_WordApp == null)
            {
                m_WordApp = ((dynamic)context).Application;
            }
            if (m_WordApp.ActiveDocument != null)
            {
                try
                {
                    #region "Switch panes between old and new"
                    SwitchPanes switchFromOldToNewPane = new SwitchPanes(m_ribbon, m_WordApp);
                    bool isPaneSwitched = switchFromOldToNewPane.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                    // Paired with ShowPerformanceMessage in the finally block, which reports the
                    // timing only for pressed clicks.
                    InstrumentationHelper.SetPerformanceParameters();
                    if (isPaneSwitched)
                    {
                        // When ValidateAndOpenForms returns false, no window is fetched and only
                        // the three TOA buttons are refreshed, in the else branch.
                        bool isJobPopupOn = Facade.ValidateAndOpenForms();
                        if (isJobPopupOn == true)
                        {
                            researcher = this.Manager.GetOfficeWindow(context, false);
                            success = researcher.Document.TrackRevisions;

                            // When Append Cited Docs links are present, the user must agree to
                            // lose them. Answering No clears the pressed state and invalidates the
                            // whole ribbon, and the finally block still restores revision
                            // tracking.
                            if (AppendCitedDocHelper.IsAppendCitedDocLinkExist(m_WordApp.ActiveDocument))
                            {
                                if (System.Windows.Forms.MessageBox.Show("If you wish to run this feature, the jump links created by Append Cited Docs will be automatically removed from your document and cannot be reinserted unless you remove the appendix and run Append Cited Docs a second time. Do you wish to continue?",
                                    "Telbeno® for Microsoft® Office", System.Windows.Forms.MessageBoxButtons.YesNo,
                                        System.Windows.Forms.MessageBoxIcon.Information) ==
                                    System.Windows.Forms.DialogResult.No)
                                {
                                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.PrepareTOA, researcher, false, false, false);
                                    m_ribbon.Invalidate();
                                    return;
                                }
                            }

                            // From here on the window is marked busy, and its analyze and link
                            // labels are cleared before the pane is rebuilt.
                            researcher.IsProcessing = true;
                            researcher.AnalyzeLabel = String.Empty;
                            researcher.LinktoCiteLabel = String.Empty;
                            // The links are removed only after the consent check above, or
                            // straight away when there were none to ask about.
                            researcher.Notifier.UndoAppendCitedLinks();
                            // Any active drafting view is switched off first, and its ribbon
                            // button is refreshed to match.
                            if (researcher.IsCCActiveDraftingClicked)
                            {
                                researcher.Notifier.UndoShowActiveDraftingCC();
                                researcher.IsCCActiveDraftingClicked = false;
                                m_ribbon.InvalidateControl("button_ActiveDrafting");
                            }

                            Word.Document doc = m_WordApp.ActiveDocument;
                            // When no wrapper exists for the document, all pane work is skipped
                            // and only IsProcessing is cleared below.
                            dw = AddinContext.GetDocumentWrapper(doc);
                            if (dw != null)
                            {
                                // A wrapper without a window gets one from ctrl.Context. This
                                // lookup relies on ctrl being non-null.
                                if (dw.OfficeWindow == null)
                                {
                                    dw.OfficeWindow = this.Manager.GetOfficeWindow(ctrl.Context, false);
                                }

                                // Document tools are initialized at most once per window; later
                                // clicks find the flag already set.
                                if (!dw.OfficeWindow.IsDocumentToolsInitialized)
                                    DTHelpers.ValidateAndInitializeDocumentTools(dw.OfficeWindow);

                                if (isPressed)
                                {
                                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.Ribbon, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.ToaRibbonClick));
                                    if (CommonFunctions.IsDocumentEmtpy(m_WordApp.ActiveDocument))
                                    {
                                        DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                                        dw.TOAVisible = false;

                                        InvalidateRibbon("btnDTPaneTOA");
                                        InvalidateRibbon("btnPrepareTOA");
                                        InvalidateRibbon("btnUpdateTOA");

                                        researcher.IsProcessing = false;
                                        return;
                                    }
                                    
                                    // The confirmation prompt appears only when the document has
                                    // no table yet and IS_TOA_Executed is false. On a new document
                                    // the property is first added as false, read back as false,
                                    // and the prompt shows. After OK it becomes true, so later
                                    // clicks on that document go straight to the pane.
                                    WordControl w_toaCheck = new WordControl(doc);
                                    if (!w_toaCheck.TOAExists(doc))
                                    {
                                        if (ManageDocumentProperties.ReadDocumentProperty(doc, "IS_TOA_Executed") == null)
                                        {
                                            ManageDocumentProperties.AddDocumentProperty(doc, "IS_TOA_Executed", Office.MsoDocProperties.msoPropertyTypeBoolean, false);
                                        }

                                        if (!ManageDocumentProperties.ReadDocumentProperty(doc, "IS_TOA_Executed").ToBool())
                                        {
                                            Telbeno.Zalsatia.Helper.CitationFormat cf = null;
                                            if (dw.OfficeWindow.CurrentCitationFormat !=null)
                                            {
                                                cf = Telbeno.Zalsatia.Helper.CitationFormat.GetCitationFormat(dw.OfficeWindow.CurrentCitationFormat);
                                            }

                                            // The stored preferences must parse as XML. Their
                                            // radio elements carry id and value attributes, and
                                            // they also hold a sortbytableofauthority element and
                                            // an optional thenbytableofauthority element.
                                            XElement tocPreferences = XElement.Parse(dw.OfficeWindow.RetrieveTOAPreferencesFromDocument());
                                            String heading = null;
                                            String sortingCriteria = null;

                                            // Each radio element needs an id attribute, because
                                            // Value is read from it directly. A missing attribute
                                            // throws NullReferenceException, which the catch for
                                            // that type below reports as a table of authorities
                                            // error.
                                            var forMost = from a in tocPreferences.Elements("radio") where a.Attribute("id").Value == "GenPurposeTOA" select a;
                                            // FirstOrDefault yields null when no radio has the id.
                                            // The general-purpose and jurisdiction radios are
                                            // dereferenced below without a check, so they must be
                                            // present.
                                            XElement forMostType = forMost.FirstOrDefault();

                                            var forJurisdiction = from a in tocPreferences.Elements("radio") where a.Attribute("id").Value == "JurisdictionTOA" select a;
                                            XElement forJurisdictionType = forJurisdiction.FirstOrDefault();

                                            // The cases-statutes and custom radios are optional;
                                            // the null checks below let each default to false.
                                            var forCc = from a in tocPreferences.Elements("radio") where a.Attribute("id").Value == "CasesStatutesTOA" select a;
                                            XElement forCcType = forCc.FirstOrDefault();

                                            var forCustom = from a in tocPreferences.Elements("radio") where a.Attribute("id").Value == "CustomTOA" select a;
                                            XElement forCustomType = forCustom.FirstOrDefault();

                                            // Convert.ToBoolean accepts "True" or "False" in any
                                            // letter case. Any other text throws FormatException,
                                            // which reaches the general catch.
                                            Boolean isForMost = Convert.ToBoolean(forMostType.Attribute("value").Value, CultureInfo.CurrentCulture);
                                            Boolean isForJurisdiction = Convert.ToBoolean(forJurisdictionType.Attribute("value").Value, CultureInfo.CurrentCulture);
                                            Boolean isForCc = false;
                                            if (forCcType != null)
                                                isForCc = Convert.ToBoolean(forCcType.Attribute("value").Value, CultureInfo.CurrentCulture);

                                            Boolean isForCustom = false;
                                            if (forCustomType != null)
                                                isForCustom = Convert.ToBoolean(forCustomType.Attribute("value").Value, CultureInfo.CurrentCulture);

                                            // The first true radio in this order decides the
                                            // heading. When none is true, heading stays null, and
                                            // string concatenation then contributes nothing to the
                                            // prompt.
                                            if (isForMost)
                                                heading = "General-purpose Table of Authorities ";
                                            else if (isForJurisdiction)
                                                heading = "Jurisdiction-specific Table of Authorities ";
                                            else if (isForCc)
                                                heading = "Cases-Statutes Table of Authorities ";
                                            else if (isForCustom)
                                                heading = "Custom Table of Authorities ";

                                            // The then-by value, when present, replaces the
                                            // sort-by value rather than adding to it. For example,
                                            // sort-by "Name" with then-by "Date" gives "(sort by
                                            // date)".
                                            String sortBy = tocPreferences.Element("sortbytableofauthority").Attribute("value").Value;
                                            var sortThenBy = tocPreferences.Element("thenbytableofauthority");
                                            if (sortThenBy != null)
                                            {
                                                sortBy = sortThenBy.Attribute("value").Value;
                                            }
                                            sortingCriteria = "(sort by " + sortBy.ToLower() + ")";

                                            // When Check Citation Format has not been run on this
                                            // document, a reminder paragraph is added to the
                                            // prompt.
                                            Boolean isCiteFormatRun = new WordControl(doc).hasRunCCF();
                                            String ccferrAdd = String.Empty;
                                            if (!isCiteFormatRun)
                                            {
                                                ccferrAdd = "\n\nFor optimum results, you should check your citations with Check Citation Format before finalizing your document.";
                                            }

                                            // cf stays null when the window has no current
                                            // citation format, and the prompt then shows no
                                            // format title.
                                            String cfPromptString = cf != null ? cf.Title : String.Empty;

                                            // Cancel logs the choice, hides the TOA pane flag and
                                            // returns before the property is set, so the prompt
                                            // appears again on the next click. The finally block
                                            // still runs.
                                            if (System.Windows.Forms.MessageBox.Show(
                                                "Telbeno® for Microsoft® Office is about to prepare the Table of Authorities." +
                                                "\n\nThe table will use the current settings:" +
                                                "\n\n        " + heading + sortingCriteria + "" +
                                                "\n        " + cfPromptString + "" + ccferrAdd + "" +
                                                "\n\nClick OK to prepare the Table of Authorities.", "Telbeno® for Microsoft® Office",
                                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                                            {
                                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.TOAPopupCancel, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.TOAPopupCancel));
                                                dw.TOAVisible = false;
                                                InvalidateRibbon("btnDTPaneTOA");
                                                InvalidateRibbon("btnPrepareTOA");
                                                InvalidateRibbon("btnUpdateTOA");
                                                researcher.IsProcessing = false;
                                                return;
                                            }
                                            // The property is set only after the user confirms
                                            // with OK.
                                            ManageDocumentProperties.UpdateDocumentProperty(doc, "IS_TOA_Executed", true);
                                        }
                                    }
                                }


                                // The CQ and CCF buttons are refreshed because TOAActionPane
                                // clears their visibility flags whenever the TOA pane opens.
                                InvalidateRibbon("btnDTPaneCQ");
                                InvalidateRibbon("btnDTPaneCCF");
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.TOARHPOpen, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.TOARHPOpen));
                                // The selection is saved before the pane is rebuilt and selected
                                // again afterwards, so the user's place in the document is
                                // restored.
                                Word.Range SearchRange = m_WordApp.ActiveDocument.Application.Selection.Range;
                                TOAActionPane(dw, isPressed);
                                InvalidateRibbon("btnDTPaneTOA");
                                InvalidateRibbon("btnPrepareTOA");
                                InvalidateRibbon("btnUpdateTOA");
                                InvalidateRibbon("btnRemoveCitationMetadata");
                                InvalidateRibbon("btnRemoveHyperlink");

                                SearchRange.Select();
                                if (isPressed)
                                {
                                    // The handler keeps the pane and TOA buttons in step whenever
                                    // the pane is later shown or hidden. It is attached only on
                                    // pressed clicks, which are the ones that create a pane.
                                    if (dw.AddInTaskPane != null)
                                    {
                                        dw.AddInTaskPane.VisibleChanged += new EventHandler(AddInTaskPane_VisibleChanged);
                                    }
                                }
                            }
                            // This is the normal-path reset. The catches below do the same on
                            // failure.
                            researcher.IsProcessing = false;
                        }
                        else
                        {
                            InvalidateRibbon("btnDTPaneTOA");
                            InvalidateRibbon("btnPrepareTOA");
                            InvalidateRibbon("btnUpdateTOA");
                        }
                    }
                    #endregion
                }
                catch (TelbenoServiceException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnDTPaneTOA");
                    InvalidateRibbon("btnPrepareTOA");
                    InvalidateRibbon("btnUpdateTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (NullReferenceException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnDTPaneTOA");
                    InvalidateRibbon("btnPrepareTOA");
                    InvalidateRibbon("btnUpdateTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    MessageBox.Show(CommonFunctions.GetFromResource("TableOfAuthoritesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (JobSubmissionServerException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnDTPaneTOA");
                    InvalidateRibbon("btnPrepareTOA");
                    InvalidateRibbon("btnUpdateTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    MessageBox.Show(ex.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.JobSubmissionServerExceptionMessage.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (TelbenoAuthenticationException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnDTPaneTOA");
                    InvalidateRibbon("btnPrepareTOA");
                    InvalidateRibbon("btnUpdateTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    Facade.SignOutFromZalsatia();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (Exception ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnDTPaneTOA");
                    InvalidateRibbon("btnPrepareTOA");
                    InvalidateRibbon("btnUpdateTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                    MessageBox.Show(CommonFunctions.GetFromResource("TableOfAuthoritesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                }
                finally
                {
                    // This runs on every exit, including the early returns for declined links,
                    // empty text and a cancelled prompt. It restores revision tracking on the
                    // researcher's document and shows any pending progress error text.
                    InvalidateRibbon("menuSetCiteFormat");
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.ShowNormalCursor();
                        // success holds the tracking state read when the window was found, so
                        // this line restores it for the researcher's document.
                        researcher.Document.TrackRevisions = success;
                    }
                    // ProgressMessageText is static, so text left by any operation is shown once
                    // here and then cleared. Whitespace-only text, such as "   ", is not shown but
                    // is still cleared.
                    if ((!String.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0))
                    {
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    ProgressBarStatus.ProgressMessageText = string.Empty;
                    if (isPressed)
                        InstrumentationHelper.ShowPerformanceMessage("Prepare TOA Click");
                }
            }
        }
        #endregion

        #region Back to TOA
        /// <summary>
        /// Moves the view to an existing table of authorities, or warns when there is none. It
        /// follows the same pane-switch, form-validation and cleanup pattern as InsertTOA_Click,
        /// but there is no JobSubmissionServerException catch, so such errors reach the general
        /// catch.
        /// </summary>
        public void ScrollToTOA_Click(Office.IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            Telbeno.Zalsatia.Common.IOfficeWindow researcher = null;
            bool success = false;
            DocumentWrapper dw = null;

            Object context = new object();
            if (ctrl != null)
            {
                context = ctrl.Context;
            }

            if (m_WordApp == null)
            {
                m_WordApp = ((dynamic)context).Application;
            }

            if (m_WordApp.ActiveDocument != null)
            {
                try
                {
                    #region "Switch panes between old and new"
                    SwitchPanes switchFromOldToNewPane = new SwitchPanes(m_ribbon, m_WordApp);
                    bool isPaneSwitched = switchFromOldToNewPane.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
                    InstrumentationHelper.SetPerformanceParameters();
                    if (isPaneSwitched)
                    {
                        bool isJobPopupOn = Facade.ValidateAndOpenForms();
                        if (isJobPopupOn == true)
                        {
                            researcher = this.Manager.GetOfficeWindow(context, false);
                            success = researcher.Document.TrackRevisions;
                            researcher.IsProcessing = true;
                            Word.Document doc = m_WordApp.ActiveDocument;
                            dw = AddinContext.GetDocumentWrapper(doc);
                            if (dw != null)
                            {
                                // Unlike InsertTOA_Click, this fills a missing window only when
                                // ctrl is present. Otherwise the IsDocumentToolsInitialized check
                                // on the next line reads a null window and lands in the
                                // NullReferenceException catch.
                                if (dw.OfficeWindow == null && ctrl != null)
                                {
                                    dw.OfficeWindow = this.Manager.GetOfficeWindow(ctrl.Context, false);
                                }
                                if (!dw.OfficeWindow.IsDocumentToolsInitialized)
                                    DTHelpers.ValidateAndInitializeDocumentTools(dw.OfficeWindow);

                                // The empty-document check runs after the tools are initialized.
                                // It refreshes only the Back to TOA button, because nothing else
                                // changes.
                                if (CommonFunctions.IsDocumentEmtpy(m_WordApp.ActiveDocument))
                                {
                                    DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                                    dw.TOAVisible = false;
                                    InvalidateRibbon("btnBacKToTOA");
                                    researcher.IsProcessing = false;
                                    return;
                                }
                                WordControl w = new WordControl(doc);
                                // WordControl decides whether a table exists. When one does,
                                // ScrollToTOA moves to it; when none does, the user gets a fixed
                                // warning.
                                if (w.TOAExists(doc))
                                {
                                    w.ScrollToTOA(doc);
                                }
                                else
                                {
                                    DisplayWarningMessage("No TOA Exists in document.");
                                }
                            }
                            InvalidateRibbon("btnBacKToTOA");
                            researcher.IsProcessing = false;
                        }
                        else
                        {
                            InvalidateRibbon("btnBacKToTOA");
                        }
                    }
                    #endregion
                }
                catch (TelbenoServiceException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnBacKToTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (NullReferenceException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnBacKToTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    MessageBox.Show(CommonFunctions.GetFromResource("TableOfAuthoritesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (TelbenoAuthenticationException ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnBacKToTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    Facade.SignOutFromZalsatia();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                }
                catch (Exception ex)
                {
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.IsProcessing = false;
                    }
                    InvalidateRibbon("btnBacKToTOA");
                    if (dw != null)
                    {
                        dw.TOAVisible = false;
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                    MessageBox.Show(CommonFunctions.GetFromResource("TableOfAuthoritesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    AddInTrace.WriteException(ex);
                }
                finally
                {
                    // Restores the tracking state read when the window was found and shows any
                    // pending progress error, as the prepare handler does.
                    InvalidateRibbon("menuSetCiteFormat");
                    if (researcher != null)
                    {
                        researcher.Notifier.HideProgressBaronRightPane();
                        researcher.ShowNormalCursor();
                        // success holds the tracking state read when the window was found, so
                        // it is restored here as well.
                        researcher.Document.TrackRevisions = success;
                    }
                    if ((!String.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0))
                    {
                        DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    ProgressBarStatus.ProgressMessageText = string.Empty;
                }
            }
        }
        #endregion

        /// <summary>
        /// When pressed, the CCF and CQ flags are turned off and TOA is turned on, and any existing
        /// pane is removed before a TOA pane is created, so the wrapper shows one pane at a time.
        /// When not pressed, the pane is only removed. An authentication failure is rethrown as a
        /// new parameterless instance, which the caller's catch handles by signing out.
        /// </summary>
        private void TOAActionPane(DocumentWrapper dw, bool isPressed)
        {
            try
            {
                if (isPressed)
                {
                    dw.CCFVisible = false;
                    dw.CQVisible = false;
                    dw.TOAVisible = true;
                    dw.RemoveTaskPane();
                    dw.CreateTaskPane(TaskPaneType.TOA);
                }
                else
                {
                    dw.RemoveTaskPane();
                }
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Shows a modal progress form while ShowTOA runs. The work is queued on the dispatcher
        /// before ShowDialog. ShowDialog blocks this call but runs a message loop on the same
        /// thread, and the queued ShowTOA executes inside that loop and closes the form when it
        /// finishes.
        /// </summary>
        private void ShowTOAJob(Telbeno.Zalsatia.Common.IOfficeWindow researcher, DocumentWindow docWindow, DocumentOperation docOperation, Word.Range selectedRange = null)
        {
            // The window is marked open and its cited-cases flag raised before the scan. The
            // empty-document branch lowers that flag again.
            researcher.IsClosed = false;
            try
            {
                researcher.IsCitedCasesPressed = true;
                researcher.AnalyzeLabel = String.Empty;
                // An empty document clears the Shepard and cited-cases flags, refreshes their
                // buttons and returns before any form is created.
                if (CommonFunctions.IsDocumentEmtpy(m_WordApp.ActiveDocument))
                {
                    researcher.IsShepardPressed = false;
                    researcher.IsCitedCasesPressed = false;
                    InvalidateRibbon("btnShowCitedCasesForNonDT");
                    InvalidateRibbon("btnShowCitedCases");
                    return;
                }
                using (Telbeno.Zalsatia.Helper.ProgressForm progressScreen = new ProgressForm(docOperation, false))
                {
                    // The form is published on the window so that other code can reach it during
                    // the scan. ShowTOA sets this back to null on its error paths.
                    researcher.ProgressBar = progressScreen;

                    #region BG CODE START

                    #region BgWorker Code

                    // The dispatcher is stored statically. The first call captures the current
                    // thread's dispatcher, and later calls reuse it.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }

                    UIThreadSynchronization.Dispatcher.BeginInvoke(
                              DispatcherPriority.Render, new Action(() =>
                        {
                            this.ShowTOA(researcher, DocumentOperation.ShowTOA, docWindow, progressScreen, selectedRange);
                        }));
                    #endregion

                    progressScreen.ShowDialog();
                    #endregion BG CODE END
                    // ShowTOA sets ScreenResult to true only after a scan that found citations,
                    // and FindToa sets it to false when none were found. On a false result the
                    // button and busy flags are reset here, and the performance log below is
                    // skipped.
                    if (!progressScreen.ScreenResult)
                    {
                        SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                        researcher.IsProcessing = false;
                        researcher.IsShepardPressed = false;
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }
                }
                PerformanceLogMethods.PerformanceLog(researcher);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The cursor is restored on every exit, whether the job succeeded, was rejected or
                // threw.
                if (researcher != null)
                    researcher.ShowNormalCursor();
            }
        }

        /// <summary>
        /// Runs inside the dispatcher callback while the progress form is modal. It scans the
        /// document, sets the button state, closes the form and restores the document's saved flag.
        /// Every failure is handled here and not rethrown: the form is closed without a true
        /// result, so ShowTOAJob takes its failure branch.
        /// </summary>
        private void ShowTOA(Telbeno.Zalsatia.Common.IOfficeWindow researcher, DocumentOperation docOperation, DocumentWindow docWindow, Telbeno.Zalsatia.Helper.ProgressForm progressScreen, Word.Range selectedRange = null)
        {
            BackgroundFunction bgFunction = null;
            try
            {
                // BackgroundFunction is built from the document window before the scan, and its
                // CurrentDocument.Saved is copied back once the scan completes.
                bgFunction = new BackgroundFunction(docWindow);
                Helper.ViewModels.ProgressFormViewModel progressForm = progressScreen.ViewModel;
                progressForm.UpdateProgress("PreparingDoc");
                // DoEvents lets the form paint the "PreparingDoc" message before the long scan
                // blocks the thread.
                System.Windows.Forms.Application.DoEvents();

                // The static citation result is cleared so that text from a previous run cannot be
                // mixed into this one.
                MinerexServiceClient.CitationsAndEntites = string.Empty;
                NoCitationsFound = false;
                GetToaDTCitations(researcher, progressForm, progressForm.CancelToken, selectedRange, progressScreen);

                // When FindToa reported no citations, the button is not marked pressed and the
                // form is left as FindToa closed it.
                if (!NoCitationsFound)
                    SetRibbonButtonClicked.SetControlClicked(true, docOperation, researcher, false, false, false);
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                // Setting ScreenResult before Close lets ShowTOAJob see success once ShowDialog
                // returns.
                if (progressScreen != null && !NoCitationsFound)
                {
                    progressScreen.ScreenResult = true;
                    progressScreen.Close();
                    System.Windows.Forms.Application.DoEvents();
                }

                //Mark the document saved again which was changed during preprocessing.
                researcher.Document.Saved = bgFunction.CurrentDocument.Saved;
                researcher.IsProcessing = false;
            }
            catch (TelbenoAuthenticationException)
            {
                AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = String.Empty;
                researcher.LinktoCiteLabel = String.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
            }
            catch (JobSubmissionServerException e)
            {
                JobExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = String.Empty;
                researcher.LinktoCiteLabel = String.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(e.JobSubmissionServerExceptionMessage , CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
            }
            catch (TableOfAuthorityException ex)
            {
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = String.Empty;
                researcher.LinktoCiteLabel = String.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                ExceptionThrown = true;
                if (progressScreen != null)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetRibbonButtonClicked.SetControlClicked(false, docOperation, researcher, false, false, false);
                researcher.AnalyzeLabel = String.Empty;
                researcher.LinktoCiteLabel = String.Empty;
                InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                AddInTrace.WriteException(ex);
            }
        }

        #region Wilshire Core Methods
        /// <summary>
        /// Passes straight through to FindToa. Authentication, job and table errors go up to
        /// ShowTOA by type, with authentication replaced by a new instance. Any other exception is
        /// traced here, after FindToa has already traced it, and then rethrown unchanged.
        /// </summary>
        private void GetToaDTCitations(Telbeno.Zalsatia.Common.IOfficeWindow researcher, ProgressFormViewModel progressScreen = null, CancellationToken cancelToken = default(CancellationToken),
                                                Word.Range selectedRange = null, Helper.ProgressForm progressScreenMain = null)
        {
            try
            {
                FindToa(researcher, progressScreen, cancelToken, selectedRange, progressScreenMain);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch (TableOfAuthorityException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Scans the document for citations through DirectTOA and records start and end times. A
        /// count below one on a run that was not cancelled is reported to the user and flagged for
        /// ShowTOA. Exceptions are grouped and rethrown the same way as in GetToaDTCitations.
        /// </summary>
        private void FindToa(Telbeno.Zalsatia.Common.IOfficeWindow researcher, ProgressFormViewModel progressScreen, CancellationToken cancelToken, Word.Range selectedRange, Helper.ProgressForm progressScreenMain)
        {
            try
            {
                // Only the start time is set when the scan throws, because the end time is written
                // after GetTOACiteList returns.
                PerformanceTimer.DTProcessStart = DateTime.Now;
                // The researcher's document is scanned; a new document is made only when there is
                // none (making one opens and activates it in Word).
                Word.Document document = researcher != null ? researcher.Document : new Word.Document();

                MinerexCF.DirectTOA de = new MinerexCF.DirectTOA(document);
                // The user's background feature preferences are copied onto the static manager
                // before the scan so it runs with current settings.
                Telbeno.ZALSATIA.Manager.Client.MinerexManager.BackgroundFeatures = Preferences.Current.BackgroundFeatures;
                string customXml = string.Empty;
                // customXml stays empty unless the window also carries its additional document
                // object, whose main story is read and passed to the scan.
                if (researcher != null && researcher.TelbenoDocument != null)
                {
                    customXml = de.ReadMainStory(researcher.TelbenoDocument);
                }
                // The scan receives the selection captured in OnInsertTOAClick and the form's
                // cancel token. A cancelled run skips the no-citation message below.
                de.GetTOACiteList(researcher, customXml, progressScreen, cancelToken, selectedRange);

                PerformanceTimer.DTProcessEnd = DateTime.Now;

                // A run that was not cancelled and found no citations closes the form with
                // ScreenResult false. ShowTOA then leaves this false result in place.
                if (de.TOACACitationsCount < 1 && !cancelToken.IsCancellationRequested)
                {
                    NoCitationsFound = true;
                    if(progressScreenMain != null)
                    {
                        progressScreenMain.ScreenResult = false;
                        progressScreenMain.Close();
                    }
                    // This uses the WPF MessageBox, so it has no owner window, unlike the WinForms
                    // boxes used elsewhere in the class.
                    System.Windows.MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch(TableOfAuthorityException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                throw;
            }
        }
        #endregion
        /// <summary>
        /// Refreshes every pane and TOA control whenever the task pane's visibility changes. It
        /// calls m_ribbon directly, without the null check that InvalidateRibbon performs.
        /// </summary>
        private void AddInTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                Word.Document doc = m_WordApp.ActiveDocument;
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
                throw;
            }
        }

        /// <summary>
        /// Invalidating a control makes Office call its state callbacks again. A null ribbon is
        /// ignored, so the handlers can call this before a ribbon exists.
        /// </summary>
        private void InvalidateRibbon(string control)
        {
            if (m_ribbon != null)
            {
                m_ribbon.InvalidateControl(control);
            }
        }

        /// <summary>
        /// Word is activated before the box appears and again afterwards, so focus returns to the
        /// document. The as-cast yields null when the active window is not an IWin32Window, and the
        /// box is then shown without an owner.
        /// </summary>
        private void DisplayWarningMessage(string message)
        {
            m_WordApp.Activate();
            MessageBox.Show((object)m_WordApp.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
            m_WordApp.Activate();
        }
    }
}
