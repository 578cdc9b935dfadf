/*
 * Finds a product's update scripts in a folder beside the assembly and returns their paths in run
 * order. The folder path is worked out once from the assembly location and cached, with a "{0}"
 * slot that GetScriptsBasedOnVersion fills with the product abbreviation. Each file name is split
 * on spaces into a language, a second field, a version and an optional "Part N" pair. Files whose
 * language matches and whose version is at least the starting version are kept, then sorted by
 * version and then by part number.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.DataLayer.Helpers
{
    public static class ScriptsHelper
    {
        private const string ScriptsRelativePath = @"DatabaseResources\{0}\UpdateScripts";
        private static string _scriptsDefaultPath;

        /// <summary>
        /// The result is cached after the first read. That includes the empty string used when the
        /// assembly location can't be resolved, so a failure is not retried.
        /// </summary>
        private static string ScriptsDefaultPath
        {
            get
            {
                if (_scriptsDefaultPath == null)
                {
                    string baseScriptsExecPath;

                    try
                    {
                        var dir = new UriBuilder(typeof(SettingsHelper).Assembly.CodeBase);
                        baseScriptsExecPath = Path.GetDirectoryName(Uri.UnescapeDataString(dir.Path));
                    }
                    catch (Exception)
                    {
                        baseScriptsExecPath = string.Empty;
                    }
                    _scriptsDefaultPath = string.IsNullOrEmpty(baseScriptsExecPath) ? string.Empty : Path.Combine(baseScriptsExecPath, ScriptsRelativePath);
                }
                return _scriptsDefaultPath;
            }
        }

        public static List<string> GetScriptsBasedOnVersion(string scriptLanguage, double startingVersion, string productAbbreviation)
        {
            var executableScriptsPath = new List<string>();
            var scriptWrappers = new List<ScriptWrapper>();

            var scriptsDefaultPath = string.Format(ScriptsDefaultPath, productAbbreviation);
            foreach (var file in Directory.GetFiles(scriptsDefaultPath))
            {

                // For "SQL Update 1.5 Part 2.sql" this gives ["SQL", "Update", "1.5", "Part",
                // "2.sql"]. The code below reads index 2, so every file in the folder needs at
                // least three space-separated fields.
                var scriptName = GetScriptName(file).Split(' ');

                // Without a "Part N.ext" pair the version field still carries the extension ("1.0.sql").
                if (string.CompareOrdinal(scriptLanguage, scriptName[0]) == 0
                    && double.TryParse(string.CompareOrdinal(scriptName[scriptName.Length - 2], "Part") == 0 ? scriptName[2] : Path.GetFileNameWithoutExtension(scriptName[2]), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var scriptVersion)
                    && scriptVersion >= startingVersion)
                {
                    // Scripts without a "Part" pair count as part 1. A part field that fails to
                    // parse leaves 0, because TryParse sets its out value to zero on failure. For
                    // "2.sql", the text before the first dot, "2", becomes the part number.
                    int scriptPartNumber = 1;
                    var length = scriptName.Length;
                    if (string.CompareOrdinal(scriptName[length - 2], "Part") == 0)
                    {
                        var partString = scriptName[length - 1];
                        var indexOfDecimalPoint = partString.IndexOf('.');
                        int.TryParse(partString.Substring(0, indexOfDecimalPoint), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out scriptPartNumber);
                    }
                    scriptWrappers.Add(new ScriptWrapper { ScriptPartNumber = scriptPartNumber, ScriptPath = Path.Combine(scriptsDefaultPath, file), ScriptVersion = scriptVersion });
                }
            }
            // Sorting by version and then by part puts "1.5 Part 1" and "1.5 Part 2" before "2.0".
            scriptWrappers = scriptWrappers.OrderBy(x => x.ScriptVersion).ThenBy(z => z.ScriptPartNumber).ToList();
            foreach (var path in scriptWrappers)
            {
                executableScriptsPath.Add(path.ScriptPath);
            }

            return executableScriptsPath;
        }

        public static string GetScriptName(string scriptPath)
        {
            // With no backslash or slash, LastIndexOfAny gives -1 and the whole path is returned.
            var indexOfLastSlash = scriptPath.LastIndexOfAny(new[] { '\\', '/' });
            // For "C:\Scripts\SQL Update 1.5.sql" this returns "SQL Update 1.5.sql".
            return scriptPath.Substring(indexOfLastSlash + 1, scriptPath.Length - (indexOfLastSlash + 1));
        }
    }

    /// <summary>
    /// Holds the two sort keys next to each path, so the list can be ordered before only the paths
    /// are returned.
    /// </summary>
    class ScriptWrapper
    {
        public double ScriptVersion { get; set; }
        public int ScriptPartNumber { get; set; }
        public string ScriptPath { get; set; }
    }
}
