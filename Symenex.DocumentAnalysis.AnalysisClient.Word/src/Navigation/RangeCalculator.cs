/*
 * Converts paragraph-relative offsets in visible text into absolute Word story positions, and
 * finds a paragraph in the main text, the footnote or endnote story, or a section's header or
 * footer. For each end, GetWordOffset takes a copy of that paragraph's correction map from
 * WordParagraph. It passes the offset through RangeApplyFieldCorrection so that invisible content
 * is stepped over, then adds the paragraph's Range.Start. Range turns the two positions into a
 * Word Range in the start paragraph's story, and LightweightRange stores the same pair together
 * with the story type.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation
{
    using System;
    using System.Collections.Generic;

    using Microsoft.Office.Interop.Word;

    using Symenex.DocumentAnalysis.Core.Common;

    public static class RangeCalculator
    {
        /// <summary>
        /// Word collections are 1-based, so paragraphIndex is passed through as is, while
        /// sectionIndex is 0-based and shifted by one. Throws ArgumentException for any story type
        /// without a case here, including Unknown.
        /// </summary>
        public static Paragraph GetParagraph(Document document, int paragraphIndex, EStoryType storyType, int sectionIndex)
        {
            switch (storyType)
            {
                case EStoryType.MainText:
                    return document.Paragraphs[paragraphIndex];
                case EStoryType.Footnote:
                    return document.StoryRanges[WdStoryType.wdFootnotesStory].Paragraphs[paragraphIndex];
                case EStoryType.Endnote:
                    return document.StoryRanges[WdStoryType.wdEndnotesStory].Paragraphs[paragraphIndex];
                case EStoryType.HeaderOdd:
                    // The primary header or footer is the one used for the Odd story types.
                    return document.Sections[sectionIndex + 1].Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Paragraphs[paragraphIndex];
                    
                case EStoryType.HeaderEven:
                    return document.Sections[sectionIndex + 1].Headers[WdHeaderFooterIndex.wdHeaderFooterEvenPages].Range.Paragraphs[paragraphIndex];

                case EStoryType.HeaderFirst:
                    return document.Sections[sectionIndex + 1].Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].Range.Paragraphs[paragraphIndex];

                case EStoryType.FooterOdd:
                    return document.Sections[sectionIndex + 1].Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Paragraphs[paragraphIndex];

                case EStoryType.FooterEven:
                    return document.Sections[sectionIndex + 1].Footers[WdHeaderFooterIndex.wdHeaderFooterEvenPages].Range.Paragraphs[paragraphIndex];

                case EStoryType.FooterFirst:
                    return document.Sections[sectionIndex + 1].Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].Range.Paragraphs[paragraphIndex];

                default:
                    throw new ArgumentException("invalid storytype");
            }
        }

        /// <summary>
        /// The start offset is resolved against startParagraph's map and the end offset against
        /// endParagraph's map, so the two ends may lie in different paragraphs.
        /// </summary>
        public static Range Range(Document document, int startCharacterOffset, WordParagraph startParagraph, int endCharacterOffset, WordParagraph endParagraph)
        {
            var realStart = GetWordOffset(startCharacterOffset, startParagraph, true);
            var realEnd = GetWordOffset(endCharacterOffset, endParagraph, false);

            // Duplicate gives a separate Range, so setting Start and End doesn't move the range
            // cached in the WordParagraph.
            var range = startParagraph.Range.Duplicate;
            range.Start = realStart;
            range.End = realEnd;

            return range;
        }

        /// <summary>
        /// Uses the same offset resolution as Range, but keeps only the story type and the two
        /// absolute positions instead of a Word Range.
        /// </summary>
        public static LightweightRange LightweightRange(Document document, int startCharacterOffset, WordParagraph startParagraph, int endCharacterOffset, WordParagraph endParagraph)
        {
            var realStart = GetWordOffset(startCharacterOffset, startParagraph, true);
            var realEnd = GetWordOffset(endCharacterOffset, endParagraph, false);

            return new LightweightRange(startParagraph.Range.StoryType, realStart, realEnd);
        }

        /// <summary>
        /// A start resolves with equal keys included, so it steps past invisible content sitting at
        /// the offset, while an end stops before that content. With a map {5: invisible 3} and
        /// paragraph start 100, offset 5 gives 108 as a start and 105 as an end.
        /// </summary>
        private static int GetWordOffset(int characterOffset, WordParagraph paragraph, bool rangeStart)
        {
            var absoluteCharacterOffset = characterOffset;
            var rangeCorrectionMap = CreateRangeCorrectionMap(paragraph, GetListRangeDeletedCorrection(characterOffset));

            return WordParagraph.RangeApplyFieldCorrection(absoluteCharacterOffset, rangeCorrectionMap, rangeStart) + paragraph.GetRealIntParagraphRangeStart();
        }

        private static List<int[]> GetListRangeDeletedCorrection(int characterOffset)
        {
            return new List<int[]>();
        }

        /// <summary>
        /// Starts from a copy of the paragraph's map. Any deleted-range pairs are first shifted to
        /// map positions and then merged in, and this order matters because the shifting reads the
        /// unmerged map.
        /// </summary>
        private static SortedList<int, RangeCorrection> CreateRangeCorrectionMap(
            WordParagraph paragraph, 
            List<int[]> mapDeleted)
        {
            SortedList<int, RangeCorrection> mapCorrections = paragraph.GetMapCorrections();

            if (mapDeleted.Count > 0)
            {
                UpdateListRangeDeletedCorrectionToAbsoluteRanges(mapCorrections, mapDeleted);
            }

            if (mapDeleted.Count > 0)
            {
                UpdateSortedListRangeCorrectionMapWithListRangeDeleteCorrectionValues(mapDeleted, mapCorrections);
            }

            return mapCorrections;
        }

        /// <summary>
        /// Each pair is [position, length]. At an existing key the length moves from visible to
        /// invisible, so inv 1, vis 4 with length 2 becomes inv 3, vis 2. Otherwise a new entry is
        /// added with all of the length invisible.
        /// </summary>
        private static void UpdateSortedListRangeCorrectionMapWithListRangeDeleteCorrectionValues(List<int[]> listRangeDeletedCorrection, SortedList<int, RangeCorrection> sortedListRangeCorrectionMap)
        {
            for (int i = 0; i < listRangeDeletedCorrection.Count; i++)
            {
                if (sortedListRangeCorrectionMap.ContainsKey(listRangeDeletedCorrection[i][0]))
                {
                    sortedListRangeCorrectionMap[listRangeDeletedCorrection[i][0]] = new RangeCorrection(sortedListRangeCorrectionMap[listRangeDeletedCorrection[i][0]].InvisibleLength + listRangeDeletedCorrection[i][1],
                                                                                                          sortedListRangeCorrectionMap[listRangeDeletedCorrection[i][0]].VisibleLength - listRangeDeletedCorrection[i][1]);
                }
                else
                {
                    sortedListRangeCorrectionMap.Add(listRangeDeletedCorrection[i][0], new RangeCorrection(listRangeDeletedCorrection[i][1], 0));
                }
            }
        }

        /// <summary>
        /// Visits the keys in ascending order and shifts the pairs by each key's invisible length,
        /// computed as TotalLength minus VisibleLength.
        /// </summary>
        private static void UpdateListRangeDeletedCorrectionToAbsoluteRanges(SortedList<int, RangeCorrection> sortedListRangeCorrectionMap, List<int[]> listRangeDeletedCorrection)
        {
            for (int i = 0; i < sortedListRangeCorrectionMap.Keys.Count; i++)
            {
                var key = sortedListRangeCorrectionMap.Keys[i];
                var correction = sortedListRangeCorrectionMap[sortedListRangeCorrectionMap.Keys[i]].TotalLength -
                                 sortedListRangeCorrectionMap[sortedListRangeCorrectionMap.Keys[i]].VisibleLength;

                UpdateListRangeDeletedCorrectionToAbsoluteRange(listRangeDeletedCorrection, key, correction);
            }
        }

        /// <summary>
        /// Only pairs strictly after the key move, and each comparison uses the already shifted
        /// position. A pair at 10 with key 4 of invisible length 3 becomes 13, while key 10 leaves
        /// it unchanged.
        /// </summary>
        private static void UpdateListRangeDeletedCorrectionToAbsoluteRange(List<int[]> listRangeDeletedCorrection, int absoluteRangeStart, int absoluteCorrection)
        {
            for (int i = 0; i < listRangeDeletedCorrection.Count; i++)
            {
                if (absoluteRangeStart < listRangeDeletedCorrection[i][0])
                {
                    listRangeDeletedCorrection[i][0] = listRangeDeletedCorrection[i][0] + absoluteCorrection;
                }
            }
        }
    }
}
