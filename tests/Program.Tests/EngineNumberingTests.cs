using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    // Numbered subsections ("1.1") and their cross references, and numbering gaps, through 024's service on a text
    // document whose paragraphs end in "." right before the next section number.
    public class EngineNumberingTests
    {
        private static readonly SoftResponse Result = EngineTests.Analyze(
            Path.Combine(Path.GetDirectoryName(typeof(EngineNumberingTests).Assembly.Location), "Data", "Engine", "Numbering", "numbering.txt"), DocumentType.Openxml);

        [Fact]
        public void DottedSubsections_AreCrossReferenceTargets_WhateverThePreviousParagraphEndsWith()
        {
            var found = EngineTests.Found(Result, "Cross references");
            Assert.Contains(("1.1   Services", 2, 0), found); // after "1. Scope"
            Assert.Contains(("1.1   Services", 5, 19), found); // "Section 1.1"
            Assert.Contains(("1.2   Fees", 4, 0), found);      // after "... Section 1.2."
            Assert.Contains(("1.2   Fees", 3, 24), found);
            Assert.Equal(new[] { ("Section 3", 5, 35) }, EngineTests.Found(Result, "Cross references not found"));
        }

        [Fact]
        public void AGapInTheNumbers_IsASkippedNumber()
        {
            Assert.Equal(new[] { ("1.4", 6, 0) }, EngineTests.Found(Result, "Skipped numbers"));
            Assert.Empty(EngineTests.Found(Result, "Numbering out of order"));
        }

        [Fact]
        public void TypedSectionNumbers_AreRawNumbering_NotMissingWordsOrUndefinedTerms()
        {
            // "1. Scope", "2. Term" and "Section 3" match Raw Numbering Patterns.tsv.
            Assert.Empty(EngineTests.Found(Result, "Missing words"));
            Assert.Empty(EngineTests.Found(Result, "Used but not defined"));
        }
    }
}
