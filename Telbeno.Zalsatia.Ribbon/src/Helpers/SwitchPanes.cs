/*
 * Decides whether a ribbon click may go ahead when a pane or document state from an earlier
 * feature is still active, and clears that state if the user agrees. SwitchPanesBetweenOldAndNew
 * sends each control id to one of three checks. IsNonDTPaneOpen handles search, analysis, link and
 * form buttons, IsDocToolsPaneOpen handles the CCF, CQ, TOA and drafting buttons, and
 * AppendCitedDocWarningMessage handles btnAppendCitedDocs. Each check reads the office window
 * found through the shared static Manager, the document wrapper's CCFVisible, CQVisible and
 * TOAVisible flags, and the Contract Companion module. A Yes/No box comes before anything is
 * closed. On Yes the check hides panes, runs UndoAnalysis.Execute or UndoWordRake, and invalidates
 * the ribbon controls involved. A false result tells the caller the user declined, so the click
 * should stop there.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
  
    public class SwitchPanes
    {
        /// <summary>
        /// The ribbon passed at construction. It may be null, and InvalidateRibbon then skips every
        /// invalidation instead of failing.
        /// </summary>
        IRibbonUI m_ribbon = null;
        /// <summary>
        /// Word is asked for ActiveDocument again on each check rather than once here, so every
        /// check acts on whichever document is active at click time.
        /// </summary>
        Word.Application m_WordApp = null;
        
        /// <summary>
        /// Static, so all instances share it, and each construction overwrites it with
        /// OfficeWindowManager.Current. The private checks call it without a null test, so the
        /// two-argument constructor must have run before any check.
        /// </summary>
        private static OfficeWindowManager Manager { get; set; }

        /// <summary>
        /// This private constructor leaves both fields null and Manager unset, so outside code can
        /// only build an instance through the two-argument constructor.
        /// </summary>
        SwitchPanes()
        {
           
        }

        public SwitchPanes(IRibbonUI ribbon,Word.Application wordApp)
        {
            // Stored here and reused by InvalidateRibbon and by the WordRakeHelpers and
            // UndoAnalysis calls made during the checks.
            this.m_ribbon = ribbon;
            this.m_WordApp = wordApp;
            Manager = OfficeWindowManager.Current;
        }

        
        /// <summary>
        /// Returns a boolean value if the pane need to be switched from one to the other
        /// </summary>
        /// <example>
        /// Condition to check the need to switch between old LA pane and new DT panes Terms of Art, Signal, Same Named Courts
        /// Condition to check the need to switch between old LA pane and new DT panes CCF Check Cite Format, CQ Check Quotes and TOA Table of authorities 
        /// </example>
        public bool SwitchPanesBetweenOldAndNew(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool permanentLinkPressed,ref bool permanentShepLinkPressed, ref bool IsWordCtrlClickHyperlinkToOpenChanged)
        {
            // The using block disposes the logger on every exit path, including the rethrow in the
            // catch below.
            using (MethodEntryLogger logger = new MethodEntryLogger())
            {
                bool retStatus = false;
                try
                {
                    // These three controls are invalidated on every call, before the switch, so
                    // Office re-queries their state whatever id was clicked, even when the user
                    // later declines.
                    InvalidateRibbon("btnRemoveCitationMetadata");
                    InvalidateRibbon("btnRemoveHyperlink");
                    InvalidateRibbon("btnBacKToTOA");
                    // Any id not listed in a case falls through with retStatus still false, so an
                    // unknown control is treated as not allowed to proceed.
                    switch (ctrl.Id)
                    {

                        case "btnForms":
                        case "togglbtnPracticeAdvice":
                        case "togglbtnForms":
                        case "btnMenuSearchInPracticeAdvice":
                        case "btnMenuSearchInForms":
                        case "btnPracticeAdvice":
                        case "btnBrowsePracticeAdvice":
                        case "btnFindDocs":
                        case "btnSearchforForms":
                        case "btnBrowseforForms":
                        case "btnLookUpForms":
                        case "btnFindForms":
                        case "btnFindAll":
                        case "btnLegalTerms":
                        case "btnLinkShepSignals":
                        case "btnLegislationtitles":
                        case "btnAnalyze":
                        case "btnOrganizations":
                        case "btnCompanies":
                        case "btnAttorneys":
                        case "btnJudges":
                        case "btnLawfirms":
                        case "btnLawyers":
                        case "btnDefinedTerms":
                        case "btnPrecedents":
                        case "btnClauses":
                        case "btnShowCitedCasesForNonDT":
                        case "btnShowCitedCases":
                        case "btnShepardize":
                        case "btnCaseMode":
                        case "btnMenuCaseMode":
                        case "btnBMP":
                        case "btnMenuBMPMode":
                        case "btnClausesContract":
                        case "btnMenuClauseMode":
                        case "btnFormsSamples":
                        case "btnMenuForm":
                        case "btnSuggest":
                        case "btnMenuSuggest":                        
                        case "btnSearch":
                        case "togglbtnSearch":
                        case "btnShowPane":
                        case "btnSubMenuSearchAllText":
                        case "btnSubMenuSearchlexisText":
                        case "btnSubMenuSearchmycomputerText":
                        case "btnSubMenuSearchwebText":                        
                        case "btnPermanentHyperlink":
                        case "btnShepPermanentHyperlink":
                        case "btnLinktoCite":
                        case "btnRemoveCitationMetadataForNonDT":
                        case "menuribbonsearch":
                        case "btnSearchAll":
                        case "btnTelbenoAdvanceSearch":
                        case "btnDraftingMaterialsSearch":
                        case "btnMyComputerSearch":
                        case "btnWorkFolderSearch":
                        case "menuUploadfile":
                        case "menuUopenWorkFolders":
                        case "btnSubMenuSearchAll":
                        case "btnSubMenuSearchTelbeno":
                        case "btnSubMenuSearchCases":
                        case "btnSubMenuSearchForms":
                        case "btnSubMenuSearchMyFirm":
                        case "btnSubMenuSearchMyComputer":
                        case "btnSubMenuSearchWeb":
                        case "btnSubMenuSearchWorkFolders":
                        case "btnSubMenuSearchDraftingMaterial":
                        case "btnMenuAddToClauseBank":
                        case "btnMenuAddToClauseBankList":
                           
                            // Before these buttons act, the check clears several things in order:
                            // an active WordRake run, the Contract Companion pane, a visible
                            // office window pane, and any open CCF, CQ or TOA pane.
                            retStatus = IsNonDTPaneOpen(ctrl);
                            break;
                        case "btnDTPaneCCF":
                        case "btnDTPaneCQ":
                        case "btnDTPaneTOA":
                        case "btnPrepareTOA":
                        case "btnUpdateTOA":
                        case "btnMenuCheckCiteFormat":
                        case "button_ShowDefinitionsList":
                        case "button_ShowTermRisks":
                        case "button_ShowCommon":
                        case "button_ShowSummary":
                        case "button_ShowSpecifics":
                        case "button_ShowInconsistentPhrases":
                        case "button_ShowReferences":
                        case "button_ShowEditingMistakes":
                        case "button_ShowInconsistentNumbering":
                        case "button_ShowIncompleteItems":
                        case "buttonMarkIncomplete":
                        case "button_ActiveDrafting":
                        case "btnWordRake":
                            // The flags go in by ref so the check can restore Word's
                            // CtrlClickHyperlinkToOpen option once and reset the caller's
                            // permalink flags after undoing them.
                            retStatus = IsDocToolsPaneOpen(ctrl, WordCtrlClickHyperlinkToOpen, ref permanentLinkPressed, ref permanentShepLinkPressed, ref IsWordCtrlClickHyperlinkToOpenChanged);
                            break;

                        case "btnRemoveCitationMetadata":
                        case "btnRemoveHyperlink":
                        case "btnBacKToTOA":
                            // These ids proceed without any prompt or pane check; they were also
                            // invalidated at the top of this method.
                            retStatus = true;
                            break;
                        case "btnMenuSeeCiteDetails":
                            // Proceeds without any prompt or pane check.
                            retStatus = true;
                            break;
                        case "btnAppendCitedDocs":
                            // Only this id gets the append-specific warnings about open panes and
                            // leftover highlight or link state.
                            retStatus = AppendCitedDocWarningMessage(ctrl);                           
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is traced and then rethrown with a bare throw, which keeps the
                    // original stack, so the caller still sees the failure.
                    AddInTrace.WriteException(ex);
                    throw;
                }
                return retStatus;
            }
        }

        /// <summary>
        /// Runs its steps in a fixed order, and each step can return false early when the user
        /// answers No: undo WordRake, hide the Contract Companion panes, hide the visible office
        /// window pane with UndoAnalysis, then close any CCF, CQ or TOA pane. It returns true only
        /// when every step either had nothing to do or was accepted.
        /// </summary>
        private bool IsNonDTPaneOpen(IRibbonControl ctrl)
        {
            bool retStatus = false;
            IOfficeWindow officeWindow = null;
            var context = ctrl.Context;
            Word.Document doc = m_WordApp.ActiveDocument;
            // The wrapper may be null. Every use below tests it first, so a null wrapper simply
            // skips the CCF, CQ and TOA step.
            DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
            string paneType = String.Empty;
            
            // The window is looked up from the ribbon control's Context. When none is found, the
            // WordRake and visible-pane steps are both skipped.
            officeWindow = Manager.GetOfficeWindow(context, false);
            // A pending WordRake run decides the result on its own. Yes undoes it and returns true
            // at once, skipping the Contract Companion, pane and tools checks. No returns false.
            if (officeWindow != null && officeWindow.IsWordRakeClicked == true)
            {
                if (CustomMessageBox.Show(CommonFunctions.GetFromResource("WordRakeContinueMessage"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName,CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    WordRakeHelpers wrh = new WordRakeHelpers(m_ribbon);
                    wrh.UndoWordRake(doc);
                    retStatus = true;
                    return retStatus;
                }
                else
                {
                    retStatus = false;
                    return retStatus;
                }
            }


            //Code added to close/hide the existing Contract Companion new pane
            if(TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled && ContractCompanion.ContractCompanionModule.Instance.IsContractCompanionPaneActive)
                {
                // For these two adaptation values, the prompt appears only when the
                // ShowNotificationMessageBox preference converts to true; otherwise the panes are
                // hidden without asking. Every other adaptation always prompts.
                if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1001039 || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1510934)
                {
                    if (Convert.ToBoolean(Preferences.Current.ShowNotificationMessageBox))
                    {
                        if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "Contract Companion"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question, true) == CustomMessageReturn.Yes)
                        {
                            // Hiding the panes does not end the method, so the checks that follow
                            // can still prompt for other open panes.
                            ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                        }
                        else
                        {
                            retStatus = false;
                            return retStatus;
                        }
                    }
                    else
                    {
                        ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                    }
                }
                else if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "Contract Companion"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                }
                else
                {
                    retStatus = false;
                    return retStatus;
                }
            }



            
            // menuribbonsearch is exempt from this step, so that control never closes or prompts
            // about a visible office window pane.
            if (officeWindow != null && officeWindow.Pane.Visible && !ctrl.Id.Equals("menuribbonsearch"))
            {
                // btnShowCitedCases also leaves the pane alone and unprompted while the cited-docs
                // label reads "Undo Get Cited Docs".
                if (!(ctrl.Id.Equals("btnShowCitedCases") && officeWindow.GetCitedDocButtonLabel.Equals("Undo Get Cited Docs")))
                {
                    //Adding a condition to check DT new mode is on or off                    
                    if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1001039
                    || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1510934)
                    {
                        // Same adaptation and preference switch as the Contract Companion step
                        // above, here applied to the visible office window pane.
                        if (Convert.ToBoolean(Preferences.Current.ShowNotificationMessageBox))
                        {
                            if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "ZalsaRen"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question, true) == CustomMessageReturn.Yes)
                            {
                                // The pane is hidden before UndoAnalysis runs. UndoAnalysis finds
                                // its window again through the document's ActiveWindow, not
                                // through this reference.
                                officeWindow.HideCustomTaskPane();
                                UndoAnalysis.Execute(doc, m_ribbon);
                            }
                            else
                            {
                                // On decline, btnLinktoCite is invalidated directly so its state
                                // is re-queried after the cancelled click.
                                m_ribbon.InvalidateControl("btnLinktoCite");
                                retStatus = false;
                                return retStatus;
                            }
                        }
                        else
                        {
                            officeWindow.HideCustomTaskPane();
                            UndoAnalysis.Execute(doc, m_ribbon);
                        }

                    }
                    else if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "ZalsaRen"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                    {
                        officeWindow.HideCustomTaskPane();
                        UndoAnalysis.Execute(doc, m_ribbon);
                    }
                    else
                    {
                        retStatus = false;
                        return retStatus;
                    }
                }
                
            }
            // Only the first visible flag, checked in the order CCF, CQ, TOA, names the prompt.
            // For example, with CCF and TOA both visible the prompt says "Check Cite Format", yet
            // on Yes both flags are cleared below.
            bool isDocToolsPaneOpen = false;
            if (wrapper != null && wrapper.CCFVisible == true)
            {
                paneType = "Check Cite Format";
                isDocToolsPaneOpen = true;

            }
            else if (wrapper != null && wrapper.CQVisible == true)
            {
                paneType = "Check Quotes";
                isDocToolsPaneOpen = true;

            }
            else if (wrapper != null && wrapper.TOAVisible == true)
            {
                paneType = "Table of Authorities";
                isDocToolsPaneOpen = true;
            }
            //Condition for prompting the new DT
            if (isDocToolsPaneOpen == true)
            {
                // The resource text SetCFDialogResultCloseFnMsg is a format string, and the pane
                // name fills its placeholder.
                if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), paneType), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    if (wrapper != null)
                    {
                        // RemoveTaskPane is called once, whichever pane is visible. Each flag
                        // still set is then cleared and its controls invalidated so the toggle
                        // buttons redraw as off.
                        InvalidateRibbon("menuSetCiteFormat");
                        wrapper.RemoveTaskPane();
                    }
                    if (wrapper != null && wrapper.CCFVisible)
                    {
                        wrapper.CCFVisible = false;
                        InvalidateRibbon("btnDTPaneCCF");
                    }
                    if (wrapper != null && wrapper.CQVisible)
                    {
                        wrapper.CQVisible = false;
                        InvalidateRibbon("btnDTPaneCQ");
                    }
                    if (wrapper != null && wrapper.TOAVisible)
                    {
                        wrapper.TOAVisible = false;
                        InvalidateRibbon("btnDTPaneTOA");
                        // The three TOA-related controls share the TOAVisible flag, so all of them
                        // are refreshed together.
                        InvalidateRibbon("btnPrepareTOA");
                        InvalidateRibbon("btnUpdateTOA");
                    }
                    retStatus = true;
                }
                else
                {
                    // Declining leaves the tools pane and its flags untouched, and the click is
                    // refused.
                    retStatus = false;
                }
            }
            else
            {
                // With no CCF, CQ or TOA pane open, the click proceeds. This includes the case
                // where the wrapper is null.
                retStatus = true;
            }
            
            return retStatus;
        }

        /// <summary>
        /// Method used to prompt append message if user does click some ribbons 
        /// </summary>
        private bool AppendCitedDocWarningMessage(IRibbonControl ctrl)
        {
            // Starts as true, so when nothing is open and no link or highlight state is found, the
            // append proceeds without a prompt.
            bool retStatus = true;
            bool isOldPanesOpen = false;
            bool isDocToolsPanesOpen = false;
            bool isContractCompanionOpen = false;
            string paneType = string.Empty;

            var context = ctrl.Context;
            Word.Document doc = m_WordApp.ActiveDocument;
            DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
            // A null window skips the first branch and the leftover-state branch, leaving only the
            // tools-pane and Contract Companion checks.
            IOfficeWindow officeWindow = Manager.GetOfficeWindow(context, false);

            // Only one kind of open pane is considered, in priority order: the visible office
            // window pane, then a CCF, CQ or TOA pane, then the Contract Companion pane. At most
            // one of them is closed on Yes.
            if (officeWindow != null && officeWindow.Pane.Visible == true)
            {
                isOldPanesOpen = true;
                //In case of click on "Get Cited Docs" button in LA pane this set to true. So while closing the pane,
                //This case needs to be handled. Otherwise it will invoke the Undo Get Cited Docs
                if (officeWindow.IsCitedCasesPressed == true)
                {
                    paneType = "Get Cited Docs";
                }
                else
                {
                    paneType = "current";
                }
            }
            else
            {

                // The pane name follows the same priority as IsNonDTPaneOpen (CCF before CQ before
                // TOA), but on Yes all three flags are cleared.
                if (wrapper != null && (wrapper.CCFVisible || wrapper.CQVisible || wrapper.TOAVisible))
                {
                    isDocToolsPanesOpen = true;
                    if (wrapper.CCFVisible)
                    {
                        paneType = "Check Cite Format";
                    }
                    else if (wrapper.CQVisible)
                    {
                        paneType = "Check Quotes";
                    }
                    else if (wrapper.TOAVisible)
                    {
                        paneType = "Table of Authorities";
                    }
                }
                else if (TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled && ContractCompanion.ContractCompanionModule.Instance.IsContractCompanionPaneActive)
                {
                    isContractCompanionOpen = true;
                    paneType = "Contract Companion";
                }
            }
            
            if (isOldPanesOpen || isDocToolsPanesOpen || isContractCompanionOpen)
            {

                // ActivePaneDialogCloseMessage is formatted with paneType. The value "current" is
                // used when the office window pane is open without cited docs pressed.
                if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("ActivePaneDialogCloseMessage"), paneType), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    retStatus = true;
                    if (isOldPanesOpen)
                    {
                        // Hides the pane and then undoes through UndoAnalysis, matching the order
                        // used in the other checks.
                        officeWindow.HideCustomTaskPane();
                        UndoAnalysis.Execute(doc, m_ribbon);
                    }
                    else if (isDocToolsPanesOpen)
                    {
                        // The pane is removed once, then all three flags are cleared and all five
                        // tools controls invalidated, whichever one was visible.
                        wrapper.RemoveTaskPane();
                        wrapper.CCFVisible = false;
                        wrapper.CQVisible = false;
                        wrapper.TOAVisible = false;
                        InvalidateRibbon("btnDTPaneTOA");
                        InvalidateRibbon("btnPrepareTOA");
                        InvalidateRibbon("btnUpdateTOA");
                        InvalidateRibbon("btnDTPaneCQ");
                        InvalidateRibbon("btnDTPaneCCF");
                    }
                    else if (isContractCompanionOpen)
                    {
                        // The Contract Companion panes are hidden without going through the
                        // adaptation and preference switch used in the other checks.
                        ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                    }
                }
                else
                {
                    retStatus = false;
                }
            }
            else if (officeWindow != null)
            {   
                // This point is reached only when no pane is open. Leftover permalink state takes
                // priority, and the highlight names below are tested only when IsBackgroundClicked
                // is set.
                if (officeWindow.IsPermanentHyperlinkPressed || officeWindow.IsPermanentShepLinkPressed)
                {
                    paneType = "Link to Cites";
                }
                else if (officeWindow.IsBackgroundClicked)
                {
                    // The first highlight flag that is set names the warning. If none is set,
                    // paneType stays empty and no warning is shown.
                    if (officeWindow.IsHighlightAllClicked)
                    {
                        paneType = "Find All";
                    }
                    else if (officeWindow.IsHighlightLegalTermsClicked)
                    {
                        paneType = "Legal Terms of Art";
                    }
                    else if (officeWindow.IsHighlightCompaniesClicked)
                    {
                        paneType = "Companies";
                    }
                    else if (officeWindow.IsHighlightFormsClicked)
                    {
                        paneType = "Forms";
                    }
                    else if (officeWindow.IsJudgesClicked)
                    {
                        paneType = "Judges";
                    }
                    else if (officeWindow.IsOrganizationsClicked)
                    {
                        paneType = "Organizations";
                    }
                    else if (officeWindow.IsLawFirmsClicked)
                    {
                        paneType = "Law Firms";
                    }
                    else if (officeWindow.IsAttorneysClicked)
                    {
                        paneType = "Attorneys";
                    }
                    else if (officeWindow.IsLinkShepSignalsClicked)
                    {
                        paneType = "Shepard's® Signal";
                    }
                }

                
                //If user clicked links but old pane not visible
                if (String.IsNullOrEmpty(paneType) == false)
                {
                    // The answer only sets the result. Nothing is undone here, so on Yes the
                    // leftover links stay in the document.
                    if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("ActiveLinksUndoWarningMessage"), paneType), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                    {
                        retStatus = true;
                    }
                    else
                    {
                        retStatus = false;
                    }
                }
            }
            
            return retStatus;
        }


        //Checks the Old pane and new DT Pane Check Cite Format, Check Quotes and Table of authorities
        private bool IsDocToolsPaneOpen(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool permanentLinkPressed, ref bool permanentShepLinkPressed, ref bool IsWordCtrlClickHyperlinkToOpenChanged)
        {
            // Order of steps: restore Word's Ctrl+click option, deal with WordRake, handle a
            // visible office window pane or silently undo leftover analysis, return early when no
            // tools pane is open, then toggle off the clicked tools pane or prompt to close a
            // different one.
            bool retStatus = false;
            IOfficeWindow officeWindow = null;
            var context = ctrl.Context;
            Word.Document doc = m_WordApp.ActiveDocument;
            DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
            string paneType = String.Empty;

            // The caller flags the option as changed. The saved value is written back and the flag
            // is cleared through ref, so the restore happens only once.
            if (IsWordCtrlClickHyperlinkToOpenChanged)
            {
                // This writes Word's application-wide CtrlClickHyperlinkToOpen option, so it
                // affects every open document, not just the active one.
                m_WordApp.Options.CtrlClickHyperlinkToOpen = WordCtrlClickHyperlinkToOpen;
                IsWordCtrlClickHyperlinkToOpenChanged = false;
            }

            officeWindow = Manager.GetOfficeWindow(context, false);
            // btnWordRake is exempt, so clicking it again is not blocked by its own pending state.
            if (officeWindow != null && officeWindow.IsWordRakeClicked == true && !ctrl.Id.Equals("btnWordRake"))
            {
                if (CustomMessageBox.Show(CommonFunctions.GetFromResource("WordRakeContinueMessage"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    WordRakeHelpers wrh = new WordRakeHelpers(m_ribbon);
                    wrh.UndoWordRake(doc);
                    retStatus = true;
                    return retStatus;
                }
                else
                {
                    retStatus = false;
                    return retStatus;
                }
            }

            
            // The same prompting as in IsNonDTPaneOpen, but with no exemption for menuribbonsearch
            // or cited docs and no btnLinktoCite refresh when the user declines.
            if (officeWindow != null && officeWindow.Pane.Visible == true)
            {
                //Adding a condition to check DT new mode is on or off                    
                if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1001039
                || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1510934)
                {
                    if (Convert.ToBoolean(Preferences.Current.ShowNotificationMessageBox))
                    {
                        if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "ZalsaRen"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question, true) == CustomMessageReturn.Yes)
                        {
                            officeWindow.HideCustomTaskPane();
                            UndoAnalysis.Execute(doc, m_ribbon);
                        }
                        else
                        {
                            retStatus = false;
                            return retStatus;
                        }
                    }
                    else
                    {
                        officeWindow.HideCustomTaskPane();
                        UndoAnalysis.Execute(doc, m_ribbon);
                    }

                }
                else if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "ZalsaRen"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    officeWindow.HideCustomTaskPane();
                    UndoAnalysis.Execute(doc, m_ribbon);
                }
                else
                {
                    retStatus = false;
                    return retStatus;
                }
            }
            else
            {
                // The pane is hidden, but earlier analysis or links remain. They are undone
                // without asking. Track changes is switched off first so the undo edits are not
                // recorded as revisions, and its earlier setting is put back afterwards.
                if (officeWindow != null && ((officeWindow.IsAnalyzed == true
                    || officeWindow.IsPermanentHyperlinkPressed == true
                    || officeWindow.IsPermanentShepLinkPressed == true
                    || officeWindow.IsShepardized == true) || permanentLinkPressed))
                {
                    bool trackRevisions = officeWindow.Document.TrackRevisions;
                    officeWindow.Document.TrackRevisions = false;
                    try
                    {
                        UndoAnalysis.Execute(doc, m_ribbon);
                    }
                    finally
                    {
                        officeWindow.Document.TrackRevisions = trackRevisions;
                    }
                    // The caller's permalink flags are reset through ref once the undo has run.
                    // The caller's permanentLinkPressed flag alone is enough to trigger the undo
                    // above.
                    permanentLinkPressed = false;
                    permanentShepLinkPressed = false;
                }
            }

            bool isDocToolsPaneOpen = false;

            // When no tools pane is visible, the method returns true here and skips the toggle
            // logic below. The Contract Companion prompt applies only to the ids listed next; ids
            // such as button_ShowSummary go straight to true.
            if (wrapper != null && !wrapper.CCFVisible && !wrapper.CQVisible && !wrapper.TOAVisible)
            {

                if (ctrl.Id.Equals("btnWordRake") || ctrl.Id.Equals("btnDTPaneCCF") || ctrl.Id.Equals("btnDTPaneCQ") || ctrl.Id.Equals("btnDTPaneTOA") || ctrl.Id.Equals("btnPrepareTOA") || ctrl.Id.Equals("btnUpdateTOA") || ctrl.Id.Equals("btnDTPaneCQ") || (ctrl.Id.Equals("btnMenuCheckCiteFormat") && wrapper != null))
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled && ContractCompanion.ContractCompanionModule.Instance.IsContractCompanionPaneActive)
                    {
                        if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1001039 || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1510934)
                        {
                            if (Convert.ToBoolean(Preferences.Current.ShowNotificationMessageBox))
                            {
                                if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "Contract Companion"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question, true) == CustomMessageReturn.Yes)
                                {
                                    ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                                }
                                else
                                {
                                    retStatus = false;
                                    return retStatus;
                                }
                            }
                            else
                            {
                                ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                            }
                        }
                        else if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), "Contract Companion"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                        {
                            ContractCompanion.ContractCompanionModule.Instance.HideCCTaskPanes();
                        }
                        else
                        {
                            retStatus = false;
                            return retStatus;
                        }
                    }
                }
                // Reached after the Contract Companion step either hid the panes or had nothing to
                // do.
                return true;
            }
            // Clicking the button of the CCF pane that is already visible toggles it off: the flag
            // is cleared with no prompt. If a different pane is visible, paneType is set and a
            // prompt is needed instead.
            if (ctrl.Id.Equals("btnDTPaneCCF") && wrapper != null && wrapper.CCFVisible == true)
            {
                wrapper.CCFVisible = false;
                InvalidateRibbon("btnDTPaneCCF");

            }
            else if (!ctrl.Id.Equals("btnDTPaneCCF") && wrapper != null && wrapper.CCFVisible == true)
            {
                paneType = "Check Cite Format";
                isDocToolsPaneOpen = true;

            }
            // Later checks overwrite paneType, so the last visible flag names the prompt. For
            // example, with CCF and CQ visible and btnDTPaneTOA clicked, the prompt says "Check
            // Quotes".
            if (ctrl.Id.Equals("btnDTPaneCQ") && wrapper != null && wrapper.CQVisible == true)
            {
                wrapper.CQVisible = false;
                InvalidateRibbon("btnDTPaneCQ");
            }
            else if (!ctrl.Id.Equals("btnDTPaneCQ") && wrapper != null && wrapper.CQVisible == true)
            {
                paneType = "Check Quotes";
                isDocToolsPaneOpen = true;

            }
            // All three TOA ids toggle the same TOAVisible flag, so any of them turns a visible
            // TOA pane off.
            if ((ctrl.Id.Equals("btnDTPaneTOA") || ctrl.Id.Equals("btnPrepareTOA") || ctrl.Id.Equals("btnUpdateTOA")))
            {
                if (wrapper != null && wrapper.TOAVisible == true)
                {
                    wrapper.TOAVisible = false;
                    InvalidateRibbon("btnDTPaneTOA");
                    InvalidateRibbon("btnPrepareTOA");
                    InvalidateRibbon("btnUpdateTOA");
                }
            }
            else if (!ctrl.Id.Equals("btnDTPaneTOA") && !ctrl.Id.Equals("btnPrepareTOA") && !ctrl.Id.Equals("btnUpdateTOA") && wrapper != null && wrapper.TOAVisible == true)
            {
                paneType = "Table of Authorities";
                isDocToolsPaneOpen = true;
            }
            if (isDocToolsPaneOpen)
            {
                // On Yes, the single task pane is removed and any flags still set are cleared. A
                // flag toggled off above is already false and is skipped.
                if (CustomMessageBox.Show(string.Format(CommonFunctions.GetFromResource("SetCFDialogResultCloseFnMsg"), paneType), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                {
                    if (wrapper != null)
                    {
                        wrapper.RemoveTaskPane();
                    }
                    if (wrapper != null && wrapper.CCFVisible)
                    {
                        wrapper.CCFVisible = false;
                        InvalidateRibbon("btnDTPaneCCF");
                    }
                    if (wrapper != null && wrapper.CQVisible)
                    {
                        wrapper.CQVisible = false;
                        InvalidateRibbon("btnDTPaneCQ");
                    }
                    if (wrapper != null && wrapper.TOAVisible)
                    {
                        wrapper.TOAVisible = false;
                        InvalidateRibbon("btnDTPaneTOA");
                        InvalidateRibbon("btnPrepareTOA");
                        InvalidateRibbon("btnUpdateTOA");
                    }
                    retStatus = true;
                    return retStatus;
                }
                else
                {
                    retStatus = false;
                    return retStatus;
                }
            }
            else
            {
                // No other pane needed closing, which includes the case where only the clicked
                // button's own pane was toggled off.
                retStatus = true;
                return retStatus;
            }
        }

        /// <summary>
        /// Guards against the null ribbon allowed by the constructor, so invalidation is simply
        /// skipped.
        /// </summary>
        private void InvalidateRibbon(string control)
        {
            if (m_ribbon != null)
            {
                this.m_ribbon.InvalidateControl(control);
            }
        }

     
    }
}
