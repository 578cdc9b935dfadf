/*
 * Builds the four progress steps shown while an analysis runs, each with a title and a short title
 * from resources and a number that rises 10, 60, 90, 100 in step order. Steps holds the same four
 * objects in that order, so a change made through a named step property is also seen through the
 * list. ProductName and EnableWhiteLabel pass values through from Configuration.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class LoaderViewModel : BaseViewModel
    {
        public LoaderViewModel()
        {
            StepCollectingData = new LoaderStepViewModel(Resources.LoaderStepCollectingDataTitle, Resources.LoaderStepCollectingDataShortTitle, 10);
            StepExaminingDocument = new LoaderStepViewModel(Resources.LoaderStepExaminingDocumentTitle, Resources.LoaderStepExaminingDocumentShortTitle, 60);
            StepAssessingDocumentRisk = new LoaderStepViewModel(Resources.LoaderStepAssessingDocumentRiskTitle, Resources.LoaderStepAssessingDocumentRiskShortTitle, 90);
            StepRenderingResults = new LoaderStepViewModel(Resources.LoaderStepRenderingResultsTitle, Resources.LoaderStepRenderingResultsShortTitle, 100);

            Steps = new List<LoaderStepViewModel> { StepCollectingData, StepExaminingDocument, StepAssessingDocumentRisk, StepRenderingResults };
        }

        #region Properties
        public List<LoaderStepViewModel> Steps { get; set; }
        public LoaderStepViewModel StepAssessingDocumentRisk { get; set; }
        public LoaderStepViewModel StepCollectingData { get; set; }
        public LoaderStepViewModel StepExaminingDocument { get; set; }
        public LoaderStepViewModel StepRenderingResults { get; set; }
        public string ProductName => Configuration.Product.ToString();
        public bool EnableWhiteLabel => Configuration.EnableWhiteLabel;
        #endregion
    }
}
