/*
 * Turns one analysis result into a bindable review item and carries out the user's actions on it.
 * The constructor decodes the result's GUI-state flags and title. The item's sources, the places
 * in the document it points to, live in an ItemSourceList built on first use. Flag, hide, show and
 * forget set IsProcessing, edit bookmarks on the sources inside one Word undo record, and then
 * change flags whose setters notify bindings and the owning container. Hiding or showing a single
 * source moves it into a sibling item with the same group and title. FixType, the fix tool and the
 * panel tool are derived from the group name and cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.Coordinator.Client.Tracking;
using Symenex.Coordinator.Client.Tracking.TrackingContexts;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Mappers;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
using ActionText = Symenex.DocumentAnalysis.AddIn.UI.Properties.Resources;
using Severity = Symenex.DocumentAnalysis.Core.Common.Severity;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Each instance owns one analysis result and its sources. Most decisions below compare
    /// GroupName with display names taken from GroupNameLookup. A group that is missing from the
    /// lookup or has a different name fails every such predicate, so it ends up with FixType.None
    /// and no tool.
    /// </summary>
    public class ItemViewModel : BaseViewModel, IResultItem, IFilterableItem, IMassActionItem, ISearchableItem
    {
        public const string EventNameExpanded = "Expanded";

        private readonly IData _data;
        private readonly Document _document;
        /// <summary>
        /// Title with quotes and hyphens normalized, built once in the constructor and matched by
        /// AcceptsSearchQuery.
        /// </summary>
        private readonly string _titleForSearch;
        protected readonly ILiveLinkService LiveLink;
        protected readonly IExtendedLogger Logger;
        /// <summary>
        /// Stays null until SourceList is first read, unless the constructor received a list to
        /// copy; CreateSourceList fills it lazily.
        /// </summary>
        private ItemSourceList _sourceList;
        private string _error;
        private string _fixText;
        private IFixTool _fixTool;
        /// <summary>
        /// Nullable so that DetermineFixType runs once; the FixType property stores its result
        /// here.
        /// </summary>
        private FixType? _fixType;
        private bool _isExpanded;
        private bool _isFixed;
        private bool _isFlagged;
        private bool _isHiddenAlways;
        private bool _isHiddenInDocument;
        private bool _isProcessing;
        private bool _isSelected;
        private int _selectedChildIndex;
        /// <summary>
        /// Position shown in the source switcher. It starts at 1, and the setter of
        /// SelectedChildIndexForSwitcher keeps it one-based when there is no anchor.
        /// </summary>
        private int _selectedChildIndexForSwitcher = 1;
        private Severity _severity;
        /// <summary>
        /// Filled on the first read of TitleForSorting.
        /// </summary>
        private string _titleForSorting;
        /// <summary>
        /// Panel view model created by CreateTool on the first read of Tool.
        /// </summary>
        private object _tool;
        private string _title;

        public Response ApiResponse => AnalysisContext.Response;

        public Dictionary<EGroupName, string> GroupNameLookup => AnalysisContext.EGroupNameToGroupName;

        public DashboardViewModelBase Dashboard { get; }

        public DocumentNavigation Navigation { get; }

        /// <summary>
        /// Specialized constructor for creating item from analysis API result.
        /// </summary>
        protected ItemViewModel(
            IResultItemContainer itemContainer,
            Result apiResult,
            IAnalysisContextWordUi analysisContext,
            DashboardViewModelBase dashboard,
            string caption,
            IData data,
            IBookmarker bookmarker,
            MicroEngineGroup category,
            ILiveLinkService liveLink,
            ItemSourceList sourceList = null)
        {
            ItemContainer = itemContainer;
            Dashboard = dashboard;
            ApiResult = apiResult;
            Caption = caption;
            AnalysisContext = analysisContext;
            // A list passed in, as Copy does, is copied and rebound to this item rather than
            // shared. With none, the list is created lazily from ApiResult.
            _sourceList = sourceList?.Copy(this);

            var guiState = apiResult.GuiState;
            // Writing the backing fields directly skips the setters, so no change notifications or
            // NotifyItemVisibilityMayChange calls happen while the item is being built.
            _isHiddenInDocument = guiState.HasFlag(EGuiState.HiddenInDocument);
            _isHiddenAlways = guiState.HasFlag(EGuiState.HiddenAlways);
            _isFlagged = guiState.HasFlag(EGuiState.Flagged);
            // Fixed is not read back from the GUI state, so a newly constructed item starts
            // unfixed even though GetGuiState can emit Fixed.
            IsFromCurrentDocument = !guiState.HasFlag(EGuiState.FromOtherDocument);
            AllDocumentTokens = AnalysisContext.AllDocumentTokens;

            _data = data;

            Navigation = analysisContext.Navigation;
            _document = Navigation.Document;
            Bookmarker = bookmarker;

            Category = category;
            LiveLink = liveLink;
            ReportGroup = category.ReportGroup;
            IsAllowForget = category.AllowForget;
            // Reading SourceList here creates the source list by calling the virtual
            // CreateSourceList, and it reads Dashboard.ReviewTrackedChangesOnly. Dashboard and
            // ApiResult must therefore already be assigned when this runs.
            DocumentPoint = CalculateDocumentPoint();
            Logger = AddinLogger.Instance;

            IsTitleWordML = apiResult.IsTitleWordML;
            // WordML titles keep the raw markup in TitleWordML for sorting and matching, while
            // Title holds only the extracted text. Plain titles just lose their line breaks.
            if (IsTitleWordML)
            {
                TitleWordML = apiResult.Title;
                var wordText = new WordText(TitleWordML);
                Title = wordText.Text;
                _titleForSearch = wordText.Text.NormalizeQuotesAndHyphens();
            }
            else
            {
                Title = apiResult.Title.RemoveLineBreaks();
                _titleForSearch = Title.NormalizeQuotesAndHyphens();
            }

            IsMessageWordML = apiResult.IsMessageWordML;
            // An empty message is replaced by a localized default chosen from GroupNameId.
            // MessageInlines is built only for WordML messages and stays null otherwise.
            Message = string.IsNullOrEmpty(apiResult.Message) ? GetDefaultMessage(apiResult.GroupNameId) : apiResult.Message;
            if (IsMessageWordML)
            {
                MessageInlines = RunsHelper.GetInlinesFromWordMlRuns(apiResult.Message, 14.0);
            }

            GroupName = apiResult.GroupName;
            GroupNameId = apiResult.GroupNameId;
            EngineName = apiResult.EngineName;
            BaseEngineName = apiResult.BaseEngineName;
            Severity = apiResult.Severity;

            // Each command pairs an action with its CanExecute check. The hide/show handlers call
            // CommandManager.InvalidateRequerySuggested so that these checks are evaluated again
            // after a change.
            NextCommand = new DelegateCommand(Next, CanMoveNext);
            PreviousCommand = new DelegateCommand(Previous, CanMovePrevious);
            CheckedCommand = new DelegateCommand(OnCheckedCommand);
            HideCommand = new DelegateCommand(OnHideOrShowCommand, CanHideOrShow);
            HideAllCommand = new DelegateCommand(OnHideOrShowAllCommand, CanHideOrShowAll);

            // Only Error and Warning keep their enum value for sorting; any other severity sorts
            // as 0.
            SeverityForSorting = (int)Severity;
            if (Severity != Severity.Error && Severity != Severity.Warning)
            {
                SeverityForSorting = 0;
            }

            ReferenceContainingPath = apiResult.ReferenceContainingPath;
            ReferenceContainingPathFirstChild = apiResult.ReferenceContainingPathFirstChild;
            ReferenceContainingPathAsComponents = apiResult.ReferenceContainingPathAsComponents;

            // Runs last, so the helper receives an item whose fields are all populated.
            FixText = FixHelper.DetermineFixHelperText(this);
        }

        public string Caption { get; }

        /// <summary>
        /// Rebuilds the flags from the current state; for example, a flagged item that is hidden
        /// always gives Flagged | HiddenAlways. It reverses the constructor's decoding and adds
        /// Fixed, which the constructor never reads back.
        /// </summary>
        public EGuiState GetGuiState()
        {
            var guiState = EGuiState.None;
            if (IsFlagged)
            {
                // Plain assignment is enough because guiState is still None here; the later flags
                // are ORed in.
                guiState = EGuiState.Flagged;
            }
            if (IsHiddenInDocument)
            {
                guiState |= EGuiState.HiddenInDocument;
            }
            if (IsHiddenAlways)
            {
                guiState |= EGuiState.HiddenAlways;
            }
            if (IsFromRelatedDocument)
            {
                guiState |= EGuiState.FromOtherDocument;
            }
            if (IsFixed)
            {
                guiState |= EGuiState.Fixed;
            }
            return guiState;
        }

        /// <summary>
        /// An empty or null query matches every item. Otherwise a ContainsIgnoringCase hit in the
        /// normalized title or in GroupName is enough; for example, "period" matches the title
        /// "Notice Period".
        /// </summary>
        public bool AcceptsSearchQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return true;
            }
            if (_titleForSearch.ContainsIgnoringCase(query))
            {
                return true;
            }
            if (GroupName.ContainsIgnoringCase(query))
            {
                return true;
            }

            return false;
        }

        private string GetDefaultMessage(string groupNameId)
        {
            string primaryMessage;

            try
            {
                // Builds the resource key by appending the id, so id Foo gives the key
                // ResultItemDefaultMessageFoo, looked up in the current UI culture.
                var fieldName = $"ResultItemDefaultMessage{groupNameId}";
                primaryMessage = Resources.ResourceManager.GetString(fieldName, CultureInfo.CurrentUICulture);
            }
            catch
            {
                // if id not found in a resource file
                primaryMessage = Resources.ResultItemDefaultMessageIfCategoryNotFound;
            }

            // ResourceManager.GetString returns null for a missing key, so unknown ids land here.
            // Ids containing Address, Legislation or RuleReferences get a shared family message,
            // tested in that order; anything else gets the generic text. The catch path above
            // skips these family checks.
            if (primaryMessage == null)
            {
                primaryMessage = Resources.ResultItemDefaultMessageIfCategoryNotFound;

                if (groupNameId.Contains("Address"))
                {
                    primaryMessage = Resources.ResultItemDefaultMessageForAllAddresses;
                }
                else if (groupNameId.Contains("Legislation"))
                {
                    primaryMessage = Resources.ResultItemDefaultMessageForAllLegislationCategories;
                }
                else if (groupNameId.Contains("RuleReferences"))
                {
                    primaryMessage = Resources.ResultItemDefaultMessageForAllRuleCategories;
                }
            }

            return primaryMessage;
        }

        public async Task<bool> TryFlag()
        {
            // Error is cleared whatever happens next. The method returns false without doing
            // anything when the item is already flagged or another action is running.
            Error = string.Empty;

            if (!IsFlagged && !IsProcessing)
            {
                IsProcessing = true;
                // Awaiting the short delay yields to the dispatcher, so bindings can show the
                // processing state before the bookmark work starts.
                await UpdateUiInstantly();

                // A bookmark failure inside MarkFlagged sets Error and expands the item, but the
                // flag is still set below.
                await MarkFlagged();

                // These three updates need to happen in the same dispatcher operation
                // to prevent List/Tile view differences
                IsFlagged = true;
                IsSelected = false;
                IsProcessing = false;

                await UpdateUiInstantly();

                return true;
            }

            return false;
        }

        public async Task<bool> TryUnFlag()
        {
            Error = string.Empty;
            if (IsFlagged && !IsProcessing)
            {
                IsProcessing = true;
                await UpdateUiInstantly();

                await UnMarkFlagged();

                // These three updates need to happen in the same dispatcher operation
                // to prevent List/Tile view differences
                IsFlagged = false;
                IsSelected = false;
                IsProcessing = false;

                await UpdateUiInstantly();

                return true;
            }

            return false;
        }

        public async Task<bool> TryHide()
        {
            Error = string.Empty;
            if (!IsHiddenInDocument && !IsProcessing)
            {
                IsProcessing = true;
                await UpdateUiInstantly();

                await MarkHidden();

                // These three updates need to happen in the same dispatcher operation
                // to prevent List/Tile view differences
                IsHiddenInDocument = true;

                // When a bookmark could not be added, MarkHidden has already set Error and
                // expanded the item, so the item is left open to show the message.
                if (string.IsNullOrEmpty(Error))
                {
                    Collapse();
                }

                IsSelected = false;
                IsProcessing = false;

                await UpdateUiInstantly();

                return true;
            }

            return false;
        }

        public async Task<bool> TryShow()
        {
            Error = string.Empty;
            var result = false;
            if (IsHiddenInDocument && !IsProcessing)
            {
                IsProcessing = true;
                await UpdateUiInstantly();

                await UnMarkHidden();

                // These three updates need to happen in the same dispatcher operation
                // to prevent List/Tile view differences
                IsHiddenInDocument = false;
                Collapse();
                IsSelected = false;
                IsProcessing = false;

                await UpdateUiInstantly();

                result = true;
            }

            // Runs even when the item was not hidden in this document, so an item that is only
            // hidden always can still be shown; in that case its result becomes the return value.
            // IsProcessing was reset above, so the guard inside TryUnHideAlways passes.
            if (IsHiddenAlways)
            {
                result = await TryUnHideAlways();
            }

            return result;
        }

        /// <summary>
        /// Delegates to the cached fix tool. CreateFixTool returns null for issue kinds it has no
        /// tool for, so this is only usable on items where FixTool is set.
        /// </summary>
        public async Task<bool> Fix()
        {
            return await FixTool.Fix();
        }

        /// <summary>
        /// Reports the source at the clamped SelectedChildIndex to the container as fixed. The
        /// method is async void, so the caller can neither await it nor observe a failure in the
        /// notification.
        /// </summary>
        public async void OnFixed()
        {
            await ItemContainer.NotifySourcesChanged(this, ChildrenFromCurrentDocument[SelectedChildIndex], EUserAction.Fixed);
        }

        /// <summary>
        /// Does nothing on a collapsed item. keepScreenSplit lets a caller close the item while
        /// leaving Word's split window and selection in place.
        /// </summary>
        public void Collapse(bool keepScreenSplit = false)
        {
            if (IsExpanded)
            {
                IsExpanded = false;
                if (!keepScreenSplit)
                {
                    // Remove screen split if any
                    _document.RemoveScreenSplitAndAllSelections();
                }
            }
        }

        /// <summary>
        /// Always marks the item expanded, but touches the document only when it has sources in the
        /// current document. An out-of-range selectItemIndex falls back to 0.
        /// </summary>
        public void Expand(int selectItemIndex = 0, bool doNotTouchCurrentSelection = false)
        {
            IsExpanded = true;
            if (ChildrenFromCurrentDocumentCount > 0)
            {
                try
                {
                    if (selectItemIndex >= ChildrenFromCurrentDocumentCount)
                    {
                        selectItemIndex = 0;
                    }
                    // The user's selection is duplicated before SelectItem moves it, so it can be
                    // put back when doNotTouchCurrentSelection is set. The duplicate is a COM
                    // object and is released once it is no longer needed.
                    var selection = _document.Application.Selection.Range.Duplicate;
                    // select an item (if not initiated by user) only when item issue is opened in Review
                    SelectItem(selectItemIndex, true, doNotTouchCurrentSelection);
                    // When the selection is kept, only the anchor's split view is recreated and
                    // the saved range is reselected.
                    if (doNotTouchCurrentSelection)
                    {
                        if (IsAnchor)
                        {
                            _document.SplitScreen(true);
                        }
                        _document.SelectRange(selection);
                    }
                    Marshal.ReleaseComObject(selection);
                }
                catch (Exception ex)
                {
                    // Failures while selecting in Word are logged and not rethrown.
                    Logger.RecordException(ex);
                }
            }
        }
        
        /// <summary>
        /// Picks one fix panel by testing issue kinds in order; the first true test wins, and null
        /// is returned when none applies. Update-reference and typed-reference issues get the same
        /// references panel, fed with the tree and the reference matched to the anchor by
        /// GetRecommendedReference. Derived items may override this method.
        /// </summary>
        protected virtual IFixTool CreateFixTool()
        {
            var doc = _data.DocumentObject;
            IFixTool fixTool = null;

            var useDisplayObject = false;

            if (HasReferenceIssues)
            {
                var referencesTree = AnalysisContext.ReferencesTree;
                var recommendedReference = GetRecommendedReference(referencesTree);
                fixTool = new FixReferencesPanelViewModel(doc, this, LiveLink, Dashboard,
                    referencesTree, recommendedReference, AllDocumentTokens, Navigation, useDisplayObject, Bookmarker, ItemContainer);
            }
            else if (HasTermIssues)
            {
                // The single | evaluates both operands, so Revisions.Count is always read. The
                // service is told whether tracking is on or the document already contains
                // revisions.
                var termsFixService = new TermsFixService(doc, Dashboard, doc.TrackRevisions | doc.Revisions.Count > 0);
                fixTool = new GenericFixPanelViewModel(doc, this, termsFixService, LiveLink, ItemContainer);
            }
            else if (HasTypedReferenceIssues)
            {
                var referencesTree = AnalysisContext.ReferencesTree;
                var recommendedReference = GetRecommendedReference(referencesTree);
                fixTool = new FixReferencesPanelViewModel(doc, this, LiveLink, Dashboard,
                    referencesTree, recommendedReference, AllDocumentTokens, Navigation, useDisplayObject, Bookmarker, ItemContainer);
            }
            else if (HasPhraseCapitalizationIssues)
            {
                var capitalizationFixService = new CapitalizationFixService(doc, Dashboard);
                fixTool = new GenericFixPanelViewModel(doc, this, capitalizationFixService, LiveLink, ItemContainer);
            }
            else if (HasOxfordCommaIssues)
            {
                var textInsertionFixService = new TextInsertionFixService(",", doc, Dashboard);
                fixTool = new GenericFixPanelViewModel(doc, this, textInsertionFixService, LiveLink, ItemContainer);
            }
            else if (HasIncorrectSpacing)
            {
                var spacingFixService = new SpacingFixService(doc, Dashboard);
                fixTool = new GenericFixPanelViewModel(doc, this, spacingFixService, LiveLink, ItemContainer);
            }
            else if (HasFixableInconsistentHyphen)
            {
                var hyphenationFixService = new HyphenationFixService(doc, Dashboard);
                fixTool = new GenericFixPanelViewModel(doc, this, hyphenationFixService, LiveLink, ItemContainer);
            }

            return fixTool;
        }

        /// <summary>
        /// Only anchored items get a recommendation. The anchor's start point is compared with the
        /// start of every reference in the flattened tree. The first reference at the same
        /// paragraph, character offset, section and story, and with a matching reference type, is
        /// returned; otherwise the result is null.
        /// </summary>
        private ReferenceTreeViewItem GetRecommendedReference(List<ReferenceTreeViewItem> referencesHierarchy)
        {
            if (IsAnchor)
            {
                // First cannot come up empty here because IsAnchor has already shown that an
                // anchor source exists.
                var anchor = ChildrenFromCurrentDocument.First(x => x.Anchor);

                if (anchor == null || anchor.LazyRange == null || anchor.LazyRange.StartPoint == null)
                {
                    return null;
                }

                var anchorPoint = anchor.LazyRange.StartPoint;

                // get flat list of all matched references
                var references = GetFlatResultsList(referencesHierarchy);
                foreach (var reference in references)
                {
                    // calculate its StartPoint
                    var range = GetRangeOfReferenceTreeViewItem(reference);

                    // References with no resolvable range or start point cannot be compared and
                    // are skipped.
                    if (range == null || range.StartPoint == null)
                    {
                        continue;
                    }

                    var sourceH = reference.Source.Sources.FirstOrDefault();
                    var refPoint = range.StartPoint;

                    // Exact match. 
                    // Check reference type also to make case "We" and "we" distinguishable.
                    if (anchorPoint.ParagraphIndex == refPoint.ParagraphIndex &&
                        anchorPoint.CharacterOffset == refPoint.CharacterOffset &&
                        sourceH != null && anchor.ReferenceType == sourceH.GetReferenceType() &&
                        anchorPoint.SectionIndex == refPoint.SectionIndex &&
                        anchorPoint.ParagraphStory == refPoint.ParagraphStory)
                    {
                        return reference;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Starts at the old item's selected index and steps down toward index 1; index 0 is never
        /// examined. It stops at the first source whose GetIndexInCollection result in the new
        /// item's list is non-zero and returns that value, or 0 when no source gives one.
        /// </summary>
        public static int GetNewSourceIndex(ItemViewModel acceptableResult, ItemViewModel oldItem)
        {
            var index = 0;
            for (var i = oldItem.SelectedChildIndex; i > 0 && index == 0; i--)
            {
                var source = oldItem.ChildrenFromCurrentDocument[i];
                if (source != null)
                {
                    index = source.GetIndexInCollection(acceptableResult.ChildrenFromCurrentDocument);
                }
            }
            return index;
        }

        /// <summary>
        /// Pre-order depth-first flattening: for A with child B (which has child C), followed by D,
        /// the result is A, B, C, D.
        /// </summary>
        public static List<ReferenceTreeViewItem> GetFlatResultsList(List<ReferenceTreeViewItem> items)
        {
            var result = new List<ReferenceTreeViewItem>();
            foreach (var item in items)
            {
                result.Add(item);
                if (item.Children != null && item.Children.Count > 0)
                {
                    result.AddRange(GetFlatResultsList(item.Children));
                }
            }
            return result;
        }

        public LazyRange GetRangeOfReferenceTreeViewItem(ReferenceTreeViewItem item)
        {
            return GetRangeOfReferenceTreeViewItem(item, Navigation, AllDocumentTokens);
        }

        /// <summary>
        /// The range runs from the first token of the first source to the last token of the last
        /// source, so a reference spread over several sources is covered whole. The result is null
        /// when the reference has no sources.
        /// </summary>
        public static LazyRange GetRangeOfReferenceTreeViewItem(ReferenceTreeViewItem item,
            DocumentNavigation navigation, Dictionary<int, Token> allDocumentTokens)
        {
            Source source;
            Source lastSource;

            source = item.Source.Sources.FirstOrDefault();
            lastSource = item.Source.Sources.LastOrDefault();

            if (source != null && lastSource != null)
            {
                var tokenIdFirst = source.TokenIds.First();
                var tokenIdLast = lastSource.TokenIds.Last();
                return new LazyRange(tokenIdFirst, tokenIdLast, navigation, allDocumentTokens);
            }
            return null;
        }

        /// <summary>
        /// Chooses the side panel by testing issue kinds in order. Citation capitalization is
        /// tested before the general citation case, so a citation with replacements gets the
        /// conform-capitalization panel. Returns null when nothing applies, and Tool then tries
        /// again on its next read.
        /// </summary>
        private object CreateTool()
        {
            object result = null;

            if (HasCitationCapitalizationIssues)
            {
                result = new ConformCapitalizationPanelViewModel(this, ChildrenFromCurrentDocument, Replacements);
            }
            else if (IsCitation)
            {
                result = new CitationPanelViewModel(this);
            }
            else if (IsTermUsedNotDefined)
            {
                result = new UsedNotDefinedPanelViewModel(this, _data);
            }
            else if (IsDefinedTermIssue || IsNamesDatesEtc || IsCommonTerm)
            {
                result = new IgnorePanelViewModel(this, _data);
            }
            else if (HasQuotesIssues)
            {
                result = new ConformQuotesPanelViewModel(_data.DocumentObject, this);
            }
            else if (HasBulletsIssues)
            {
                result = new ConformBulletsPanelViewModel(ChildrenFromCurrentDocument, this);
            }
            else if (CanBeAssigned)
            {
                string value;

                // For the assigned-field cross-reference group only, the panel is told that it may
                // link by field only.
                bool canOnlyByAssignedToFieldLink = GroupNameLookup.TryGetValue(EGroupName.MissingInternalCrossReferenceAssignedField, out value)
                    && GroupName == value;

                var referencesTree = AnalysisContext.ReferencesTree;
                var recommendedReference = GetRecommendedReference(referencesTree);

                result = new AssignReferencesPanelViewModel(_data.DocumentObject, this,
                    LiveLink, Dashboard,
                    referencesTree, recommendedReference,
                    AllDocumentTokens, Navigation, canOnlyByAssignedToFieldLink, Bookmarker, ItemContainer);
            }

            return result;
        }

        /// <summary>
        /// Requires the category to allow forgetting. The item is collapsed before the stored
        /// request is made, and IsHiddenAlways changes only when the data layer reports success;
        /// IsSelected and IsProcessing are reset either way.
        /// </summary>
        public async Task<bool> TryHideAlways()
        {
            if (!IsHiddenAlways && !IsProcessing && IsAllowForget)
            {
                IsProcessing = true;
                Collapse();

                var unignored = await _data.TryHideAlways(Title, GroupName);

                // These three updates need to happen in the same dispatcher operation
                // to prevent List/Tile view differences
                IsSelected = false;
                IsProcessing = false;

                if (unignored)
                {
                    IsHiddenAlways = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counterpart of TryHideAlways, reached from TryShow. Unlike TryHideAlways, it makes no
        /// IsAllowForget check.
        /// </summary>
        private async Task<bool> TryUnHideAlways()
        {
            if (IsHiddenAlways && !IsProcessing)
            {
                IsProcessing = true;
                Collapse();

                var unignored = await _data.TryUnHideAlways(Title, GroupName);

                // These three updates need to happen in the same dispatcher operation
                // to prevent List/Tile view differences
                IsSelected = false;
                IsProcessing = false;

                if (unignored)
                {
                    IsHiddenAlways = false;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Asks Word for the page that holds the end of the anchor's range. Items without an
        /// anchor, or for which Word returns null, give 0.
        /// </summary>
        public int GetPageNumber()
        {
            var anchor = ChildrenFromCurrentDocument.FirstOrDefault(x => x.Anchor);
            if (anchor != null)
            {
                var page = anchor.LazyRange.Range.get_Information(WdInformation.wdActiveEndPageNumber);
                if (page != null)
                {
                    return (int)page;
                }
            }
            return 0;
        }

        /// <summary>
        /// Mirrors on this item a change made to the given source through a duplicate. Shown and
        /// Hidden act only when this item's hidden state differs and the source is found in its
        /// current list. They move the source without adjusting the selection and then refresh.
        /// Fixed copies the per-source flag when sources are fixable separately, and always copies
        /// IsFixed and FixText from the duplicate.
        /// </summary>
        public async Task ForceSourceChange(ItemViewModel duplicate, SourceViewModel source, EUserAction action)
        {
            if (action == EUserAction.Shown && IsHidden)
            {
                var sourceIndex = ChildrenFromCurrentDocument.IndexOf(source);
                if (sourceIndex >= 0)
                {
                    var s = ChildrenFromCurrentDocument[sourceIndex];
                    await ShowSourceWithLock(sourceIndex, s, false);
                    ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
                }
            }
            else if (action == EUserAction.Hidden && !IsHidden)
            {
                var sourceIndex = ChildrenFromCurrentDocument.IndexOf(source);
                if (sourceIndex >= 0)
                {
                    var s = ChildrenFromCurrentDocument[sourceIndex];
                    await HideSourceWithLock(sourceIndex, s, false);
                    ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
                }
            }
            else if (action == EUserAction.Fixed)
            {
                if (FixHelper.IsFixableSeparately(FixType))
                {
                    var sourceIndex = ChildrenFromCurrentDocument.IndexOf(source);
                    if (sourceIndex >= 0)
                    {
                        ChildrenFromCurrentDocument[sourceIndex].IsFixed = source.IsFixed;
                    }
                }
                IsFixed = duplicate.IsFixed;
                FixText = duplicate.FixText;
            }
        }

        /// <summary>
        /// Applies a duplicate's whole-item action here. Each case first checks the current state,
        /// so repeating an action is a no-op and causes no second refresh. Unhidden clears both
        /// hidden flags. Hidden and Flagged also copy the duplicate's bookmark marks, while
        /// Forgotten and Unflagged change only the flags.
        /// </summary>
        public void ForceUserActionByDuplicate(EUserAction action, ItemViewModel duplicate)
        {
            switch (action)
            {
                case EUserAction.Hidden:
                    if (!IsHiddenInDocument)
                    {
                        IsHiddenInDocument = true;
                        CopyHideMarkFromDuplicate(duplicate);
                        ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
                    }
                    break;
                case EUserAction.Forgotten:
                    if (!IsHiddenAlways)
                    {
                        IsHiddenAlways = true;
                        ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
                    }
                    break;
                case EUserAction.Unhidden:
                {
                    if (IsHidden)
                    {
                        IsHiddenInDocument = false;
                        IsHiddenAlways = false;
                        ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
                    }
                }
                    break;
                case EUserAction.Flagged:
                    if (!IsFlagged)
                    {
                        IsFlagged = true;
                        CopyFlagMarkFromDuplicate(duplicate);
                        ItemContainer.Refresh(RefreshCause.ItemFlagged);
                    }
                    break;
                case EUserAction.Unflagged:
                    if (IsFlagged)
                    {
                        IsFlagged = false;
                        ItemContainer.Refresh(RefreshCause.ItemFlagged);
                    }
                    break;
            }
        }

        public static ItemViewModel Create(Result apiResult, IAnalysisContextWordUi context, IResultItemContainer itemContainer,
            DashboardViewModelBase dashboard,
            string caption, IData data, IBookmarker bookmarker, MicroEngineGroup category, ILiveLinkService liveLink)
        {
            // No source list is passed, so one is created from the result on first use.
            return new ItemViewModel(itemContainer, apiResult, context, dashboard, caption, data, bookmarker, category, liveLink);
        }

        public ItemViewModel Copy(IResultItemContainer newContainer = null)
        {
            // Creates a sibling that shares the result, context, data and category. SourceList is
            // passed so the constructor copies it, which also forces this item's own list to
            // exist. The initializer runs after the constructor, so these property sets raise
            // notifications and refresh the new container. The fix tool instance is shared, while
            // the panel tool is rebuilt on demand.
            var item = new ItemViewModel(newContainer ?? ItemContainer, ApiResult, AnalysisContext, Dashboard, Caption, _data, Bookmarker, Category, LiveLink, SourceList)
            {
                IsFlagged = IsFlagged,
                IsHiddenInDocument = IsHiddenInDocument,
                IsHiddenAlways = IsHiddenAlways,
                IsFixed = IsFixed,
                FixedRange = FixedRange,
                _fixTool = _fixTool
            };

            // Marks are copied position by position, pairing each copied source with the original
            // at the same index.
            item.CopyFlagMarkFromDuplicate(this);
            item.CopyHideMarkFromDuplicate(this);

            return item;
        }

        /// <summary>
        /// Two items are similar when title, group name and severity match and at least one source
        /// is equal in both lists. allowEmpty drops the source test when either item has no sources
        /// in the current document. A null item is never similar.
        /// </summary>
        public bool Similar(ItemViewModel item, bool allowEmpty = false)
        {
            if (item == null)
            {
                return false;
            }

            var emptyResult = allowEmpty && (ChildrenFromCurrentDocumentCount == 0 || item.ChildrenFromCurrentDocumentCount == 0);

            return Title == item.Title
                && GroupName == item.GroupName
                && Severity == item.Severity
                && (emptyResult || IsAnyChildrensMatches(item.ChildrenFromCurrentDocument));
        }

        /// <summary>
        /// Compares every pair with Equals, so the cost grows with the product of the two list
        /// sizes.
        /// </summary>
        private bool IsAnyChildrensMatches(IList<SourceViewModel> itemChildrenList)
        {
            foreach (var sourceInItem in itemChildrenList)
            {
                foreach (var sourceInThis in ChildrenFromCurrentDocument)
                {
                    if (sourceInThis.Equals(sourceInItem))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the event name from IsSelected as it stands when the command runs, and tags
        /// whether the item is an error or a warning.
        /// </summary>
        private void OnCheckedCommand()
        {
            var properties = new Dictionary<string, string>()
            {
                { "Warning or Error", Severity == Severity.Error || Severity == Severity.Warning ? "Yes" : "No" }
            };
            Logger.RecordEvent(IsSelected ? "Row - Checked" : "Row - Unchecked", properties);
        }

        private async Task MarkHidden()
        {
            // All bookmark edits go into one Word undo record named after the item. Every source
            // receives the same new bookmark id.
            using (new CustomUndoRecord(_document, string.Format("Review item \"{0}\"", Title)))
            {
                var bookmarkId = Bookmarker.GetNewId();
                foreach (var source in ChildrenFromCurrentDocument)
                {
                    // Sources that are already marked are skipped. A failure on one source records
                    // Error and expands the item, but the loop continues with the remaining
                    // sources.
                    if (!source.IsMarkedHidden)
                    {
                        try
                        {
                            await source.MarkHidden(bookmarkId);
                        }
                        catch (CannotAddBookmarkException e)
                        {
                            Error = string.Format(Resources.ErrorMessageCannotIgnoreFormat, e.Cause);
                            IsExpanded = true;
                        }
                    }
                }
            }
        }

        private async Task UnMarkHidden()
        {
            // Unmarks every source, without checking whether it is marked, inside one undo record.
            using (new CustomUndoRecord(_document, string.Format("Unhide item \"{0}\"", Title)))
            {
                foreach (var source in ChildrenFromCurrentDocument)
                {
                    await source.UnMarkHidden();
                }
            }
        }

        private async Task UnMarkFlagged()
        {
            using (new CustomUndoRecord(_document, string.Format("Unflag item \"{0}\"", Title)))
            {
                foreach (var source in ChildrenFromCurrentDocument)
                {
                    await source.UnMarkFlagged();
                }
            }
        }

        private async Task MarkFlagged()
        {
            using (new CustomUndoRecord(_document, string.Format("Flag item \"{0}\"", Title)))
            {
                var bookmarkId = Bookmarker.GetNewId();
                foreach (var source in ChildrenFromCurrentDocument)
                {
                    if (!source.IsMarkedFlagged)
                    {
                        try
                        {
                            await source.MarkFlagged(bookmarkId);
                        }
                        catch (CannotAddBookmarkException e)
                        {
                            Error = string.Format(Resources.ErrorMessageCannotFlagFormat, e.Cause);
                            IsExpanded = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the item to one fix kind by testing rules in order; the first match wins, and
        /// FixType.None means no fix. Because &amp;&amp; binds tighter than ||, each TryGetValue
        /// &amp;&amp; GroupName == value pair is one unit. value is overwritten by each lookup just
        /// before its own comparison.
        /// </summary>
        private FixType DetermineFixType()
        {
            string value;

            // Types of 'refer-to' issues (excluding by-ir errors). External whole name is here as well.
            if (GroupNameLookup.TryGetValue(EGroupName.MissingInternalCrossReferenceAssignedField, out value) && GroupName == value ||
                GroupNameLookup.TryGetValue(EGroupName.MissingInternalCrossReferenceTextMatch, out value) && GroupName == value ||
                GroupNameLookup.TryGetValue(EGroupName.MissingGlobalInternalCrossReferenceAssignedField, out value) && GroupName == value ||
                GroupNameLookup.TryGetValue(EGroupName.MissingGlobalInternalCrossReferenceTextMatch, out value) && GroupName == value)
            {
                return FixType.InsertCrossReference;
            }
            // Quote and bullet issues are recognized by their exact message text rather than by
            // their group.
            if (Message == Shared.InconsistentCurlyQuotesMessage ||
                Message == Shared.InconsistentStraightQuotesMessage)
            {
                return FixType.ConformQuotes;
            }
            if (Message == Shared.InconsistentBulletsMessage)
            {
                return FixType.ConformBullets;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.IncorrectCrossReference, out value) && GroupName == value)
            {
                return FixType.UpdateReference;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.DefinitionOmission, out value) && GroupName == value)
            {
                return FixType.InconsistentDefinition;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.DefinedTermNotDefinedEarlier, out value) && GroupName == value)
            {
                return FixType.ExpandAbbreviation;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.DefinedTermNotUsed, out value) && GroupName == value)
            {
                return FixType.AbbreviateExpandedForm;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.DefinedTermNotUsedAlready, out value) && GroupName == value)
            {
                return FixType.UseInlineDefinition;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.TermNotDefined, out value) && GroupName == value)
            {
                return FixType.AddToLoa;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.UnusedTerm, out value) && GroupName == value)
            {
                return FixType.RemoveFromLoa;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.TableAbbreviation, out value) && GroupName == value)
            {
                return FixType.FixTableAbbreviations;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.AbbreviatedFormInconsistency, out value) && GroupName == value ||
                GroupNameLookup.TryGetValue(EGroupName.ExpandedFormInconsistency, out value) && GroupName == value)
            {
                // Both groups share this branch, and GroupNameId decides which replacement
                // applies. An id matching neither falls through to the later checks.
                if (GroupNameId == EGroupName.AbbreviatedFormInconsistency.ToString())
                {
                    return FixType.ReplaceInconsistentAbbreviatedForm;
                }
                if (GroupNameId == EGroupName.ExpandedFormInconsistency.ToString())
                {
                    return FixType.ReplaceInconsistentExpandedForm;
                }
            }
            if (GroupNameLookup.TryGetValue(EGroupName.InconsistentTermCapitalization, out value) && GroupName == value)
            {
                return FixType.FixTermInstanceCapitalization;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.IncorrectRuleName, out value) && GroupName == value ||
                GroupNameLookup.TryGetValue(EGroupName.IncorrectRuleNameAmount, out value) && GroupName == value)
            {
                return FixType.FixTypedReference;
            }
            // These two checks also require the item to carry replacements, not only to belong to
            // the right group.
            if (HasCitationCapitalizationIssues)
            {
                return FixType.FixCitationCapitalization;
            }
            if (HasPhraseCapitalizationIssues)
            {
                return FixType.FixPhraseCapitalization;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.OxfordComma, out value) && GroupName == value)
            {
                return FixType.InsertComma;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.InconsistentSpacingAfterPeriod, out value) && GroupName == value)
            {
                return FixType.FixIncorrectSpacing;
            }
            if (GroupNameLookup.TryGetValue(EGroupName.InconsistentHyphenationOfCompoundModifiers, out value) && GroupName == value)
            {
                return FixType.FixInconsistentHyphen;
            }

            return FixType.None;
        }

        /// <summary>
        /// A 10 ms delay; awaiting it lets the dispatcher process queued UI updates before the code
        /// continues.
        /// </summary>
        private Task UpdateUiInstantly() => Task.Delay(TimeSpan.FromMilliseconds(10));

        /// <summary>
        /// Advances the selection with wrap-around. With an anchor the valid range starts at 1, so
        /// with 4 sources, index 3 goes back to 1; without an anchor it wraps to 0. Listeners of
        /// SelectedSourceChanged then receive the new index, and the move is logged with the count
        /// of non-anchor sources.
        /// </summary>
        private void Next()
        {
            int index;
            if (IsAnchor)
            {
                index = SelectedChildIndex < ChildrenFromCurrentDocument.Count - 1 ? SelectedChildIndex + 1 : 1;
            }
            else
            {
                index = SelectedChildIndex < ChildrenFromCurrentDocument.Count - 1 ? SelectedChildIndex + 1 : 0;
            }
            SelectItem(index, false);
            SelectedSourceChanged?.Invoke(this, new SourceChangedEventArgs(index));
            var properties = new Dictionary<string, double>() { { "Item Count", ChildrenFromCurrentDocumentCountExcludeAnchor } };
            Logger.RecordEvent("Move to Next Result", null, properties);
        }

        private bool CanMoveNext()
        {
            // Navigation is offered only when there are at least two non-anchor sources to move
            // between.
            return ChildrenFromCurrentDocumentCountExcludeAnchor > 1;
        }

        /// <summary>
        /// Mirrors Next. With an anchor and 4 sources, index 1 wraps to 3; without an anchor, index
        /// 0 wraps to the last index.
        /// </summary>
        private void Previous()
        {
            int index;
            if (IsAnchor)
            {
                index = SelectedChildIndex > 1 ? SelectedChildIndex - 1 : ChildrenFromCurrentDocument.Count - 1;
            }
            else
            {
                index = SelectedChildIndex > 0 ? SelectedChildIndex - 1 : ChildrenFromCurrentDocument.Count - 1;
            }
            SelectItem(index, false);
            SelectedSourceChanged?.Invoke(this, new SourceChangedEventArgs(index));
            var properties = new Dictionary<string, double>() { { "Item Count", ChildrenFromCurrentDocumentCountExcludeAnchor } };
            Logger.RecordEvent("Move to Previous Result", null, properties);
        }

        private bool CanMovePrevious()
        {
            return ChildrenFromCurrentDocumentCountExcludeAnchor > 1;
        }

        private void SelectItem(int childIndex, bool initialSelection = true, bool doNotTouchCurrentSelection = false)
        {
            // An item fixed as a whole, rather than source by source, is shown through its
            // FixedRange instead of its sources.
            if (IsFixed && !FixHelper.IsFixableSeparately(FixType))
            {
                SelectFixedItem(childIndex, initialSelection, doNotTouchCurrentSelection);
                return;
            }

            // With no sources in the current document there is nothing to select.
            if (ChildrenFromCurrentDocument.Count == 0)
            {
                return;
            }
            if (ChildrenFromCurrentDocument.Count > 1)
            {
                if (IsAnchor)
                {
                    // Index 0 is treated as the anchor here, so a request for it moves to the
                    // first real source.
                    if (childIndex == 0)
                    {
                        childIndex = 1;
                    }
                    if (Configuration.EnableSplitScreen)
                    {
                        if (ChildrenFromCurrentDocument[childIndex].LazyRange.Range.StoryType == WdStoryType.wdMainTextStory)
                        {
                            // Split current doc only if final source stays in it
                            HighlightItem(0);
                        }
                    }
                }
            }
            // When the caller keeps the user's selection, the index is recorded without
            // highlighting the target source.
            if (!doNotTouchCurrentSelection)
            {
                HighlightItem(childIndex);
            }
            SelectedChildIndex = childIndex;

            // Items fixed source by source show a fix text that reflects whether the newly
            // selected source is already fixed.
            if (FixHelper.IsFixableSeparately(FixType))
            {
                var source = ChildrenFromCurrentDocument[childIndex];
                FixText = source.IsFixed ? FixHelper.DetermineFixedItemText(this) : FixHelper.DetermineFixHelperText(this);
            }
        }

        /// <summary>
        /// Shows a whole-item fix by highlighting FixedRange, passing its first section's index and
        /// its story type. Sections is a one-based Word collection, so Sections[1] is the first
        /// section of the range. FixedRange must be set before this method runs.
        /// </summary>
        private void SelectFixedItem(int childIndex, bool initialSelection, bool doNotTouchCurrentSelection)
        {
            var focusInCurrentDoc = false;
            var splitScreen = false;
            var currentWindowIndex = FixedRange.Sections[1].Index;
            var currentStoryType = FixedRange.StoryType.WdStoryTypeToEStoryType();

            SourceViewModel source = null;

            if (ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
            {
                // On the first selection of an anchored item, the first real source is chosen.
                // With split screen enabled, that source is also highlighted after the fixed
                // range.
                if (initialSelection && IsAnchor)
                {
                    childIndex = 1;
                }
                if (Configuration.EnableSplitScreen)
                {
                    source = ChildrenFromCurrentDocument[childIndex];
                    focusInCurrentDoc = true;
                    splitScreen = true;
                }
            }

            // Without split screen, later navigation highlights the chosen source alone instead of
            // the fixed range.
            if (Configuration.EnableSplitScreen || initialSelection)
            {
                FixedRange.Document.Highlight(FixedRange, focusInCurrentDoc, splitScreen, currentWindowIndex,
                    currentStoryType);
            }
            else
            {
                ChildrenFromCurrentDocument[childIndex].Highlight(false);
            }

            if (source != null && !doNotTouchCurrentSelection)
            {
                source.Highlight(true);
            }

            SelectedChildIndex = childIndex;
        }

        public bool IsScreenSplitted(int childIndex)
        {
            // Split view is used only for anchored items with split screen enabled and at least
            // two sources, and only when both the anchor at index 0 and the target come from the
            // current document.
            return IsAnchor && Configuration.EnableSplitScreen &&
                ChildrenFromCurrentDocument.Count > 1 &&
                ChildrenFromCurrentDocument[childIndex].IsFromCurrentDocument &&
                ChildrenFromCurrentDocument[0].IsFromCurrentDocument;
        }

        private void HighlightItem(int childIndex)
        {
            // Sources from other documents are never highlighted. The source's own Anchor flag is
            // passed along with the split decision.
            var source = ChildrenFromCurrentDocument[childIndex];
            var screenSplitted = IsScreenSplitted(childIndex);
            if (source.IsFromCurrentDocument)
            {
                source.Highlight(screenSplitted, source.Anchor);
            }
        }

        /// <summary>
        /// Copies flag marks position by position, assuming both items list the same sources in the
        /// same order. Any exception, such as the duplicate having fewer sources, ends the copy
        /// silently and leaves the remaining sources unchanged.
        /// </summary>
        private void CopyFlagMarkFromDuplicate(ItemViewModel duplicate)
        {
            try
            {
                for (var i = 0; i < ChildrenFromCurrentDocument.Count; i++)
                {
                    var source = ChildrenFromCurrentDocument[i];
                    var duplicateSource = duplicate.ChildrenFromCurrentDocument[i];
                    source.SetFlagMark(duplicateSource.FlagMark);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same positional copy as CopyFlagMarkFromDuplicate, applied to hide marks.
        /// </summary>
        private void CopyHideMarkFromDuplicate(ItemViewModel duplicate)
        {
            try
            {
                for (var i = 0; i < ChildrenFromCurrentDocument.Count; i++)
                {
                    var source = ChildrenFromCurrentDocument[i];
                    var duplicateSource = duplicate.ChildrenFromCurrentDocument[i];
                    source.SetHideMark(duplicateSource.HideMark);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses the point that places the item. The first non-anchor source from the current
        /// document that passes the tracked-changes filter wins at once; an anchor's point is kept
        /// only as a fallback. With ReviewTrackedChangesOnly on, non-anchor sources count only
        /// inside a revision, so for [anchor A, plain B, revised C] the result is C's point. Null
        /// when nothing qualifies.
        /// </summary>
        private DocumentPoint CalculateDocumentPoint()
        {
            var sourcesList = SourceList.ChildrenFromResult();
            DocumentPoint result = null;
            foreach (var source in sourcesList)
            {
                if (source.IsFromCurrentDocument)
                {
                    // if none doc can have revision or Source from this document has revision
                    if (!Dashboard.ReviewTrackedChangesOnly || source.Anchor || source.IsInRevision)
                    {
                        if (source.Anchor)
                        {
                            if (result == null)
                            {
                                result = source.DocumentPoint;
                            }
                        }
                        else
                        {
                            result = source.DocumentPoint;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// async void handler for the hide/show button. A dispatcher synchronization context is
        /// installed when none is current, so each await resumes through the calling thread's
        /// dispatcher.
        /// </summary>
        private async void OnHideOrShowCommand()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
            }

            // The command is ignored while the container reports work in progress.
            if (ItemContainer.IsProcessing)
            {
                return;
            }

            if (IsHiddenInDocument)
            {
                Logger.RecordEvent("Show One Item Source", null, null);
                using (new CustomUndoRecord(_document, Resources.ShowUndoText))
                {
                    // Separately ignorable items move only the selected source and report it to
                    // the container. Other items show or hide all their sources.
                    if (IsIgnorableSeparately)
                    {
                        var sourceIndex = SelectedChildIndex;
                        var currentSourceViewModel = ChildrenFromCurrentDocument[sourceIndex];
                        await ShowSourceWithLock(sourceIndex, currentSourceViewModel);
                        await ItemContainer.NotifySourcesChanged(this, currentSourceViewModel, EUserAction.Shown);
                    }
                    else
                    {
                        await Show();
                    }
                }
            }
            else
            {
                Logger.RecordEvent("Hide One Item Source", null, null);
                using (new CustomUndoRecord(_document, Resources.HideUndoText))
                {
                    if (IsIgnorableSeparately)
                    {
                        var sourceIndex = SelectedChildIndex;
                        var currentSourceViewModel = ChildrenFromCurrentDocument[sourceIndex];
                        await HideSourceWithLock(sourceIndex, currentSourceViewModel);
                        await ItemContainer.NotifySourcesChanged(this, currentSourceViewModel, EUserAction.Hidden);
                    }
                    else
                    {
                        await Hide();
                    }
                }
            }

            // The refresh and the requery run after both branches, so list filtering and button
            // enablement reflect the new state.
            ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
            CommandManager.InvalidateRequerySuggested();
        }

        private bool CanHideOrShow()
        {
            // Disabled for fixed items, for items with no sources in the current document, and
            // when the selected source is fixed.
            return !IsFixed && SourceList.SourcesFromCurrentDocumentCount > 0 && !SourceList.IsSourceFixed(SelectedChildIndex);
        }

        private bool CanHideOrShowAll()
        {
            // Show/hide-all needs a separately ignorable, unfixed item with more than one
            // non-anchor source.
            return !IsFixed && IsIgnorableSeparately && ChildrenFromCurrentDocumentCountExcludeAnchor > 1;
        }

        private async void OnHideOrShowAllCommand()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
            }

            if (ItemContainer.IsProcessing)
            {
                return;
            }

            if (IsHiddenInDocument)
            {
                using (new CustomUndoRecord(_document, Resources.ShowAllUndoText))
                {
                    Logger.RecordEvent("Show All Item Sources", null, null);
                    await Show();
                }
            }
            else
            {
                using (new CustomUndoRecord(_document, Resources.HideAllUndoText))
                {
                    Logger.RecordEvent("Hide All Item Sources", null, null);
                    await Hide();
                }
            }

            ItemContainer.Refresh(RefreshCause.ItemHiddenOrShown);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Iterates from the last index down because each ShowSource call removes the source from
        /// this item's list; walking backwards keeps the indices still to visit valid. Anchors and
        /// fixed sources stay where they are, and the selection is not adjusted. IsProcessing is
        /// reset in finally even if a call throws.
        /// </summary>
        public async Task Show()
        {
            if (!IsProcessing)
            {
                IsProcessing = true;
                try
                {
                    for (var sourceIndex = ChildrenFromCurrentDocument.Count - 1; sourceIndex >= 0; sourceIndex--)
                    {
                        var currentSourceViewModel = ChildrenFromCurrentDocument[sourceIndex];
                        if (!currentSourceViewModel.Anchor && !currentSourceViewModel.IsFixed)
                        {
                            await ShowSource(sourceIndex, currentSourceViewModel, false);
                            await ItemContainer.NotifySourcesChanged(this, currentSourceViewModel, EUserAction.Shown);
                        }
                    }
                }
                finally
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Same backward walk as Show, moving every non-anchor, unfixed source into the hidden
        /// sibling.
        /// </summary>
        public async Task Hide()
        {
            if (!IsProcessing)
            {
                IsProcessing = true;
                try
                {
                    for (var sourceIndex = ChildrenFromCurrentDocument.Count - 1; sourceIndex >= 0; sourceIndex--)
                    {
                        var currentSourceViewModel = ChildrenFromCurrentDocument[sourceIndex];
                        if (!currentSourceViewModel.Anchor && !currentSourceViewModel.IsFixed)
                        {
                            await HideSource(sourceIndex, currentSourceViewModel, false);
                            await ItemContainer.NotifySourcesChanged(this, currentSourceViewModel, EUserAction.Hidden);
                        }
                    }
                }
                finally
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Skips the call entirely when another action is running; otherwise it holds IsProcessing
        /// for the call's duration.
        /// </summary>
        private async Task ShowSourceWithLock(int sourceIndex, SourceViewModel sourceViewModel, bool adjustSelection = true)
        {
            if (!IsProcessing)
            {
                try
                {
                    IsProcessing = true;
                    await ShowSource(sourceIndex, sourceViewModel, adjustSelection);
                }
                finally
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Moves one source out of this hidden item into a visible sibling with the same group id
        /// and title markup. When no such sibling exists, one is created from a copy of this item.
        /// </summary>
        private async Task ShowSource(int sourceIndex, SourceViewModel sourceViewModel, bool adjustSelection = true)
        {
            try
            {
                var items = ItemContainer.ItemsCollection;
                if (items != null)
                {
                    var shownItem = items.ToList().FirstOrDefault(
                        vm => vm.GroupNameId == GroupNameId &&
                              vm.Title == Title &&
                              vm.TitleWordML == TitleWordML &&
                              !vm.IsHidden &&
                              this != vm);

                    // unmark-hidden is fast. should be safe to call it

                    await sourceViewModel.UnMarkHidden();
                    // When this anchored item has no other non-anchor source left, the anchor is
                    // unmarked as well.
                    if (IsAnchor && !ChildrenFromCurrentDocument.Any(s => !s.Anchor && s != sourceViewModel))
                    {
                        var anchor = ChildrenFromCurrentDocument.FirstOrDefault(s => s.Anchor);
                        if (anchor != null)
                        {
                            await anchor.UnMarkHidden();
                        }
                    }

                    if (shownItem == null)
                    {
                        shownItem = Copy();
                        shownItem.IsHiddenInDocument = false;

                        // remove all non-anchor sources from the clone
                        shownItem.SourceList.RemoveAll();

                        items.Add(shownItem);
                    }
                    SourceList.RemoveSource(sourceViewModel);
                    shownItem.SourceList.AddSource(sourceViewModel);

                    // The count properties are computed from the source lists, so their changes
                    // are raised by hand on both items.
                    OnPropertyChanged(() => ChildrenFromCurrentDocumentCountExcludeAnchor);
                    OnPropertyChanged(() => AllChildrenCount);
                    shownItem.OnPropertyChanged(() => ChildrenFromCurrentDocumentCountExcludeAnchor);
                    shownItem.OnPropertyChanged(() => AllChildrenCount);
                    ItemContainer.Refresh(RefreshCause.ItemsCollectionChanged);

                    if (FixHelper.IsFixableSeparately(FixType))
                    {
                        // Anchors never block the fixed state. Each item counts as fixed when all
                        // its other sources are fixed, which also holds when none are left.
                        IsFixed = ChildrenFromCurrentDocument.All(s => s.Anchor || s.IsFixed);
                        shownItem.IsFixed = shownItem.ChildrenFromCurrentDocument.All(s => s.Anchor || s.IsFixed);
                    }

                    await UpdateUiInstantly();

                    // This item is removed once only anchors remain. Otherwise the selection steps
                    // back one when the old index is past the last non-anchor. For example, with
                    // no anchor and sources 0..2, showing index 2 leaves 2 non-anchor sources;
                    // since 2 > 1, index 1 is selected.
                    if (SourceList.AllSourcesUnfiltered.Count(s => !s.Anchor) == 0)
                    {
                        items.Remove(this);
                    }
                    else if (adjustSelection)
                    {
                        SelectItem(sourceIndex > ChildrenFromCurrentDocumentCountExcludeAnchor - 1 ? sourceIndex - 1 : sourceIndex);
                    }
                }
            }
            catch (CannotAddBookmarkException e)
            {
                // Only bookmark failures are caught; they surface as Error with the item expanded.
                // Any other exception propagates.
                Error = string.Format(Resources.ErrorMessageCannotIgnoreFormat, e.Cause);
                IsExpanded = true;
            }
        }

        private async Task HideSourceWithLock(int sourceIndex, SourceViewModel sourceViewModel, bool adjustSelection = true)
        {
            if (!IsProcessing)
            {
                try
                {
                    IsProcessing = true;
                    await HideSource(sourceIndex, sourceViewModel, adjustSelection);
                }
                finally
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Moves one source into a hidden sibling with the same group id and title markup, creating
        /// that sibling from a copy of this item when none exists.
        /// </summary>
        private async Task HideSource(int sourceIndex, SourceViewModel sourceViewModel, bool adjustSelection = true)
        {
            try
            {
                var items = ItemContainer.ItemsCollection;
                if (items != null)
                {
                    var hiddenItem = items.ToList().FirstOrDefault(
                        vm => vm.GroupNameId == GroupNameId &&
                              vm.Title == Title &&
                              vm.TitleWordML == TitleWordML &&
                              vm.IsHidden &&
                              this != vm);

                    // Reusing the hidden sibling's bookmark id keeps all its sources under one id.
                    // A new id is taken when there is no sibling or no id could be read from it.
                    var bookmarkId = 0;
                    if (hiddenItem != null)
                    {
                        bookmarkId = BookmarkIdFromDocument(hiddenItem);
                    }
                    if (bookmarkId == 0)
                    {
                        bookmarkId = Bookmarker.GetNewId();
                    }

                    await sourceViewModel.MarkHidden(bookmarkId);
                    // The anchor is marked only when a new hidden item is about to be created.
                    if (IsAnchor && hiddenItem == null)
                    {
                        var anchor = ChildrenFromCurrentDocument.FirstOrDefault(s => s.Anchor);
                        if (anchor != null)
                        {
                            await anchor.MarkHidden(bookmarkId);
                        }
                    }

                    if (hiddenItem == null)
                    {
                        hiddenItem = Copy();
                        hiddenItem.IsHiddenInDocument = true;

                        // remove all non-anchor sources from the clone
                        hiddenItem.SourceList.RemoveAll();

                        items.Add(hiddenItem);
                    }
                    SourceList.RemoveSource(sourceViewModel);
                    hiddenItem.SourceList.AddSource(sourceViewModel);

                    OnPropertyChanged(() => ChildrenFromCurrentDocumentCountExcludeAnchor);
                    OnPropertyChanged(() => AllChildrenCount);
                    hiddenItem.OnPropertyChanged(() => ChildrenFromCurrentDocumentCountExcludeAnchor);
                    hiddenItem.OnPropertyChanged(() => AllChildrenCount);
                    ItemContainer.Refresh(RefreshCause.ItemsCollectionChanged);

                    if (FixHelper.IsFixableSeparately(FixType))
                    {
                        IsFixed = ChildrenFromCurrentDocument.All(s => s.Anchor || s.IsFixed);
                        hiddenItem.IsFixed = hiddenItem.ChildrenFromCurrentDocument.All(s => s.Anchor || s.IsFixed);
                    }

                    // Unlike ShowSource, there is no delay before removal and reselection.
                    if (SourceList.AllSourcesUnfiltered.Count(s => !s.Anchor) == 0)
                    {
                        items.Remove(this);
                    }
                    else if (adjustSelection)
                    {
                        SelectItem(sourceIndex > ChildrenFromCurrentDocumentCountExcludeAnchor - 1 ? sourceIndex - 1 : sourceIndex);
                    }
                }
            }
            catch (CannotAddBookmarkException e)
            {
                Error = string.Format(Resources.ErrorMessageCannotIgnoreFormat, e.Cause);
                IsExpanded = true;
            }
        }

        /// <summary>
        /// Reads the bookmark names on the range of the item's first source. It returns the id of
        /// the first name whose category equals the item's GroupId and whose id is non-zero. If
        /// none matches, id keeps the value parsed from the last name examined, or 0 when there are
        /// no names or no sources.
        /// </summary>
        private int BookmarkIdFromDocument(ItemViewModel item)
        {
            var id = 0;
            var source = item.ChildrenFromCurrentDocument.FirstOrDefault();
            if (source != null)
            {
                foreach (var bookmarkName in Bookmarker.GetBookmarkNames(source.LazyRange.Range).ToList())
                {
                    id = bookmarkName.GetId();
                    if (bookmarkName.GetCategory() == item.GroupId && id != 0)
                    {
                        break;
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Stored on first read. A null from CreateFixTool is not stored, so CreateFixTool runs
        /// again on later reads until it produces a tool.
        /// </summary>
        public IFixTool FixTool => _fixTool ?? (_fixTool = CreateFixTool());

        /// <summary>
        /// Same lazy pattern as FixTool; a null from CreateTool is recomputed on the next read.
        /// </summary>
        public object Tool => _tool ?? (_tool = CreateTool());

        public bool CanBeAssigned => FixType == FixType.InsertCrossReference;

        public bool HasReferenceIssues => FixType == FixType.UpdateReference;

        public bool HasOxfordCommaIssues => FixType == FixType.InsertComma;

        public bool HasIncorrectSpacing => FixType == FixType.FixIncorrectSpacing;

        /// <summary>
        /// Also requires fix markups on every current source. All is true on an empty list, so an
        /// item with no sources passes this part of the test.
        /// </summary>
        public bool HasFixableInconsistentHyphen =>
            FixType == FixType.FixInconsistentHyphen &&
            ChildrenFromCurrentDocument.All(x => x.FixMarkups != null && x.FixMarkups.Any());

        /// <summary>
        /// True for each abbreviation-related kind that DetermineFixType can return.
        /// </summary>
        public bool HasAbbreviationIssues => FixType == FixType.ExpandAbbreviation ||
                                             FixType == FixType.AbbreviateExpandedForm ||
                                             FixType == FixType.UseInlineDefinition ||
                                             FixType == FixType.RemoveFromLoa || FixType == FixType.AddToLoa ||
                                             FixType == FixType.FixTableAbbreviations ||
                                             FixType == FixType.ReplaceInconsistentAbbreviatedForm ||
                                             FixType == FixType.ReplaceInconsistentExpandedForm;

        public bool HasTermIssues => FixType == FixType.FixTermInstanceCapitalization;
        public bool HasTypedReferenceIssues => FixType == FixType.FixTypedReference;

        public bool HasQuotesIssues => FixType == FixType.ConformQuotes;

        /// <summary>
        /// Requires replacement texts from the result; a citation without any gets the plain
        /// citation panel instead.
        /// </summary>
        public bool HasCitationCapitalizationIssues => IsCitation && Replacements != null && Replacements.Count > 0;

        public bool HasPhraseCapitalizationIssues
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.PhraseCapitalization, out value) && GroupName == value &&
                    Replacements != null && Replacements.Count > 0;
            }
        }

        public bool HasBulletsIssues => FixType == FixType.ConformBullets;

        public bool IsAuthority => IsCitation || IsLegislation || IsRule || IsUnknownTaCodeReference;

        public bool IsCitation
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.UnrecognizedCitation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.UnrecognizedCitationOrUnclearNeutral, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.IncompleteCitation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.KnownCitation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.KnownShortFormOnlyCitation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.KnownLongFormOnlyCitation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.DisagreeingCitationCaptions, out value) && GroupName == value;
            }
        }

        public bool IsLegislation
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.IncompleteLegislation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.ResolvedIncompleteLegislation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.RecognizedLegislation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.RecognizedLegislationInvalidMinimal, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.RecognizedLegislationValidMinimal, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.KnownPriorName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.KnownAlternativeName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.UnknownTaLegislation, out value) && GroupName == value;
            }
        }

        public bool IsRule
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.IncompleteRuleNoJurisdiction, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.ResolvedIncompleteRuleNoJurisdiction, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.RecognizedRule, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.UnknownTaRule, out value) && GroupName == value;
            }
        }

        public bool IsUnknownTaCodeReference
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.UnknownTaCodeReference, out value) && GroupName == value;
            }
        }

        public bool IsTermUsedNotDefined
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.DefinedTermNotDefined, out value) && GroupName == value;
            }
        }

        public bool IsTermDefinedNotUsed
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.ExcessDefinition, out value) && GroupName == value;
            }
        }

        public bool IsDefinedTermIssue
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.DefinedTermNotDefined, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CapitalizedTermNotDefined, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.ExcessDefinition, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.QuotedTermsDefinition, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.MultipleDefinitions, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.DividedTypeQuotesAndParenthesis, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.InconsistentTermCapitalization, out value) && GroupName == value;
            }
        }

        public bool IsCommonTerm
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.CommonTerm, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CommonExpressions, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CommonPhrases, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CollectionRedundantExceptionCommonTerm, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CollectionRedundantExceptionExpressions, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CollectionRedundantExceptionPhrases, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CollectionRedundantExceptionTerms, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.Exceptions, out value) && GroupName == value;
            }
        }

        public bool IsTermDefinition
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.DividedTypeColon, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.DividedTypeTermindicating, out value) && GroupName == value;
            }
        }

        public bool IsTermInconsistentCapitalization
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.InconsistentTermCapitalization, out value) && GroupName == value;
            }
        }

        public bool IsNamesDatesEtc
        {
            get
            {
                string value;
                return GroupNameLookup.TryGetValue(EGroupName.AmbiguousName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.AmbiguousTitle, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.BankInformation, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CityName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.DateFormatInconsistency, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.NonStandardDateFormat, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.MissingSpacingAroundDash, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.CountryName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.PlaceName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.StreetName, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.StateProvinceCounty, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.DuplicatedWords, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.ZipCodePostalCode, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.PhoneNumber, out value) && GroupName == value ||
                    GroupNameLookup.TryGetValue(EGroupName.RelevantDate, out value) && GroupName == value;
            }
        }

        public bool IsFromRelatedDocument => !IsFromCurrentDocument;

        public bool IsFromCurrentDocument { get; }

        public string ReferenceContainingPath { get; set; }

        public string ReferenceContainingPathFirstChild { get; set; }

        public List<string> ReferenceContainingPathAsComponents { get; set; }

        public List<CitationLookup> CitationLookups => ApiResult.CitationLookups;

        public List<string> Replacements => ApiResult.Replacements;

        public event EventHandler<SourceChangedEventArgs> SelectedSourceChanged;

        public Severity Severity
        {
            get => _severity;
            // Raises both icon properties because they depend on severity. There is no equality
            // check, so every assignment notifies.
            set
            {
                _severity = value;
                OnPropertyChanged(() => ShowErrorIcon);
                OnPropertyChanged(() => ShowWarningIcon);
            }
        }

        /// <summary>
        /// The icons disappear once the item is fixed.
        /// </summary>
        public bool ShowErrorIcon => Severity == Severity.Error && !IsFixed;

        public bool ShowWarningIcon => Severity == Severity.Warning && !IsFixed;

        public string Title
        {
            get => _title;

            set
            {
                _title = value;
                OnPropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Built once from the WordML or plain title through WordText.GetTextToCompare; later
        /// changes to Title do not update it.
        /// </summary>
        public string TitleForSorting
        {
            get
            {
                if (_titleForSorting == null)
                {
                    var wordText = IsTitleWordML ? new WordText(TitleWordML) : WordText.FromStringWithNoFormatting(Title);
                    _titleForSorting = wordText.GetTextToCompare();
                }
                return _titleForSorting;
            }
        }

        public bool IsTitleWordML { get; protected set; }

        public string TitleWordML { get; }

        public string Message { get; }

        public bool IsMessageWordML { get; protected set; }

        public List<System.Windows.Documents.Inline> MessageInlines { get; }

        public bool IsAllowForget { get; }

        public IList<SourceViewModel> AllChildren => SourceList.AllSourcesUnfiltered;

        public IList<SourceViewModel> ChildrenFromCurrentDocument => SourceList.SourcesFromCurrentDocument;

        public int SeverityForSorting { get; set; }

        public string EngineName { get; set; }

        public string BaseEngineName { get; set; }

        public DocumentPoint DocumentPoint { get; set; }

        public string ReportGroup { get; }

        public ICommand NextCommand { get; private set; }

        public ICommand PreviousCommand { get; private set; }

        public ICommand CheckedCommand { get; private set; }

        public ICommand HideCommand { get; private set; }

        public ICommand HideAllCommand { get; private set; }

        /// <summary>
        /// True when any current source is an anchor. When this holds, selection, navigation and
        /// split screen treat index 0 as that anchor.
        /// </summary>
        public bool IsAnchor => ChildrenFromCurrentDocument.Any(x => x.Anchor);

        public string GroupName { get; set; }

        public string GroupNameId { get; set; }

        /// <summary>
        /// Falls back to the default group id when GroupNameId is empty or is not a known group
        /// name id.
        /// </summary>
        public string GroupId => string.IsNullOrEmpty(GroupNameId)
            ? MicroEngineGroupNames.DefaultGrooupId
            : MicroEngineGroupNames.GroupsByGroupNameId.TryGetValue(GroupNameId, out var group)
                ? group.GroupId
                : MicroEngineGroupNames.DefaultGrooupId;

        public bool IsHidden => IsHiddenInDocument || IsHiddenAlways;

        public string IconToolTipFlag => Resources.ResultsItemIconToolTipFlag;

        public string IconToolTipRelatedDocument => Resources.ResultsItemIconToolTipRelatedDocument;

        public string IconToolTipError => Resources.ResultsItemIconToolTipError;

        public string IconToolTipWarning => Resources.ResultsItemIconToolTipWarning;

        public string IconToolTipFixed => Resources.IconToolTipFixed;

        public string IgnoreButtonText => IsHiddenInDocument ?
            ActionText.ResultItemShowText :
            ActionText.ResultItemHideText;

        public string IgnoreAllButtonText => IsHiddenInDocument ?
            ActionText.ResultItemShowAllText :
            ActionText.ResultItemHideAllText;

        /// <summary>
        /// Offered only for separately ignorable items when the configured product is Forms.
        /// </summary>
        public bool IsHideOrShowAllAvailable => IsIgnorableSeparately && Configuration.Product == SymenexProduct.Product_Forms;

        public bool IsIgnorableSeparately => FixHelper.IsFixableSeparately(FixType);

        public string Error
        {
            get => _error;
            // Assigning the current value does nothing, so clearing an already empty Error raises
            // no notification.
            set
            {
                if (value == _error)
                {
                    return;
                }

                _error = value;
                OnPropertyChanged(() => Error);
            }
        }

        public bool IsHiddenAlways
        {
            get => _isHiddenAlways;
            // Assigning the current value does nothing. A real change also raises IsHidden and
            // lets the container check again whether the item should be visible.
            set
            {
                if (value == _isHiddenAlways)
                {
                    return;
                }

                _isHiddenAlways = value;
                OnPropertyChanged(() => IsHiddenAlways);
                OnPropertyChanged(() => IsHidden);

                ItemContainer.NotifyItemVisibilityMayChange(this);
            }
        }

        /// <summary>
        /// Acts as the reentrancy guard checked by the Try* methods, Show, Hide and the *WithLock
        /// helpers before they start.
        /// </summary>
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                if (value.Equals(_isProcessing))
                {
                    return;
                }

                _isProcessing = value;
                OnPropertyChanged(() => IsProcessing);
            }
        }

        /// <summary>
        /// The getter clamps the stored index to the last valid index of the sources from the
        /// current document, so a stale index left after sources move to another item never reads
        /// past the end. The setter also updates the 1-based switcher index.
        /// </summary>
        public int SelectedChildIndex
        {
            get => _selectedChildIndex >= ChildrenFromCurrentDocumentCount
                ? Math.Max(0, ChildrenFromCurrentDocumentCount - 1)
                : _selectedChildIndex;

            set
            {
                _selectedChildIndex = value;
                SelectedChildIndexForSwitcher = _selectedChildIndex;
            }
        }

        public int SelectedChildIndexForSwitcher
        {
            // The getter clamps to the non-anchor count. The setter turns a source index into a
            // one-based position: without an anchor, index 0 shows as 1; with an anchor at index
            // 0, index 2 already shows as 2.
            get => _selectedChildIndexForSwitcher > ChildrenFromCurrentDocumentCountExcludeAnchor
                ? ChildrenFromCurrentDocumentCountExcludeAnchor
                : _selectedChildIndexForSwitcher;

            set
            {
                _selectedChildIndexForSwitcher = value;
                if (!IsAnchor)
                {
                    _selectedChildIndexForSwitcher++;
                }
                OnPropertyChanged(() => SelectedChildIndexForSwitcher);
            }
        }

        public bool IsFlagged
        {
            get => _isFlagged;
            set
            {
                if (value == _isFlagged)
                {
                    return;
                }

                _isFlagged = value;
                OnPropertyChanged(() => IsFlagged);

                ItemContainer.NotifyItemVisibilityMayChange(this);
            }
        }

        public bool IsInTrackedChange => SourceList.IsAnySourceInARevision;

        public bool IsSelected
        {
            get => _isSelected;
            // Each real change refreshes the container.
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged(() => IsSelected);

                ItemContainer.Refresh(RefreshCause.ItemSelected);
            }
        }

        public bool IsHiddenInDocument
        {
            get => _isHiddenInDocument;
            set
            {
                if (value == _isHiddenInDocument)
                {
                    return;
                }

                _isHiddenInDocument = value;
                OnPropertyChanged(() => IsHiddenInDocument);
                OnPropertyChanged(() => IsHidden);
                OnPropertyChanged(() => IgnoreButtonText);
                OnPropertyChanged(() => IgnoreAllButtonText);

                ItemContainer.NotifyItemVisibilityMayChange(this);
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value.Equals(_isExpanded))
                {
                    return;
                }

                _isExpanded = value;
                OnPropertyChanged(() => IsExpanded);
                ItemContainer.Refresh(RefreshCause.ItemExpanded);
            }
        }

        /// <summary>
        /// Clamped to 0..999, so 1200 non-anchor sources display as 999.
        /// </summary>
        public int AllChildrenCount
        {
            get
            {
                var n = SourceList.NonAnchorSourceCount;
                return Math.Max(0, Math.Min(n, 999));
            }
        }

        public int ChildrenFromCurrentDocumentCountExcludeAnchor => SourceList.NonAnchorSourcesFromCurrentDocumentCount;

        public int ChildrenFromCurrentDocumentCount => SourceList.SourcesFromCurrentDocumentCount;

        public bool IsFixed
        {
            get => _isFixed;
            // Unlike most setters here it has no equality check, so every assignment, even of the
            // same value, notifies and refreshes the container.
            set
            {
                _isFixed = value;
                OnPropertyChanged(() => IsFixed);
                OnPropertyChanged(() => ShowErrorIcon);
                OnPropertyChanged(() => ShowWarningIcon);

                ItemContainer.Refresh(RefreshCause.ItemFixed);
            }
        }

        public Range FixedRange { get; set; }

        public string FixText
        {
            get => _fixText;
            set
            {
                _fixText = value;
                OnPropertyChanged(() => FixText);
            }
        }

        public IResultItemContainer ItemContainer { get; }

        /// <summary>
        /// Computed once by DetermineFixType and stored in _fixType, so later changes to GroupName
        /// or Message do not alter it.
        /// </summary>
        public FixType FixType => _fixType ?? (_fixType = DetermineFixType()).Value;
        protected Result ApiResult { get; }

        internal Dictionary<int, Token> AllDocumentTokens { get; }
        internal IBookmarker Bookmarker { get; }
        public MicroEngineGroup Category { get; }

        /// <summary>
        /// Created on first read unless the constructor already received a copied list.
        /// </summary>
        protected ItemSourceList SourceList => _sourceList ?? (_sourceList = CreateSourceList());

        protected Document Document => _document;

        public IData Data => _data;

        public IAnalysisContextWordUi AnalysisContext { get; set; }

        /// <summary>
        /// Called on the first use of SourceList, which happens inside the constructor, so an
        /// override runs before the derived class's constructor body.
        /// </summary>
        protected virtual ItemSourceList CreateSourceList()
        {
            return new ItemSourceList(this, ApiResult);
        }
    }
}
