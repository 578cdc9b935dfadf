using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.Core.Common;
using Range = Microsoft.Office.Interop.Word.Range;
using Field = Microsoft.Office.Interop.Word.Field;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    /// <summary>
    /// Extension helpers over Word interop ranges; COM ranges created here are released before
    /// returning unless they are the return value.
    /// </summary>
    public static class RangeExtensions
    {
        public static void TrimEscapeCharsAtTheEnd(this Range range)
        {
            if (range == null) return;
            // Drops trailing characters listed in EscapeChars one at a time. Text is re-read after
            // each shrink, so the loop stops once the last character is kept.
            while (range.Text != null && DocumentExtensions.EscapeChars.Contains(range.Text[range.Text.Length - 1].ToString()))
            {
                range.End--;
            }
        }
        
        /// <summary>
        /// Pushes End forward while the visible Text stays the same, then steps back once so the
        /// range stops just before the first character that changes its text.
        /// </summary>
        public static void ExpandToNextFieldCode(this Range range)
        {
            var lastText = range.Text;
            var prevEnd = range.End - 1;
            // The prevEnd check stops the loop when Word refuses to move End further, as at the
            // end of the story.
            while (lastText == range.Text && prevEnd != range.End)
            {
                prevEnd = range.End;
                range.End++;
            }
            // Undoes the last increment, which either changed the text or did not move at all.
            range.End--;
        }

        /// <summary>
        /// Only REF fields are deleted; other field types in the range are left untouched.
        /// </summary>
        public static void RemoveAllFieldCodes(this Range range)
        {
            for (int i = range.Fields.Count; i >= 1; i--)
            {
                Field field = range.Fields[i];
                if (field.Type == WdFieldType.wdFieldRef)
                {
                    field.Delete();
                }
            }
        }

        /// <summary>
        /// Returns the first field of the given type in document order, or null when the range has
        /// none.
        /// </summary>
        public static Field GetField(this Range range, WdFieldType fieldType)
        {
            foreach (Field field in range.Fields)
            {
                if (field.Type == fieldType)
                {
                    return field;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty range just past this range's end, for later restoring the end point.
        /// Returns null when the range already sits at the end of the story.
        /// </summary>
        public static Range GetRangeToRestoreRangeEnd(this Range range)
        {
            var endOfStoryRange = range.Duplicate;
            var end = endOfStoryRange.End;
            // Word clamps Start to the story length, so an unchanged position means there was no
            // room to move.
            endOfStoryRange.Start = endOfStoryRange.End + 1;

            // If we were already at the end of the story, then the range hasn't changed
            if (end == endOfStoryRange.Start)
            {
                // Clean up
                Marshal.ReleaseComObject(endOfStoryRange);
                endOfStoryRange = null;
            }
            return endOfStoryRange;
        }

        /// <summary>
        /// Inserts text at the end of this range.
        /// </summary>
        public static void InsertTextAfter(this Range range, string text)
        {
            Range insert = null;
            try
            {
                insert = range.Duplicate;
                insert.Start = insert.End;
                insert.Text = text;
            }
            finally
            {
                if (insert != null)
                    Marshal.ReleaseComObject(insert);
            }
        }

        /// <summary>
        /// Inserts text at the beginning of this range.
        /// </summary>
        public static void InsertTextBefore(this Range range, string text)
        {
            Range insert = null;
            try
            {
                insert = range.Duplicate;
                insert.End = insert.Start;
                insert.Text = text;
            }
            finally
            {
                if (insert != null)
                    Marshal.ReleaseComObject(insert);
            }
        }
        /// <summary>
        /// Returns the document text with deletions removed from the output string.
        /// </summary>
        /// <param name="range">The range for which to return the document text with deletions tagged as track changes removed from the output string. If markup is not shown, returns the full range text.</param>
        /// <returns>Document text with deletions removed from the output string.</returns>
        public static string TextWithNoDeletions(this Range range)
        {
            // Hidden deletions are already absent from Text, so the slow per-character walk is
            // only needed when markup is shown.
            var trackChangesView = range.Document.GetTrackChangesView();
            string result;
            if (trackChangesView != ETrackChangesView.ShowMarkup)
            {
                //if markup is not shown just return the text
                result = range.Text;
            }
            else
            {
                var sb = new System.Text.StringBuilder();
                // Walks one character at a time, which is one COM call per character; cost grows
                // with range length.
                foreach (Range rng in range.Characters)
                {
                    //Look for Revisions that are Deletions
                    if (rng.Revisions == null || rng.Revisions.Count == 0 ||
                        rng.Revisions[1].Type != WdRevisionType.wdRevisionDelete)
                    {
                        sb.Append(rng.Text);
                    }
                }
                result = sb.ToString();
            }
            return result;
        }

        /// <summary>
        /// True only when markup is shown and a revision whose range holds this range is a deletion
        /// or a cell deletion.
        /// </summary>
        public static bool IsWithinVisibleMarkupOnly(this Range range)
        {
            bool result = false;
            var trackChangesView = range.Document.GetTrackChangesView();
            if (trackChangesView == ETrackChangesView.ShowMarkup && range.Revisions != null && range.Revisions.Count != 0)
            {
                Revision relatedRevision = null;
                for (int i = 1; i <= range.Revisions.Count; i++)
                {
                    if (range.InRange(range.Revisions[i].Range))
                    {
                        relatedRevision = range.Revisions[i];
                    }
                    // The loop ends at the first matching revision, whatever its type.
                    if (relatedRevision != null)
                    {
                        var revisionType = relatedRevision.Type;
                        result = revisionType == WdRevisionType.wdRevisionDelete ||
                            revisionType == WdRevisionType.wdRevisionCellDeletion;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Indicates whether the specified range lies within the code for any of the fields in the collection.
        /// </summary>
        /// <param name="range">The range to test.</param>
        /// <param name="fields">The field collection.</param>
        /// <returns>Whether the range fits within the code for any of the fields in the collection.</returns>
        public static bool IsInFieldCode(this Range range, Fields fields)
        {
            // Matches when either end of the range falls inside a field's code, bounds inclusive.
            // A range that fully spans a code without ending in it does not match.
            bool result = false;
            if (fields != null)
            {
                int count = fields.Count;
                // The outer loop repeats the full field scan up to Count times and stops once a
                // match is found.
                for (int i = 1; i <= count && !result; i++)
                {
                    foreach (Field field in fields)
                    {
                        Range fieldCode = field.Code;
                        if (fieldCode != null)
                        {
                            int code_start = fieldCode.Start;
                            int code_end = fieldCode.End;
                            if ((range.Start >= code_start && range.Start <= code_end) || (range.End >= code_start && range.End <= code_end))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        public static bool IsEmpty(this Range range)
        {
            return range.Start == range.End;
        }

        /// <summary>
        /// Only a range lying in a single paragraph can count; multi-paragraph ranges always return
        /// false.
        /// </summary>
        public static bool IsInEmptyParagraph(this Range range)
        {
            bool result = false;
            if (range.Paragraphs.Count == 1)
            {
                result = range.Paragraphs[1].IsParagraphEmpty();
            }
            return result;
        }

        public static bool EndsAtParagraphBoundary(this Range range)
        {
            return range.Paragraphs.Last.Range.End == range.End;
        }

        public static bool StartsAtParagraphBoundary(this Range range)
        {
            return range.Paragraphs.First.Range.Start == range.Start;
        }

        /// <summary>
        /// Only main text, footnote and endnote stories qualify; headers, comments and other
        /// stories return false.
        /// </summary>
        public static bool SupportsTaCodes(this Range sourceRange)
        {
            return sourceRange.StoryType == WdStoryType.wdEndnotesStory ||
                sourceRange.StoryType == WdStoryType.wdFootnotesStory ||
                sourceRange.StoryType == WdStoryType.wdMainTextStory;
        }

        public static void ClearAllFormatting(this Range range)
        {
            // The Normal style is applied per paragraph before the direct paragraph and font
            // formatting is reset, so resets act on the base style.
            foreach (Paragraph para in range.Paragraphs)
            {
                object styleName = WdBuiltinStyle.wdStyleNormal;
                para.set_Style(ref styleName);
            }
            range.ParagraphFormat.Reset();
            range.Font.Reset();
            range.HighlightColorIndex = WdColorIndex.wdAuto;
        }

        /// <summary>
        /// Help method for when there is an unexpected gap and we need to check whether 
        /// the range is just directly adjacent - either before or after - a known range.
        /// </summary>
        /// <param name="range">This range.</param>
        /// <param name="otherRange">The range that is known and to which we are comparing.</param>
        /// <returns>True if this range is directly before or directly after the known range.</returns>
        public static bool IsAdjacent(this Range range, Range otherRange)
        {
            // Touching ends only; overlapping or identical ranges return false.
            return range.End == otherRange.Start || range.Start == otherRange.End;
        }

        /// <summary>
        /// Sets the start or end point of a range outwards to a maximum of about 2.5kb or 12 paragraphs, whichever is greater.
        /// </summary>
        /// <param name="range">The range</param>
        /// <param name="forwards">Whether to move the end point forwards or the start point backwards</param>
        public static void ExpandRangeByAPage(this Range range, bool forwards)
        {
            // Two probe duplicates, one moved by paragraphs and one by characters; the wider
            // result wins.
            Range paragraphEnd = null;
            Range characterEnd = null;

            try
            {
                if (forwards)
                {
                    paragraphEnd = range.Duplicate;

                    object wdParagraph = WdUnits.wdParagraph;
                    object paragraphs = 12;
                    paragraphEnd.MoveEnd(ref wdParagraph, ref paragraphs);

                    characterEnd = range.Duplicate;

                    object wdCharacter = WdUnits.wdCharacter;
                    object characters = 2500;
                    characterEnd.MoveEnd(ref wdCharacter, ref characters);

                    // For example, if 12 paragraphs reach position 900 and 2500 characters reach
                    // 2600, End becomes 2600.
                    range.End = Math.Max(paragraphEnd.End, characterEnd.End); // The further forward option
                }
                else
                {
                    paragraphEnd = range.Duplicate;

                    object wdParagraph = WdUnits.wdParagraph;
                    object paragraphs = -12;
                    paragraphEnd.MoveStart(ref wdParagraph, ref paragraphs);

                    characterEnd = range.Duplicate;

                    object wdCharacter = WdUnits.wdCharacter;
                    object characters = -2500;
                    characterEnd.MoveStart(ref wdCharacter, ref characters);

                    // Going backwards, the smaller Start is the further one.
                    range.Start = Math.Min(paragraphEnd.Start, characterEnd.Start); // The further back option
                }
            }
            finally
            {
                // Probes are released even when a move throws, so no COM references leak.
                if (paragraphEnd != null)
                {
                    Marshal.ReleaseComObject(paragraphEnd);
                }

                if (characterEnd != null)
                {
                    Marshal.ReleaseComObject(characterEnd);
                }
            }
        }

        /// <summary>
        /// Gets the story type of a range, or null if Word cannot provide it.
        /// </summary>
        public static WdStoryType? StoryTypeSafe(this Range range)
        {
            // Any exception from Word is swallowed and reported as null.
            try
            {
                return range.StoryType;
            }
            catch
            {
                return null;
            }
        }
    }
}
