using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>Builds the instrumentation records of the add-ins.</summary>
    public static class InstrumentationHelper
    {
        /// <summary>The transaction id of the current operation.</summary>
        public static Guid transId = Guid.Empty;

        /// <summary>The host Office version, set by the add-in at start.</summary>
        public static string OfficeVersion { get; set; }

        /// <summary>
        /// The optional arguments stay null when omitted. The user and session fields come from
        /// Preferences.Current as they are at the moment of the call.
        /// </summary>
        public static InstrumentationData PrepareInstrumentationData(string functionality, string category, string appType, string resource = null, string citation = null, string contentType = null, string docIdPage = null, string details = null)
        {
            // DateTime.Now is read once, so Timestamp, BeginTimeStamp and EndTimeStamp are equal
            // local times until a caller changes them.
            DateTime now = DateTime.Now;
            return new InstrumentationData
            {
                Functionality = functionality,
                Category = category,
                AppType = appType,
                Resource = resource,
                Citation = citation,
                ContentType = contentType,
                DocIdPage = docIdPage,
                Details = details,
                UserId = Preferences.Current.CurrentTelbenoUserId,
                LNGUID = Preferences.Current.LNSessionId,
                ZalsatiaVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                OfficeVersion = OfficeVersion,
                OS = Environment.OSVersion.ToString(),
                HostName = Dns.GetHostName(),
                ScreenResolution = ScreenResolution(),
                Timestamp = now,
                BeginTimeStamp = now,
                EndTimeStamp = now
            };
        }

        /// <summary>An error record: category, message, stack trace and application.</summary>
        public static InstrumentationData PrepareFunctionalityErrorData(string category, string message, string stackTrace, string appType)
        {
            // The functionality is always ClientErrors; the caller's category says what failed.
            InstrumentationData data = PrepareInstrumentationData(InstrumentationFunctionality.ClientErrors.ToString(), category, appType);
            data.Message = message;
            data.StackTrace = stackTrace;
            return data;
        }

        /// <summary>A timing record from <paramref name="start"/> to <paramref name="end"/>.</summary>
        public static InstrumentationData PreparePerformanceInstrumentationData(string functionality, string details, string appType, DateTime start, DateTime end)
        {
            // The category is always Productivity. Details is the eighth argument, after the four
            // unused nulls.
            InstrumentationData data = PrepareInstrumentationData(functionality, InstrumentationCategory.Productivity.ToString(), appType, null, null, null, null, details);
            data.BeginTimeStamp = start;
            // The duration is End - Begin, for example 10:00:00.200 to 10:00:01.450 gives 1250 ms.
            data.EndTimeStamp = end;
            return data;
        }

        /// <summary>The instrumentation part of a service request.</summary>
        public static InstrumentationDataRequest PrepareInstrumentationDataRequest()
        {
            // Requests built here always say Word, with functionality and category null.
            return ToRequest(PrepareInstrumentationData(null, null, OfficeAppType.Word.ToString()));
        }

        /// <summary>The instrumentation part of a service request for <paramref name="functionality"/>.</summary>
        public static InstrumentationDataRequest PopulateInstrumentationData(string functionality)
        {
            return ToRequest(PrepareInstrumentationData(functionality, null, OfficeAppType.Word.ToString()));
        }

        /// <summary>Starts a new timing: every PerformanceTimer value reset.</summary>
        public static void SetPerformanceParameters()
        {
            PerformanceTimer.Reset();
        }

        /// <summary>Writes the timings of the last operation to the trace.</summary>
        public static void ShowPerformanceMessage(string operation)
        {
            // Preprocess is measured from PreprocessStart to ServiceStart. A stage whose timers
            // were not set since the last Reset shows whatever the reset left.
            AddInTrace.WriteInfo(string.Format("{0}: service {1} ms, preprocess {2} ms, document {3} ms, citations {4}, signals {5}, entities {6}",
                operation,
                (PerformanceTimer.ServiceEnd - PerformanceTimer.ServiceStart).TotalMilliseconds,
                (PerformanceTimer.ServiceStart - PerformanceTimer.PreprocessStart).TotalMilliseconds,
                (PerformanceTimer.DTProcessEnd - PerformanceTimer.DTProcessStart).TotalMilliseconds,
                PerformanceTimer.NoOfCitations, PerformanceTimer.NoOfSignals, PerformanceTimer.NoOfEntities), TraceLevel.Verbose);
        }

        /// <summary>
        /// Copies field by field. Message and StackTrace are not copied, so an error record loses
        /// them if sent through here. ClientUsed is always "VSTO Client".
        /// </summary>
        private static InstrumentationDataRequest ToRequest(InstrumentationData data)
        {
            return new InstrumentationDataRequest
            {
                Functionality = data.Functionality, Category = data.Category, UserId = data.UserId, ScreenResolution = data.ScreenResolution,
                ZalsatiaVersion = data.ZalsatiaVersion, Details = data.Details, LNGUID = data.LNGUID, Ip = data.Ip, BeginTimeStamp = data.BeginTimeStamp,
                AppType = data.AppType, WebId = data.WebId, OS = data.OS, EndTimeStamp = data.EndTimeStamp, HostName = data.HostName, Resource = data.Resource,
                Citation = data.Citation, ContentType = data.ContentType, DocIdPage = data.DocIdPage, HomeCSI = data.HomeCSI, OfficeVersion = data.OfficeVersion,
                Timestamp = data.Timestamp, ClientUsed = "VSTO Client"
            };
        }

        private static string ScreenResolution()
        {
            try
            {
                // Only the primary screen counts. Any failure gives an empty string, so the record
                // is still built.
                var bounds = Screen.PrimaryScreen.Bounds;
                return bounds.Width + "x" + bounds.Height;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
