using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisService;
using Symenex.DocumentAnalysis.Core;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Implementations;
using Xunit;

namespace Program.Tests
{
    // Currency, US addresses, names, written-number mismatches and editing mistakes through Symenex.DocumentAnalysis.AnalysisService's TokenizeAndAnalyzeDocument on Word XML.
    public class EngineEntitiesTests
    {
        private static readonly Lazy<SoftResponse> Response = new Lazy<SoftResponse>(() => EngineTests.Analyze(
            Path.Combine(Path.GetDirectoryName(typeof(EngineEntitiesTests).Assembly.Location), "Data", "Engine", "Entities", "entities.xml"), DocumentType.Xml));

        // Paragraphs (0-based): 1 "...between Acme Widgets, Inc. and John Smith.", 2 "...pay five thousand dollars ($5,000.00)...",
        // 3 "The deposit is USD 1,000 ... supply ten (11) copies.", 4 "Notices go to 123 Main Street, Springfield, IL 62701.",
        // 5 "The the Seller shall deliver the goods  to the Buyer ."
        [Theory]
        [InlineData("Currency", "$5,000.00@2:43|USD 1,000@3:15|five thousand dollars@2:20")]
        [InlineData("US addresses", "123 Main Street, Springfield, IL 62701@4:14")]
        [InlineData("Names of people", "John Smith@1:61")]
        [InlineData("Company names", "Acme Widgets, Inc.@1:38")]
        [InlineData("Written numbers", "11@3:58")]
        [InlineData("Repeated words", "the@5:4")]
        [InlineData("Incorrect spacing", "goods@5:33|Buyer@5:47")]
        public void TokenizeAndAnalyzeDocument_ShowsEachEntityInItsGroupWithItsPosition(string group, string expected)
        {
            var r = Response.Value;
            var found = (r.Lists ?? new List<MicroEngineResult>()).Concat(r.Issues ?? new List<MicroEngineResult>()).Where(x => x.GroupName == group)
                .SelectMany(x => x.Sources.Select(s => (Symenex.DocumentAnalysis.Core.Common.Plus.SequentialTokenPlus)r.GetToken(s.TokenIds[0]))
                .Select(t => x.Title + "@" + t.StoryLineNumber + ":" + t.ParagraphCharacterOffset));
            Assert.Equal(expected.Split('|').OrderBy(s => s), found.OrderBy(s => s));
        }

        // "ten (11)" is on the editing mistakes tile: a group of the TEM tile has its group and engine (what the add-in's results view matches).
        [Fact]
        public void WrittenNumberMismatch_IsOnTheEditingMistakesTile()
        {
            var mismatch = Response.Value.Lists.Single(x => x.GroupName == "Written numbers");
            Assert.Contains(Response.Value.Tiles.Single(t => t.TileAbbreviation == "TEM").Groups, g => g.GroupName == mismatch.GroupName && g.EngineName == mismatch.EngineName);
        }

        // A comma after a phone number is only an optional lead-in to "ext": a word after it and the next number are no extension.
        [Fact]
        public void PhoneNumberAfterCommaAndWord_IsNotTakenAsAnExtension()
        {
            var file = Path.Combine(Path.GetTempPath(), "phones-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "Call 212-555-0100, or 212-555-0199 today.\r");
            var r = EngineTests.Analyze(file, DocumentType.Openxml);
            Assert.Equal(new[] { ("212-555-0100", 0, 5), ("212-555-0199", 0, 22) }, EngineTests.Found(r, "Phone numbers").OrderBy(f => f.Offset));
        }
    }
}
