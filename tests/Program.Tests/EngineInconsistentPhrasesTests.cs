using System.IO;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    // Symenex.DocumentAnalysis.Core MicroEngineInconsistentPhrases with Symenex.NaturalLanguageProcessor's InconsistentPhrases: a phrase of 4+ tokens used 3+ times makes a family;
    // a use with a few tokens missed, or in another case, is flagged under the family's most popular form.
    public class EngineInconsistentPhrasesTests
    {
        [Fact]
        public void VariantAndCaseDeviantOfARepeatedPhrase_AreFlagged()
        {
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineInconsistentPhrasesTests).Assembly.Location), "Data", "Engine", "InconsistentPhrases", "phrases.xml"), DocumentType.Xml);
            Assert.Equal(new[] { ("The Receiving Party shall promptly notify the Disclosing Party of any", 1, 0) }, EngineTests.Found(r, "Inconsistent phrases"));
            Assert.Equal(new[] { ("Effective Date", 7, 20) }, EngineTests.Found(r, "Inconsistent case"));
        }
    }
}
