/*
 * Resets the ribbon toggle flags held on a window object and, when a button press is reported,
 * turns on the flags that belong to the requested document operation. One static method does this
 * in two ordered steps: first it clears most pressed and clicked flags, then a switch sets the
 * flags for a single operation. Three optional arguments let callers keep the cited-cases flag,
 * the analyze highlight group or the permanent hyperlink flag as they are during the clearing
 * step. Any exception is written to the trace log and not rethrown, so callers get no failure
 * signal.
 */
using Telbeno.Zalsatia.Common;
using System;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    internal class SetRibbonButtonClicked
    {
        /// <summary>
        /// With isClicked false the method only clears flags, which leaves every button it manages
        /// unpressed. With isClicked true the switch afterwards marks only the one operation's
        /// buttons as pressed.
        /// </summary>
        public static void SetControlClicked(bool isClicked, DocumentOperation docOperation, IOfficeWindow researcher, bool isPermaLinkClicked = false, bool isAnalyzeClicked = false, bool isCasesandLegislationClicked = false)
        {
            try
            {
                // A null window makes the whole method do nothing. No flag changes and nothing is
                // logged.
                if (researcher != null)
                {
                    // The Shepardize flags are cleared on every call, whatever the optional
                    // arguments say.
                    researcher.IsShepardized = false;
                    researcher.IsShepardPressed = false;
                    // When isCasesandLegislationClicked is true, IsCitedCasesPressed keeps
                    // whatever value it already had.
                    if (!isCasesandLegislationClicked)
                    {
                        researcher.IsCitedCasesPressed = false;
                    }

                    // When isAnalyzeClicked is true, this whole group keeps its current values,
                    // including IsBackgroundClicked. For example, isAnalyzeClicked true with
                    // Highlight_Companies leaves any earlier IsHighlightAllClicked on and adds the
                    // companies flag.
                    if (!isAnalyzeClicked)
                    {
                        researcher.IsBackgroundClicked = false;
                        researcher.IsHighlightAllClicked = false;
                        researcher.IsHighlightCompaniesClicked = false;
                        researcher.IsHighlightLegalTermsClicked = false;
                        researcher.IsLegislationtitlesClicked = false;
                        researcher.IsOrganizationsClicked = false;
                        researcher.IsLinkShepSignalsClicked = false;
                    }
                    researcher.IsHighlightLawyersClicked = false;
                    researcher.IsPrecedentsClicked = false;
                    researcher.IsDefinedTermsClicked = false;
                    researcher.IsClausesClicked = false;
                    researcher.IsLawFirmsClicked = false;
                    researcher.IsJudgesClicked = false;
                    researcher.IsCCActiveDraftingClicked = false;
                    // When isPermaLinkClicked is true, the hyperlink flag survives the clearing
                    // step. The shep-link flag below is still cleared.
                    if (!isPermaLinkClicked)
                    {
                        researcher.IsPermanentHyperlinkPressed = false;
                    }
                    researcher.IsPermanentShepLinkPressed = false;
                    researcher.IsAttorneysClicked = false;
                    researcher.IsWordRakeClicked = false;
                    researcher.IsHighlightFormsClicked = false;
                    // Only the flags for the chosen operation are set here. A DocumentOperation
                    // value with no case leaves all the cleared flags false.
                    if (isClicked)
                    {
                        switch (docOperation)
                        {
                            // Both analyze modes press the same two buttons, so the ribbon cannot
                            // tell them apart from these flags.
                            case DocumentOperation.Analyze_Strict:
                            case DocumentOperation.Analyze_Standard:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsHighlightAllClicked = true;
                                break;
                            case DocumentOperation.Highlight_Companies:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsHighlightCompaniesClicked = true;
                                break;
                            case DocumentOperation.Highlight_Lawyers:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsHighlightLawyersClicked = true;
                                break;
                            case DocumentOperation.Highlight_Terms:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsHighlightLegalTermsClicked = true;
                                break;
                            case DocumentOperation.Highlight_Signal:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsLinkShepSignalsClicked = true;
                                break;
                            case DocumentOperation.ContractClauses:
                                researcher.IsClausesClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            case DocumentOperation.DefinedTerms:
                                researcher.IsDefinedTermsClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            case DocumentOperation.PrecedentTransactions:
                                researcher.IsPrecedentsClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            case DocumentOperation.Judges:
                                researcher.IsJudgesClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            case DocumentOperation.LawFirms:
                                researcher.IsLawFirmsClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            case DocumentOperation.OrganizationTypes:
                                researcher.IsOrganizationsClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            // Plain Shepardize also turns on the signal-link and background flags.
                            case DocumentOperation.Shepardize:
                                researcher.IsShepardPressed = true;
                                researcher.IsShepardized = true;
                                researcher.IsLinkShepSignalsClicked = true;
                                researcher.IsBackgroundClicked = true;
                                break;
                            // ShepardizeWithCitedCases sets only the three Shepardize-related
                            // flags. It does not turn on background or signal links.
                            case DocumentOperation.ShepardizeWithCitedCases:
                                researcher.IsCitedCasesPressed = true;
                                researcher.IsShepardPressed = true;
                                researcher.IsShepardized = true;
                                break;
                            // The two permanent link flags are kept mutually exclusive by setting
                            // the other one false explicitly. This matters when isPermaLinkClicked
                            // kept IsPermanentHyperlinkPressed true during clearing and
                            // CreatePermanentShep is requested.
                            case DocumentOperation.CreatePermanentHyperlink:
                                researcher.IsPermanentHyperlinkPressed = true;
                                researcher.IsPermanentShepLinkPressed = false;
                                break;
                            case DocumentOperation.CreatePermanentShep:
                                researcher.IsPermanentShepLinkPressed = true;
                                researcher.IsPermanentHyperlinkPressed = false;
                                break;
                            case DocumentOperation.Highlight_Attorneys:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsAttorneysClicked = true;
                                break;
                            case DocumentOperation.Highlight_Legislations:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsLegislationtitlesClicked = true;
                                break;
                            case DocumentOperation.HighlightForms:
                                researcher.IsBackgroundClicked = true;
                                researcher.IsHighlightFormsClicked = true;
                                break;
                            // WordRake, AppendCitedDocument and CCActiveDrafting each set a single
                            // flag and leave IsBackgroundClicked false, unless isAnalyzeClicked
                            // preserved it.
                            case DocumentOperation.WordRake:
                                researcher.IsWordRakeClicked = true;
                                break;
                            // IsAppendCitedDocClicked is not among the flags this method clears. A
                            // true value set here therefore stays true across later calls to this
                            // method.
                            case DocumentOperation.AppendCitedDocument:
                                researcher.IsAppendCitedDocClicked = true;
                                break;
                            case DocumentOperation.CCActiveDrafting:
                                researcher.IsCCActiveDraftingClicked = true;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the flags can be left partly cleared
                // if an assignment throws part way through.
                Logger.AddInTrace.WriteException(ex);
            }
        }
    }
}
