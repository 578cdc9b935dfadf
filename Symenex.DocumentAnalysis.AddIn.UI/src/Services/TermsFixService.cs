/*
 * Applies corrections from the analysis results to a Word document. The only supported correction
 * sets a term instance's capitalisation to match the text held by its source view model. The
 * public Fix checks its inputs, prepares the affected paragraphs through the base class, and runs
 * the private Fix. On success it optionally selects the result and updates state, and it logs any
 * exception as an error. When revision processing is on and the range holds tracked changes, the
 * visible text is read a character at a time. Only case-only letter changes are then written, so
 * deleted characters are skipped. Otherwise the whole range text is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
    using Symenex.DocumentAnalysis.AddIn.UI.Loggers;

    using Word = Microsoft.Office.Interop.Word;

    public class TermsFixService : FixService, IGenericFixService
    {
        private static readonly char Space = Convert.ToChar(0x0020);
        private static readonly char SpaceM = Convert.ToChar(0x2003);
        private static readonly char SpaceN = Convert.ToChar(0x2002);
        private static readonly char Space14M = Convert.ToChar(0x2005);
        private static readonly char SpaceNonbreaking = Convert.ToChar(0x00A0);
        /// <summary>
        /// Holds the same U+00A0 as SpaceNonbreaking, so the split set lists that character twice;
        /// Split gives the same result either way.
        /// </summary>
        private static readonly char SpaceH = Convert.ToChar(0x00A0);

        private static readonly char[] SplitCharacters = { Space, SpaceM, SpaceN, Space14M, SpaceNonbreaking, SpaceH };
        /// <summary>
        /// When false, tracked changes are never inspected and the range text is always assigned
        /// whole.
        /// </summary>
        private readonly bool _processRevisions;

        public TermsFixService(Word.Document document, DashboardViewModelBase dashboard, bool processRevisions)
            : base(document, dashboard)
        {
            _processRevisions = processRevisions;  
        }

        public FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix)
        {
            // DoNotFix items count as Fixed without touching the document.
            if (item.FixType == FixType.DoNotFix)
            {
                return FixResult.Fixed;
            }

            if (sourceToFix?.LazyRange?.Range == null)
            {
                return FixResult.Error;
            }

            var fixResult = FixResult.Error;

            try
            {
                // Runs before any text is changed.
                EnsureRangesForParagraphsAffectedByFix(sourceToFix, item.FixType);

                Word.Range fixRange;
                var fixed_ = Fix(item.FixType, sourceToFix, sourceToFix.LazyRange.Range, out fixRange);
                fixResult = fixed_ ? FixResult.Fixed : FixResult.Error;

                if (fixed_)
                {
                    if (shouldSelectFix && fixRange != null)
                    {
                        fixRange.Select();
                    }

                    UpdateFixState(sourceToFix, item, fixRange);
                }
            }
            catch(Exception ex)
            {
                // Any exception, including NotImplementedException for an unsupported fix type, is
                // logged and reported as Error instead of reaching the caller.
                AddinLogger.Instance.RecordException(ex);
                fixResult = FixResult.Error;
            }

            return fixResult;
        }

        /// <summary>
        /// Returns false, leaving the document untouched, when the range is null, its text is
        /// empty, or the two texts split into different word counts.
        /// </summary>
        private bool Fix(FixType fixType, SourceViewModel sourceViewModel, Word.Range range, out Word.Range fixRange)
        {
            fixRange = null;

            if (range == null)
            {
                return false;
            }
            
            bool fixed_;

            switch (fixType)
            {
                case FixType.FixTermInstanceCapitalization:
                    string textStr, fullText;
                    var hasRevisions = false;

                    if (_processRevisions)
                    {
                        hasRevisions = range.Revisions.Count > 0;
                        // range.Text also holds characters inside deleted revisions, so with
                        // tracked changes the text is rebuilt from characters that are not
                        // deleted.
                        textStr = hasRevisions ? GetTextFromRange(range) : range.Text;
                    }
                    else
                    {
                        textStr = range.Text;
                    }

                    if (string.IsNullOrEmpty(textStr))
                    {
                        return false;
                    }

                    fullText = sourceViewModel.Text;

                    // A case-insensitive match is used as is: range text "acme corp" with source
                    // "Acme Corp" writes "Acme Corp".
                    if (string.Compare(textStr, fullText, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // this is needed in situations when sourceViewModel.Text contains
                        // multiple usages of the same word (from different cases)
                        var textStrArr = textStr.Split(SplitCharacters);
                        // Both texts are split on the same space set, so word i of one lines up
                        // with word i of the other.
                        var fullTextArr = fullText.Split(SplitCharacters);
                        if (textStrArr.Length != fullTextArr.Length)
                        {
                            return false;
                        }

                        // Example: range "buyers agent", source "Buyer agent" gives "Buyers
                        // agent". Letters that match ignoring case take the source's case, and the
                        // extra "s" is kept.
                        fullText = GetChangedText(textStrArr, fullTextArr, textStr );
                    }
                    
                    if (hasRevisions)
                    {
                        // The change map holds only positions whose letters differ by case, so
                        // characters inside revisions are never rewritten.
                        ChangeTextInRangeWithRevisions(range, GetChangeMap(textStr, fullText));
                    }
                    else
                    {
                        ChangeTextInRangeNoRevisions(range, fullText);
                    }

                    fixed_ = true;
                    break;

                default:
                    throw new NotImplementedException("Unexpected Fix type");
            }

            return fixed_;
        }

        /// <summary>
        /// Rebuilds the range text one character at a time, leaving out characters in prohibited
        /// revisions such as deletions. Each step takes a new range from the story, collapses it to
        /// the next start and widens it over one character. It releases the previous COM object
        /// each time.
        /// </summary>
        private string GetTextFromRange(Word.Range range)
        {
            Word.Range letterRange = null;
            var sb = new StringBuilder();

            try
            {
                object unit = Word.WdUnits.wdCharacter;

                var end = range.End;

                letterRange = range.Duplicate;
                // Collapsing to the start and moving one character leaves End one past Start, and
                // Start = End - 1 then spans exactly the first character.
                letterRange.Start = letterRange.End = range.Start;

                {
                    letterRange.Move(ref unit);
                    letterRange.Start = letterRange.End - 1;

                    while (letterRange.Start < end)
                    {
                        if (!ContainsProhibitedRevisions(letterRange, false))
                        {
                            sb.Append(letterRange.Text);
                        }

                        var nextLetterStart = letterRange.End;
                        Marshal.ReleaseComObject(letterRange);

                        // The whole story range is taken only as a fresh object to reposition, so
                        // the previous one can be released before the next step.
                        letterRange = range.Document.StoryRanges[range.StoryType];
                        letterRange.Start = letterRange.End = nextLetterStart;

                        {
                            letterRange.Move(ref unit);
                            letterRange.Start = letterRange.End - 1;
                        }
                    }
                }
            }
            finally
            {
                if (letterRange != null)
                {
                    Marshal.ReleaseComObject(letterRange);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Walks word pairs by index and needs both arrays to have the same length, which the
        /// caller checks. Within a word, each position takes the source character when the two
        /// letters match ignoring case. Otherwise it keeps the range's character. Characters past
        /// the end of the source word are kept as they are.
        /// </summary>
        private string GetChangedText(string[] textToChangeArray, string[] changingTextArray, string textToChangeAll)
        {
            StringBuilder sb = new StringBuilder();

            int textToChangeSoFar = 0;

            for (int i = 0; i < textToChangeArray.Length; i++)
            {
                string textToChange = textToChangeArray[i];
                string changingText = changingTextArray[i];
                
                // add any characters that already had been missed from text to change
                if (sb.Length > 0)
                {
                    // Copies the separator found at this offset in the original text, so an em or
                    // no-break space survives instead of becoming a plain space.
                    sb.Append(textToChangeAll[textToChangeSoFar]);
                    textToChangeSoFar++;
                }

                int changingTextLength = changingText.Length;

                for (int j = 0; j < textToChange.Length; j++)
                {
                    if (j < changingTextLength)
                    {
                        // change text only if letter is the same, but case is different
                        if (char.ToLowerInvariant(changingText[j]) == char.ToLowerInvariant(textToChange[j]))
                        {
                            sb.Append(changingText[j]);
                        }
                        else
                        {
                            sb.Append(textToChange[j]);
                        }
                    }
                    else
                    {
                        // if word length are different - stop replacing text.
                        sb.Append(textToChange[j]);
                    }

                    // Tracks the offset in the full original text so the next separator can be
                    // read from it.
                    textToChangeSoFar++;
                }
            }

            return sb.ToString();
        }

        private void ChangeTextInRangeNoRevisions(Word.Range range, List<Tuple<int, char>> changeMap)
        {
            Word.Range rangeToChange = range.Duplicate;
            var end = range.End;

            rangeToChange.End = rangeToChange.Start;

            object unit = Word.WdUnits.wdCharacter;

            for (int ii = 0; ii < changeMap.Count; ii++)
            {
                object count = changeMap[ii].Item1;
                var letter = changeMap[ii].Item2;
               
                rangeToChange.Move(ref unit, ref count);
                rangeToChange.Start = rangeToChange.End - 1;

                if ((rangeToChange.Text[0] != letter) && 
                    (char.ToLower(rangeToChange.Text[0]) == char.ToLower(letter)))
                {
                     rangeToChange.Text = letter.ToString();
                }

                rangeToChange.Start = rangeToChange.End;
            }

            if (range.End != end)
            {
                range.End = end;
            }

            Marshal.ReleaseComObject(rangeToChange);
        }

        private void ChangeTextInRangeNoRevisions(Word.Range range, string newText)
        {
            // Replaces the whole range text in one assignment.
            range.Text = newText;
        }

        /// <summary>
        /// For each map entry, moves forward by that many characters, jumping over characters
        /// inside prohibited revisions. It then writes the new letter only if it differs from the
        /// current one by case alone, so counts line up with the text that GetTextFromRange
        /// returned.
        /// </summary>
        private void ChangeTextInRangeWithRevisions(Word.Range range, List<Tuple<int, char>> changeMap)
        {
            Word.Range rangeToChange = range.Duplicate;
            var end = range.End;

            object unit = Word.WdUnits.wdCharacter;

            try
            {
                rangeToChange.End = rangeToChange.Start;

                for (int ii = 0; ii < changeMap.Count; ii++)
                {
                    var count = changeMap[ii].Item1;
                    var letter = changeMap[ii].Item2;

                    for (int ind = 1; ind <= count; ind++)
                    {
                        rangeToChange.Start = rangeToChange.End;
                        rangeToChange.Move(ref unit);
                        rangeToChange.Start = rangeToChange.End - 1;
                        
                        // Stops at the saved range end so a run of deleted characters cannot walk
                        // past the range.
                        while (ContainsProhibitedRevisions(rangeToChange, false))
                        {
                            rangeToChange.Start = rangeToChange.End;
                            rangeToChange.Move(ref unit);
                            rangeToChange.Start = rangeToChange.End - 1;

                            if (rangeToChange.End == end)
                            {
                                break;
                            }
                        }
                    }

                    if ((rangeToChange.Text[0] != letter) &&
                        (char.ToLower(rangeToChange.Text[0]) == char.ToLower(letter)))
                    {
                        rangeToChange.Text = letter.ToString();
                    }

                    rangeToChange.Start = rangeToChange.End;
                }
            }
            finally
            {
                Marshal.ReleaseComObject(rangeToChange);
            }

            // Writing letters can shrink the range, so its end is moved back to where it started.
            if (range.End < end)
            {
                range.End = end;
            }
        }

        /// <summary>
        /// With collapseRange true, only the insertion point at the start is checked; both callers
        /// pass false so the checked range is the character itself.
        /// </summary>
        private bool ContainsProhibitedRevisions(Word.Range changingRange, bool collapseRange = true)
        {
            var rangeToCheck = changingRange.Duplicate;

            if (collapseRange)
            {
                rangeToCheck.End = rangeToCheck.Start;
            }

            try
            {
                // there should be only one revision in range, but just to make sure
                // primarily for the case of nested duplicates
                if (rangeToCheck.Revisions.Count == 1)
                {
                    // With a single revision, anything except no revision, an insertion or a
                    // moved-to text counts as prohibited, for example a deletion or a format
                    // change.
                    if ((rangeToCheck.Revisions[1].Type != Word.WdRevisionType.wdNoRevision) &&
                        (rangeToCheck.Revisions[1].Type != Word.WdRevisionType.wdRevisionInsert) &&
                        (rangeToCheck.Revisions[1].Type != Word.WdRevisionType.wdRevisionMovedTo))
                    {
                        return true;
                    }

                    return false;
                }

                // With zero revisions the list stays empty and the result is false; with two or
                // more, only a deletion counts.
                var revisions = new List<Word.WdRevisionType>();

                foreach (Word.Revision revision in rangeToCheck.Revisions)
                {
                    revisions.Add(revision.Type);
                }

                return revisions.Contains(Word.WdRevisionType.wdRevisionDelete);
            }
            finally
            {
                Marshal.ReleaseComObject(rangeToCheck);
            }
        }

        // change map contains, for each letter to change, how many characters to move
        // and the new letter
        private List<Tuple<int, char>> GetChangeMap(string toChange, string changing)
        {
            // Each count is the step from the previous changed character, and the first counts
            // from the range start. Example: "acme co" against "Acme Co" gives (1,'A') and
            // (5,'C'). Comparison stops at the shorter string.
            var changeMap = new List<Tuple<int, char>>();
            var count = 1;

            for (int ii = 0; ii < toChange.Length; ii++)
            {
                if (ii >= changing.Length)
                {
                    break;
                }

                if (toChange[ii] != changing[ii] && (char.ToLower(toChange[ii]) == char.ToLower(changing[ii])))
                {
                    changeMap.Add(new Tuple<int, char>(count, changing[ii]));
                    count = 1;
                }
                else
                {
                    count++;
                }
            }

            return changeMap;
        }
    }
}
