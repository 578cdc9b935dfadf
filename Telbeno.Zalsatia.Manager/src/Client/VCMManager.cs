using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Services.ImageCache;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>Gets the UI configuration and version verdict from the version management service.</summary>
    public class VCMManager
    {
        /// <summary>
        /// Sends this add-in's version, keeps the configuration that comes back in Config.xml and
        /// hands the answer to VersionManager (which blocks a rejected version).
        /// </summary>
        public void RetrieveConfig()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var request = new VcmRequestData { ApplicationMajorVersion = version.Major.ToString(), ApplicationMinorVersion = version.Minor.ToString() };
            request.Instrumentationdata = InstrumentationHelper.PopulateInstrumentationData("retrieveconfig");
            VcmResponse response = ServiceCaller.Call<VcmResponse>("/VersionMgmtService/RetrieveConfig", typeof(VcmRequestData), request);
            if (response == null)
            {
                throw new TelbenoServiceException("The version service sent no configuration");
            }
            if (!string.IsNullOrEmpty(response.VcmConfig))
            {
                TelbenoVcmConfiguration.Current.SaveConfigFile(response.VcmConfig);
            }
            VersionManager.Current.Update(response);
        }

        /// <summary>Loads every image the kept configuration names into the image cache.</summary>
        public void PopulateImageCache()
        {
            XDocument config = TelbenoVcmConfiguration.Current.LoadConfigFile();
            foreach (string id in config.Descendants().Attributes().Where(a => a.Name.LocalName.ToLower().Contains("image")).Select(a => a.Value).Distinct())
            {
                ImageCacheManager.GetImageEncoding(id);
            }
        }
    }
}
