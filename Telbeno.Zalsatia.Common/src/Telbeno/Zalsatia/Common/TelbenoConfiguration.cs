using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The add-in configuration: the XML file
    /// <c>&lt;configuration&gt;&lt;DataStore&gt;&lt;SingleValueItem Name="..." Value="..."/&gt;</c>,
    /// read from the roaming ZalsaRen\LMOLA folder, else from the install folder.
    /// </summary>
    public class TelbenoConfiguration
    {
        public const string ConfigFileName = "ConfigManager.xml";

        private static readonly object SyncRoot = new object();
        private static TelbenoConfiguration instance;

        public static TelbenoConfiguration TelbenoConfigurationInstance
        {
            get
            {
                lock (SyncRoot)
                {
                    return instance ?? (instance = new TelbenoConfiguration());
                }
            }
        }

        private TelbenoConfiguration()
        {
            string roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            TelbenoFolderPath = WithSlash(AppDomain.CurrentDomain.BaseDirectory);
            TelbenoCommonUserFolderPath = WithSlash(Path.Combine(roaming, "ZalsaRen", "LMOLA"));
            TelbenoUserFolderPath = WithSlash(Path.Combine(TelbenoCommonUserFolderPath, "UserStorageArea"));
            TelbenoUserFolderLogPath = WithSlash(Path.Combine(TelbenoCommonUserFolderPath, "Logs"));
            try
            {
                Directory.CreateDirectory(TelbenoUserFolderLogPath);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }

            string path = TelbenoCommonUserFolderPath + ConfigFileName;
            if (!File.Exists(path))
            {
                path = TelbenoFolderPath + ConfigFileName;
            }
            ConfigDocument = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration", new XElement("DataStore")));

            TelbenoAdaptation adaptation;
            string adaptationValue = GetSingleValue("Adaptation");
            Adaptation = Enum.TryParse(adaptationValue, true, out adaptation) ? adaptation : default(TelbenoAdaptation);
            BrandName = GetSingleValue("BrandName");
            bool installed;
            IsContractCompanionInstalled = bool.TryParse(GetSingleValue("IsContractCompanionInstalled"), out installed) && installed;
        }

        /// <summary>The whole configuration file.</summary>
        public XDocument ConfigDocument { get; private set; }

        /// <summary>The product adaptation ("Adaptation" item: a name or a number).</summary>
        public TelbenoAdaptation Adaptation { get; set; }

        public string BrandName { get; set; }

        /// <summary>The install folder, ending in a separator.</summary>
        public string TelbenoFolderPath { get; private set; }

        /// <summary>The roaming ZalsaRen\LMOLA folder, ending in a separator.</summary>
        public string TelbenoCommonUserFolderPath { get; private set; }

        /// <summary>The roaming user storage folder, ending in a separator.</summary>
        public string TelbenoUserFolderPath { get; private set; }

        /// <summary>The log folder, ending in a separator.</summary>
        public string TelbenoUserFolderLogPath { get; private set; }

        public bool IsContractCompanionInstalled { get; set; }

        /// <summary>Set once the version alert was shown in this session.</summary>
        public bool IsAlertAcknowledged { get; set; }

        /// <summary>Set once the cite format alert was shown in this session.</summary>
        public bool IsCcfAlertAcknowledged { get; set; }

        /// <summary>
        /// The Value of the first SingleValueItem named <paramref name="name"/> (names compare
        /// without case), or an empty string.
        /// </summary>
        public string GetSingleValue(string name)
        {
            XElement dataStore = ConfigDocument.Root == null ? null : ConfigDocument.Root.Element("DataStore");
            if (dataStore == null || name == null)
            {
                return string.Empty;
            }
            XElement item = dataStore.Elements("SingleValueItem").FirstOrDefault(e => string.Equals((string)e.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
            return item == null ? string.Empty : ((string)item.Attribute("Value") ?? string.Empty);
        }

        private static string WithSlash(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith("\\") ? path : path + Path.DirectorySeparatorChar;
        }
    }
}
