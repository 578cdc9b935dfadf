/*
 * Presents authority results in the tile dashboard and drives the table-of-authorities mass
 * actions. GetAcceptableResults turns Info-severity response lists into authority item view
 * models, and the mass action panel offers insert, show and report buttons over them. Inserting
 * collects the checked authority items, or every authority item in the view when none are checked,
 * shows a settings dialog, and hands the list and the chosen settings to the AuthoritiesService
 * reached through the dashboard's task pane.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using System.Windows;
using System.Threading;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using System;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AuthoritiesResultsViewModel : ResultsViewModel
    {
        /// <summary>
        /// Resolved on every access, so it follows the task pane's current service; it is null when
        /// the dashboard or its task pane is missing, which the enabled check and the show action
        /// guard against.
        /// </summary>
        private AuthoritiesService AuthoritiesService => Dashboard?.TaskPane?.AuthoritiesService;

        public AuthoritiesResultsViewModel(TileDashboardViewModel dashboard, TileSettings tileSettings, MicroEngineTile tile, IData data, IBookmarker bookmarker, ILiveLinkService liveLink, Dictionary<EGroupName, string> groupNameLookup)
            : base(dashboard, tileSettings, tile, data, bookmarker, liveLink, groupNameLookup)
        {
        }

        public override MassActionsPanelViewModel CreateMassActionPanel()
        {
            var panel = new MassActionsPanelViewModel(ItemsView);

            // Insert and show each get an enabled predicate that is evaluated against the panel's
            // items; Report has none.
            panel.AddButton(MassActionButtons.InsertToa, OnInsertToa, IsInsertToaEnabled);
            panel.AddButton(MassActionButtons.ShowToa, OnShowToa, IsShowToaEnabled);
            panel.AddButton(MassActionButtons.Report, OnReport);

            return panel;
        }

        private bool IsShowToaEnabled(MassActionEventArgs arg)
        {
            var result = false;
            if (AuthoritiesService != null)
            {
                // Enabled when the service reports that the document already holds a table of
                // authorities, either alone or combined with a table of contents; with no service
                // it stays false.
                result = AuthoritiesService.HaveToa || AuthoritiesService.HaveTocToa;
            }
            return result;
        }

        private void OnShowToa(MassActionEventArgs obj)
        {
            AuthoritiesService?.SelectToaInDocument();
        }

        public override bool AllowCommentInsertion => false;

        /// <summary>
        /// Builds one item per response list whose group and engine match an acceptable category
        /// and whose severity is Info. Results follow category order, then response order, and a
        /// list that matches several categories yields one item per match.
        /// </summary>
        protected override List<ItemViewModel> GetAcceptableResults(IAnalysisContextWordUi context)
        {
            var allItems = new List<ItemViewModel>();
            foreach (var category in AcceptableCategories)
            {
                foreach (var candidate in context.Response.Lists)
                {
                    if (candidate.GroupName == category.GroupName && candidate.EngineName == category.EngineName && candidate.Severity == Severity.Info)
                    {
                        var item = AuthorityItemViewModel.Create(candidate, context, this, Dashboard, Caption, Data, Bookmarker, category, LiveLink);
                        // Items with no sources in the current document are dropped.
                        if (item.ChildrenFromCurrentDocument.Count > 0)
                        {
                            allItems.Add(item);
                        }
                    }
                }
            }
            return allItems;
        }

        /// <summary>
        /// Because SelectedItemsForToa falls back to every item in the view when nothing is
        /// checked, the button is enabled whenever the view holds an authority item; once something
        /// is checked, at least one checked item must be an authority.
        /// </summary>
        protected bool IsInsertToaEnabled(MassActionEventArgs args)
        {
            var checkedItems = args.Items.Where(item => item.IsSelected).ToList();
            return SelectedItemsForToa(checkedItems).Count > 0;
        }

        protected async void OnInsertToa(MassActionEventArgs args)
        {
            try
            {
                if (DocumentHelper.CheckForProtectedDocument(Document) == false)
                {
                    return;
                }

                // Installs a dispatcher context when the thread has none, so the code after the
                // await below resumes on this thread rather than on a thread-pool thread.
                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
                }

                var itemList = args.Items.Where(item => item.IsSelected).ToList();

                string instructions;
                // The instruction text follows the checked count: none, one, or for example 3,
                // which is formatted into InsertToaSomeItems and then into
                // InsertToaSomeItemsChecked.
                if (itemList.Count == 0)
                {
                    instructions = Resources.InsertToaNoItemsChecked;
                }
                else
                {
                    var itemString = itemList.Count == 1 ? Resources.InsertToaOneItem : string.Format(Resources.InsertToaSomeItems, itemList.Count);
                    instructions = string.Format(Resources.InsertToaSomeItemsChecked, itemString);
                }

                var createVm = new InsertTableOfAuthoritiesDialogViewModel(instructions, Document, AuthoritiesService);
                
                Logger.RecordEvent("Display the Create Table of Authorities Dialog");
                DialogService.Instance.ShowDialog(createVm);//This returns when the dialog is closed.

                if (createVm.Result != CreateToaDialogResult.Cancel)
                {
                    // Recomputed after the dialog closes, with the same fall-back to all items in
                    // the view when nothing was checked.
                    var toaList = SelectedItemsForToa(itemList);

                    var insertLocation = createVm.Result.ToInsertLocation();
                    // Only a cursor insertion needs the Word cursor validated first; any other
                    // location goes straight to creation.
                    if (insertLocation != AuthoritiesService.InsertLocation.Cursor || AuthoritiesService.IsWordCursorAtValidCreateLocation())
                    {
                        // The wait cursor stays up until the awaited creation finishes, because
                        // the using block spans the await.
                        using (new WaitCursor())
                        {
                            await AuthoritiesService.CreateTableOfAuthorities(toaList, insertLocation, createVm.SettingsViewModel);

                            // Recorded only after creation completes; each setting is logged as
                            // its boolean text.
                            var dict = new Dictionary<string, string>
                                       {
                                           { "Combine TOC/TOA", createVm.SettingsViewModel.CombineTocToa.ToString() },
                                           { "Use Passim", createVm.SettingsViewModel.UsePassim.ToString() },
                                           { "Divide Federal / State", createVm.SettingsViewModel.DivideFederalState.ToString() },
                                           { "Preserve Formatting", createVm.SettingsViewModel.PreserveFormatting.ToString() }
                                       };
                            Logger.RecordEvent("Insert a Table of Authorities into the Document", dict);
                        }
                    }
                    else
                    {
                        ShowWarningDialog(Resources.WarningMessageBadToaLocation);
                    }
                }
            }
            catch (Exception ex)
            {
                // As an async void handler, every failure, including one thrown by the awaited
                // creation, has to be handled here; it is shown to the user and logged.
                ShowWarningDialog(Resources.ErrorMessageInsertTableOfAuthorities);
                Logger.RecordException(ex);
            }
        }

        /// <summary>
        /// Each entry must be an ItemViewModel for the cast to succeed; the result keeps only
        /// authority items, in their original order.
        /// </summary>
        private List<ItemViewModel> SelectedItemsForToa(List<IMassActionItem> itemList)
        {
            List<ItemViewModel> items;
            if (itemList.Count == 0)
            {
                items = GetItemsToFixForMassAction(ItemsView.Cast<ItemViewModel>().ToList());
            }
            else
            {
                items = GetItemsToFixForMassAction(itemList.Cast<ItemViewModel>().ToList());
            }

            return items;
        }

        private List<ItemViewModel> GetItemsToFixForMassAction(List<ItemViewModel> items)
        {
            return (from i in items where i.IsAuthority select i).ToList();
        }

    }
}
