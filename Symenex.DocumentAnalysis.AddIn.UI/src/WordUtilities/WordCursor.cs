/*
 * Answers questions about where the Word selection sits, such as story type, table, field,
 * parentheses, paragraph edges, sentence start and capitalisation, and performs small paragraph
 * insertions at it. Every call goes through WordApplication, which must be set before use. Each
 * query reads the live Selection afresh, so results reflect the caret at the moment of the call.
 * Many methods release the COM objects they obtain with Marshal.ReleaseComObject. FontProperties
 * fetches formatted XML for the characters after the caret and pulls out the first run-properties
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Microsoft.Office.Interop.Word;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public class WordCursor
    {
        /// <summary>
        /// This is the WordprocessingML 2003 namespace that Range.get_XML output uses; the element
        /// names below are built from it so that GetrPrElement can match them.
        /// </summary>
        private static readonly XNamespace Namespace =
            (XNamespace)"http://schemas.microsoft.com/office/word/2003/wordml";

        private static readonly XName Body = Namespace + "body";
        private static readonly XName RPr = Namespace + "rPr";
        private static readonly XName P = Namespace + "p";

        /// <summary>
        /// A single character before the caret that equals one of these ends the backward scan in
        /// CharactersBeforeCursorIndicateStartOfASentence.
        /// </summary>
        private static readonly string[] SentenceIndicator = { ".", "?", "!" };

        public WordCursor()
        {
        }

        public WordCursor(Application wordApplication)
        {
            WordApplication = wordApplication;
        }

        public Application WordApplication { get; set; }

        /// <summary>
        ///  Is the cursor in a table header
        /// </summary>
        public bool InTableHeader()
        {
            // HeadingFormat uses the COM True value -1 for rows marked as repeating header rows.
            return InTable() && WordApplication.Selection.Rows.HeadingFormat == -1;
        }

        /// <summary>
        ///  Is the cursor in a table
        /// </summary>
        public bool InTable()
        {
            return (bool)WordApplication.Selection.Information[WdInformation.wdWithInTable];
        }

        /// <summary>
        ///  Is the cursor in the body text
        /// </summary>
        public bool InMainStory()
        {
            return WordApplication.Selection.Range.StoryType == WdStoryType.wdMainTextStory;
        }

        /// <summary>
        ///  Is the cursor in header or footer region
        /// </summary>
        public bool InHeaderOrFooter()
        {
            switch (WordApplication.Selection.Range.StoryType)
            {
                case WdStoryType.wdEvenPagesFooterStory:
                case WdStoryType.wdFirstPageFooterStory:
                case WdStoryType.wdPrimaryFooterStory:
                case WdStoryType.wdEvenPagesHeaderStory:
                case WdStoryType.wdFirstPageHeaderStory:
                case WdStoryType.wdPrimaryHeaderStory:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///  Is the cursor in a foot note
        /// </summary>
        public bool InFootNote()
        {
            return WordApplication.Selection.Range.StoryType == WdStoryType.wdFootnotesStory;
        }

        /// <summary>
        ///  Is the cursor in an end note
        /// </summary>
        public bool InEndNote()
        {
            return WordApplication.Selection.Range.StoryType == WdStoryType.wdEndnotesStory;
        }

        /// <summary>
        ///  Is the cursor in a field
        /// </summary>
        public bool InFieldcode()
        {
            // Only fields in the first paragraph of the selection are scanned, from last to first.
            // The caret counts as inside a field when its start lies within the field's result or
            // code, with both bounds inclusive.
            var paragraph = WordApplication.Selection.Paragraphs[1];
            int position = WordApplication.Selection.Range.Start;

            for (int i = paragraph.Range.Fields.Count; i > 0; i--)
            {
                var field = paragraph.Range.Fields[i];
                if (position >= field.Result.Start && position <= field.Result.End ||
                    position >= field.Code.Start && position <= field.Code.End)
                {
                    Marshal.ReleaseComObject(paragraph);
                    Marshal.ReleaseComObject(field);
                    return true;
                }

                Marshal.ReleaseComObject(field);
            }

            Marshal.ReleaseComObject(paragraph);
            
            return false;
        }

        /// <summary>
        ///  Is the cursor positioned within a set of parentheses
        /// </summary>
        public bool InParens()
        {
            // The paragraph range is duplicated and its end set to the caret, so only the text
            // before the caret is examined.
            var range = WordApplication.Selection.Paragraphs[1].Range.Duplicate;
            range.End = WordApplication.Selection.Start;

            var startsToEnd = range.Text;
            bool answer = false;
            if (startsToEnd != null)
            {
                int lastIndexOfOp = startsToEnd.LastIndexOf(Characters.OpenParenthesis);
                int lastIndexOfCp = startsToEnd.LastIndexOf(Characters.CloseParenthesis);

                // The caret is inside parentheses when the last '(' comes after the last ')'. For
                // example, with "see (a) and (b" the last '(' is at 12 and the last ')' at 6, so
                // the result is true.
                answer = lastIndexOfOp >= 0 && lastIndexOfOp > lastIndexOfCp;
            }

            Marshal.ReleaseComObject(range);

            return answer;
        }

        /// <summary>
        /// Counts only trimmed word ranges that contain a letter, and any such word with a
        /// lowercase letter returns false at once. Otherwise the result is true when at least one
        /// word has three or more characters or there is more than one word. For example, "A B" is
        /// true, "OK" alone is false, and a paragraph with no letters is false.
        /// </summary>
        public bool InUpperCaseParagraph()
        {
            var paragraphRange = WordApplication.Selection.Paragraphs[1].Range;
            int wordsInParagraph = 0;
            int wordsInParagraphExlOneCharacterWords = 0;
            bool someWordsFoundInParagraphAreButNotAllInCaps = true;
            
            foreach (Range wordRange in paragraphRange.Words)
            {
                if (wordRange.Text != null)
                {
                    string trimmedText = wordRange.Text.Trim();
                    if (IsWord(trimmedText))
                    {
                        if (!IsUpperCase(trimmedText))
                        {
                            someWordsFoundInParagraphAreButNotAllInCaps = false;
                            break;
                        }

                        if (trimmedText.Length >= 3)
                        {
                            wordsInParagraphExlOneCharacterWords++;
                        }

                        wordsInParagraph++;
                    }
                }
                Marshal.ReleaseComObject(wordRange);
            }

            Marshal.ReleaseComObject(paragraphRange);

            return someWordsFoundInParagraphAreButNotAllInCaps && (wordsInParagraphExlOneCharacterWords > 0 || wordsInParagraph > 1);
        }

        /// <summary>
        ///  Insert a new paragraph at the cursor
        /// </summary>
        /// <param name="insertAfter">put the cursor back to its current point after inserting (true)? 
        ///                           or at the beginning of the current paragraph (false)?</param>
        public void InsertParagraphAndMoveToParagraph(bool insertAfter = true)
        {
            // After InsertParagraphAfter or InsertParagraphBefore, collapsing to the start leaves
            // the caret at the start of the expanded selection. In the false branch, the caret
            // first moves back to the paragraph start so that the new paragraph goes before the
            // whole paragraph.
            if (insertAfter)
            {
                WordApplication.Selection.InsertParagraphAfter();
                WordApplication.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
            }
            else
            {
                if (!AtBeginningOfaParagraph())
                {
                    WordApplication.Selection.Move(WdUnits.wdParagraph, -1);
                }
                WordApplication.Selection.InsertParagraphBefore();
                WordApplication.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
            }
        }

        /// <summary>
        ///  Is the cursor at a single location (ie. no characters selected)
        /// </summary>
        public bool ASingleSelection()
        {
            // A zero difference means a collapsed caret with no characters selected.
            if ((WordApplication.Selection.Range.Start - WordApplication.Selection.Range.End) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///  Insert a new paragraph at the cursor and leave the cursor at its current point
        /// </summary>
        public void InsertParagraphAndStayAtCursorBeforeInsertion()
        {
            // The range is captured before the insertion and selected again afterwards, so the
            // caret returns to where it was.
            var range = WordApplication.Selection.Range.Duplicate;
            WordApplication.Selection.InsertParagraph();
            range.Select();
        }

        /// <summary>
        /// Only lowercase letters fail, so digits and symbols count as upper case.
        /// </summary>
        private bool IsUpperCase(string word)
        {
            foreach (char letter in word)
            {
                if (char.IsLower(letter))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// At least one letter is needed, so "42" or "--" are not treated as words.
        /// </summary>
        private bool IsWord(string word)
        {
            foreach (char letter in word)
            {
                if (char.IsLetter(letter))
                {
                    return true;
                }
            }

            return false;
        }

        public bool InTitleCaseText(HashSet<string> headingPartWordList)
        {
            var paragraphRange = WordApplication.Selection.Paragraphs[1].Range;
            var paraWordText = WordText.FromStringWithNoFormatting(paragraphRange.Text);

            Marshal.ReleaseComObject(paragraphRange);

            return paraWordText.IsTitleCase(headingPartWordList);
        }
        
        public bool AtStartOfASentence()
        {
            var cursorRange = WordApplication.Selection.Range;

            // Both copies are collapsed to the selection start: one is scanned backwards and the
            // other forwards. For example, with "End. Next" and the caret before N, the backward
            // scan passes a space and stops at '.', and the forward scan finds an uppercase N, so
            // the result is true.
            var checkBeforeRange = cursorRange.Duplicate;
            var checkAfterRange = cursorRange.Duplicate;

            checkBeforeRange.Collapse(WdCollapseDirection.wdCollapseStart);
            checkAfterRange.Collapse(WdCollapseDirection.wdCollapseStart);

            bool answer = CharactersBeforeCursorIndicateStartOfASentence(checkBeforeRange) &&
                   CharactersAfterCursorIndicateStartOfASentence(checkAfterRange);


            Marshal.ReleaseComObject(checkBeforeRange);
            Marshal.ReleaseComObject(checkAfterRange);
            Marshal.ReleaseComObject(cursorRange);
            
            return answer;
        }

        /// <summary>
        /// Walks back one character at a time from the caret towards the paragraph start, skipping
        /// spaces and tabs. It stops with true at '.', '?' or '!', and with false at any other
        /// character. Reaching the paragraph start also gives true. The range passed in is reused
        /// and moved.
        /// </summary>
        private bool CharactersBeforeCursorIndicateStartOfASentence(Range cursorRange)
        {
            var answer = true;
            var paragraphRange = WordApplication.Selection.Paragraphs[1].Range;
            var paragraphStartRange = paragraphRange.Start;
            var checkRange = cursorRange;
            var start = checkRange.Start;
            var end = checkRange.End;

            while (ItIsNotTheStartOfAParagraph(start, paragraphStartRange))
            {
                start = end - 1;
                checkRange.SetRange(start, end);

                if (CharacterASentenceIndicator(checkRange.Text))
                {
                    break;
                }

                if (!CharacterASpaceOrATab(checkRange.Text))
                {
                    answer = false;
                    break;
                }

                end = start;
            }

            Marshal.ReleaseComObject(paragraphRange);

            return answer;
        }

        private static bool ItIsNotTheStartOfAParagraph(int startRange, int paragraphStartRange)
        {
            return startRange > paragraphStartRange;
        }

        private bool CharactersAfterCursorIndicateStartOfASentence(Range cursorRange)
        {
            var answer = true;
            // Subtracting one stops the scan before the paragraph mark.
            var paragraphEndRange = WordApplication.Selection.Paragraphs[1].Range.End - 1;
            var checkRange = cursorRange;
            var start = checkRange.Start;
            var end = checkRange.End;

            // Skips spaces and tabs forwards; the first other character decides the result through
            // its capitalisation. A paragraph that is only whitespace after the caret gives true.
            while (ItIsNotTheEndOfAParagraph(end, paragraphEndRange))
            {
                end = start + 1;
                checkRange.SetRange(start, end);

                if (!CharacterASpaceOrATab(checkRange.Text))
                {
                    answer = CharacterCapitalized(checkRange.Text);
                    break;
                }

                start = end;
            }

            return answer;
        }

        private static bool ItIsNotTheEndOfAParagraph(int endRange, int paragraphEndRange)
        {
            return endRange < paragraphEndRange;
        }

        private bool CharacterCapitalized(string text)
        {
            // Null or empty text counts as capitalised, so a character whose text cannot be read
            // does not veto the sentence start.
            return string.IsNullOrEmpty(text) || char.IsUpper(text, 0);
        }

        private bool CharacterASpaceOrATab(string text)
        {
            return text == " " || text == "\t";
        }

        private bool CharacterASentenceIndicator(string text)
        {
            return SentenceIndicator.Contains(text);
        }

        public bool AtBeginningOrEndOfaParagraph()
        {
            return (AtBeginningOfaParagraph() || AtEndOfaParagraph());
        }

        public bool AtBeginningOfaParagraph()
        {
            Paragraph currentPara = WordApplication.Selection.Paragraphs[1];

            // Only the first paragraph of the selection is checked, against the selection start.
            bool ans = (currentPara.Range.Start == WordApplication.Selection.Range.Start);

            Marshal.ReleaseComObject(currentPara);

            return ans;
        }

        public bool AtEndOfaParagraph()
        {
            Paragraph currentPara = WordApplication.Selection.Paragraphs[1];

            // End minus one is the position just before the paragraph mark. In an empty paragraph
            // this equals the start, which is how InAnEmptyParagraph detects it.
            bool ans = ((currentPara.Range.End - 1) == WordApplication.Selection.Range.Start);

            Marshal.ReleaseComObject(currentPara);

            return ans;
        }

        public bool InAnEmptyParagraph()
        {
            return (AtBeginningOfaParagraph() && AtEndOfaParagraph());
        }

        public char? PreviousCharacter()
        {
            char? c = null;
            Range range = WordApplication.Selection.Range;
            // At position 0 there is no previous character, so the result stays null.
            if (range.Start > 0)
            {
                Range previousRange = WordApplication.Selection.Range.Duplicate;
                previousRange.SetRange(range.Start - 1, range.Start);
                if (!string.IsNullOrEmpty(previousRange.Text))
                {
                    c = previousRange.Text[0];
                }
                Marshal.ReleaseComObject(previousRange);
            }

            Marshal.ReleaseComObject(range);
            return c;
        }

        public System.Nullable<char> NextCharacter()
        {
            Range range = WordApplication.Selection.Range;
            int endIndex = range.End;
            // Reads the single character just after the selection end. The result is null when
            // Word returns no text for it, for example at the end of the document.
            Range nxtRange = WordApplication.Selection.Range.Duplicate;
            nxtRange.SetRange(endIndex, endIndex + 1);
            char? c = null;
            if (!string.IsNullOrEmpty(nxtRange.Text))
            {
                c = nxtRange.Text[0];
            }
            Marshal.ReleaseComObject(range);
            Marshal.ReleaseComObject(nxtRange);
            return c;
        }

        /// <summary>
        ///  Gets the Microsoft Word font properties (rPr element) for the character to let
        /// the right hand edge of the cursor.
        /// </summary>
        public string FontProperties()
        {
            try
            {
                // The duplicate is extended three characters past the caret, and get_XML(false) is
                // called so that formatting is included. Any exception returns an empty string.
                int noOfCharsAroundTheCursorToGet = 3;
                Range currentRange = WordApplication.Selection.Range;

                Range oCharRange = currentRange.Duplicate;

                // Only get the character to the right of the cursor, otherwise the only
                // characters we get back are from COM text
                // e.g. the Microsoft Word internal field/anchor button
                oCharRange.MoveEnd(WdUnits.wdCharacter, noOfCharsAroundTheCursorToGet);
                string xml = oCharRange.get_XML(false);

                Marshal.ReleaseComObject(currentRange);
                Marshal.ReleaseComObject(oCharRange);

                return GetrPrElement(xml);
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        private string GetrPrElement(string xml)
        {
            // Takes rPr elements under paragraphs in the body but skips those inside pPr, which
            // belong to the paragraph mark rather than to a run. Only the first match is
            // serialised and returned, or an empty string when none is found.
            var rPr = XElement.Parse(xml)
                .Descendants(Body)
                .Descendants(P)
                .Descendants(RPr)
                .Where(x => x.Parent.Name != Namespace + "pPr")
                .Select(x => x.ToString())
                .ToList();

            if (!rPr.Any())
            {
                return string.Empty;
            }

            return rPr[0];
        }
    }
}
