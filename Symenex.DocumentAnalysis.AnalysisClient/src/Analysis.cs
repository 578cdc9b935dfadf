/*
 * Wraps the document analysis service's HTTP API. Each request builds a fresh HttpClient around
 * the handler from GetAuthorization and stamps it with the shared headers from AddRequestHeaders.
 * It then sends JSON (gzip-compressed when ServerData.UseCompression is set), or a multipart file
 * upload, to a path appended to ServerData.ServerBaseAddress, and turns the reply into a typed
 * result. Replies with 401 or 403 become NotAuthorizedException, and other non-success codes
 * become ApiException built from the server's error JSON. A body that fails to parse becomes
 * ResponseDeserializationException, unless it contains "Log In", which is treated as not
 * authorized. The analysis call takes extra steps to hold memory down: it clears the request's
 * document fields, forces a compacting collection, and deserializes from a buffered stream through
 * a converter that interns repeated strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.AnalysisClient.Exceptions;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.Core.Common.Reports;
using Newtonsoft.Json;
using System.IO;
using System.Runtime;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace Symenex.DocumentAnalysis.AnalysisClient
{
    /// <summary>
    /// Keeps no connection between calls; its only state is ServerData, the authorization delegate
    /// and the requested language, all read afresh on every request, so replacing ServerData or
    /// GetAuthorization takes effect on the next call.
    /// </summary>
    public class Analysis : IAnalysis
    {

        #region Fields

        private const string AcceptLanguage = "Accept-Language";
        /// <summary>
        /// Format for the Accept-Language value: the requested culture first, then English; a
        /// requested "de-DE" gives "de-DE,en".
        /// </summary>
        private const string AcceptLanguageString = "{0},en";

        /// <summary>
        /// Custom header names sent on every request; UserId's value comes from GetDomainUserId,
        /// the other two from ServerData.
        /// </summary>
        private const string UserId = "UserId";
        private const string CustomerId = "CustomerId";
        private const string ProductKey = "ProductKey";

        // Routing paths for the Document Analysis Service
        private const string PostAddToDictionaryPath                = "/api/Settings/AddToDictionary";
        private const string PostRemoveFromDictionaryPath           = "/api/Settings/RemoveFromDictionary";
        /// <summary>
        /// The only endpoint used for analysis; every other path here is a settings or report call.
        /// </summary>
        private const string PostXmlPath                            = "/api/Tokenize/PostXml";
        private const string PostAddDefinedTermSettingsPath         = "/api/Settings/AddDefinedTermSettings";
        private const string GetSettingsPath                        = "/api/Settings/GetSettings";
        private const string GetDefinedTermSettingsPath             = "/api/Settings/GetDefinedTermSettings";
        private const string GetAddendumsPath                       = "/api/Settings/GetAddendums";
        private const string GetExportSettings                      = "/api/Settings/ExportSettings";
        private const string PostImportSettings                     = "/api/Settings/ImportSettings";
        private const string PostUpgradeSettings                    = "/api/Settings/UpgradeSettings";
        private const string PostGenerateReport                     = "/api/Reports/GenerateReport";

        /// <summary>
        /// Resolved at request time rather than here, so a null or empty value picks up whatever
        /// CurrentUICulture is when each request is built.
        /// </summary>
        private readonly string _languageRequested;

        #endregion

        /// <param name="languageRequested">Sets the language requested of the server in Accept-Language header. If null or string.empty is passed it will use the CurrentUICulture.ToString()</param>
        public Analysis(IServerData configuration, DelegateGetAuthorization delegateGetAuthorization, string languageRequested)
        {
            // Nothing is validated; a null configuration or delegate only surfaces when the first
            // request dereferences it.
            ServerData = configuration;
            GetAuthorization = delegateGetAuthorization;
            _languageRequested = languageRequested;
        }
        
        public IServerData ServerData { get; set; }

        /// <summary>
        /// Invoked once per request to supply the HttpClient's handler; that handler is disposed
        /// together with the client when the call ends.
        /// </summary>
        public DelegateGetAuthorization GetAuthorization { get; set; }

        /// <summary>
        /// 
        /// Make a request for analysis from the server
        /// 
        /// </summary>
        public async Task<TResult> RequestAnalysis<TResult, TParameter>(TParameter analysisRequest) where TResult : AnalysisResponse where TParameter : AnalysisRequest
        {
            // Differs from RequestAnalysisBase only by requiring TResult to be an
            // AnalysisResponse, which carries the Response payload.
            return await RequestAnalysisBase<TResult, TParameter>(analysisRequest);
        }

        /// <summary>
        /// 
        /// Make a request for analysis from the server
        /// 
        /// </summary>
        public async Task<TResult> RequestAnalysisBase<TResult, TParameter>(TParameter analysisRequest) where TResult : AnalysisResponseBase where TParameter : AnalysisRequest
        {
            // The client and its handler live only for this one call and are disposed on every
            // exit path, including thrown exceptions.
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);

                // The whole request, document text included, becomes one string here, so peak
                // memory holds both the object and its JSON.
                string jsonString = JsonConvert.SerializeObject(analysisRequest);
                // In the uncompressed path this returns once headers arrive; the body is still
                // unread and is buffered further down.
                var response = await PostWithAContentRequest(client, jsonString, ServerData.UseCompression, PostXmlPath);

                TResult analysisResponse;
                // Maps any JsonException escaping this block to ResponseDeserializationException;
                // NotAuthorizedException and ApiException pass straight through.
                try
                {
                    // This changes the caller's request object: after the call its DocumentText
                    // and DocumentsXml are null, so it cannot be resent unchanged.
                    analysisRequest.DocumentText = null;
                    analysisRequest.DocumentsXml = null;
                    // Dropping the local references leaves the request strings unreachable, so the
                    // collections below can reclaim them.
                    analysisRequest = null;
                    jsonString = null;

                    // Compacts the Large Object Heap at the next full garbage collection
                    GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                    // With CompactOnce set, the next blocking full collection also compacts the
                    // large object heap. Waiting for finalizers and collecting again reclaims
                    // objects that only became free once their finalizers ran.
                    GC.Collect(2);
                    GC.WaitForPendingFinalizers();
                    GC.Collect(2);
                    GC.WaitForPendingFinalizers();
                    GC.Collect(2);

                    // Fails fast on a bad status before the body is buffered; the async overload
                    // reads the error text itself because nothing has read the body yet.
                    await ProcessResponseMessageExceptions(response);

                    // Code to directly deserialize Stream\Reader object to close out RAM as fast as possible and let GC do its
                    // memory things. Deserializing with several hundred mg request content takes out quite a bit of RAM for 
                    // the Object, (even if discarded) we need to be able to allow it to be garbage collected and reconciled.
                    // Deserilization of the response alone can take 500mb of RAM at about 100 pages, this will run out of memory and 
                    // destabilize a 32bit process.

                    using (MemoryStream httpResponseBytes = await response.ContentBuffered())
                    {
                        // Deserialization has to start at the first byte of the buffered body.
                        httpResponseBytes.Position = 0;
                        using (StreamReader sr = new StreamReader(httpResponseBytes))
                        using (JsonTextReader reader = new JsonTextReader(sr))
                        {
                            // One table for this deserialization: each string value equal to an
                            // earlier one is replaced by the earlier instance, so repeated token
                            // text is held once.
                            NameTable nameTable = new NameTable();
                            // The converter applies only to string targets; all other members
                            // deserialize normally.
                            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = new JsonConverter[] { new JsonNameTableConverter(nameTable) } });
                            try
                            {
                                analysisResponse = serializer.Deserialize<TResult>(reader);
                            }
                            catch (JsonException jsone)
                            {
                                // Can happen if the server version is behind the client version and doesn't return 500 or other 
                                // status code.

                                if (httpResponseBytes.Position > 1000)
                                {
                                    // Position counts the bytes the reader has already pulled from
                                    // the buffer; once that is past 1000, the body is not
                                    // rescanned for a login page and the parse error is reported
                                    // as is.
                                    throw new ResponseDeserializationException(jsone);
                                }

                                // Rewinds so the scan below looks at the start of the body, not
                                // where parsing stopped.
                                httpResponseBytes.Position = 0;
                                using (StreamReader srStringException = new StreamReader(httpResponseBytes))
                                {
                                    // Reads at most 1000 characters; slots left unfilled on a
                                    // shorter body stay '\0', which does not affect the Contains
                                    // check.
                                    char[] buff = new char[1000];
                                    srStringException.ReadBlock(buff, 0, 1000);
                                    string stringResult = new string (buff);

                                    // An HTML login page served in place of JSON means the session
                                    // is not authorized.
                                    if (stringResult.Contains("Log In"))
                                    {
                                        throw new NotAuthorizedException();
                                    }
                                }
                                throw new ResponseDeserializationException(jsone);
                            }
                        }
                    }
                }
                catch (JsonException e)
                {
                    // Catches JsonExceptions raised outside the inner try; the exceptions the
                    // inner catch throws are not JsonException, so they are not wrapped twice.
                    throw new ResponseDeserializationException(e);
                }

                // A 2xx reply can still report failure in its body; the server's messages travel
                // with the exception.
                if (! analysisResponse.IsSuccess)
                {
                    throw new BadResponseException(analysisResponse.Messages);
                }

                return analysisResponse;
            }
        }

        /// <summary>
        /// Get the Settings for this user. This will return the addendum analysis and conceptual
        /// analysis words and/or phrases that this user wants to have recognized by the system.
        /// </summary>
        public async Task<TResult> GetSettings<TResult>() where TResult : SettingsResponse
        {
            // GetSettings, GetAddendums and GetDefinedTermSettings share one GET routine and
            // differ only in path; the caller picks the concrete result type.
            return await GetSettingsResponse<TResult>(GetSettingsPath);
        }

        /// <summary>
        /// Get the Addendums for this user. This will return the addendum analysis words and/or 
        /// phrases that this user wants to have recognized by the system.
        /// </summary>
        public async Task<TResult> GetAddendums<TResult>() where TResult : SettingsResponse
        {
            return await GetSettingsResponse<TResult>(GetAddendumsPath);
        }

        /// <summary>
        /// Get the DefinedTerms settings for this user. This will return the settings for words and/or 
        /// phrases that this user wants to have for the defined terms analysis. (E.g. Articles, conditions,
        /// party designations.)
        /// </summary>
        public async Task<TResult> GetDefinedTermSettings<TResult>() where TResult : SettingsResponse
        {
            return await GetSettingsResponse<TResult>(GetDefinedTermSettingsPath);
        }

        /// <summary>
        /// Add a Defined term settings to the system
        /// 
        /// Throws NotAuthorizedException if not logged in
        /// </summary>
        public async Task<bool> AddDefinedTermSettings<TParameter>(List<TParameter> definedTermSettings) where TParameter : DefinedTermSetting
        {
            // Follows the same client setup as the other calls but, unlike the dictionary posts,
            // honours ServerData.UseCompression through PostWithAContentRequest.
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);
                // The whole list goes as one JSON array in a single POST.
                var response = await PostWithAContentRequest(client, JsonConvert.SerializeObject(definedTermSettings), ServerData.UseCompression, PostAddDefinedTermSettingsPath);
                // The body is read in full before any status check so error handling can use its
                // text.
                string stringResult = await response.Content.ReadAsStringAsync();

                // The synchronous overload is used because the body is already a string; it throws
                // before parsing on 401, 403 or any other non-success code.
                ProcessResponseMessageExceptions(response, stringResult);

                bool returnValue;

                try
                {
                    // Temp fix for api bug check for empty stings as null 
                    if (String.IsNullOrEmpty(stringResult))
                    {
                        // An empty body is replaced by "1" so it does not reach the deserializer
                        // as empty input.
                        stringResult = "1";
                    }

                    returnValue = JsonConvert.DeserializeObject<bool>(stringResult);
                }
                catch (JsonException e)
                {
                    // A body that is not JSON but contains "Log In" is a login page, so it maps to
                    // NotAuthorizedException rather than a parse error.
                    if (stringResult != null && stringResult.Contains("Log In"))
                    {
                        throw new NotAuthorizedException();
                    }
                    throw new ResponseDeserializationException(e);
                }

                return returnValue;
            }
        }


        /// <summary>
        /// Add the term to the analysis dictionary.
        /// 
        /// Or update it if the term already exists.
        /// 
        /// Upon success the wordIndex object containing the key used in the dictionary
        /// will be returned by this call.
        /// 
        /// Else -1 will be returned.
        /// 
        /// Throws NotAuthorizedException if not logged in
        /// </summary>
        public async Task<int> AddToDictionary<TParameter>(TParameter request) where TParameter : DictionaryRequest
        {
            // Whatever integer the server returns in the body is passed back unchanged; a body
            // such as "42" yields 42.
            return await PostRequest_Type_Int(request, PostAddToDictionaryPath);
        }

        /// <summary>
        /// Remove a term from the analysis dictionary.
        /// 
        /// Upon success true will be returned.
        /// Else false.
        /// 
        /// Throws NotAuthorizedException if not logged in
        /// </summary>
        public async Task<bool> RemoveFromDictionary<TParameter>(TParameter request) where TParameter : DictionaryRequest
        {
            // The boolean comes from the reply body, with an empty body handled as in
            // PostRequest_Type_Bool.
            return await PostRequest_Type_Bool(request, PostRemoveFromDictionaryPath);
        }

        public async Task<bool> ImportSettings(string filePath)
        {
            // A missing file returns false without contacting the server; otherwise the result is
            // true or an exception.
            if (!File.Exists(filePath)) return false;
            return await PostFileRequest_String_Bool(filePath, PostImportSettings);
        }

        public async Task<bool> UpgradeSettings(string filePath)
        {
            if (!File.Exists(filePath)) return false;
            // Same flow as ImportSettings, with only the endpoint path differing.
            return await PostFileRequest_String_Bool(filePath, PostUpgradeSettings);
        }

        public async Task<string> ExportSettings()
        {
            // Returns the reply body as text, unwrapped when the server sends it as a JSON string
            // literal.
            return await Get_String(GetExportSettings);
        }
        
        public async Task<byte[]> GenerateReport(ReportData reportData)
        {
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);
                HttpResponseMessage response = await PostWithAContentRequest(client, JsonConvert.SerializeObject(reportData), ServerData.UseCompression, PostGenerateReport);

                // Checked first so an auth failure never reaches the body-reading path of the
                // general status check.
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }

                // Any other non-success code becomes an ApiException; the body has not been read
                // yet, so the async overload reads it.
                await ProcessResponseMessageExceptions(response);

                // The report arrives as a JSON string, which Json.NET decodes from base64 into the
                // byte array.
                return JsonConvert.DeserializeObject<byte[]>(await response.Content.ReadAsStringAsync());
            }
        }


        # region Private

        /// <summary>
        /// Sends analysis and gets response for analysis request.
        /// </summary>
        /// <param name="client">Client used to send request and recieve response</param>
        /// <param name="jsonData">analysis data from which to perform analysis</param>
        /// <param name="sendCompressed">Indicates whether or not to send as a compressed stream</param>
        /// <param name="apiMethodPath">Path to determine which method on document analysis server to call.</param>
        private async Task<HttpResponseMessage> PostWithAContentRequest(HttpClient client, string jsonData, bool sendCompressed, string apiMethodPath)
        {
            // The body to send is one JSON string. The response comes back with its RequestMessage
            // cleared, and in the uncompressed path its body may still be unread.
            HttpResponseMessage response;

            // The caller passes ServerData.UseCompression, so a single setting switches every
            // content post that goes through here.
            if (sendCompressed)
            {
                // Write request data to a compressed stream
                var requestData = System.Text.Encoding.UTF8.GetBytes(jsonData);
                // The request is gzip-compressed into memory first, so both the UTF-8 bytes and
                // the compressed copy exist until the POST finishes.
                using (MemoryStream ms = new MemoryStream())
                {
                    // leaveOpen is true because disposing the GZipStream is what writes the final
                    // compressed block, and the MemoryStream must still be readable afterwards.
                    using (System.IO.Compression.GZipStream compressedStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true))
                    {
                        // The whole payload is written at once; the GZipStream is disposed when
                        // this block closes, which completes the gzip data in ms.
                        await compressedStream.WriteAsync(requestData, 0, requestData.Length);
                    }
                    // Rewinds so StreamContent sends from the first compressed byte.
                    ms.Position = 0;

                    // Create content that indicates "Content-Encoding = gzip"
                    var gzipContent = new StreamContent(ms);
                    // Declares the gzip encoding so the server decompresses before reading the
                    // JSON.
                    gzipContent.Headers.Add("Content-Encoding", "gzip");
                    gzipContent.Headers.Add("Content-Type", "application/json");

                    // Perform compressed content POST request
                    response = await client.PostAsync(ServerData.ServerBaseAddress + apiMethodPath, gzipContent);
                }
            }
            else
            {
                // Perform non-compressed content POST request
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ServerData.ServerBaseAddress + apiMethodPath);
                // Content type is application/json in UTF-8, the same media type the compressed
                // branch declares.
                request.Content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                // ResponseHeadersRead lets the caller stream the body instead of having it
                // buffered a second time inside HttpClient.
                response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            }

            if (response != null)
            {
                // Detaches the request from the response so the request content is not kept
                // reachable for as long as the response lives.
                response.RequestMessage = null;
            }

            return response;
        }

        /// <summary> 
        /// Posts basic objects both as a type paramater and in the request.
        /// </summary>
        private async Task<int> PostRequest_Type_Int<TParameter>(TParameter request, string dictionaryMethodPath) where TParameter : IDictionaryRequest
        {
            // Dictionary posts are always sent uncompressed and buffered, whatever
            // ServerData.UseCompression says.
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);

                // The request object is posted as a JSON body to the given path.
                HttpResponseMessage response = await client.PostAsync(ServerData.ServerBaseAddress + dictionaryMethodPath, new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json"));
                string stringResult = await response.Content.ReadAsStringAsync();

                // Throws for 401, 403 or any other failure code before the body is parsed; the
                // checks that follow repeat the same conditions.
                ProcessResponseMessageExceptions(response, stringResult);

                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                { 
                    throw new NotAuthorizedException();
                }
                if (!response.IsSuccessStatusCode)
                {
                    ThrowNonSuccessResponseException(stringResult, response);
                }

                int returnValue;

                try
                {
                    // The body must be a bare JSON number; "7" gives 7, while text or an object
                    // falls through to the catch.
                    returnValue = JsonConvert.DeserializeObject<int>(stringResult);
                }
                catch (JsonException e)
                {
                    if (stringResult != null && stringResult.Contains("Log In"))
                    {
                        throw new NotAuthorizedException();
                    }
                    throw new ResponseDeserializationException(e);
                }

                return returnValue;
            }
        }

        /// <summary> 
        /// Posts basic objects both as a type paramater and in the request.
        /// </summary>
        private async Task<bool> PostRequest_Type_Bool<TParameter>(TParameter request, string dictionaryMethodPath) where TParameter : IDictionaryRequest
        {
            // Same flow as PostRequest_Type_Int, except that the reply is parsed as a boolean.
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);

                // The request is posted as uncompressed JSON regardless of
                // ServerData.UseCompression.
                var response = await client.PostAsync(ServerData.ServerBaseAddress + dictionaryMethodPath, new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json"));
                string stringResult = await response.Content.ReadAsStringAsync();

                ProcessResponseMessageExceptions(response, stringResult);

                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                { 
                    throw new NotAuthorizedException();
                }
                if (!response.IsSuccessStatusCode)
                {
                    ThrowNonSuccessResponseException(stringResult, response);
                }

                bool returnValue;

                try
                {
                    // Temp fix for api bug check for empty stings as null 
                    if (String.IsNullOrEmpty(stringResult))
                    {
                        // An empty reply is replaced by "1" before parsing instead of failing as
                        // empty input.
                        stringResult = "1";
                    }

                    // The body is parsed as a JSON boolean, such as "true" or "false".
                    returnValue = JsonConvert.DeserializeObject<bool>(stringResult);
                }
                catch (JsonException e)
                {
                    if (stringResult != null && stringResult.Contains("Log In"))
                    {
                        throw new NotAuthorizedException();
                    }
                    throw new ResponseDeserializationException(e);
                }

                return returnValue;
            }
        }

        /// <summary> 
        /// Posts file object.
        /// </summary>
        private async Task<bool> PostFileRequest_String_Bool(string filePath, string dictionaryMethodPath)
        {
            // Repeats the callers' existence check, so this routine is safe to call directly with
            // a missing path and returns false.
            if (!File.Exists(filePath)) return false;

            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);
                // The multipart boundary is the endpoint path followed by the current local time
                // in invariant format.
                using (var content = new MultipartFormDataContent(dictionaryMethodPath + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                {
                    // The file stays open until the upload completes, because StreamContent reads
                    // from it while PostAsync sends.
                    using (FileStream fileStream = File.OpenRead(filePath))
                    {
                        // The form field is named after the endpoint path, and only the file's own
                        // name is sent, so "C:\data\settings.xml" goes as "settings.xml".
                        content.Add(new StreamContent(fileStream), dictionaryMethodPath, Path.GetFileName(filePath));
                        var response = await client.PostAsync(ServerData.ServerBaseAddress + dictionaryMethodPath, content);
                        string stringResult = await response.Content.ReadAsStringAsync();

                        ProcessResponseMessageExceptions(response, stringResult);

                        if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            throw new NotAuthorizedException();
                        }
                        if (!response.IsSuccessStatusCode)
                        {
                            ThrowNonSuccessResponseException(stringResult, response);
                        }

                        // The reply body itself is never parsed; only a login page is detected
                        // here, and every other successful reply yields true.
                        if (stringResult != null && stringResult.Contains("Log In"))
                        {
                            throw new NotAuthorizedException();
                        }

                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets settings response.
        /// </summary>
        private async Task<TResult> GetSettingsResponse<TResult>(string dictionaryMethodPath) where TResult : ISettingsResponse 
        {
            // Shared GET for the three settings endpoints; the reply JSON is deserialized straight
            // into the caller's TResult.
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);

                // ResponseContentRead buffers the whole body before returning, so reading it as a
                // string below does not wait on the network again.
                var response = await client.GetAsync(ServerData.ServerBaseAddress + dictionaryMethodPath, HttpCompletionOption.ResponseContentRead);
                string stringResult = await response.Content.ReadAsStringAsync();

                ProcessResponseMessageExceptions(response, stringResult);

                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
                if (!response.IsSuccessStatusCode)
                {
                    ThrowNonSuccessResponseException(stringResult, response);
                }

                TResult returnValue;

                try
                {
                    // Json.NET maps the body onto TResult by property name; lists missing from the
                    // JSON stay null.
                    returnValue = JsonConvert.DeserializeObject<TResult>(stringResult);
                }
                catch (JsonException e)
                {
                    if (stringResult != null && stringResult.Contains("Log In"))
                    {
                        throw new NotAuthorizedException();
                    }
                    throw new ResponseDeserializationException(e);
                }

                return returnValue;
            }
        }


        /// <summary>
        /// Gets a string response.
        /// </summary>
        private async Task<string> Get_String(string dictionaryMethodPath)
        {
            // A plain GET that returns text, used for the settings export.
            using (HttpClient client = new HttpClient(GetAuthorization()))
            {
                AddRequestHeaders(client);

                // The whole body is buffered before returning, because it is read as a string just
                // below.
                var response = await client.GetAsync(ServerData.ServerBaseAddress + dictionaryMethodPath, HttpCompletionOption.ResponseContentRead);
                string stringResult = await response.Content.ReadAsStringAsync();

                ProcessResponseMessageExceptions(response, stringResult);

                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
                if (!response.IsSuccessStatusCode)
                {
                    ThrowNonSuccessResponseException(stringResult, response);
                }

                string returnValue;
                try
                {
                    // A body that begins with a quote is a JSON string literal and is unescaped,
                    // so "\"a\\nb\"" becomes a, newline, b; any other body is returned verbatim.
                    returnValue = stringResult.StartsWith("\"") ? JsonConvert.DeserializeObject<string>(stringResult) : stringResult;
                }
                catch (JsonException e)
                {
                    if (stringResult != null && stringResult.Contains("Log In"))
                    {
                        throw new NotAuthorizedException();
                    }
                    throw new ResponseDeserializationException(e);
                }

                return returnValue;
            }
        }


        /// <summary>
        /// Must run before the client's first request, because HttpClient rejects Timeout changes
        /// once a request has started; every caller uses a new client, so the headers are added
        /// once each.
        /// </summary>
        private void AddRequestHeaders(HttpClient client)
        {
            // A fifteen-minute timeout (days, hours, minutes, seconds), long enough for large
            // analysis uploads.
            client.Timeout = new TimeSpan(0, 0, 15, 0);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Falls back to the current UI culture, so with an empty request and culture fr-FR the
            // header reads "fr-FR,en".
            var lang = String.IsNullOrEmpty(_languageRequested) ? CultureInfo.CurrentUICulture.ToString() : _languageRequested;
            client.DefaultRequestHeaders.Add(AcceptLanguage, string.Format(AcceptLanguageString, lang));
            client.DefaultRequestHeaders.Add(UserId, GetDomainUserId());
            client.DefaultRequestHeaders.Add(CustomerId, ServerData.CustomerId);
            client.DefaultRequestHeaders.Add(ProductKey, ServerData.ProductKey);
        }

        /// <summary>
        /// Used where the body has not been read yet. It reads at most 10000 characters of error
        /// text so a huge failing body is not loaded in full.
        /// </summary>
        private static async Task ProcessResponseMessageExceptions(HttpResponseMessage response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                throw new NotAuthorizedException();
            }

            if (!response.IsSuccessStatusCode)
            {
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        // Unfilled slots stay '\0' when the error body is shorter than 10000
                        // characters.
                        char[] buff = new char[10000];
                        sr.ReadBlock(buff, 0, 10000);
                        string stringResult = new string(buff);

                        ThrowNonSuccessResponseException(stringResult, response);
                    }
                }
            }
        }

        /// <summary>
        /// Used where the body is already a string; 401 and 403 take precedence over the general
        /// failure check.
        /// </summary>
        private static void ProcessResponseMessageExceptions(HttpResponseMessage response, string stringResult)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                throw new NotAuthorizedException();
            }
            
            if (!response.IsSuccessStatusCode)
            {
                ThrowNonSuccessResponseException(stringResult, response);
            }
        }

        /// <summary>
        /// Builds the UserId header value as the OS user name, a pipe, then the user's domain name.
        /// </summary>
        private static string GetDomainUserId()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Environment.UserName);
            sb.Append("|");
            sb.Append(Environment.UserDomainName);

            return sb.ToString();
        }

        /// <summary>
        /// Always throws. When the body parses as a ServerExceptionResponse, the message is the
        /// reason phrase, a newline, then that object's text; for example "Internal Server Error"
        /// with Message "Bad input" gives those two lines. A body that is not JSON gives the reason
        /// phrase alone.
        /// </summary>
        private static void ThrowNonSuccessResponseException(string stringResult, HttpResponseMessage response)
        {
            try
            {
                //Check if we have a specific response error
                ServerExceptionResponse serverExceptionResponse = JsonConvert.DeserializeObject<ServerExceptionResponse>(stringResult);
                // Thrown inside the try, but ApiException is not a JsonException, so the catch
                // below does not swallow it.
                throw new ApiException(response.ReasonPhrase + Environment.NewLine + serverExceptionResponse);
            }
            catch (JsonException)
            {
                throw new ApiException(response.ReasonPhrase);
            }

        }

        #endregion
    }

    /// <summary>
    /// Json.NET converter that interns every deserialized string through a shared NameTable, so
    /// identical values across a large reply share one string instance.
    /// </summary>
    public class JsonNameTableConverter : JsonConverter
    { 
        readonly NameTable _nameTable;
 
        public JsonNameTableConverter(NameTable nameTable)
        {
            _nameTable = nameTable; 
        }
 
        /// <summary>
        /// Deserializes any string-typed target, turning non-string tokens into their text and
        /// interning the result.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // JSON null stays null and is not interned.
            if (reader.TokenType == JsonToken.Null)
                return null;
 
            // A string token is used directly; any other token is loaded and converted to text, so
            // the number 12 becomes "12".
            var s = reader.TokenType == JsonToken.String ? (string)reader.Value : (string)JToken.Load(reader);
            if (s != null)
                s = _nameTable.Add(s);
            return s;
        }
 
        public override bool CanConvert(Type objectType)
        {
            // Only string targets are handled; other types deserialize normally.
            return objectType == typeof(System.String);
        }
 
        public override bool CanWrite
        {
            // False, so Json.NET serializes strings itself and WriteJson is never called.
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }



}
