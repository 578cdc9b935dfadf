/*
 * Extension and static helpers over Word interop paragraphs, ranges and tables: they test whether
 * a paragraph is empty or numbered, insert paragraphs before, after or at the top of a document,
 * select a paragraph or export its WordprocessingML, and build its w:pPr XML. The helpers that
 * select, export or insert work on a Duplicate of the paragraph's range. Through
 * RemoveEndOfCellMarkIfPresent they shrink that range by one character when it ends with a table
 * cell's end mark (character 7), so the marker is left out. Several methods release their
 * temporary ranges with Marshal.ReleaseComObject in finally blocks.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Linq;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public static class ParagraphHelper
    {
        /// <summary>
        /// Names of WordprocessingML elements, used by GetPropertiesXml to find paragraphs, runs
        /// and their property blocks.
        /// </summary>
        private static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XName w_p = w + "p";
        private static readonly XName w_body = w + "body";
        private static readonly XName w_pPr = w + "pPr";
        private static readonly XName w_rPr = w + "rPr";
        private static readonly XName w_r = w + "r";
        
        /// <summary>
        /// A paragraph's range always includes its mark, so a length of 1 means no text. Example:
        /// Start 10, End 11 gives 1 and returns true; "ab" plus its mark gives 3 and returns false.
        /// </summary>
        public static bool IsParagraphEmpty(this Word.Paragraph paragraph)
        {
            const int MarkCharacterLength = 1;
            var range = paragraph.Range;
            return (range.End - range.Start) <= MarkCharacterLength; //+1 to account for the paragraph mark.
        }

        /// <summary>
        /// Inserts a new empty paragraph before the boundaries of <paramref name="paragraph"/>
        /// </summary>
        public static Word.Paragraph InsertParagraphBefore(this Word.Paragraph paragraph, bool clearStyle = true)
        {
            var range = paragraph.Range;
            var insertedParagraph = range.Paragraphs.Add(range);

            // When clearStyle is false, the new paragraph keeps whatever style Word gives it.
            if (clearStyle)
            {
                insertedParagraph.set_Style(Word.WdBuiltinStyle.wdStyleNormal);
            }

            return insertedParagraph;
        }

        /// <summary>
        /// Inserts a new empty paragraph after the boundaries of <paramref name="paragraph"/>
        /// </summary>
        /// <param name="paragraph"> </param>
        /// <param name="clearStyle">If true, the inserted paragraph will be given the Normal style, otherwise it will copy the style of the source paragraph</param>
        /// <returns>The newly created paragraph</returns>
        public static Word.Paragraph InsertParagraphAfter(this Word.Paragraph paragraph, bool clearStyle = true)
        {
            // Duplicate keeps the shrinking of End in RemoveEndOfCellMarkIfPresent off the
            // paragraph's own range.
            var paragraphRange = paragraph.Range.Duplicate;

            try
            {
                // Range.InsertParagraphAfter widens the range to include the new mark. In a cell
                // the range has already lost the cell marker, so the widened range ends with the
                // original paragraph's text and new mark. Its last paragraph is then the original
                // one, which is why Next() is taken below.
                bool RemovedEndOfCell = RemoveEndOfCellMarkIfPresent(paragraphRange);
                paragraphRange.InsertParagraphAfter();
                Word.Paragraph insertedParagraph = paragraphRange.Paragraphs.Last;

                if (RemovedEndOfCell == true) // ^7 found. Return paragraph in next cell
                {
                    insertedParagraph = insertedParagraph.Next();
                }
                if (clearStyle)
                {
                    insertedParagraph.set_Style(Word.WdBuiltinStyle.wdStyleNormal);
                }

                return insertedParagraph;
            }
            finally
            {
                Marshal.ReleaseComObject(paragraphRange);
            }
        }

        /// <summary>
        /// The last paragraph of a table's range lies in its last cell, so Next() steps to the
        /// paragraph after the table.
        /// </summary>
        public static Word.Paragraph ParagraphFollowingTable(this Word.Table table)
        {
            var tableParagraph = table.Range.Paragraphs.Last;
            return tableParagraph.Next();
        }

        /// <summary>
        /// Mirror of ParagraphFollowingTable, using the table's first paragraph and Previous().
        /// </summary>
        public static Word.Paragraph ParagraphPreceedingTable(Word.Table table)
        {
            var tableParagraph = table.Range.Paragraphs.First;
            return tableParagraph.Previous();
        }

        public static string GetWordOpenXML(Word.Paragraph paragraph)
        {
            Word.Range bookmark = paragraph.Range.Duplicate; // cloned range should not be manipulated
            try
            {
                // Leaves the cell marker out, so the exported XML covers only the paragraph's
                // content.
                RemoveEndOfCellMarkIfPresent(bookmark);
                string result = bookmark.WordOpenXML; // returns "" when start = end
                return result;
            }
            finally
            {
                Marshal.ReleaseComObject(bookmark);
            }
        }

        public static void Select(Word.Paragraph paragraph)
        {
            Word.Range bookmark = paragraph.Range.Duplicate; // cloned range should not be manipulated
            try
            {
                // The selection stops before a cell's end mark, so only the paragraph's content is
                // selected and not the cell marker.
                RemoveEndOfCellMarkIfPresent(bookmark);
                bookmark.Select();
            }
            finally
            {
                Marshal.ReleaseComObject(bookmark);
            }
        }

        /// <summary>
        /// If the document starts with a table, a new blank row is added at the top. The table is
        /// then split after that row, which separates the new one-row table from the rest with an
        /// empty paragraph. Deleting the one-row table leaves that empty paragraph at position 0,
        /// and it is returned. Otherwise a paragraph is simply added at the start.
        /// </summary>
        public static Word.Paragraph InsertParagraphAtTopOfDocument(Word.Document document)
        {
            Word.Paragraph firstParagraph;
            Word.Range documentRange = document.Range(0, 0);

            if (documentRange.Tables.Count > 0)
            {
                var table = documentRange.Tables[1];
                table.Rows.Add(table.Rows.First); // Create empty row at the beginning
                table.Split(table.Rows.First.Next); // Extract the first row and insert it in a new table
                // The range is taken again because the split and insert have changed the content
                // at position 0.
                documentRange = document.Range(0, 0);
                documentRange.Tables[1].Delete();
                firstParagraph = documentRange.Paragraphs.First;
            }
            else
            {
                firstParagraph = documentRange.Paragraphs.Add();
            }
            return firstParagraph;
        }

        /// <summary>
        /// Returns whether End moved back by one, so callers know the range no longer reaches the
        /// cell's end.
        /// </summary>
        private static bool RemoveEndOfCellMarkIfPresent(Word.Range range)
        {
            bool result = false;
            if (HasEndOfCellMark(range))
            {
                range.End -= 1;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True only when the range lies in a table, has text, and its last character is 7.
        /// Example: a cell's text "abc\r\a" ends in 7, so this returns true.
        /// </summary>
        public static bool HasEndOfCellMark(Word.Range range)
        {
            // The "End of Cell" marker is character 7
            return (range.Tables != null) &&
                           range.Tables.Count > 0 &&
                           !string.IsNullOrEmpty(range.Text) &&
                           range.Text[range.Text.Length - 1] == 0x07; 
        }

        /// <summary>
        /// A paragraph counts as numbered when its range holds at least one list paragraph.
        /// </summary>
        public static bool IsNumbered(Word.Paragraph paragraph)
        {
            Word.Range range = paragraph.Range;
            try
            {
                return range.ListParagraphs.Count > 0;
            }
            finally
            {
                Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// True when the paragraph is in a list and the end of that list's first paragraph lies
        /// before range.End. Example: the first list paragraph ends at 50 and range.End is 120, so
        /// the result is true. Each null check along the chain leaves the result false.
        /// </summary>
        public static bool DoesNumberingPrecedeRange(Word.Paragraph paragraph, Word.Range range)
        {
            bool result = false;
            Word.Range paragraphRange = paragraph.Range;
            try
            {
                var listParagraphs = paragraphRange.ListParagraphs;
                if (listParagraphs != null && listParagraphs.Count > 0)
                {
                    var paragraphListFormat = paragraphRange.ListFormat;
                    if (paragraphListFormat != null)
                    {
                        var paragraphList = paragraphListFormat.List;
                        if (paragraphList != null)
                        {
                            var paragraphListParagraphs = paragraphList.ListParagraphs;
                            if (paragraphListParagraphs != null)
                            {
                                // Word collections are 1-based, so index 1 is the list's first
                                // paragraph.
                                var firstListParagraph = paragraphListParagraphs[1];
                                if (firstListParagraph.Range.End < range.End)
                                {
                                    result = true; // numbering < start => numbering precedes range
                                }
                            }
                        }
                    }
                }   
            }
            finally
            {
                Marshal.ReleaseComObject(paragraphRange);
            }
            return result;
        }

        /// <summary>
        /// Gets the properties XML string (w:pPr) for the given paragraph from its WOX.
        /// </summary>
        internal static string GetPropertiesXml(Word.Paragraph paragraph)
        {
            string propertiesXml = null;
            // Builds the paragraph's w:pPr from the exported XML of a copy of its range. The
            // cell-mark check is made on the full range before any XML is read.
            Word.Range paragraphRange = paragraph.Range.Duplicate;
            bool hasEndOfCellMark = HasEndOfCellMark(paragraphRange);
            try
            {
                // First() throws when the export has no w:body, and the catch below then leaves
                // the result null.
                XElement body = XElement.Parse(paragraphRange.WordOpenXML).Descendants(w_body).First();
                var paragraphs = body?.Descendants(w_p)?.ToList();
                if (paragraphs != null)
                {
                    int count = paragraphs.Count;
                    XElement paragraphTag;
                    // Example: a cell paragraph that exports two w:p elements uses index count -
                    // 2, the first one.
                    if (hasEndOfCellMark && count > 1)
                    {
                        paragraphTag = paragraphs[count - 2]; // Last paragraph contains the end of cell marker, and so it may be incomplete, especially when tracked changes are involved.
                    }
                    else
                    {
                        paragraphTag = paragraphs.Last(); // We have to take the last because there could be an empty first paragraph and a second one containing real data.
                    }
                    // The pPr's own rPr is dropped and replaced by the rPr of the last w:r. The
                    // returned pPr then carries the last text run's formatting; with no pPr, an
                    // empty one holds it.
                    var propertyTag = paragraphTag?.Element(w_pPr);
                    XElement propertyRun = paragraphTag?.Elements(w_r)?.LastOrDefault()?.Element(w_rPr);
                    if (propertyTag != null)
                    {
                        XElement propertyRunW = propertyTag.Element(w_rPr);
                        if (propertyRunW != null)
                        {
                            propertyRunW.Remove();
                        }
                    }
                    else
                    {
                        propertyTag = new XElement(w_pPr);
                    }
                    if (propertyRun != null)
                    {
                        propertyTag.Add(propertyRun);
                    }
                    propertiesXml = propertyTag.ToString();
                }
            }
            catch (Exception)
            {
                Marshal.ReleaseComObject(paragraphRange);
            }
            // Null when the XML could not be parsed or read, since any exception ends up here.
            return propertiesXml;
        }
    }
}
