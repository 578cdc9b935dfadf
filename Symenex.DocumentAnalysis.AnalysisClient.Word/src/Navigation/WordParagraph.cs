/*
 * Builds, for one Word paragraph, a sorted map from paragraph-relative positions to runs of
 * characters that Word's range positions count but the visible text lacks, such as inline shapes,
 * comment marks, XML tag marks, field codes and hidden text. MapCorrections builds the map once by
 * running the Map passes in a fixed order over one shared SortedList, and later passes read
 * entries added by earlier ones. GetMapCorrections hands out copies, and RangeApplyFieldCorrection
 * turns a visible offset into a Word offset by adding the invisible lengths of the keys before it.
 * Keys are relative to the paragraph's Range.Start.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using Microsoft.Office.Interop.Word;

    using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
    using Symenex.DocumentAnalysis.Core.Common;

    using Range = Microsoft.Office.Interop.Word.Range;
    using Field = Microsoft.Office.Interop.Word.Field;
    using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

    public partial class WordParagraph
    {
        /// <summary>
        /// Compared by exact string with Application.Version to choose which revision-view
        /// properties are read.
        /// </summary>
        private const string Office2013 = "15.0";

        /// <summary>
        /// Filled once through MapCorrections; callers get copies, so their merging leaves this
        /// cache unchanged.
        /// </summary>
        private SortedList<int, RangeCorrection> mapCorrections;

        private readonly Paragraph paragraph;

        private Range range;

        public WordParagraph(Paragraph paragraph)
        {
            this.paragraph = paragraph;
        }

        public Range Range
        {
            get { return this.range ?? (this.range = this.paragraph.Range); }
        }

        internal SortedList<int, RangeCorrection> MapCorrections
        {
            get
            {
                return this.mapCorrections ?? (this.mapCorrections = this.GetMapCorrectionsImplementation());
            }
        }

        /// <summary>
        /// Gets a value indicating if the Revision View is set to Final or Not.
        /// </summary>
        /// <param name="document">
        /// The docuemnt for wich we are determining if the revision view is set to final or not.
        /// </param>
        /// <returns>
        /// Returns true is the revision view is set to final. If the revision view is NOT set to final, the method will return false.
        /// If for any reason the method fails, the reurn value will be false.
        /// </returns>
        private static bool RevisionsViewIsSetToFinal(Document document)
        {
            if (document.Application.Version == Office2013)
            {
                return RevisionsViewIsSetToFinalForOffice2013(document);
            }

            return RevisionsViewIsSetToFinalForVersionsNotOffice2013(document);
        }

        /// <summary>
        /// Reads View.RevisionsFilter and its Markup and View members through InvokeMember. Final
        /// here means Markup equals 0 and the view equals wdRevisionsViewFinal, and any exception,
        /// such as a missing member, gives false.
        /// </summary>
        private static bool RevisionsViewIsSetToFinalForOffice2013(Document document)
        {
            try
            {
                var windowView = document.ActiveWindow.View;
                var revisionFilter = windowView.GetType().InvokeMember("RevisionsFilter", BindingFlags.GetProperty, null, windowView, null);

                var showMarkup = (int)revisionFilter.GetType().InvokeMember("Markup", BindingFlags.GetProperty, null, revisionFilter, null) == 0;

                var viewIsSetToFinal = (WdRevisionsView)revisionFilter.GetType().InvokeMember("View", BindingFlags.GetProperty, null, revisionFilter, null) ==
                                       WdRevisionsView.wdRevisionsViewFinal;

                return showMarkup && viewIsSetToFinal;
            }
            catch (Exception)
            {
            }
            
            return false;
        }

        /// <summary>
        /// Reads View.RevisionsView and ShowRevisionsAndComments through InvokeMember. Final means
        /// the final view with markup display off, and any exception gives false.
        /// </summary>
        private static bool RevisionsViewIsSetToFinalForVersionsNotOffice2013(Document document)
        {
            try
            {
                var windowView = document.ActiveWindow.View;
                
                var viewIsSetToFinal = (WdRevisionsView)windowView.GetType().InvokeMember("RevisionsView", BindingFlags.GetProperty, null, windowView, null) == WdRevisionsView.wdRevisionsViewFinal;
                var showMarkup = (bool)windowView.GetType().InvokeMember("ShowRevisionsAndComments", BindingFlags.GetProperty, null, windowView, null);

                return viewIsSetToFinal && !showMarkup;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Collapses a story-range copy at the paragraph start, moves it one character (Move
        /// defaults to one unit when count is missing) and returns the new start minus one. A step
        /// from 40 to 41 gives 40, and one that lands at 43 gives 42.
        /// </summary>
        private static int GetActualRangeStartOfParagraph(Range range)
        {
            var storyType = range.StoryType;

            Range tmpRange = range.Document.StoryRanges[storyType];

            tmpRange.Start = range.Start;
            tmpRange.End = range.Start;

            object unit = WdUnits.wdCharacter;
            object count = Type.Missing;

            tmpRange.Move(ref unit, ref count);

            return tmpRange.Start - 1;
        }

        /// <summary>
        /// Makes a shallow copy: a new SortedList holding the same RangeCorrection instances, whose
        /// setters are private, so callers can add or replace entries without touching the cache.
        /// </summary>
        internal SortedList<int, RangeCorrection> GetMapCorrections()
        {
            return this.Clone(this.MapCorrections);
        }

        private SortedList<int, RangeCorrection> Clone(SortedList<int, RangeCorrection> list)
        {
            var newMapCorrections = new SortedList<int, RangeCorrection>();
                
            foreach (var pair in list)
            {
                newMapCorrections.Add(pair.Key, pair.Value);
            }

            return newMapCorrections;
        }

        /// <summary>
        /// Despite its name, returns the paragraph Range's Start with no adjustment; every map key
        /// is relative to this value, and RangeCalculator adds it back.
        /// </summary>
        public int GetRealIntParagraphRangeStart()
        {
            return this.Range.Start;
        }


        /// <summary>
        /// Normally the paragraph's own Range. When the revisions view counts as Final, a fresh
        /// story range from GetActualRangeStartOfParagraph to the paragraph end is scanned instead,
        /// while keys still use the unadjusted start.
        /// </summary>
        private Range GetRealRange()
        {
            var end = this.Range.End;

            Range dstRange = this.Range;
            if (RevisionsViewIsSetToFinal(this.Range.Document))
            {
                WdStoryType st = this.Range.StoryType;
                dstRange = this.Range.Document.StoryRanges[st];

                dstRange.Start = GetActualRangeStartOfParagraph(this.Range);
                dstRange.End = end;
            }

            return dstRange;
        }

        /// <summary>
        ///     Returns a sorted dictionary with characters number and size correction
        /// </summary>
        private SortedList<int, RangeCorrection> GetMapCorrectionsImplementation()
        {
            var intParagraphRangeStart = this.GetRealIntParagraphRangeStart();

            var dstRange = this.GetRealRange();

            var dicMapCorrections = new SortedList<int, RangeCorrection>();
            bool boolShowHiddenText = this.Range.Document.IsShowHiddenText();

            // Order matters: MapHiddenText runs last because IsNotHidden and
            // RangeApplyFieldCorrection read the entries already added in order to locate
            // characters. Colliding keys keep the larger length rather than adding the two.
            MapInlineShapes(dstRange, intParagraphRangeStart, dicMapCorrections);
            MapShapes(dstRange, intParagraphRangeStart, dicMapCorrections);
            MapComments(dstRange, intParagraphRangeStart, dicMapCorrections);
            MapContentControls(dstRange, intParagraphRangeStart, dicMapCorrections);
            MapXmlTags(dstRange, intParagraphRangeStart, dicMapCorrections);
            MapFields(dstRange, intParagraphRangeStart, dicMapCorrections, boolShowHiddenText);
            MapHiddenText(dstRange, intParagraphRangeStart, boolShowHiddenText, dicMapCorrections);
            return dicMapCorrections;
        }

        /// <summary>
        /// For each inline shape, adds its range length at its start relative to the paragraph, so
        /// a shape at 105 to 106 with paragraph start 100 adds key 5 with length 1. Shapes whose
        /// range equals a field's range are skipped and left to MapFields, and a failure on one
        /// shape only skips that shape.
        /// </summary>
        private static void MapInlineShapes(Range range, int intParagraphRangeStart, SortedList<int, RangeCorrection> mapCorrections)
        {
            InlineShapes inlineShapes = range.InlineShapes;
            try
            {
                for (int i = 1; i <= inlineShapes.Count; i++)
                { 
                    try
                    {
                        if (IsAFieldCode(inlineShapes[i].Range))
                        {
                            continue;
                        }

                        int intOffset = inlineShapes[i].Range.Start;
                        int intOffsetEnd = inlineShapes[i].Range.End;
                        AddRangeCorrection(mapCorrections, intOffset - intParagraphRangeStart, intOffsetEnd - intOffset);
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
        /// True when any field inside the range starts and ends exactly where the range does. The
        /// loop stops at the first match, and each Field COM object is released after it is
        /// checked.
        /// </summary>
        private static bool IsAFieldCode(Range range)
        {
            bool result = false;

            Fields fields = range.Fields;
            if (fields != null && fields.Count > 0)
            {
                for (int i = 1; i <= fields.Count && result == false; i++)
                {
                    Field field = fields[i];

                    result = (field.GetRangeStart() == range.Start) && (field.GetRangeEnd() == range.End);

                    Marshal.ReleaseComObject(field);
                }
            }

            return result;
        }

        private static void MapComments(Range range, int intParagraphRangeStart, SortedList<int, RangeCorrection> mapCorrections)
        {
            if (range.StoryType != WdStoryType.wdMainTextStory)
            {
                return;
            }

            var comments = range.Comments;
            if (comments != null && comments.Count > 0)
            {
                for (int i = 1; i <= comments.Count; i++)
                {
                    int scopeRangeEnd = comments[i].Scope.End;
                    int correctedScopeRangeEnd = scopeRangeEnd - intParagraphRangeStart;
                    
                    // Invisible characters count
                    int invisibleCharactersCount = mapCorrections.Count(item => item.Key == correctedScopeRangeEnd);
                    
                    // SortedList keys are unique, so the count above is 0 or 1 and the length is 1
                    // or 2. An entry of length 1 at that key is replaced by 2, while one of length
                    // 5 is kept.
                    AddRangeCorrection(mapCorrections, correctedScopeRangeEnd, invisibleCharactersCount + 1);
                }
            }
        }

        /// <summary>
        /// Adds a one-character correction just before each XML node's start and end that lies
        /// between the paragraph start and the scanned range's end. A node starting at 110 with
        /// paragraph start 100 adds key 9 with length 1.
        /// </summary>
        private static void MapXmlTags(Range range, int intParagraphRangeStart, SortedList<int, RangeCorrection> mapCorrections)
        {
            var xmlNodes = range.XMLNodes;
            if (xmlNodes != null && xmlNodes.Count > 0)
            {
                for (int i = 1; i <= xmlNodes.Count; i++)
                {
                    XMLNode xmlNode = xmlNodes[i];
                    int intParagraphRangeEnd = range.End;

                    int intStartPosition = xmlNode.Range.Start;
                    if (intParagraphRangeStart <= intStartPosition && intParagraphRangeEnd >= intStartPosition)
                    {
                        AddRangeCorrection(mapCorrections, (intStartPosition - intParagraphRangeStart) - 1, 1);
                    }

                    int intEndPosition = xmlNode.Range.End;
                    if (intParagraphRangeStart <= intEndPosition && intParagraphRangeEnd >= intEndPosition)
                    {
                        AddRangeCorrection(mapCorrections, (intEndPosition - intParagraphRangeStart) - 1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the first paragraph's text read without and with hidden text, and adds nothing
        /// when the two match. Otherwise it walks the full string while indexNoHidden tracks the
        /// visible one, collects each run of unmatched characters and adds one correction per run
        /// of that run's width. For visible "abc" and full "abXYc", X and Y open a run at visible
        /// index 2 with width 2, and 'c' closes it as key 2, length 2, when the map has no keys at
        /// or below 2.
        /// </summary>
        private static void MapHiddenText(
            Range range, 
            int intParagraphRangeStart, 
            bool boolShowHiddenText,
            SortedList<int, RangeCorrection> mapCorrections)
        {
            // if don't show
            if (!boolShowHiddenText)
            {
                bool boolPreviousCharacterHidden = false;
                Range realRange = range.Paragraphs[1].Range;

                var noHiddenText = realRange.Text;
                realRange.TextRetrievalMode.IncludeHiddenText = true;
                string hiddenText = realRange.Text;

                if (string.CompareOrdinal(noHiddenText, hiddenText) != 0)
                {
                    bool boolHidden = false;
                    int intHiddenWidth = 0;
                    int intIndexHiddenStart = -1;

                    // index for iterate no hidden text
                    int indexNoHidden = 0;

                    // string iteration
                    for (int i = 0; i < hiddenText.Length; i++)
                    {
                        // Skips ahead to the next field-code end character so that code text is
                        // neither matched nor counted; with no end character, i stays put and the
                        // loop moves on.
                        if (hiddenText[i] == Characters.FieldCodeStart)
                        {
                            for (int j = i; j < hiddenText.Length; j++)
                            {
                                if (hiddenText[j] == Characters.FieldCodeEnd)
                                {
                                    i = j;
                                    break;
                                }
                            }
                        }
                        else if ((noHiddenText != null) && ((indexNoHidden < noHiddenText.Length) && (noHiddenText[indexNoHidden] == hiddenText[i]))
                            && IsNotHidden(intParagraphRangeStart, indexNoHidden, intHiddenWidth, mapCorrections, realRange))
                        {
                            // A character counts as visible only if it equals the next visible
                            // character and Word reports it as not hidden; reaching one closes any
                            // open run.
                            if (boolHidden)
                            {
                                boolHidden = false;
                                int intHiddingFromPosition = intIndexHiddenStart;
                                if (boolPreviousCharacterHidden)
                                {
                                    intHiddingFromPosition = RangeApplyFieldCorrection(intHiddingFromPosition, mapCorrections, false);
                                }

                                boolPreviousCharacterHidden = false;
                                AddRangeCorrection(
                                    mapCorrections, RangeApplyFieldCorrection(intHiddingFromPosition, mapCorrections, true), intHiddenWidth);
                                intHiddenWidth = 0;
                                intIndexHiddenStart = -1;
                            }

                            indexNoHidden++;
                        }
                        else
                        {
                            // A non-matching character opens a run at the current visible index,
                            // or only widens a run already open.
                            if (!boolHidden && noHiddenText != null)
                            {
                                if (noHiddenText[indexNoHidden] == Characters.ParagraphEnd)
                                {
                                    // if there's a hidden wich is at the end of paragraph but without
                                    // space or return at the paragraph end, than this cause an endless loop.
                                    break;
                                }

                                if (indexNoHidden == 0)
                                {
                                    boolPreviousCharacterHidden = true;
                                }

                                boolHidden = true;
                                intIndexHiddenStart = indexNoHidden;
                                intHiddenWidth = 0;
                            }

                            intHiddenWidth++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Locates the candidate in Word by taking the visible index plus the open run's width (not
        /// yet in the map), correcting it through the map and adding the paragraph start. It then
        /// collapses rangeParagraph there and reads Font.Hidden: 0 returns true, and -1 (Word's
        /// True) inside a field code span rechecks at the field's result start. Any other value, or
        /// any exception, returns false.
        /// </summary>
        private static bool IsNotHidden(
            int intParagraphRangeStart, int indexNoHidden, int intHiddenWidth, SortedList<int, RangeCorrection> mapCorrections, Range rangeParagraph)
        {
            try
            {
                int intCurrentPositionResourceCorrectionApplyed = RangeApplyFieldCorrection(indexNoHidden + intHiddenWidth, mapCorrections, true);
                int intPosition = intCurrentPositionResourceCorrectionApplyed + intParagraphRangeStart;

                rangeParagraph.Start = intPosition;
                rangeParagraph.End = intPosition;
                int hidden = rangeParagraph.Font.Hidden;
                if (hidden == -1)
                {
                    Fields fields = rangeParagraph.Paragraphs[1].Range.Fields;
                    if (fields != null && fields.Count > 0)
                    {
                        foreach (Field field in rangeParagraph.Paragraphs[1].Range.Fields)
                        {
                            // Getting the hidden characters from PAGE fields give an exception.
                            if (field.Result != null)
                            {
                                if (intPosition >= (field.Code.Start - 1) && intPosition <= field.Code.End)
                                {
                                    intPosition = field.Result.Start;
                                    rangeParagraph.Start = intPosition;
                                    rangeParagraph.End = intPosition;
                                    hidden = rangeParagraph.Font.Hidden;
                                    // Released here because the break skips the release below.
                                    Marshal.ReleaseComObject(field);
                                    break;
                                }
                            }

                            Marshal.ReleaseComObject(field);
                        }
                    }
                }

                return hidden == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     Adds the starting position and length of fields in this paragraph.
        /// </summary>
        private static void MapFields(Range range, int paragraphRangeStart, SortedList<int, RangeCorrection> mapCorrections, bool boolShowHiddenText)
        {
            Fields fields = range.Fields;

            if (fields == null || fields.Count <= 0)
            {
                return;
            }

            // Holds the code end of the last mapped field. A field whose code starts at or before
            // it, such as one starting at 15 inside an outer code from 10 to 30, is only released.
            var intCurrentFieldCodeEnd = 0;

            for (int i = 1; i <= fields.Count; i++)
            {
                Field field = fields[i];

                int intFieldCodeEnd = field.Code.End;
                if (field.Code.Start > intCurrentFieldCodeEnd)
                {
                    MapField(field, range, paragraphRangeStart, boolShowHiddenText, mapCorrections);
                    intCurrentFieldCodeEnd = intFieldCodeEnd;
                }

                Marshal.ReleaseComObject(field);
            }
        }

        private static void MapField(
            Field field, Range paragraphRange, int paragraphRangeStart, bool boolShowHiddenText, SortedList<int, RangeCorrection> mapCorrections)
        {
            int paragraphRangeEnd = paragraphRange.End;
            int fieldCodeStart = field.Code.Start;
            int fieldCodeEnd = field.Code.End;

            int fieldResultEnd;
            int fieldResultStart;

            int intResultSize = field.GetResultTextSafe(!boolShowHiddenText).Length;
            bool boolHaveResult = field.HaveResult();

            // Cold fields have no result, so both result positions fall at the code end.
            if (field.Kind != WdFieldKind.wdFieldKindCold)
            {
                fieldResultStart = field.Result.Start;
                fieldResultEnd = field.Result.End;
            }
            else
            {
                fieldResultStart = field.Code.End;
                fieldResultEnd = field.Code.End;
            }

            // The field began before this paragraph, so only its end mark counts, as one
            // character, and only when it falls inside the paragraph.
            if (fieldResultStart < paragraphRangeStart)
            {
                if (fieldResultEnd >= paragraphRangeStart && fieldResultEnd <= paragraphRangeEnd)
                {
                    AddRangeCorrection(mapCorrections, fieldResultEnd - paragraphRangeStart, 1);
                }
            }
            else if (fieldCodeStart <= paragraphRangeEnd)
            {
                bool boolShowCodes = field.ShowCodes;
                WdFieldType fieldType = field.Type;
                // The hidden part is the result plus any gap between the code text end and the
                // result start, keyed just after the code text. Code starting at 105 with 8
                // characters, a result from 115 to 120 and paragraph start 100 give key 14, length
                // 7.
                if (boolShowCodes)
                {
                    fieldCodeEnd = fieldCodeStart + field.Code.Text.Length;
                    var offset = boolHaveResult ? fieldResultStart - fieldCodeEnd : 0;
                    AddRangeCorrection(mapCorrections, fieldCodeEnd - paragraphRangeStart + 1, fieldResultEnd - fieldResultStart + offset);
                }
                else
                {
                    // Hides the code plus its start and separator characters, keyed one before the
                    // code, so code from 105 to 115 gives key 4, length 12. A code starting at 100
                    // gives key -1, so the key is clamped to 0 and the length is cut by the
                    // overlap: code from 100 to 110 gives length 11.
                    int resourceParagraphCorrection = 0;
                    var key = fieldCodeStart - paragraphRangeStart - 1;
                    if (key < 0)
                    {
                        resourceParagraphCorrection = paragraphRangeStart - fieldCodeStart + 1;
                    }

                    AddRangeCorrection(mapCorrections, key < 0 ? 0 : key, fieldCodeEnd - fieldCodeStart + 2 - resourceParagraphCorrection);

                    if (boolHaveResult)
                    {
                        AddRangeCorrection(mapCorrections, fieldResultEnd - paragraphRangeStart, 1);
                    }

                    // Embed fields hide their result text length at the result start. ListNum
                    // fields add -1 there, which RangeApplyFieldCorrection subtracts, unless an
                    // existing entry of -1 or more already holds that key.
                    if (fieldType == WdFieldType.wdFieldEmbed)
                    {
                        AddRangeCorrection(mapCorrections, fieldResultStart - paragraphRangeStart, intResultSize);
                    }
                    else if (fieldType == WdFieldType.wdFieldListNum)
                    {
                        AddRangeCorrection(mapCorrections, fieldResultStart - paragraphRangeStart, -1);
                    }
                }
            }
        }

        private static void AddRangeCorrection(SortedList<int, RangeCorrection> map, int intKey, int intValue)
        {
            AddRangeCorrection(map, intKey, new RangeCorrection(intValue, 0));
        }

        /// <summary>
        /// One entry per key: a new value replaces the old one only when its InvisibleLength is
        /// larger. An existing 1 with a new 3 gives 3, an existing 3 with a new 1 stays 3, and ties
        /// keep the existing entry.
        /// </summary>
        private static void AddRangeCorrection(SortedList<int, RangeCorrection> map, int intKey, RangeCorrection value)
        {
            if (!map.ContainsKey(intKey))
            {
                map.Add(intKey, value);
            }
            else if (map[intKey].InvisibleLength < value.InvisibleLength)
            {
                map[intKey] = value;
            }
        }

        /// <summary>
        /// Walks the keys in ascending order and, while a key is below the running position (or
        /// equal to it, when boolWithEqual), adds that key's InvisibleLength. The position grows as
        /// it goes, so for keys {2:3, 6:1} and input 4, key 2 gives 7 and then key 6 gives 8. A
        /// null map returns the input unchanged.
        /// </summary>
        internal static int RangeApplyFieldCorrection(
            int intCurrentPosition, SortedList<int, RangeCorrection> sortedListRangeCorrectionMap, bool boolWithEqual)
        {
            int intCorretedPosition = intCurrentPosition;
            if (sortedListRangeCorrectionMap != null)
            {
                List<int> keyList = sortedListRangeCorrectionMap.Keys.ToList();
                for (int i = 0; i < keyList.Count; i++)
                {
                    if (keyList[i] >= intCorretedPosition && (!boolWithEqual || keyList[i] != intCorretedPosition))
                    {
                        break;
                    }

                    intCorretedPosition += sortedListRangeCorrectionMap[keyList[i]].InvisibleLength;
                }
            }

            return intCorretedPosition;
        }
    }
}
