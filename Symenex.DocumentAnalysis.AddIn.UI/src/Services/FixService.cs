/*
 * Keeps a dashboard's sources and items in step with a Word document after a fix is applied. When
 * a fix can be applied source by source, it marks the source fixed, then works out whether its
 * item is fully fixed. Other fixes mark the whole item fixed, taking the current selection as the
 * fixed range. It also finds or shifts source ranges around a given range, and recalculates the
 * lazy ranges of sources in the paragraphs a fix touches. The Word document and the dashboard
 * passed to the constructor are the state shared by the instance methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Mappers;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    /// <inheritdoc cref="IFixService" />
    public class FixService : IFixService
    {
        /// <summary>
        /// Appended to the fix type's name to form the resource key; for example a fix type named X
        /// is looked up as "XUndoText".
        /// </summary>
        private const string UndoSuffixTextIndicator = @"UndoText";

        public FixService(Document document, DashboardViewModelBase dashboard)
        {
            Document = document;
            Dashboard = dashboard;
        }

        /// <summary>
        /// Gets the dashboard in which this fix service is operating.
        /// </summary>
        protected DashboardViewModelBase Dashboard { get; }

        /// <summary>
        /// The document on which this fix service is functioning.
        /// </summary>
        protected readonly Document Document;

        /// <inheritdoc />
        public string GetUndoRecordName(FixType fixType)
        {
            return ResourceHelper.GetResourceValue(fixType + UndoSuffixTextIndicator, Resources.ResourceManager);
        }

        /// <inheritdoc/>
        public void EnsureRangesForParagraphsAffectedByFix(SourceViewModel sourceToFix, FixType fixType)
        {
            var fixStartPoint = sourceToFix?.LazyRange.StartPoint;
            var fixEndPoint = sourceToFix?.LazyRange.EndPoint;
            EnsureRangesForParagraphsAffectedByFix(fixStartPoint, fixEndPoint, Dashboard, fixType);
        }

        /// <remarks>
        /// This is being used when the user accepts a recommendation that causes changes to multiple paragraphs.
        /// This will ensure that the ranges of all other Sources in those paragraphs will be updated properly.
        /// </remarks>
        /// <summary>
        /// This ensures that the ranges of those Sources which are located in any of the paragraphs affected by a changed to 
        /// another existing Source in the given fix start / end paragraphs are updated accordingly.
        /// </summary>
        public static void EnsureRangesForParagraphsAffectedByFix(DocumentPoint fixStartPoint, DocumentPoint fixEndPoint,
            DashboardViewModelBase dashboard, FixType fixType = FixType.None)
        {
            int startParagraphIndex, endParagraphIndex;
            // The returned flag is true only for fix types that are fixable separately; otherwise
            // the indices are -1 and nothing is recalculated.
            bool affectsSeveralParagraphs = GetFixParagraphs(fixStartPoint, fixEndPoint, fixType, out startParagraphIndex, out endParagraphIndex);

            if (affectsSeveralParagraphs)
            {
                EnsureRanges(dashboard, fixStartPoint.ParagraphStory, startParagraphIndex, endParagraphIndex);
            }
        }

        public static void EnsureRanges(DashboardViewModelBase dashboard, EStoryType storyType, int startParagraphIndex, int endParagraphIndex)
        {
            var allItemsFromCurrentDocument = dashboard.AllActiveItems;
            foreach (var item in allItemsFromCurrentDocument)
            {
                foreach (var source in item.AllChildren)
                {
                    // Inclusive overlap test on paragraph indices within one story. For fix
                    // paragraphs 3 to 5, a source spanning 5 to 7 qualifies, but one spanning 6 to
                    // 8 does not.
                    if (source.LazyRange.StartPoint.ParagraphStory == storyType
                        && source.LazyRange.StartPoint.ParagraphIndex <= endParagraphIndex
                        && source.LazyRange.EndPoint.ParagraphIndex >= startParagraphIndex)
                    {
                        // The marked range is recalculated along with the lazy range, but only
                        // when the source has one.
                        source.LazyRange.EnsureRangeCalculated();
                        source.MarkedRange?.EnsureRangeCalculated();
                    }
                }
            }
        }

        public static void EnsureRanges(DashboardViewModelBase dashboard, Paragraph paragraph)
        {
            var paragraphRange = paragraph.Range;
            var storyType = paragraphRange.StoryType;
            // The section is looked up again through the story range, by the index of the
            // paragraph's first section.
            var range = paragraphRange.Document.StoryRanges[storyType];
            var index = paragraphRange.Sections.First.Index;
            var section = range.Sections[index]?.Range;

            // Counts paragraphs from the start of that section until one begins where the given
            // paragraph begins. If none matches, the count ends as the number of paragraphs in the
            // section.
            int paragraphInSectionIndex = 0;
            if (section != null)
            {
                foreach (Microsoft.Office.Interop.Word.Paragraph p in section.Paragraphs)
                {
                    if (paragraph.Range.Start == p.Range.Start)
                    {
                        break;
                    }

                    paragraphInSectionIndex++;
                }
            }
            
            if (index > 0)
            { 
                // The paragraph's position within its section is used as both the start and the
                // end index, so only sources touching that single paragraph are recalculated.
                EnsureRanges(dashboard, storyType.WdStoryTypeToEStoryType(), paragraphInSectionIndex, paragraphInSectionIndex); 
            }
        }

        /// <inheritdoc />
        public void UpdateFixState(SourceViewModel sourceToFix, ItemViewModel item, Range fixRange)
        {
            UpdateFixState(sourceToFix, item, fixRange, item.FixType);
        }

        /// <inheritdoc />
        public  void UpdateFixState(SourceViewModel sourceToFix, ItemViewModel item, Range fixRange, FixType fixType)
        {
            if (FixHelper.IsFixableSeparately(fixType))
            {
                // The source is marked before the item is evaluated, because UpdateItemFixState
                // counts this source as fixed.
                UpdateSourceFixState(sourceToFix, item, fixRange);
                UpdateItemFixState(item);
            }
            else
            {
                item.FixText = FixHelper.DetermineFixedItemText(item);
                // The current selection's range is taken as the fixed range, so the selection must
                // cover the fixed text when this runs.
                item.FixedRange = Document.Application.Selection.Range;
                item.IsFixed = true;
            }

            // Raised in both branches, after the fix state has been set.
            item.OnFixed();
        }

        public List<Range> MatchingRanges(Range range)
        {
            var matchingRanges = new List<Range>();
            var start = range.Start;
            var end = range.End;
            var epStory = range.StoryType.WdStoryTypeToEStoryType();
            foreach (var source in Dashboard.AllActiveSources)
            {
                // Only sources in the same story as the given range are considered, since start
                // and end positions are compared only within one story.
                if (epStory == source.LazyRange.StartPoint.ParagraphStory)
                {
                    var paragraphRange = source.LazyRange.ContainingParagraphRange();
                    if (paragraphRange != null)
                    {
                        // First a cheap check that the source's containing paragraph overlaps the
                        // range, with both ends inclusive.
                        if (start <= paragraphRange.End && end >= paragraphRange.Start)
                        {
                            var rangeInFocus = source.LazyRange.Range;
                            // A source matches when it begins exactly at the range's start and
                            // extends at least to its end. For range 10 to 15, a source at 10 to
                            // 20 matches, while sources at 10 to 12 or 8 to 20 do not.
                            if (rangeInFocus.Start == start && rangeInFocus.End >= end)
                            {
                                matchingRanges.Add(rangeInFocus);
                            }
                        }
                        // The paragraph range is released as soon as it has been checked, whether
                        // or not the source matched.
                        Marshal.ReleaseComObject(paragraphRange);
                    }
                }
            }
            return matchingRanges;
        }

        public void AdjustRangesForInsertion(Range insertionRange)
        {
            if (insertionRange == null)
            {
                return;
            }

            var start = insertionRange.Start;
            var end = insertionRange.End;
            // Unlike MatchingRanges, this does not filter sources by story type.
            foreach (var source in Dashboard.AllActiveSources)
            {
                var paragraphRange = source.LazyRange.ContainingParagraphRange();
                if (paragraphRange != null)
                {
                    if (start <= paragraphRange.End && end >= paragraphRange.Start)
                    {
                        var rangeInFocus = source.LazyRange.Range;
                        // Uses the same match rule as MatchingRanges. Moving the start past the
                        // inserted text keeps it out of the source: an insertion at 100 to 104
                        // turns a source range of 100 to 130 into 104 to 130.
                        if (rangeInFocus.Start == start && rangeInFocus.End >= end)
                        {
                            int insertionLength = end - start;
                            rangeInFocus.Start += insertionLength;
                        }
                    }

                    Marshal.ReleaseComObject(paragraphRange);
                }
            }
        }

        /// <inheritdoc />
        public void UpdateSourceFixState(SourceViewModel source, ItemViewModel item, Range fixRange)
        {
            source.IsFixed = true;
            source.FixedRange = fixRange;

            // This can cause issues in cases where a previous source is updated to the currently selected range
            if (ReferenceEquals(source, item.ChildrenFromCurrentDocument[item.SelectedChildIndex]))
            {
                item.FixText = FixHelper.DetermineFixedItemText(item);
            }
        }

        /// <inheritdoc />
        public void UpdateItemFixState(ItemViewModel item)
        {
            bool allAreFixed = true;

            foreach (var child in item.ChildrenFromCurrentDocument)
            {
                // Anchor children never need fixing, so they are skipped. An item with no children
                // in the current document therefore counts as fixed.
                if (child.Anchor || child.IsFixed)
                {
                    continue;
                }

                allAreFixed = false;
                break;
            }

            item.IsFixed = allAreFixed;
        }

        /// <summary>
        /// Gets the paragraphs that are affected by a given fix.
        /// </summary>
        private static bool GetFixParagraphs(DocumentPoint fixStartPoint, DocumentPoint fixEndPoint, FixType fixType,
            out int startIndex, out int endIndex)
        {
            bool fixAffectsMultipleParagraphs;

            // Only separately fixable fix types use the start and end points' paragraph indices.
            if (FixHelper.IsFixableSeparately(fixType))
            {
                fixAffectsMultipleParagraphs = true;
                startIndex = fixStartPoint.ParagraphIndex;
                endIndex = fixEndPoint.ParagraphIndex;
            }
            else
            {
                fixAffectsMultipleParagraphs = false;

                // These will NOT get used - but need to return something
                startIndex = -1;
                endIndex = -1;
            }

            return fixAffectsMultipleParagraphs;
        }
    }
}
