/*
 * Supplies ribbon callbacks for button labels and clicks. The three label getters ask Manager for
 * the IOfficeWindow behind the control's context, choose text by adaptation or window state, and
 * fall back to fixed strings. Each label getter logs any exception through AddInTrace and then
 * returns null. The original-document handler caches m_WordApp from the first context it sees. It
 * then looks up the active document in OriginallDocMetadata and sends a single stored path to the
 * window's Notifier. The remaining methods pass ribbon state changes on to SetRibbonButtonClicked,
 * InvalidateRibbonButtons and ContractCompanionModule.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Word;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.WordRake;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Gadgets;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    ///  this class is the abstract and common class for WordRibbon and OutlookRibbon which defines the common logic and processing..
    /// </summary>
    public abstract partial class AbstractRibbon: IDisposable
    {
        /// <summary>
        /// The result is empty when the control or its context is null, the window's label when
        /// that is set, and otherwise the fixed default; null comes back only after a logged
        /// exception.
        /// </summary>
        public string GetGCDLabel(IRibbonControl ctrl)
        {
            try
            {
                //Default label
                string strLableOnButton = string.Empty;
                if (ctrl == null || ctrl.Context == null)
                {
                    return strLableOnButton;
                }

                IOfficeWindow winMan = Manager.HaveOfficeWindow(ctrl.Context);
                //label as: #NumCites Cited Docs
                if (null != winMan && !string.IsNullOrEmpty(winMan.GetCitedDocButtonLabel))
                {
                    strLableOnButton = winMan.GetCitedDocButtonLabel;
                }

                // The check above uses IsNullOrEmpty, so a whitespace-only window label such as "
                // " is still copied in and then replaced by the default here.
                if (string.IsNullOrWhiteSpace(strLableOnButton))
                {
                    strLableOnButton = "Get Cited Docs";
                }
                return strLableOnButton;
            }
            catch (Exception ex) { AddInTrace.WriteException(ex); return null; }
        }

        public string GetShepSignalLabel(IRibbonControl ctrl)
        {
            try
            {
                string returnValue = string.Empty;
                if (ctrl != null)
                {
                    returnValue = ctrl.Tag;
                }
                // The result depends only on two settings: the entitlement must be LPA-only and
                // the configured adaptation must be LPA, otherwise the general label is used.
                if (Preferences.Current.TelbenoUserEntitlement.LPAOnly && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LPA))
                {
                    returnValue = "Cases, Statutes, and Regulations";
                }
                else
                {
                    returnValue = "Shepard’s Signal™ indicator and citations";
                }
                return returnValue;
            }
            catch (Exception ex) { AddInTrace.WriteException(ex); return null; }
        }

        /// <summary>
        /// Picks a window label by adaptation, lets any permalink-shaped hyperlink in the document
        /// override it, and finally falls back to adaptation-specific text if the label is still
        /// blank.
        /// </summary>
        public string GetLinktoCiteLabel(IRibbonControl ctrl)
        {
            try
            {
                //Default label
                string strLableOnButton = string.Empty;
                if (ctrl == null || ctrl.Context == null)
                {
                    return strLableOnButton;
                }

                IOfficeWindow winMan = Manager.HaveOfficeWindow(ctrl.Context);
                if (null != winMan)
                {
                    // The mydesktopdotcom and Generic adaptations share the permalink wording,
                    // RiskContact has its own button label, and every other adaptation uses
                    // LinktoCiteLabel.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.mydesktopdotcom) ||
                        TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Generic))
                    {
                        strLableOnButton = winMan.PermaLinkButtonLabel;
                    }
                    else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.RiskContact))
                    {
                        strLableOnButton = winMan.LinktoCiteButtonLabel;
                    }
                    else
                    {
                        strLableOnButton = winMan.LinktoCiteLabel;
                    }
                }

                // Without a document there are no hyperlinks to scan, so the window label is
                // returned as is, even if it is empty.
                if (ctrl.Context.Document == null)
                {
                    return strLableOnButton;
                }
                foreach (Word.Hyperlink item in ctrl.Context.Document.Hyperlinks)
                {
                    try
                    {
                        //Existing Permalinks
                        if (!string.IsNullOrWhiteSpace(item.Target) && item.Target.Contains("display", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrWhiteSpace(item.ScreenTip) && !string.IsNullOrWhiteSpace(item.Address) && !item.Address.Equals("#"))
                        {
                            // A hyperlink matches only when its target contains "display" in any
                            // letter case, its screen tip is non-blank, and its address is
                            // non-blank and not "#". The first match ends the scan.
                            strLableOnButton = "Link to Cites and Signals";
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A hyperlink whose properties throw is logged at info level and skipped,
                        // so one bad link does not stop the scan.
                        AddInTrace.WriteInfo(ex.Message);
                    }
                }
                // Reached when no window was found, or the chosen window property was blank, and
                // no hyperlink matched.
                if (string.IsNullOrWhiteSpace(strLableOnButton))
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.mydesktopdotcom) ||
                        TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Generic))
                    {
                        strLableOnButton = "Create Permalinks";
                    }
                    else
                    {
                        strLableOnButton = "Link to Cites";
                    }
                }
                return strLableOnButton;
            }

            catch (Exception ex) { AddInTrace.WriteException(ex); return null; }
        }

        /// <summary>
        /// Button Clicked events for Show Orignal Doc beside draft button. 
        /// Display original document in a separate readonly tab.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isPressed"></param>
        public void OnOriginalDocumentClick(IRibbonControl ctrl, bool isPressed)
        {
            IOfficeWindow windowManager = null;
            Document currentwordDoc = null;
            string srcPath = string.Empty;
            try
            {
                // Releasing the toggle does nothing; the work happens only when it is pressed.
                if (isPressed)
                {
                    // With a null control, context stays a plain object and reading Application
                    // from it fails, which is caught and logged below.
                    object context = new object(); 
                    if (ctrl != null)
                        context = ctrl.Context;

                    if (m_WordApp == null)
                    {
                        // The application is captured once and then reused by every later click,
                        // whatever control raised it.
                        m_WordApp = ((dynamic)context).Application;
                    }

                    windowManager = Manager.GetOfficeWindow(context, false);
                    // A window that is already processing skips validation; otherwise a failed
                    // ValidateAndOpenForms ends the click.
                    if (!windowManager.IsProcessing && !Facade.ValidateAndOpenForms())
                    {
                        return;
                    }

                    PreferenceCallerType modeCaller;

                    switch (CurAppType)
                    {
                        case OfficeAppType.Word:
                            modeCaller = PreferenceCallerType.Word;
                            break;
                        case OfficeAppType.Outlook:
                            modeCaller = PreferenceCallerType.Outlook;
                            break;
                        default:
                            modeCaller = PreferenceCallerType.None;
                            break;
                    }

                    currentwordDoc = m_WordApp.ActiveDocument;

                    // More than one stored entry for the document is treated as ambiguous, and
                    // nothing is opened.
                    if (OriginallDocMetadata[currentwordDoc].Count > 1)
                    { 
                        return;
                    }

                    else if (OriginallDocMetadata[currentwordDoc].Count == 1)
                    { 
                        string srcPathControl = OriginallDocMetadata[currentwordDoc][0];
                        // The path is the text after the first colon, so "src:C:\a.docx" gives
                        // "C:\a.docx". With no colon, IndexOf gives -1 and the whole entry is
                        // kept.
                        int length = srcPathControl.IndexOf(":");
                        srcPath = srcPathControl.Substring(length + 1);
                        // Empty paths and entries containing LADocumentID are not sent to the
                        // Notifier.
                        if (!string.IsNullOrEmpty(srcPath) && !srcPath.Contains("LADocumentID"))
                        {
                            ((IView)windowManager).Notifier.GetDocumentContent(windowManager.Context, srcPath, modeCaller);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Button clicked for Contract Companion in Word
        /// </summary>
        /// <param name="ctrl">just matches the the signature for ribbon needs</param>
        public virtual void OnEEClick(IRibbonControl ctrl)
        {
            // When the installed flag is off the click is silently ignored.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled)
            {
                ContractCompanionModule.Instance.CC_OnAction(ctrl);
            }
        }

        /// <summary>
        /// This function identifies tab and button clicked and enables/disables the respective button
        /// </summary>
        /// <param name="isClicked">clicked true/false</param>
        /// <param name="docOperation">Operation type (sarch/getdoc)</param>
        /// <param name="researcher">Researcher type (WL/LN)</param>
        public void SetControlClicked(bool isClicked, DocumentOperation docOperation, IOfficeWindow researcher)
        {
            // The three trailing flags are always passed as false from this entry point.
            SetRibbonButtonClicked.SetControlClicked(isClicked, docOperation, researcher, false, false, false);
        }

        /// <summary>
        /// This function handles the enable/disable buttons
        /// </summary>
        /// <param name="m_ribbon"></param>
        public void ToggleControls(IRibbonUI m_ribbon)
        {
            // Delegates the whole refresh to InvalidateRibbonButtons for the given ribbon.
            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
        }

    }
}
