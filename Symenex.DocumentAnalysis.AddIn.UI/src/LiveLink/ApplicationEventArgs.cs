using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    /// <summary>
    /// The selection when a Word application event fired, and the one before it.
    /// </summary>
    public class ApplicationEventArgs : EventArgs
    {
        public ApplicationEventArgs(WordSelection currentSelection, WordSelection previousSelection)
        {
            CurrentSelection = currentSelection;
            PreviousSelection = previousSelection;
        }

        public WordSelection CurrentSelection { get; }

        public WordSelection PreviousSelection { get; }
    }
}
