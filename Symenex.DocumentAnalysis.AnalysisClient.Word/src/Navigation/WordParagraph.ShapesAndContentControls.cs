namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation
{
    using System.Collections.Generic;

    using Microsoft.Office.Interop.Word;

    using Range = Microsoft.Office.Interop.Word.Range;

    public partial class WordParagraph
    {
        /// <summary>
        /// A floating shape takes one character at its anchor, which the analysis service does not
        /// count. ShapeRange is read late-bound, as not every Word build offers it on a range.
        /// </summary>
        private static void MapShapes(Range range, int intParagraphRangeStart, SortedList<int, RangeCorrection> mapCorrections)
        {
            try
            {
                dynamic shapes = ((dynamic)range).ShapeRange;
                for (int i = 1; i <= (int)shapes.Count; i++)
                {
                    try
                    {
                        int intAnchorStart = shapes[i].Anchor.Start;
                        if (intAnchorStart >= intParagraphRangeStart && intAnchorStart < range.End)
                        {
                            AddRangeCorrection(mapCorrections, intAnchorStart - intParagraphRangeStart, 1);
                        }
                    }
                    catch
                    {
                        // Continue looping.
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Like an XML tag, each content control boundary inside the paragraph is one invisible
        /// character, keyed one position before the control's start or end.
        /// </summary>
        private static void MapContentControls(Range range, int intParagraphRangeStart, SortedList<int, RangeCorrection> mapCorrections)
        {
            var contentControls = range.Document.ContentControls;
            if (contentControls == null || contentControls.Count <= 0)
            {
                return;
            }

            int intParagraphRangeEnd = range.End;
            foreach (ContentControl contentControl in contentControls)
            {
                int intStartPosition = contentControl.Range.Start;
                if (intParagraphRangeStart <= intStartPosition && intParagraphRangeEnd >= intStartPosition)
                {
                    AddRangeCorrection(mapCorrections, (intStartPosition - intParagraphRangeStart) - 1, 1);
                }

                int intEndPosition = contentControl.Range.End;
                if (intParagraphRangeStart <= intEndPosition && intParagraphRangeEnd >= intEndPosition)
                {
                    AddRangeCorrection(mapCorrections, (intEndPosition - intParagraphRangeStart) - 1, 1);
                }
            }
        }
    }
}
