using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities
{
    /// <summary>
    /// Provides common functionality for Application
    /// </summary>    
    public static class CommonFunction
    {
        #region Variables

        /// <summary>
        /// Class Name
        /// </summary>
        private const string CLASSNAME = nameof(CommonFunction);

        #endregion Variables
        #region GetConfigValue 
        /// <summary>
        /// This method is used to get the config value based on the Key
        /// </summary>
        /// <param name="ConfigKey">configKey</param>
        /// <returns>result</returns>
        public static string GetConfigValue(string ConfigKey)
        {
            string result = string.Empty;
            try
            {
                // Returns null rather than throwing when the key is absent from appSettings, so
                // callers must handle null.
                result = ConfigurationManager.AppSettings[ConfigKey];
            }
            catch (Exception ex)
            {
                // Logging here can re-enter this class, because the Logger type initializer calls
                // GetConfigFilePathValue on first use.
                Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
            }

            return result;
        }
        #endregion

        #region Config File Path
        /// <summary>
        /// This method is used to get the config Path value based on the Key
        /// </summary>
        /// <param name="configKey">configKey</param>
        /// <returns>result</returns>
        public static string GetConfigFilePathValue(string configKey)
        {
            string confgFilePath = string.Empty;

            try
            {
                // Paths are joined by plain concatenation, so the DirPath setting must begin with
                // a backslash; a null setting leaves just the roaming folder.
                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ConfigurationManager.AppSettings["DirPath"];
                if (!Directory.Exists(filePath))
                {
                    // CreateDirectory also creates any missing parent folders and does nothing if
                    // the folder already exists.
                    Directory.CreateDirectory(filePath);
                }
                confgFilePath = filePath + ConfigurationManager.AppSettings[configKey];
            }
            catch (Exception ex)
            {
                // Failures propagate so that the Logger type initializer fails instead of opening
                // a writer on a bad path.
                throw ex;
            }

            return confgFilePath;
        }
        #endregion

        #region DownloadPath
        /// <summary>
        /// This method gets the download path based on the directory value read
        /// </summary>
        /// <param name="path">download path</param>
        /// <param name="lnProduct">lnProduct</param>
        /// <returns>download path</returns>
        public static string GetDownloadPathValue(string path, string lnProduct)
        {
            string result = string.Empty;
            try
            {
                // Each product gets its own subfolder under the download directory, created on
                // demand.
                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ConfigurationManager.AppSettings[UtilitiesConstant.DOWNLOADDIRECTORY] + "\\" + lnProduct;
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                // The caller's path is appended directly, so it must start with a separator to
                // land inside the product folder.
                result = filePath + path;
            }
            catch (Exception ex)
            {
                // On failure an empty string is returned, not null.
                Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
            }

            return result;
        }
        #endregion

        #region SingleValueValue
        /// <summary>
        /// This method gets the value based on the configKey from ConfigManager.xml in roaming path
        /// </summary>
        /// <param name="configKey">Config Key</param>
        /// <returns>Single value item value</returns>
        public static string GetSingleValueItem(string configKey)
        {
            try
            {
                // Set Config XML Path
                string configXMLPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ConfigurationManager.AppSettings[UtilitiesConstant.CONFIGXMLPATH];

                // For Initial running the application in some client machines there is no ConfigManager XML available due to some error.
                // Reading from App Config file when ConfigManager is not exist in the roaming path
                if (!string.IsNullOrWhiteSpace(configXMLPath) && File.Exists(configXMLPath))
                {
                    // Read file contents
                    string fileData = File.ReadAllText(configXMLPath);

                    // Convert to XDocument
                    XDocument configXML = !string.IsNullOrWhiteSpace(fileData) ? XDocument.Parse(fileData) : null;
                    // A file without a configuration root throws here; the catch then falls back
                    // to the application config.
                    XElement dataStore = configXML != null ? configXML.XPathSelectElement("configuration").XPathSelectElement(UtilitiesConstant.DataStore) : null;
                    // The key is embedded in the XPath between quotes, so a key containing an
                    // apostrophe breaks the expression and goes to the fallback.
                    XElement singleValueItem = dataStore != null ? dataStore.XPathSelectElement("SingleValueItem[@Name='" + configKey + "']") : null;
                    if (singleValueItem != null && singleValueItem.Attribute(UtilitiesConstant.ConfigValue) != null)
                    {
                        // Returns the value of the first SingleValueItem whose Name attribute
                        // matches; later duplicates are ignored.
                        return singleValueItem.Attribute(UtilitiesConstant.ConfigValue).Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
            }
            // Reached when the XML file is missing, empty or lacks the key; the app config value
            // is used, with an empty string for a missing key.
            return GetConfigValue(configKey) == null? string.Empty : GetConfigValue(configKey); 
        }

        #endregion

        #region DataContractSerialize

        /// <summary>
        /// This method is used to serialize an object
        /// </summary>
        /// <param name="inputType"> Input Type</param>
        /// <param name="inputData">Input Data</param>
        /// <returns>result</returns>
        public static string DataContractSerialize(Type inputType, object inputData)
        {
            string attributesResultXml = null;
            try
            {
                DataContractSerializer dataserializer = new DataContractSerializer(inputType);
                using (MemoryStream dataserializedMemory = new MemoryStream())
                {
                    dataserializer.WriteObject(dataserializedMemory, inputData);
                    // The stream holds UTF-8 text, so it is decoded as UTF-8 to turn it into a
                    // string.
                    attributesResultXml = new UTF8Encoding().GetString(dataserializedMemory.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return attributesResultXml;
        }

        #endregion

        #region XMLDeSerializeFromString 

        /// <summary>
        /// This method deserializes a string to the object
        /// </summary>
        /// <typeparam name="OutputType"></typeparam>
        /// <param name="xml">xml to deserialize</param>
        /// <returns>deserialized object</returns>

        public static OutputType DeserializeObject<OutputType>(string xml)
        {
            StringReader stringReader = null;
            XmlTextReader xmlReader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(OutputType));
                stringReader = new StringReader(xml);
                xmlReader = new XmlTextReader(stringReader);
                // A null resolver keeps the reader from fetching external DTDs or entities named
                // in the input.
                xmlReader.XmlResolver = null;
                return (OutputType)serializer.Deserialize(xmlReader);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The reader is closed before the StringReader it wraps.
                xmlReader?.Close();
                stringReader?.Close();
            }
        }

        #endregion

        #region GetMyTokenLowLevelSOAPServices

        /// <summary>
        /// Gets the tokens in the product
        /// </summary>
        /// <param name="TokenFile"> file having tokens</param>
        /// <returns>tokens as a string</returns>
        public static string[] GetTokens(string TokenFile, string version)
        {
            // Slot 3 is never filled and stays null; if the token file does not exist, every slot
            // is null.
            string[] selectedTokens = new string[5];
            try
            {
                XmlDocument defaultConfigDoc = new XmlDocument();
                if (File.Exists(CommonFunction.GetProductFilePath(TokenFile)))
                {
                    defaultConfigDoc.Load(CommonFunction.GetProductFilePath(TokenFile));
                    //RequestToken
                    string clientId = GetConfigValue(UtilitiesConstant.DEFAULTCLIENTID);
                    string desc = GetConfigValue(UtilitiesConstant.DESCPERMID);
                    string featureid = GetConfigValue(UtilitiesConstant.FEATUREID);
                    // Each call uses a fresh GUID as the transaction ID; the client ID fills both
                    // the clientID element and the billBackString text.
                    selectedTokens[0] = UtilitiesConstant.RequestToken1 + Guid.NewGuid() + string.Format(UtilitiesConstant.RequestToken2
                        , clientId, desc, clientId, featureid);

                    //ApplicationToken
                    selectedTokens[1] = defaultConfigDoc.DocumentElement.SelectSingleNode(UtilitiesConstant.ApplicationTokenNode).InnerText.Trim();

                    //Session
                    selectedTokens[2] = defaultConfigDoc.DocumentElement.SelectSingleNode(UtilitiesConstant.SessionTokenNode).InnerText.Trim();

                    //Version
                    selectedTokens[4] =  version;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return selectedTokens;
        }

        #endregion

        #region DecryptString
        /// <summary>
        /// This function is used to decrypt the password
        /// </summary>
        /// <param name="cipherText">encrypted password</param>
        /// <returns>decrypted text</returns>
        public static string DecryptString(string cipherText)
        {
            RijndaelManaged aesEncryption = null;
            string DecryptText = null;
            try
            {
                string password = "<SHARED_KEY>";
                byte[] salt = Encoding.ASCII.GetBytes("<SALT_VALUE>");

                Rfc2898DeriveBytes secretKey = new Rfc2898DeriveBytes(password, salt);

                aesEncryption = new RijndaelManaged();

                // Key and IV are drawn in sequence from one PBKDF2 stream, so the order matters:
                // with the default 256-bit key and 128-bit block this takes 32 bytes for the key,
                // then the next 16 for the IV.
                aesEncryption.Key = secretKey.GetBytes(aesEncryption.KeySize / 8);
                aesEncryption.IV = secretKey.GetBytes(aesEncryption.BlockSize / 8);
                ICryptoTransform decrypto = aesEncryption.CreateDecryptor(aesEncryption.Key, aesEncryption.IV);

                // Base64 plus signs often arrive as spaces after URL decoding, so they are
                // restored before decoding.
                cipherText = cipherText.Replace(" ", "+");

                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decrypto, CryptoStreamMode.Read))
                    {
                        using (StreamReader sReader = new StreamReader(csDecrypt))
                        {
                            DecryptText = sReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (aesEncryption != null)
                {
                    // Clear releases the key material held by the algorithm object.
                    aesEncryption.Clear();
                }
            }
            return DecryptText;
        }

        #endregion //End of functionality

        #region Product path
        /// <summary>
        /// This method is used to get the path
        /// </summary>
        /// <param name="ProdPath">string</param>
        /// <returns>file path</returns>
        public static string GetProductFilePath(string ProdPath)
        {
            string filePath = string.Empty;
            try
            {
                return ProdPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

    }
}
