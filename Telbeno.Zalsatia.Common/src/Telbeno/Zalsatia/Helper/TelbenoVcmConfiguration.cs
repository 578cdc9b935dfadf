using System.IO;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>The UI configuration (Config.xml: search options, panes, images) the version service hands out, kept in the user folder.</summary>
    public class TelbenoVcmConfiguration
    {
        public const string ConfigFileName = "Config.xml";

        private static readonly TelbenoVcmConfiguration current = new TelbenoVcmConfiguration();

        public static TelbenoVcmConfiguration Current
        {
            get { return current; }
        }

        /// <summary>True once a configuration was received from the version service in this session.</summary>
        public bool ConfigLoaded { get; private set; }

        public string ConfigFilePath
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + ConfigFileName; }
        }

        /// <summary>The kept configuration; FileNotFoundException when none was ever received.</summary>
        public XDocument LoadConfigFile()
        {
            if (!File.Exists(ConfigFilePath))
            {
                throw new FileNotFoundException("Config.xml file not found", ConfigFilePath);
            }
            return XDocument.Load(ConfigFilePath);
        }

        /// <summary>Keeps the configuration the version service sent.</summary>
        public void SaveConfigFile(string configXml)
        {
            XDocument config = XDocument.Parse(configXml);
            Directory.CreateDirectory(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath);
            config.Save(ConfigFilePath);
            ConfigLoaded = true;
        }
    }
}
