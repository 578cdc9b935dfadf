/*
 * Resolves a help-files directory name into an existing DirectoryInfo, or null when none fits.
 * Empty names and names with invalid path characters are rejected at once. Otherwise it tries, in
 * turn, the name as given, the folder of the executing assembly, and that folder's parent.
 */
using System;
using System.IO;
using System.Reflection;

namespace Symenex.DocumentAnalysis.AddIn
{
    public static class HelpSystem
    {
        /// <summary>
        /// Gets directory info object for the given help files directory
        /// </summary>
        /// <param name="helpFilesDirectory">The name of the directory</param>
        /// <returns></returns>
        public static DirectoryInfo GetHelpDirectory(string helpFilesDirectory)
        {
            if (string.IsNullOrEmpty(helpFilesDirectory)) return null;
            if (helpFilesDirectory.IndexOfAny(Path.GetInvalidPathChars()) != -1) return null;

            var helpFilesDir = new DirectoryInfo(helpFilesDirectory);

            // GetDirectoryName returns null for a bare root such as "C:\", which is returned as
            // is; a path with a directory part is used directly only if it already exists.
            if (Path.GetDirectoryName(helpFilesDirectory) == null || (helpFilesDir.Exists && Path.GetDirectoryName(helpFilesDirectory).Length != 0))
            {
                return new DirectoryInfo(helpFilesDirectory);
            }

            // A rooted path that does not exist is never searched for next to the assembly.
            if (Path.IsPathRooted(helpFilesDirectory)) return null;

            // CodeBase is a file URI, and Uri.LocalPath turns it into a local folder path. For
            // "Help", the candidates are "<assembly folder>\Help" and then "<assembly
            // folder>\..\Help".
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new Uri(codeBase);

            helpFilesDir = new DirectoryInfo(Path.Combine( Path.GetDirectoryName(uri.LocalPath) ?? string.Empty, helpFilesDirectory));
            if (helpFilesDir.Exists) return helpFilesDir;

            helpFilesDir = new DirectoryInfo(Path.GetDirectoryName(uri.LocalPath) ?? string.Empty).Parent;

            helpFilesDir = new DirectoryInfo(Path.Combine(helpFilesDir.FullName, helpFilesDirectory));
            if (!helpFilesDir.Exists) return null;

            return helpFilesDir;
        }
    }
}
