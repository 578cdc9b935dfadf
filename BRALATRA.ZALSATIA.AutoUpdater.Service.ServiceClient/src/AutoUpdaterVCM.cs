using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;

namespace BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper
{
    /// <summary>
    /// Asks the version service (VCMUrl) for the latest version of each checked product.
    /// </summary>
    public class AutoUpdaterVCM
    {
        /// <summary>
        /// Returns the checked products whose latest version is newer than the installed one, with
        /// Version set to the new version and the installer's URL and file name. Service failures
        /// propagate to the caller.
        /// </summary>
        public List<ProductInfo> GetProductUpdateDetails()
        {
            List<ProductInfo> updates = new List<ProductInfo>();
            foreach (ProductInfo product in VCMWrapperCommon.GetProductDetails())
            {
                // Products with the option off are never sent to the service.
                if (!product.CheckForUpdate) continue;
                VersionResponse response = GetVersion(product);
                // Versions compare part by part as numbers, so 5.10 is newer than 5.9.
                if (new Version(response.Version) > new Version(product.Version))
                {
                    // The object read from the registry is reused, so the returned entry carries
                    // the new version rather than the installed one.
                    product.Version = response.Version;
                    product.DownLoadUrl = response.URL;
                    if (!product.IsNetworkUpdate)
                    {
                        // Only the file name of the URL path is kept, with a leading backslash.
                        // For example, ".../files/setup.msi?x=1" gives "\setup.msi", because
                        // LocalPath excludes the query.
                        product.DownLoadpath = "\\" + Path.GetFileName(new Uri(response.URL).LocalPath);
                    }
                    updates.Add(product);
                }
            }
            return updates;
        }

        /// <summary>
        /// Sends only the major and minor parts of the installed version, escaped as one value. A
        /// version with no dot is sent with minor 0, so "7" becomes major 7, minor 0. Parts after
        /// the second are ignored.
        /// </summary>
        private static VersionResponse GetVersion(ProductInfo product)
        {
            string[] version = product.Version.Split('.');
            // GetTokens must return at least three entries, used in order for the request,
            // application and session headers.
            string[] tokens = CommonFunction.GetTokens(product.ApplicationTokenPath, product.Version);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonFunction.GetConfigValue(UtilitiesConstant.VCMUrl) + UtilitiesConstant.VCMUPGRADEURLPATH
                + Uri.EscapeDataString(UtilitiesConstant.ApplicationMajorVersion + version[0] + UtilitiesConstant.PIPESYMBOL + UtilitiesConstant.ApplicationMinorVersion + (version.Length > 1 ? version[1] : "0")));
            request.Headers.Add(UtilitiesConstant.RequestHeader, tokens[0]);
            request.Headers.Add(UtilitiesConstant.ApplicationTokenHeader, tokens[1]);
            request.Headers.Add(UtilitiesConstant.SessionTokenHeader, tokens[2]);
            request.Headers.Add(UtilitiesConstant.X_LN_CALLER, UtilitiesConstant.AutoUpdater);
            // GetResponse throws a WebException for an error status, so StatusID is only ever set
            // from a successful response.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                XNamespace ns = AutoUpdaterConstants.XMLNAMESPACE;
                XElement root = XElement.Parse(reader.ReadToEnd());
                // The version is built as major + dot + minor from the reply. Any ApplicationBit
                // other than APP32BIT, including an empty value, selects the 64-bit URL.
                return new VersionResponse
                {
                    ApplicationID = product.ProdID,
                    StatusID = (int)response.StatusCode,
                    Version = (string)root.Element(ns + AutoUpdaterConstants.MAJORVERSION) + UtilitiesConstant.dot + (string)root.Element(ns + AutoUpdaterConstants.MINORVERSION),
                    URL = (string)root.Element(ns + (product.ApplicationBit == UtilitiesConstant.APP32BIT ? AutoUpdaterConstants.DOWNLOAD32URL : AutoUpdaterConstants.DOWNLOAD64URL))
                };
            }
        }
    }
}
