using System;
using System.IO;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    // Checks that read the dictionaries Reference Broken, Abbreviation Unknown Patterns, Written Number Patterns and
    // Spelling valid, and the positions of plain text with "\r\n" or "\n" line ends, through Symenex.DocumentAnalysis.AnalysisService's TokenizeAndAnalyzeDocument.
    public class EngineEditingTests
    {
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(EngineEditingTests).Assembly.Location), "Data", "Engine");
        private static readonly Lazy<SoftResponse> Response = new Lazy<SoftResponse>(() => EngineTests.Analyze(Path.Combine(Data, "Editing", "editing.txt"), DocumentType.Openxml));

        // Paragraphs: 2 "The Supplier shall deliver Twenty copies of the SOW as set out in Error! Reference source not found.",
        // 4 "Fees are payable to Promptly Acme Holdings Inc. each month." (a dictionary adverb ends a company name).
        [Theory]
        [InlineData("Cross references not found", "Error! Reference source not found.", 2, 66)]
        [InlineData("Unknown abbreviations", "SOW", 2, 48)]
        [InlineData("Numbers in words", "Twenty", 2, 27)]
        [InlineData("Company names", "Acme Holdings Inc.", 4, 29)]
        public void DictionaryDrivenChecks_FindTheirPhrase(string group, string text, int line, int offset)
        {
            Assert.Equal(new[] { (text, line, offset) }, EngineTests.Found(Response.Value, group));
        }

        [Theory]
        [InlineData("\r\n")]
        [InlineData("\n")]
        public void PlainTextLineEnds_GiveTheSameOffsetsAsParagraphMarks(string lineEnd)
        {
            var file = Path.Combine(Path.GetTempPath(), "lineends-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(Data, "contract.txt")).Replace("\r", lineEnd));
            var r = EngineTests.Analyze(file, DocumentType.Openxml);
            Assert.Equal(new[] { ("January 15, 2020", 1, 60), ("December 31, 2021", 11, 27) }, EngineTests.Found(r, "Dates"));
        }
    }
}
