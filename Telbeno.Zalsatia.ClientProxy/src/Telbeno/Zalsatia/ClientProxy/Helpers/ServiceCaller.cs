using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;

namespace Telbeno.Zalsatia.ClientProxy.Helpers
{
    /// <summary>
    /// Posts DataContract XML to the Zalsatia web services and unwraps the ServiceResponse
    /// envelope they answer with. The base address is the "ServiceUrl" item of the add-in
    /// configuration; the saved session tokens go along as headers.
    /// </summary>
    public static class ServiceCaller
    {
        public static string ServiceUrl
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ServiceUrl").TrimEnd('/'); }
        }

        /// <summary>Posts the request object to ServiceUrl + path and returns the Output.</summary>
        public static string Call(string path, Type requestType, object request, CancellationToken cancelToken = default(CancellationToken))
        {
            string body = request == null ? string.Empty : CommonFunctions.DataContractSerialize(requestType, request);
            return PostXml(ServiceUrl + path, body, cancelToken);
        }

        /// <summary>Posts ready-made XML to a full URL and returns the Output of the answer.</summary>
        public static string PostXml(string url, string body, CancellationToken cancelToken = default(CancellationToken))
        {
            cancelToken.ThrowIfCancellationRequested();
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/xml; charset=utf-8";
            string[] tokens = CommonFunctions.GetTokens(CommonFunctions.GetRmTokenFromTokensXml);
            request.Headers["SessionToken"] = tokens[1];
            request.Headers["ApplicationToken"] = tokens[2];
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            request.ContentLength = bytes.Length;
            using (cancelToken.Register(request.Abort))
            {
                try
                {
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        var envelope = (ServiceResponse)CommonFunctions.DataContractDeserializeObject(reader.ReadToEnd(), typeof(ServiceResponse));
                        return envelope == null ? null : envelope.Output;
                    }
                }
                catch (WebException ex)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    var response = ex.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new TelbenoAuthenticationException("401: " + ex.Message, ex);
                    }
                    if (response != null && response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new JobSubmissionServerException(url, ex);
                    }
                    throw;
                }
            }
        }

        /// <summary>Calls the service and reads its Output as the given DataContract type.</summary>
        public static T Call<T>(string path, Type requestType, object request, CancellationToken cancelToken = default(CancellationToken)) where T : class
        {
            return (T)CommonFunctions.DataContractDeserializeObject(Call(path, requestType, request, cancelToken), typeof(T));
        }
    }
}
