/*
 * Undoes the analysis, permalink, cited-doc and appended-link changes the office window made to a
 * Word document, and puts the user's selection back afterwards. Under the LAR and LGN adaptations,
 * results whose window flags are set are kept; under every other adaptation all of them are
 * undone. The order is: save the selection, read the flags, show a wait cursor, undo through the
 * window's Notifier and reset labels, invalidate the ribbon, restore the selection, and restore
 * the normal cursor.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    public class UndoAnalysis
    {
        public static void Execute(Document document, IRibbonUI ribbon, bool undoPermaLinks = true, bool undoAnalyze = true, bool undoCasesandLegislation = true)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            Word.Range range = null;
            // The selection range is saved first because the undo calls below may move it.
            if (document.Application.Selection != null)
            {
                range = document.Application.Selection.Range;
            }
            // A document with no registered window skips every undo step, but the selection is
            // still restored.
            IOfficeWindow officeWindow = OfficeWindowManager.Current.GetOfficeWindow(document.ActiveWindow);
            if (officeWindow != null)
            {
                bool isPxWindowPermaLinkCreated = false;
                bool isPxWindowAnalyzed = false;
                bool isPxWindowCasesandLegislation = false;
                // The keep-flags can only become true under these two adaptations. For example,
                // under LAR with IsPermanentHyperlinkPressed set, the permalinks and
                // LinktoCiteLabel are left in place.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AdaptationLAR) ||
                    TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AdaptationLGN))
                {
                    if (officeWindow.IsPermanentHyperlinkPressed == true)
                    {
                        isPxWindowPermaLinkCreated = true;
                    }
                    if (officeWindow.IsAnalyzed == true || officeWindow.IsLinkShepSignalsClicked == true) //31.10.2018 ShepSignal
                    {
                        isPxWindowAnalyzed = true;
                    }
                    if (officeWindow.IsCitedCasesPressed == true)
                    {
                        isPxWindowCasesandLegislation = true;
                    }
                }

                officeWindow.ShowWaitCursor();
                officeWindow.AnalyzeLabel = string.Empty;

                if (isPxWindowPermaLinkCreated == false)
                {
                    officeWindow.LinktoCiteLabel = string.Empty;
                }
                if (isPxWindowAnalyzed == false)
                {
                    officeWindow.AnalyzeButtonLabel = string.Empty;
                }

                if (officeWindow.IsCCActiveDraftingClicked == true)
                {
                    officeWindow.Notifier.UndoShowActiveDraftingCC();
                    officeWindow.IsCCActiveDraftingClicked = false;
                }

                // Invalidated both before and after the undo so the background buttons re-query
                // their state at each stage.
                InvalidateRibbonButtons.InvalidateBackgroundButtons(ribbon);
                // Passes the three keep-flags so the clicked-state reset can spare the kept
                // results.
                SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.UndoAll, officeWindow, isPxWindowPermaLinkCreated, isPxWindowAnalyzed, isPxWindowCasesandLegislation);
                if (isPxWindowCasesandLegislation == false)
                {
                    officeWindow.Notifier.UndoShowCitedCases();                        
                    officeWindow.CasesandLegislationButtonLabel = "Cases and Legislation";
                    officeWindow.GetCitedDocButtonLabel = "Get Cited Docs";
                }
                if (isPxWindowPermaLinkCreated == false)
                {
                    officeWindow.Notifier.UndoPermanentHyperlink(null, null);
                    officeWindow.LinktoCiteButtonLabel = "Link to Cites";
                    officeWindow.PermaLinkButtonLabel = "Create Permalinks";
                }
                // Analysis is undone only when neither analysis nor cited cases are being kept,
                // because the cited-docs results depend on it.
                if (isPxWindowAnalyzed == false && isPxWindowCasesandLegislation ==false)
                {
                    officeWindow.Notifier.UndoAnalyze();
                    officeWindow.Notifier.UndoAnalyzeEntities();  //12.3.3 Show Analyzed Entities
                    officeWindow.AnalyzeButtonLabel = "Analyse";
                    officeWindow.AnalyzeLabel = string.Empty;
                }
                // Appended cited links are undone every time, whatever the keep-flags say.
                officeWindow.Notifier.UndoAppendCitedLinks();  //16.4 Redesign Alpha ROBP Change
                InvalidateRibbonButtons.InvalidateBackgroundButtons(ribbon);
            }
            if (range != null)
            {
                // The selection is restored by its saved start and end offsets.
                document.Application.Selection.SetRange(range.Start, range.End);
            }
            if (officeWindow != null)
            {
                officeWindow.ShowNormalCursor();
            }
        }
    }
}
