/*
 * Dialog contracts: a service that shows view-model windows modally or modelessly, a modal service
 * that takes a WPF Window, and a registry of open windows that can report the last active one.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Dialogs
{
    public interface IDialogService
    {
        bool? ShowDialog(WindowViewModel dialogViewModel);
        void Show(WindowViewModel windowViewModel);
    }

    internal interface IModalDialogService
    {
        bool? ShowDialog(Window dialogViewModel);
    }

    internal interface IWindowsHierarchy
    {
        void Add(Window window);
        void Remove(Window window);
        bool HasActiveWindow();
        Window GetLastActiveWindow();
    }

}
