/*
 * Builds the InstrumentationData entries that the instrumentation client sends. It fills user,
 * version, machine and network details from the local environment. The user id and the product
 * version both come from VCMWrapperCommon.GetProductDetails, which is called again each time
 * either is needed and overwrites the shared productList. An entry is produced only when a user id
 * can be read from the application token file; when none is found, or any step throws, the caller
 * gets null.
 */
namespace BRALATRA.ZALSATIA.AutoUpdater.Instrumentation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Entities;
    using System.Windows.Forms;
    using System.Net;
    using System.Net.Sockets;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper;

    public static class InstrumentationHelper
    {
        public static DateTime startTime;
        /// <summary>
        /// Overwritten with a fresh Guid on every PrepareInstrumentationData call, including one
        /// that ends up returning null.
        /// </summary>
        public static Guid transId;
        /// <summary>
        /// Computed once, when the class is first used. It stays null if reading product details
        /// threw, or empty when no products are listed.
        /// </summary>
        private static readonly string ZalsatiaVersion = GetZalsatiaVersion();
        private static List<ProductInfo> productList = new List<ProductInfo>();

        /// <summary>
        /// Tells the service client which endpoint and payload shape to use. Log posts
        /// InstrumentationData entries; Error posts a FunctionalityErrorData.
        /// </summary>
        public enum InstrumentationType
        {
            Log,
            Error
        }

        /// <summary>
        /// This method prepares data to be sent on instrumentation service API call
        /// </summary>
        /// <param name="functionality">The Current Functionality being called</param>
        /// <param name="category">The category of the entry</param>
        /// <param name="appType">The application type</param>
        /// <param name="citation">The citation</param>
        /// <param name="contenttype">Current content type</param>
        /// <param name="docidpage">The document id page</param>
        /// <param name="homecsi">The home CSI</param>
        /// <param name="details">The Detail xml string</param>
        /// <returns>An object containing all relevant information</returns>
        public static InstrumentationData PrepareInstrumentationData(string functionality, string category, string appType
                                                                        , string citation, string contenttype, string docidpage
                                                                        , string homecsi, string details)
        {
            try
            {
                var newTransId = transId = Guid.NewGuid();

                // GetUserId runs twice, once for the test and once for the value, and each run
                // reads the product details and token file again. An exception from it lands in
                // the catch below and yields null. AppType and OfficeVersion are both set to the
                // fixed string "AutoUpdater".
                return string.IsNullOrEmpty(GetUserId())
                   ? null
                   : new InstrumentationData
                   {
                       Functionality = functionality,
                       Category = category,
                       AppType = "AutoUpdater",
                       Details = details,
                       ZalsatiaVersion = ZalsatiaVersion,
                       Timestamp = DateTime.Now,
                       UserId = GetUserId(),
                       OfficeVersion = "AutoUpdater",
                       ScreenResolution = GetScreenResolution(),
                       OS = GetOsVersion(),
                       LNGUID = Convert.ToString(newTransId),
                       Ip = GetIPAdress(),
                       HostName = Dns.GetHostName(),
                       Resource = null,
                       Citation = citation,
                       ContentType = contenttype,
                       DocIdPage = docidpage,
                       HomeCSI = homecsi,
                       WebId = null
                   };
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);

                return null;
            }
        }


        /// <summary>
        /// Returns the first IPv4 address of the local host as text, or an empty string when there
        /// is none or the DNS lookup throws. A result that is not in four-part dotted form is
        /// replaced by a fixed address string.
        /// </summary>
        private static string GetIPAdress()
        {
            try
            {
                var ipAdress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(
                    addr => addr.AddressFamily == AddressFamily.InterNetwork)
                    .Select(addr => addr.ToString())
                    .FirstOrDefault();

                return ipAdress == null
                        ? string.Empty
                        : ipAdress.ToString().Count(x => Equals(x, '.')) != 3 ? "1.1.1.1" : ipAdress.ToString();
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the platform and version text from Environment.OSVersion, or null after tracing a
        /// failure.
        /// </summary>
        private static string GetOsVersion()
        {
            try
            {
                return Environment.OSVersion.ToString();
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);

                return null;
            }
        }

        /// <summary>
        /// Also replaces productList. When several products are listed, the loop leaves the last
        /// product's Version. An empty or null list gives an empty string, and an exception gives
        /// null after tracing.
        /// </summary>
        private static string GetZalsatiaVersion()
        {
            try
            {
                string zalsatiaVersion = string.Empty;
                productList = VCMWrapperCommon.GetProductDetails();

                if (productList != null && productList.Count > 0)
                {
                    foreach (ProductInfo product in productList)
                    {
                        zalsatiaVersion = product.Version;
                    }
                }
                return zalsatiaVersion;
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);

                return null;
            }
        }

        /// <summary>
        /// Reads the user id from the token file of the last listed product. The file's root must
        /// have a SessionToken child whose text is itself XML. Inside that text, the first
        /// descendant whose local name equals "userpermidurn", ignoring case, supplies the id. A
        /// missing product, child or element leaves the result empty; a load or parse failure is
        /// rethrown to the caller.
        /// </summary>
        private static string GetUserId()
        {
            string userId = string.Empty;
            try
            {
                string appTokenpath = string.Empty;
                productList = VCMWrapperCommon.GetProductDetails();
                if (productList != null && productList.Count > 0)
                {
                    foreach (ProductInfo product in productList)
                    {
                        appTokenpath = product.ApplicationTokenPath;
                    }
                    XDocument xmlDoc = XDocument.Load(appTokenpath);

                    string sessionToken = string.Empty;
                    XElement root = xmlDoc.Root.XPathSelectElement("SessionToken");
                    if (root != null) sessionToken = root.Value;
                    if (!string.IsNullOrEmpty(sessionToken))
                    {
                        // The session token is parsed as a separate XML fragment. Descendants
                        // excludes that fragment's root element, so the id must sit below it.
                        root = XElement.Parse(sessionToken);
                        foreach (XElement element in root.Descendants())
                        {
                            if (element.Name.LocalName.ToLower().Equals("userpermidurn"))
                            {
                                userId = element.Value;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return userId;
        }

        /// <summary>
        /// Method to get the screen resolution
        /// </summary>
        /// <returns>Resolution of the current active screen</returns>
        private static string GetScreenResolution()
        {
            try
            {
                // VirtualScreen spans all monitors, so two 1920x1080 screens side by side give
                // "3840 X 1080" rather than the size of the primary screen alone.
                return SystemInformation.VirtualScreen.Width + " X " + SystemInformation.VirtualScreen.Height;
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);

                return null;
            }
        }
    }
}
