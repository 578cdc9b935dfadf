/*
 * Expands environment variables in a path. When the resulting directory does not exist, it
 * searches recursively under the executing assembly's folder for a file with the same name and
 * uses the first match; otherwise it keeps the expanded path. A bare file name has an empty
 * directory, so it is always searched for.
 */
using System;
using System.IO;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public static class PathHelper
    {
        public static string ResolveFilePath(string stringPath)
        {
            stringPath = Environment.ExpandEnvironmentVariables(stringPath);
            var filename = Path.GetFileName(stringPath);
            if (!Directory.Exists(Path.GetDirectoryName(stringPath) ?? string.Empty))
            {
                // CodeBase is a file URI; LocalPath turns it into a local file path.
                var exe = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                var exeDir = new DirectoryInfo(Path.GetDirectoryName(exe.LocalPath) ?? string.Empty);
                var fileMatches = exeDir.GetFiles(filename, SearchOption.AllDirectories);
                if (fileMatches.Length != 0)
                {
                    stringPath = fileMatches[0].FullName;
                }
            }
            return stringPath;
        }
    }
}
