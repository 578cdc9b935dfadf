/*
 * Disposable tile results exposing an overall status and a collection view of the items. Its
 * Refresh cause defaults to NeedFullRefresh, and it has an OnClose hook.
 */
using System;
using System.ComponentModel;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface ITileResults : IDisposable
    {
        TileStatus OverallStatus { get; }

        bool AnyFilteredItems { get; }

        ICollectionView ItemsView { get; }

        void OnClose();

        void Refresh(RefreshCause cause = RefreshCause.NeedFullRefresh);
    }
}
