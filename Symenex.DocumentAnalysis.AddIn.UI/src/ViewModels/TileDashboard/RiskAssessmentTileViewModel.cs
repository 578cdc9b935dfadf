/*
 * Drives the risk-assessment tile: UpdateTileInfo counts the open issues in the attached results
 * pane, rebuilds three display categories from those counts and turns them into a 0 to 100 gauge
 * value with a brush name and tooltip. The counts live in protected fields shared by
 * CalculateIssues, CreateCategoriesToDisplay and CalculateDonutValue. The order inside
 * UpdateTileInfo therefore matters, because the last two read the counts the first one just wrote.
 * Subclasses can override the category list and the gauge formula, and OpenAboutDialogCommand
 * shows an about dialog built from the current configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard {
    public class RiskAssessmentTileViewModel : TileViewModel {
        /// <summary>
        /// Analysis response whose first document supplies the token count used by the gauge.
        /// </summary>
        protected readonly Response Response;

        /// <summary>
        /// Counts written by CalculateIssues; they keep their previous values when there is no
        /// results pane.
        /// </summary>
        protected int CountErrors;
        protected int CountFlags;
        protected int CountFiltered;
        private string _donutColorName;
        private string _donutTooltip;
        private int _donutValue;

        public RiskAssessmentTileViewModel(TileDashboardViewModel dashboard, MicroEngineTile tile, Response response) : base(dashboard, tile) {
            Response = response;
            Categories = new ObservableCollection<RiskAssestmentTileCategoryViewModel>();
            OpenAboutDialogCommand = new DelegateCommand(OpenAboutDialog);
        }

        public ICommand OpenAboutDialogCommand { get; private set; }

        public string AboutToolTip {
            get {
                var result = string.Empty;
                // Products other than the three listed get an empty tooltip.
                switch (Product) {
                    case SymenexProduct.DXCC:
                        result = Resources.ContractCompanionAboutTooltip;
                        break;
                    case SymenexProduct.DXLC:
                        result = Resources.LitigationCompanionAboutTooltip;
                        break;
                    case SymenexProduct.DXTLS:
                        result = Resources.DocXToolsForLifeSciencesAboutTooltip;
                        break;
                }

                return result;
            }
        }

        public int DonutValue {
            get => _donutValue;
            set {
                if (value == _donutValue) {
                    return;
                }

                _donutValue = value;
                OnPropertyChanged(nameof(DonutValue));
            }
        }

        public string DonutToolTip {
            get => _donutTooltip;
            set {
                if (value == _donutTooltip) {
                    return;
                }

                _donutTooltip = value;
                OnPropertyChanged(nameof(DonutToolTip));
            }
        }

        public string DonutColorName {
            get => _donutColorName;
            set {
                if (value == _donutColorName) {
                    return;
                }

                _donutColorName = value;
                OnPropertyChanged(nameof(DonutColorName));
            }
        }

        public string ProductName => Configuration.Product.ToString();

        public ObservableCollection<RiskAssestmentTileCategoryViewModel> Categories { get; set; }

        private void OpenAboutDialog() {
            var dialog = DialogHelper.GetAboutDialogViewModel(Configuration);

            DialogService.Instance.ShowDialog(dialog);
        }

        /// <summary>
        /// Run this after the results pane is set and whenever its items change, since every value
        /// shown here is recomputed from the pane.
        /// </summary>
        public void UpdateTileInfo() {
            CalculateIssues();
            CreateCategoriesToDisplay();
            DonutValue = CalculateDonutValue();
            DonutToolTip = string.Empty;
            DonutColorName = "BrushRiskAssessmentGageColorBelow34";

            DonutToolTip = Resources.RiskAssessmentGageToolTipNoIssues;

            // Bands by value: 65 to 100 uses the red brush and tooltip, and 35 to 64 uses orange.
            // 1 to 34 keeps the below-34 brush with the yellow tooltip, and 0 keeps that brush
            // with the no-issues tooltip.
            if (DonutValue > 64) {
                DonutColorName = "BrushRiskAssessmentGageColorAbove65";
                DonutToolTip = Resources.RiskAssessmentGageToolTipRed;

            } else if (DonutValue > 34) {
                DonutColorName = "BrushRiskAssessmentGageColorAbove35Below64";
                DonutToolTip = Resources.RiskAssessmentGageToolTipOrange;

            } else if (DonutValue > 0) {
                DonutToolTip = Resources.RiskAssessmentGageToolTipYellow;
            }
        }

        /// <summary>
        /// This simply tries to capture the side effects of the original algorithm, but it isn't
        /// entirely perfect and could be changed.  Think carefully, however, about explaining it
        /// because someone could question it... I'm not sure it can be simplified.  Maybe try to make it
        /// into something more elegant before continuing to change it? (Although, like other things in this
        /// client, that same someone may also more easily question anything moved from one file to another.)
        /// </summary>
        protected virtual int CalculateDonutValue() {
            // Needs at least one document in the response; with zero tokens the gauge is 0
            // whatever the counts.
            double docTokenCount = Response.Documents[0].AllTokensCount;

            if (docTokenCount > 0) {
                var flagcount = CountFlags + CountErrors;
                // Issues per fifty tokens, capped at 1 and raised to 0.01 when there is any issue,
                // so a single issue never shows as zero. For example, 5 issues in 1000 tokens
                // gives 5 / 20 = 0.25, or 25. One issue in 10000 tokens gives 0.005, raised to
                // 0.01, or 1. Thirty issues in 1000 tokens gives 1.5, capped to 100.
                var division = flagcount / (docTokenCount / 50);
                var maxed = Math.Max(Math.Min(division, 1), flagcount > 0 ? .01 : 0);
                return (int)(maxed * 100);
            }

            return 0;
        }

        private void CalculateIssues() {
            if (ResultsPane != null) {
                CountFlags = 0;
                CountErrors = 0;
                CountFiltered = 0;

                // Hidden and fixed items are not counted at all. The filter panel of the
                // ResultsViewModel holding each item decides whether it counts as an issue or as
                // filtered, and a flagged item with error severity adds to both the flag and error
                // counts.
                foreach (ItemViewModel item in ResultsPane.ItemsView.SourceCollection) {
                    if (!item.IsHidden && !item.IsFixed) {
                        if (((ResultsViewModel)item.ItemContainer).FilterPanel.Accept(item)) {
                            if (item.IsFlagged) {
                                CountFlags++;
                            }

                            if (item.Severity == Severity.ERROR) {
                                CountErrors++;
                            }
                        } else {
                            CountFiltered++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Titles switch to the singular form only for a count of exactly one; zero uses the plural
        /// form.
        /// </summary>
        protected virtual void CreateCategoriesToDisplay() {
            var flagTitle = CountFlags == 1 ?
                                  Resources.RiskAssessmentTileOneFlagTitle :
                                  Resources.RiskAssessmentTileManyFlagsTitle;
            var errorTitle = CountErrors == 1 ?
                                   Resources.RiskAssessmentTileOneErrorTitle :
                                   Resources.RiskAssessmentTileManyErrorsTitle;
            var filteredTitle = Resources.RiskAssessmentTileFilteredTitle;

            RiskAssestmentTileCategoryViewModel flagCategory = new RiskAssestmentTileCategoryViewModel(flagTitle, CountFlags, "CommonIconFlagStyle");
            RiskAssestmentTileCategoryViewModel errorCategory = new RiskAssestmentTileCategoryViewModel(errorTitle, CountErrors, "CommonIconErrorStyle");
            RiskAssestmentTileCategoryViewModel filteredCategory = new RiskAssestmentTileCategoryViewModel(filteredTitle, CountFiltered, "RiskAssessmentIconFilterStyle");

            // Clearing first keeps the collection at exactly three entries, in flag, error,
            // filtered order, across repeated updates.
            Categories.Clear();
            Categories.Add(flagCategory);
            Categories.Add(errorCategory);
            Categories.Add(filteredCategory);
        }
    }
}
