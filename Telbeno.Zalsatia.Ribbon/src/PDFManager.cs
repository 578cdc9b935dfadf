using System.Diagnostics;
using System.IO;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// The PDF-to-Word converter the ribbon hands PDF files to (NPDFAssist.exe). Its folder is the
    /// configuration's "PdfConverterInstallLocation" item.
    /// </summary>
    internal static class PDFManager
    {
        private const string ConverterExe = "NPDFAssist.exe";

        /// <summary>The converter's folder, ending in a separator; empty when not configured.</summary>
        public static string InstallLocation
        {
            get
            {
                string path = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("PdfConverterInstallLocation");
                return path.Length == 0 || path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
            }
        }

        public static bool IsPdfConverterInstalled()
        {
            return InstallLocation.Length > 0 && File.Exists(InstallLocation + ConverterExe);
        }

        /// <summary>Starts the converter's assistant unless it is already running, so the files queued next open at once.</summary>
        public static void Activate()
        {
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ConverterExe)).Length == 0)
            {
                Process.Start(InstallLocation + ConverterExe);
            }
        }
    }
}
