/*
 * Searches the WPF visual tree upward for an ancestor, or downward for a descendant, of a given
 * type, optionally also matching a given Name.
 */
using System.Windows;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    static class VisualTreeHelperExtensions
    {
        internal static T FindAncestor<T>(this DependencyObject dependencyObject)
    where T : DependencyObject
        {
            DependencyObject target = dependencyObject;
            // The loop starts at the parent, so the object itself is never returned; the result is
            // null when no ancestor has type T.
            do
            {
                target = VisualTreeHelper.GetParent(target);
            }
            while (target != null && !(target is T));
            return target as T;
        }

        internal static TChild FindVisualChild<TChild>(this DependencyObject obj)
where TChild : DependencyObject
        {
            // Depth-first: each child is tested before its own subtree, and the first match in
            // that order is returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child is TChild)
                {
                    return (TChild)child;
                }

                var childOfChild = FindVisualChild<TChild>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            return null;
        }

        internal static TChild FindVisualChildByName<TChild>(this DependencyObject obj, string name)
        where TChild : FrameworkElement
        {
            // A null start returns null, as does a tree with no TChild whose Name matches.
            if (obj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // Elements of the right type but with another Name are still searched below.
                if (child is TChild && ((TChild)child).Name == name)
                {
                    return (TChild)child;
                }

                var childOfChild = FindVisualChildByName<TChild>(child, name);
                if (childOfChild != null && childOfChild.Name == name)
                {
                    return childOfChild;
                }
            }

            return null;
        }
    }
}
