/*
 * Holds the sources of one analysis item and hands them to the UI as lists and counts. Source view
 * models are built lazily from the API result the first time they are needed. Until then the
 * counts are computed straight from the raw result sources and the item's token dictionary, so
 * reading a count does not build view models. Once built, the full list and up to three filtered
 * caches are each made on first read and then kept in step only by AddSource, RemoveSource and
 * RemoveAll. Whether counts and the current-document list apply the revision filter depends on the
 * dashboard's tracked-changes-only setting, which is read on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class ItemSourceList
    {
        /// <summary>
        /// The item supplies the dashboard setting, token dictionary, navigation, bookmarker and
        /// category used to build and filter the sources.
        /// </summary>
        private readonly ItemViewModel _item;
        /// <summary>
        /// The analysis result whose Sources are turned into view models, or counted directly while
        /// _allSources is null.
        /// </summary>
        private readonly Result _apiResult;

        /// <summary>
        /// Null until built by ChildrenFromResult or passed in. The other members test this null to
        /// choose between the raw result and the view models.
        /// </summary>
        private List<SourceViewModel> _allSources;
        /// <summary>
        /// Lazy caches of filtered views of _allSources. Each stays null until its getter first
        /// runs, and AddSource, RemoveSource and RemoveAll skip a cache that is still null.
        /// </summary>
        private List<SourceViewModel> _allSourcesFiltered;
        private List<SourceViewModel> _sourcesFromCurrentDocument;
        private List<SourceViewModel> _sourcesFromCurrentDocumentFiltered;

        public ItemSourceList(ItemViewModel item, Result apiResult)
        {
            _item = item;
            _apiResult = apiResult;
        }

        public ItemSourceList(ItemViewModel item, Result apiResult, IList<SourceViewModel> actualSourceList)
        {
            _item = item;
            _apiResult = apiResult;
            // The given list is copied, so later adds and removes do not touch the caller's list,
            // but the SourceViewModel objects themselves are shared.
            _allSources = new List<SourceViewModel>(actualSourceList);
        }

        /// <summary>
        /// Gives a new item the same result and, if the list is built, a copy of it. The filtered
        /// caches are not carried over and are rebuilt on first read.
        /// </summary>
        public ItemSourceList Copy(ItemViewModel newItem)
        {
            // If this list was never built, the copy is left unbuilt too, so it is built from the
            // same result when first read.
            return _allSources != null ? new ItemSourceList(newItem, _apiResult, _allSources) : new ItemSourceList(newItem, _apiResult);
        }

        public bool TrackedChangesOnly => _item.Dashboard.ReviewTrackedChangesOnly;

        /// <summary>
        /// Looks up by position in SourcesFromCurrentDocument, so the index depends on the
        /// tracked-changes setting. Returns false when the list is not built yet or the index is
        /// past the end.
        /// </summary>
        public bool IsSourceFixed(int sourceIndex)
        {
            var isFixed = false;
            if (_allSources != null)
            {
                var filteredList = SourcesFromCurrentDocument;
                if (sourceIndex < filteredList.Count)
                {
                    isFixed = filteredList[sourceIndex].IsFixed;
                }
            }
            return isFixed;
        }

        public bool IsAnySourceInARevision
        {
            get
            {
                // When built, this checks the revision cache. When unbuilt, it scans the raw
                // sources token by token instead of building view models.
                return _allSources != null ? NonAnchorSourcesInRevisions.Any() : _apiResult.Sources.Any(IsAnyTokenInARevision);
            }
        }

        public int NonAnchorSourceCount
        {
            get
            {
                // Example: three non-anchor sources, one of them in a revision, give 1 with
                // tracked-changes-only on and 3 with it off. Anchors are never counted.
                return TrackedChangesOnly
                    ? (_allSources != null
                        ? _allSources.Count(s => !s.Anchor && s.IsInRevision)
                        : _apiResult.Sources.Count(s => !s.Anchor && IsAnyTokenInARevision(s)))
                    : (_allSources != null ? _allSources.Count(s => !s.Anchor) : _apiResult.Sources.Count(s => !s.Anchor));
            }
        }

        public int SourcesFromCurrentDocumentCount
        {
            get
            {
                // Anchors from the current document count even when they are not in a revision, so
                // this matches SourcesInRevisionsFromCurrentDocument.
                if (TrackedChangesOnly)
                {
                    // In the raw branch, a source counts as from the current document when the
                    // DocumentId of its first token is 0.
                    return _allSources != null ?
                        AllSourcesInternal.Count(s => s.IsFromCurrentDocument && (s.Anchor || s.IsInRevision)) :
                        _apiResult.Sources.Count(s => s.TokenIds[0].DocumentId == 0 && (s.Anchor || IsAnyTokenInARevision(s)));
                }

                return _allSources != null ? SourcesFromCurrentDocument.Count : _apiResult.Sources.Count(s => s.TokenIds[0].DocumentId == 0);
            }
        }

        /// <summary>
        /// Same as SourcesFromCurrentDocumentCount, but anchors are left out in both modes.
        /// </summary>
        public int NonAnchorSourcesFromCurrentDocumentCount
        {
            get
            {
                if (TrackedChangesOnly)
                {
                    return _allSources != null ?
                        _allSources.Count(s => !s.Anchor && s.IsFromCurrentDocument && s.IsInRevision) :
                        _apiResult.Sources.Count(s => !s.Anchor && s.TokenIds[0].DocumentId == 0 && IsAnyTokenInARevision(s));
                }

                return _allSources != null ?
                    _allSources.Count(s => !s.Anchor && s.IsFromCurrentDocument) :
                    _apiResult.Sources.Count(s => !s.Anchor && s.TokenIds[0].DocumentId == 0);
            }
        }

        /// <summary>
        /// Builds the full list on first use. Every cache, AddSource and RemoveAll go through this,
        /// so calling any of them builds the view models.
        /// </summary>
        private List<SourceViewModel> AllSourcesInternal
        {
            get
            {
                return _allSources ?? (_allSources = ChildrenFromResult());
            }
        }

        /// <summary>
        /// Unlike the filtered views, this returns the whole list, anchors included, as a read-only
        /// wrapper that reflects later adds and removes.
        /// </summary>
        public IList<SourceViewModel> AllSourcesUnfiltered
        {
            get
            {
                if (_allSources == null)
                {
                    _allSources = ChildrenFromResult();
                }
                return _allSources.AsReadOnly();
            }
        }

        public IList<SourceViewModel> SourcesFromCurrentDocument
        {
            get
            {
                // With tracked-changes-only on, this returns the anchor-or-revision list instead.
                // Each branch caches its own list.
                return TrackedChangesOnly ? SourcesInRevisionsFromCurrentDocument : (_sourcesFromCurrentDocument ?? (_sourcesFromCurrentDocument =
                    AllSourcesInternal.Where(s => s.IsFromCurrentDocument).ToList()))
                    .AsReadOnly();
            }
        }

        private IList<SourceViewModel> NonAnchorSourcesInRevisions
        {
            // Caches every source marked as in a revision, including any anchor marked so.
            get { return (_allSourcesFiltered ?? (_allSourcesFiltered = AllSourcesInternal.Where(s => s.IsInRevision).ToList())).AsReadOnly(); }
        }

        public IList<SourceViewModel> SourcesInRevisionsFromCurrentDocument
        {
            get
            {
                return (_sourcesFromCurrentDocumentFiltered ?? (_sourcesFromCurrentDocumentFiltered =
                    AllSourcesInternal.Where(s => s.IsFromCurrentDocument && (s.Anchor || s.IsInRevision)).ToList()))
                    .AsReadOnly();
            }
        }

        /// <summary>
        /// Inserts after the last source whose DocumentPoint is less than or equal to the new one,
        /// or at the front if there is none. For example, points 1, 3, 5 plus a new 3 give index 2
        /// and the order 1, 3, 3, 5. A list kept in document order stays in order, and equal points
        /// keep their arrival order.
        /// </summary>
        public void AddSource(SourceViewModel sourceViewModel)
        {
            var existingSource = AllSourcesInternal.LastOrDefault(svm =>
                    svm.DocumentPoint.CompareTo(sourceViewModel.DocumentPoint) <= 0);
            AllSourcesInternal.Insert(existingSource != null ? AllSourcesInternal.IndexOf(existingSource) + 1 : 0,
                sourceViewModel);

            // The item is inserted only into the existing caches whose filter it passes.
            if (_sourcesFromCurrentDocument != null && sourceViewModel.IsFromCurrentDocument)
            {
                existingSource = _sourcesFromCurrentDocument.LastOrDefault(svm =>
                        svm.DocumentPoint.CompareTo(sourceViewModel.DocumentPoint) <= 0);
                _sourcesFromCurrentDocument.Insert(existingSource != null ? _sourcesFromCurrentDocument.IndexOf(existingSource) + 1 : 0, sourceViewModel);
            }
            if (_allSourcesFiltered != null && sourceViewModel.IsInRevision)
            {
                existingSource = _allSourcesFiltered.LastOrDefault(svm =>
                        svm.DocumentPoint.CompareTo(sourceViewModel.DocumentPoint) <= 0);
                _allSourcesFiltered.Insert(existingSource != null ? _allSourcesFiltered.IndexOf(existingSource) + 1 : 0, sourceViewModel);
            }
            if (_sourcesFromCurrentDocumentFiltered != null && sourceViewModel.IsFromCurrentDocument
                && (sourceViewModel.Anchor || sourceViewModel.IsInRevision))
            {
                existingSource = _sourcesFromCurrentDocumentFiltered.LastOrDefault(svm =>
                        svm.DocumentPoint.CompareTo(sourceViewModel.DocumentPoint) <= 0);
                _sourcesFromCurrentDocumentFiltered.Insert(
                    existingSource != null ? _sourcesFromCurrentDocumentFiltered.IndexOf(existingSource) + 1 : 0,
                    sourceViewModel);
            }
        }

        public void RemoveSource(SourceViewModel sourceViewModel)
        {
            // Nothing is built just to remove from it; while the list is unbuilt, the call does
            // nothing.
            if (_allSources != null)
            {
                // Matching is by reference, so an equal but distinct view model is not removed.
                AllSourcesInternal.RemoveAll(s => ReferenceEquals(s, sourceViewModel));
                _sourcesFromCurrentDocument?.RemoveAll(s => ReferenceEquals(s, sourceViewModel));
                _allSourcesFiltered?.RemoveAll(s => ReferenceEquals(s, sourceViewModel));
                _sourcesFromCurrentDocumentFiltered?.RemoveAll(s => ReferenceEquals(s, sourceViewModel));
            }
        }

        /// <summary>
        /// Creates one view model per raw source, in the result's order. It does not store the list
        /// itself; AllSourcesInternal does that.
        /// </summary>
        public List<SourceViewModel> ChildrenFromResult()
        {
            var children = new List<SourceViewModel>();
            foreach (var source in _apiResult.Sources)
            {
                children.Add(CreateViewModel(_item.AllDocumentTokens, _item.Navigation, source, _apiResult, _item.Bookmarker, _item.Category.DoubleHighlight));
            }
            return children;
        }

        /// <summary>
        /// Overridable hook that builds each source view model from the item's shared state.
        /// </summary>
        protected virtual SourceViewModel CreateViewModel(Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, Source source, Result apiResult, IBookmarker bookmarker, bool isDoubleHighlight)
        {
            return new SourceViewModel(allDocumentTokens, navigation, source, apiResult, bookmarker, isDoubleHighlight);
        }

        /// <summary>
        /// By default only non-anchor sources are dropped, so anchors stay in the list and the
        /// caches. With removeAnchor true, everything is cleared. Calling this builds the list
        /// first.
        /// </summary>
        public void RemoveAll(bool removeAnchor = false)
        {
            AllSourcesInternal.RemoveAll(s => removeAnchor || !s.Anchor);
            _allSourcesFiltered?.RemoveAll(s => removeAnchor || !s.Anchor);
            _sourcesFromCurrentDocument?.RemoveAll(s => removeAnchor || !s.Anchor);
            _sourcesFromCurrentDocumentFiltered?.RemoveAll(s => removeAnchor || !s.Anchor);
        }

        /// <summary>
        /// Tokens missing from the item's dictionary are skipped. The loop checks every token and
        /// returns true if any carries the InARevision flag, and false when none does or no token
        /// is known.
        /// </summary>
        private bool IsAnyTokenInARevision(Source source)
        {
            var anyTokenInARevision = false;
            foreach (var tokenId in source.TokenIds)
            {
                Token t;
                if (_item.AllDocumentTokens.TryGetValue(tokenId.Id, out t))
                {
                    if (t.RevisionType.HasFlag(RevisionType.InARevision))
                    {
                        anyTokenInARevision = true;
                    }
                }
            }

            return anyTokenInARevision;
        }
    }
}
