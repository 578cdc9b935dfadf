/*
 * Detects whether an earlier add-in run ended without cleanup, using a marker file per product in
 * the user's temp folder. CreateStartedMarkerIfNotExists runs at startup, records the product that
 * chooses the marker path, and creates the marker if needed. RemoveStartedMarker deletes it on a
 * normal exit. The boolean from the create call tells the caller whether to report through
 * LogError. A leftover marker is not reported when it could belong to a live second process of the
 * same user.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;
using System.Management;
using Symenex.Licensing;
using Symenex.Telemetry;

namespace Symenex.DocumentAnalysis.AddIn.UI.Loggers
{
    public static class CrashLogger
    {
        private static readonly string MarkerPathContractCompanion =
            Path.Combine(Path.GetTempPath(), "SymenexCCAddInLaunched.txt");

        private static readonly string MarkerPathWritingCompanion =
            Path.Combine(Path.GetTempPath(), "SymenexWCAddInLaunched.txt");

        /// <summary>
        /// Shared by all members. It is set only by CreateStartedMarkerIfNotExists, so MarkerPath
        /// uses the enum's default value until that call.
        /// </summary>
        private static SymenexProduct _product;

        private static string MarkerPath
        {
            get
            {
                // WritingCompanion has its own marker; every other product shares the
                // ContractCompanion marker.
                return _product == SymenexProduct.WritingCompanion
                           ? MarkerPathWritingCompanion
                           : MarkerPathContractCompanion;
            }
        }

        /// <summary>
        /// Returns false only when the marker already exists and no second same-named process runs
        /// for the current user. In every other case it returns true, including when it has just
        /// created a fresh marker.
        /// </summary>
        public static bool CreateStartedMarkerIfNotExists(SymenexProduct product)
        {
            _product = product;

            if (File.Exists(MarkerPath))
            {
                return !IsWordInSingleProcess() /*needLog*/;
            }

            // Disposing the returned stream at once releases the file handle, so
            // RemoveStartedMarker can delete the file later.
            File.Create(MarkerPath).Dispose();
            return true /*needLog*/;
        }

        public static void LogError(ITelemetryRecorder recorder)
        {
            recorder?.RecordException(new Exception("Previous AddIn run was ended with some failure"));
        }

        public static void RemoveStartedMarker()
        {
            // Failures to delete are swallowed so shutdown never throws; the marker then stays and
            // is seen on the next start.
            try
            {
                if (File.Exists(MarkerPath))
                {
                    File.Delete(MarkerPath);
                }
            }
            catch (Exception)
            {
                //don't throw
            }
        }

        private static bool IsWordInSingleProcess()
        {
            // One same-named process means only this one runs, so the WMI owner lookups are
            // skipped.
            Process[] procs = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            if (procs.Length == 1)
            {
                return true;
            }

            string sidCurrent = WindowsIdentity.GetCurrent().User?.Value;

            int count = 0;
            // Counts same-named processes owned by the current user's SID and stops at the second
            // match. A failed owner lookup yields an empty string, which never equals the current
            // SID, so that process is treated as another user's.
            foreach (Process proc in procs)
            {
                if (GetProcessSidByPid(proc.Id) == sidCurrent)
                {
                    count++;
                    if (count >= 2)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static string GetProcessSidByPid(int pid)
        {
            try
            {
                // GetOwnerSid writes the owner SID into the first slot of the argument array. The
                // method returns an empty string when no process matches the id or the query
                // throws.
                SelectQuery query = new SelectQuery($"Select * from Win32_Process Where ProcessID = '{pid}'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                ManagementObjectCollection processList = searcher.Get();

                foreach (ManagementObject obj in processList)
                {
                    var argList = new string[1];
                    obj.InvokeMethod("GetOwnerSid", argList);
                    return argList[0];
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }
    }
}
