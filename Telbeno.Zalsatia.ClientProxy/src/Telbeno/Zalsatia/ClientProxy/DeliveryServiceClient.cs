using System;
using System.IO;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the delivery service, which hands out the document of a delivery job.</summary>
    public class DeliveryServiceClient
    {
        /// <summary>Set for downloads from the work folders or the clause bank.</summary>
        public bool IsWorkFolder { get; set; }

        /// <summary>
        /// Fetches the job's document and saves it in the temp folder under the delivered name
        /// (or <paramref name="fileName"/>); returns the saved path, or null when nothing came.
        /// </summary>
        public string GetDelivery(string jobId, string fileName, string queryString, bool isZip)
        {
            var request = new DeliveryRequest { JobId = jobId, Location = fileName, Iszip = isZip, ClientUsed = "VSTO Client" };
            string path = (IsWorkFolder ? "/WorkFolderService/Delivery" : "/DeliveryService/Delivery") + "?jobid=" + Uri.EscapeDataString(jobId ?? string.Empty) + queryString;
            var response = ServiceCaller.Call<DeliveryResponse>(path, typeof(DeliveryRequest), request);
            if (response == null || response.ResponseBytes == null)
            {
                return null;
            }
            string name = string.IsNullOrEmpty(fileName) ? response.DocumentName : fileName;
            string target = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(string.IsNullOrEmpty(name) ? jobId : name));
            File.WriteAllBytes(target, response.ResponseBytes);
            return target;
        }
    }
}
