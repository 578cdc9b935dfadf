/*
 * Moves a user's settings between XML and the data store. Import deserializes XML, from a stream
 * or a string, and validates it against an XSD path that defaults to a schema file beside the
 * assembly. It then hands the result to IDataStore.ReplaceUserSettings. The export methods read
 * settings through IDataStore.ReadUserSettings and serialize them to a string, a stream or a file.
 * Upgrade first runs older settings XML through an XSLT stylesheet embedded in the assembly and
 * passes the converted output to Import.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.DataLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Symenex.DocumentAnalysis.DataLayer.Helpers
{
    public static class SettingsHelper
    {
        private const string UserSettingsSchemaRelativePath = @"Helpers\UserSettingsSchema.xsd";
        private static string _userSettingsDefaultSchemaPath;
        /// <summary>
        /// Resolves Helpers\UserSettingsSchema.xsd relative to the assembly's directory. The
        /// CodeBase URI is unescaped so that encoded characters, such as %20 for a space, become
        /// real path characters. The result, or an empty string when this fails, is cached for
        /// later calls.
        /// </summary>
        private static string UserSettingsDefaultSchemaPath
        {
            get
            {
                if (_userSettingsDefaultSchemaPath == null)
                {
                    string baseUserSettingsSchemaExecPath;

                    try
                    {
                        var dir = new UriBuilder(typeof(SettingsHelper).Assembly.CodeBase);
                        baseUserSettingsSchemaExecPath = Path.GetDirectoryName(Uri.UnescapeDataString(dir.Path));
                    }
                    catch (Exception)
                    {
                        baseUserSettingsSchemaExecPath = string.Empty;
                    }
                    _userSettingsDefaultSchemaPath = string.IsNullOrEmpty(baseUserSettingsSchemaExecPath) ? string.Empty : Path.Combine(baseUserSettingsSchemaExecPath, UserSettingsSchemaRelativePath);
                }
                return _userSettingsDefaultSchemaPath;
            }
        }

        public static bool Upgrade(Stream serializedSettings, IDataStore dataStore, UserData user, string xmlSchemaDefinitionPath = null)
        {
            var isSuccessful = false;

            // Setting XmlResolver to null stops the loaded document from fetching external DTDs or
            // entities.
            var document = new XmlDocument { XmlResolver = null };
            document.Load(serializedSettings);

            // The stylesheet is read from a manifest resource compiled into this assembly, so this
            // name must match the embedded resource's namespace-qualified name.
            var myXslTransform = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream("Symenex.DocumentAnalysis.DataLayer.Helpers.EagleEyeToContractCompanion.xslt"));

            var doc = new XslCompiledTransform();

            doc.Load(myXslTransform);

            var xpath = new XPathDocument(new XmlNodeReader(document));

            using (var memoryStream = new MemoryStream())
            {
                // The transform leaves the stream positioned at its end; it is rewound so Import
                // reads the converted settings.
                doc.Transform(xpath, null, memoryStream);
                memoryStream.Position = 0;
                // Returns whatever Import reports. An exception from loading or transforming
                // propagates to the caller instead of producing false.
                isSuccessful = Import(memoryStream, dataStore, user, xmlSchemaDefinitionPath);
            }

            return isSuccessful;

        }

        public static bool Import(Stream serializedSettings, IDataStore dataStore, UserData user, string xmlSchemaDefinitionPath = null)
        {
            // A null or empty schema path falls back to the default schema beside the assembly.
            if (String.IsNullOrEmpty(xmlSchemaDefinitionPath))
                xmlSchemaDefinitionPath = UserSettingsDefaultSchemaPath;

            var settingsDeserialized = Serialization.DeserializeFromXmlStream<UserSettings>(serializedSettings, xmlSchemaDefinitionPath);
            // The && short-circuits, so when deserialization yields null the data store is left
            // untouched and the method returns false.
            return settingsDeserialized != null && dataStore.ReplaceUserSettings(user, settingsDeserialized);
        }

        public static bool Import(String serializedSettings, IDataStore dataStore, UserData user, string xmlSchemaDefinitionPath = null)
        {
            if (String.IsNullOrEmpty(xmlSchemaDefinitionPath))
                xmlSchemaDefinitionPath = UserSettingsDefaultSchemaPath;

            // Same flow as the stream overload, with the XML given as a string.
            var settingsDeserialized = Serialization.DeserializeFromXmlString<UserSettings>(serializedSettings, xmlSchemaDefinitionPath);
            return settingsDeserialized != null && dataStore.ReplaceUserSettings(user, settingsDeserialized);
        }

        public static String ExportAsString(IDataStore dataStore, UserData user)
        {
            return Serialization.SerializeToXmlString<UserSettings>(dataStore.ReadUserSettings(user), true, true, true);
        }

        public static Stream ExportAsStream(IDataStore dataStore, UserData user)
        {
            return Serialization.SerializeToXmlStream<UserSettings>(dataStore.ReadUserSettings(user), true, true, true);
        }

        public static string ExportToTempFile(IDataStore dataStore, UserData user)
        {
            var fileName = Path.GetTempFileName();
            // GetTempFileName already returns a full path and creates an empty file there.
            // ExportToFile opens that file with FileMode.Create, which overwrites it.
            fileName = Path.Combine(Path.GetTempPath(), fileName);

            return ExportToFile(fileName, dataStore, user);
        }

        public static string ExportToFile(string filepath, IDataStore dataStore, UserData user)
        {
            var settings = dataStore.ReadUserSettings(user);
            Serialization.SerializeToXmlFile(settings, filepath, FileMode.Create, true, true, true);
            // Returns the path when serialization reports success and an empty string when it
            // reports failure.
            if (!Serialization.SerializeToXmlFile(settings, filepath, FileMode.Create, true, true, true))
                return string.Empty;
            return filepath;
        }
    }

    /// <summary>
    /// Holds the defined-term settings and the dictionary addendums that are exported and imported
    /// together as one XML document.
    /// </summary>
    public class UserSettings
    {
        public List<DefinedTermSetting> DefinedTermSettings { get; set; }
        public List<Core.Common.DataContracts.DictionaryRequest> Addendums { get; set; }

        public static UserSettings Create(List<DefinedTermSetting> definedTermSettings, List<DictionarySetting> dictionarySettings)
        {
            var settings = new UserSettings
            {
                DefinedTermSettings = definedTermSettings
            };

            // When dictionarySettings is null, Addendums stays null rather than becoming an empty
            // list. Category maps to CategoryName, ResourceType is copied as is, and ResourceName
            // maps to Value.
            if (dictionarySettings != null)
            {
                settings.Addendums = dictionarySettings.Select(
                    newEntry => new Core.Common.DataContracts.DictionaryRequest
                    {
                        CategoryName = newEntry.Category,
                        ResourceType = newEntry.ResourceType,
                        Value = newEntry.ResourceName
                    }
                ).ToList();
            }
            return settings;
        }
    }
}
