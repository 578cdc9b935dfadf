/*
 * Shows the document-wide list of abbreviations as an informational tile, building one
 * AbbreviationItemViewModel per analysis list whose group and engine match an accepted category.
 * It also has handlers that store per-document custom abbreviations through AbbreviationManager.
 * Removal writes a definition flagged Removed instead of deleting it. Editing and adding go
 * through AbbreviationAddDialogViewModel, and each save is followed by a refresh of the results.
 * After an add, the tile warns when the new abbreviation has no matching item in the refreshed
 * list. The mass-action panel it builds exposes only the Report button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    internal class DocumentAbbreviationsViewModel : AbbreviationsResultsViewModel
    {
        public DocumentAbbreviationsViewModel(TileDashboardViewModel dashboard, TileSettings tileSettings,
            MicroEngineTile tile, IData data, IBookmarker bookmarker, ILiveLinkService liveLink,
            Dictionary<EGroupName, string> groupNameLookup)
            : base(dashboard, tileSettings, tile, data, bookmarker, liveLink, groupNameLookup, true)
        {
            SortPanel.TextColumnText = Resources.AbbrSortPanelTextColumnText;
        }

        private bool IsRemoveAbbreviationEnabled(MassActionEventArgs args)
        {
            return args.Items.Count > 0;
        }

        /// <summary>
        /// Removal is stored as a custom definition with Removed set, not as a deletion. For each
        /// selected abbreviation item whose title parses, the flagged definition is added when no
        /// custom entry exists for that form and updated when one does. Non-abbreviation items and
        /// unparsable titles are skipped. A new manager is created for each item, and results are
        /// refreshed once per handled item.
        /// </summary>
        private void OnRemove(MassActionEventArgs args)
        {
            var telemetryData = new Dictionary<string, double> { { "Item Count", args.Items.Count } };
            Logger.RecordEvent("Remove Document Abbreviation(s)", null, telemetryData);

            foreach (var item in args.Items)
            {
                var abbreviationViewModel = item as AbbreviationItemViewModel;
                if (abbreviationViewModel != null)
                {
                    AbbreviationManager manager = new AbbreviationManager(Data.DocumentObject, this.LiveLink);
                    AbbreviationDefinition definition = abbreviationViewModel.Definition;
                    if (definition != null)
                    {
                        var customAbbreviations = manager.DocumentCustomAbbreviations;
                        definition.Removed = true;
                        if (customAbbreviations.Find(definition.Abbreviation.AbbreviationForm) == null)
                        {
                            manager.AddCustomAbbreviationToDocument(definition);
                        }
                        else
                        {
                            manager.UpdateCustomAbbreviation(definition);
                        }
                        RefreshResults();
                    }
                }
            }
        }

        private bool IsEditAbbreviationEnabled(MassActionEventArgs args)
        {
            return args.Items.Count == 1;
        }

        /// <summary>
        /// Runs only for a single selection. The dialog starts from the document's custom
        /// definition when one exists and is not flagged Removed. Otherwise it starts from the
        /// definition parsed from the item title.
        /// </summary>
        private void OnEditAbbreviation(MassActionEventArgs args)
        {
            if (args.Items.Count == 1)
            {
                Logger.RecordEvent("Edit Document Abbreviation");
                var abbreviationViewModel = args.Items[0] as AbbreviationItemViewModel;

                if (abbreviationViewModel != null)
                {
                    AbbreviationManager manager = new AbbreviationManager(Data.DocumentObject, this.LiveLink);
                    AbbreviationDefinition definition = abbreviationViewModel.Definition;
                    if (definition != null)
                    {
                        var existingCustomDefinition = manager.DocumentCustomAbbreviations.Find(definition.Abbreviation.AbbreviationForm);
                        if (existingCustomDefinition != null && !existingCustomDefinition.Removed)
                        {
                            definition = existingCustomDefinition;
                        }

                        // Custom entries flagged Removed are excluded from the list handed to the
                        // dialog. The second ToList takes a snapshot of that list at construction
                        // time.
                        var documentCustomAbbreviations =
                             manager.DocumentCustomAbbreviations.ToList().Where(a => !a.Removed);

                        var abbreviationAddDialogViewModel = new AbbreviationAddDialogViewModel(null, definition,
                                        documentCustomAbbreviations.ToList(), true);
                        // The save handler adds the edited definition and not an update. How an
                        // existing entry with the same form is handled is left to
                        // AbbreviationManager.
                        abbreviationAddDialogViewModel.Save += (s, d) =>
                        {
                            manager.AddCustomAbbreviationToDocument(d);
                            this.RefreshResults();
                        };

                        DialogService.Instance.ShowDialog(abbreviationAddDialogViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// The dialog is pre-filled from whatever abbreviation the manager reads from the current
        /// Word selection. It is passed false where the edit handler passes true.
        /// </summary>
        private void OnAddAbbreviation(MassActionEventArgs args)
        {
            AbbreviationManager manager = new AbbreviationManager(Data.DocumentObject, this.LiveLink);
            AbbreviationDefinition definition =
                new AbbreviationDefinition(manager.AbbreviationCurrentlySelectedInDocument());

            Logger.RecordEvent("Add Document Abbreviation");
            bool showWarningDialog = false;
            var documentCustomAbbreviations =
                manager.DocumentCustomAbbreviations.ToList().Where(a => !a.Removed);

            AbbreviationAddDialogViewModel vm = new AbbreviationAddDialogViewModel(null, definition,
                documentCustomAbbreviations.ToList(), false);
            // After saving and refreshing the dashboard, the handler scans every item in the tile
            // for one whose parsed abbreviation form equals the new one. If none matches, it sets
            // the flag that triggers the warning that the custom abbreviation will not be shown.
            vm.Save += (s, def) =>
            {
                manager.AddCustomAbbreviationToDocument(def);
                this.Dashboard.RefreshResults();

                bool foundCorrespondingAbbValue = false;
                foreach (var item in ItemsView.SourceCollection.Cast<AbbreviationItemViewModel>().ToList())
                {
                    AbbreviationDefinition itemDefintion = item.Definition;
                    if (itemDefintion != null && itemDefintion.Abbreviation.AbbreviationForm.Equals(def.Abbreviation.AbbreviationForm))
                    {
                        foundCorrespondingAbbValue = true;
                    }
                }
                if (!foundCorrespondingAbbValue) showWarningDialog = true;
            };

            DialogService.Instance.ShowDialog(vm);

            // The flag is read after ShowDialog returns. It is true only if Save ran and no listed
            // item matched, for example when the dialog is cancelled it stays false.
            if (showWarningDialog)
                ShowWarningDialog(Resources.CustomAbbreviationWontBeShownMessage);
        }

        /// <summary>
        /// Results are ordered by accepted category first, then by the order of lists in the
        /// response. A list must match both GroupName and EngineName. A list that matches two
        /// categories produces two items.
        /// </summary>
        protected override List<ItemViewModel> GetAcceptableResults(IAnalysisContextWordUi context)
        {
            var createdList = new List<ItemViewModel>();
            foreach (var microEngineGroup in AcceptableCategories)
            {
                foreach (var list in context.Response.Lists)
                {
                    if (list.GroupName == microEngineGroup.GroupName && list.EngineName == microEngineGroup.EngineName)
                    {
                        var item = AbbreviationItemViewModel.Create(list, context, this, Caption, Data, Bookmarker, microEngineGroup, this.LiveLink);
                        createdList.Add(item);
                    }
                }
            }
            return createdList;
        }

        public override bool IsInformational => true;


        /// <summary>
        /// The report action is the only mass action registered on the panel. Its two remaining
        /// arguments are left null.
        /// </summary>
        public override MassActionsPanelViewModel CreateMassActionPanel()
        {
            var massActionsPanel = new MassActionsPanelViewModel(ItemsView);
            massActionsPanel.AddButton(MassActionButtons.Report, OnReport, null,  null);
            return massActionsPanel;
        }

        public override FilterPanelViewModel CreateFilterPanel()
        {
            var filterPanel = new FilterPanelViewModel(ItemsView, TileSettings.FilterDefaults,
                Dashboard, true);
            // The panel raises FiltersChanged, and FilterPanelOnFiltersChanged receives it. The
            // subscription lives as long as the panel.
            filterPanel.FiltersChanged += FilterPanelOnFiltersChanged;
            return filterPanel;
        }
    }
}
