/*
 * Code-behind for the table-of-authorities preferences. Each of three font-size combo boxes checks
 * its typed text with the view model when it loses focus, and snaps back to the stored size if the
 * check fails. A separate handler passes the citation-format request to the view model. Only the
 * constructor traces exceptions; the other handlers let them propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.ViewModel;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// Interaction logic for TableOfAuthorities.xaml
    /// </summary>
    public partial class TableOfAuthorities
    {
        /// <summary>
        /// Initializes a new instance of TableOfAuthorities.
        /// </summary>
        public TableOfAuthorities()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Lose Focus of Combo Box

        private void cmbHeadSize_LostFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as TableOfAuthoritiesViewModel;
            // When the value is rejected, SelectedItem and Text are both reset to the stored
            // HeadingFontSize and focus returns to the box, so the user cannot move on with an
            // invalid size. A valid value is left as typed.
            if (viewModel.ValidateFontSize(cmbHeadSize.Text) == false)
            {
                cmbHeadSize.SelectedItem = viewModel.HeadingFontSize;
                cmbHeadSize.Text = viewModel.HeadingFontSize.ToString();
                cmbHeadSize.Focus();
            }
        }

        private void cmbHeaderSize_LostFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as TableOfAuthoritiesViewModel;
            // Same pattern as the heading box, restoring the stored HeaderFontSize on a rejected
            // value.
            if (viewModel.ValidateFontSize(cmbHeaderSize.Text) == false)
            {
                cmbHeaderSize.SelectedItem = viewModel.HeaderFontSize;
                cmbHeaderSize.Text = viewModel.HeaderFontSize.ToString();
                cmbHeaderSize.Focus();
            }
        }

        private void cmbEntrySize_LostFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as TableOfAuthoritiesViewModel;
            // Same pattern again, restoring the stored EntryFontSize on a rejected value.
            if (viewModel.ValidateFontSize(cmbEntrySize.Text) == false)
            {
                cmbEntrySize.SelectedItem = viewModel.EntryFontSize;
                cmbEntrySize.Text = viewModel.EntryFontSize.ToString();
                cmbEntrySize.Focus();
            }
        }
        #endregion

        /// <summary>
        /// Forwards the click to the view model's OpenCitationFormatTab.
        /// </summary>
        private void OpenCitationFormat(object sender, RoutedEventArgs e)
        {
            (DataContext as TableOfAuthoritiesViewModel).OpenCitationFormatTab();
        }
    }
}
