/*
 * Base class for the add-in's WPF dialogs. When its DataContext is a WindowViewModel, the window
 * closes or activates itself as that model requests. Once loaded, it can be dragged with the left
 * mouse button, and it stays out of the taskbar.
 */
using System;
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Dialogs
{
    public abstract class BaseWindow : Window
    {
        protected BaseWindow()
        {
            DataContextChanged += HandleDataContextChanged;
            Loaded += HandleWindowLoaded;
            ShowInTaskbar = false;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only WindowViewModel instances are wired up; any other DataContext, or null,
            // subscribes to nothing.
            var model = e.NewValue as WindowViewModel;

            if (model != null)
            {
                model.CloseRequested += WindowViewModelOnCloseRequested;
                model.BringToFrontRequested += WindowViewModelOnBringToFrontRequested;
            }
        }

        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            // DragMove runs on any left-button press that reaches the window, so the dialog can be
            // dragged from its body.
            MouseLeftButtonDown += ((s, args) => DragMove());
        }

        private void WindowViewModelOnBringToFrontRequested(object sender, EventArgs eventArgs)
        {
            Activate();
        }

        private void WindowViewModelOnCloseRequested(object sender, EventArgs eventArgs)
        {
            Close();
        }
    }
}
