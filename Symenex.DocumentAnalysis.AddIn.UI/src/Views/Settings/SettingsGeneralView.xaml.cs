/*
 * Code-behind for the general settings page that tracks the mouse over colour swatches and their
 * chooser popup, and reports it to the bound SettingsGeneralViewModel. On load it finds the
 * hosting window and subscribes to its moves so the view model can refresh the popup; on unload it
 * unsubscribes and saves the settings. Entering a swatch border in column 1 of
 * ActiveDraftingColorGrid makes that border the popup anchor, published through PopupAnchorElement
 * and PropertyChanged. Enter and leave also toggle the view model's InActiveDraftingColor and
 * InColorChoosePopup flags.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsGeneralView.xaml
    /// </summary>
    public partial class SettingsGeneralView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Kept so the unload handler can detach from the same window it attached to on load; stays
        /// null if no ancestor window was found.
        /// </summary>
        private Window _parentWindow;

        /// <summary>
        /// Swatch border the popup is placed against; OnMouseEnter raises PropertyChanged for it,
        /// but a plain set from outside does not.
        /// </summary>
        public UIElement PopupAnchorElement { get; set; }

        public SettingsGeneralView()
        {
            InitializeComponent();
        }

        private void SettingsGeneralView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is UIElement element)
            {
                var parentWindow = element.FindAncestor<Window>();
                if (parentWindow != null)
                {
                    _parentWindow = parentWindow;
                    parentWindow.LocationChanged += WindowOnLocationChanged;
                }
            }
        }

        /// <summary>
        /// Forwards each window move to the view model as a popup update, passing false as the
        /// mouse-enter path does.
        /// </summary>
        private void WindowOnLocationChanged(object sender, EventArgs e)
        {
            if (DataContext is SettingsGeneralViewModel vm)
            {
                vm.ForcePopupUpdate(false);
            }
        }

        private void SettingsGeneralView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing here releases the window's reference to this control; the settings are
            // then saved whether or not a window was found.
            if (_parentWindow != null)
            {
                _parentWindow.LocationChanged -= WindowOnLocationChanged;
            }

            (DataContext as SettingsGeneralViewModel)?.Save();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (DataContext is SettingsGeneralViewModel viewModel)
            {
                // Only Popup and Border senders are handled; any other sender falls through with
                // no effect.
                switch (sender)
                {
                    case Popup _:
                        viewModel.InColorChoosePopup = true;
                        return;
                    case Border border:
                        var borderName = border.Name;
                        // The border counts only if a column-1 child of ActiveDraftingColorGrid
                        // has the same Name, so a border with no such match changes nothing. The
                        // loop does not stop at a match, so with duplicate names the last one
                        // becomes the anchor.
                        foreach (UIElement child in ActiveDraftingColorGrid.Children)
                        {
                            if (Grid.GetColumn(child) == 1)
                            {
                                if (child is Border childBorder && borderName == childBorder.Name)
                                {
                                    // Moving to a different swatch refreshes the popup before the
                                    // anchor changes; re-entering the current anchor skips that
                                    // refresh.
                                    if (child != PopupAnchorElement)
                                    {
                                        viewModel.ForcePopupUpdate(false);
                                    }
                                    PopupAnchorElement = child;
                                    OnPropertyChanged(nameof(PopupAnchorElement));
                                    viewModel.PopupAnchorElementName = borderName;
                                    viewModel.InActiveDraftingColor = true;
                                }
                            }
                        }
                        break;
                }
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (DataContext is SettingsGeneralViewModel viewModel)
            {
                switch (sender)
                {
                    case Popup _:
                        viewModel.InColorChoosePopup = false;
                        return;
                    case Border border:
                        var borderName = border.Name;
                        // Uses the same name match as OnMouseEnter, but only InActiveDraftingColor
                        // is cleared and the anchor stays on the last swatch.
                        foreach (UIElement child in ActiveDraftingColorGrid.Children)
                        {
                            if (Grid.GetColumn(child) == 1)
                            {
                                if (child is Border childBorder && borderName == childBorder.Name)
                                {
                                    viewModel.InActiveDraftingColor = false;
                                }
                            }
                        }
                        break;
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
