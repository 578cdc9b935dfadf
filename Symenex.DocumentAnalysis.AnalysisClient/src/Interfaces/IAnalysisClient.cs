/*
 * Declares the application-level client operations: running an analysis on document XML and
 * getting an IAnalysisContext back, hiding or unhiding items, reading and saving settings,
 * importing, exporting and upgrading settings, and generating a report from selected result items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.Core.Common;
using DefinedTermSetting = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DefinedTermSetting;
using DictionarySetting = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DictionarySetting;
namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    public interface IAnalysisClient
    {
        /// <summary>
        /// Takes raw XML and display options rather than an AnalysisRequest.
        /// </summary>
        Task<IAnalysisContext> PerformAnalysis(string xml, ETrackChangesView trackChangesView, bool shouldOffsetsReflectHiddenText);
        Task<bool> HideAlways(string itemText, string itemCategory);
        Task<bool> UnHideAlways(string itemText, string itemCategory);

        Task<SettingsResponse> GetSettings();
        Task<bool> SettingsSaveDefinitionFormats(List<DefinedTermSetting> items);
        Task<int> SettingsSaveTerm(DictionarySetting item);
        Task<bool> SettingsRemoveTerm(DictionarySetting item);

        /// <summary>
        /// ImportSettings and UpgradeSettings take a parameter named filePath here, where IAnalysis
        /// takes one named stringText.
        /// </summary>
        Task<bool> ImportSettings(string filePath);

        Task<string> ExportSettings();

        Task<bool> UpgradeSettings(string filePath);

        Task<byte[]> GenerateReport(List<IResultItem> itemsToReport, string documentName, string userName, MicroEngineTile tile, List<string> relatedDocumentsNames);
    }
}
