/*
 * Serves the analysis service's web operations: document analysis, per-user settings and
 * dictionary upkeep, settings upgrade, import and export, report generation, and maintenance
 * hooks. The constructor picks a data store from configuration once, and every call on the
 * instance uses it. Operations tied to a user build a UserData from request headers through
 * GetUser, and most of them set the thread culture from Accept-Language through
 * SetReqestedCulture. PostXml checks the product key, wraps the work in coordinator start and end
 * messages, picks a tile configuration from the product type, and passes a tokenize-and-analyze
 * request to the engine. Settings operations report failures as HTTP 400 with the exception
 * message as the status description.
 */
using Symenex.Coordinator.Client;
using Symenex.Coordinator.Client.CoordinatorService;
using Symenex.DocumentAnalysis.AnalysisEngine.Properties;
using Symenex.DocumentAnalysis.AnalysisService;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Common.Reports;
using Symenex.DocumentAnalysis.Core.WarmUp;
using Symenex.DocumentAnalysis.DataLayer.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Implementations;
using Symenex.DocumentAnalysis.DataLayer.Interfaces;
using Symenex.Licensing;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Symenex.DocumentAnalysis.AnalysisEngine
{
    public class AnalysisServiceWebFlavor : IAnalysisServiceWebFlavor
    {
        /// <summary>
        /// Used as the source label on the error messages that PostXml adds to failed responses.
        /// </summary>
        private const string ErrorSource = "off-line server";

        /// <summary>
        /// Chosen once in the constructor and used by every data operation for the life of the
        /// instance.
        /// </summary>
        private IDataStore DataContext { get; set; }
        /// <summary>
        /// Replaced on each PostXml call; the display info and LiveLink wait time added to that
        /// call's response are read from the instance built in that same call.
        /// </summary>
        private TilesConfig TileContext { get; set; }
        /// <summary>
        /// Read once from configuration and handed to every TilesConfig that PostXml builds.
        /// </summary>
        private string GraphicsPath { get; set; }

        /// <summary>
        /// Only the exact value "SQL" selects the Entity Framework store. Any other value,
        /// including a missing setting (a null switch value goes to default), selects SQLite at the
        /// path in the SQLiteStore setting.
        /// </summary>
        public AnalysisServiceWebFlavor()
        {
            string dataStoreSource = ConfigurationManager.AppSettings["DataContextSource"];
            switch (dataStoreSource)
            {
                case "SQL":
                    DataContext = new Symenex.DocumentAnalysis.DataLayer.Implementations.EntityFramework();
                    break;
                case "SQLite":
                default:
                    string sqLiteStorePath = ConfigurationManager.AppSettings["SQLiteStore"];
                    // For example, a configured "%ProgramData%\store.db" becomes the full folder
                    // path of that machine before the SQLite store opens it.
                    sqLiteStorePath = Environment.ExpandEnvironmentVariables(sqLiteStorePath); // Expand environment variables
                    DataContext = new Symenex.DocumentAnalysis.DataLayer.Implementations.SQLite(sqLiteStorePath);
                    break;
            }

            GraphicsPath = ConfigurationManager.AppSettings["GraphicsPath"];
        }

        /// <summary>
        /// Method for external applications.
        /// </summary>
        /// <param name="analysisRequest">Request holding the documents to process</param>
        /// <returns>Analysis result</returns>
        public TokenizeAndAnalyzeResponse PostXml(AnalysisRequest analysisRequest)
        {
            // Outside a WCF web call there is no response to build, so the caller gets null
            // instead of an error response.
            if (WebOperationContext.Current == null)
            {
                return null;
            }

            // The key is checked before the try, so a rejected key returns an error response
            // without sending any coordinator message.
            if (!ValidateKey(analysisRequest.ProductKey))
            {
                TokenizeAndAnalyzeResponse response = new TokenizeAndAnalyzeResponse { IsSuccess = false };
                response.AddMessage(ErrorSource, Severity.ERROR, Symenex.DocumentAnalysis.AnalysisEngine.Properties.Resources.ExceptionInvalidProductKey);
                return response;
            }

            // Everything from the start message on is inside the try. Every path past the key
            // check therefore ends with the AnalysisEnd message in finally, and any exception,
            // even one from the start message, becomes an unsuccessful response.
            try
            {
                // Tell the coordinator that analysis has started
                SendCoordinatorMessage("AnalysisStart");
                OperationContext operationContext = OperationContext.Current;
                UserData user = GetUser(operationContext);
                // This must run before the request below is built, because LanguageRequested reads
                // CurrentUICulture, which this call sets from Accept-Language.
                SetReqestedCulture(operationContext);

                // A product named in the request wins. The product key is decoded only when the
                // request names None and a key is present.
                EProductType productType = analysisRequest.Product;
                if (productType == EProductType.None && analysisRequest.ProductKey != null)
                {
                    SymenexProductKey productKey = new SymenexProductKey(analysisRequest.ProductKey);
                    productType = SymenexProductToEProductType(productKey.Product);
                }

                string tilesConfiguration;
                // For example, LitigationCompanion selects "LITIGATION". ContractCompanion and an
                // unresolved None both fall to default and select "CONTRACTS".
                switch (productType)
                {
                    case EProductType.AbbrCompanion:
                        tilesConfiguration = "ABBREVIATIONS";
                        break;
                    case EProductType.ContractCompanionSimple:
                        tilesConfiguration = "CONTRACTS_SIMPLE";
                        break;
                    case EProductType.LitigationCompanion:
                        tilesConfiguration = "LITIGATION";
                        break;
                    default:
                        tilesConfiguration = "CONTRACTS";
                        break;
                }

                TileContext = new TilesConfig(DataContext, GraphicsPath, tilesConfiguration);

                List<MicroEngineTile> tiles = TileContext.GetThinTiles();
                // For a Dashboard result set, only tiles marked visible on the dashboard are sent
                // to the engine.
                if (analysisRequest.ResultSet == AnalysisResultSet.Dashboard)
                {
                    tiles = tiles.Where(t => t.VisibleOnDashboard).ToList();
                }

                // Excluded tiles stay in the list but are flagged: a tile whose TileAbbreviation
                // appears in ExcludedTileIds gets IncludesData false, and all others get true.
                // With no exclusion list, the flags keep the values GetThinTiles gave them.
                if (analysisRequest.ExcludedTileIds != null)
                {
                    foreach (MicroEngineTile tile in tiles)
                    {
                        tile.IncludesData = !analysisRequest.ExcludedTileIds.Contains(tile.TileAbbreviation);
                    }
                }

                List<DocumentXml> documentsXml;
                // With no XML documents supplied, the plain DocumentText is wrapped as a single
                // document named "Document.xml".
                if (analysisRequest.DocumentsXml != null && analysisRequest.DocumentsXml.Count != 0)
                {
                    documentsXml = analysisRequest.DocumentsXml;
                }
                else
                {
                    documentsXml = new List<DocumentXml>
                    {
                        new DocumentXml("Document.xml", analysisRequest.DocumentText)
                    };
                }

                TokenizeAndAnalyzeDocumentRequest tokenizeAndAnalyzeDocumentRequest = new TokenizeAndAnalyzeDocumentRequest
                {
                    DocumentsXml = documentsXml,
                    DocumentType = DocumentType.Xml,
                    RequestSource = RequestSource.Addin,
                    HiddenText = analysisRequest.HiddenText,
                    TrackChangesView = analysisRequest.TrackChangesView,
                    ShowFieldCodes = analysisRequest.ShowFieldCodes,
                    AnalysisPreferences = GetUserSettings(DataContext, user),
                    Tiles = tiles,
                    LanguageRequested = CultureInfo.CurrentUICulture.ToString(), // Use CultureInfo.CurrentUICulture
                    ExeMap = TileContext.ExeMap,
                    ClientVersion = analysisRequest.ApplicationVersion,
                    ProductKey = analysisRequest.ProductKey,
                    AnalysisLanguage = analysisRequest.AnalysisLanguage,
                    WordCategoryToAuthorityType = analysisRequest.WordCategoryToAuthorityTypeDictionary
                };

                TokenizeAndAnalyzeResponse tokenizeAndAnalyzeResponse = new DocumentAnalysisService().TokenizeAndAnalyzeDocument(tokenizeAndAnalyzeDocumentRequest);
                // The engine's success flag sits on the inner MicroEngineResponse and is copied up
                // to the outer response. If the inner response is of another type, the cast throws
                // and the catch below turns that into a failed response.
                tokenizeAndAnalyzeResponse.IsSuccess = ((MicroEngineResponse<SequentialTokenPlus>)tokenizeAndAnalyzeResponse.Response).IsSuccess;

                // Add display fields to the tiles
                tokenizeAndAnalyzeResponse.Response.Tiles = TileContext.AddTileDisplayInfo(tokenizeAndAnalyzeResponse.Response.Tiles);

                tokenizeAndAnalyzeResponse.LiveLinkWaitTime = TileContext.LiveLinkWaitTime; // Get LiveLink Wait time so we can pass it to client
                return tokenizeAndAnalyzeResponse;
            }
            catch (Exception e)
            {
                // The exception message becomes the response's error message, so the client gets a
                // failed response instead of a fault.
                TokenizeAndAnalyzeResponse tokenizeAndAnalyzeResponse = new TokenizeAndAnalyzeResponse { IsSuccess = false };
                tokenizeAndAnalyzeResponse.AddMessage(ErrorSource, Severity.ERROR, e.Message);
                return tokenizeAndAnalyzeResponse;
            }
            finally
            {
                // tell the coordinator that analysis is complete
                SendCoordinatorMessage("AnalysisEnd");
            }
        }

        /// <summary>
        /// Map Licensing's SymenexProduct to Core's EProductType.
        /// </summary>
        /// <param name="product">The SymenexProduct to map.</param>
        /// <returns>The corresponding EProductType.</returns>
        private EProductType SymenexProductToEProductType(SymenexProduct product)
        {
            // Products not listed below stay None; PostXml then selects the "CONTRACTS" tile
            // configuration for them.
            EProductType returnValue = EProductType.None;
            switch (product)
            {
                case SymenexProduct.Abbreviations_Client:
                case SymenexProduct.Abbreviations_Server:
                case SymenexProduct.Abbreviations_Endpoint:
                    returnValue = EProductType.AbbrCompanion;
                    break;
                case SymenexProduct.Contracts:
                    returnValue = EProductType.ContractCompanion;
                    break;
                case SymenexProduct.ContractsSimple:
                    returnValue = EProductType.ContractCompanionSimple;
                    break;
                case SymenexProduct.Litigation:
                    returnValue = EProductType.LitigationCompanion;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Instantiate & send a command to coordinator.
        /// </summary>
        /// <param name="stringCommandName">The command to send</param>
        private static void SendCoordinatorMessage(string stringCommandName)
        {
            // Each message is addressed to the analysis service application as a
            // message-coordinator operation. The command name is carried as the only entry in
            // Data.
            var data = new CoordinatorData
            {
                TargetApplication = Application.AnalysisService,
                TargetOperation = Operation.MessageCoordinatorApplication
            };

            // Data may not be created by the constructor, so a list is made here before the
            // command is added.
            if (data.Data == null)
            {
                data.Data = new List<string>();
            }

            data.Data.Add(stringCommandName);

            // A new client is created for each message and its communication is closed right after
            // sending, so no connection is kept between the start and end messages.
            var coordinatorClient = new CoordinatorClient();
            coordinatorClient.SendCoordinatorEvent(ref data);
            coordinatorClient.CloseCommunication();
        }

        public SettingsResponse GetSettings()
        {
            // The empty response is returned as-is outside a web call. On failure, whatever fields
            // were filled before the exception are returned along with the 400 status.
            var settingResponse = new SettingsResponse();
            if (WebOperationContext.Current == null)
            {
                return settingResponse;
            }

            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                settingResponse.DefinedTermSettings = DataContext.GetDefinedTermSettings(user);
                settingResponse.DictionaryEntries = DataContext.GetAllAddendums(user);
                settingResponse.PhraseGroupLists = DataContext.GetPhraseSettings(user);
                // The shaping helper returns the object to send, so its result replaces the raw
                // store values.
                settingResponse = DataShaperHelper.ShapeSettingsForUI(settingResponse);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
            }

            return settingResponse;
        }

        public SettingsResponse GetAddendums()
        {
            var settingResponse = new SettingsResponse();
            if (WebOperationContext.Current == null)
            {
                return settingResponse;
            }

            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                List<DictionarySetting> addendums = DataContext.GetAllAddendums(user);
                // Only the dictionary entries are loaded and shaped; the other settings fields
                // stay empty.
                settingResponse.DictionaryEntries = DataShaperHelper.ShapeDictionarySettingsForUI(addendums);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
            }

            return settingResponse;
        }

        public SettingsResponse GetDefinedTermSettings()
        {
            var settingResponse = new SettingsResponse();
            if (WebOperationContext.Current == null)
            {
                return settingResponse;
            }

            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                // Unlike GetSettings, these values are returned without UI shaping.
                settingResponse.DefinedTermSettings = DataContext.GetDefinedTermSettings(user);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
            }

            return settingResponse;
        }

        public bool AddDefinedTermSettings(List<DefinedTermSetting> definedTermSettings)
        {
            // False stands for both "not in a web call" and "insert failed"; the 400 status is
            // what tells a failure apart inside a web call.
            if (WebOperationContext.Current == null)
            {
                return false;
            }

            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                return DataContext.InsertDefinedTermSettings(user, definedTermSettings);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
                return false;
            }
        }

        public int AddToDictionary(DictionaryRequest request)
        {
            // -1 is the failure value both outside a web call and on an exception; otherwise the
            // store's insert result is returned.
            if (WebOperationContext.Current == null)
            {
                return -1;
            }

            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                // The request is converted to its stored form before the insert.
                request = DataShaperHelper.ShapeDictionarySettingsForDb(request);
                return DataContext.InsertAddendum(user, request);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
                return -1;
            }
        }

        public bool RemoveFromDictionary(DictionaryRequest request)
        {
            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                // The request is shaped with the same helper AddToDictionary uses before
                // inserting, so the delete receives it in the same form.
                request = DataShaperHelper.ShapeDictionarySettingsForDb(request);
                return DataContext.DeleteAddendum(user, request);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
                return false;
            }
        }

        public void UpgradeSettings(Stream stream)
        {
            if (WebOperationContext.Current == null)
            {
                return;
            }

            UserData user = GetUser(OperationContext.Current);

            try
            {
                // The incoming Content-Type carries the multipart boundary, and ParseFile needs it
                // to split the body.
                Task<Stream> fileTask = ParseFile(stream, WebOperationContext.Current.IncomingRequest.ContentType);
                // Wait blocks this call until the upload is read; an exception from parsing
                // reaches the catch below.
                fileTask.Wait();
                // ParseFile returns the Stream.Null instance when no part carries a file name, so
                // this reference check means "no file uploaded".
                if (fileTask.Result == Stream.Null)
                {
                    AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, Resources.SettingsUpgradeUploadFileNotIncluded);
                    return;
                }

                SettingsHelper.Upgrade(fileTask.Result, DataContext, user, null);
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.OK, Resources.SettingsUpgradeSuccess);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
            }
        }

        public void ImportSettings(Stream stream)
        {
            if (WebOperationContext.Current == null)
            {
                return;
            }

            UserData user = GetUser(OperationContext.Current);

            try
            {
                // Same upload handling as UpgradeSettings, but the file is passed to Import and
                // the messages differ.
                Task<Stream> fileTask = ParseFile(stream, WebOperationContext.Current.IncomingRequest.ContentType);
                fileTask.Wait();
                if (fileTask.Result == Stream.Null)
                {
                    AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, Resources.SettingsUpdateUploadFileNotIncluded);
                    return;
                }

                SettingsHelper.Import(fileTask.Result, DataContext, user, null);
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.OK, Resources.SettingsUpdateSuccess);
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
            }
        }

        public string ExportSettings()
        {
            // Outside a web call nothing is set on the HTTP response, because AddHttpStatusCode
            // returns early when there is no web context.
            if (OperationContext.Current == null)
            {
                return string.Empty;
            }

            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);

            try
            {
                string settings = SettingsHelper.ExportAsString(DataContext, user);
                // No exported data is reported as 400, but the caller still gets a string: null is
                // turned into the empty string.
                if (string.IsNullOrEmpty(settings))
                {
                    AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, Resources.SettingsExportNoData);
                    return settings ?? string.Empty;
                }

                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.OK, Resources.SettingsExportOk);
                return settings;
            }
            catch (Exception e)
            {
                AddHttpStatusCode(WebOperationContext.Current, HttpStatusCode.BadRequest, e.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gathers four per-user setting groups from the store, including the master lists that
        /// GetSettings does not load, and shapes them into the preferences sent with an analysis
        /// request.
        /// </summary>
        private RequestSettings GetUserSettings(IDataStore dataContext, UserData userId)
        {
            return DataShaperHelper.ShapeSettingsForRequest(new SettingsResponse
            {
                DefinedTermSettings = dataContext.GetDefinedTermSettings(userId),
                DictionaryEntries = dataContext.GetAllAddendums(userId),
                MasterLists = dataContext.GetMasterList(userId),
                PhraseGroupLists = dataContext.GetPhraseSettings(userId)
            });
        }

        /// <summary>
        /// Takes the user id from the UserId header and the subscription id from the ProductKey
        /// header of the HTTP request. Header names are matched by exact string equality.
        /// </summary>
        private static UserData GetUser(OperationContext context)
        {
            UserData user = new UserData();
            if (context != null)
            {
                foreach (KeyValuePair<string, object> property in context.IncomingMessageProperties)
                {
                    // Only the message property keyed "httpRequest" holds the HTTP headers; all
                    // other properties are skipped.
                    if (property.Key != "httpRequest")
                    {
                        continue;
                    }

                    HttpRequestMessageProperty httpRequest = property.Value as HttpRequestMessageProperty;
                    if (httpRequest == null)
                    {
                        // If that property is not an HTTP request property, the search stops and
                        // the user keeps the defaults below.
                        break;
                    }

                    foreach (object header in httpRequest.Headers)
                    {
                        string headerName = header.ToString();
                        if (headerName == "UserId")
                        {
                            user.Id = httpRequest.Headers[headerName];
                        }
                        else if (headerName == "ProductKey")
                        {
                            user.SubscriptionId = httpRequest.Headers[headerName];
                        }
                    }
                }
            }

            // Without a UserId header, the id falls back to the account running the service; user
            // "svc" in domain "CORP" gives "svc|CORP|".
            if (string.IsNullOrEmpty(user.Id))
            {
                user.Id = Environment.UserName + "|" + Environment.UserDomainName + "|";
            }

            return user;
        }

        /// <summary>
        /// Reads a multipart body in memory and returns the content of the first part whose
        /// Content-Disposition names a file. Form fields without a file name are skipped.
        /// </summary>
        public static async Task<Stream> ParseFile(Stream data, string contentType)
        {
            StreamContent streamContent = new StreamContent(data);
            // Without the boundary parameter in this header, the multipart reader cannot find the
            // part separators.
            streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            MultipartMemoryStreamProvider provider = await streamContent.ReadAsMultipartAsync();
            foreach (HttpContent content in provider.Contents)
            {
                if (!string.IsNullOrWhiteSpace(content.Headers.ContentDisposition.FileName))
                {
                    return await content.ReadAsStreamAsync();
                }
            }

            // Stream.Null serves as the "no file part" signal that callers compare against.
            return Stream.Null;
        }

        /// <summary>
        /// Sets the thread's culture and UI culture from the first Accept-Language entry that .NET
        /// recognizes as a culture name. With no usable entry, the thread keeps its current
        /// culture.
        /// </summary>
        private static void SetReqestedCulture(OperationContext context)
        {
            if (context == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> property in context.IncomingMessageProperties)
            {
                if (property.Key != "httpRequest")
                {
                    continue;
                }

                HttpRequestMessageProperty httpRequest = property.Value as HttpRequestMessageProperty;
                if (httpRequest == null)
                {
                    return;
                }

                foreach (object header in httpRequest.Headers)
                {
                    if (header.ToString() != "Accept-Language")
                    {
                        continue;
                    }

                    // The header is split on commas only. For "fr-FR,en", "fr-FR" is tried first;
                    // if it succeeds, both cultures become French (France) and the method returns.
                    string[] languages = httpRequest.Headers[header.ToString()].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string language in languages)
                    {
                        // An entry CultureInfo does not accept throws and is skipped, and the next
                        // entry is tried.
                        try
                        {
                            Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                            return;
                        }
                        catch
                        {
                        }
                    }

                    // Only the first Accept-Language header is considered, whether or not one of
                    // its entries gave a culture.
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the HTTP status code and reason phrase of the current reply. It does nothing
        /// outside a web call, which lets callers use it without their own check.
        /// </summary>
        private static void AddHttpStatusCode(WebOperationContext webOperationContext, HttpStatusCode httpStatusCode, string httpStatusDescription)
        {
            if (webOperationContext == null)
            {
                return;
            }

            OutgoingWebResponseContext outgoingResponse = webOperationContext.OutgoingResponse;
            // For example, the message "Bad key\r\nTry again" is sent as the reason phrase "Bad
            // key Try again".
            outgoingResponse.StatusCode = httpStatusCode;
            // The reason phrase is one line of the HTTP answer; an exception's message may have several.
            outgoingResponse.StatusDescription = string.Join(" ", httpStatusDescription.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public byte[] GenerateReport(ReportData reportData)
        {
            // The culture is set before generating, so culture-dependent formatting in the report
            // follows the caller's Accept-Language.
            SetReqestedCulture(OperationContext.Current);
            return Generator.GenerateOpcFromReportData(reportData, null);
        }

        public Pulse GetPulse()
        {
            OperationContext operationContext = OperationContext.Current;
            UserData user = GetUser(operationContext);
            SetReqestedCulture(operationContext);
            // The timestamp is local server time, and the user is the header id or the service
            // account fallback from GetUser.
            return new Pulse { TimeStump = DateTime.Now, User = user.Id };
        }

        public void WarmUp()
        {
            // Delegates entirely to the warm-up routine; no user, culture or store is involved.
            WithDocument.Go();
        }

        public void ClearSharedDictionaries()
        {
            // Clears the shared dictionaries for the whole process, not only for the calling user.
            MicroDictionaries.ClearSharedDictionaries();
        }

        /// <summary>
        /// Scans the loaded assemblies for types with a public parameterless ResetTextTriggers
        /// method and calls it on a new instance of each. Returns one line per type reset, plus
        /// lines prefixed "**** " for types it could not create.
        /// </summary>
        public string ResetTextKeyData()
        {
            StringBuilder report = new StringBuilder();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic assemblies are skipped, as are assemblies whose simple name does not
                // start with "Symenex".
                if (assembly.IsDynamic || !assembly.GetName().Name.StartsWith("Symenex"))
                {
                    continue;
                }

                foreach (Type type in assembly.GetTypes())
                {
                    // Abstract types, including interfaces and static classes, cannot be
                    // instantiated here and are skipped.
                    if (type.IsAbstract)
                    {
                        continue;
                    }

                    // GetMethods returns public methods only, so a private or protected
                    // ResetTextTriggers is not found.
                    MethodInfo resetMethod = type.GetMethods().FirstOrDefault(method =>
                        !method.IsAbstract && method.Name == "ResetTextTriggers" && method.GetParameters().Length == 0);
                    if (resetMethod == null)
                    {
                        continue;
                    }

                    ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
                    // A type with public constructors, none of them parameterless, cannot be built
                    // by Activator, so it is listed with the "**** " marker and left alone.
                    if (constructors.Length != 0 && !constructors.Any(constructor => constructor.GetParameters().Length == 0))
                    {
                        report.Append("**** ");
                        report.Append(type.FullName);
                        report.Append(Environment.NewLine);
                        continue;
                    }

                    // A fresh instance is created for each call, so the reset works only through
                    // state shared beyond this instance.
                    object instance = Activator.CreateInstance(type);
                    resetMethod.Invoke(instance, new object[0]);
                    report.Append(type.FullName);
                    report.Append(Environment.NewLine);
                }
            }

            return report.ToString();
        }

        /// <summary>
        /// A key passes only if it is valid for DocumentAnalysis and the product it encodes is
        /// Contracts, Abbreviations_Endpoint or Abbreviations_Client. Valid keys for other products
        /// are rejected here.
        /// </summary>
        private bool ValidateKey(string clientProductKey)
        {
            bool isValid = SymenexProductKey.IsValidKey(clientProductKey, SymenexProduct.DocumentAnalysis);
            if (isValid)
            {
                SymenexProductKey productKey = new SymenexProductKey(clientProductKey);
                if (productKey.Product != SymenexProduct.Contracts
                    && productKey.Product != SymenexProduct.Abbreviations_Endpoint
                    && productKey.Product != SymenexProduct.Abbreviations_Client)
                {
                    isValid = false;
                }
            }

            return isValid;
        }
    }
}
