/*
 * Contract for a container of ItemViewModel results. It refreshes with a cause that defaults to a
 * full refresh, and is told asynchronously of source changes and of possible visibility changes.
 * It raises SelectedItemChanged. Its items are an ObservableCollection, so bound views update on
 * add and remove.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface IResultItemContainer
    {
        void Refresh(RefreshCause cause = RefreshCause.NeedFullRefresh);

        Task NotifySourcesChanged(ItemViewModel item, SourceViewModel source, EUserAction action);

        bool IsProcessing { get; }

        string FeatureNameForTelemetry { get; }

        SymenexProduct Product { get; }

        void NotifyItemVisibilityMayChange(ItemViewModel itemViewModel);

        ObservableCollection<ItemViewModel> ItemsCollection { get;}

        event EventHandler<ItemChangedEventArgs> SelectedItemChanged;
    }
}
