/*
 * Forces the Word ribbon to refresh a fixed set of controls, so Office calls their callbacks
 * again, such as those that decide enabled state or labels, the next time the controls are shown.
 */
using Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    /// <summary>
    /// class  to invalidate ribbon buttons methods.
    /// </summary>
    public class InvalidateRibbonButtons
    {
        /// <summary>
        /// Reset the background ribbon buttons.
        /// </summary>
        public static void InvalidateBackgroundButtons(IRibbonUI m_ribbon)
        {
            // A null ribbon makes the call do nothing, so callers need not check it first.
            if (m_ribbon != null)
            {
                // Each ID must match a control ID in the ribbon definition. Twenty-four controls
                // are refreshed here, and a new control whose state depends on the same conditions
                // has to be added to this list to be refreshed too.
                m_ribbon.InvalidateControl("btnAnalyze");
                m_ribbon.InvalidateControl("btnFindAll");
                m_ribbon.InvalidateControl("btnLawyers");
                m_ribbon.InvalidateControl("btnLegalTerms");
                m_ribbon.InvalidateControl("btnLinkShepSignals");
                m_ribbon.InvalidateControl("btnDefinedTerms");
                m_ribbon.InvalidateControl("btnPrecedents");
                m_ribbon.InvalidateControl("btnClauses");
                m_ribbon.InvalidateControl("btnJudges");
                m_ribbon.InvalidateControl("btnOrganizations");
                m_ribbon.InvalidateControl("btnCompanies");
                m_ribbon.InvalidateControl("btnAttorneys");
                m_ribbon.InvalidateControl("btnLawfirms");
                m_ribbon.InvalidateControl("menuOrginalDocument");
                m_ribbon.InvalidateControl("btnLegislationtitles");
                m_ribbon.InvalidateControl("btnShowCitedCasesForNonDT");
                m_ribbon.InvalidateControl("btnShowCitedCases");
                m_ribbon.InvalidateControl("btnPermanentHyperlink");
                m_ribbon.InvalidateControl("btnShepPermanentHyperlink");
                m_ribbon.InvalidateControl("btnLinktoCite");
                m_ribbon.InvalidateControl("button_ActiveDrafting");
                m_ribbon.InvalidateControl("btnForms");
                m_ribbon.InvalidateControl("btnWordRake");
                m_ribbon.InvalidateControl("btnAppendCitedDocs");
            }
        }
    }
}
