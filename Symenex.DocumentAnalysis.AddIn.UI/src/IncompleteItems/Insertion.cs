/*
 * Inserts marked-up text, with optional brackets, at the Word selection and formats it run by run.
 * The constructor captures the selection, widened back over an adjoining field, as _selectedRange.
 * Inside one custom undo record, InsertText pads with spaces and writes the plain text of all runs
 * at once. It then walks the runs backwards, moving _selectedRange onto each one to add its prefix
 * or postfix and apply its formatting. Every helper works by moving and selecting that one shared
 * range, so their order matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems
{
    public class Insertion
    {
        /// <summary>
        /// Endings that show a range runs to the end of a paragraph or a table cell.
        /// </summary>
        private const string ParagraphsSeparator = "\r";
        private const string CellsSeparator = "\r\u0007";
        /// <summary>
        /// CopyFormat does not carry these font names onto brackets; it uses the run's own font
        /// instead.
        /// </summary>
        private static readonly HashSet<string> BracketBreakingFonts = new HashSet<string> { "Wingdings" };

        /// <summary>
        /// When this character sits just before the selection, GetRangeWithFieldCode widens the
        /// range back over a field.
        /// </summary>
        private static readonly char RightFieldCodeEdge = System.Convert.ToChar(8206);
        private readonly ILiveLinkService _liveLinkService;
        private readonly Range _selectedRange;
        /// <summary>
        /// CopyFormat fills these and PasteFormat applies them, so the two must run in that order.
        /// </summary>
        private string _bufferFontName;
        private float _bufferFontSize;

        public Insertion(Application application, ILiveLinkService liveLinkService = null)
        {
            _liveLinkService = liveLinkService;
            // The target is fixed here, so create the object while the selection is where the text
            // should go.
            _selectedRange = GetRangeWithFieldCode(application);
        }

        private string UndoLabel(string title)
        {
            if (!string.IsNullOrEmpty(title))
                return title;
            return Resources.InsertTextUndoLabelPlaceholder;
        }

        /// <summary>
        /// Concatenates the starting pattern, the body, a run holding the title and the ending
        /// pattern, skipping empty patterns and body; the title run is always added. A non-empty
        /// body puts a space before the title, so body
        /// "&lt;w:r&gt;&lt;w:t&gt;x&lt;/w:t&gt;&lt;/w:r&gt;" and title "T" are followed by
        /// "&lt;w:r&gt;&lt;w:t&gt; T&lt;/w:t&gt;&lt;/w:r&gt;".
        /// </summary>
        public string GetMarkupToInsert(
            string body,
            string startingPattern,
            string endingPattern,
            string title,
            string styles)
        {
            string insertValue = string.Empty;

            if (!string.IsNullOrEmpty(startingPattern))
                insertValue += startingPattern;
            if (!string.IsNullOrEmpty(body))
            {
                insertValue += body;
                title = $" {title}";
            }

            string row = WordXmlFormatter.WrapRowText(title);
            insertValue += string.IsNullOrEmpty(styles) ? row : WordXmlFormatter.ApplyStyles(styles, row);
            if (!string.IsNullOrEmpty(endingPattern))
                insertValue += endingPattern;
            return insertValue;
        }

        public bool InsertText(string body, string prefix, string postfix, string styles = null, bool insertSurroundingSpacing = false, string title = null)
        {
            Range range;
            return InsertText(body, prefix, postfix, out range, styles, insertSurroundingSpacing, title);
        }

        /// <summary>
        /// Returns false if Word raises a COMException part way. Edits made before that point are
        /// not undone, and the using block still closes the undo record. On success, insertRange
        /// spans from the original selection start to the caret after the insertion.
        /// </summary>
        public bool InsertText(string body, string prefix, string postfix, out Range insertRange, string styles = null, bool insertSurroundingSpacing = false, string title = null)
        {
            insertRange = null;
            using (new CustomUndoRecord(_selectedRange.Document, UndoLabel(title)))
            {
                try
                {
                    // Kept only to decide later whether anything was replaced, and so whether to
                    // signal a change.
                    string textToReplace = _selectedRange.Text;

                    int selectionStart = _selectedRange.Start;

                    // Built before any edit, so it reads the characters around the unchanged
                    // cursor.
                    SpacingHelper spacingHelper = new SpacingHelper(_selectedRange.Application);

                    // Shrinks the range by one so the paragraph or cell mark it ends with is not
                    // overwritten.
                    if (IsSelectToEndOfCellOrParagraph(_selectedRange))
                        _selectedRange.End--;

                    ApplyRightSpace(insertSurroundingSpacing, spacingHelper);

                    List<ParsedRuns> runs = ParsedRuns.GetParsedRuns(body, prefix, postfix, styles);

                    // All run bodies go in as one plain string. When every body is empty nothing
                    // is written and the selected text stays, so the prefix and postfix then wrap
                    // the existing text.
                    ApplyBody(runs);

                    // Runs are styled last to first: each ApplyStyles call takes the current run
                    // off the end of the range and collapses to its start, so the previous run
                    // ends exactly there. The returned lengths add up to the full inserted length,
                    // brackets included; bodies "ab" and "c" with "[" and "]" give 2 + 3 = 5.
                    runs.Reverse();
                    int shift = 0;
                    foreach (ParsedRuns run in runs)
                    {
                        shift += ApplyStyles(run);
                    }

                    ApplyLeftSpace(insertSurroundingSpacing, spacingHelper);

                    MoveSelectionToEnd(insertSurroundingSpacing, spacingHelper, shift);
                    
                    insertRange = _selectedRange.Duplicate;
                    insertRange.Start = selectionStart;
                    
                    _selectedRange.Select();

                    // This line exists to trigger DocumentChanged it has to be invoked before the Dispose method of the CustomUndoRecord is invoked
                    if (_liveLinkService != null)
                        if (!string.IsNullOrEmpty(body) || !string.IsNullOrEmpty(prefix) || !string.IsNullOrEmpty(postfix) || !string.IsNullOrEmpty(textToReplace))
                            _liveLinkService.ForceDocumentChanged(title);
                }
                catch (COMException)
                {
                    return false;
                }
            }

            return true;
        }

        private void ApplyBody(IEnumerable<ParsedRuns> runs)
        {
            string bodyText = string.Join(string.Empty, runs.Select(s => s.Body));
            if (!string.IsNullOrEmpty(bodyText))
                _selectedRange.Text = bodyText;
        }

        /// <summary>
        /// Expects the range to end where the unstyled text ends. It returns the styled length,
        /// brackets included, and leaves the range collapsed at that text's start.
        /// </summary>
        private int ApplyStyles(ParsedRuns runsParser)
        {
            if (!string.IsNullOrEmpty(runsParser.Body))
            {
                _selectedRange.Start = _selectedRange.End - runsParser.Body.Length;
            }

            ApplyPrefix(runsParser.Prefix, runsParser.Font);
            ApplyPostfix(runsParser.Postfix, runsParser.Font);

            // Run formatting covers the run together with its prefix and postfix, so the brackets
            // carry the run's styles over the format pasted onto them.
            if (!string.IsNullOrEmpty(_selectedRange.Text))
            {
                // Only values that differ from the defaults are applied. Properties the markup
                // leaves unset, or turns off (which also parses to 0), keep the document's
                // existing formatting.
                if (!string.IsNullOrEmpty(runsParser.Font))
                    _selectedRange.Font.Name = runsParser.Font;
                if (runsParser.FontSize != 0)
                    _selectedRange.Font.Size = runsParser.FontSize;
                if (runsParser.Background != WdColorIndex.wdAuto)
                    _selectedRange.HighlightColorIndex = runsParser.Background;
                if (runsParser.Color != WdColor.wdColorAutomatic)
                    _selectedRange.Font.Color = runsParser.Color;
                if (runsParser.Italic != 0)
                    _selectedRange.Font.Italic = runsParser.Italic;
                if (runsParser.Underline != WdUnderline.wdUnderlineNone)
                    _selectedRange.Font.Underline = runsParser.Underline;
                if (runsParser.Bold != 0)
                    _selectedRange.Font.Bold = runsParser.Bold;
                if (runsParser.Subscript != 0)
                    _selectedRange.Font.Subscript = runsParser.Subscript;
                if (runsParser.Superscript != 0)
                    _selectedRange.Font.Superscript = runsParser.Superscript;
                if (runsParser.AllCaps != 0)
                    _selectedRange.Font.AllCaps = runsParser.AllCaps;
                if (runsParser.SmallCaps != 0)
                    _selectedRange.Font.SmallCaps = runsParser.SmallCaps;
            }

            int shift = _selectedRange.End - _selectedRange.Start;
            _selectedRange.End = _selectedRange.Start;
            _selectedRange.Select();
            return shift;
        }

        private bool IsSelectToEndOfCellOrParagraph(Range range)
        {
            return (range.Text?.EndsWith(ParagraphsSeparator) ?? false)
                || (range.Text?.EndsWith(CellsSeparator) ?? false);
        }

        /// <summary>
        /// Copies the format of the run's first character, inserts the prefix before it, and pastes
        /// that format onto the prefix. It then widens the range over prefix and run; actualEnd is
        /// the new length, e.g. 2 + 1 = 3 for "ab" with "[".
        /// </summary>
        private void ApplyPrefix(string prefix, string defaultFont)
        {
            if (!string.IsNullOrEmpty(prefix))
            {
                int actualEnd = _selectedRange.End - _selectedRange.Start + prefix.Length;
                _selectedRange.End = _selectedRange.Start + 1;
                _selectedRange.Select();
                CopyFormat(defaultFont);
                _selectedRange.End = _selectedRange.Start;
                _selectedRange.InsertTextBefore(prefix);
                _selectedRange.End = _selectedRange.Start + prefix.Length;
                PasteFormat();
                _selectedRange.End = _selectedRange.Start + actualEnd;
                _selectedRange.Select();
            }
        }

        private void CopyFormat(string defaultFont)
        {
            _selectedRange.Application.Selection.CopyFormat();
            _bufferFontName = BracketBreakingFonts.Contains(_selectedRange.Font.Name) ? defaultFont : _selectedRange.Font.Name;
            _bufferFontSize = _selectedRange.Font.Size;
        }

        /// <summary>
        /// After pasting, subscript and superscript are cleared and the buffered font name and size
        /// are set, so brackets keep normal height and a usable font.
        /// </summary>
        private void PasteFormat()
        {
            _selectedRange.Select();
            _selectedRange.Application.Selection.PasteFormat();
            if (_selectedRange.Font.Subscript != 0)
                _selectedRange.Font.Subscript = 0;
            if (_selectedRange.Font.Superscript != 0)
                _selectedRange.Font.Superscript = 0;
            _selectedRange.Font.Name = _bufferFontName;
            _selectedRange.Font.Size = _bufferFontSize;
        }

        /// <summary>
        /// Works like ApplyPrefix in reverse: the run's last character supplies the format, the
        /// postfix goes after it, and the range is widened back to the saved start.
        /// </summary>
        private void ApplyPostfix(string postfix, string defaultFont)
        {
            if (!string.IsNullOrEmpty(postfix))
            {
                int actualStart = _selectedRange.Start;
                _selectedRange.Start = _selectedRange.End - 1;
                _selectedRange.Select();
                CopyFormat(defaultFont);
                _selectedRange.Start = _selectedRange.End;
                _selectedRange.InsertTextBefore(postfix);
                _selectedRange.End = _selectedRange.Start + postfix.Length;
                PasteFormat();
                _selectedRange.Start = actualStart;
                _selectedRange.Select();
            }
        }

        private void ApplyRightSpace(bool insertSurroundingSpacing, SpacingHelper spacingHelper)
        {
            if (!string.IsNullOrEmpty(spacingHelper.RightSpace) & insertSurroundingSpacing)
            {
                _selectedRange.InsertTextAfter(spacingHelper.RightSpace);
            }
        }

        /// <summary>
        /// Works on the range collapsed before the inserted text. An empty LeftSpace inserts
        /// nothing, and setting Start to End steps past any space that was added.
        /// </summary>
        private void ApplyLeftSpace(bool insertSurroundingSpacing, SpacingHelper spacingHelper)
        {
            if (insertSurroundingSpacing)
            {
                _selectedRange.Text = spacingHelper.LeftSpace;
                _selectedRange.Start = _selectedRange.End;
            }
        }

        /// <summary>
        /// Moves the collapsed range over the inserted text. It then moves over the new right
        /// space, or over an existing space when IsNextCharSpace, so the caret lands after it.
        /// </summary>
        private void MoveSelectionToEnd(bool insertSurroundingSpacing, SpacingHelper spacingHelper, int shift)
        {
            _selectedRange.End += shift;

            if (insertSurroundingSpacing)
            {
                if (!string.IsNullOrEmpty(spacingHelper.RightSpace))
                {
                    _selectedRange.End += spacingHelper.RightSpace.Length;
                }
                else if (spacingHelper.IsNextCharSpace)
                {
                    _selectedRange.End++;
                }
            }

            
            _selectedRange.Start = _selectedRange.End;
            
        }

        /// <summary>
        /// An empty selection is returned unchanged. Otherwise, if the character just before the
        /// selection is RightFieldCodeEdge, Start walks back until the range's field count changes,
        /// and is restored if Start stops moving first. End then advances until Text changes or End
        /// stops moving, and steps back one.
        /// </summary>
        private static Range GetRangeWithFieldCode(Application application)
        {
            Range range = application.Selection.Range.Duplicate;
            string originRange = range.Text;
            if (!string.IsNullOrEmpty(originRange))
            {
                int start = range.Start;
                range.Start--;

                if (range.Text[0] == RightFieldCodeEdge)
                {
                    int count = range.Fields.Count;
                    int previousStart = -1;
                    while (range.Fields.Count == count && previousStart != range.Start)
                    {
                        previousStart = range.Start;
                        range.Start--;
                    }

                    if (range.Fields.Count == count)
                        range.Start = start;
                }
                else
                {
                    range.Start = start;
                }

                originRange = range.Text;
                long rangeEnd = 0;
                while (originRange == range.Text && rangeEnd != range.End)
                {
                    rangeEnd = range.End;
                    range.End++;
                }

                range.End--;
            }

            return range;
        }
    }
}
