using System.IO;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    // UK, Australian, Canadian and New Zealand addresses, case citations and legislation (Symenex.DocumentAnalysis.Core's address, citation and
    // legislation engines with the jurisdictions' pattern files of Symenex.NaturalLanguageProcessor) through Symenex.DocumentAnalysis.AnalysisService's service on Word XML documents.
    public class EngineJurisdictionsTests
    {
        private static string Doc(string name) =>
            Path.Combine(Path.GetDirectoryName(typeof(EngineJurisdictionsTests).Assembly.Location), "Data", "Engine", "Jurisdictions", name);

        [Fact]
        public void Addresses_LandInTheirJurisdictionsTilesWithPositions()
        {
            var r = EngineTests.Analyze(Doc("addresses.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("10 Downing Street, London SW1A 2AA", 1, 30) }, EngineTests.Found(r, "UK addresses"));
            Assert.Equal(new[] { ("Level 5, 1 Martin Place, Sydney NSW 2000", 2, 28) }, EngineTests.Found(r, "Australian addresses"));
            Assert.Equal(new[] { ("100 King Street West, Toronto, ON M5V 1J2", 3, 27) }, EngineTests.Found(r, "Canadian addresses"));
            Assert.Equal(new[] { ("1 Queen Street, Auckland 1010", 4, 31) }, EngineTests.Found(r, "New Zealand addresses"));
        }

        // The extended legislation engines share one pattern list: each jurisdiction keeps its own statutes (the US one stays US).
        [Fact]
        public void CitationsAndLegislation_LandInTheirJurisdictionsTilesWithPositions()
        {
            var r = EngineTests.Analyze(Doc("citations.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("[1932] AC 562", 1, 36), ("[2010] UKSC 5", 1, 18) }, EngineTests.Found(r, "UK citations"));
            Assert.Equal(new[] { ("section 994 of the Companies Act 2006", 1, 56) }, EngineTests.Found(r, "UK legislation"));
            Assert.Equal(new[] { ("(1990) 170 CLR 1", 2, 17) }, EngineTests.Found(r, "Australian citations"));
            Assert.Equal(new[] { ("Corporations Act 2001 (Cth)", 2, 44) }, EngineTests.Found(r, "Australian legislation"));
            Assert.Equal(new[] { ("2016 SCC 27", 3, 14) }, EngineTests.Found(r, "Canadian citations"));
            Assert.Equal(new[] { ("Canada Business Corporations Act", 3, 36) }, EngineTests.Found(r, "Canadian legislation"));
            Assert.Equal(new[] { ("[2008] 2 NZLR 1", 4, 19) }, EngineTests.Found(r, "New Zealand citations"));
            Assert.Equal(new[] { ("s 131 of the Companies Act 1993", 4, 41) }, EngineTests.Found(r, "New Zealand legislation"));
            Assert.Equal(new[] { ("42 U.S.C. § 1983", 5, 31) }, EngineTests.Found(r, "US legislation"));
        }
    }
}
