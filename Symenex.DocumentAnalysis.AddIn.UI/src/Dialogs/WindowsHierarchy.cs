/*
 * Ordered list of the open modal dialogs, in the order ModalDialogService shows them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Symenex.DocumentAnalysis.AddIn.UI.Dialogs
{
    class WindowsHierarchy : IWindowsHierarchy
    {
        private readonly List<Window> _levels = new List<Window>();

        public void Add(Window window)
        {
            _levels.Add(window);
        }

        public void Remove(Window window)
        {
            _levels.Remove(window);
        }

        public bool HasActiveWindow()
        {
            return _levels.Any(x => x.IsActive);
        }

        public Window GetLastActiveWindow()
        {
            // Last with a predicate throws InvalidOperationException when no window is active, so
            // call HasActiveWindow first.
            return _levels.Last(x => x.IsActive);
        }
    }
}
