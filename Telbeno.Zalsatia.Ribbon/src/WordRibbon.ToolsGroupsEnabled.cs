/*
 * Decides whether Word ribbon buttons in the Shepards, Precedent and WordRake tool groups are
 * enabled. Each callback first screens out the last-document-close case, a null control and a
 * control without a context. It then routes by control Id to a per-feature visibility method of
 * this partial class and returns that method's answer. Ids that match no branch are enabled once
 * the control has a context, and a TelbenoServiceException is traced and turned into disabled.
 */
using System;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using System.Windows;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Environment = System.Environment;

namespace Telbeno.Zalsatia.Ribbon
{
    public partial class WordRibbon : AbstractRibbon, IRibbonExtensibility
    {
        #region Tools
        #region Shepards


        public bool GetShepardsToolsGroupEnabled(IRibbonControl ctrl)
        {
            bool isEnabled = false;
          
            try
            {
                // True here means "must disable": a closing last document or a null control both
                // end in the early return below.
                isEnabled = IsLastDocumentCloseEvent || ctrl == null;
                
                    // The short-circuit keeps ctrl.Context from being read when ctrl is null,
                    // because isEnabled is already true in that case.
                    if (isEnabled || ctrl.Context == null)
                        return false;

                    // Both ids share one branch, and the configured adaptation, not the Id, picks
                    // which check answers for them.
                    if (ctrl.Id == "btnShowCitedCasesForNonDT" || ctrl.Id == "btnRemoveCitationMetadataForNonDT")
                    {
                        //bdoe 22934: Depending on the caller type and calling site, contents from menu are shared. So, when client's adaptation is not DT,
                        //SAM replaces the 'show cited case laws' section in the telbeno zalsatia menu with the shepards metadata in non DT documents. 
                        //We need to add a check with adaptation here, so that the other callers are not impacted.
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.DigitalTax)
                        {
                            // Under the DigitalTax adaptation these buttons follow the
                            // non-document tools group.
                            isEnabled = GetNonDocToolsGroupVisibility(ctrl);
                            return isEnabled;
                        }
                        // Every adaptation other than DigitalTax reaches this line and uses the
                        // citation-metadata removal state instead.
                        isEnabled = GetRemoveCitationMetadataEnabled(ctrl);
                        return isEnabled;
                    }
                    if (ctrl.Id == "btnShowCitedCases")
                    {
                        // The same check also answers btnAppendCitedDocs further down, so the two
                        // buttons enable together.
                        isEnabled = GetCitedDocsVisibility(ctrl);
                        return isEnabled;
                    }
                    // All three hyperlink buttons share the link-to-cite check.
                    if (ctrl.Id == "btnLinktoCite" || ctrl.Id == "btnPermanentHyperlink" || ctrl.Id == "btnShepPermanentHyperlink")
                    {
                        isEnabled = GetLinkToCiteVisibility(ctrl);
                        return isEnabled;
                    }

                    // Each document-tools pane button (CCF, CQ, TOA) has its own check.
                    if (ctrl.Id == "btnDTPaneCCF")
                    {
                        isEnabled =  GetDocToolsGroupVisibilityCCF(ctrl);
                        return isEnabled;
                    }

                    if (ctrl.Id == "btnDTPaneCQ")
                    {
                        isEnabled = GetDocToolsGroupVisibilityCQ(ctrl);
                        return isEnabled;
                    }
                    if (ctrl.Id == "btnDTPaneTOA")
                    {
                        isEnabled =  GetDocToolsGroupVisibilityTOA(ctrl);
                        return isEnabled;
                    }
                    if (ctrl.Id == "btnAppendCitedDocs")
                    {
                        isEnabled = GetCitedDocsVisibility(ctrl);
                        return isEnabled;
                    }
                    // The checks above have already ruled out a null control and context, so any
                    // unlisted Id, for example "btnOther" with a context, gets true here.
                    isEnabled = (ctrl != null && ctrl.Context != null);
            }
            catch (TelbenoServiceException lsEx)
            {
                AddInTrace.WriteException(lsEx);

                // Only TelbenoServiceException is caught and reported as disabled; any other
                // exception propagates to the ribbon caller.
                isEnabled = false;
            }
           
            return isEnabled;
        }

        #endregion

        #region Precedent

        /// <summary>
        /// Precedent callback: it uses the same guard-then-route-by-Id pattern for practice advice,
        /// forms, case mode and BMP buttons.
        /// </summary>
        public bool GetPrecedentToolsGroupEnabled(IRibbonControl ctrl)
        {
            bool isEnabled = false;
          
            try
            {
                // The routing below runs only when this is false, meaning no last-document close
                // and a non-null control.
                isEnabled = IsLastDocumentCloseEvent || ctrl == null;
                if (!isEnabled)
                {
                    if (isEnabled || ctrl.Context == null)
                        return false;
                    // All four practice-advice controls, including the toggle and preferences,
                    // share one visibility result.
                    if (ctrl.Id == "togglbtnPracticeAdvice" ||
                        ctrl.Id == "btnBrowsePracticeAdvice" ||
                        ctrl.Id == "btnPracticeAdvice" ||
                        ctrl.Id == "btnPracticeAdvicePreferences")
                    {
                        isEnabled = GetPracticeAdviceRibbonVisibility(ctrl);
                        return isEnabled;
                    }
                    // The forms controls are grouped the same way; the Ids are matched exactly as
                    // written, including "btnFromsPreferences".
                    if (ctrl.Id == "togglbtnForms" ||
                        ctrl.Id == "btnBrowseforForms" ||
                        ctrl.Id == "btnSearchforForms" ||
                        ctrl.Id == "btnFromsPreferences")
                    {
                        isEnabled = GetFormsRibbonVisibility(ctrl);
                        return isEnabled;
                    }

                    if (ctrl.Id == "btnCaseMode")
                    {
                        isEnabled = GetCaseVisibility(ctrl);
                        return isEnabled;
                    }

                    if (ctrl.Id == "btnBMP")
                    {
                        isEnabled = GetBmpVisibility(ctrl);
                        return isEnabled;
                    }

                    // This is reached only for Ids not listed above, and it yields true because
                    // Context was already checked.
                    isEnabled = (ctrl != null && ctrl.Context != null);
                }
            }
            catch (TelbenoServiceException lsEx)
            {
                // Service failures are logged and mapped to disabled; other exception types are
                // not caught here.
                AddInTrace.WriteException(lsEx);
                isEnabled = false;
            }

            return isEnabled;
        }

        #endregion
        #endregion

        #region Other Ribbon Access

        /// <summary>
        /// Returns is word rake button is to be enabled or disabled.
        /// </summary>
        /// <param name="ctrl">IRibbonControl</param>
        /// <returns>boolean enabled or disabled</returns>
        public bool GetWordRakeToolsGroupEnabled(IRibbonControl ctrl)
        {
            bool isEnabled = false;

            try
            {
                // This uses the same guard as the other callbacks: when this is false, the control
                // is non-null and routing proceeds.
                isEnabled = IsLastDocumentCloseEvent || ctrl == null;
                if (!isEnabled)
                {
                    if (isEnabled || ctrl.Context == null)
                        return false;
                    // The accept and reject buttons and their menu entries all take their state
                    // from a single WordRake check.
                    if (ctrl.Id == "btnWordRake" ||
                        ctrl.Id == "btnAccept" ||
                        ctrl.Id == "menuBtnAcceptAll" ||
                        ctrl.Id == "btnReject" ||
                        ctrl.Id == "menuBtnReject" ||
                        ctrl.Id == "menuBtnRejectAll")
                    {
                        isEnabled = GetWordRakeVisibilityWord(ctrl);
                        return isEnabled;
                    }

                    // Unlisted Ids with a context are enabled, as in the other groups.
                    isEnabled = (ctrl != null && ctrl.Context != null);
                }
            }
            catch (TelbenoServiceException lsEx)
            {
                AddInTrace.WriteException(lsEx);
                isEnabled = false;
            }
            return isEnabled;
        }

        #endregion 
        
    }
}
