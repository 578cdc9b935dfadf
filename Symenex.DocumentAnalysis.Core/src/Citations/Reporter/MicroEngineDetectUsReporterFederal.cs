/*
 * Plugs the federal reporter matcher and the "UsCitationFederalReporter" category into the shared
 * reporter flow of MicroEngineDetectUsReporterBase.
 */
namespace Symenex.DocumentAnalysis.Core.Citations.Reporter
{
    using System.Collections.Generic;

    internal class MicroEngineDetectUsReporterFederal : MicroEngineDetectUsReporterBase
    {
        private static readonly string ReporterCategory = "UsCitationFederalReporter";

        /// <summary>
        /// Both sets carry ReporterCategory, so edition and page tokens also gain the federal
        /// reporter category.
        /// </summary>
        private static readonly HashSet<string> ReporterEdition = new HashSet<string> { "UsCitationReporterEdition", ReporterCategory };

        private static readonly HashSet<string> ReporterPage = new HashSet<string> { "UsCitationReporterPage", ReporterCategory };

        /// <summary>
        /// A new matcher is created on each call, once per processed document.
        /// </summary>
        protected override MatcherBase GetMatcher()
        {
            return new DetectUsFederalReporterMatcher();
        }

        protected override HashSet<string> GetReporterEditionCategories()
        {
            return ReporterEdition;
        }

        protected override HashSet<string> GetReporterPageCategories()
        {
            return ReporterPage;
        }

        protected override string GetReporterCategory()
        {
            return ReporterCategory;
        }
    }
}
