/*
 * Shared code-behind for result list views. Each subclass names its item ListBox, and these
 * handlers turn selection, clicks and arrow keys into expand, collapse and child-navigation
 * actions on ItemViewModel items. Every expansion goes through ExpandItem, which asks the
 * ResultsViewModel to expand the item and logs a usage event. Each title block is filled from
 * WordML runs or plain text when it loads, and focus after child navigation is set by a deferred
 * dispatcher call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    public abstract class BaseDataView : UserControl
    {
        /// <summary>
        /// This is a direct cast: a null DataContext yields null, but a DataContext of any other
        /// type throws InvalidCastException.
        /// </summary>
        public ResultsViewModel ViewModel => (ResultsViewModel)DataContext;
        /// <summary>
        /// Name of the subclass's item ListBox, used to tell its own selection changes apart from
        /// those of nested ListBoxes.
        /// </summary>
        protected abstract string ItemContainerName { get; }

        protected void ItemsContainer_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selection changes in nested ListBoxes also
            // bubble up here. Comparing the source name limits the handler to the main list.
            // Selecting an item only ever expands it and never collapses it.
            if (e.OriginalSource is ListBox listBox && listBox.Name == ItemContainerName)
            {
                if (!((sender as ListBox)?.SelectedItem is ItemViewModel item))
                {
                    return;
                }

                if (!item.IsExpanded)
                {
                    ExpandItem(item);
                }
            }
        }

        protected void ItemsContainer_OnKeyDown(object sender, KeyEventArgs e)
        {
            var itemsContainer = sender as ListBox;

            // Arrow keys act only when the selected item is expanded and its container has been
            // generated; otherwise this handler does nothing.
            if (itemsContainer?.SelectedItem is ItemViewModel item && item.IsExpanded)
            {
                var container = itemsContainer.ItemContainerGenerator.ContainerFromItem(itemsContainer.SelectedItem);
                if (container == null)
                {
                    return;
                }

                switch (e.Key)
                {
                    case Key.Left:
                        var prevChildButton = container.FindVisualChildByName<Button>("PrevChildButton");
                        if (prevChildButton != null && prevChildButton.Visibility == Visibility.Visible && prevChildButton.IsEnabled)
                        {
                            // ButtonBase.OnClick is non-public, so it is reached through
                            // reflection. Calling it raises Click and runs the button's command as
                            // a real click would. This happens only for a visible, enabled button,
                            // and nothing happens if the method is not found.
                            typeof(System.Windows.Controls.Primitives.ButtonBase)
                                .GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)?
                                .Invoke(prevChildButton, new object[] { });
                        }

                        break;
                    case Key.Right:
                        var nextChildButton = container.FindVisualChildByName<Button>("NextChildButton");
                        if (nextChildButton != null && nextChildButton.Visibility == Visibility.Visible && nextChildButton.IsEnabled)
                        {
                            typeof(System.Windows.Controls.Primitives.ButtonBase)
                                .GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)?
                                .Invoke(nextChildButton, new object[] { });
                        }

                        break;
                }
            }
        }

        protected void ResultItemControl_OnClicked(object sender, RoutedEventArgs e)
        {
            if (!(((FrameworkElement)sender).DataContext is ItemViewModel item))
            {
                return;
            }

            // Clicking a tile toggles it: an expanded item collapses, and any other item is
            // expanded through ExpandItem.
            if (item.IsExpanded)
            {
                item.Collapse();
            }
            else
            {
                ExpandItem(item);
            }
        }

        private void ExpandItem(ItemViewModel item)
        {
            if (ViewModel != null)
            {
                ViewModel.Expand(item);
                // The event is logged after expanding. "Warning or Error" is "Yes" for Warning or
                // Error severity and "No" otherwise. With a null DataContext, neither step runs.
                AddinLogger.Instance.RecordEvent("Select Result",
                    new Dictionary<string, string>
                    {
                        {
                            "Warning or Error",
                            item.Severity is Severity.Warning or Severity.Error ? "Yes" : "No"
                        }
                    });
            }
        }

        protected void ResultItemControl_OnPreviousChildClicked(object sender, RoutedEventArgs e)
        {
            SetFocusTo(sender as IInputElement);
        }

        protected void ResultItemControl_OnNextChildClicked(object sender, RoutedEventArgs e)
        {
            SetFocusTo(sender as IInputElement);
        }

        private void SetFocusTo(IInputElement element)
        {
            // Focus is queued at Background priority, which is below layout and render. It
            // therefore runs after that pending dispatcher work. A null element is ignored.
            Dispatcher.BeginInvoke((Action)(() => element?.Focus()), System.Windows.Threading.DispatcherPriority.Background);
        }

        protected void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e);
        }

        protected void ResultItemTitleControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This is a workaround. Streaming inlines between code and bindings is not that easy.
            if (!(sender is TextBlock resultItemTitle))
            {
                return;
            }

            // The handler needs both a TextBlock tooltip and an IResultItem DataContext; if either
            // is missing, nothing is changed.
            var toolTip = resultItemTitle.ToolTip as TextBlock;
            var item = resultItemTitle.DataContext as IResultItem;

            if (toolTip != null && item != null)
            {
                if (item.IsTitleWordML)
                {
                    // Runs are built separately for the title and the tooltip, each at its own
                    // font size, because an inline can belong to only one TextBlock.
                    var runs = RunsHelper.GetInlinesFromWordMlRuns(item.TitleWordML, resultItemTitle.FontSize);
                    resultItemTitle.Inlines.Clear();
                    resultItemTitle.Inlines.AddRange(runs);

                    var runsForToolTip = RunsHelper.GetInlinesFromWordMlRuns(item.TitleWordML, toolTip.FontSize);
                    toolTip.Inlines.Clear();
                    toolTip.Inlines.AddRange(runsForToolTip);
                }
                else
                {
                    resultItemTitle.Text = item.Title;
                    toolTip.Text = item.Title;
                }
            }
        }

        protected void ComboboxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Prevent keyboard shortcut that changes selection without opening down.
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }
    }
}
