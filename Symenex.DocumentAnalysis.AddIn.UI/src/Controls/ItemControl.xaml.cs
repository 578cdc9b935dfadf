/*
 * Fills each result item's message text and hosts its tool views on demand. A message is shown
 * either as WordML inlines or as plain text. An item's Tool and FixTool view models are placed
 * into the ContentControls named "ToolPlaceholder" and "FixToolPlaceholder" when those become
 * visible or when an expanded ListBoxItem loads, and are cleared when hidden. When the data
 * context changes, expanded items have both placeholders emptied and refilled so the new model's
 * tools replace the old ones.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for ItemControl.xaml
    /// </summary>
    public partial class ItemControl
    {
        public ItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the message TextBlock itself; a sender that is not a TextBlock or has no
        /// IResultItem context is ignored.
        /// </summary>
        protected void ResultItemMessageControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            var messageControl = sender as TextBlock;
            var item = messageControl?.DataContext as AnalysisClient.Interfaces.IResultItem;
            if (item == null)
            {
                return;
            }

            if (item.IsMessageWordML)
            {
                messageControl.Inlines.AddRange(item.MessageInlines);
            }
            else
            {
                messageControl.Text = item.Message;
            }
        }

        /// <summary>
        /// The focus call is queued at Background priority, so it runs after the pending
        /// higher-priority work such as the click's input handling and layout; a null element is
        /// skipped by the null-conditional.
        /// </summary>
        private void SetFocusTo(IInputElement element)
        {
            Dispatcher.BeginInvoke(new Action(() => { element?.Focus(); }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Enables a click in the prev. instance sign to shift focus wit keyboard shortcuts to references
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ResultItemControl_OnPreviousChildClicked(object sender, RoutedEventArgs e)
        {
            SetFocusTo(sender as IInputElement);
        }

        /// <summary>
        /// Enables a click in the next instance sign to shift focus wit keyboard shortcuts to references
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ResultItemControl_OnNextChildClicked(object sender, RoutedEventArgs e)
        {
            SetFocusTo(sender as IInputElement);
        }

        /// <summary>
        /// Content is set only when the item has a tool and the placeholder is an empty
        /// ContentControl. This keeps repeated load or visibility events from rebuilding a view
        /// already shown, and it means a swap needs a removal first. A null placeholder does
        /// nothing.
        /// </summary>
        private void AddToolPanel(FrameworkElement control, ItemViewModel item)
        {
            if (item.Tool != null)
            {
                var contentControl = control as ContentControl;
                if ((contentControl != null) && (contentControl.Content == null))
                {
                    // Allows to correctly switch between non-identified references panel insertion source (new source) and current insertion source.
                    var panel = item.Tool as AssignReferencesPanelViewModel;
                    if (panel != null)
                    {
                        panel.ReferencesHierarchyPanel.Parent = panel;
                    }

                    contentControl.Content = item.Tool;

                    // Runs after Content is set, so the hosted view exists when its alignment is
                    // read.
                    UpdateStretchMode(contentControl);
                }
            }
        }

        /// <summary>
        /// A new value of true attaches the fix tool and any other value empties the placeholder,
        /// so a hidden placeholder holds no content.
        /// </summary>
        protected void FixToolControl_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            var item = element?.DataContext as ItemViewModel;
            if (item == null)
            {
                return;
            }

            if ((e.NewValue is bool) && (bool) e.NewValue)
            {
                AddFixPanel(element, item);
            }
            else
            {
                RemoveFixPanel(element);
            }
        }

        private void RemoveFixPanel(FrameworkElement element)
        {
            var contentControl = element as ContentControl;
            if (contentControl?.Content != null)
            {
                contentControl.Content = null;
            }
        }

        /// <summary>
        /// Mirrors AddToolPanel for FixTool, with the same empty-placeholder and null checks.
        /// </summary>
        private void AddFixPanel(FrameworkElement control, ItemViewModel item)
        {
            if (item.FixTool != null)
            {
                var contentControl = control as ContentControl;
                if ((contentControl != null) && (contentControl.Content == null))
                {
                    // Allows to correctly switch between non-identified references panel insertion source (new source) and current insertion source.
                    var panel = item.FixTool as FixReferencesPanelViewModel;
                    if (panel != null)
                    {
                        panel.ReferencesHierarchyPanel.Parent = panel;
                    }

                    contentControl.Content = item.FixTool;

                    UpdateStretchMode(contentControl);
                }
            }
        }

        /// <summary>
        /// Aligns the placeholder horizontally the same way as the content it hosts
        /// </summary>
        /// <param name="contentControl"></param>
        private static void UpdateStretchMode(ContentControl contentControl)
        {
            // ApplyTemplate builds the template's visual tree now, so the ContentPresenter and its
            // content can be found before layout runs. For example, a hosted view set to Stretch
            // makes the placeholder stretch too.
            contentControl.ApplyTemplate();
            var contentPresenter = contentControl.FindVisualChild<ContentPresenter>();
            if (contentPresenter != null)
            {
                contentPresenter.ApplyTemplate();
                var contentElement = contentPresenter.FindVisualChild<FrameworkElement>();
                if (contentElement != null)
                {
                    contentControl.HorizontalAlignment = contentElement.HorizontalAlignment;
                }
            }
        }

        protected void ToolControl_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            var item = element?.DataContext as ItemViewModel;
            if (item == null)
            {
                return;
            }

            if ((e.NewValue is bool) && (bool) e.NewValue)
            {
                AddToolPanel(element, item);
            }
            else
            {
                RemoveToolPanel(element);
            }
        }

        private void RemoveToolPanel(FrameworkElement element)
        {
            var contentControl = element as ContentControl;
            if (contentControl?.Content != null)
            {
                contentControl.Content = null;
            }
        }

        /// <summary>
        /// Items that are collapsed or lack an ItemViewModel context return early. For expanded
        /// items, both placeholders are found by name in the item's visual tree. If a name is not
        /// found, the null result is ignored by AddFixPanel and AddToolPanel.
        /// </summary>
        protected void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var control = sender as ListBoxItem;
            var item = control?.DataContext as ItemViewModel;
            if ((item == null) || (!item.IsExpanded))
            {
                return;
            }

            var contentControl = control.FindVisualChildByName<ContentControl>("FixToolPlaceholder");
            AddFixPanel(contentControl, (ItemViewModel) control.DataContext);

            contentControl = control.FindVisualChildByName<ContentControl>("ToolPlaceholder");
            AddToolPanel(contentControl, (ItemViewModel) control.DataContext);
        }

        /// <summary>
        /// In the WordML case the earlier inlines of MessageTextBlock are cleared before the new
        /// message is added. For expanded items, each panel is removed and added again
        /// so it shows the new model's tools rather than the old ones.
        /// </summary>
        private void ItemControl_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var newModel = e.NewValue as ItemViewModel;
            if (newModel != null)
            {
                // init message textualization
                if (newModel.IsMessageWordML)
                {
                    // Clearing first keeps the previous item's inlines from staying in front of
                    // the new message when the control is reused.
                    MessageTextBlock.Inlines.Clear();
                    MessageTextBlock.Inlines.AddRange(newModel.MessageInlines);
                }
                else
                {
                    // Setting Text replaces any inlines left from an earlier WordML message.
                    MessageTextBlock.Text = newModel.Message;
                }

                var obj = sender as DependencyObject;
                if ((obj != null) && (newModel.IsExpanded))
                {
                    // The removal is needed because AddFixPanel skips a placeholder that still has
                    // content, which would otherwise keep showing the old model's fix tool.
                    ContentControl contentControl = obj.FindVisualChildByName<ContentControl>("FixToolPlaceholder");
                    RemoveFixPanel(contentControl);
                    AddFixPanel(contentControl, newModel);

                    contentControl = obj.FindVisualChildByName<ContentControl>("ToolPlaceholder");
                    RemoveToolPanel(contentControl);
                    AddToolPanel(contentControl, newModel);
                }
            }
        }
    }
}
