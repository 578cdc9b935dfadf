using System;
using System.Runtime.Serialization;
namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// Instrumentation data for request
    /// </summary>
    [DataContract(Name = "InstrumentationData", Namespace = "")]
    public class InstrumentationDataRequest
    {

        /// <summary>
        /// Gets or sets the functionality. This a mandatory field that has values src-Errd, citations-ApiCite, doc-Document, connect-Lawnet Connect etc.
        /// </summary>
        [DataMember(Name = "Functionality", Order = 1)]
        public string Functionality { get; set; }

        /// <summary>
        /// Gets or sets the category, a mandatory field that has values can be custom based on requirement like Search, Insert etc.
        /// </summary>
        [DataMember(Name = "Category", Order = 2)]
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember(Name = "UserId", Order = 3)]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the screen resolution.
        /// </summary>
        [DataMember(Name = "ScreenResolution", Order = 4)]
        public string ScreenResolution { get; set; }

        /// <summary>
        /// Gets or sets the version of the ZALSATIA code.
        /// </summary>
        [DataMember(Name = "ZalsatiaVersion", Order = 5)]
        public string ZalsatiaVersion { get; set; }

        /// <summary>
        /// Gets or sets details regarding "Operation" could be custom based on requirement like Search, Get, Insert etc
        /// </summary>
        [DataMember(Name = "Details", Order = 6)]
        public string Details { get; set; }

        /// <summary>
        /// Gets or sets the BRALATRA GUID.
        /// </summary>
        [DataMember(Name = "LNGUID", Order = 7)]
        public string LNGUID { get; set; }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        [DataMember(Name = "Ip", Order = 8)]
        public string Ip { get; set; }

        /// <summary>
        /// Gets or sets the begin date..
        /// </summary>
        [DataMember(Name = "BeginDate", Order = 9)]
        public DateTime BeginTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the application type.
        /// </summary>
        [DataMember(Name = "AppType", Order = 10)]
        public string AppType { get; set; }

        /// <summary>
        /// Gets or sets the web id.
        /// </summary>
        [DataMember(Name = "WebId", Order = 11)]
        public string WebId { get; set; }

        /// <summary>
        /// Gets or sets the OS, operating system.
        /// </summary>
        [DataMember(Name = "OS", Order = 12)]
        public string OS { get; set; }

        /// <summary>
        /// Gets or sets the end date and time.
        /// </summary>
        [DataMember(Name = "EndTimeStamp", Order = 13)]
        public DateTime EndTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the host name or server name.
        /// </summary>
        [DataMember(Name = "HostName", Order = 14)]
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets Resource, like FDECitationApp, FDEApp etc
        /// </summary>
        [DataMember(Name = "Resource", Order = 15)]
        public string Resource { get; set; }

        /// <summary>
        /// Gets or sets Citation value.
        /// </summary>
        [DataMember(Name = "Citation", Order = 16)]
        public string Citation { get; set; }

        /// <summary>
        /// Gets or sets ContentType like File Path, Reference etc
        /// </summary>
        [DataMember(Name = "ContentType", Order = 17)]
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets DocIdPage
        /// </summary>
        [DataMember(Name = "DocIdPage", Order = 18)]
        public string DocIdPage { get; set; }

        /// <summary>
        /// Gets or sets HomeCSI
        /// </summary>
        [DataMember(Name = "HomeCSI", Order = 19)]
        public string HomeCSI { get; set; }

        /// <summary>
        /// Gets or sets Version of Word Application
        /// </summary>
        [DataMember(Name = "OfficeVersion", Order = 20)]
        public string OfficeVersion { get; set; }

        /// <summary>
        /// Gets or sets the date and time.
        /// </summary>
        [DataMember(Name = "Timestamp", Order = 21)]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets Browser type and version
        /// </summary>
        [DataMember(Name = "ClientUsed", Order = 22)]
        public string ClientUsed { get; set; }
    }
}
