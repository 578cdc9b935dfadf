/*
 * Wraps one source location from an analysis result for the Word task pane: it resolves the
 * source's tokens to a document range on demand, highlights that range, and adds or removes hide
 * and flag bookmarks through an IBookmarker. The range and its start point are computed lazily
 * from the token map and DocumentNavigation, then cached. Equality and hashing rely on the cached
 * DocumentPoint, so two instances at the same start point count as equal in collections and in
 * GetIndexInCollection. Marker state starts from the result's EGuiState flags and is then changed
 * by the Mark and UnMark methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.XmlParser;
using Symenex.DocumentAnalysis.Core.Common;
using BookmarkName = Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities.BookmarkName;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class SourceViewModel : BaseViewModel
    {
        #region local variables

        /// <summary>
        /// Token map keyed by token id, shared with LazyRange and also used for revision checks and
        /// for rebuilding bookmark names.
        /// </summary>
        private readonly Dictionary<int, Token> _allDocumentTokens;
        private readonly IBookmarker _bookmarker;
        private LazyRange _lazyRange;
        private LazyRange _markedRange;
        private DocumentPoint _documentPoint;
        protected Source ApiSource { get; }

        private readonly string _categoryId;
        private readonly bool _isDoubleHighlight;
        private readonly DocumentNavigation _navigation;
        private readonly EGuiState _guiState;

        #endregion

        /// <summary>
        /// Overload that takes the group id, title and GUI state from the API result and the
        /// reference type from the source.
        /// </summary>
        public SourceViewModel(Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, Source source, Result apiResult, IBookmarker bookmarker, bool isDoubleHighlight)
            : this(allDocumentTokens, navigation, source, apiResult.GroupId, apiResult.Title, apiResult.GuiState, source.GetReferenceType(), bookmarker, isDoubleHighlight)
        {
        }

        public SourceViewModel(Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, Source source, string groupId, string title, EGuiState guiState, ReferenceType referenceType, IBookmarker bookmarker, bool isDoubleHighlight)
        {
            _allDocumentTokens = allDocumentTokens;
            ApiSource = source;
            _bookmarker = bookmarker;
            _isDoubleHighlight = isDoubleHighlight;
            _navigation = navigation;
            _categoryId = groupId;
            Text = title;
            Anchor = source.Anchor;
            _guiState = guiState;
            // Each flag is tested separately, so one state can set hidden, always hidden and
            // flagged together.
            IsMarkedHidden = guiState.HasFlag(EGuiState.Hidden);
            IsMarkedHiddenAlways = guiState.HasFlag(EGuiState.HiddenAlways);
            IsMarkedFlagged = guiState.HasFlag(EGuiState.Flagged);
            // Only the first token id decides this, so TokenIds must hold at least one entry; a
            // DocumentId of 0 counts as the current document.
            IsFromCurrentDocument = source.TokenIds[0].DocumentId == 0;
            // Evaluated once at construction, so revisions made later are not reflected.
            IsInRevision = IsAnyTokenInARevision();
            ReferenceType = referenceType;
        }

        public bool IsInRevision { get; }
        public string Text { get; }

        public bool Anchor { get; private set; }

        /// <summary>
        /// Reading SourceText forces LazyRange to be built.
        /// </summary>
        public string SourceText => LazyRange.Range.Text;

        public LazyRange LazyRange => _lazyRange ?? (_lazyRange = new LazyRange(ApiSource, _navigation, _allDocumentTokens));
        public LazyRange MarkedRange
        {
            get
            {
                // Built only when the source names a mark token; otherwise this stays null and the
                // check repeats on every access.
                if (_markedRange == null && ApiSource.MarkTokenId != null)
                {
                    _markedRange = new LazyRange(ApiSource.MarkTokenId, ApiSource.MarkTokenId, _navigation, _allDocumentTokens);
                }
                return _markedRange;
            }
        }

        public Dictionary<int, string> FixMarkups => ApiSource.FixMarkups;

        public Range FixedRange { get; set; }

        /// <summary>
        /// Computed once on first read and then fixed, which keeps the hash code stable while the
        /// instance sits in a hash-based collection.
        /// </summary>
        public DocumentPoint DocumentPoint => _documentPoint ?? (_documentPoint = LazyRange.StartPoint);

        public bool IsMarkedHidden { get; private set; }

        public bool IsMarkedHiddenAlways { get; private set; }

        public bool IsMarkedFlagged { get; private set; }

        public BookmarkName FlagMark { get; protected set; }

        public BookmarkName HideMark { get; protected set; }

        public bool IsFromCurrentDocument { get; }

        public bool IsFixed { get; set; }

        public bool IsReferenceInFieldCode
        {
            get
            {
                return ApiSource != null && ApiSource.IsReferenceInFieldCode();
            }
        }

        public void Highlight(bool splitScreen, bool isSelectInTopScreen = false)
        {
            // A fixed source highlights FixedRange instead of the token range, but the section
            // index and story still come from the original range's start point.
            if (IsFixed && FixedRange != null)
            {
                if (IsUseDoubleHighlight())
                {
                    FixedRange.Document.DoubleHighlight(FixedRange, splitScreen, isSelectInTopScreen, LazyRange.StartPoint.SectionIndex, LazyRange.StartPoint.ParagraphStory);
                }
                else
                {
                    FixedRange.Document.Highlight(FixedRange, splitScreen, isSelectInTopScreen, LazyRange.StartPoint.SectionIndex, LazyRange.StartPoint.ParagraphStory);
                }
            }
            else
            {
                if (IsUseDoubleHighlight())
                {
                    LazyRange.DoubleHighlight(splitScreen, isSelectInTopScreen);
                }
                else
                {
                    LazyRange.Highlight(splitScreen, isSelectInTopScreen);
                }
            }
        }

        public int GetIndexInCollection(IList<SourceViewModel> list)
        {
            // Linear search by DocumentPoint; when nothing matches it returns 0, the same result
            // as a match at the first position.
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].DocumentPoint.Equals(DocumentPoint))
                {
                    return i;
                }
            }
            return 0;
        }

        #region Equals and getHashCode
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var source = obj as SourceViewModel;
            // Any SourceViewModel with an equal DocumentPoint is equal, whatever its group, title
            // or marker state.
            return source != null && source.DocumentPoint.Equals(DocumentPoint);
        }

        public override int GetHashCode()
        {
            return DocumentPoint.GetHashCode();
        }
        #endregion

        #region Private Methods

        private bool IsUseDoubleHighlight()
        {
            if (_isDoubleHighlight)
            {
                // Example: the text " x\r" trims to "x", which has length 1, so a single visible
                // character gets the double highlight when the option is on; null text skips this
                // test through the null-conditional.
                if (LazyRange.Range.Text?.Trim().Length == 1)
                {
                    return true;
                }
            }

            // Hyperlink field code
            if (_isDoubleHighlight && LazyRange.Range.Text == null && LazyRange.Range.Fields.Count > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Markers

        public async Task MarkHidden(int markerId)
        {
            // The bookmark is added around the source range, and the returned name is kept so
            // UnMarkHidden can remove it without rebuilding the name.
            var hideMarker = new HideSourceMarker(_categoryId, markerId, Text);
            HideMark = await _bookmarker.Add(hideMarker, LazyRange.Range);
            IsMarkedHidden = true;
        }

        public async Task MarkFlagged(int markerId)
        {
            var flagMarker = new FlagSourceMarker(_categoryId, markerId, Text);
            FlagMark = await _bookmarker.Add(flagMarker, LazyRange.Range);
            IsMarkedFlagged = true;
        }

        public async Task UnMarkHidden()
        {
            if (HideMark == null)
            {
                // When no name is stored, as for a source hidden only through its initial GUI
                // state, the name is rebuilt from the source tokens with marker id 0.
                HideMark = ApiSource.GetBookmarkNameForMarker(_allDocumentTokens, new HideSourceMarker(_categoryId, 0, Text));
            }
           
            await _bookmarker.Remove(HideMark);
            IsMarkedHidden = false;
        }

        public async Task UnMarkFlagged()
        {
            if (FlagMark == null)
            {
                FlagMark = ApiSource.GetBookmarkNameForMarker(_allDocumentTokens, new FlagSourceMarker(_categoryId, 0, Text)); 
            }
            await _bookmarker.Remove(FlagMark);
            IsMarkedFlagged = false;
        }

        /// <summary>
        /// SetFlagMark and SetHideMark attach bookmark names obtained elsewhere, so the UnMark
        /// methods use them instead of rebuilding.
        /// </summary>
        public void SetFlagMark(BookmarkName name)
        {
            FlagMark = name;
        }

        public void SetHideMark(BookmarkName name)
        {
            HideMark = name;
        }
        #endregion

        public SourceViewModel Copy()
        {
            // The copy gets fresh lazy caches and takes its marker flags from the original GUI
            // state again; FlagMark, HideMark, IsFixed and FixedRange are not carried over.
            return new SourceViewModel(_allDocumentTokens, _navigation, ApiSource, _categoryId, Text, _guiState, ReferenceType, _bookmarker, _isDoubleHighlight);
        }

        private bool IsAnyTokenInARevision()
        {
            var isInRevision = false;
            foreach (var tokenId in ApiSource.TokenIds)
            {
                // Token ids missing from the map are skipped; one token with any ChangeType bit
                // set makes the result true, and the loop still visits the rest.
                if (_allDocumentTokens.TryGetValue(tokenId.Id, out var token))
                {
                    if ((token.RevisionType & RevisionType.ChangeType) != 0)
                    {
                        isInRevision = true;
                    }
                }
            }

            return isInRevision;
        }

        public ReferenceType ReferenceType { get; private set; }
    }
}
