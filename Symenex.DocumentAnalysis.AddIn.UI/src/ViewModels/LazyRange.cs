/*
 * Describes a document span by its first and last token ids. It works out the start and end points
 * and the Word Range only when first needed, then caches them. Points come from the shared token
 * dictionary, and the range comes from the navigation helper. Highlight, DoubleHighlight and Range
 * compute and cache the range. CreateOneOffRange and CreateLightweightRange build a fresh range on
 * each call. RangeProblemDetected reads only the cached range, so it returns false until the range
 * has been calculated.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.Core.Common;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public partial class LazyRange
    {

        private readonly int _startTokenId;
        private readonly int _endTokenId;
        private readonly Dictionary<int, Token> _allDocumentTokens;
        private readonly DocumentNavigation _navigation;
        private Range _range;
        private DocumentPoint _startPoint;
        private DocumentPoint _endPoint;

        /// <summary>
        /// apiSource.TokenIds must hold at least one id, because First and Last throw on an empty
        /// sequence.
        /// </summary>
        public LazyRange(Source apiSource, DocumentNavigation navigation, Dictionary<int, Token> allDocumentTokens)
            : this(apiSource.TokenIds.First(), apiSource.TokenIds.Last(), navigation, allDocumentTokens)
        {
        }

        public LazyRange(TokenId first, TokenId last, DocumentNavigation navigation, Dictionary<int, Token> allDocumentTokens)
        {
            _startTokenId = first.Id;
            _endTokenId = last.Id;
            _allDocumentTokens = allDocumentTokens;
            _navigation = navigation;
        }

        /// <summary>
        /// Both ids must be keys in the token dictionary, or the lookup throws. Each point is
        /// computed once and then reused.
        /// </summary>
        public DocumentPoint EndPoint { get { return _endPoint ?? (_endPoint = _allDocumentTokens[_endTokenId].GetEndPoint()); } }
        public DocumentPoint StartPoint { get { return _startPoint ?? (_startPoint = _allDocumentTokens[_startTokenId].GetStartPoint()); } }

        public Range Range
        {
            get
            {
                this.EnsureRangeCalculated();
                return _range;
            }
        }

        /// <summary>
        /// Builds a new range on each call and does not replace the cached one.
        /// </summary>
        public Range CreateOneOffRange()
        {
            return _navigation.GetNavigationRange(StartPoint, EndPoint);
        }
        public LightweightRange CreateLightweightRange()
        {
            return _navigation.GetNavigationLightWeightRange(StartPoint, EndPoint);
        }

        public void EnsureRangeCalculated()
        {
            if (_range != null)
            {
                return;
            }

            // Computed once. Later calls keep the first range even if the document changes.
            _range = _navigation.GetNavigationRange(StartPoint, EndPoint);
        }

        /// <summary>
        /// Returns true when the cached range's list numbering does not begin the given text. It
        /// returns false when no range, no text, no list format or no list string is available.
        /// </summary>
        public bool RangeProblemDetected(string text = null)
        {
            if (_range == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            // Skip checking problem for paragraph without list number or list bullet.
            if (_range.ListFormat == null)
            {
                return false;
            }

            string rangeListString = _range.ListFormat.ListString;
            string rangeText = _range.Text;

            // A range whose only text is the list-number character is not treated as a problem.
            if (!string.IsNullOrEmpty(rangeText)
                && !string.IsNullOrEmpty(rangeText) && rangeText.Length == 1 && rangeText[0] == Characters.ListNum)
            {
                return false;
            }

            if (string.IsNullOrEmpty(rangeListString))
            {
                return false;
            }


            // Get number from List String and this text that we want to goto.
            // If string not same then return true.
            rangeListString = Shared.GetNormalizedText(rangeListString)
                .Replace('\t', Characters.Space)
                .Replace(Characters.ListNum, Characters.Space)
                .Replace(Characters.Space.ToString(), string.Empty)
                .ToLower();

            // clear normal text.
            text = Shared.GetNormalizedText(text)
               .Replace('\t', Characters.Space)
               .Replace(Characters.ListNum, Characters.Space)
               .Replace(Characters.Space.ToString(), string.Empty)
               .ToLower();

            return text.StartsWith(rangeListString) ? false : true;
        }

        public void Highlight(bool splitScreen, bool isSelectInTopScreen)
        {
            // Reading Range here computes and caches it if needed. The start point supplies the
            // section and story passed along.
            _navigation.Document.Highlight(Range, splitScreen, isSelectInTopScreen, this.StartPoint.SectionIndex, this.StartPoint.ParagraphStory);
        }

        public void DoubleHighlight(bool splitScreen, bool isSelectInTopScreen)
        {
            _navigation.Document.DoubleHighlight(Range, splitScreen, isSelectInTopScreen, this.StartPoint.SectionIndex, this.StartPoint.ParagraphStory);
        }

        /// <summary>
        /// Spans from the start of the paragraph holding StartPoint to the end of the paragraph
        /// holding EndPoint. Returns null if either paragraph or its range is missing.
        /// </summary>
        public Range ContainingParagraphRange()
        {
            Range result = null; ;

            var startParagraph = _navigation.ContainingParagraph(StartPoint);

            if (startParagraph != null)
            {
                var endParagraph = _navigation.ContainingParagraph(EndPoint);
                if (endParagraph != null && startParagraph.Range != null && endParagraph.Range != null)
                {
                    // Working on a duplicate keeps the paragraph's own range unchanged when End is
                    // moved.
                    result = startParagraph.Range.Duplicate;
                    result.End = endParagraph.Range.End;
                }
            }
            return result;
        }

        public bool Overlaps(LazyRange lazyRange)
        {
            if (lazyRange != null)
            {
                var lazyStartPoint = lazyRange.StartPoint;
                var lazyEndPoint = lazyRange.EndPoint;
                // Requires the same story of the start points, the same start paragraph and the
                // same end paragraph, and then inclusive offset overlap. For example, spans 10–20
                // and 20–30 in the same paragraph overlap because they share offset 20, while
                // 10–19 and 20–30 do not.
                return StartPoint.ParagraphStory == lazyRange.StartPoint.ParagraphStory &&
                        StartPoint.ParagraphIndex == lazyStartPoint.ParagraphIndex &&
                               EndPoint.ParagraphIndex == lazyEndPoint.ParagraphIndex &&
                               StartPoint.CharacterOffset <= lazyEndPoint.CharacterOffset
                               && !(lazyStartPoint.CharacterOffset > EndPoint.CharacterOffset);
            }
            return false;
        }
    }
}
