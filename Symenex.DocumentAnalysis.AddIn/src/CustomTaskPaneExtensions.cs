/*
 * Extension methods let callers drive the analysis UI hosted in a Word custom task pane without
 * reaching its view model themselves. Each method first resolves the pane's TaskPaneViewModel
 * through GetViewModel, then forwards the call to it. When the pane's control is not a
 * FormsHostControl, or carries no view model, commands do nothing and the boolean queries report
 * false. RunPartialAnalysis is the one method that does extra work: it records a usage event
 * before forwarding.
 */
using System.Collections.Generic;
using Microsoft.Office.Tools;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;

namespace Symenex.DocumentAnalysis.AddIn
{
    internal static class CustomTaskPaneExtensions
    {
        /// <summary>
        /// A full-document scan; tileId and actionAfterAnalysis default to null and are handed to
        /// the view model unchanged.
        /// </summary>
        internal static void RunAnalysis(this CustomTaskPane taskPane, string tileId = null, System.Action<bool> actionAfterAnalysis = null)
        {
            var viewModel = taskPane.GetViewModel();

            viewModel?.RunAnalysis(
                AnalysisDocumentScope.Full,
                tileId,
                actionAfterAnalysis);
        }

        internal static void RunPartialAnalysis(this CustomTaskPane taskPane, string tileId, System.Action<bool> actionAfterAnalysis = null)
        {
            // The tile id is logged under the key "Tile Id". The event is recorded even when no
            // view model is found and the scan never starts.
            var transaction = new Dictionary<string, string>
            {
                { "Tile Id", tileId },
            };

            AddinLogger.Instance.RecordEvent("Partial Scan Run", transaction, null);

            var viewModel = taskPane.GetViewModel();

            viewModel?.RunAnalysis(
                AnalysisDocumentScope.Partial,
                tileId,
                actionAfterAnalysis);
        }

        internal static void RunAnalysisAndShowDashboard(this CustomTaskPane taskPane)
        {
            var viewModel = taskPane.GetViewModel();

            viewModel?.RunAnalysisAndShowDashboard();
        }

        internal static void RefreshResults(this CustomTaskPane taskPane, System.Action<bool> actionAfterAnalysis = null)
        {
            var viewModel = taskPane.GetViewModel();

            viewModel?.RefreshResults(AnalysisInitiatingAction.Refresh, actionAfterAnalysis);
        }

        internal static void ShowDashboard(this CustomTaskPane taskPane)
        {
            var viewModel = taskPane.GetViewModel();

            viewModel?.ShowDashboard(true);
        }

        internal static void OpenTile(this CustomTaskPane taskPane, string tileId)
        {
            var viewModel = taskPane.GetViewModel();

            viewModel?.OpenTile(tileId);
        }

        internal static TaskPaneViewModel GetViewModel(this CustomTaskPane taskPane)
        {
            // The as-cast yields null for any other control type, and ?. then yields null as well;
            // this is the one null source that the other methods guard with ?. and ?? false.
            return (taskPane.Control as FormsHostControl)?.ViewModel;
        }

        internal static bool IsAnalysing(this CustomTaskPane taskPane)
        {
            var viewModel = taskPane.GetViewModel();

            // A pane whose view model can't be reached reads as not analysing; the boolean queries
            // below use the same default.
            return viewModel?.IsAnalysing() ?? false;
        }
        internal static bool IsAnalysingPartial(this CustomTaskPane taskPane)
        {
            var viewModel = taskPane.GetViewModel();

            return viewModel?.IsAnalysingPartial() ?? false;
        }

        internal static bool CanDoPartialScan(this CustomTaskPane taskPane)
        {
            var viewModel = taskPane.GetViewModel();

            return viewModel?.CanDoPartialScan() ?? false;
        }

        internal static void ReloadStickySettings(this CustomTaskPane taskPane)
        {
            var viewModel = taskPane.GetViewModel();

            viewModel?.ReloadStickySettings();
        }

        internal static bool LastAnalysisWasPartial(this CustomTaskPane taskPane)
        {
            return taskPane.GetViewModel()?.LastAnalysisWasPartial ?? false;
        }

        internal static bool LastAnalysisWasDashboard(this CustomTaskPane taskPane)
        {
            return taskPane.GetViewModel()?.LastAnalysisWasDashboard ?? false;
        }
    }
}
