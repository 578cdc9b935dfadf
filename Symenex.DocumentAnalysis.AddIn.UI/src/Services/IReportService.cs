/*
 * Builds a report as bytes from result items for one tile. SaveReport stores those bytes and
 * returns a string, and OpenReport takes a file name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public interface IReportService
    {
        Task<byte[]> GenerateReport(List<IResultItem> reportSources, MicroEngineTile tile);
        string SaveReport(byte[] documentByteArray);
        void OpenReport(string fileName);
    }
}
