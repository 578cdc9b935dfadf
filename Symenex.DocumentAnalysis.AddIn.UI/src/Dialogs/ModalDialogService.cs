/*
 * Shows a WPF window modally. It is owned by the most recently added active dialog, or made modal
 * to Word when none is active, and it stays in the hierarchy only while open.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;

namespace Symenex.DocumentAnalysis.AddIn.UI.Dialogs
{
    class ModalDialogService : IModalDialogService
    {
        private readonly IWindowsHierarchy _windowHierarchy;

        public ModalDialogService(IWindowsHierarchy windowHierarchy)
        {
            _windowHierarchy = windowHierarchy;
        }

        public bool? ShowDialog(Window window)
        {
            if (_windowHierarchy.HasActiveWindow())
            {
                window.Owner = _windowHierarchy.GetLastActiveWindow();
            }
            else
            {
                WindowsHelper.MakeWindowModalToWord(window);
            }

            _windowHierarchy.Add(window);

            // ShowDialog blocks until the window closes, so dialogs opened in the meantime can
            // pick this one as their owner.
            var result = window.ShowDialog();

            _windowHierarchy.Remove(window);

            return result;
        }
    }
}
