/*
 * Lets the user pick a reference target from a hierarchy and insert it as a cross-reference at one
 * source or at all sources of an item in the Word document. The constructor subscribes weak
 * handlers to three events: source changes on the item, item selection in the container, and
 * selection in the hierarchy panel. When the source or item selection changes, the panel restores
 * the target remembered for that source index, or falls back to the default. Picking a target in
 * the hierarchy highlights its range in Word. Assign and AssignAll both check bookmark ids first,
 * work inside an undo record, and after each success record the target in _assignments and refresh
 * the combo text through UpdateForAssignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Word;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;
using AnalysisClientExtensions = Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    [HasSelfValidation]
    public partial class AssignReferencesPanelViewModel : ValidatedViewModel
    {
        /// <summary>
        /// Token lookup passed, together with _navigation, into every LazyRange that GetRangeToLink
        /// builds.
        /// </summary>
        private readonly Dictionary<int, Token> _allDocumentTokens;
        private readonly DocumentNavigation _navigation;
        private readonly IReferencesAssignService _assignService;
        protected readonly Document Document;
        private readonly IReferencesFixService _fixService;
        private string _currentlyAssignedItemText;
        /// <summary>
        /// Maps a source index to the tree item last assigned to it. It is written only after a
        /// successful assignment and read by InitializeForSource to restore the combo. It lives
        /// only as long as this view model.
        /// </summary>
        private readonly Dictionary<int, ReferenceTreeViewItem> _assignments;
        /// <summary>
        /// When true, choosing a node in the hierarchy shows its text in the combo at once. When
        /// false, the text changes only on assignment or on a source switch.
        /// </summary>
        private readonly bool _updateComboTextOnSelection;
        public readonly ILiveLinkService LiveLink;

        /// <summary>
        /// Public entry point, which always passes false for updateComboTextOnSelection.
        /// </summary>
        public AssignReferencesPanelViewModel(Document document, ItemViewModel item, ILiveLinkService liveLink,
            DashboardViewModelBase dashboard, List<ReferenceTreeViewItem> referencesHierarchy, ReferenceTreeViewItem recommendedItem,
            Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, bool forceAutoNumbering,
            IBookmarker bookmarker, IResultItemContainer container)
            : this(document, item, liveLink, dashboard, referencesHierarchy, recommendedItem, allDocumentTokens, navigation, forceAutoNumbering, bookmarker, container, false)
        {
        }

        /// <summary>
        /// Protected overload that lets derived panels turn on updating the combo text as soon as a
        /// node is selected.
        /// </summary>
        protected AssignReferencesPanelViewModel(Document document, ItemViewModel item, ILiveLinkService liveLink,
        DashboardViewModelBase dashboard, List<ReferenceTreeViewItem> referencesHierarchy, ReferenceTreeViewItem recommendedItem,
        Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, bool forceAutoNumbering,
        IBookmarker bookmarker, IResultItemContainer container, bool updateComboTextOnSelection
            )
        {
            this.Document = document;
            this.Item = item;
            this.LiveLink = liveLink;
            _allDocumentTokens = allDocumentTokens;
            _navigation = navigation;
            _updateComboTextOnSelection = updateComboTextOnSelection;
            _assignments = new Dictionary<int, ReferenceTreeViewItem>();
            // Both services are built here from the arguments rather than supplied by the caller,
            // so the forceAutoNumbering, bookmarker and dashboard values decide how they behave.
            _assignService = new ReferencesAssignService(forceAutoNumbering, bookmarker, dashboard);
            _fixService = new ReferencesFixService(document, dashboard);
            this.ItemContainer = container;

            // WeakEventManager keeps the item and container from holding this view model alive
            // through these subscriptions. The container handler is attached to
            // Item.ItemContainer, not to the container argument.
            WeakEventManager<ItemViewModel, SourceChangedEventArgs>.AddHandler(Item, "SelectedSourceChanged", Item_SelectedSourceChanged); 
            WeakEventManager<IResultItemContainer, ItemChangedEventArgs>.AddHandler(Item.ItemContainer, "SelectedItemChanged", Results_SelectedItemChanged);

            // The hierarchy handler is attached only after the panel exists and the default text
            // is set, so a selection made while the panel is built never reaches
            // ReferencesHierarchyPanelOnSelectedItemChanged.
            ReferencesHierarchyPanel = new ReferencesHierarchyViewModel(referencesHierarchy, this, recommendedItem);
            this.CurrentlyAssignedItemText = Resources.ResultItemReferencesHierarchyComboboxDefaultText;

            WeakEventManager<ReferencesHierarchyViewModel, SelectedReferenceItemChangedEventArgs>.AddHandler(ReferencesHierarchyPanel, "SelectedItemChanged", ReferencesHierarchyPanelOnSelectedItemChanged);

            
        }

        public ReferencesHierarchyViewModel ReferencesHierarchyPanel { get; set; }

        public string CurrentlyAssignedItemText
        {
            get
            {
                return _currentlyAssignedItemText;
            }
            set
            {
#pragma warning disable 252,253
                // value must not be null, because Equals is called on it. Setting the same text
                // again raises no PropertyChanged.
                if (value.Equals(_currentlyAssignedItemText))
#pragma warning restore 252,253
                {
                    return;
                }

                _currentlyAssignedItemText = value;
                OnPropertyChanged("CurrentlyAssignedItemText");
            }
        }

        /// <summary>
        /// Raised with null event args after a successful single Assign, or after an AssignAll that
        /// had no errors.
        /// </summary>
        public event EventHandler ItemAssigned;

        public ItemViewModel Item { get; }

        public string AssignButtonText
        {
            get
            {
                return Resources.ResultItemAssignReferencesButtonText;
            }
        }

        public string AssignAllButtonText
        {
            get
            {
                return 
                    Resources.ResultItemAssignAllReferencesButtonText;
            }
        }

        public string NoReferenceTargetsText
        {
            get
            {
                return Resources.ReferencesTreeNoTargetsFoundText;
            }
        }
        
        #region EventHandlers

        private void Item_SelectedSourceChanged(object sender, SourceChangedEventArgs e)
        {
            InitializeForSource(e.SourceIndex);
        }
        #endregion


        /// <summary>
        /// The hierarchy handler is detached while the selection is set in code, so restoring a
        /// selection does not highlight ranges in Word; it is attached again at the end. Example:
        /// if source 2 was assigned item X, X is selected and its text shown. If source 3 was never
        /// assigned, the default item and default text are shown.
        /// </summary>
        private void InitializeForSource(int sourceIndex)
        {
            WeakEventManager<ReferencesHierarchyViewModel, SelectedReferenceItemChangedEventArgs>.RemoveHandler(ReferencesHierarchyPanel, "SelectedItemChanged", ReferencesHierarchyPanelOnSelectedItemChanged);

            ReferenceTreeViewItem assigneditem;
            if (_assignments.TryGetValue(sourceIndex, out assigneditem))
            {
                ReferencesHierarchyPanel.SetSelectedItem(assigneditem, true);
                ReferencesHierarchyPanel.SelectedItem = assigneditem;
                this.CurrentlyAssignedItemText = assigneditem.Text;
            }
            else
            {
                ReferencesHierarchyPanel.SetSelectedItem(ReferencesHierarchyPanel.DefaultItem, true);
                ReferencesHierarchyPanel.SelectedItem = ReferencesHierarchyPanel.DefaultItem;
                this.CurrentlyAssignedItemText = Resources.ResultItemReferencesHierarchyComboboxDefaultText;
            }

            WeakEventManager<ReferencesHierarchyViewModel, SelectedReferenceItemChangedEventArgs>.AddHandler(ReferencesHierarchyPanel, "SelectedItemChanged", ReferencesHierarchyPanelOnSelectedItemChanged);
        }

        /// <summary>
        /// Reacts only when the container's new selection is this panel's item, and restores the
        /// state for the item's currently selected source.
        /// </summary>
        private void Results_SelectedItemChanged(object sender, ItemChangedEventArgs e)
        {
            if (e.NewItem == Item)
            {
                this.InitializeForSource(Item.SelectedChildIndex);
            }
        }

        /// <summary>
        /// Highlights the chosen target. Nothing happens when the event carries no item or when the
        /// item has no range in the document.
        /// </summary>
        private void ReferencesHierarchyPanelOnSelectedItemChanged(object sender, SelectedReferenceItemChangedEventArgs args)
        {
            var selectedReferenceItemChangedEventArgs = args.ReferenceTreeViewItem;

            if (selectedReferenceItemChangedEventArgs != null)
            {
                if (_updateComboTextOnSelection)
                {
                    this.CurrentlyAssignedItemText = selectedReferenceItemChangedEventArgs.Text;
                }

                var navigationTargetAnchor = Item.GetRangeOfReferenceTreeViewItem(selectedReferenceItemChangedEventArgs);
                if (navigationTargetAnchor != null)
                {
                    // MainText is kept when the selected source is null; otherwise the story of
                    // the source's paragraph is used, which decides the split-screen handling in
                    // HighlightReference.
                    EStoryType referenceStoryType = EStoryType.MainText;

                    var source = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex];

                    if (source != null)
                    {
                        referenceStoryType = source.DocumentPoint.ParagraphStory;
                    }

                    this.HighlightReference(navigationTargetAnchor.Range, referenceStoryType);
                }
            }
        }

        private void HighlightReference(Range range, EStoryType referenceStoryType)
        {
            // The user's selection is captured before the screen split and highlighting change
            // anything, so focus can be returned to it afterwards.
            var selection = Document.Application.Selection.Range;

            if (referenceStoryType == EStoryType.MainText)
            {
                //Split the screen so that reference and source stories can be viewed at the same time
                AnalysisClientExtensions.DocumentExtensions.SplitScreen(Document, true);
            }
            else
            {
                //Remove the splitscreen if it exists
                AnalysisClientExtensions.DocumentExtensions.RemoveScreenSplit(Document);
            }

            //Remove existing highlight if any
            AnalysisClientExtensions.DocumentExtensions.RemoveHighlight(Document, range);

            //Highlight reference
            AnalysisClientExtensions.DocumentExtensions.Highlight(Document, range);

            // Brings the highlighted reference into view in whichever pane is active.
            AnalysisClientExtensions.DocumentExtensions.ScrollIntoView(Document, range);

            //Shift focus back to source range if reference was in main text
            if (selection != null && selection.Text != null && selection.Text.Length > 0 && referenceStoryType == EStoryType.MainText)
            {
                // Runs only when the saved selection held text and the reference lies in main
                // text. An empty caret selection leaves the view on the highlighted reference.
                AnalysisClientExtensions.DocumentExtensions.SplitScreen(Document, false);
                selection.Select();
                AnalysisClientExtensions.DocumentExtensions.ScrollIntoView(Document, selection);
            }
        }

        #region Assign Methods
        /// <summary>
        /// Returns true when no error occurred. That includes the case where nothing is done
        /// because FixType is None or there are no sources. It returns false early, without
        /// touching the document, when the "Asg" id check fails. i starts at 1 when the item itself
        /// is an anchor, so with IsAnchor true and three non-anchor sources the assignments land at
        /// indices 1, 2 and 3.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> AssignInstances(ReferenceTreeViewItem item)
        {
            bool anyErrorsOccurred = false;

            if (Item.FixType != FixType.None && Item.ChildrenFromCurrentDocument != null && Item.ChildrenFromCurrentDocumentCount > 0)
            {
                var inconsistentDataDetector = new InconsistentDataDetector(_assignService.Bookmarker);

                // The same "Asg" key is used for this check and for SetInconsistencyDetector after
                // the loop.
                bool noBookmarkExceptionOccured = inconsistentDataDetector.CheckForInconsistentIds("Asg");
                if (!noBookmarkExceptionOccured)
                {
                    return false;
                }
                // Every assignment in the loop runs inside a single CustomUndoRecord labelled with
                // InsertCrossReferenceUndoText.
                using (new CustomUndoRecord(Document, Resources.InsertCrossReferenceUndoText))
                {
                    try
                    {
                        var errorMessage = string.Empty;
                        // The target range is built once and shared by every source in the loop.
                        var lazyRangeToLink = this.GetRangeToLink(item);
                        var i = Item.IsAnchor ? 1 : 0;

                        foreach (var source in Item.ChildrenFromCurrentDocument.Where(src => !src.Anchor))
                        {
                            // Sources whose reference sits in field code are skipped without
                            // counting as errors, but i still advances for them.
                            if (!source.IsReferenceInFieldCode)
                            {
                                var rangeToFix = source.LazyRange;
                                
                                // The previous call's result is passed back in as the errorMessage
                                // argument.
                                errorMessage = await _assignService.Assign(rangeToFix, lazyRangeToLink, errorMessage, false, item.Title);

                                // A non-empty string (the bookmark name) returned by Assign counts
                                // as success here; null means the assignment failed.
                                bool success = !string.IsNullOrEmpty(errorMessage);
                                anyErrorsOccurred |= !success;
                                if (success)
                                {
                                    // i advances for every non-anchor source, so each assignment
                                    // is recorded under its own source index.
                                    this._assignments[i] = item;
                                    this.UpdateForAssignment(item);

                                    // Per-source fix state is updated only for BlackList and
                                    // GrayList items.
                                    if (Item.Severity == Severity.BlackList || Item.Severity == Severity.GrayList)
                                    {
                                        _fixService.UpdateSourceFixState(source, Item, rangeToFix.Range);
                                    }
                                }
                            }   

                            i++;
                        }

                        if (!anyErrorsOccurred)
                        {
                            // The item-level fix state changes only when every attempted source
                            // succeeded.
                            _fixService.UpdateItemFixState(Item);
                        }

                        // Reached even when some sources failed, but skipped when an exception is
                        // thrown.
                        await inconsistentDataDetector.SetInconsistencyDetector("Asg");

                    }
                    catch (Exception e)
                    {
                        // Assignments recorded before the exception stay in _assignments, and the
                        // method returns false.
                        AddinLogger.Instance.RecordException(e);
                        anyErrorsOccurred = true;
                    }
                }
            }

            return !anyErrorsOccurred;
        }

        /// <summary>
        /// Requires a selected non-anchor source from the current document whose reference is not
        /// in field code, and self-validation passing with an empty ruleset name.
        /// </summary>
        public bool CanAssign()
        {
            var isReferenceSelected = false;
            if (Item.ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
            {
                var currentSource = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex];
                isReferenceSelected = currentSource.IsFromCurrentDocument && !currentSource.IsReferenceInFieldCode;
            }

            return isReferenceSelected && Validate("");
        }

        /// <summary>
        /// Assigns the target to the selected source only, with FixAssistant counting one instance.
        /// If the id check fails, AnyFixErrors is set and the method returns before any undo record
        /// opens. On success it records the index, raises ItemAssigned, updates the fix state, and
        /// only then calls SetInconsistencyDetector.
        /// </summary>
        public async System.Threading.Tasks.Task Assign(ReferenceTreeViewItem item)
        {
            string telemetryFeatureName = ItemContainer.FeatureNameForTelemetry;
            string controlType = Item.GroupName;

            using (var fixAssistant = new FixAssistant(Document, LiveLink, Item?.Data, Resources.WarningMessageAssignErrors, telemetryFeatureName, controlType, 1, "Assign Single Issue"))
            {
                var inconsistentDataDetector = new InconsistentDataDetector(_assignService.Bookmarker);

                bool noBookmarkExceptionOccured = inconsistentDataDetector.CheckForInconsistentIds("Asg");
                if (!noBookmarkExceptionOccured)
                {
                    fixAssistant.AnyFixErrors = true;
                    return;
                }
                
                using (new CustomUndoRecord(Document, Resources.InsertCrossReferenceUndoText))
                {
                    var source = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex];
                    var errorMessage = string.Empty;
                    var lazyRangeToLink = this.GetRangeToLink(item);

                    errorMessage = await _assignService.Assign(source.LazyRange, lazyRangeToLink, errorMessage, true, item.Title);

                    bool success = !string.IsNullOrEmpty(errorMessage);
                    fixAssistant.AnyFixErrors = !success;
                    if (success)
                    {
                        this._assignments[Item.SelectedChildIndex] = item;
                        this.UpdateForAssignment(item);

                        ItemAssigned?.Invoke(this, null);

                        if (Item.Severity == Severity.BlackList || Item.Severity == Severity.GrayList)
                        {
                            // Unlike the loop in AssignInstances, this uses UpdateFixState,
                            // passing the source's current range.
                            _fixService.UpdateFixState(source, Item, source.LazyRange.Range);
                        }

                        await inconsistentDataDetector.SetInconsistencyDetector("Asg");
                    }
                }
            }
        }
        #endregion


        #region Not Assignable Methods
        public string ComboBoxDisabledTooltip
        {
            get
            {
                return Resources.ReferenceInFieldCodeTooltip;
            }
        }

        /// <summary>
        /// False when the item has no non-anchor sources; otherwise reflects the selected source.
        /// </summary>
        public bool CurrentReferenceSourceInFieldCode
        {
            get
            {
                var isReferenceInFieldCode = false;
                if (Item.ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
                {
                    isReferenceInFieldCode = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex].IsReferenceInFieldCode;
                }

                return isReferenceInFieldCode;
            }
        }

        protected IResultItemContainer ItemContainer { get; }
        #endregion

        #region Shared Methods
        /// <summary>
        /// A null item still reaches SetAssignedItem and resets the combo to the default text.
        /// </summary>
        public void UpdateForAssignment(ReferenceTreeViewItem item)
        {
            this.ReferencesHierarchyPanel.SetAssignedItem(item);
            if (item != null)
            {
                this.CurrentlyAssignedItemText = item.Text;
            }
            else
            {
                this.CurrentlyAssignedItemText = Resources.ResultItemReferencesHierarchyComboboxDefaultText;
            }
        }
        #endregion

        #region AssignAll
        /// <summary>
        /// Needs at least two non-anchor sources with none in field code. Example: three non-anchor
        /// sources with one in field code gives false.
        /// </summary>
        public bool CanAssignAll()
        {
            var hasReferenceIssuesFromExternalStory = Item.ChildrenFromCurrentDocument.Any(s => !s.Anchor && s.IsReferenceInFieldCode);

            return (Item.ChildrenFromCurrentDocumentCountExcludeAnchor > 1) && !hasReferenceIssuesFromExternalStory && Validate("");
        }

        /// <summary>
        /// FixAssistant is told the number of non-anchor sources. The combo text and ItemAssigned
        /// are updated only when AssignInstances reports no error.
        /// </summary>
        public async System.Threading.Tasks.Task AssignAll(ReferenceTreeViewItem item)
        {
            string telemetryFeatureName = ItemContainer.FeatureNameForTelemetry;
            string controlType = Item.GroupName;

            int numberOfFixableInstances = Item.ChildrenFromCurrentDocumentCountExcludeAnchor;
            using (var fixAssistant = new FixAssistant(Document, LiveLink, Item?.Data, Resources.WarningMessageAssignErrors, telemetryFeatureName, controlType, numberOfFixableInstances, "Assign All Issues"))
            {
                using (new WaitCursor())
                {
                    fixAssistant.AnyFixErrors = !(await AssignInstances(item));

                    if (!fixAssistant.AnyFixErrors)
                    {
                        this.UpdateForAssignment(item);

                        ItemAssigned?.Invoke(this, null);
                    }                    
                }
            }

            // The selection is collapsed after FixAssistant is disposed, whether or not errors
            // occurred.
            var selection = Document.Application.Selection;
            selection.Collapse(); //Remove any selections
        }

        private LazyRange GetRangeToLink(ReferenceTreeViewItem item)
        {
            // Uses the first of the item's sources. When Sources is null, null is passed to
            // LazyRange.
            return new LazyRange(item.Source.Sources?.FirstOrDefault(), _navigation, _allDocumentTokens);
        }

        #endregion

    }
}
