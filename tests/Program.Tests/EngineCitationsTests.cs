using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.WarmUp;
using Xunit;

namespace Program.Tests
{
    // US case citations and US statutes (Symenex.DocumentAnalysis.Core MicroEngineDetectUsCitations, MicroEngineDetectUs(Extended)Legislations with the
    // US citation / legislation pattern files of Symenex.NaturalLanguageProcessor) through Symenex.DocumentAnalysis.AnalysisService's service on a Word XML document.
    public class EngineCitationsTests
    {
        [Fact]
        public void UsCaseCitationAndStatutes_LandInTheirTilesWithPositions()
        {
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineCitationsTests).Assembly.Location), "Data", "Engine", "Citations", "citations.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("410 U.S. 113, 120 (1973)", 1, 32) }, EngineTests.Found(r, "US citations"));
            Assert.Equal(new[] { ("42 U.S.C. § 1983", 2, 31), ("28 U.S.C. §§ 1331-1332", 2, 52) }, EngineTests.Found(r, "US legislation"));
        }

        // Reporters other than "U.S." are tagged by MicroEngineDetectReporter (EXE_MAPS) before the citation patterns run.
        [Fact]
        public void FederalAndStateReporterCitations_LandInTheUsCitationsTile()
        {
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineCitationsTests).Assembly.Location), "Data", "Engine", "Citations", "reporters.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("123 F.3d 456 (9th Cir. 1997)", 1, 36), ("98 S. Ct. 123 (1978)", 2, 25), ("410 U.S. 113 (1973)", 2, 60),
                ("150 F. Supp. 2d 100 (D. Mass. 2001)", 3, 44), ("45 Cal. 4th 123 (2008)", 4, 39) }, EngineTests.Found(r, "US citations").OrderBy(f => f.Line).ThenBy(f => f.Offset));
        }

        // The docket number is marked by MicroEngineDetectNameOfTheCase with the docket number patterns.
        [Fact]
        public void DocketNumberCitation_LandsInTheUsCitationsTile()
        {
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineCitationsTests).Assembly.Location), "Data", "Engine", "Citations", "docket.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("No. 96-1234 (9th Cir. 1997)", 1, 42) }, EngineTests.Found(r, "US citations"));
        }

        // The table of authorities engine also finishes a document that no TA code engine looked at (its TA code lists are null).
        [Fact]
        public void TypedToa_FinishesADocumentWithoutTaCodeResults()
        {
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineCitationsTests).Assembly.Location), "Data", "Engine", "Citations", "citations.xml"), DocumentType.Xml);
            new Symenex.DocumentAnalysis.Core.TypedToa.MicroEngineTypedToa().Think(r, new TokenizeAndAnalyzeDocumentRequest().GetPreferencesPlus());
            Assert.Equal(new[] { ("410 U.S. 113, 120 (1973)", 1, 32) }, EngineTests.Found(r, "US citations"));
        }
    }
}
