/*
 * Finds, parses and writes the footer below a Word table: source lines, notes and at most one
 * abbreviations paragraph, placed either in the table's last cell when that cell is alone in its
 * row or in the paragraphs after the table. FromTable tries the cell first and falls back to the
 * text after the table. It sorts each paragraph into a section and records the order in which the
 * sections first appear, which decides AbbreviationsLocation. To detect abbreviations, the
 * paragraph's run XML becomes a list of WordCharacter values, and a small tokenizer (GetWord,
 * SkipSpace, GetDescriptionWord) parses it with '=', Characters.Colon and ',' tried as separators
 * in turn. Create and SetAbbreviations insert abbreviations XML at a position derived from the
 * existing sections, and Create reads the footer back through FromTable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Cell = Microsoft.Office.Interop.Word.Cell;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Every instance comes from one scan of the document through the private constructor, and only
    /// AbbreviationsParagraph changes afterwards, in SetAbbreviations; the other members keep the
    /// state of that scan, so after edits the footer has to be read again with FromTable, as Create
    /// does.
    /// </summary>
    public class TableFooter
    {
        // Source
        public Paragraph AbbreviationsParagraph { get; private set; }
        /// <summary>
        /// First and last paragraphs recognised as source lines, in document order; the span
        /// between them may also hold paragraphs of other sections, and both stay null when no
        /// source line was found.
        /// </summary>
        public Paragraph FirstSourceParagraph { get; }
        public Paragraph LastSourceParagraph { get; }
        //Notes
        public Paragraph FirstNotesParagraph { get; }
        /// <summary>
        /// Bounds of the notes lines; the scan can widen them to cover an earlier abbreviations
        /// paragraph that it reclassified as notes, so the first notes paragraph may precede the
        /// first paragraph that looked like a note.
        /// </summary>
        public Paragraph LastNotesParagraph { get; }

        /// <summary>
        /// When the paragraph starts with an "Abbreviations:" header, holds its characters together
        /// with the spaces around it, as found by ParsePrefix; an empty list when there is no such
        /// header and null when no abbreviations paragraph was found.
        /// </summary>
        public List<WordCharacter> AbbreviationsPrefix { get; }
        /// <summary>
        /// Stays '=' when no abbreviations paragraph exists, so AbbreviationsParagraph, not this
        /// value, tells whether abbreviations were found.
        /// </summary>
        public char AbbreviationsSeparator { get; }
        /// <summary>
        /// Delimiter of the most recent entry that ended with one; an entry without a delimiter
        /// does not clear it, and it is null only when no entry had one, as in the single entry
        /// "GDP = gross domestic product".
        /// </summary>
        public WordCharacter AbbreviationsDelimiter { get; }
        /// <summary>
        /// Spaces on each side of the separator, kept from the last entry parsed because each loop
        /// pass in ExtractAbbreviationsFromTableFooter overwrites them.
        /// </summary>
        public List<WordCharacter> AbbreviationsSpacesBefore { get; }
        public List<WordCharacter> AbbreviationsSpacesAfter { get; }
        /// <summary>
        /// Parsed entries in paragraph order; null when no abbreviations paragraph was found.
        /// </summary>
        public List<Abbreviation> Abbreviations { get; }

        /// <summary>
        /// Chosen by the first recognised paragraph of the scan and not changed by later ones,
        /// unless the notes reclassification empties the section order.
        /// </summary>
        public TableFooterLocations Location { get; }
        /// <summary>
        /// Derived by AbbreviationsLocationsFromOrder from the order in which the kinds of section
        /// first appeared.
        /// </summary>
        public AbbreviationsLocations AbbreviationsLocation { get; }

        /// <summary>
        /// Stores every argument as given, without checks; the parsing FromTable overload is its
        /// only caller.
        /// </summary>
        private TableFooter(Paragraph abbreviationsParagraph, Paragraph firstSourceParagraph,
            Paragraph lastSourceParagraph, Paragraph firstNotesParagraph, Paragraph lastNotesParagraph,
            List<WordCharacter> prefix, char separator, WordCharacter delimiter,
            List<WordCharacter> spacesBefore, List<WordCharacter> spacesAfter, List<Abbreviation> abbreviations,
            TableFooterLocations location, AbbreviationsLocations abbreviationsLocation)
        {
            AbbreviationsParagraph = abbreviationsParagraph;
            FirstSourceParagraph = firstSourceParagraph;
            LastSourceParagraph = lastSourceParagraph;
            FirstNotesParagraph = firstNotesParagraph;
            LastNotesParagraph = lastNotesParagraph;
            AbbreviationsPrefix = prefix;
            AbbreviationsSeparator = separator;
            AbbreviationsDelimiter = delimiter;
            AbbreviationsSpacesBefore = spacesBefore;
            AbbreviationsSpacesAfter = spacesAfter;
            Abbreviations = abbreviations;
            Location = location;
            AbbreviationsLocation = abbreviationsLocation;
        }

        /// <summary>
        /// Looks in two places in a fixed order, first inside the table's last cell and then in the
        /// text after the table, and returns null when neither yields a recognised section.
        /// </summary>
        public static TableFooter FromTable(Table table)
        {
            TableFooter footer = null;

            var lastCells = table.Range.Cells;
            int cellCount = lastCells.Count;
            Cell lastCell = lastCells[cellCount];
            // Cells come in document order, so the last cell shares a row with the one before it
            // unless the last row has a single cell; the count check comes first so that a
            // one-cell table never indexes cell 0.
            if (cellCount == 1 || lastCell.RowIndex != lastCells[cellCount - 1].RowIndex)
            {
                footer = FromTable(table, lastCell.Range, lastCell);
            }

            if (footer == null)
            {
                // Duplicate gives a separate range, so extending it to the end of the story leaves
                // the paragraph's own range unchanged; the scan still stops at the first paragraph
                // that does not belong to the footer.
                Range searchRange = table.ParagraphFollowingTable().Range.Duplicate;
                try
                {
                    searchRange.MoveEnd(WdUnits.wdStory, 1);
                    footer = FromTable(table, searchRange);
                }
                finally
                {
                    // The duplicate is a COM object created here, so it is released even when the
                    // scan throws.
                    Marshal.ReleaseComObject(searchRange);
                }
            }
            return footer;
        }

        /// <summary>
        /// WordprocessingML names used to pick the body, paragraph and run elements out of the
        /// package XML that ParagraphHelper.GetWordOpenXML returns for a paragraph.
        /// </summary>
        private static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XName w_r = w + "r";
        private static readonly XName w_p = w + "p";
        private static readonly XName w_body = w + "body";

        /// <summary>
        /// Sorts each paragraph of range into source, notes or abbreviations. With a cell, the
        /// whole cell is scanned and empty or unrecognised paragraphs are skipped. Without a cell,
        /// the range runs to the end of the story, so the scan stops at the first paragraph that is
        /// empty, unrecognised or inside a table, or that is numbered with numbering the helper
        /// reports as preceding the table.
        /// </summary>
        private static TableFooter FromTable(Table table, Range range, Cell cell = null)
        {
            TableFooter footer = null;
            Paragraph abbreviationsRangeStart = null;
            Paragraph sourcesRangeStart = null;
            Paragraph sourcesRangeEnd = null;
            Paragraph notesRangeStart = null;
            Paragraph notesRangeEnd = null;
            List<WordCharacter> prefix = null;
            WordCharacter delimiter = null;
            // Matches the default used by IsParagraphTableFootnotesAbbreviations, and is restored
            // to it when an abbreviations paragraph is folded into notes.
            char separator = '=';
            List<WordCharacter> spacesBefore = null;
            List<WordCharacter> spacesAfter = null;
            List<Abbreviation> abbreviations = null;
            var footerLocation = TableFooterLocations.Unknown;
            // Holds distinct sections in order of first appearance, at most three entries, and
            // feeds AbbreviationsLocationsFromOrder.
            var order = new List<TableFooterSections>();
            // Set once an abbreviations paragraph has been folded into notes; from then on every
            // later abbreviations candidate is taken as notes too.
            bool reassignedNotes = false;
            foreach (Paragraph paragraph in range.Paragraphs)
            {
                if (cell == null)
                {
                    // A table met after the footer ends the after-table scan.
                    if (paragraph.Range.Tables.Count > 0)
                        break;

                    if (ParagraphHelper.IsNumbered(paragraph) &&
                        ParagraphHelper.DoesNumberingPrecedeRange(paragraph, table.Range))
                        break;
                }
                // An empty paragraph ends an after-table footer, while inside a cell blank lines
                // between sections are passed over.
                if (ParagraphHelper.IsParagraphEmpty(paragraph))
                {
                    if (cell == null)
                        break;
                    continue;
                }

                var currentSection = TableFooterSections.Unknown;

                // Source lines are tested first and take precedence, so a paragraph starting with
                // "Source" is never parsed as notes or abbreviations.
                if (IsParagraphTableFootnotesSource(paragraph))
                {
                    currentSection = TableFooterSections.Source;
                    if (sourcesRangeStart == null)
                    {
                        sourcesRangeStart = paragraph;
                        sourcesRangeEnd = paragraph;
                    }
                    else
                    {
                        sourcesRangeEnd = paragraph;
                    }
                }
                else
                {
                    // Only a paragraph whose XML holds exactly one body paragraph is classified
                    // further; otherwise it stays Unknown, which ends an after-table scan.
                    var paragraphElement = ParagraphElementFromXml(ParagraphHelper.GetWordOpenXML(paragraph));
                    if (paragraphElement != null)
                    {
                        List<WordCharacter> nPrefix;
                        WordCharacter nDelimiter;
                        char nSeparator;
                        List<WordCharacter> nSpacesBefore, nSpacesAfter;
                        List<Abbreviation> nAbbreviations;
                        bool isAbbreviations = IsParagraphTableFootnotesAbbreviations(paragraph, paragraphElement, out nPrefix, out nSeparator, out nDelimiter, out nSpacesBefore, out nSpacesAfter, out nAbbreviations);
                        bool isNotes = IsParagraphTableFootnotesNotes(paragraphElement, paragraph, table);

                        // A paragraph that matches both tests is settled by its entry count: if
                        // "Note: see text" also parses as abbreviations, it has one entry and
                        // stays notes, while "GDP = gross domestic product; CPI = consumer price
                        // index" has two entries and stays abbreviations.
                        if (isNotes & isAbbreviations)
                        {
                            if (nAbbreviations.Count > 1)
                                isNotes = false;
                            else
                                isAbbreviations = false;
                        }

                        // Because | binds tighter than &&, this reads as isAbbreviations && (an
                        // abbreviations paragraph was already seen | reassignedNotes); a second
                        // candidate turns both itself and the first one into notes, so the footer
                        // never keeps two abbreviations paragraphs.
                        if (isAbbreviations && (abbreviationsRangeStart != null) | reassignedNotes)
                        {
                            isAbbreviations = false;
                            isNotes = true;
                            if (abbreviationsRangeStart != null)
                            {
                                // The earlier abbreviations paragraph widens the notes span: with
                                // notes spanning 150 to 200 and the abbreviations paragraph at
                                // 100, the span becomes 100 to 200.
                                if (notesRangeStart == null || abbreviationsRangeStart.Range.Start < notesRangeStart.Range.Start)
                                    notesRangeStart = abbreviationsRangeStart;

                                if (notesRangeEnd == null || abbreviationsRangeStart.Range.End > notesRangeEnd.Range.End)
                                    notesRangeEnd = abbreviationsRangeStart;

                                reassignedNotes = true;
                                abbreviationsRangeStart = null;
                                prefix = null;
                                delimiter = null;
                                separator = '=';
                                spacesBefore = null;
                                spacesAfter = null;
                                abbreviations = null;
                                // Clears the abbreviations state and removes the section from the
                                // order; if nothing else was recorded, the location is reset, and
                                // the current paragraph sets it again below as notes.
                                order.Remove(TableFooterSections.Abbreviations);
                                if (order.Count == 0)
                                    footerLocation = TableFooterLocations.Unknown;
                            }
                        }

                        // These assignments overwrite rather than merge, but the block above lets
                        // this run for at most one paragraph per scan.
                        if (isAbbreviations)
                        {
                            currentSection = TableFooterSections.Abbreviations;
                            abbreviationsRangeStart = paragraph;
                            prefix = nPrefix;
                            separator = nSeparator;
                            delimiter = nDelimiter;
                            spacesBefore = nSpacesBefore;
                            spacesAfter = nSpacesAfter;
                            abbreviations = nAbbreviations;
                        }
                        else if (isNotes)
                        {
                            currentSection = TableFooterSections.Notes;
                            if (notesRangeStart == null)
                            {
                                notesRangeStart = paragraph;
                                notesRangeEnd = paragraph;
                            }
                            else
                            {
                                notesRangeEnd = paragraph;
                            }
                        }
                    }
                }

                // A recognised paragraph records its section and, if none is set yet, the footer
                // location; an unrecognised one ends an after-table scan but is skipped inside a
                // cell.
                if (currentSection != TableFooterSections.Unknown)
                {
                    if (!order.Contains(currentSection))
                        order.Add(currentSection);

                    if (footerLocation == TableFooterLocations.Unknown)
                    {
                        if (cell != null)
                        {
                            // Inside a cell, only the cell's left border decides: visible gives
                            // InTableWithBorders, otherwise InTableNoBorders.
                            footerLocation = cell.Borders[WdBorderType.wdBorderLeft].Visible
                                ? TableFooterLocations.InTableWithBorders
                                : TableFooterLocations.InTableNoBorders;
                        }
                        else
                        {
                            footerLocation = TableFooterLocations.AfterTable;
                        }
                    }
                }
                else if (cell == null)
                    break;
            }

            AbbreviationsLocations abbreviationsLocation = AbbreviationsLocationsFromOrder(order);

            // When no paragraph was recognised, the location is still Unknown and null is
            // returned, which is what makes FromTable(Table) fall back to the text after the
            // table.
            if (footerLocation != TableFooterLocations.Unknown)
            {
                footer = new TableFooter(abbreviationsRangeStart, sourcesRangeStart, sourcesRangeEnd, notesRangeStart,
                    notesRangeEnd, prefix, separator, delimiter, spacesBefore, spacesAfter, abbreviations,
                    footerLocation, abbreviationsLocation);
            }
            return footer;
        }

        /// <summary>
        /// Fewer than two sections give Unknown. With two, the result is First only when
        /// abbreviations lead and Last otherwise, including for Source then Notes with no
        /// abbreviations. With three and abbreviations in the middle, the leading section decides:
        /// [Source, Abbreviations, Notes] yields AfterSourceBeforeNotes and [Notes, Abbreviations,
        /// Source] yields AfterNotesBeforeSource.
        /// </summary>
        private static AbbreviationsLocations AbbreviationsLocationsFromOrder(
            List<TableFooterSections> sectionOrder)
        {
            AbbreviationsLocations abbreviationsLocation;
            if (sectionOrder.Count <= 1)
            {
                abbreviationsLocation = AbbreviationsLocations.Unknown;
            }
            else if (sectionOrder.Count == 2)
            {
                abbreviationsLocation = sectionOrder[0] == TableFooterSections.Abbreviations
                    ? AbbreviationsLocations.First
                    : AbbreviationsLocations.Last;
            }
            else if (sectionOrder[0] == TableFooterSections.Abbreviations)
            {
                abbreviationsLocation = AbbreviationsLocations.First;
            }
            else if (sectionOrder[2] == TableFooterSections.Abbreviations)
            {
                abbreviationsLocation = AbbreviationsLocations.Last;
            }
            else
            {
                abbreviationsLocation = sectionOrder[0] == TableFooterSections.Notes
                    ? AbbreviationsLocations.AfterNotesBeforeSource
                    : AbbreviationsLocations.AfterSourceBeforeNotes;
            }
            return abbreviationsLocation;
        }

        /// <summary>
        /// Inserts abbreviations XML as a new footer at the requested location and returns the
        /// footer read back afterwards, which is null if the scan does not recognise the inserted
        /// paragraph; abbreviationsRange receives the inserted paragraph's range and is not
        /// released here.
        /// </summary>
        internal static TableFooter Create(Table table, TableFooterLocations location, string abbreviationsXml, out Range abbreviationsRange)
        {
            Paragraph firstParagraph;
            if (location == TableFooterLocations.AfterTable)
            {
                // After the table, a new paragraph is inserted before the paragraph that follows
                // the table and becomes the target.
                firstParagraph = table.ParagraphFollowingTable();
                firstParagraph = firstParagraph.InsertParagraphBefore(true);
            }
            else
            {
                // For either in-table location, the last cell is reused when it is alone in its
                // row; its last paragraph is used if empty, otherwise a paragraph is added to the
                // cell.
                var lastCell = CellForTableFooter(table);
                if (lastCell != null)
                {
                    firstParagraph = lastCell.Range.Paragraphs.Last;
                    if (!firstParagraph.IsParagraphEmpty())
                        firstParagraph = lastCell.Range.Paragraphs.Add();
                }
                else
                {
                    // Without a reusable cell a row is appended; if that yields no range, the
                    // footer goes after the table whatever location was asked for.
                    var newRangeForCell = table.AppendRow();
                    if (newRangeForCell != null)
                    {
                        var borders = newRangeForCell.Cells[1].Borders;
                        firstParagraph = newRangeForCell.Paragraphs[1];
                        // The new row's first cell gets a single top line when it has none, so a
                        // line divides it from the table body; for InTableNoBorders, the cell's
                        // other three sides are cleared.
                        if (borders[WdBorderType.wdBorderTop].LineStyle == WdLineStyle.wdLineStyleNone)
                            borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleSingle;
                        if (location == TableFooterLocations.InTableNoBorders)
                        {
                            borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
                            borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
                            borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                        }
                    }
                    else
                    {
                        firstParagraph = table.ParagraphFollowingTable();
                        firstParagraph = firstParagraph.InsertParagraphBefore(true);
                    }
                }
            }

            InjectXml(firstParagraph.Range, abbreviationsXml, out abbreviationsRange);

            // The footer is read back from the document rather than built from the inserted XML,
            // so its fields reflect what the scan recognises.
            return TableFooter.FromTable(table);
        }

        /// <summary>
        /// Overwrites the existing abbreviations paragraph with newXml, or inserts one next to the
        /// source and notes paragraphs when there is none; defaultAbbreviationsLocation matters
        /// only in the insert case.
        /// </summary>
        public void SetAbbreviations(string newXml, AbbreviationsLocations defaultAbbreviationsLocation)
        {
            Range targetRange = null;
            if (AbbreviationsParagraph == null)
            {
                Paragraph targetParagraph = null;

                // When the new abbreviations are inserted but there are no existing abbreviations,
                // the insert position and method depend on the abbreviations location.
                switch (defaultAbbreviationsLocation)
                {
                    // Unknown and the First variants insert before whichever of the first source
                    // and first notes paragraphs starts earlier.
                    case AbbreviationsLocations.Unknown:
                    case AbbreviationsLocations.UnknownFirst:
                    case AbbreviationsLocations.First:
                        {
                            Paragraph firstParagraph = null;
                            if (FirstNotesParagraph != null && FirstSourceParagraph != null)
                            {
                                firstParagraph = FirstSourceParagraph.Range.Start < FirstNotesParagraph.Range.Start
                                    ? FirstSourceParagraph : FirstNotesParagraph;
                            }
                            else if (FirstSourceParagraph != null)
                            {
                                firstParagraph = FirstSourceParagraph;
                            }
                            else if (FirstNotesParagraph != null)
                            {
                                firstParagraph = FirstNotesParagraph;
                            }
                            targetParagraph = firstParagraph.InsertParagraphBefore(true);
                            break;
                        }
                    // The Last variants insert after whichever of the last source and last notes
                    // paragraphs ends later.
                    case AbbreviationsLocations.UnknownLast:
                    case AbbreviationsLocations.Last:
                        {
                            Paragraph lastParagraph = null;
                            if (LastNotesParagraph != null && LastSourceParagraph != null)
                            {
                                lastParagraph = LastSourceParagraph.Range.End > LastNotesParagraph.Range.End
                                    ? LastSourceParagraph : LastNotesParagraph;
                            }
                            else if (LastSourceParagraph != null)
                            {
                                lastParagraph = LastSourceParagraph;
                            }
                            else if (LastNotesParagraph != null)
                            {
                                lastParagraph = LastNotesParagraph;
                            }
                            targetParagraph = lastParagraph.InsertParagraphAfter(true);
                            break;
                        }
                    // Goes after the last notes paragraph, or before the first source paragraph
                    // when there are no notes; with neither, targetParagraph stays null and
                    // nothing is written.
                    case AbbreviationsLocations.AfterNotesBeforeSource:
                        {
                            if (LastNotesParagraph != null)
                            {
                                targetParagraph = LastNotesParagraph.InsertParagraphAfter(true);
                            }
                            else if (FirstSourceParagraph != null)
                            {
                                targetParagraph = FirstSourceParagraph.InsertParagraphBefore(true);
                            }
                            break;
                        }
                    // Same as the case above, with the source and notes sections swapped.
                    case AbbreviationsLocations.AfterSourceBeforeNotes:
                        {
                            if (LastSourceParagraph != null)
                            {
                                targetParagraph = LastSourceParagraph.InsertParagraphAfter(true);
                            }
                            else if (FirstNotesParagraph != null)
                            {
                                targetParagraph = FirstNotesParagraph.InsertParagraphBefore(true);
                            }
                            break;
                        }
                }
                if (targetParagraph != null)
                {
                    // A duplicate, so the target range is separate from the paragraph's own range
                    // object.
                    targetRange = targetParagraph.Range.Duplicate;
                }
            }
            else
            {
                // An existing abbreviations paragraph is overwritten in place by InjectXml.
                targetRange = AbbreviationsParagraph.Range;
            }

            if (targetRange != null)
            {
                InjectXml(targetRange, newXml);
                // Points the property at the paragraph now at the target, so a later call replaces
                // this paragraph instead of inserting another.
                this.AbbreviationsParagraph = targetRange.Paragraphs[1];
            }
        }

        /// <summary>
        /// For callers that do not need the inserted range; it releases the COM range that the
        /// other overload returns.
        /// </summary>
        private static void InjectXml(Range insertRange, string newXml)
        {
            Range range;
            InjectXml(insertRange, newXml, out range);
            Marshal.ReleaseComObject(range);
        }
        /// <summary>
        /// Writes newXml into the first paragraph of a duplicate of insertRange, collapses the
        /// result to one paragraph and returns that paragraph's range.
        /// </summary>
        private static void InjectXml(Range insertRange, string newXml, out Range insertedRange)
        {
            Range range = insertRange.Duplicate;
            range.Paragraphs.Add(range);
            range.Paragraphs[1].Range.InsertXML(newXml);
            // If the range now spans several paragraphs, the text from the first paragraph's mark
            // up to, but not including, the last paragraph's mark is deleted, so paragraphs A, B,
            // C become A's text ending with C's mark.
            if (range.Paragraphs.Count > 1)
            {
                Range removeRange = range.Paragraphs.Last.Range.Duplicate;
                try
                {
                    removeRange.Start = range.Paragraphs.First.Range.End - 1;
                    removeRange.End -= 1;
                    removeRange.Delete();
                }
                finally
                {
                    Marshal.ReleaseComObject(removeRange);
                }
            }

            // Paragraphs[1] yields a new COM range; only the overload without an out parameter
            // releases it.
            insertedRange = range.Paragraphs[1].Range;
        }

        /// <summary>
        /// Check if the last cell can be reused for the table footer or if a new one is needed.
        /// </summary>
        /// <param name="table">Base table to check.</param>
        /// <returns>Last cell if it can be reused, otherwise null.</returns>
        private static Cell CellForTableFooter(Table table)
        {
            // Same single-cell-in-last-row test as FromTable(Table), so Create reuses exactly the
            // cell that the scan would look in.
            var cells = table.Range.Cells;
            int cellCount = cells.Count;
            Cell lastCell = cells[cellCount];
            if (cellCount != 1 && lastCell.RowIndex == cells[cellCount - 1].RowIndex)
            {
                // The last cell shares its row with other cells and thus
                // can not be used as space for the abbreviations.
                return null;
            }
            return lastCell;
        }

        /// <summary>
        /// Check for the notes Source header assuming that nothing was confirmed before.
        /// </summary>
        private static bool IsParagraphTableFootnotesSource(Paragraph currentCandidate)
        {
            // List items are never source lines.
            if (currentCandidate.Range.ListParagraphs.Count > 0)
                return false;

            var text = currentCandidate.Range.Text.Trim().ToLower();
            // A plain prefix test on trimmed, lower-cased text, so "Sources: survey" and "Data
            // source" match, while "The source is" does not.
            return text.StartsWith("source") || text.StartsWith("datasource") || text.StartsWith("data source");
        }

        /// <summary>
        /// A paragraph is notes when its first word starts with "note", when its first non-space
        /// characters look like a footnote marker, or when it is a single-level list item whose
        /// list starts no earlier than the table's last cell; the tests run in that order and the
        /// first match decides.
        /// </summary>
        private static bool IsParagraphTableFootnotesNotes(XElement paragraphElement,
            Paragraph paragraph, Table table)
        {
            bool isNotes = false;
            if (paragraphElement != null)
            {
                // The run elements' XML is joined and handed to WordText, which supplies the
                // characters together with the FontEffect that the footnote test reads.
                WordText wpText = WordTextFromParagraph(paragraphElement);
                if (wpText != null)
                {
                    List<WordCharacter> characters = wpText.AsCharacters;
                    if (characters.Count > 0)
                    {
                        int index = 0;
                        List<WordCharacter> sp;
                        // The leading spaces are skipped for both the footnote symbol test and
                        // the "note" test, which reads its word from the first non-space character.
                        SkipSpace(characters, ref index, out sp);

                        int firstWordIndex = index;
                        // The first word runs up to a colon, so "Notes:" yields "Notes" and
                        // matches the lower-cased "note" prefix.
                        // A paragraph of spaces only has no first word.
                        WordText notes = new WordText(GetWord(characters, new[] { Characters.Colon }, false, ref firstWordIndex) ?? new List<WordCharacter>());
                        // "Notes:", "Note 1" and "NOTE" all pass here; the footnote test then
                        // reads from index, the first non-space character, not from
                        // firstWordIndex.
                        if (notes.Text.ToLower().StartsWith("note"))
                        {
                            isNotes = true;
                        }
                        else if (IsFootnoteIndicator(characters, index))
                        {
                            isNotes = true;
                        }
                        else if (IsParagraphANumberedFooterNote(paragraph, table))
                        {
                            isNotes = true;
                        }
                    }
                }
            }
            return isNotes;
        }

        /// <summary>
        /// Cheap checks on the Word range come first, and only then is the run XML parsed. The
        /// separators '=', Characters.Colon and ',' are tried in that order and the first
        /// successful parse is kept; after three failures, the out values hold whatever the comma
        /// attempt left.
        /// </summary>
        private static bool IsParagraphTableFootnotesAbbreviations(Paragraph paragraph, XElement paragraphElement,
            out List<WordCharacter> prefix, out char separator, out WordCharacter delimiter,
            out List<WordCharacter> spacesBefore, out List<WordCharacter> spacesAfter,
            out List<Abbreviation> abbreviations)
        {
            // Default output values
            abbreviations = null;
            prefix = null;
            separator = '=';
            spacesBefore = null;
            spacesAfter = null;
            delimiter = null;

            Range abbreviationsRange = paragraph.Range;
            // Abbreviations entries are expected to be at least something like "a=b"
            // Using a lower bound of three since e.g. "DB" or ";" might happen in keyword tables.
            if (abbreviationsRange.End - abbreviationsRange.Start < 3)
                return false;

            // Should not be a list item
            if (abbreviationsRange.ListParagraphs.Count > 0)
                return false;

            var text = abbreviationsRange.Text.Trim();
            // Check if abbreviations is at the start of the paragraph
            var indexOfAnySeparator = text.IndexOfAny(new[] { Characters.Colon, Characters.Coma, '=' });
            // Without the "abbreviation" start, a separator must appear within the first 24
            // characters: "GDP = gross domestic product" passes with '=' at index 4, while a
            // sentence whose first comma is at index 30 is rejected before any parsing.
            if (!text.ToLower().StartsWith("abbreviation") && (indexOfAnySeparator > 23 || indexOfAnySeparator == -1))
            {
                return false;
            }

            // The wait cursor covers the XML parsing and up to three parse attempts, and using
            // disposes it on every return path.
            using (var waitCursor = new WaitCursor())
            {
                var runs = paragraphElement.Descendants(w_r);
                // The length check above used the range's text, but parsing works on characters
                // built from the run XML.
                var wpText = new WordText(runs.Aggregate("", (current, run) => current + run));

                var delimiters = new Char[] { ';', ',' };
                bool isAbbreviations = ExtractAbbreviationsFromTableFooter(wpText, separator, delimiters,
                    out prefix, out delimiter, out abbreviations, out spacesBefore, out spacesAfter);

                if (!isAbbreviations)
                {
                    // Try with colon separator
                    separator = Characters.Colon;
                    isAbbreviations = ExtractAbbreviationsFromTableFooter(wpText, separator, delimiters,
                        out prefix, out delimiter, out abbreviations, out spacesBefore, out spacesAfter);
                }

                if (!isAbbreviations)
                {
                    // Try with coma separator
                    separator = ',';
                    // With ',' as the separator, the comma can no longer delimit entries, so only
                    // ';' is allowed between them.
                    isAbbreviations = ExtractAbbreviationsFromTableFooter(wpText, separator, new[] { ';' },
                        out prefix, out delimiter, out abbreviations, out spacesBefore, out spacesAfter);
                }

                return isAbbreviations;
            }
        }

        /// <summary>
        /// Parses the whole text as an optional prefix followed by entries of abbreviation,
        /// separator, description and delimiter. A single malformed entry rejects the whole text,
        /// and a few semantic checks can still reject text that passed the syntax; prefix and the
        /// entries parsed so far are returned either way.
        /// </summary>
        public static bool ExtractAbbreviationsFromTableFooter(WordText wordText, char separator, char[] delimiters,
                                                     out List<WordCharacter> prefix, out WordCharacter delimiter, out List<Abbreviation> abbreviations,
                                                     out List<WordCharacter> spacesBefore, out List<WordCharacter> spacesAfter)
        {
            bool isAbbreviations = false;
            List<WordCharacter> characters = wordText.AsCharacters;
            abbreviations = new List<Abbreviation>();
            delimiter = null;
            spacesBefore = null;
            spacesAfter = null;

            int index = 0;
            // Leading spaces are consumed even when no "Abbreviations" header follows, so index
            // then points at the first non-space character.
            ParsePrefix(characters, ref index, out prefix);

            // The separator joins the stop characters, so the abbreviation ends before it.
            var delimitersNoSpace = new List<char>(delimiters) { separator }.ToArray();
            while (index < characters.Count)
            {
                // Trace of "GDP = gross domestic product; CPI = consumer price index" with '=':
                // the abbreviation is "GDP" with its trailing space dropped, spacesBefore is one
                // space, the separator word is "=", spacesAfter is one space, the description is
                // "gross domestic product" and the entry delimiter is ";"; the next pass reads CPI
                // the same way and finds no delimiter at the end.
                var abbreviationLongForm = GetWord(characters, delimitersNoSpace, true, ref index);
                SkipSpace(characters, ref index, out spacesBefore);
                var separatorString = GetWord(characters, delimitersNoSpace, false, ref index);
                SkipSpace(characters, ref index, out spacesAfter);
                var description = GetDescriptionWord(characters, separator, delimiters, ref index);

                // Ignore spaces between pieces of information
                SkipSpace(characters, ref index);
                // Reads whatever word comes next, not only a delimiter; a word such as "and" is
                // rejected below because it is not a single character from delimiters.
                var entryDelimiter = GetWord(characters, delimitersNoSpace, false, ref index);

                // Ignore trailing spaces
                SkipSpace(characters, ref index);

                if (abbreviationLongForm == null || separatorString == null || description == null)
                {
                    isAbbreviations = false;
                    break;
                }

                // Without an entry delimiter no further entry may follow.
                if (entryDelimiter == null)
                {
                    var tempIndex = index;
                    if (GetWord(characters, delimitersNoSpace, false, ref tempIndex) != null)
                    {
                        isAbbreviations = false;
                        break;
                    }
                }
                // Example: with '=' as the separator, "a, b" fails here because the word read
                // after "a" is "," rather than "=".
                if (separatorString.Count != 1 || separatorString[0].Character != separator
                    || (entryDelimiter != null && (entryDelimiter.Count != 1 || delimiters.Contains(entryDelimiter[0].Character) == false)))
                {
                    isAbbreviations = false;
                    break;
                }

                // The abbreviation must fit AbbreviationManager.MaxLengthOfAbbreviation and be
                // shorter than its description, both counted in characters: "GDP" against "gross
                // domestic product" is 3 against 22.
                if (abbreviationLongForm.Count > AbbreviationManager.MaxLengthOfAbbreviation || abbreviationLongForm.Count >= description.Count)
                {
                    isAbbreviations = false;
                    break;
                }

                abbreviations.Add(new Abbreviation(new WordText(abbreviationLongForm), new WordText(description), false));

                if (entryDelimiter != null)
                {
                    if (entryDelimiter.Count == 1)
                        delimiter = entryDelimiter[0];
                }
                // Each good entry sets the flag again, so the result is true only when at least
                // one entry was read and the loop ended without a failed one.
                isAbbreviations = true;
            }

            // Check further semantics appart from syntax
            if (isAbbreviations && separator == ':')
            {
                // The abbreviations should not start with reference or cross reference
                var first = abbreviations.First().AbbreviationForm.Text.Trim();
                // Colon-separated reference lines such as "References: ..." also pass the syntax
                // and are rejected by their first entry.
                if (first.Equals("Reference", StringComparison.InvariantCultureIgnoreCase) ||
                    first.Equals("References", StringComparison.InvariantCultureIgnoreCase) ||
                    first.Equals("Cross Reference", StringComparison.InvariantCultureIgnoreCase) ||
                    first.Equals("Cross References", StringComparison.InvariantCultureIgnoreCase))
                {
                    isAbbreviations = false;
                }
            }
            // A single entry gets further checks, since one separator alone is weak evidence of an
            // abbreviations list.
            if (isAbbreviations && abbreviations.Count == 1)
            {
                // a single abbreviation should not contain things like "Table:"
                var wordsStrings = abbreviations.First().AbbreviationForm.WordsStrings;
                if (wordsStrings.Count > 1)
                {
                    var first = wordsStrings.First();
                    // A multi-word abbreviation starting with the table or figure header prefix
                    // from the resources looks like a caption and is rejected.
                    if (string.Equals(first, Properties.Resources.TableHeaderPrefix, StringComparison.CurrentCultureIgnoreCase) ||
                        string.Equals(first, Properties.Resources.FigureHeaderPrefix, StringComparison.CurrentCultureIgnoreCase))
                    {
                        isAbbreviations = false;
                    }
                }

                // a single abbreviation should not contain sentences or long descriptions
                if (isAbbreviations && separator == ',')
                {
                    // With ',' as the separator, a single entry also needs a description without a
                    // final period, colon or '=', at most two non-blank words in the abbreviation
                    // and at most ten in the description; "EU, European Union" passes these, while
                    // "Values, in thousands of euros per year." fails on the period.
                    var description = abbreviations.First().DescriptionForm;
                    var text = description.Text.Trim();
                    // should not end with a sentence
                    isAbbreviations = !text.EndsWith(".");
                    // should not contain colons or equal signs
                    if (isAbbreviations)
                        isAbbreviations = text.IndexOfAny(new[] { Characters.Colon, '=' }) == -1;
                    // should not contain more than 2 words in the acronym
                    if (isAbbreviations)
                        isAbbreviations = abbreviations.First().AbbreviationForm.WordsStrings.Count(s => s.Trim().Length > 0) <= 2;
                    // should not contain more than 10 words in the description
                    if (isAbbreviations)
                        isAbbreviations = description.WordsStrings.Count(s => s.Trim().Length > 0) <= 10;
                }
            }
            return isAbbreviations;
        }

        /// <summary>
        /// Recognises a leading "Abbreviations" word, case-insensitive and only in the plural,
        /// optionally followed by a colon; when it matches, index moves past it, and prefix
        /// collects the leading spaces, the word, the colon and the spaces around them.
        /// </summary>
        private static void ParsePrefix(List<WordCharacter> characters, ref int index, out List<WordCharacter> prefix)
        {
            prefix = new List<WordCharacter>();

            List<WordCharacter> spaces;
            SkipSpace(characters, ref index, out spaces);

            // Check for "Abbreviations:" prefix
            var tempIndex = index;
            char[] delimiters = { Characters.Colon };
            WordText wordText = new WordText(GetWord(characters, delimiters, false, ref tempIndex));
            if (string.Compare(wordText.Text, "Abbreviations", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                prefix.AddRange(spaces);
                prefix.AddRange(wordText.AsCharacters);

                GetWord(characters, delimiters, false, ref index);
                SkipSpace(characters, ref index, out spaces); prefix.AddRange(spaces);

                tempIndex = index;
                var sep = GetWord(characters, delimiters, false, ref tempIndex);
                // The colon comes back as a one-character word because GetWord keeps a delimiter
                // only when it starts the word; index then advances by one to step over it.
                if (sep != null && sep.Count == 1 && sep[0].Character == Characters.Colon)
                {
                    prefix.AddRange(sep);
                    index += 1;

                    SkipSpace(characters, ref index, out spaces); prefix.AddRange(spaces);
                }
            }
        }

        /// <summary>
        /// Reads the description once per entry delimiter and keeps the longest candidate that does
        /// not contain the separator. With '=' and delimiters ';' and ',', for "gross domestic
        /// product; CPI = consumer price index" the ';' candidate is "gross domestic product" and
        /// the ',' candidate runs to the end and contains '=', so the first wins.
        /// </summary>
        private static List<WordCharacter> GetDescriptionWord(List<WordCharacter> characters, char separator, char[] delimiters, ref int index)
        {
            List<WordCharacter> wordWithMaxLength = null;

            foreach (var delimiter in delimiters)
            {
                var localIndex = index;
                var word = GetWord(characters, new[] { delimiter }, true, ref localIndex);
                if (word != null)
                {
                    var delimiterIndex = word.FindLastIndex(c => (c.CharacterType != ECharacterType.Space && !delimiters.Contains(c.Character)));
                    if (delimiterIndex >= 0)
                    {
                        // Drop trailing spaces and delimiters behind the description.
                        word.RemoveRange(delimiterIndex + 1, word.Count - (delimiterIndex + 1));
                    }
                }

                // Use the longest candidate that can be found.
                // Do not accept a result that contains the separator.
                if (word != null)
                {
                    if (wordWithMaxLength == null || wordWithMaxLength.Count < word.Count)
                    {
                        if (word.All(wc => wc.Character != separator))
                            wordWithMaxLength = word;
                    }
                }
            }

            // Moving index by the candidate's length is correct only because the caller has
            // already skipped the spaces before the description and GetWord returns no leading
            // spaces.
            if (wordWithMaxLength != null)
                index += wordWithMaxLength.Count;
            return wordWithMaxLength;
        }

        /// <summary>
        /// Extracts the next complete "word" from a character string.
        /// A "word" is a character sequence as in "xx=yyy" where xx is a word, = is a word and yyy is a word.
        /// By default the space is considered not to be a part of the words, such that "x   =" will consist of two words,
        /// the first word is x, the second word is =.
        /// If includeEmbeddedSpace is set to true, words are extended to this case, such that the same abbreviation will now consist of only one word x   =.
        /// </summary>
        /// <param name="characters">The characters of a string which to use.</param>
        /// <param name="delimiters">The delimiters to end the word with.</param>
        /// <param name="includeEmbeddedSpaces">If true, the function will attempt to consume spaces unless a new word begins.</param>
        /// <param name="index">On input: Insert index. On output: Index behind the word, if it could be found.</param>
        private static List<WordCharacter> GetWord(List<WordCharacter> characters, char[] delimiters, bool includeEmbeddedSpaces, ref int index)
        {
            // lastCharacterIndex ends just past the last non-space character taken, and is used
            // below to give back trailing spaces.
            bool isFirstCharacter = true;
            int lastCharacterIndex = 0;
            List<WordCharacter> wordCharacters = null;

            if (index < characters.Count)
            {
                wordCharacters = new List<WordCharacter>();
                while (true)
                {
                    WordCharacter character = characters[index++];

                    // Spaces before the first character are consumed but not kept.
                    if (!isFirstCharacter || character.CharacterType != ECharacterType.Space)
                    {
                        wordCharacters.Add(character);
                        isFirstCharacter = false;
                        if (character.CharacterType != ECharacterType.Space)
                        {
                            lastCharacterIndex = index;
                        }
                    }

                    // A delimiter is kept and ends the word only when it is the first character
                    // taken; afterwards the check on the next character stops before any
                    // delimiter, so a delimiter always forms a one-character word.
                    if (delimiters.Contains(character.Character))
                        break;
                    if (index >= characters.Count)
                        break;
                    // Without embedded spaces, a space ends the word; with them, the word runs on
                    // through spaces until a delimiter or the end.
                    if (!includeEmbeddedSpaces && characters[index].CharacterType == ECharacterType.Space)
                        break;
                    if (delimiters.Contains(characters[index].Character))
                        break;
                }

                // Do not consume trailing spaces
                var removeCount = index - lastCharacterIndex;
                // Drops trailing spaces and moves index back onto them: reading "GDP =" with '='
                // as delimiter and embedded spaces stops before '=' with "GDP " and index 4, then
                // drops one space and leaves index at 3.
                if (removeCount > 0)
                {
                    wordCharacters.RemoveRange(wordCharacters.Count - removeCount, removeCount);
                    index = index - removeCount;
                }
            }
            // null only when index was already at or past the end of characters.
            return wordCharacters;
        }

        /// <summary>
        /// Advances past consecutive space characters and returns how many were skipped; this
        /// overload also returns the skipped characters.
        /// </summary>
        private static int SkipSpace(List<WordCharacter> characters, ref int index, out List<WordCharacter> spaceString)
        {
            spaceString = new List<WordCharacter>();
            int count = 0;
            while (index < characters.Count && characters[index].CharacterType == ECharacterType.Space)
            {
                spaceString.Add(characters[index]);
                index++;
                count++;
            }
            return count;
        }
        private static int SkipSpace(List<WordCharacter> characters, ref int index)
        {
            int count = 0;
            while (index < characters.Count && characters[index].CharacterType == ECharacterType.Space)
            {
                index++;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Tests whether the characters from index start with a footnote marker, which needs at
        /// least two characters. A marker is either one of the IsFootnoteSymbol characters, or a
        /// digit or letter judged by its superscript state and by the character after it.
        /// </summary>
        private static bool IsFootnoteIndicator(List<WordCharacter> characters, int index)
        {
            bool isFootnoteIndicator = false;

            int size = characters.Count;

            if (size - index >= 2)
            {
                var symbol = characters[index++];
                if (IsFootnoteSymbol(symbol))
                {
                    isFootnoteIndicator = true;
                }
                else
                {
                    var symbolIsDigit = Char.IsDigit(symbol.Character);
                    var symbolIsLetter = Char.IsLetter(symbol.Character);
                    if (symbolIsDigit || symbolIsLetter)
                    {
                        var symbolIsSuperscript = (symbol.FontEffect & EFontEffect.Superscript) != 0;
                        var next = characters[index];
                        var nextIsSuperscript = (next.FontEffect & EFontEffect.Superscript) != 0;
                        // When both are superscript, it is a marker if they are two digits, a
                        // repeated character, or the symbol followed by whitespace, so superscript
                        // "12" or "aa" counts.
                        if (symbolIsSuperscript && nextIsSuperscript)
                        {
                            isFootnoteIndicator = symbolIsDigit && Char.IsDigit(next.Character) ||
                                symbol.Character == next.Character ||
                                Char.IsWhiteSpace(next.Character);
                        }
                        else if (symbolIsSuperscript)
                        {
                            // A superscript digit or letter followed by normal text counts on its
                            // own.
                            isFootnoteIndicator = true;
                        }
                        else
                        {
                            // The symbol is not superscript; third is the character right after
                            // it, the same one as next, since index was advanced only once.
                            if (index < size)
                            {
                                var third = characters[index];
                                if (symbolIsLetter)
                                {
                                    // Because && binds tighter than ||, a letter counts when it is
                                    // lower case and followed by whitespace, or when it is
                                    // followed by code point 0x2E whatever its case; "a Not
                                    // applicable" counts and "A Not applicable" does not.
                                    isFootnoteIndicator = Char.IsLower(symbol.Character) &&
                                        Char.IsWhiteSpace(third.Character) ||
                                        third.Character == 0x2E;
                                }
                                else
                                {
                                    // A digit counts when followed by whitespace or by 0x2E, so "1
                                    // Excludes" is a marker.
                                    isFootnoteIndicator = Char.IsWhiteSpace(third.Character) ||
                                        third.Character == 0x2E;
                                }
                            }
                        }
                    }
                }
            }
            return isFootnoteIndicator;
        }

        /// <summary>
        /// Matches eight fixed code points that are taken as footnote symbols.
        /// </summary>
        private static bool IsFootnoteSymbol(WordCharacter character)
        {
            return character.Character == 0x2020 || character.Character == 0x2021 ||
                character.Character == 0xA7 || character.Character == 0x23 ||
                character.Character == 0x2A || character.Character == 0x24 ||
                character.Character == 0x2B || character.Character == 0x2D;
        }

        /// <summary>
        /// Joins the XML of every run element and builds a WordText from that string; the
        /// abbreviations test repeats the same steps inline.
        /// </summary>
        private static WordText WordTextFromParagraph(XElement paragraphElement)
        {
            var runs = paragraphElement.Descendants(w_r);
            return new WordText(runs.Aggregate("", (current, run) => current + run));
        }

        /// <summary>
        /// Parses the paragraph's package XML and returns its body paragraph only when there is
        /// exactly one; zero or several give null, and malformed XML makes XElement.Parse throw.
        /// </summary>
        private static XElement ParagraphElementFromXml(string xml)
        {
            XElement paragraphElement = null;
            var paragraphs = XElement.Parse(xml).Descendants(w_body).Descendants(w_p).ToList();
            if (paragraphs.Count == 1)
                paragraphElement = paragraphs[0];
            return paragraphElement;
        }

        /// <summary>
        /// Counts the paragraph as a numbered note when it is a list item, its list's first
        /// paragraph starts no earlier than the table's last cell, and the list template has
        /// exactly one level; a list that began above the table does not qualify.
        /// </summary>
        private static bool IsParagraphANumberedFooterNote(Paragraph paragraph, Table table)
        {
            bool isNumbered = false;
            var paragraphRange = paragraph.Range;
            var listParagraphs = paragraphRange.ListParagraphs;
            if (listParagraphs != null && listParagraphs.Count > 0
                && paragraphRange.ListFormat != null && paragraphRange.ListFormat.List != null
                && paragraphRange.ListFormat.List.ListParagraphs != null
                && paragraph.Range.ListFormat.List.ListParagraphs[1].Range.Start >= table.Range.Cells[table.Range.Cells.Count].Range.Start)
            {
                // check the paragraph has a list template which does not have sub-levels
                var levels = paragraph.Range.ListFormat?.ListTemplate?.ListLevels;
                if (levels != null && levels.Count == 1)
                    isNumbered = true;
            }
            return isNumbered;
        }
    }
}
