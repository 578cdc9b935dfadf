/*
 * Event arguments that carry one ItemViewModel, given at construction and exposed as the settable
 * NewItem.
 */
using System;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class ItemChangedEventArgs : EventArgs
    {
        public ItemChangedEventArgs(ItemViewModel newItem)
        {
            NewItem = newItem;
        }

        public ItemViewModel NewItem { get; set; }
    }
}
