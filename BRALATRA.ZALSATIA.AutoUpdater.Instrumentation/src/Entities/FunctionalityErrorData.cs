/*
 * Carries one error report as a data contract: functionality, user, message, stack trace, time and
 * environment strings. When the service client sends it, it copies the fields into a LogErrorData
 * before XML serialization. OfficeVersion, ScreenResolution and OsVersion are not carried over.
 */
namespace BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Entities
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Name = "error", Namespace = "http://instrumentation.example/instrumentationservice/error")]
    public class FunctionalityErrorData
    {
        [DataMember(Name = "functionality")]
        public string Functionality { get; set; }

        [DataMember(Name = "user")]
        public string UserId { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "stacktrace")]
        public string StackTrace { get; set; }

        [DataMember(Name = "timestamp")]
        public DateTime Timestamp { get; set; }

        [DataMember(Name = "appType")]
        public string AppType { get; set; }

        /// <summary>
        /// Serialized under the element name "version", and copied to LmolaVersion when the error
        /// is sent.
        /// </summary>
        [DataMember(Name = "version")]
        public string ZalsatiaVersion { get; set; }

        [DataMember(Name = "officeversion")]
        public string OfficeVersion { get; set; }

        [DataMember(Name = "screenresolution")]
        public string ScreenResolution { get; set; }

        [DataMember(Name = "osversion")]
        public string OsVersion { get; set; }

        [DataMember(Name = "LNGUID")]
        public string LNGUID { get; set; }
    }
}
