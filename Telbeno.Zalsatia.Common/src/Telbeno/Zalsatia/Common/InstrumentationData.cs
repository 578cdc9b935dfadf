using System;
using System.Runtime.Serialization;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>One instrumentation record (a usage event, an error or a timing).</summary>
    [DataContract]
    public class InstrumentationData
    {
        [DataMember] public string Functionality { get; set; }
        [DataMember] public string Category { get; set; }
        [DataMember] public string UserId { get; set; }
        [DataMember] public string ScreenResolution { get; set; }
        [DataMember] public string ZalsatiaVersion { get; set; }
        [DataMember] public string Details { get; set; }
        [DataMember] public string LNGUID { get; set; }
        [DataMember] public string Ip { get; set; }
        /// <summary>
        /// Unset DateTime members serialize as DateTime.MinValue.
        /// </summary>
        [DataMember] public DateTime BeginTimeStamp { get; set; }
        [DataMember] public string AppType { get; set; }
        [DataMember] public string WebId { get; set; }
        [DataMember] public string OS { get; set; }
        [DataMember] public DateTime EndTimeStamp { get; set; }
        [DataMember] public string HostName { get; set; }
        [DataMember] public string Resource { get; set; }
        [DataMember] public string Citation { get; set; }
        [DataMember] public string ContentType { get; set; }
        [DataMember] public string DocIdPage { get; set; }
        [DataMember] public string HomeCSI { get; set; }
        [DataMember] public string OfficeVersion { get; set; }
        [DataMember] public DateTime Timestamp { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string StackTrace { get; set; }
    }

    /// <summary>The timings and counts of the running operation (reset by InstrumentationHelper.SetPerformanceParameters).</summary>
    public static class PerformanceTimer
    {
        public static DateTime PreprocessStart { get; set; }
        public static DateTime ServiceStart { get; set; }
        public static DateTime ServiceEnd { get; set; }
        public static DateTime DTProcessStart { get; set; }
        public static DateTime DTProcessEnd { get; set; }
        public static int NoOfCitations { get; set; }
        public static int NoOfSignals { get; set; }
        public static int NoOfEntities { get; set; }

        public static void Reset()
        {
            // DateTime.Now is read once and assigned to all five, so any duration taken before a
            // later set is exactly zero.
            PreprocessStart = ServiceStart = ServiceEnd = DTProcessStart = DTProcessEnd = DateTime.Now;
            NoOfCitations = NoOfSignals = NoOfEntities = 0;
        }
    }

    /// <summary>Sign-in progress and result, raised to the ribbon and panes.</summary>
    public class SignInStatusEventArgs : EventArgs
    {
        public bool IsSignedIn { get; set; }
        public bool ShowProgress { get; set; }
        public bool IsInProgress { get; set; }
        public bool StayOnSignedInPage { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// A WPF brush, so the receiver must use it where WPF types are available.
        /// </summary>
        public System.Windows.Media.Brush MessageColor { get; set; }
    }
}
