/*
 * Computes a life-sciences risk tile's donut percentage from the error count relative to the first
 * document's token count, and fills the tile's category list with an error entry and a filtered
 * entry.
 */
using System;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    public class LifeSciencesRiskAssessmentTileViewModel : RiskAssessmentTileViewModel
    {
        public LifeSciencesRiskAssessmentTileViewModel(TileDashboardViewModel dashboard, MicroEngineTile tile, Response response)
            : base(dashboard, tile, response)
        {
        }

        protected override int CalculateDonutValue()
        {
            double allTokensCount = Response.Documents[0].AllTokensCount;

            // Guards the division below, so a document with no tokens shows 0.
            if (allTokensCount <= 0)
                return 0;

            double warnings = CountErrors;

            // Errors per 300 tokens, capped at 100 and raised to at least 1 when any error exists;
            // e.g. 2 errors in 3000 tokens gives 2/10 = 0.2, so 20.
            return (int)(Math.Max(Math.Min(warnings / (allTokensCount / 300d), 1d), warnings > 0 ? 0.01 : 0d) * 100d);
        }

        protected override void CreateCategoriesToDisplay()
        {
            var errorTitle = CountErrors == 1
                ? Resources.RiskAssessmentTileOneErrorTitle
                : Resources.RiskAssessmentTileManyErrorsTitle;
            var filteredTitle = Resources.RiskAssessmentTileFilteredTitle;

            var errorCategory = new RiskAssestmentTileCategoryViewModel(errorTitle, CountErrors, "CommonIconErrorStyle");
            var filteredCategory = new RiskAssestmentTileCategoryViewModel(
                filteredTitle, CountFiltered, "RiskAssessmentIconFilterStyle");

            // Clearing first keeps repeated calls from duplicating the two categories.
            this.Categories.Clear();
            this.Categories.Add(errorCategory);
            this.Categories.Add(filteredCategory);
        }
    }
}
