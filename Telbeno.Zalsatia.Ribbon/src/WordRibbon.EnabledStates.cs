using System;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.TaskPaneManager;
using MsCore = Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Ribbon
{
    public partial class WordRibbon : AbstractRibbon, MsCore.IRibbonExtensibility, IRibbon, IDisposable
    {
        #region ZALSATIA Ribbon Customization Methods

        /// <summary>
        ///  This method controls the ContractCompanionget setting
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool ContractCompanionGetEnabled(MsCore.IRibbonControl ctrl)
        {
            try
            {
                // The configuration flag is checked first. When it is false, the button stays
                // disabled without consulting the module.
                if (!TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled)
                {
                    return false;
                }
                else
                {
                    // The control is disabled while the last document is closing, so that
                    // callbacks arriving during shutdown do not touch a closing document.
                    if (IsLastDocumentCloseEvent || ctrl == null)
                    {
                        return false;
                    }

                    // When the module reports itself installed, the module decides enablement.
                    if (Telbeno.Zalsatia.ContractCompanion.ContractCompanionModule.Instance.IsContractCompanionInstalled())
                    {
                        return ContractCompanionModule.Instance.CanEnableContractCompanion();
                    }
                    return true;
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }

        }

        /// <summary>
        /// method will auto invoke by the controller for Remove Hyperlink button
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool GetRemoveHyperlinkEnabled(MsCore.IRibbonControl ctrl)
        {
            try
            {
                // A control without a context is disabled before any document is read.
                if (ctrl == null || ctrl.Context == null)
                {
                    return false;
                }

                if (this.m_WordApp != null)
                {
                    DocumentWrapper documentWrapper = AddinContext.GetDocumentWrapper(this.m_WordApp.ActiveDocument);
                    if (documentWrapper != null)
                    {
                        // Hyperlink removal is disabled while any custom field, CQ or TOA view is
                        // visible. A document without a wrapper is treated as enabled.
                        if (documentWrapper.CCFVisible || documentWrapper.CQVisible || documentWrapper.TOAVisible)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
            // Reached when no Word application has been cached. In that case the button is left
            // enabled.
            return true;
        }



        public bool ContextMenuGetEnabled(MsCore.IRibbonControl ctrl)
        {
            if (ctrl == null)
            {
                return false;
            }

            var wordApp = ctrl.Context;

            // The application is cached from the first control context seen, and later calls reuse
            // it.
            if (this.m_WordApp == null)
                this.m_WordApp = wordApp.Application;

            try
            {
                // The checks below do not return early. Each one can only clear the result, so any
                // single failing condition disables the item.
                var result = true;

                // Nothing in the context menu is enabled unless the add-in tab is selected.
                if(!WordRibbon.tabselected)
                {
                    return false;
                }
                // If the range start and end points are the same, return false  
                if (m_WordApp.Selection.Start == m_WordApp.Selection.End)
                {
                    result = false;
                }

                // If the selection is a single inline shape.
                if (m_WordApp.Selection.InlineShapes.Count != 0 && m_WordApp.Selection.Characters.Count == 1)
                {
                    result = false;
                }

                // If the document holds inline shapes and a single character is selected.
                if (m_WordApp.Selection.Document.InlineShapes.Count != 0 && m_WordApp.Selection.Characters.Count == 1)
                {
                    result = false;
                }

                // If the selected text is null.
                if (m_WordApp.Selection.Range.Text == null)
                {
                    result = false;
                }

                return result;
            }
            catch (TelbenoServiceException ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetEnabled(MsCore.IRibbonControl ctrl)
        {
            try
            {
                //CRMLMO_486 Checks IsLastDocumentCloseEvent ctrl != null
                if (IsLastDocumentCloseEvent || ctrl == null || ctrl.Context == null)
                {
                    return false;
                }

                //Grouping behaviour adjustment from the default.
                //The groups are being shifted around based on the button’s states.
                this.InvalidateAnalyzeSearchToolsGroup();
                // Invalidating both groups on every GetEnabled call makes Office query their
                // callbacks again, so group enablement follows the current button states.
                this.InvalidateShepardsToolsGroup();

                // The cite format menu is disabled while any custom field, CQ or TOA view is
                // visible. Otherwise it follows the user's DocTools entitlement.
                if (ctrl.Id == "menuSetCiteFormat")
                {
                    var wordApp = ctrl.Context;

                    if (this.m_WordApp == null)
                        this.m_WordApp = wordApp.Application;

                    var documentWrapper = AddinContext.GetDocumentWrapper(this.m_WordApp.ActiveDocument);

                    // if the customfields are visible, do not show the setcitelist menu
                    if (documentWrapper.CCFVisible || documentWrapper.CQVisible || documentWrapper.TOAVisible)
                    {
                        return false;
                    }

                    return Telbeno.Zalsatia.Helper.Preferences.Current.TelbenoUserEntitlement.DocTools;
                }
                else if (ctrl.Id == "btnBacKToTOA" || ctrl.Id == "btnPrepareTOA" || ctrl.Id == "btnUpdateTOA")
                {
                    var wordApp = ctrl.Context;

                    if (this.m_WordApp == null)
                        this.m_WordApp = wordApp.Application;

                    var wordDocument = m_WordApp.ActiveDocument;    //Created to find the TOA table in the active document.
                    WordControl _wordControl = new WordControl(wordDocument);
                    DocumentWrapper _oDocumentWrapper = AddinContext.GetDocumentWrapper(wordDocument);
                    var isTOATableExits = _wordControl.TOAExists(wordDocument);
                    if (ctrl.Id == "btnBacKToTOA")
                    {
                        //If the TOA table exists and the custom fields are not visible, the button will be enabled, 
                        // but if the custom fields are visible, the button will be disable
                        return (isTOATableExits && (!_oDocumentWrapper.CCFVisible && !_oDocumentWrapper.CQVisible && !_oDocumentWrapper.TOAVisible)) ? true : false;
                    }
                    else if (ctrl.Id == "btnUpdateTOA")
                    {
                        //if the table of authorities exists, it will be enabled
                        return isTOATableExits;
                    }
                    else
                    {
                        //if the table doesn't exists, the prepare toa btn will be enabled. it will be disabled when we prepare the toa. 
                        return isTOATableExits ? false : true;
                    }
                }
                // Control ids not listed above are enabled whenever a context is present.
                return (ctrl != null) && (ctrl.Context != null);

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// controller will auto invoke this method to get the enable ... setting
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool GetAnalyzeSearchToolsGroupEnabled(MsCore.IRibbonControl ctrl)
        {
            try
            {
                //CRMLMO_486 Checks IsLastDocumentCloseEvent ctrl != null
                if (IsLastDocumentCloseEvent || ctrl == null || ctrl.Context == null)
                {
                    return false;
                }
                // Each analysis or search button id is routed to its own visibility check.
                // Analyze, Find All and Edit This List share one check.
                if (ctrl.Id == "btnAnalyze" || ctrl.Id == "btnFindAll" || ctrl.Id == "btnEditthislist")
                {
                    return GetAnalyzeVisibility(ctrl);
                }
                else if (ctrl.Id == "btnForms")
                {
                    return GetFormsVisibility(ctrl);
                }
                else if (ctrl.Id == "btnCompanies")
                {
                    return GetCompaniesVisibility(ctrl);
                }
                else if (ctrl.Id == "btnOrganizations")
                {
                    return GetOrganizationVisibility(ctrl);
                }
                else if (ctrl.Id == "btnAttorneys")
                {
                    return GetAttorneysVisibility(ctrl);
                }
                else if (ctrl.Id == "btnJudges")
                {
                    return GetJudgesVisibility(ctrl);
                }
                else if (ctrl.Id == "btnLawfirms")
                {
                    return GetLawfirmsVisibility(ctrl);
                }
                else if (ctrl.Id == "btnLegalTerms")
                {
                    return GetLegalTermsVisibility(ctrl);
                }
                else if (ctrl.Id == "btnLinkShepSignals")
                {
                    return GetCaseCitationsVisibility(ctrl);
                }

                // Control ids not listed above are enabled.
                return (ctrl != null) && (ctrl.Context != null);
            }
            catch (TelbenoServiceException ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }



        #endregion //ZALSATIA Ribbon Customization Methods
    }
}
