using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems;
using Symenex.DocumentAnalysis.AddIn.UI.Repositories;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Xunit;

namespace Program.Tests
{
    // Jobs of the document-analysis add-in (Symenex.DocumentAnalysis.AddIn, Symenex.DocumentAnalysis.AddIn.UI) that run without WPF, on the stand-in Word.
    public class AddInJobsTests
    {
        private static Document Open(string name)
        {
            object path = Path.Combine(Path.GetDirectoryName(typeof(AddInJobsTests).Assembly.Location), "Data", "AddInJobs", name);
            return new ApplicationClass().Documents.Open(ref path);
        }

        // The ribbon's "Flatten TOA" (ThisAddIn.FlattenTableOfAuthorities): the TA code goes, the TOA keeps its text as plain
        // text, and a table of contents that is no table of authorities stays a field.
        [Fact]
        public void FlattenToa_RemovesTheTaCodeAndLeavesTheTableAsText()
        {
            var document = Open("brief.xml");
            Assert.True(AuthoritiesService.FlattenToaAndRemoveTaCodes(document));
            Assert.Equal(WdFieldType.wdFieldTOC, Assert.Single(document.Fields.Cast<Field>()).Type);
            Assert.Equal("Contents\rSee Smith v. Jones, 1 U.S. 1 (1990).\rTable of Authorities\rSmith v. Jones, 1 U.S. 1 (1990)\t1\r", document.Content.Text);
        }

        // "Mark incomplete" reads its menu from the shipped markers file; each marker's runs parse into the
        // bracketed, bold, highlighted text the insertion writes.
        [Fact]
        public void MarkIncompleteMarkers_ParseIntoBracketedHighlightedRuns()
        {
            var marker = new IncompleteItemsRepository().GetMarkers().First();
            var run = Assert.Single(ParsedRuns.GetParsedRuns(marker.Body, marker.Prefix, marker.Postfix, marker.Style));
            Assert.Equal(("TBD", "[", "]", 1, WdColorIndex.wdYellow), (marker.Title, run.Prefix, run.Postfix, run.Bold, run.Background));
        }

        // A marker body as Word writes it: an RGB colour, the size in half-points, a non-breaking hyphen between two texts.
        [Fact]
        public void MarkIncompleteBody_ParsesWordsColourSizeAndEveryText()
        {
            var run = Assert.Single(ParsedRuns.GetParsedRuns(
                "<w:r><w:rPr><w:color w:val=\"FF0000\"/><w:sz w:val=\"24\"/></w:rPr><w:t>e</w:t><w:noBreakHyphen/><w:t>mail</w:t></w:r>", "", "", ""));
            Assert.Equal(("e\u001Email", WdColor.wdColorRed, 12f), (run.Body, run.Color, run.FontSize));
        }
    }
}
