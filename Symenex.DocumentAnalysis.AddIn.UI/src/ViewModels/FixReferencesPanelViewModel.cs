/*
 * Extends the reference-assignment panel with Fix and Fix All commands that repair a result item's
 * reference instances in the open Word document. When the item's fix type is FixTypedReference, or
 * the user picked a hierarchy entry other than the default, both commands delegate to the base
 * class's Assign and AssignAll. Otherwise they call ReferencesFixService on the item's non-anchor
 * children inside a custom undo record and a FixAssistant that is told whether errors occurred.
 * CanFix and CanFixAll gate the buttons, and the two tooltips explain a blocked state. Fix() makes
 * the same choice using the default hierarchy entry instead of the user's selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    // this panel Fixes references instances
    public class FixReferencesPanelViewModel : AssignReferencesPanelViewModel, IFixTool
    {
        /// <summary>
        /// Built in the constructor from the document and dashboard. It performs each per-source
        /// fix and supplies the undo record name for a fix type.
        /// </summary>
        private readonly IReferencesFixService _fixService;

        public FixReferencesPanelViewModel(Document document, 
                                           ItemViewModel item,
                                           ILiveLinkService liveLink,
                                           DashboardViewModelBase dashboard,
                                           List<ReferenceTreeViewItem> referencesHierarchy,
                                           ReferenceTreeViewItem recommendedItem,
                                           Dictionary<int, Token> allDocumentTokens,
                                           DocumentNavigation navigation,
                                           bool forceAutoNumbering,
                                           IBookmarker bookmarker,
                                           IResultItemContainer container) :
                            base(
                                document, 
                                item, 
                                liveLink,
                                dashboard, 
                                referencesHierarchy, 
                                recommendedItem, 
                                allDocumentTokens, 
                                navigation, 
                                forceAutoNumbering, 
                                bookmarker,
                                container,
                                updateComboTextOnSelection: true)
        {
            _fixService = new ReferencesFixService(document, dashboard);
            FixCommand = new DelegateCommand(OnFix, CanFix);
            FixAllCommand = new DelegateCommand(OnFixAll, CanFixAll);
        }

        public ICommand FixCommand { get; private set; }

        public ICommand FixAllCommand { get; private set; }

        public string FixButtonText => Resources.ResultItemFixReferencesButtonText;

        public string FixAllButtonText => Resources.ResultItemFixAllReferencesButtonText;

        /// <summary>
        /// The checks run in priority order. An unassignable hierarchy selection yields the typed
        /// or definition message. Otherwise, a selected child that is unfixed and sits in a field
        /// code yields the field-code message. Anything else gets the generic assign tooltip.
        /// </summary>
        public string FixButtonTooltip
        {
            get
            {
                var result = Resources.ReferencesAssignButtonTooltip;

                // The hierarchy selection may be empty, as in CanFix.
                if (ReferencesHierarchyPanel.SelectedItem != null && !ReferencesHierarchyPanel.SelectedItem.IsAssignable)
                {
                    result = ReferencesHierarchyPanel.SelectedItem.IsTyped ? 
                                Resources.ReferenceCannotAssignTypedTooltip : Resources.ReferenceCannotAssignDefinitionTooltip;
                }
                else if (Item.ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
                {
                    // SelectedChildIndex indexes the full ChildrenFromCurrentDocument list,
                    // anchors included, while the guard above counts only non-anchor children.
                    var child = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex];

                    if (!child.IsFixed && child.IsReferenceInFieldCode)
                    {
                        result = Resources.ReferenceInFieldCodeTooltip;
                    }
                }

                return result;
            }
        }

        public string FixAllButtonTooltip
        {
            get
            {
                // Stays empty when Fix All has nothing to explain, since there is no generic text
                // here, unlike FixButtonTooltip.
                var result = string.Empty;

                if (ReferencesHierarchyPanel.SelectedItem != null && !ReferencesHierarchyPanel.SelectedItem.IsAssignable)
                {
                    result = ReferencesHierarchyPanel.SelectedItem.IsTyped ?
                                Resources.ReferenceCannotAssignTypedTooltip : Resources.ReferenceCannotAssignDefinitionTooltip;
                }
                else if (AnyReferenceSourcesInFieldCode)
                {
                    result = Resources.AllReferencesInFieldCodeTooltip;
                }

                return result;
            }
        }

        /// <summary>
        /// True when any non-anchor child is a reference inside a field code. One such child
        /// disables Fix All through CanFixAll.
        /// </summary>
        public bool AnyReferenceSourcesInFieldCode
        {
            get { return Item.ChildrenFromCurrentDocument.Any(s => !s.Anchor && s.IsReferenceInFieldCode); }
        }

        /// <summary>
        /// For typed references, only the default hierarchy entry is assigned, and only if it is
        /// assignable; otherwise nothing is done and true is returned. Every other fix type fixes
        /// all unfixed non-anchor sources through FixInstances and returns false only when a fix
        /// reported an error.
        /// </summary>
        public async Task<bool> Fix()
        {
            var fixSuccessful = true;

            if (Item.FixType == FixType.FixTypedReference)
            {
                if (ReferencesHierarchyPanel.DefaultItem != null && 
                    ReferencesHierarchyPanel.DefaultItem.IsAssignable)
                {
                    fixSuccessful = await AssignInstances(ReferencesHierarchyPanel.DefaultItem);
                }
            }
            else
            {
                fixSuccessful = FixInstances();
            }

            return fixSuccessful;
        }

        /// <summary>
        /// Fixes every unfixed non-anchor child within one undo record. added starts true and is
        /// ANDed with each result, so IsFixed ends true only if every attempted source returned
        /// Fixed. hasFixErrors ORs in Error results, so a result that is neither Fixed nor Error
        /// leaves the item unfixed without counting as an error. For example, results Fixed, Fixed,
        /// Error give IsFixed false and a return of false.
        /// </summary>
        private bool FixInstances()
        {
            var added = false;
            var hasFixErrors = false;

            if (Item.FixType != FixType.Unknown && Item.ChildrenFromCurrentDocument != null && Item.ChildrenFromCurrentDocument.Count > 0)
            {
                var undoRecordName = _fixService.GetUndoRecordName(Item.FixType);

                using (new CustomUndoRecord(Document, undoRecordName))
                {
                    try
                    {
                        added = true;

                        foreach (var source in Item.ChildrenFromCurrentDocument.Where(src => !src.Anchor))
                        {
                            if (!source.IsFixed)
                            {
                                var response = _fixService.Fix(Item, source, shouldSelectFix: false);
                                added &= response == FixResult.Fixed;
                                hasFixErrors |= response == FixResult.Error;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception skips the remaining sources. The using block still closes
                        // the undo record, and the item is left unfixed with an error reported.
                        AddinLogger.Instance.RecordException(ex);
                        added = false;
                        hasFixErrors = true;
                    }
                }
            }

            // Assigned even when the guard skipped the loop, so an Unknown fix type or an empty
            // child list sets IsFixed to false yet returns true.
            Item.IsFixed = added;

            return !hasFixErrors;
        }

        /// <summary>
        /// Raises a change for CurrentReferenceSourceInFieldCode on every evaluation so its binding
        /// follows the selected child. Fix is enabled only when assign buttons are not disabled,
        /// the item is unfixed, an assignable hierarchy entry is selected, and the selected child
        /// is unfixed and not in a field code.
        /// </summary>
        private bool CanFix()
        {
            OnPropertyChanged(nameof(CurrentReferenceSourceInFieldCode));

            bool result;
            if (DisableAssignButtons)
            {
                result = false;
            }
            else if (Item.IsFixed)
            {
                result = false;
            }
            else if (ReferencesHierarchyPanel.SelectedItem == null || !ReferencesHierarchyPanel.SelectedItem.IsAssignable)
            {
                result = false;
            }
            else if (Item.ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
            {
                var child = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex];
                result = !child.IsFixed && !child.IsReferenceInFieldCode;
            }
            else
            {
                result = false;
            }

            return result; 
        }

        /// <summary>
        /// Installs a dispatcher synchronization context when none exists, so the code after the
        /// await resumes through this thread's dispatcher rather than on a thread-pool thread.
        /// </summary>
        private async void OnFix()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            await PerformFix();
        }

        private async Task PerformFix()
        {
            // A typed reference, or any selection other than the default entry, becomes an
            // assignment to the selected entry. Only the default selection on a non-typed item
            // goes through the fix service.
            if (Item.FixType == FixType.FixTypedReference || ReferencesHierarchyPanel.SelectedItem != ReferencesHierarchyPanel.DefaultItem)
            {
                if (ReferencesHierarchyPanel.SelectedItem != null)
                {
                    await Assign(ReferencesHierarchyPanel.SelectedItem);
                }
            }
            else
            {
                var featureName = ItemContainer.FeatureNameForTelemetry;
                var fixGroup = Item.GroupName;
                // The FixAssistant receives the warning text, the telemetry feature and group
                // names, and a count of 1. AnyFixErrors is set inside its using block, before it
                // is disposed.
                using (var fixAssistant = new FixAssistant(Document, LiveLink, Item?.Data, Resources.WarningMessageFixErrors, featureName, fixGroup, 1, "Fix Single Issue"))
                {
                    var undoRecordName = _fixService.GetUndoRecordName(Item.FixType);
                    using (new CustomUndoRecord(Document, undoRecordName))
                    {
                        var source = Item.ChildrenFromCurrentDocument[Item.SelectedChildIndex];

                        // The single fix selects its result, unlike the per-source calls of a
                        // bulk fix in FixInstances.
                        var response = _fixService.Fix(Item, source, shouldSelectFix: true);
                        fixAssistant.AnyFixErrors = response == FixResult.Error;
                    }
                }
            }
        }

        /// <summary>
        /// When set, it disables both Fix and Fix All regardless of any other state.
        /// </summary>
        public bool DisableAssignButtons { get; internal set; }

        /// <summary>
        /// Stricter than CanFix. The item's group must be listed in MultiFixGroups, there must be
        /// at least two non-anchor children, and none of them may be in a field code. For example,
        /// a single non-anchor child disables Fix All even when Fix is enabled.
        /// </summary>
        private bool CanFixAll()
        {
            return !DisableAssignButtons && !Item.IsFixed &&
                ReferencesHierarchyPanel.SelectedItem != null &&
                    ReferencesHierarchyPanel.SelectedItem.IsAssignable &&
                    Item.AnalysisContext.MultiFixGroups.Contains(Item.GroupName) &&
                    Item.ChildrenFromCurrentDocumentCountExcludeAnchor > 1 &&
                    !AnyReferenceSourcesInFieldCode;
        }

        private async void OnFixAll()
        {
            if (SynchronizationContext.Current == null)
            {
                // Same context setup as OnFix, so the awaited FixAll resumes through the
                // dispatcher.
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            await FixAll();
        }

        private async Task FixAll()
        {
            if (Item.FixType == FixType.FixTypedReference || ReferencesHierarchyPanel.SelectedItem != ReferencesHierarchyPanel.DefaultItem)
            {
                if (ReferencesHierarchyPanel.SelectedItem != null)
                {
                    await AssignAll(ReferencesHierarchyPanel.SelectedItem);
                }
            }
            else
            {
                var featureName = ItemContainer.FeatureNameForTelemetry;
                var fixGroup = Item.GroupName;
                // Counts unfixed non-anchor sources for the assistant. For example, four
                // non-anchor children with one already fixed give 3.
                var unFixedItemsCount = Item.ChildrenFromCurrentDocument.Count(s => !s.IsFixed && !s.Anchor);

                using (var fixAssistant = new FixAssistant(Document, LiveLink, Item?.Data, Resources.WarningMessageFixErrors, featureName, fixGroup, unFixedItemsCount, "Fix All Issues"))
                {
                    using (new WaitCursor())
                    {
                        // FixInstances returns true when no fix reported an error, so its negation
                        // is the error flag.
                        fixAssistant.AnyFixErrors = !FixInstances();
                    }
                }
            }
        }
    }
}
