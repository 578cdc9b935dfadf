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
    // Defined terms, abbreviations and improper phrases through Symenex.DocumentAnalysis.AnalysisService's TokenizeAndAnalyzeDocument with the DEFAULT profile.
    public class EngineTermsTests
    {
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(EngineTermsTests).Assembly.Location), "Data", "Engine", "Terms");
        private static List<(string Text, int Line, int Offset)> Found(SoftResponse r, string group) => EngineTests.Found(r, group);

        [Theory]
        [InlineData("contract.xml", DocumentType.Xml)]
        [InlineData("contract.docx", DocumentType.Document)]
        [InlineData("contract.txt", DocumentType.Openxml)]
        public void TokenizeAndAnalyzeDocument_FindsTermsAbbreviationsAndImproperPhrases(string file, DocumentType type)
        {
            var r = EngineTests.Analyze(Path.Combine(Data, file), type);

            // "Fee" means ... (paragraph 8) is defined; its use in paragraph 7 comes first.
            Assert.Contains(("Fee", 8, 5), Found(r, "Defined in the text"));
            Assert.Contains(("Services", 3, 5), Found(r, "Defined in the text"));
            Assert.Equal(new[] { ("Fee", 8, 5), ("Fee", 7, 23) }, Found(r, "Used before defined").Where(f => f.Text == "Fee"));
            Assert.Equal(new[] { ("Confidential Information", 4, 5) }, Found(r, "Defined but not used"));
            Assert.DoesNotContain(Found(r, "Used but not defined"), f => f.Text == "Fee" || f.Text == "Confidential Information");
            // (the "Supplier") and a plain ("Acme") in paragraph 1 define their terms (the DEFAULT profile's formats).
            Assert.Contains(("Supplier", 1, 167), Found(r, "Defined in the text"));
            Assert.Contains(("Acme", 1, 130), Found(r, "Defined in the text"));
            Assert.DoesNotContain(Found(r, "Used but not defined"), f => f.Text == "Supplier");

            // Federal Trade Commission (FTC), then FTC used again.
            Assert.Equal(new[] { ("(FTC) Federal Trade Commission", 9, 72), ("(FTC) Federal Trade Commission", 9, 112) }, Found(r, "Abbreviations in the body"));

            // "best efforts" is flagged with the group's proper phrase as the suggestion.
            var improper = Found(r, "Phrases to replace");
            Assert.Equal(new[] { (9, 27) }, improper.Select(f => (f.Line, f.Offset)));
            Assert.Contains("reasonable efforts", improper[0].Text);
        }

        // "Federal Trade Commission (FTC)" written out again: its usage instance carries a fix markup for each form the add-in asks for.
        [Fact]
        public void TokenizeAndAnalyzeDocument_RepeatedDefinitionHasAMarkupPerForm()
        {
            var r = EngineTests.Analyze(Path.Combine(Data, "usage.txt"), DocumentType.Openxml);
            var usage = r.Lists.Concat(r.Issues).Where(x => x.GroupName == "Abbreviations in the body").SelectMany(x => x.Sources)
                .Single(s => s.Type == (int)AbbreviationResultType.UsageInstance);
            var forms = new[] { AbbreviationResultType.Abbreviation, AbbreviationResultType.Description, AbbreviationResultType.Definition };
            Assert.Equal(forms.Select(f => (int)f).OrderBy(k => k), usage.FixMarkups.Keys.OrderBy(k => k));
            Assert.Equal(3, usage.FixMarkups.Values.Distinct().Count());
        }
    }
}
