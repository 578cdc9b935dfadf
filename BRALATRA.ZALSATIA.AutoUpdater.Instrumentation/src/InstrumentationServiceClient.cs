/*
 * Sends instrumentation entries over HTTP to a logger service under the configured base URL. The
 * constructor derives three endpoint URIs from configuration. InstrumentLog for a single entry
 * runs on a background task: it adds the entry to a shared list under a lock and, once the list
 * reaches its limit, hands the whole list to the batch overload. That overload starts another
 * task, which posts the list synchronously through PostDataToServer and GetResponse.
 * PostDataToServer picks the endpoint from the payload type, and RequestStreamCallback finishes
 * asynchronous posts; failures along the way are traced through Instrumentation rather than raised
 * to callers.
 */
namespace BRALATRA.ZALSATIA.AutoUpdater.Instrumentation
{
    #region Namespaces

    using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Entities;
    using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Interfaces;
    using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
    using BRALATRA.ZALSATIA.Shared.Contracts.Data;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    #endregion Namespaces

    /// <summary>
    /// Instrumentation service client class.
    /// </summary>
    internal sealed class InstrumentationServiceClient : IInstrumentation
    {
        /// <summary>
        /// Carries one post through PostDataToServer. The payload is an InstrumentationData, a
        /// Collection of them, or a FunctionalityErrorData. InstrumentationType and IsSingleEntry
        /// choose the endpoint and how the payload is read.
        /// </summary>
        private class InstrumentationServiceRequestData
        {
            public HttpWebRequest Request { get; set; }
            public InstrumentationHelper.InstrumentationType InstrumentationType { get; set; }
            public bool IsSingleEntry { get; set; }
            public object InstrumentationData { get; set; }
        }

        #region Fields
        /// <summary>
        /// Endpoints built by ReadServiceUri. Any of them stays null when the base URL is blank or
        /// a URI fails to parse, and PostDataToServer then skips the post after tracing an error.
        /// </summary>
        private Uri m_InstrumentLogUri;
        private Uri m_InstrumentLogsUri;
        private Uri m_InstrumentErrorUri;
        /// <summary>
        /// Starts at 0 and changes only when a shutdown entry arrives. As a result, the Count &gt;=
        /// limit check holds right after every added entry.
        /// </summary>
        private int logEntryLimit;
        /// <summary>
        /// Pending entries. After each flush this is replaced by a fresh collection, so the
        /// collection handed to the batch post is never added to again.
        /// </summary>
        private Collection<InstrumentationData> logEntrylist;
        /// <summary>
        /// Guards logEntrylist and logEntryLimit across the concurrent tasks that InstrumentLog
        /// starts.
        /// </summary>
        private readonly object logEntryLock = new object();

        #endregion Fields

        #region Constructor
        public InstrumentationServiceClient()
        {
            try
            {
                // Failures here are traced and leave the endpoints null. logEntrylist is created
                // near the start of ReadServiceUri, so it exists unless reading the config value
                // throws first.
                this.ReadServiceUri();
            }
            catch (Exception ex)
            {               
                Instrumentation.WriteException(ex);
            }
        }
        #endregion Constructor

        #region IInstrumentation Members
        /// <summary>
        /// Instruments log entry
        /// </summary>
        /// <param name="logData">The log data</param>
        public void InstrumentLog(InstrumentationData logData)
        {
            try
            {
                // Runs on a thread-pool task, so the caller never waits and exceptions are only
                // traced. Concurrent calls share logEntrylist under logEntryLock.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (logData == null)
                        {
                            Instrumentation.WriteError("InstrumentationServiceClient:: InstrumentLog - Log data is null.");
                            return;
                        }
                        lock (logEntryLock)
                        {
                            // A "shutdown" entry is not queued. It sets the limit to the current
                            // count, which makes the check below true and flushes whatever is
                            // pending, even an empty list.
                            if (logData.Functionality != null && logData.Functionality.Equals("shutdown"))
                            {
                                logEntryLimit = logEntrylist.Count;
                            }
                            else
                            {
                                logEntrylist.Add(logData);
                            }
                            if (logEntrylist.Count >= logEntryLimit)
                            {
                                // The batch overload posts on its own task, so the lock is held
                                // only while the list is handed over, not during the network call.
                                InstrumentLog(logEntrylist);
                                logEntrylist = new Collection<InstrumentationData>();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Instrumentation.WriteException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }

        /// <summary>
        /// Posts a whole list on a new task, using the batch endpoint and the synchronous path; a
        /// null list is traced and skipped. The started task is not awaited, so an exception thrown
        /// inside it never reaches this catch.
        /// </summary>
        public void InstrumentLog(Collection<InstrumentationData> logData)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    if (logData == null)
                    {
                        Instrumentation.WriteError("InstrumentationServiceClient:: InstrumentLog - Log data is null.");
                        return;
                    }

                    InstrumentationServiceRequestData requestData = new InstrumentationServiceRequestData
                    {
                        InstrumentationType = InstrumentationHelper.InstrumentationType.Log,
                        IsSingleEntry = false,                        
                        InstrumentationData = logData
                    };

                    PostDataToServer(requestData, true);
                    return;
                });
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }
        #endregion IInstrumentation Members        

        /// <summary>
        /// Chooses the endpoint from requestData: a single Log entry goes to the logentry URI, a
        /// batch to logentrylist, and an Error to the error URI. When isSynchronous is true, the
        /// body is written and the response read on the calling thread. Otherwise
        /// BeginGetRequestStream hands the work to RequestStreamCallback.
        /// </summary>
        private void PostDataToServer(InstrumentationServiceRequestData requestData, bool isSynchronous)
        {
            try
            {
                HttpWebRequest request = null;
                Uri uri = null;

                if (requestData == null)
                {
                    Instrumentation.WriteError("InstrumentationServiceClient::PostDataToServer - Request data is unavailable.");
                    return;
                }
                switch (requestData.InstrumentationType)
                {
                    case InstrumentationHelper.InstrumentationType.Log:
                        if (requestData.IsSingleEntry)
                        {
                            uri = m_InstrumentLogUri;
                        }
                        else
                        {
                            uri = m_InstrumentLogsUri;
                        }
                        break;
                    case InstrumentationHelper.InstrumentationType.Error:
                        uri = m_InstrumentErrorUri;
                        break;
                }

                if (uri == null)
                {
                    Instrumentation.WriteError("InstrumentationServiceClient::PostDataToServer - Instrumentation service Uri is unavailable.");
                    return;
                }
                
                {
                    try
                    {
                        request = (HttpWebRequest)WebRequest.Create(uri);

                        // ServicePointManager keeps this callback process-wide, so each post sets
                        // it for every HTTPS request in the application domain.
                        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CustomCertificateValidation);
                        
                        // The request is stored on requestData because GetResponse and
                        // RequestStreamCallback read it from there.
                        requestData.Request = request;
                        requestData.Request.Method = "POST";
                        requestData.Request.ContentType = "application/xml";

                        if (isSynchronous)
                        {
                            GetResponse(requestData);
                        }
                        else
                        {
                            request.BeginGetRequestStream(new AsyncCallback(RequestStreamCallback), requestData);
                        }
                    }
                    catch (Exception ex)
                    {
                        Instrumentation.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }

        /// <summary>
        /// Accepts a server certificate only when SslPolicyErrors is None, meaning the name, chain
        /// and availability checks all passed.
        /// </summary>
        private static bool CustomCertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            try
            {
                return error == SslPolicyErrors.None;
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Serializes the batch payload as a List&lt;LogEntryData&gt;, writes it as UTF-8 to the
        /// request stream, then fetches the response to complete the exchange. Exceptions are
        /// rethrown to PostDataToServer, which traces them.
        /// </summary>
        private static void GetResponse(InstrumentationServiceRequestData requestData)
        {
            if (requestData == null || requestData.Request == null)
            {
                Instrumentation.WriteError("InstrumentationServiceClient::GetResponse - Instrumentation request data is unavailable.");
                return;
            }
            List<LogEntryData> logEntrylist = new List<LogEntryData>();

            if (requestData.InstrumentationData is InstrumentationData)
            {
                InstrumentationData logData = (InstrumentationData)requestData.InstrumentationData;
            }
            else if (requestData.InstrumentationData is Collection<InstrumentationData>)
            {
                // Each queued InstrumentationData is converted field by field, keeping the order
                // in which entries were queued.
                foreach (InstrumentationData log in (Collection<InstrumentationData>)requestData.InstrumentationData)
                {
                    logEntrylist.Add(ConvertToLogEntryData(log));
                }
            }

            Stream stream = null;
            try
            {
                // An empty list still serializes to a root element, so a shutdown flush with
                // nothing queued posts an empty list.
                string serializedData = XmlSerialize(typeof(List<LogEntryData>), logEntrylist);

                var buffer = Encoding.UTF8.GetBytes(serializedData);
                stream = requestData.Request.GetRequestStream();
                stream.Write(buffer, 0, buffer.Length);
                // The body must be complete before GetResponse sends the request. The finally
                // block closes the stream again only as a backstop when an earlier step threw.
                stream.Close();

                // Disposing the response releases the connection. The status text is not checked,
                // but a non-success status already surfaces as a WebException from GetResponse.
                using (HttpWebResponse ws = (HttpWebResponse)requestData.Request.GetResponse())
                {
                    string responseStaus = ws.StatusCode.ToString();
                }
                return;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Copies every InstrumentationData property to the shared LogEntryData contract, moving
        /// ZalsatiaVersion to LmolaVersion and LNGUID to LnGuid.
        /// </summary>
        private static LogEntryData ConvertToLogEntryData(InstrumentationData logData)
        {
            return new LogEntryData
            {
                Functionality = logData.Functionality,
                Category = logData.Category,
                UserId = logData.UserId,
                Timestamp = logData.Timestamp,
                AppType = logData.AppType,
                LmolaVersion = logData.ZalsatiaVersion,
                Details = logData.Details,
                LnGuid = logData.LNGUID,
                HostName = logData.HostName,
                Resource = logData.Resource,
                Ip = logData.Ip,
                OS = logData.OS,
                ScreenResolution = logData.ScreenResolution,
                WebId = logData.WebId,
                Citation = logData.Citation,
                ContentType = logData.ContentType,
                DocIdPage = logData.DocIdPage,
                HomeCSI = logData.HomeCSI,
                OfficeVersion = logData.OfficeVersion,
                BeginTimeStamp = logData.BeginTimeStamp,
                EndTimeStamp = logData.EndTimeStamp
            };
        }

        /// <summary>
        /// Finishes the asynchronous post begun by PostDataToServer. An Error payload becomes a
        /// LogErrorData and a Log payload a single LogEntryData. The XML is written to the request
        /// stream before the response is fetched, and errors are traced rather than rethrown.
        /// </summary>
        private static void RequestStreamCallback(IAsyncResult asynchronousResult)
        {
            string serializedData;
            Stream stream = null;
            try
            {
                InstrumentationServiceRequestData requestData = (InstrumentationServiceRequestData)asynchronousResult.AsyncState;
                if (requestData == null)
                {
                    Instrumentation.WriteError("InstrumentationServiceClient::RequestStreamCallback - Request data is null.");
                    return;
                }

                if (requestData.InstrumentationType == InstrumentationHelper.InstrumentationType.Error)
                {
                    // The Error type implies a FunctionalityErrorData payload; any other object
                    // makes this cast throw, and the catch below traces the failure.
                    FunctionalityErrorData errorData = (FunctionalityErrorData)requestData.InstrumentationData;
                    LogErrorData logErrorData = new LogErrorData
                    {
                        Functionality = errorData.Functionality,
                        Message = errorData.Message,
                        UserId = errorData.UserId,
                        Timestamp = errorData.Timestamp,
                        AppType = errorData.AppType,
                        LmolaVersion = errorData.ZalsatiaVersion,
                        StackTrace = errorData.StackTrace,
                        LnGuid = errorData.LNGUID
                    };
                    serializedData = XmlSerialize(typeof(LogErrorData), logErrorData);
                }
                else
                {
                    InstrumentationData logData;
                    if (requestData.InstrumentationData is InstrumentationData)
                    {
                        logData = (InstrumentationData)requestData.InstrumentationData;
                    }
                    else
                    {
                        Collection<InstrumentationData> InstrumentationDataCollection = (Collection<InstrumentationData>)requestData.InstrumentationData;
                        // A batch on this path sends only its first entry; an empty collection
                        // throws here and the exception is traced.
                        logData = InstrumentationDataCollection[0];
                    }

                    LogEntryData logEntryData = new LogEntryData
                    {
                        Functionality = logData.Functionality,
                        Category = logData.Category,
                        UserId = logData.UserId,
                        Timestamp = logData.Timestamp,
                        AppType = logData.AppType,
                        LmolaVersion = logData.ZalsatiaVersion,
                        Details = logData.Details,
                        LnGuid = logData.LNGUID,
                        HostName = logData.HostName,
                        Resource = logData.Resource,
                        Ip = logData.Ip,
                        OS = logData.OS,
                        ScreenResolution = logData.ScreenResolution,
                        WebId = logData.WebId,
                        Citation = logData.Citation,
                        ContentType = logData.ContentType,
                        DocIdPage = logData.DocIdPage,
                        HomeCSI = logData.HomeCSI,
                        OfficeVersion = logData.OfficeVersion,
                        BeginTimeStamp = logData.BeginTimeStamp,
                        EndTimeStamp = logData.EndTimeStamp
                    };

                    serializedData = XmlSerialize(typeof(LogEntryData), logEntryData);
                }

                var buffer = Encoding.UTF8.GetBytes(serializedData);
                requestData.Request.GetRequestStream().Write(buffer, 0, buffer.Length);
                HttpWebResponse ws = (HttpWebResponse)requestData.Request.GetResponse();
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Serializes inputData with an XmlSerializer for inputType and returns UTF-8 text.
        /// Exceptions pass on to the caller after both the stream and the writer are closed.
        /// </summary>
        private static string XmlSerialize(Type inputType, object inputData)
        {
            MemoryStream stream = null;
            XmlTextWriter textWriter = null;
            string encodedData;
            try
            {
                stream = new MemoryStream();
                XmlSerializer xmlSerializer = new XmlSerializer(inputType);
                textWriter = new XmlTextWriter(stream, Encoding.UTF8);
                xmlSerializer.Serialize(textWriter, inputData);
                stream = (MemoryStream)textWriter.BaseStream;
                // XmlTextWriter with Encoding.UTF8 writes a byte order mark, which GetString
                // decodes as a leading U+FEFF character; the check below drops it so the text
                // starts with '<'.
                encodedData = new UTF8Encoding().GetString(stream.ToArray());

                // Set Xml Serialized data to desired level before serialization of XML is done using method XmlSerializer.Serialize but still the serialized data start with extra characters that is why they are removed here.
                if (encodedData.Length > 0 && encodedData[0] != '<')
                {
                    encodedData = encodedData.Substring(1, encodedData.Length - 1);
                }

                return encodedData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }
        }
        /// <summary>
        /// Builds the three endpoint URIs as base URL + "/LoggerService" + a fixed suffix; with
        /// base URL B, the batch URI is B/LoggerService/logentrylist. A blank base URL leaves all
        /// three null. A URI that fails to parse leaves itself and every later one null.
        /// </summary>
        private void ReadServiceUri()
        {
            string baseUrl = CommonFunction.GetConfigValue("baseUrl");
            // Created before the base URL check, so InstrumentLog can queue entries even when no
            // endpoint is configured.
            logEntrylist = new Collection<InstrumentationData>();
            if (!string.IsNullOrWhiteSpace(baseUrl))
            {
                string serviceUri = baseUrl + "/LoggerService";
                if (!string.IsNullOrWhiteSpace(serviceUri))
                {
                    try
                    {
                        string instrumentLoguri = "/logentry";
                        if (!string.IsNullOrWhiteSpace(instrumentLoguri))
                        {
                            m_InstrumentLogUri = new Uri(serviceUri + instrumentLoguri);
                        }
                        string instrumentLogsuri = "/logentrylist";
                        if (!string.IsNullOrWhiteSpace(instrumentLogsuri))
                        {
                            m_InstrumentLogsUri = new Uri(serviceUri + instrumentLogsuri);
                        }
                        string instrumentErroruri = "/error";
                        if (!string.IsNullOrWhiteSpace(instrumentErroruri))
                        {
                            m_InstrumentErrorUri = new Uri(serviceUri + instrumentErroruri);
                        }
                    }
                    catch (ArgumentNullException ane)
                    {
                        Instrumentation.WriteException(ane);
                    }
                    catch (UriFormatException ufe)
                    {
                        Instrumentation.WriteException(ufe);
                    }
                }
            }
        }
    }
}
