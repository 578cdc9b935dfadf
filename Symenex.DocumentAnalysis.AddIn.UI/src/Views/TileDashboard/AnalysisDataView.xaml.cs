/*
 * Results list view that keeps the expanded result item in sight. On load, and each time the
 * dashboard raises its focus-on-item event, it scrolls the ItemsContainer list to the first
 * expanded item. Selection, click and keyboard handling come from BaseDataView.
 */
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    /// <summary>
    /// Interaction logic for AnalysisDataView.xaml
    /// </summary>
    public partial class AnalysisDataView : BaseDataView
    {
        public AnalysisDataView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view subscribes only if DataContext is a ResultsViewModel at load time. The matching
        /// unsubscribe on unload stops the dashboard from holding this view after it leaves the
        /// tree.
        /// </summary>
        private void AnalysisDataView_OnLoaded(object sender, RoutedEventArgs e)
        {
            ScrollToExpandedItem();
            // Subscribe to expanding item.
            if (this.DataContext is ResultsViewModel resultsViewModel)
            {
                resultsViewModel.Dashboard.FocusOnItemEventHandler += FocusOnItemEventHandler;
            }
        }

        private void AnalysisDataView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ResultsViewModel resultsViewModel)
            {
                resultsViewModel.Dashboard.FocusOnItemEventHandler -= FocusOnItemEventHandler;
            }
        }

        private void FocusOnItemEventHandler(object sender, System.EventArgs eventArgs)
        {
            ScrollToExpandedItem();
        }

        /// <summary>
        /// The loop stops at the first expanded item it finds, so when several are expanded only
        /// the topmost is scrolled to. When none is expanded, nothing moves.
        /// </summary>
        private void ScrollToExpandedItem()
        {
            foreach (object entry in ItemsContainer.Items)
            {
                if (entry is ItemViewModel item && item.IsExpanded)
                {
                    ItemsContainer.ScrollIntoView(item);
                    return;
                }
            }
        }

        protected override string ItemContainerName => this.ItemsContainer.Name;
    }
}
