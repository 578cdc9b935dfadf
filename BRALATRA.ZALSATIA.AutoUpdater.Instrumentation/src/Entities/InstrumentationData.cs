/*
 * Holds one usage log entry as a data contract. InstrumentationHelper.PrepareInstrumentationData
 * fills it and the service client queues it. Before posting, the client copies every property into
 * a LogEntryData and serializes that with XmlSerializer. The member names and Order values given
 * here therefore do not shape the XML that is posted.
 */
namespace BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Entities
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Name = "logEntry", Namespace = "http://instrumentation.example/instrumentationservice/logEntry")]
    public class InstrumentationData
    {
        [DataMember(Name = "Functionality", Order = 1)]
        public string Functionality { get; set; }
        [DataMember(Name = "Category", Order = 2)]
        public string Category { get; set; }
        [DataMember(Name = "UserId", Order = 3)]
        public string UserId { get; set; }
        [DataMember(Name = "ScreenResolution", Order = 4)]
        public string ScreenResolution { get; set; }
        [DataMember(Name = "ZalsatiaVersion", Order = 5)]
        public string ZalsatiaVersion { get; set; }
        [DataMember(Name = "Details", Order = 6)]
        public string Details { get; set; }
        /// <summary>
        /// Set by the helper to the string form of the same Guid it stores in
        /// InstrumentationHelper.transId, so the two can be matched.
        /// </summary>
        [DataMember(Name = "LNGUID", Order = 7)]
        public string LNGUID { get; set; }
        [DataMember(Name = "Ip", Order = 8)]
        public string Ip { get; set; }

        /// <summary>
        /// PrepareInstrumentationData sets neither this nor EndTimeStamp, so both keep
        /// default(DateTime) unless a caller assigns them. Order skips 9; members are written in
        /// ascending Order, so the gap does not change their sequence.
        /// </summary>
        [DataMember(Name = "BeginDate", Order = 10)]
        public DateTime BeginTimeStamp { get; set; }
        [DataMember(Name = "AppType", Order = 11)]
        public string AppType { get; set; }
        [DataMember(Name = "WebId", Order = 12)]
        public string WebId { get; set; }
        [DataMember(Name = "OS", Order = 13)]
        public string OS { get; set; }
        [DataMember(Name = "EndTimeStamp", Order = 14)]
        public DateTime EndTimeStamp { get; set; }
        [DataMember(Name = "HostName", Order = 15)]
        public string HostName { get; set; }
        [DataMember(Name = "Resource", Order = 16)]
        public string Resource { get; set; }
        [DataMember(Name = "Citation", Order = 17)]
        public string Citation { get; set; }
        [DataMember(Name = "ContentType", Order = 18)]
        public string ContentType { get; set; }
        [DataMember(Name = "DocIdPage", Order = 19)]
        public string DocIdPage { get; set; }
        [DataMember(Name = "HomeCSI", Order = 20)]
        public string HomeCSI { get; set; }
        [DataMember(Name = "OfficeVersion", Order = 21)]
        public string OfficeVersion { get; set; }
        /// <summary>
        /// Set to DateTime.Now, which is local time, at the moment the entry is prepared.
        /// </summary>
        [DataMember(Name = "Timestamp", Order = 22)]
        public DateTime Timestamp { get; set; }
    }
}
