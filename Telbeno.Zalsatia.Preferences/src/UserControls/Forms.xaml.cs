using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.ViewModel;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// Interaction logic for Forms.xaml
    /// </summary>
    public partial class Forms : UserControl
    {
        /// <summary>
        /// Constructor failures are logged rather than rethrown, so a broken layout leaves an empty
        /// panel instead of closing the host application.
        /// </summary>
        public Forms()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }
        private void btn_SelectAll(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < paEntitySource.Items.Count; i++)
            {
                // ContainerFromItem returns null for items whose container has not been generated,
                // such as rows scrolled out of a virtualized list, so those rows are selected
                // through SelectedItems instead.
                ListViewItem item = (ListViewItem)paEntitySource.ItemContainerGenerator.ContainerFromItem(paEntitySource.Items[i]);
                if (item != null)
                {
                    item.IsSelected = true;
                }
                else if (!paEntitySource.SelectedItems.Contains(paEntitySource.Items[i]))
                {
                    paEntitySource.SelectedItems.Add(paEntitySource.Items[i]);
                }
            }
        }

        /// <summary>
        /// Clears selection on generated containers, and through SelectedItems on items without
        /// a container.
        /// </summary>
        private void btn_UnCheckAll(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < paEntitySource.Items.Count; i++)
            {
                ListViewItem item = (ListViewItem)paEntitySource.ItemContainerGenerator.ContainerFromItem(paEntitySource.Items[i]);
                if (item != null)
                {
                    item.IsSelected = false;
                }
                else
                {
                    paEntitySource.SelectedItems.Remove(paEntitySource.Items[i]);
                }
            }
        }
    }
}
