using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using DictionaryRequest = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DictionaryRequest;
using DefinedTermSetting = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DefinedTermSetting;
using DictionarySetting = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DictionarySetting;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Docx;
using Symenex.DocumentAnalysis.Core.Common.Reports;
using Symenex.Common;
using AnalysisResult = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Result;

namespace Symenex.DocumentAnalysis.AnalysisClient
{
    /// <summary>
    /// An analysis client.
    /// </summary>
    public class AnalysisClient : IAnalysisClient
    {
        #region Constants

        //A version number specifically for the Symenex.DocumentAnalysis.AnalysisClient library.
        //This gets passed to the server and used to ensure that the server API is up to date with the client.
        //Whenever this version number is changed, the server must be re-built.
        private const string ClientVersion = "2.0.6";

        #endregion

        #region Fields

        private readonly IServerData _configuration;

        #endregion

        #region Behaviors

        /// <summary>
        /// Base the analysis client.
        /// </summary>
        /// <param name="configuration">Configuration specifying server and user information</param>
        /// <param name="userLogin">User login that provides implementation of login specific to the user</param>
        public AnalysisClient(IServerData configuration, IUserLogin userLogin)
        {
            _configuration = configuration;
            UserLogin = userLogin;
            Analysis = new Analysis(configuration, userLogin.GetAuthorization, System.Globalization.CultureInfo.CurrentUICulture.ToString());
        }

        /// <summary>
        /// The current user login.
        /// </summary>
        public IUserLogin UserLogin { get; }
        #endregion

        #region Protected Properties
        protected Analysis Analysis { get; }
        #endregion

        #region IAnalysisClient
        /// <summary>
        /// Performs an analysis.
        /// </summary>
        /// <param name="xml">The OPC XML to analyze.</param>
        /// <param name="trackChangesView">The track-changes view used during export to OPC XML.</param>
        /// <param name="shouldOffsetsReflectHiddenText">
        /// Whether the character offsets should reflect character counts that
        /// include the characters from hidden text. Specifically, this must
        /// match the parameter given when calling
        /// <see cref="ProcessDocument(string, ETrackChangesView, bool)"/>.
        /// </param>
        /// <returns>Analysis context.</returns>
        public async Task<IAnalysisContext> PerformAnalysis(string xml, ETrackChangesView trackChangesView, bool shouldOffsetsReflectHiddenText)
        {
            // The exported OPC XML is stripped of graphics and sent as a single document entry
            // with no story type, so the server sees one document per request.
            var documentXmlList = new List<DocumentXml>{
                new DocumentXml("XmlDocument", OpcToXml.XmlToXmlNoGraphics(xml, null), false, EStoryType.None)};

            // The context wraps the raw response; group and token lookups inside it are built
            // lazily on first use.
            return new AnalysisContext(await PerformAnalysis(documentXmlList, shouldOffsetsReflectHiddenText, trackChangesView));
        }

        /// <summary>
        /// Add the item to the dictionary so that it is always hidden.
        /// </summary>
        /// <returns>boolean regarding success or failure of the dictionary update</returns>
        public async Task<bool> HideAlways(string itemText, string itemCategory) {
            DictionaryRequest request = new DictionaryRequest {
                CategoryName = itemCategory, Value = itemText, ResourceType = "Remove" };
            // AddToDictionary returns an int, so any nonzero result counts as success here and
            // zero as failure.
            return System.Convert.ToBoolean(await Analysis.AddToDictionary(request));
        }

        /// <summary>
        /// Remove the dictionary settings associated with item.
        /// </summary>
        /// <returns>boolean regarding success or failure of the dictionary update</returns>
        public async Task<bool> UnHideAlways(string itemText, string itemCategory) {
            DictionaryRequest request = new DictionaryRequest {
                CategoryName = itemCategory, Value = itemText, ResourceType = "Remove" };
            // The request matches the one built by HideAlways, with the same category, value and
            // "Remove" resource type, so the server can find the entry to delete.
            return await Analysis.RemoveFromDictionary(request);
        }

        /// <summary>
        /// Ask the server to return the stored settings.
        /// </summary>
        /// <returns>the settings configured for this client</returns>
        public async Task<SettingsResponse> GetSettings() {
            return await Analysis.GetSettings<SettingsResponse>();
        }
        /// <summary>
        /// Update the server settings to contain specified defined terms.
        /// </summary>
        /// <returns>boolean regarding success or failure of settings update</returns>
        public async Task<bool> SettingsSaveDefinitionFormats(List<DefinedTermSetting> items) {
            return await Analysis.AddDefinedTermSettings(items);
        }
        /// <summary>
        /// Update the server settings to contain specified item.
        /// </summary>
        /// <returns>result returned by the server for the settings update</returns>
        public async Task<int> SettingsSaveTerm(DictionarySetting item) {
            // The Id is passed through so the server can update an existing entry rather than add
            // a duplicate.
            DictionaryRequest request = new DictionaryRequest {
                Id = item.Id, CategoryName = item.Category, Value = item.ResourceName, ResourceType = item.ResourceType };
            return await Analysis.AddToDictionary(request);
        }

        /// <summary>
        /// Update the server settings to remove the specified item.
        /// </summary>
        /// <returns>boolean regarding success or failure of settings update</returns>
        public async Task<bool> SettingsRemoveTerm(DictionarySetting item) {
            DictionaryRequest request = new DictionaryRequest {
                Id = item.Id, CategoryName = item.Category, Value = item.ResourceName, ResourceType = item.ResourceType };
            return await Analysis.RemoveFromDictionary(request);
        }

        /// <summary>
        /// Import the settings that are stored in an xml file pointed to by given filePath to the analysis server settings for this client.
        /// </summary>
        /// <returns>boolean regarding success or failure of settings import</returns>
        public async Task<bool> ImportSettings(string filePath) {
            return await Analysis.ImportSettings(filePath);
        }

        /// <summary>
        /// Export the current settings on this client's instance of the analysis server
        /// out to an xml setting file.
        /// </summary>
        /// <returns>Path of the exported settings file.</returns>
        public async Task<string> ExportSettings() {
            return await Analysis.ExportSettings();
        }

        /// <summary>
        /// Upgrades the settings found at the given filePath
        /// to the settings of this server and instance.
        /// </summary>
        /// <returns>boolean regarding success or failure of settings upgrade</returns>
        public async Task<bool> UpgradeSettings(string filePath) {
            return await Analysis.UpgradeSettings(filePath);
        }

        /// <summary>
        /// Builds one report row per selected item. The main document always gets id 0 and related
        /// documents get ids 1, 2, ... in list order, so three related names give ids 1 to 3.
        /// </summary>
        public async Task<byte[]> GenerateReport(List<IResultItem> itemsToReport, string documentName, string userName, MicroEngineTile tile, List<string> relatedDocumentsNames) {
            int documentId = 0;
            var request = new ReportData();
            var reportItems = new List<ReportDataRow>();

            foreach (var resultItem in itemsToReport) {
                // Every row is tied to the main document; related documents appear only in the
                // header.
                ReportDataRow reportRow = new ReportDataRow {
                    Category = resultItem.GroupName,
                    CategoryId = resultItem.GroupNameId,
                    Text = resultItem.Title,
                    TextIsWordML = resultItem.IsTitleWordML,
                    TextWordML = resultItem.TitleWordML,
                    Severity = resultItem.Severity,
                    DocumentId = documentId,
                    ReportGroup = resultItem.ReportGroup,
                    GuiState = resultItem.GetGuiState(),
                    ReferenceContainingPath = resultItem.ReferenceContainingPath,
                    ReferenceContainingPathFirstChild = resultItem.ReferenceContainingPathFirstChild,
                    ReferenceContainingPathAsComponents = resultItem.ReferenceContainingPathAsComponents,
                    Anchor = resultItem.IsAnchor,
                };
                // A description is attached only when the item has a message; otherwise
                // Descriptions keeps whatever the ReportDataRow constructor sets.
                if (!string.IsNullOrEmpty(resultItem.Message)) {
                    reportRow.Descriptions = new List<ReportDataRowDescription>(){
                        new ReportDataRowDescription() {
                            Text = resultItem.Message
                        }
                    };
                }
                // Counts may come back null from a fresh ReportDataRow, so it is created before
                // the single main-document count is added.
                if (reportRow.Counts == null) {
                    reportRow.Counts = new List<CountByDocument>();
                }
                reportRow.Counts.Add( new CountByDocument(){
                    Count = resultItem.AllChildrenCount,
                    DocumentId = 0,
                });
                reportItems.Add(reportRow);
            }
            request.ReportRows = reportItems;
            // The tile's report prefix selects how the server renders the report.
            request.ReportTransformOrPrefix = tile.ReportPrefix;
            request.Header = new ReportDataHeader() {
                ReportDocuments = new List<ReportDocument>(){
                    new ReportDocument(){
                        DocumentId = documentId,
                        DocumentName = documentName,
                    }
                },
                UserName = userName,
                PrintedDateTime = DateTime.Now.ToString("F"),
            };
            // relatedDocumentsNames must not be null; an empty list leaves only the main document
            // in the header.
            if (relatedDocumentsNames.Count > 0) {
                for (int i = 0; i < relatedDocumentsNames.Count; ++i) {
                    request.Header.ReportDocuments.Add(new ReportDocument() {
                        DocumentId = i + 1,
                        DocumentName = relatedDocumentsNames[i],
                    });
                }
            }

            return await Analysis.GenerateReport(request);
        }
        #endregion
        #region Utility
        /// <summary>
        /// Analysis operation for a document. Performs the operation asynchronously on the server.
        /// </summary>
        /// <param name="listDocumentsToProcess">documents which will be analyzed</param>
        /// <param name="shouldOffsetsReflectHiddenText">
        /// Whether the character offsets should reflect character counts that
        /// include the characters from hidden text. Specifically, this must
        /// match the parameter given when calling
        /// <see cref="ProcessDocument(string, ETrackChangesView, bool)"/>.
        /// </param>
        /// <param name="trackChangesView">how the document is exported, revisions|deletions|none</param>
        /// <returns>server Response object containing the client-side relevant information from the processed document</returns>
        protected async Task<AnalysisResponse> PerformAnalysis(List<DocumentXml> listDocumentsToProcess, bool shouldOffsetsReflectHiddenText, ETrackChangesView trackChangesView) {
            // Fixed defaults: word-processing product, this assembly's version, no hidden tiles,
            // the server's limited result set, no custom categories and English analysis language.
            return await PerformAnalysis(
                listDocumentsToProcess,
                EProductType.Wordengine,
                shouldOffsetsReflectHiddenText,
                trackChangesView,
                AssemblyHelper.Version(),
                ClientVersion,
                new List<string>(),
                AnalysisResultSet.Limit,
                null,
                "EN");
        }
        /// <summary>
        /// Analyze XML with created XML request. AnalysisResultSet.All gives no results set limit
        /// and AnalysisResultSet.Limit is the default/standard response treatment from the server.
        /// </summary>
        /// <param name="documentXmlList">XMLs from OPC or returned from Migration</param>
        /// <param name="product">The product type being analyzed.</param>
        /// <param name="showHiddenText">should hidden text be included but marked as hidden</param>
        /// <param name="trackChangesView">how the document is exported, revisions|deletions|none</param>
        /// <param name="appVersion">client facing instance identification</param>
        /// <param name="internalClientVersion">client code version for detecting client and server version mismatches</param>
        /// <param name="hiddenTileIds">list of tiles that should be omitted (omitted before processing)</param>
        /// <param name="resultSet">number of items to return within each tiles [all or # of] - always sorted by severity</param>
        /// <param name="categoryInfo">custom category information</param>
        /// <param name="analysisLanguage">language used for the analysis</param>
        protected async Task<AnalysisResponse> PerformAnalysis(
            List<DocumentXml> documentXmlList,
            EProductType product,
            bool showHiddenText,
            ETrackChangesView trackChangesView,
            string appVersion,
            string internalClientVersion,
            List<string> hiddenTileIds,
            AnalysisResultSet resultSet,
            List<WordCategoryInfo> categoryInfo,
            string analysisLanguage) {
            // hiddenTileIds is copied with ToList, so the caller's list is never shared with the
            // request; a null list would throw here.
            var request = new AnalysisRequest {
                DocumentsXml = documentXmlList,
                ProductKey = _configuration.ProductKey,
                Product = product,
                HiddenText = showHiddenText,
                ShowFieldCodes = false, //Not ideal as an API
                TrackChangesView = trackChangesView,
                ApplicationVersion = appVersion,
                InternalClientVersion = internalClientVersion,
                ExcludedTileIds = hiddenTileIds.ToList(),
                ResultSet = resultSet,
                WordCategories = categoryInfo,
                AnalysisLanguage = analysisLanguage
            };

            return await Analysis.RequestAnalysisBase<AnalysisResponse, AnalysisRequest>(request);
        }
        #endregion
    }
}
