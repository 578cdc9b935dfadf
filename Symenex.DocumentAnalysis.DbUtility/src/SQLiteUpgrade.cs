#region using
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Symenex.DocumentAnalysis.DataLayer.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Interfaces;
#endregion

namespace Symenex.DocumentAnalysis.DbUtility
{
    /// <summary>
    /// Brings a SQLite store up to date with the update scripts shipped beside the data layer.
    /// </summary>
    public class SQLiteUpgrade
    {
        private const string ScriptLanguage = "SQLite";
        // Scripts live under DatabaseResources\CC\UpdateScripts (EProduct.ContractCompanion).
        private const string ProductAbbreviation = "CC";

        private readonly string _storeFile;

        public SQLiteUpgrade(string storeFile)
        {
            _storeFile = storeFile;
        }

        /// <summary>
        /// What the last Upgrade did, or why it failed.
        /// </summary>
        public string Message { get; private set; } = string.Empty;

        /// <summary>
        /// Runs, in order, the scripts newer than the store's version (and not above the given
        /// version, when one is given), then records the given version, or else the last script's.
        /// </summary>
        public bool Upgrade(string version)
        {
            var message = new StringBuilder();
            var scriptName = string.Empty;

            try
            {
                double targetVersion = double.MaxValue;
                if (!string.IsNullOrEmpty(version) && !double.TryParse(version, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out targetVersion))
                {
                    Message = string.Format("Invalid version '{0}'.{1}", version, Environment.NewLine);
                    return false;
                }

                IDataStore store = new DataLayer.Implementations.SQLite(_storeFile);
                var storeVersion = store.GetDatabaseVersion();
                // A new store has no VersionHistory yet: every script is newer than it.
                double.TryParse(storeVersion, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var startingVersion);

                var newVersion = string.Empty;
                foreach (var script in ScriptsHelper.GetScriptsBasedOnVersion(ScriptLanguage, startingVersion, ProductAbbreviation))
                {
                    scriptName = ScriptsHelper.GetScriptName(script);
                    var scriptVersion = Path.GetFileNameWithoutExtension(scriptName).Split(' ')[2];
                    // The scripts start at the store's own version, whose script already ran.
                    var parsedVersion = double.Parse(scriptVersion, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                    if (parsedVersion == startingVersion || parsedVersion > targetVersion)
                        continue;

                    store.RunScript(File.ReadAllText(script));
                    message.AppendLine("Ran " + scriptName);
                    newVersion = scriptVersion;
                }
                scriptName = string.Empty;

                if (newVersion.Length == 0)
                {
                    Message = string.Format("Database version {0} is up to date; no update scripts to run.{1}", storeVersion.Length == 0 ? "(none)" : storeVersion, Environment.NewLine);
                    return true;
                }

                if (!string.IsNullOrEmpty(version))
                    newVersion = version;

                if (!store.AddCustomization(newVersion))
                {
                    Message = message + "Could not record version " + newVersion + " in VersionHistory." + Environment.NewLine;
                    return false;
                }

                Message = string.Format("{0}Database upgraded from version {1} to {2}.{3}", message, storeVersion.Length == 0 ? "(none)" : storeVersion, newVersion, Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                Message = string.Format("{0}{1}{2}{3}", message, scriptName.Length == 0 ? string.Empty : "Update script " + scriptName + " failed: ", ex.Message, Environment.NewLine);
                return false;
            }
        }
    }
}
