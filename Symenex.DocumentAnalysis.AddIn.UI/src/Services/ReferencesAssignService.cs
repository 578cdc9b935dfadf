/*
 * Turns a piece of Word document text that refers to another paragraph into a REF field that
 * points at a bookmark on that paragraph, and returns the bookmark name. Assign first reads any
 * REF field already on the text to reuse its switches, and splits a leading numbering keyword from
 * the number through NumberingElement. It then captures the text's font formatting before deleting
 * its old field codes. When the target is list-numbered, holds a LISTNUM field, or auto numbering
 * is forced, it finds or creates a bookmark on the target through IBookmarker, builds REF field
 * codes from XmlParserData switch sets, and inserts the field, using a trial field to decide
 * whether the keyword goes inside it. Hidden-bookmark visibility is switched on for this and
 * restored afterward, and scratch COM ranges are released along the way.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.XmlParser;
using Bookmark = Microsoft.Office.Interop.Word.Bookmark;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;
using Field = Microsoft.Office.Interop.Word.Field;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public class ReferencesAssignService : IReferencesAssignService
    {
        /// <summary>
        /// Supplies new bookmark ids, adds bookmarks to the document and produces the name form
        /// that CreateBookmark returns; it is also exposed through the Bookmarker property.
        /// </summary>
        private readonly IBookmarker _bookmarker;
        /// <summary>
        /// When true, Assign writes a REF field even if the target has no list string and no
        /// LISTNUM field.
        /// </summary>
        private readonly bool _forceAutoNumbering;
        /// <summary>
        /// Used only as an argument to FixService.EnsureRangesForParagraphsAffectedByFix during
        /// Assign.
        /// </summary>
        private readonly DashboardViewModelBase _dashboard;

        public ReferencesAssignService(bool forceAutoNumbering, IBookmarker bookmarker, DashboardViewModelBase dashboard)
        {
            _forceAutoNumbering = forceAutoNumbering;
            _bookmarker = bookmarker;
            _dashboard = dashboard;
        }

        public IBookmarker Bookmarker { get { return _bookmarker; } }

        /// <summary>
        /// Returns the bookmark name used by the new REF field. It returns the passed bookmarkName
        /// unchanged when the target doesn't qualify for auto numbering, though old field codes are
        /// still removed. It returns null when an input range or the assigned text is null, or when
        /// any step inside the try throws.
        /// </summary>
        public async Task<string> Assign(LazyRange lazyRangeToAssign, LazyRange lazyRangeLinkTo, string bookmarkName, bool shouldSelectFix, string defaultReferenceDisplayValue)
        {
            if (lazyRangeToAssign == null || lazyRangeLinkTo == null || lazyRangeToAssign.Range?.Text == null)
            {
                return null;
            }

            var rangeLinkTo = lazyRangeLinkTo.Range;

            Range rangeToAssign;
            var rangeToAssignFull = lazyRangeToAssign.Range;

            // A REF field already on the text makes the element Text type, which keeps the whole
            // range and the decoded switches; otherwise it is Auto type, which may split off a
            // leading keyword and gets default switches in GetReferenceCodeText.
            var decodedReferenceDefinition = GetReferenceCodeParsingResult(rangeToAssignFull);
            var referenceElementFull = new NumberingElement(
                decodedReferenceDefinition != null ? ENumberingObjectType.Text : ENumberingObjectType.Auto);

            NumberingElement matchedElementLinkTo = null;
            // Taken before any field codes are removed, and only passed to the code builders,
            // which treat non-null as a target carrying a LISTNUM field.
            var oldRangeLinkTo = GetListnumResult(rangeLinkTo);
            referenceElementFull.AddPattern(rangeToAssignFull.Text, NumberingFactory.HashSetNumberingKeyWords);

            // The pattern count of this element is what GetReferenceCodeText compares with one
            // when choosing RelativeContext or ParagraphNumber.
            if (rangeLinkTo.ListFormat != null && !string.IsNullOrEmpty(rangeLinkTo.ListFormat.ListString))
            {
                matchedElementLinkTo = new NumberingElement(ENumberingObjectType.ListNumField);
                matchedElementLinkTo.AddPattern(rangeLinkTo.ListFormat.ListString, NumberingFactory.HashSetNumberingKeyWords);
            }

            // For Auto elements this moves the start past the keyword, so the field replaces only
            // the number; it also fills NumberingKeyWordSeparator, which the trial-field check
            // below reads.
            rangeToAssign = GetRangeToAssign(rangeToAssignFull, referenceElementFull);

            // Saved before ShowHidden is set to true, so the finally block can restore the user's
            // setting on every exit path.
            var showHiddenAtTheBeggining = rangeToAssignFull.Document.Bookmarks.ShowHidden;

            try
            {
                rangeToAssign.ExpandToNextFieldCode();
                FixService.EnsureRangesForParagraphsAffectedByFix(lazyRangeToAssign.StartPoint, lazyRangeToAssign.EndPoint, _dashboard, FixType.None);
                // Captured before fields change; its start later sets where the reassigned range
                // ends, since inserting a field changes text lengths.
                var rangeToRestoreEnd = rangeToAssign.GetRangeToRestoreRangeEnd();

                var initialField = rangeToAssign.GetField(WdFieldType.wdFieldRef);

                // Formatting is read from the old REF result when there is one, otherwise from the
                // text itself, and is reapplied to the new field's result so the reference keeps
                // its look.
                var underline = WdUnderline.wdUnderlineNone;
                int italic = 0, bold = 0;
                WdColor color = WdColor.wdColorBlack;

                if (initialField != null)
                {
                    italic = initialField.Result.Font.Italic;
                    bold = initialField.Result.Font.Bold;
                    underline = initialField.Result.Font.Underline;
                    color = initialField.Result.Font.Color;
                }
                else
                {
                    italic = rangeToAssign.Font.Italic;
                    bold = rangeToAssign.Font.Bold;
                    underline = rangeToAssign.Font.Underline;
                    color = rangeToAssign.Font.Color;
                }

                // Must follow the formatting capture, because it deletes the field whose result
                // supplied it.
                rangeToAssign.RemoveAllFieldCodes();

                // Looked up again here. This instance picks the branch, anchors a new bookmark at
                // its code start and is released below, while oldRangeLinkTo only feeds the code
                // builders.
                var oldListNum = GetListnumResult(rangeLinkTo);
                if (_forceAutoNumbering || IsRangeAutoNumbering(rangeLinkTo) || oldListNum != null)
                {
                    // Word lists hidden bookmarks in a Bookmarks collection only while ShowHidden
                    // is true, so this lets InitRangeBookmark see and reuse hidden bookmarks on
                    // the target.
                    rangeToAssignFull.Document.Bookmarks.ShowHidden = true;

                    // A caller-supplied name wins; otherwise a bookmark spanning exactly the
                    // target is reused or a new one is created.
                    bookmarkName = string.IsNullOrEmpty(bookmarkName) ? await InitRangeBookmark(rangeLinkTo, oldListNum) : bookmarkName;

                    rangeToAssign.TrimEscapeCharsAtTheEnd();

                    // Order matters: when a REF was parsed, both builders write into the same
                    // decodedReferenceDefinition object. The as-is text must therefore be produced
                    // before the second call clears SuppressTheAboveNumberInRelativeContext on it.
                    var referenceCodeTextWithT = GetReferenceCodeTextAsIs(bookmarkName, referenceElementFull, matchedElementLinkTo, oldRangeLinkTo, decodedReferenceDefinition);
                    var referenceCodeTextWithoutT = GetReferenceCodeTextExcludeTSwitch(bookmarkName, referenceElementFull, matchedElementLinkTo, oldRangeLinkTo, decodedReferenceDefinition);

                    AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(rangeToAssignFull, () =>
                    {
                        Field fieldNew;
                        // With a keyword split off, a trial field without
                        // SuppressTheAboveNumberInRelativeContext is inserted and deleted only to
                        // read its result. If that result already begins with keyword plus
                        // separator, e.g. "Section 2.1" for keyword "Section" and separator " ",
                        // the field replaces the whole range including the typed keyword.
                        // Otherwise the keyword text stays and the as-is field goes after it.
                        if (!string.IsNullOrEmpty(referenceElementFull.NumberingKeyWord))
                        {
                            fieldNew = rangeToAssign.Fields.Add(rangeToAssign, WdFieldType.wdFieldRef, referenceCodeTextWithoutT);
                            var fieldResult = fieldNew.GetResultTextSafe(false);
                            fieldNew.Delete();
                            if (fieldResult.StartsWith((referenceElementFull.NumberingKeyWord + referenceElementFull.NumberingKeyWordSeparator) ?? string.Empty))
                            {
                                fieldNew = rangeToAssignFull.Fields.Add(rangeToAssignFull, WdFieldType.wdFieldRef, referenceCodeTextWithoutT);
                            }
                            else
                            {
                                fieldNew = rangeToAssignFull.Fields.Add(rangeToAssign, WdFieldType.wdFieldRef, referenceCodeTextWithT);
                            }
                        }
                        else
                        {
                            fieldNew = rangeToAssign.Fields.Add(rangeToAssign, WdFieldType.wdFieldRef, referenceCodeTextWithT);
                        }

                        // Each property is written only when it differs from the captured value.
                        if (fieldNew.Result.Font.Underline != underline) fieldNew.Result.Font.Underline = underline;
                        if (fieldNew.Result.Font.Bold != bold) fieldNew.Result.Font.Bold = bold;
                        if (fieldNew.Result.Font.Italic != italic) fieldNew.Result.Font.Italic = italic;
                        if (fieldNew.Result.Font.Color != color) fieldNew.Result.Font.Color = color;

                        // The end is recomputed because field insertion changed the text length:
                        // it is set one before rangeToRestoreEnd's start, or one before the
                        // document end when none was found. A restore range starting at 250, for
                        // example, gives End 249, and the full range gets the same end so the
                        // selection below covers the new field.
                        rangeToAssign.End = rangeToRestoreEnd != null
                                                ? rangeToRestoreEnd.Start - 1
                                                : rangeToAssign.Document.Content.End - 1;
                        rangeToAssignFull.End = rangeToAssign.End;

                    }, false);
                }

                if (shouldSelectFix)
                    rangeToAssignFull.Select();

                if (rangeToRestoreEnd != null)
                    Marshal.ReleaseComObject(rangeToRestoreEnd);

                if (oldListNum != null)
                    Marshal.ReleaseComObject(oldListNum);

                return bookmarkName;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                rangeToAssignFull.Document.Bookmarks.ShowHidden = showHiddenAtTheBeggining;
                Marshal.ReleaseComObject(rangeToAssign);
            }
        }

        /// <summary>
        /// Always returns a new Duplicate, which the caller releases. Text elements get it
        /// untouched. For other elements the separator is recorded and the start moves right by the
        /// keyword offset, so an offset of 8 moves it eight characters; an offset of 0 leaves it in
        /// place.
        /// </summary>
        private static Range GetRangeToAssign(Range rangeToAssignFull, NumberingElement numberingElement)
        {            
            var rangeToAssign = rangeToAssignFull.Duplicate;

            if (numberingElement.Type == ENumberingObjectType.Text)
                return rangeToAssign;

            var keywordOffset = NumberingElement.GetKeywordOffset(numberingElement.NumberingKeyWord, numberingElement.PatternArrayRaw);

            numberingElement.NumberingKeyWordSeparator = NumberingElement.GetKeywordSeparator(rangeToAssignFull.Text, numberingElement.NumberingKeyWord);

            if (keywordOffset == 0)
                return rangeToAssign;

            object units = WdUnits.wdCharacter;
            object count = keywordOffset;

            rangeToAssign.MoveStart(ref units, ref count);

            return rangeToAssign;
        }

        /// <summary>
        /// Collects the run of space, hyphen or LineBrake characters that directly follows the
        /// prefix length in the range text and stops at the first other character. For example,
        /// with prefix "Art." and text "Art.  5", it returns the two characters after "Art." when
        /// both are in HashsetSpaces. It returns an empty string for a null range, an empty prefix,
        /// or text no longer than the prefix.
        /// </summary>
        private string GetNumberingSpaceFromRange(Range rangeToAssign, string numberingPrefix)
        {
            if (string.IsNullOrEmpty(numberingPrefix) || rangeToAssign == null)
                return string.Empty;

            var rangeText = rangeToAssign.Text;

            if (string.IsNullOrEmpty(rangeText))
                return string.Empty;

            if (rangeText.Length <= numberingPrefix.Length)
                return string.Empty;

            var sb = new StringBuilder();


            for (int i = numberingPrefix.Length; i < rangeText.Length; i++)
            {
                var c = rangeText[i];

                if (!Characters.HashsetSpaces.Contains(c) && !Characters.HashsetHyphens.Contains(c) && c != Characters.LineBrake)
                    break;

                sb.Append(c);
            }

            return sb.ToString();
        }

        private static string GetReferenceCodeText(string bookmarkName, NumberingElement referenceElement, NumberingElement elementLinkTo, Field listnumLinkTo, XmlParserData.DecodeReferenceDefinitionResult autoReferenceCodeParsingResult, ERefSwitch excludeRefSwitch)
        {
            // Without a parsed REF, an empty result object is created to receive the bookmark and
            // switches.
            if (autoReferenceCodeParsingResult == null)
                autoReferenceCodeParsingResult = new XmlParserData.DecodeReferenceDefinitionResult();

            autoReferenceCodeParsingResult.RefBookmark = bookmarkName;

            // Auto elements discard any parsed switches and start from
            // SeparatorAndNumberingPrefix, FormatAll and UpdateRef.
            if (referenceElement.Type.HasFlag(ENumberingObjectType.Auto))
            {
                autoReferenceCodeParsingResult = new XmlParserData.DecodeReferenceDefinitionResult
                {
                    RefBookmark = bookmarkName,
                    RefSwitch = ERefSwitch.SeparatorAndNumberingPrefix | ERefSwitch.FormatAll | ERefSwitch.UpdateRef
                };

                // ParagraphNumber is added when the reference text has one part, or two parts
                // whose first equals the detected keyword when trimmed and compared ignoring case.
                // Pattern parts "Section" and "2" with keyword "Section" qualify, for example.
                if (referenceElement.PatternArray.Count == 1 ||
                    (!string.IsNullOrEmpty(referenceElement.NumberingKeyWord) && referenceElement.PatternArray.Count == 2 &&
                     string.Compare(referenceElement.NumberingKeyWord.Trim(), referenceElement.PatternArray[0].Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                    )
                {
                    autoReferenceCodeParsingResult.RefSwitch |= ERefSwitch.ParagraphNumber;
                }
                else if (string.IsNullOrEmpty(referenceElement.NumberingKeyWord) && referenceElement.PatternArray.Count == 2 && NumberingFactory.HashSetNumberingKeyWords.Contains(referenceElement.PatternArray[0]))
                {
                    autoReferenceCodeParsingResult.RefSwitch |= ERefSwitch.ParagraphNumber;
                }
                else if (listnumLinkTo != null)
                {
                    if (elementLinkTo != null && elementLinkTo.PatternArray.Count > 1)
                    {
                        autoReferenceCodeParsingResult.RefSwitch |= ERefSwitch.RelativeContext;
                        autoReferenceCodeParsingResult.RefSwitch &= ~ERefSwitch.SuppressNonDigitNonDelimiterText;
                        autoReferenceCodeParsingResult.RefSwitch &= ~ERefSwitch.SuppressTheAboveNumberInRelativeContext;
                    }
                }
                else if (elementLinkTo != null && elementLinkTo.PatternArray.Count > 1)
                {
                    autoReferenceCodeParsingResult.RefSwitch |= ERefSwitch.ParagraphNumber;
                    autoReferenceCodeParsingResult.RefSwitch &= ~ERefSwitch.SuppressNonDigitNonDelimiterText;
                }
            }
                        
            // Applied last, after every addition above, so the caller's exclusion mask takes
            // effect on the final switch set.
            autoReferenceCodeParsingResult.RefSwitch &= ~excludeRefSwitch;

            return autoReferenceCodeParsingResult.GetReferenceCode();
        }

        /// <summary>
        /// Passes ERefSwitch.Invalid as the mask cleared at the end; Assign uses this text when the
        /// keyword stays outside the field, or when no keyword was found.
        /// </summary>
        private static string GetReferenceCodeTextAsIs(string bookmarkName, NumberingElement referenceElement, NumberingElement elementLinkTo, Field listnumLinkTo, XmlParserData.DecodeReferenceDefinitionResult autoReferenceCodeParsingResult)
        {
            return GetReferenceCodeText(bookmarkName, referenceElement, elementLinkTo, listnumLinkTo, autoReferenceCodeParsingResult, ERefSwitch.Invalid);
        }

        /// <summary>
        /// Clears SuppressTheAboveNumberInRelativeContext from the switch set; this text serves the
        /// trial field and the field that takes over the keyword.
        /// </summary>
        private static string GetReferenceCodeTextExcludeTSwitch(string bookmarkName, NumberingElement referenceElement, NumberingElement elementLinkTo, Field listnumLinkTo, XmlParserData.DecodeReferenceDefinitionResult autoReferenceCodeParsingResult)
        {
            return GetReferenceCodeText(bookmarkName, referenceElement, elementLinkTo, listnumLinkTo, autoReferenceCodeParsingResult, ERefSwitch.SuppressTheAboveNumberInRelativeContext);
        }

        /// <summary>
        /// True when the target's Text is null or it has a non-empty list string; Assign also
        /// accepts a LISTNUM field or the force flag.
        /// </summary>
        private static bool IsRangeAutoNumbering(Range rangeLinkTo)
        {
            return rangeLinkTo.Text == null || (rangeLinkTo.ListFormat != null && !string.IsNullOrEmpty(rangeLinkTo.ListFormat.ListString));
        }

        /// <summary>
        /// Widens the passed range by one character on each side and returns the decoded code of
        /// the first matching REF field, with its cleaned result text attached, or null when none
        /// matches.
        /// </summary>
        private static XmlParserData.DecodeReferenceDefinitionResult GetReferenceCodeParsingResult(Range rangeToAssign)
        {
            var rangeStart = rangeToAssign.Start;
            var rangeEnd = rangeToAssign.End;

            // Start moves back only when above zero; the end move is wrapped because the range may
            // already reach the end of the document.
            if (rangeToAssign.Start > 0)
                rangeToAssign.Start = rangeToAssign.Start - 1;
            try
            {
                rangeToAssign.End = rangeToAssign.End + 1;
            }
            catch { }

            try
            {
                if (rangeToAssign.Fields.Count > 0)
                {
                    // Word collections are 1-based, hence i runs from 1 to Count inclusive.
                    for (int i = 1; i <= rangeToAssign.Fields.Count; i++)
                    {
                        var field = rangeToAssign.Fields[i];
                        if (field.Type == WdFieldType.wdFieldRef)
                        {
                            // A REF counts only if its result lies inside the widened range and
                            // its code starts less than three characters after the original start.
                            // With start 100, a code at 99 or 102 qualifies; one at 103 doesn't.
                            if (field.Result.InRange(rangeToAssign) && field.Code.Start - rangeStart < 3)
                            {
                                string fieldCode = field.Code.Text;
                                string fieldResult = string.Empty;

                                if (field.Result != null)
                                {
                                    // Invisible marks and non-breaking spaces are stripped, so
                                    // RefResult holds only the plain visible text.
                                    fieldResult = field.Result.Text.Replace(Characters.LeftToRightMark.ToString(),
                                        string.Empty).Replace(Characters.NoWidthOptionalBreak.ToString(), string.Empty)
                                        .Replace(Characters.NoWidthNonBreak.ToString(), string.Empty)
                                        .Replace(Characters.SpaceNonbreaking.ToString(), string.Empty);
                                }

                                var refDef = XmlParserData.DecodeReferenceDefinition(fieldCode);
                                refDef.RefResult = fieldResult;

                                return refDef;
                            }
                        }
                    }
                }
            }
            finally
            {
                // The caller's range object was modified above, so its bounds are restored whether
                // or not a field was found.
                rangeToAssign.Start = rangeStart;
                rangeToAssign.End = rangeEnd;
            }

            return null;
        }

        /// <summary>
        /// Returns the first LISTNUM field in the range's paragraphs whose span, from code start to
        /// result end, contains the range or lies inside it. It returns null when there is none,
        /// and also whenever Word throws, since the outer catch swallows everything.
        /// </summary>
        private static Field GetListnumResult(Range rangeToAssign)
        {
            try
            {
                // A scratch duplicate is repositioned for each field to test containment, and is
                // released in finally.
                var rangeToCheck = rangeToAssign.Duplicate;

                try
                {
                    foreach (Paragraph paragraph in rangeToAssign.Paragraphs)
                    {
                        foreach (Field field in paragraph.Range.Fields)
                        {
                            if (field.Type == WdFieldType.wdFieldListNum)
                            {
                                rangeToCheck.Start = field.Code.Start;
                                rangeToCheck.End = field.Result.End;

                                if (rangeToAssign.InRange(rangeToCheck) || rangeToCheck.InRange(rangeToAssign)) return field;
                            }
                        }
                    }
                }
                finally
                {
                    Marshal.ReleaseComObject(rangeToCheck);
                }
            }
            catch{ }

            return null;
        }

        /// <summary>
        /// Returns the name of a bookmark with exactly the same start and end as range, skipping
        /// names that begin with "_toc" or "_9k" in any letter case; otherwise creates a new
        /// bookmark.
        /// </summary>
        private async Task<string> InitRangeBookmark(Range range, Field fieldListnum)
        {
            foreach (Bookmark bookmark in range.Bookmarks)
            {
                var bookmarkRange = bookmark.Range;
                if (bookmarkRange != null && (bookmarkRange.Start == range.Start) && (bookmarkRange.End == range.End) && !bookmark.Name.StartsWith("_toc", StringComparison.OrdinalIgnoreCase) && !bookmark.Name.StartsWith("_9k", StringComparison.OrdinalIgnoreCase))
                {
                    return bookmark.Name;
                }
            }

            return await CreateBookmark(range, fieldListnum);
        }

        /// <summary>
        /// When the range text does not begin with a numbering keyword, the single character just
        /// before the range is rewritten as itself followed by numberingPrefix and numberingSpace.
        /// For example, " " with "Section" and " " becomes " Section ". When the text does begin
        /// with a keyword, that preceding character is deleted instead; either way, range's start
        /// then moves to rangeTemp's start.
        /// </summary>
        private void ApplyPrefix(string numberingPrefix, string numberingSpace, Range range)
        {
            if (range == null)
                return;

            if (!string.IsNullOrEmpty(numberingPrefix) || !string.IsNullOrEmpty(numberingSpace))
            {
                var rangeTemp = range.Duplicate;

                try
                {
                    if (string.IsNullOrEmpty(GetNumberingPrefixFromTheBeginningOfString(range.Text)))
                    {
                        rangeTemp.Start = rangeTemp.Start - 1;
                        rangeTemp.End = rangeTemp.Start + 1;
                        var currentText = rangeTemp.Text;

                        var textPerhapsNumbering = string.Format("{0}{1}{2}", currentText, numberingPrefix, numberingSpace);

                        rangeTemp.Text = textPerhapsNumbering;
                    }
                    else
                    {
                        rangeTemp.Start = rangeTemp.Start - 1;
                        rangeTemp.End = rangeTemp.Start + 1;

                        rangeTemp.Delete();
                    }

                    range.Start = rangeTemp.Start;
                }
                finally
                {
                    Marshal.ReleaseComObject(rangeTemp);
                }
            }
        }

        /// <summary>
        /// Checks the word just before range. If it starts with a numbering keyword and pulling
        /// range's start back to it adds no paragraph, range is extended in place and the keyword
        /// is returned; otherwise range is unchanged and an empty string is returned.
        /// </summary>
        private string TryExtendRangeToPickupLeadingNumberingPrefix(Range range)
        {
            if (range == null) return string.Empty;

            var rangeBefore = range.Previous(WdUnits.wdWord, 1);

            var rangeBeforePrefix = GetNumberingPrefixFromTheBeginningOfString(rangeBefore.Text);

            if (!string.IsNullOrEmpty(rangeBeforePrefix))
            {
                var rangeTwo = range.Duplicate;
                rangeTwo.Start = rangeBefore.Start;

                if (rangeTwo.Paragraphs.Count == range.Paragraphs.Count)
                {
                    range.Start = rangeTwo.Start;
                    Marshal.ReleaseComObject(rangeTwo);

                    return rangeBeforePrefix;
                }

                Marshal.ReleaseComObject(rangeTwo);
            }

            return string.Empty;
        }

        /// <summary>
        /// Field results are checked before the plain text, so a keyword produced by a field in the
        /// range takes precedence; a null from the helper becomes an empty string.
        /// </summary>
        private string GetNumberingPrefixFromRange(Range range)
        {
            if (range == null)
                return string.Empty;

            foreach (Field field in range.Fields)
            {
                var numberingPrefixFromTheBegginingOfString = GetNumberingPrefixFromTheBeginningOfString(field.Result?.Text);
                if (!string.IsNullOrEmpty(numberingPrefixFromTheBegginingOfString))
                    return numberingPrefixFromTheBegginingOfString;
            }

            var value = GetNumberingPrefixFromTheBeginningOfString(range.Text);

            if (!string.IsNullOrEmpty(value))
                return value;
            return string.Empty;
        }

        /// <summary>
        /// Splits on HashsetSpaces, takes the first token cut at the first LineBrake, and returns
        /// that part if it is a keyword, otherwise the first keyword it starts with. It returns
        /// null for null, empty or all-space text. For example, "Section3.1 applies" gives
        /// "Section3.1", which returns "Section" if the set holds it; with keywords that prefix one
        /// another, the match depends on the set's enumeration order.
        /// </summary>
        private string GetNumberingPrefixFromTheBeginningOfString(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var textParts = text.Split(Characters.HashsetSpaces.ToArray(), StringSplitOptions.RemoveEmptyEntries);

                if (textParts.Length == 0)
                    return null;

                var textFirstPart = textParts[0].Split(new char[] { Characters.LineBrake }, StringSplitOptions.RemoveEmptyEntries);

                if (textFirstPart.Length > 0)
                {
                    var firstPart = textFirstPart[0];

                    if (NumberingFactory.HashSetNumberingKeyWords.Contains(firstPart))
                    {
                        return firstPart;
                    }

                    foreach (var keyWord in NumberingFactory.HashSetNumberingKeyWords.ToList())
                    {
                        if (firstPart.StartsWith(keyWord))
                        {
                            return keyWord;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With a LISTNUM field, the bookmark is a collapsed point at the field code's start;
        /// otherwise it spans the target's first paragraph minus its last character, the paragraph
        /// mark. The returned name is the marker prefix joined with the bookmarker's
        /// GetEncryptedBookmarkName of the added name.
        /// </summary>
        private async Task<string> CreateBookmark(Range linkTo, Field fieldListnum)
        {
            Range bookmarkRange = null;

            try
            {
                if (fieldListnum != null)
                {
                    bookmarkRange = linkTo.Duplicate;
                    var fieldStart = 0;
                    bookmarkRange.Start = fieldStart = fieldListnum.Code.Start;
                    bookmarkRange.End = fieldStart;

                }
                else
                {
                    bookmarkRange = linkTo.Paragraphs.First.Range;
                    bookmarkRange.End--;
                }

                // A fresh id from the bookmarker is wrapped in ReferenceSourceMarker, whose prefix
                // starts the returned name.
                var newBookmarkId = new ReferenceSourceMarker(_bookmarker.GetNewId());
                var prefix = newBookmarkId.GetPrefix();

                var bookmarker = _bookmarker;
                var bookmarkName = await _bookmarker.Add(newBookmarkId, bookmarkRange);

                return prefix + bookmarker.GetEncryptedBookmarkName(bookmarkName.ToString());
            }
            finally
            {
                // Released whichever branch created it, including when Add throws.
                if (bookmarkRange != null)
                {
                    Marshal.ReleaseComObject(bookmarkRange);
                }
            }
        }
    }
}
