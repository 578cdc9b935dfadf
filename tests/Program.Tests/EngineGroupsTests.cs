using System;
using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Xunit;

namespace Program.Tests
{
    // Engines whose result groups (MicroEngineGroupNames) were missing: the table of authorities of the LITIGATION tile set
    // with the US state statutes, and the Oxford comma check of the CONTRACTS tile set.
    public class EngineGroupsTests
    {
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(EngineGroupsTests).Assembly.Location), "Data", "Engine", "Groups");
        private static readonly Lazy<SoftResponse> Litigation = new Lazy<SoftResponse>(() => Analyze("litigation.txt", "LITIGATION"));

        private static SoftResponse Analyze(string file, string tileSet)
        {
            return EngineTests.Analyze(Path.Combine(Data, file), DocumentType.Openxml, tileSet);
        }

        // The table of authorities engine regroups the citations and statutes in place of the finding engines' sets (each once).
        [Fact]
        public void LitigationTileSet_GivesTheTypedTableOfAuthoritiesAndTheAuthorities()
        {
            Assert.Equal(new[] { ("Table of Authorities", 1, 0) }, EngineTests.Found(Litigation.Value, "TOA typed"));
            Assert.Contains(("410 U.S. 113 (1973)", 4, 32), EngineTests.Found(Litigation.Value, "US citations"));
            Assert.Contains(("42 U.S.C. § 1983", 5, 31), EngineTests.Found(Litigation.Value, "US legislation"));
        }

        // "ORS 90.320" is matched only by the Oregon statute patterns of MicroEngineDetectUsLegislationsState.
        [Fact]
        public void StateStatute_IsListedOnceWithTheUsLegislation()
        {
            Assert.Equal(new[] { ("42 U.S.C. § 1983", 5, 31), ("ORS 90.320", 6, 21) }, EngineTests.Found(Litigation.Value, "US legislation").OrderBy(f => f.Line));
        }

        // Line 1 lists "the goods, the parts and the manuals" (no serial comma: marked after "parts"); line 2 has one.
        [Fact]
        public void ListWithoutSerialComma_IsMarkedWhereTheCommaGoes()
        {
            var r = Analyze("oxford.txt", "CONTRACTS");
            var marks = r.Lists.Where(x => x.GroupName == "Oxford comma").SelectMany(x => x.Sources).Select(s => (SequentialTokenPlus)r.GetToken(s.MarkTokenId));
            Assert.Equal(new[] { ("parts", 1, 42) }, marks.Select(t => (t.Text, t.StoryLineNumber, t.ParagraphCharacterOffset)));
        }
    }
}
