using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    /// <summary>
    /// Manages the conversion of Word into Inline items that can be used by <see cref="RichTextBox"/>
    /// </summary>
    public static class RunsHelper
    {
        /// <summary>
        /// Converts the Word "Runs" into a list of inline items.
        /// </summary>
        /// <param name="wordMlRuns">Textual Run content</param>
        /// <param name="textBlockFontSize">Size of the default font of the text block</param>
        /// <returns>List of inline items converted from the Word Runs.</returns>
        public static List<Inline> GetInlinesFromWordMlRuns(string wordMlRuns, double textBlockFontSize = 12)
        {
            // Only the inlines of top-level Paragraph blocks are kept; other block types are
            // dropped.
            var inlinesFromFlowDocument = WordProcessor.ConvertWordMLRunsToFlowDoc(new[] { wordMlRuns })
                                            .Blocks.OfType<Paragraph>().SelectMany(x => x.Inlines)
                                            .ToList();

            //If a certain run has only subscript or superscript, 
            //RadRichTextBox finds it harder to realign the text but 
            //in a SINGLE LINE TEXTBOX when you change one of the related control's font size
            //It also updates it's own font size to reflect the biggest control. So we do the same thing.
            var inlines = new List<Inline>();
            bool hasBaselineOnLastRun = false;
            foreach (var inline in inlinesFromFlowDocument)
            {
                // Each inline's size comes from its baseline alignment, so subscript and
                // superscript runs are sized against textBlockFontSize.
                var copier = new BaselineAlignmentCopier();
                inline.FontSize = copier.GetFontSizeByBaselineAlignment(inline.BaselineAlignment, textBlockFontSize);

                inlines.Add(inline);
                // Despite its name, this flag becomes true if any inline sits on the baseline, not
                // only the last one.
                if (inline.BaselineAlignment == BaselineAlignment.Baseline)
                {
                    hasBaselineOnLastRun = true;
                }
            }

            // An empty input, or one with only raised or lowered runs, still ends with a plain
            // empty Run.
            if (!hasBaselineOnLastRun)
            {
                //A default Run at the end is needed in case you want to delete all the Runs later on in work other XAML elements. 
                //Also, in case the next item to be added becomes bold on italic, this will prevent it it from automatically taking that style from
                //the last run of the rich text box (which will be bold or italic).
                //https://msdn.microsoft.com/en-us/library/system.windows.documents.textpointer(v=vs.110).aspx
                inlines.Add(new Run(string.Empty));
            }
            return inlines;
        }
    }
}
