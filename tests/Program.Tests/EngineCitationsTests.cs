using System.IO;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    // US case citations and US statutes (016 MicroEngineDetectUsCitations, MicroEngineDetectUs(Extended)Legislations with the
    // US citation / legislation pattern files of 010) through 024's service on a Word XML document.
    public class EngineCitationsTests
    {
        [Fact]
        public void UsCaseCitationAndStatutes_LandInTheirTilesWithPositions()
        {
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineCitationsTests).Assembly.Location), "Data", "Engine", "Citations", "citations.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("410 U.S. 113, 120 (1973)", 1, 32) }, EngineTests.Found(r, "US citations"));
            Assert.Equal(new[] { ("42 U.S.C. § 1983", 2, 31), ("28 U.S.C. §§ 1331-1332", 2, 52) }, EngineTests.Found(r, "US legislation"));
        }
    }
}
