/*
 * Builds the result list for an abbreviation tile and folds related findings under one composite
 * entry per abbreviation. GetAcceptableResults first turns each list in the other-definition-hints
 * group into a QualityCheckItemCompositeViewModel and records it in CompositesByAbbreviation,
 * keyed by abbreviation form. It then builds plain items. Items from the suspect, incorrect or
 * undefined abbreviation groups whose form matches a composite are added to that composite instead
 * of the top level. SetResults empties the map and the abbreviation caches before each run.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AbbreviationsResultsViewModel : ResultsViewModel
    {
        private readonly bool _disableHideButton;

        /// <summary>
        /// Both passes of GetAcceptableResults share this map. The first pass must fill it before
        /// the second looks items up.
        /// </summary>
        protected Dictionary<WordText, QualityCheckItemCompositeViewModel> CompositesByAbbreviation;

        public AbbreviationsResultsViewModel(TileDashboardViewModel dashboard, TileSettings tileSettings, MicroEngineTile tile, IData data, IBookmarker bookmarker,
            ILiveLinkService liveLink, Dictionary<EGroupName, string> groupNameLookup) :
            this(
                dashboard, tileSettings, tile, data, bookmarker, liveLink,
                groupNameLookup, false)
        {
            // Only the tile with Id "TQC" gets the abbreviation-specific caption for the sort
            // column.
            if (tile.Id == "TQC")
            {
                SortPanel.TextColumnText = Properties.Resources.AbbrSortPanelTextColumnText;
            }
            
        }

        /// <summary>
        /// Lists in these groups become composite parents rather than plain items.
        /// </summary>
        protected HashSet<string> CompositeItemGroupNameIds = new HashSet<string>
        {
            MicroEngineGroupNames.GroupsByGroup[EGroupName.OtherDefinitionHints].GroupNameId
        };

        /// <summary>
        /// Items in these groups move under a composite when one with the same abbreviation form
        /// exists; otherwise they stay at the top level.
        /// </summary>
        protected HashSet<string> AddToCompositeGroupNameIds = new HashSet<string>
        {
            MicroEngineGroupNames.GroupsByGroup[EGroupName.PossibleIncorrectAbbreviationDefinitions].GroupNameId,
            MicroEngineGroupNames.GroupsByGroup[EGroupName.SuspectExactAbbreviationDefinitons].GroupNameId,
            MicroEngineGroupNames.GroupsByGroup[EGroupName.SuspectPartialAbbreviationDefinitons].GroupNameId,
            MicroEngineGroupNames.GroupsByGroup[EGroupName.UndefinedAbbreviations].GroupNameId
        };

        /// <summary>
        /// The public constructor passes false for disableHideButton, so only derived types can
        /// remove the hide button and the hidden filter.
        /// </summary>
        protected AbbreviationsResultsViewModel(TileDashboardViewModel dashboard, TileSettings tileSettings, MicroEngineTile tile,
            IData data, IBookmarker bookmarker, ILiveLinkService liveLink, Dictionary<EGroupName, string> groupNameLookup, bool disableHideButton)
            : base(dashboard, tileSettings, tile, data, bookmarker, liveLink, groupNameLookup)
        {
            AbbreviationManager = new AbbreviationManager(data.DocumentObject, liveLink);
            _disableHideButton = disableHideButton;
            CompositesByAbbreviation = new Dictionary<WordText, QualityCheckItemCompositeViewModel>();
        }

        protected override List<ItemViewModel> GetAcceptableResults(IAnalysisContextWordUi context)
        {
            var itemsList = new List<ItemViewModel>();

            var compositesToCreate =
                context.Response.Lists.Where(x => CompositeItemGroupNameIds.Contains(x.GroupNameId)).ToList();
            // Except yields distinct elements, so an equal list that appears twice in
            // Response.Lists is handled once. The plain pass sees every list that was not chosen
            // as a composite.
            var itemsToCreate = context.Response.Lists.Except(compositesToCreate).ToList();

            // The outer loop sets the output order to category order. A list that matches no
            // acceptable category by group and engine name is dropped.
            foreach (var recommendedGroup in AcceptableCategories)
            {
                foreach (var r in compositesToCreate)
                {
                    if (r.GroupName != recommendedGroup.GroupName || r.EngineName != recommendedGroup.EngineName)
                    {
                        continue;
                    }

                    var resultItemViewModel = new QualityCheckItemCompositeViewModel(this, r, context, Caption, Data, Bookmarker,
                        recommendedGroup, LiveLink);
                    itemsList.Add(resultItemViewModel);
                    var abbrev = new Abbreviation(resultItemViewModel.IsTitleWordML
                        ? new WordText(resultItemViewModel.TitleWordML)
                        : WordText.FromStringWithNoFormatting(resultItemViewModel.Title));
                    // If two composites share an abbreviation form, both stay in itemsList, but
                    // the later one replaces the first in the map and alone receives matching
                    // children.
                    CompositesByAbbreviation[abbrev.AbbreviationForm] = resultItemViewModel;
                }
            }

            foreach (var recommendedGroup in AcceptableCategories)
            {
                foreach (var r in itemsToCreate)
                {
                    if (r.GroupName != recommendedGroup.GroupName || r.EngineName != recommendedGroup.EngineName)
                    {
                        continue;
                    }

                    var resultItemViewModel = new QualityCheckItemViewModel(this, r, context, Caption, Data, Bookmarker, recommendedGroup, LiveLink);

                    // Example: an undefined-abbreviation item whose title parses to the same form
                    // as a hint composite joins that composite and stays out of itemsList. With no
                    // match, or from any other group, the item stays at the top level.
                    if (AddToCompositeGroupNameIds.Contains(resultItemViewModel.GroupNameId)
                        && TryGetComposite(resultItemViewModel, out var composite))
                    {
                        composite.Add(resultItemViewModel);
                    }
                    else
                    {
                        itemsList.Add(resultItemViewModel);
                    }
                }
            }

            return itemsList;
        }

        private bool TryGetComposite(ItemViewModel item, out QualityCheckItemCompositeViewModel composite)
        {
            var abbreviation = GetAbbreviation(item);
            // An item for which FromDisplayForm returns null is never grouped.
            if (abbreviation == null)
            {
                composite = null;
                return false;
            }
            return CompositesByAbbreviation.TryGetValue(abbreviation.AbbreviationForm, out composite);
        }

        private static Abbreviation GetAbbreviation(ItemViewModel item)
        {
            return Abbreviation.FromDisplayForm(item.IsTitleWordML
                ? new WordText(item.TitleWordML)
                : WordText.FromStringWithNoFormatting(item.Title));
        }

        public AbbreviationManager AbbreviationManager { get; }

        public override void SetResults(IAnalysisContextWordUi context, System.Action resetDocument = null)
        {
            // Both are cleared before the base runs, so composites from an earlier result set
            // cannot be matched against new items.
            AbbreviationManager.ClearCaches();
            CompositesByAbbreviation.Clear();
            base.SetResults(context, resetDocument);
        }

        public override MassActionsPanelViewModel CreateMassActionPanel()
        {
            var massActionPanel = new MassActionsPanelViewModel(ItemsView);
            massActionPanel.AddButton(MassActionButtons.Report, OnReport);
            massActionPanel.AddButton(MassActionButtons.Fix, OnFix, IsFixEnabled);
            massActionPanel.AddButton(MassActionButtons.Mark, OnMark);
            massActionPanel.AddButton(MassActionButtons.Assign, OnAssign, IsAssignEnabled);

            // With the hide button disabled, the Hide action is left off the panel and
            // CreateFilterPanel adds no hidden filter.
            if (!_disableHideButton)
            {
                massActionPanel.AddButton(MassActionButtons.Hide, OnHide, IsHideEnabled);
            }

            return massActionPanel;
        }

        public override FilterPanelViewModel CreateFilterPanel()
        {
            var filterPanel = new FilterPanelViewModel(ItemsView, TileSettings.FilterDefaults, Dashboard, true);
            filterPanel.FiltersChanged += FilterPanelOnFiltersChanged;
            if (!_disableHideButton)
            {
                filterPanel.AddHiddenFilter(false);
            }
            return filterPanel;
        }
    }
}
