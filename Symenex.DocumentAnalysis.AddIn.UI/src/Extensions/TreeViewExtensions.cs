/*
 * Helpers for WPF TreeView navigation that work across nested item container generators. They map
 * data items to their TreeViewItem containers and back, find the next or previous enabled item for
 * keyboard-style movement, and make a virtualized level generate the container for a given item.
 * The lookups search only containers that already exist, because ItemContainerGenerator returns
 * null for items not yet generated. GetDirectTreeDescendant is the one method that expands a node
 * and brings rows into view to create containers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    public static class TreeViewExtensions
    {
       

        /// <summary>
        /// The tree's own generator knows only top-level items, so a nested item comes back null
        /// here and starts the recursive search.
        /// </summary>
        public static TreeViewItem ContainerFromItem(this TreeView treeView, object item)
        {
            TreeViewItem container = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromItem(item);
            if (container != null)
            {
                return container;//Found the container
            }

            //Search for the container
            return ContainerFromItem(treeView.ItemContainerGenerator, treeView.Items, item);
        }

        /// <summary>
        /// Depth-first search. For each item at this level it takes that item's realized container,
        /// asks the container's generator for the target, then descends into the children. Items
        /// with no container yet, such as children of a node never expanded or rows virtualized
        /// away, are skipped. The result is therefore null unless every container on the path
        /// exists.
        /// </summary>
        private static TreeViewItem ContainerFromItem(ItemContainerGenerator parentItemContainerGenerator, ItemCollection itemCollection, object item)
        {
            //Get the parent TreeViewItem
            foreach (object curChildItem in itemCollection)
            {
                TreeViewItem parentContainer = (TreeViewItem)parentItemContainerGenerator.ContainerFromItem(curChildItem);
                if (parentContainer == null)
                {
                    continue;
                }

                TreeViewItem childContainer = (TreeViewItem)parentContainer.ItemContainerGenerator.ContainerFromItem(item);
                if (childContainer != null)
                {
                    return childContainer;//Found the container
                }

                TreeViewItem found = ContainerFromItem(parentContainer.ItemContainerGenerator, parentContainer.Items, item);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }


        /// <summary>
        /// The top level is checked first, then realized descendants are searched for the data item
        /// that owns the container.
        /// </summary>
        public static object ItemFromContainer(this TreeView treeView, TreeViewItem container)
        {
            object item = treeView.ItemContainerGenerator.ItemFromContainer(container);
            // ItemFromContainer returns UnsetValue rather than null when the container does not
            // belong to this generator, so both values mean not found.
            if (item != null && item != DependencyProperty.UnsetValue)
            {
                return item;//Found the item
            }

            //Search for the item
            return ItemFromContainer(treeView.ItemContainerGenerator, treeView.Items, container);
        }

        private static object ItemFromContainer(ItemContainerGenerator parentItemContainerGenerator, ItemCollection itemCollection, TreeViewItem container)
        {
            //Get the parent TreeViewItem
            foreach (object curChildItem in itemCollection)
            {
                TreeViewItem parentContainer = (TreeViewItem)parentItemContainerGenerator.ContainerFromItem(curChildItem);
                if (parentContainer == null)
                {
                    return null;
                }

                object childItem = parentContainer.ItemContainerGenerator.ItemFromContainer(container);
                if (childItem != null && childItem != DependencyProperty.UnsetValue)
                {
                    return childItem;//Found the item
                }

                object found = ItemFromContainer(parentContainer.ItemContainerGenerator, parentContainer.Items, container);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks forward in visual order. When visitThisNode is set it goes into the first child of
        /// an expanded node; otherwise it goes through later siblings, then up to the parent's
        /// later siblings. Disabled items are passed over, and with leafNodesOnly, items that have
        /// children are searched into rather than returned. Returns null when nothing follows
        /// within the tree.
        /// </summary>
        public static TreeViewItem FindNextFocusableItem(this TreeViewItem currentItem, bool leafNodesOnly, bool visitThisNode)
        {
            if (visitThisNode && currentItem.IsExpanded)
            {
                if (currentItem.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem next)
                {
                    if (next.IsEnabled)
                    {
                        if (!leafNodesOnly || next.Items.IsEmpty)
                        {
                            return next;
                        }
                    }

                    // A first child that is disabled or not a leaf is searched in turn. A disabled
                    // child's own children are not entered; the search moves on to its following
                    // siblings and ancestors.
                    return FindNextFocusableItem(next, leafNodesOnly, next.IsEnabled);
                }
            }

            // Search the siblings of this node
            var parent = ItemsControl.ItemsControlFromItemContainer(currentItem);
            if (parent != null)
            {
                var count = parent.Items.Count;
                int idx = parent.ItemContainerGenerator.IndexFromContainer(currentItem);
                // Unrealized siblings give null and are skipped. The index also runs one past the
                // last sibling, where ContainerFromIndex gives null, so the loop ends without a
                // match.
                while (idx < count)
                {
                    ++idx;
                    if (parent.ItemContainerGenerator.ContainerFromIndex(idx) is TreeViewItem next2 && next2.IsEnabled)
                    {
                        bool isLeaf = next2.Items.IsEmpty;
                        if (!leafNodesOnly | isLeaf)
                        {
                            return next2;   // found the next sibling
                        }
                        else
                        {
                            // leafNodesOnly must be true here, since otherwise the sibling would
                            // already have been returned. The search enters the sibling's
                            // children.
                            return FindNextFocusableItem(next2, true, true);    // do DFS into sibling
                        }
                    }
                }

                // Climbing passes visitThisNode false, so the parent's children are not entered
                // again and the search continues with the parent's own later siblings. For
                // example, the last leaf of one group moves to the first leaf of the next group.
                if (parent is TreeViewItem tvi)
                {
                    // Go up a level and see if it has another child
                    return FindNextFocusableItem(tvi, leafNodesOnly, false);
                }
            }

            return null;
        }

        /// <summary>
        /// Starts with the siblings before the current item and never looks into its own children.
        /// </summary>
        public static TreeViewItem FindPreviousFocusableItem(this TreeViewItem currentItem)
        {
            return FindPreviousFocusableItem(currentItem, false);
        }

        /// <summary>
        /// Mirror of the forward search: the target is the nearest enabled item shown above the
        /// current one. A collapsed node is returned as it is, and an expanded node is replaced by
        /// its last descendant. When there is no earlier enabled sibling, the parent itself is
        /// returned, so unlike the forward search, items with children can be the result.
        /// </summary>
        private static TreeViewItem FindPreviousFocusableItem(this TreeViewItem currentItem, bool visitThisNode)
        {
            if (visitThisNode)
            {
                if (currentItem.IsExpanded)
                {
                    int lastChildIndex = currentItem.ItemContainerGenerator.Items.Count - 1;
                    if (currentItem.ItemContainerGenerator.ContainerFromIndex(lastChildIndex) is TreeViewItem prev)
                    {
                        if (prev.IsEnabled && prev.Items.IsEmpty)
                        {
                            return prev;
                        }
                        else
                        {
                            // If the last child is disabled, visitThisNode false makes the search
                            // continue with that child's earlier siblings. If the last child's
                            // container is not generated, control falls through to the sibling
                            // search of currentItem.
                            return FindPreviousFocusableItem(prev, prev.IsEnabled);
                        }
                    }
                }
                else
                {
                    // A collapsed item is the bottom of its own visible branch, so it is the
                    // answer.
                    return currentItem;
                }
            }

            var parent = ItemsControl.ItemsControlFromItemContainer(currentItem);
            if (parent != null)
            {
                int idx = parent.ItemContainerGenerator.IndexFromContainer(currentItem);
                while (idx > 0)
                {
                    --idx;
                    if (parent.ItemContainerGenerator.ContainerFromIndex(idx) is TreeViewItem prev && prev.IsEnabled)
                    {
                        if (prev.Items.IsEmpty)
                        {
                            return prev;
                        }
                        else
                        {
                            return FindPreviousFocusableItem(prev, true);
                        }
                    }
                }

                // The parent node sits just before its first child. At top level the parent is the
                // TreeView, so the cast yields null.
                return parent as TreeViewItem;
            }

            return null;
        }

        /// <summary>
        /// Finds the container for item among the direct children of container only, expanding a
        /// collapsed TreeViewItem and generating child containers along the way. Returns container
        /// itself if it already shows item, and null if no direct child matches.
        /// </summary>
        public static TreeViewItem GetDirectTreeDescendant(this ItemsControl container, object item)
        {
            if (container != null)
            {
                if (container.DataContext == item)
                {
                    // When container is the TreeView rather than an item, this yields null.
                    return container as TreeViewItem;
                }

                if (container is TreeViewItem treeViewItem && !treeViewItem.IsExpanded)
                {
                    // The node must be expanded before its children's containers can be generated.
                    container.SetValue(TreeViewItem.IsExpandedProperty, true);
                }

                // ApplyTemplate creates the template parts so that the named ItemsHost can be
                // looked up.
                container.ApplyTemplate();
                // ItemsGrid changes name from ItemsPresenter to VirtualizingStackPanel 
                if (!(container.Template.FindName("ItemsHost", container) is ItemsPresenter itemsPresenter))
                {
                    itemsPresenter = VisualTreeHelperExtensions.FindVisualChild<ItemsPresenter>(container);
                    if (itemsPresenter == null)
                    {
                        // When the presenter is not there yet, a forced layout pass builds the
                        // visual tree, and the search is repeated.
                        container.UpdateLayout();
                        itemsPresenter = VisualTreeHelperExtensions.FindVisualChild<ItemsPresenter>(container);
                    }
                }
                else
                {
                    itemsPresenter.ApplyTemplate();// ItemsPresenter layout is defined in the ItemsTemplate 
                }

                // Containers are generated only through a VirtualizingStackPanel here. With any
                // other panel the method returns null.
                if (VisualTreeHelper.GetChild(itemsPresenter, 0) is VirtualizingStackPanel virtualizingPanel)
                {
                    for (int i = 0, count = container.Items.Count; i < count; i++)
                    {
                        // Bringing the index into view makes the generator create that row's
                        // container, so ContainerFromIndex can return it.
                        virtualizingPanel.BringIndexIntoViewPublic(i);   // causes the TreeViewItem to be generated
                        if (container.ItemContainerGenerator.ContainerFromIndex(i) is TreeViewItem subContainer
                            && subContainer.DataContext == item)
                        {
                            return subContainer;
                        }
                    }
                }
            }

            return null;
        }
    }
}
