/*
 * Keeps icon information for micro-engine tiles. From a tile list it updates icons either
 * conditionally or unconditionally. It also returns the stored icon info and resolves an icon file
 * name to a full path.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.Repositories
{
    public interface ITileIconsRepository
    {
        void UpdateIconsIfThereIsNeed(List<MicroEngineTile> microEngineTiles);
        void UpdateIconsInfo(List<MicroEngineTile> microEngineTiles);
        List<TileIconInfo> GetIconsInfo();
        string GetIconFullPath(string tileIconFileName);
    }
}
