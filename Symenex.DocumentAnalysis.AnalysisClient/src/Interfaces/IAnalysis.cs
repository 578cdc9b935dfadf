/*
 * Declares the client's asynchronous server operations: analysis requests, reading and editing
 * settings, importing, exporting and upgrading settings, and report generation. ServerData and
 * GetAuthorization supply the server details and the HTTP handler used for authenticated calls.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Reports;
using DefinedTermSetting = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DefinedTermSetting;
namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    /// <summary>
    /// Has the same signature as IUserLogin.GetAuthorization, so that method can be assigned
    /// directly as a method group.
    /// </summary>
    public delegate HttpMessageHandler DelegateGetAuthorization();

    public interface IAnalysis
    {
        IServerData ServerData { get; set; }
        DelegateGetAuthorization GetAuthorization { get; set; }

        /// <summary>
        /// The generic parameters let callers name derived request and response types:
        /// RequestAnalysis requires an AnalysisResponse result, and RequestAnalysisBase requires an
        /// AnalysisResponseBase result.
        /// </summary>
        Task<TResult> RequestAnalysis<TResult, TParameter>(TParameter analysisRequest)
            where TResult : AnalysisResponse
            where TParameter : AnalysisRequest;

        Task<TResult> RequestAnalysisBase<TResult, TParameter>(TParameter analysisRequest)
            where TResult : AnalysisResponseBase
            where TParameter : AnalysisRequest;

        Task<TResult> GetSettings<TResult>() where TResult : SettingsResponse;
        Task<TResult> GetAddendums<TResult>() where TResult : SettingsResponse;
        Task<TResult> GetDefinedTermSettings<TResult>() where TResult : SettingsResponse;

        Task<bool> AddDefinedTermSettings<TParameter>(List<TParameter> definedTermSettings)
            where TParameter : DefinedTermSetting;

        /// <summary>
        /// Adding returns an int and removing returns a bool; both take a DictionaryRequest or a
        /// type derived from it.
        /// </summary>
        Task<int> AddToDictionary<TParameter>(TParameter request) where TParameter : DictionaryRequest;
        Task<bool> RemoveFromDictionary<TParameter>(TParameter request) where TParameter : DictionaryRequest;

        Task<bool> ImportSettings(string stringText);

        Task<string> ExportSettings();

        Task<bool> UpgradeSettings(string stringText);

        Task<byte[]> GenerateReport(ReportData reportData);
    }
}
