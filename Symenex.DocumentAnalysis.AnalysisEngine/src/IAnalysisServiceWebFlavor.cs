/*
 * Declares the REST surface of the analysis service as a WCF contract, so that each method is
 * reached through the HTTP verb and URI template in its WebInvoke attribute. The verb and URI
 * template pick the method, and request and response bodies are converted between JSON and the
 * declared parameter and return types. Settings, dictionary, report and status operations sit
 * beside the tokenize-and-analyze call under the same /api prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using Symenex.DocumentAnalysis.AnalysisService;
using Symenex.DocumentAnalysis.Core;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Reports;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonReader = Newtonsoft.Json.JsonReader;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using JsonWriter = Newtonsoft.Json.JsonWriter;

namespace Symenex.DocumentAnalysis.AnalysisEngine
{
    /// <summary>
    /// The interface is internal, and its WebInvoke attributes only route requests when the
    /// implementing service is hosted on an endpoint with web HTTP behavior.
    /// </summary>
    [ServiceContract]
    interface IAnalysisServiceWebFlavor
    {
        /// <summary>
        /// BodyStyle is left at its Bare default, so the POST body must be the AnalysisRequest
        /// object itself, not an object wrapping it under the parameter name.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/api/Tokenize/PostXml")]
        TokenizeAndAnalyzeResponse PostXml(AnalysisRequest analysisRequest);

        /// <summary>
        /// It takes no parameters and is reached by a plain GET, with the result serialized as
        /// JSON.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/GetSettings")]
        SettingsResponse GetSettings();

        [OperationContract()]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/GetDefinedTermSettings")]
        SettingsResponse GetDefinedTermSettings();

        /// <summary>
        /// The JSON body is expected to be an array, which is deserialized straight into the list.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/api/Settings/AddDefinedTermSettings")]
        bool AddDefinedTermSettings(List<DefinedTermSetting> definedTermSettings);

        /// <summary>
        /// It returns an int, whereas RemoveFromDictionary on the same kind of request reports only
        /// a bool.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/AddToDictionary")]
        int AddToDictionary(DictionaryRequest request);

        [OperationContract()]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/RemoveFromDictionary")]
        bool RemoveFromDictionary(DictionaryRequest request);

        [OperationContract()]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/GetAddendums")]
        SettingsResponse GetAddendums();

        /// <summary>
        /// The Stream parameter with a Bare body hands the raw request bytes to the implementation,
        /// so the body is not deserialized into a type and the implementation parses it itself.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/UpgradeSettings")]
        void UpgradeSettings(Stream stream);

        [OperationContract()]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/ImportSettings")]
        void ImportSettings(Stream stream);
        
        /// <summary>
        /// No ResponseFormat is set, so the string result uses the WebInvoke default, Xml, unless a
        /// behavior changes it.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "GET", UriTemplate = "/api/Settings/ExportSettings")]
        string ExportSettings();

        /// <summary>
        /// ReportData arrives as JSON, while the byte[] result has no ResponseFormat and takes the
        /// default format.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, UriTemplate = "/api/Reports/GenerateReport")]
        byte[] GenerateReport(ReportData reportData);

        [OperationContract()]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, UriTemplate = "/api/Settings/GetPulse")]
        Pulse GetPulse();
    }
}
