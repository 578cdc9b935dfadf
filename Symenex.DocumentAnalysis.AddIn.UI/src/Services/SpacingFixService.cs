/*
 * Corrects the spacing in a Word range so it matches a replacement string, taken from entry 0 of
 * the source's FixMarkups. Fix widens a copy of the range over the spaces and no-break spaces that
 * follow it. Then, with screen updating stopped, it takes one of two paths. If the copy contains
 * whitespace, it rewrites the whitespace chunks in place. If not, it appends after the range the
 * whitespace that surrounds the trimmed replacement. ReplaceText walks the range chunk by chunk
 * with GetNextDocumentChunk and IsChunkTransition, rewrites only whitespace-only chunks and tracks
 * its position in the replacement as it goes. COM ranges created during the walk are released in
 * finally blocks.
 */
using Microsoft.Office.Interop.Word;
using Symenex.Common;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public class SpacingFixService : FixService, IGenericFixService
    {
        private readonly Document _document;
        /// <summary>
        /// Characters that let a whitespace chunk take extra characters from the replacement, so
        /// one space in the document can become several.
        /// </summary>
        private readonly HashSet<string> _spacingAppends = new HashSet<string>() { " ", "\u00A0" };

        public SpacingFixService(Document document, DashboardViewModelBase dashboard) : base(document, dashboard)
        {
            // Keeps the base class's Document in a field that the screen-updating wrapper uses.
            _document = Document;
        }

        public FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix)
        {
            if (item.FixType == FixType.None)
            {
                return FixResult.Fixed;
            }

            if (sourceToFix?.LazyRange?.Range == null)
            {
                return FixResult.Error;
            }

            // Without a FixMarkups entry at key 0 there is no target spacing, so Error is returned
            // before any edit.
            if (!sourceToFix.FixMarkups.TryGetValue(0, out var replacementText))
            {
                return FixResult.Error;
            }

            try
            {
                EnsureRangesForParagraphsAffectedByFix(sourceToFix, item.FixType);

                // fixRange stays at the original extent and is the range that is selected and
                // recorded. Widening and chunk rewriting work on separate duplicates.
                var fixRange = sourceToFix.LazyRange.Range.Duplicate;
                var wasFixed = false;

                // The lambda runs with screen updating stopped. An exception inside it is logged
                // and leaves wasFixed false, so Fix returns NotFixed rather than Error.
                AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(_document, () =>
                {
                    var range = fixRange.Duplicate;

                    try
                    {
                        AddFollowingWhitespaceToRange(range);
                        if (range.Text.Contains(" ") || range.Text.Contains("\u00A0"))
                        {
                            if (range.Text.Contains("\u00A0"))
                            {
                                replacementText = replacementText.Replace(" ", "\u00A0");
                            }

                            wasFixed = ReplaceText(range, replacementText);
                        }
                        else
                        {
                            var outOfRangeCharStr = new StringBuilder();
                            var noSpaceReplacement = replacementText.Trim();
                            // This keeps the leading and trailing whitespace that trimming removed,
                            // in order; for example, "a  " gives two spaces.
                            var everythingOutOfRange = replacementText.Remove(replacementText.Length - replacementText.TrimStart().Length, noSpaceReplacement.Length).ToList();
                            foreach (var c in everythingOutOfRange)
                            {
                                outOfRangeCharStr.Append(c);
                            }

                            // The whitespace goes after the original fixRange. Word's InsertAfter
                            // extends fixRange over the inserted text, so the selection and the
                            // fix state include it.
                            wasFixed = TryInsertTextAfter(fixRange, outOfRangeCharStr.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        AddinLogger.Instance.RecordException(ex);
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(range);
                    }
                }, true);

                if (wasFixed)
                {
                    if (shouldSelectFix)
                    {
                        fixRange?.Select();
                    }


                    UpdateFixState(sourceToFix, item, fixRange);
                }

                return wasFixed ? FixResult.Fixed : FixResult.NotFixed;
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                return FixResult.Error;
            }
        }

        // Whitepsace text isn't editable (it just auto-corrects everything into one space), so we need to break down a range
        // of mixed of text-whitespace text into smaller ranges that do (and the whitespace right after it, up to 1 including the characters we need to add)
        // and then make updates to each chunck as needed
        private bool ReplaceText(Range fixRange, string replacement)
        {
            try
            {
                var fields = fixRange.Fields;
                // The characters are captured once, before any edit. They are rebuilt from the
                // live document after each chunk, because a rewrite changes lengths and shifts
                // later positions.
                var characters = fixRange.Characters.Cast<Range>().ToList();
                // Index into the replacement consumed so far. Chunks that are not whitespace
                // advance it by their own length, so document text and replacement stay aligned.
                var replacementPosition = 0;

                while (characters.Count > 0)
                {
                    // Null means only skipped characters (field code or visible markup) remain,
                    // which ends the walk.
                    var range = GetNextDocumentChunk(characters, fields);
                    if (range == null)
                    {
                        break;
                    }

                    try
                    {
                        if (CanReplaceRangeText(range))
                        {
                            var replacementcharsToUse = GetReplacementForChunk(range, replacement, ref replacementPosition);
                            var replacementStr = new StringBuilder();
                            replacementStr.Append(replacementcharsToUse);

                            if (TrySetRangeText(range, replacementStr.ToString()))
                            {
                                AdjustRangesForInsertion(range);
                            }
                            else
                            {
                                // A failed write stops the walk and returns false. Chunks already
                                // rewritten keep their new text.
                                return false;
                            }
                        }
                        else
                        {
                            replacementPosition += range.Text.Length;
                        }

                        // On to next range
                        var next = range.End;
                        // The next pass starts at the end of the chunk just handled. That end
                        // already reflects any change in length from the rewrite.
                        var remaining = fixRange.Duplicate;
                        try
                        {
                            remaining.Start = next;
                            if (remaining.Start < remaining.End) // Still range left over, so keep going
                            {
                                characters = remaining.Characters.Cast<Range>().ToList();
                            }
                            else // No more territory to head to so drop the running list (which will kick us out of the loop)
                            {
                                characters.Clear();

                                // Adjust end of fixRange if needed
                                if (fixRange.End < next)
                                {
                                    fixRange.End = next;
                                }
                            }
                        }
                        finally
                        {
                            Marshal.ReleaseComObject(remaining);
                        }
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(range);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                return false;
            }
        }

        private string GetReplacementForChunk(Range chunkRange, string replacement, ref int replacementPosition)
        {
            // Takes as many replacement characters as the chunk is long, plus any spaces or
            // no-break spaces that follow. For chunk " " at position 1 of "a  b", the count grows
            // from 1 to 2 and stops at 'b'. The result is "  ", and the position moves to 3.
            var charsToConsume = chunkRange.Text.Length;
            while ((replacementPosition + charsToConsume <= replacement.Length - 1) && _spacingAppends.Contains(replacement[replacementPosition + charsToConsume].ToString()))
            {
                charsToConsume++;
            }


            // When the slice would reach the end of the replacement, the rest is taken instead.
            // Once the position passes the end, Min clamps it, giving an empty string that deletes
            // the chunk's whitespace.
            var replacementcharsToUse = replacementPosition + charsToConsume < replacement.Length ? replacement.Substring(replacementPosition, charsToConsume) : replacement.Substring(Math.Min(replacementPosition, replacement.Length));
            replacementPosition += charsToConsume;
            return replacementcharsToUse;
        }

        /// <summary>
        /// Logs a failed write and returns false instead of throwing, so ReplaceText can stop
        /// cleanly.
        /// </summary>
        private bool TrySetRangeText(Range range, string replacement)
        {
            try
            {
                range.Text = replacement;
                return true;
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                return false;
            }
        }

        /// <summary>
        /// Logs a failed insert and returns false, which Fix reports as NotFixed.
        /// </summary>
        private bool TryInsertTextAfter(Range range, string insert)
        {
            try
            {
                range.InsertAfter(insert);
                return true;
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                return false;
            }
        }

        private void AddFollowingWhitespaceToRange(Range range)
        {
            // Make sure we aren't alone in any whitespace ranges
            {
                var keepGoing = true;

                while (keepGoing)
                {
                    // ReSharper disable once NotAccessedVariable
                    object unit = " ";

                    // ReSharper disable once RedundantAssignment
                    object count = Type.Missing;
                    var movedForSpace = range.MoveEndWhile(ref unit, ref count);

                    // ReSharper disable once RedundantAssignment
                    unit = "\u00A0";

                    // ReSharper disable once RedundantAssignment
                    count = Type.Missing;
                    var movedForNonBreakingSpace = range.MoveEndWhile(ref unit, ref count);

                    keepGoing = movedForSpace > 0 || movedForNonBreakingSpace > 0;
                }
            }
        }

        /// <summary>
        /// Compares each candidate with the chunk's first character, not with the previous one. Any
        /// difference in whitespace, field membership, visible markup, private-use text or the
        /// listed font and highlight properties ends the chunk. For example, "ab  c" splits into
        /// "ab", "  " and "c".
        /// </summary>
        private bool IsChunkTransition(Range nextCharacter, Range firstCharacter, Fields fields)
        {
            var firstCharacterFont = firstCharacter.Font;
            var nextCharacterFont = nextCharacter.Font;

            var isPrivateUseCharacter = StringHelper.IsPrivateUseAreaCharacter(nextCharacter.Text);
            var isWhitespaceChange = (string.IsNullOrWhiteSpace(nextCharacter.Text) != string.IsNullOrWhiteSpace(firstCharacter.Text));
            var isFieldCodeOrResult = nextCharacter.IsInFieldCode(fields);
            var isVisibleMarkup = nextCharacter.IsWithinVisibleMarkupOnly(); // Word doesn't store this anywhere in the range, they just draw it as shapes
            var italicChange = nextCharacterFont.Italic != firstCharacterFont.Italic;
            var underlineChange = nextCharacterFont.Underline != firstCharacterFont.Underline;
            var boldChange = nextCharacterFont.Bold != firstCharacterFont.Bold;
            var sizeChange = nextCharacterFont.Size != firstCharacterFont.Size;
            var nameChange = nextCharacterFont.Name != firstCharacterFont.Name;
            var allCapsChange = nextCharacterFont.AllCaps != firstCharacterFont.AllCaps;
            var colorChange = nextCharacterFont.Color != firstCharacterFont.Color;
            var highlightColorChange = nextCharacter.HighlightColorIndex != firstCharacter.HighlightColorIndex;
            var strikeThroughChange = nextCharacterFont.StrikeThrough != firstCharacterFont.StrikeThrough;
            var superscriptChange = nextCharacterFont.Superscript != firstCharacterFont.Superscript;
            var subscriptChange = nextCharacterFont.Subscript != firstCharacterFont.Subscript;

            var isTransition = isPrivateUseCharacter
                               || isWhitespaceChange
                               || isFieldCodeOrResult
                               || isVisibleMarkup
                               || italicChange
                               || underlineChange
                               || boldChange
                               || sizeChange
                               || nameChange
                               || allCapsChange
                               || colorChange
                               || highlightColorChange
                               || strikeThroughChange
                               || superscriptChange
                               || subscriptChange;

            return isTransition;
        }

        private bool CanReplaceRangeText(Range range)
        {
            // Only chunks that are empty or entirely whitespace are rewritten. Visible text is
            // never replaced.
            return string.IsNullOrWhiteSpace(range.Text);
        }

        /// <summary>
        /// Always scans from the start of the list that the caller has just rebuilt. Leading
        /// characters in field code or visible markup are skipped without consuming the
        /// replacement. The character that triggers a transition is left out of the chunk, so it
        /// begins the next chunk.
        /// </summary>
        private Range GetNextDocumentChunk(List<Range> characters, Fields fields)
        {
            Range result = null;
            var index = 0;
            if (index < characters.Count)
            {
                Range firstCharacter = null;
                while (firstCharacter == null && index < characters.Count)
                {
                    var character = characters[index++];

                    var skippingCharacter = character.IsWithinVisibleMarkupOnly()
                                            || character.IsInFieldCode(fields);
                    if (!skippingCharacter)
                    {
                        firstCharacter = character;
                    }
                }

                if (firstCharacter != null)
                {
                    result = firstCharacter.Duplicate;

                    while (index < characters.Count)
                    {
                        var nextCharacter = characters[index++];
                        if (IsChunkTransition(nextCharacter, firstCharacter, fields))
                        {
                            break;
                        }

                        result.End = nextCharacter.End;
                    }
                }
            }

            return result;
        }
    }
}
