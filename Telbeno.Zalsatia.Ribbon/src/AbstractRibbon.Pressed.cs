/*
 * Works out, for each Office ribbon toggle button, whether it should appear pressed in the current
 * document window. GetPressed switches on the control's Id. Most buttons copy a flag from the
 * office window that Manager finds for the control's Context. The link buttons do more: when the
 * window flags give no answer, they scan the Word document's hyperlinks for permanent or
 * Shepard's-style links. Two of those branches also write the shared _permanentLinkPressed and
 * _permanentShepLinkPressed fields of this partial class, so reading a button's state can change
 * state that other parts of AbstractRibbon see.
 */
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Common;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.TaskPaneManager;
using Office = Microsoft.Office.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Telbeno.Zalsatia.Client;

namespace Telbeno.Zalsatia.Ribbon
{
    public abstract partial class AbstractRibbon : IDisposable
    {
        /// <summary>
        /// Ribbon getPressed callback that returns the toggle state for one control; it is virtual
        /// so derived ribbons can replace the lookup, and any Id not listed in the switch comes
        /// back as false.
        /// </summary>
        public virtual bool GetPressed(Office.IRibbonControl ribbonUI)
        {
            // A missing control cannot be matched to a window, so the button shows as not pressed.
            if (ribbonUI == null)
            {
                return false;
            }
            // Context identifies the Office window the control belongs to; without it there is no
            // window or document to inspect.
            if (ribbonUI.Context == null)
            {
                return false;
            }
            IOfficeWindow officeWindow = null;
            // Stays false unless a case below sets it, so unknown Ids and missing windows both
            // report not pressed.
            bool pressed = false;
            try
            {
                switch (ribbonUI.Id)
                {
                    // Both Ids map to the same window flag, so the two cited-cases buttons always
                    // show the same state.
                    case "btnShowCitedCasesForNonDT":
                    case "btnShowCitedCases":
                        // Same pattern as most cases below: look up the window for this Context
                        // and copy one of its flags; when HaveOfficeWindow returns null the button
                        // stays unpressed.
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsCitedCasesPressed;
                        }
                        break;
                    case "btnAnalyze":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsBackgroundClicked;
                        }
                        break;
                    case "btnFindAll":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsHighlightAllClicked;
                        }
                        break;
                    case "btnCompanies":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsHighlightCompaniesClicked;
                        }
                        break;
                    case "btnLawyers":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsHighlightLawyersClicked;
                        }
                        break;
                    case "btnLegislationtitles":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsLegislationtitlesClicked;
                        }
                        break;
                    case "btnLegalTerms":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsHighlightLegalTermsClicked;
                        }
                        break;
                    case "btnLinkShepSignals":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsLinkShepSignalsClicked;
                        }
                        break;
                    case "btnAttorneys":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsAttorneysClicked;
                        }
                        break;
                    case "btnLinktoCite":
                        // Flag state is kept per window, so switching documents re-reads the flags
                        // of the newly active window rather than a global value.
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        //Buttons in ribbon must change correctly when we switch between documents
                        if (officeWindow != null && (officeWindow.IsPermanentHyperlinkPressed || officeWindow.IsPermanentShepLinkPressed))
                        {
                            // The current label picks which flag counts. For example, with label
                            // "Link to Cites and Signals" and only IsPermanentShepLinkPressed
                            // true, the result is true. A label matching none of the three strings
                            // leaves pressed false even though a flag is set.
                            if(officeWindow.LinktoCiteLabel.Equals("Link to Cites") || officeWindow.LinktoCiteLabel.Equals("Create Permalinks"))
                                pressed = officeWindow.IsPermanentHyperlinkPressed;
                            else if (officeWindow.LinktoCiteLabel.Equals("Link to Cites and Signals"))
                                pressed = officeWindow.IsPermanentShepLinkPressed;
                        }
                        else
                        {
                            // Reached when there is no window or neither link flag is set; the
                            // document itself then shows whether permanent links already exist.
                            int permanentHyperlinkCount = 0;
                            foreach (Microsoft.Office.Interop.Word.Hyperlink item in ribbonUI.Context.Document.Hyperlinks)
                            {
                                // An error reading one hyperlink is swallowed so that it does not
                                // stop the scan or reach the outer handler.
                                try
                                {
                                    if (item.Target == "ZALSATIAPermLink")
                                    {
                                        ++permanentHyperlinkCount;
                                        // Only presence matters, so the scan stops at the first
                                        // match and the count is only ever 0 or 1.
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            if (permanentHyperlinkCount > 0)
                                pressed = true;
                        }
                        break;
                    case "btnPermanentHyperlink":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        // With the plain permanent-link flag set, the button is pressed only when
                        // the window's current label equals this control's Tag.
                        if (officeWindow != null && officeWindow.IsPermanentHyperlinkPressed)
                        {
                            //Buttons in ribbon must change correctly when we switch between documents
                            if (officeWindow.LinktoCiteLabel.Equals(ribbonUI.Tag) || ribbonUI.Id.Equals("btnLinktoCite"))
                                pressed = officeWindow.IsPermanentHyperlinkPressed;
                        }
                        else if (officeWindow != null && officeWindow.IsPermanentShepLinkPressed)
                        {
                            // A set Shepard's flag takes priority over any document scan and shows
                            // this button as unpressed.
                            pressed = false;
                        }
                        else
                        {
                            // With no window flags set, two document scans run. The first looks
                            // for ZALSATIAPermLink targets and the second for Shepard's display
                            // links.
                            int permanentHyperlinkCount = 0;
                            int shepLinkCount = 0;
                            // First scan: exact target match, stopping at the first hit.
                            foreach (Microsoft.Office.Interop.Word.Hyperlink item in ribbonUI.Context.Document.Hyperlinks)
                            {
                                try
                                {
                                    if (item.Target == "ZALSATIAPermLink")
                                    {
                                        ++permanentHyperlinkCount;
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }

                            foreach (Microsoft.Office.Interop.Word.Hyperlink item in ribbonUI.Context.Document.Hyperlinks)
                            {
                                //If a Shepard's display link is present, permanent hyperlinks are not shown as pressed.
                                try
                                {
                                    // A Shepard's display link is any hyperlink whose target
                                    // contains "display" (case-insensitive, current culture) and
                                    // which carries a non-blank ScreenTip; exceptions from reading
                                    // either property skip that item.
                                    if (!String.IsNullOrWhiteSpace(item.Target)
                                        && item.Target.Contains("display", StringComparison.CurrentCultureIgnoreCase)
                                        && !String.IsNullOrWhiteSpace(item.ScreenTip))
                                    {
                                        ++shepLinkCount;
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // This only sets false, which pressed already is at this point; the
                            // permanent-link check below runs afterwards and decides the result.
                            if (shepLinkCount > 0)
                            {
                                pressed = false;
                            }

                            // Because this runs after the Shepard's check, a document holding both
                            // kinds of link ends up pressed.
                            if (permanentHyperlinkCount > 0)
                            {
                                // Found permanent links also update the ribbon's shared link
                                // state, clearing the Shepard's flag so the two modes are not both
                                // marked as active.
                                _permanentShepLinkPressed = false;
                                _permanentLinkPressed = true;
                                pressed = true;
                            }
                        }
                        break;
                    case "btnShepPermanentHyperlink":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        // A set Shepard's flag is trusted without scanning; the button is pressed
                        // only if the window label equals this control's Tag.
                        if (officeWindow != null && officeWindow.IsPermanentShepLinkPressed)
                        {
                            if (officeWindow.LinktoCiteLabel.Equals(ribbonUI.Tag))
                                pressed = officeWindow.IsPermanentShepLinkPressed;
                        }
                        else
                        {
                            int shepPermanentHyperlinkCount = 0;
                            int permanentHyperlinkCount = 0;

                            // Shepard's permanent links here need more than the display-link test
                            // in the previous case: the Address must also be non-blank and not
                            // just "#".
                            foreach (Microsoft.Office.Interop.Word.Hyperlink item in ribbonUI.Context.Document.Hyperlinks)
                            {
                                try
                                {
                                    if (!String.IsNullOrWhiteSpace(item.Target)
                                        && item.Target.Contains("display", StringComparison.CurrentCultureIgnoreCase)
                                        && !String.IsNullOrWhiteSpace(item.ScreenTip)
                                        && !String.IsNullOrWhiteSpace(item.Address)
                                        && !item.Address.Equals("#"))
                                    {
                                        ++shepPermanentHyperlinkCount;
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }

                            foreach (Microsoft.Office.Interop.Word.Hyperlink item in ribbonUI.Context.Document.Hyperlinks)
                            {
                                try
                                {
                                    if (item.Target == "ZALSATIAPermLink")
                                    {
                                        ++permanentHyperlinkCount;
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // A Shepard's permanent link wins: the shared state flips to Shepard's
                            // mode and the button shows pressed. With no such link, both remaining
                            // branches give false whether or not plain permanent links were found.
                            if (shepPermanentHyperlinkCount > 0)
                            {
                                _permanentLinkPressed = false;
                                _permanentShepLinkPressed = true;
                                pressed = true;
                            }
                            else if (permanentHyperlinkCount > 0)
                            {
                                pressed = false;
                            }
                            else
                            {
                                pressed = false;
                            }
                        }

                        break;
                    case "btnShowPane":
                        // This case calls GetOfficeWindow rather than HaveOfficeWindow. Only a
                        // window that exists and reports IsClosed shows the pane button unpressed;
                        // a null window falls to the else branch and shows it pressed.
                        officeWindow = Manager.GetOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null && officeWindow.IsClosed)
                        {
                            pressed = false;
                        }
                        else
                        {
                            pressed = true;
                        }
                        break;
                    case "btnDefinedTerms":
                        // The remaining cases follow the HaveOfficeWindow pattern, each mapping
                        // one Id to one window flag.
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsDefinedTermsClicked;
                        }
                        break;
                    case "btnPrecedents":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsPrecedentsClicked;
                        }
                        break;
                    case "btnClauses":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsClausesClicked;
                        }
                        break;
                    case "btnLawfirms":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsLawFirmsClicked;
                        }
                        break;
                    case "btnJudges":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsJudgesClicked;
                        }
                        break;
                    case "btnOrganizations":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsOrganizationsClicked;
                        }
                        break;
                    case "btnForms":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsHighlightFormsClicked;
                        }
                        break;

                    case "btnWordRake":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsWordRakeClicked;
                        }
                        break;
                    case "btnTabSelectedControl":
                        // This control needs no window and always reports pressed.
                        pressed = true;
                        break;
                    case "btnAppendCitedDocs":
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsAppendCitedDocClicked;
                        }
                        break;
                    case "button_ActiveDrafting":
                        // The Id uses a different naming style from the others, so it must match
                        // the ribbon XML exactly or the switch falls through to false.
                        officeWindow = Manager.HaveOfficeWindow(ribbonUI.Context);
                        if (officeWindow != null)
                        {
                            pressed = officeWindow.IsCCActiveDraftingClicked;
                        }
                        break;
                }
            }
            catch (NullReferenceException nulEx)
            {
                // Only null references are caught; other exceptions from window lookup or COM
                // calls propagate to the caller.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(nulEx); //Write NullReferenceException to logger
            }
            // After a caught exception the value assigned before the failure is returned, which is
            // false unless a branch had already set it.
            return pressed;
        }
    }
}
