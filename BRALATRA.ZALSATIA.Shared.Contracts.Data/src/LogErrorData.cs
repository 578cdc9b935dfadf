using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// Error Logging data for instrumentation service
    /// </summary>
    [DataContract(Name = "LogErrorData", Namespace = "")]
    public class LogErrorData
    {
        /// <summary>
        /// Gets or sets the functionality
        /// </summary>
        [DataMember(Name = "Functionality", Order = 1)]
        public string Functionality { get; set; }
        /// <summary>
        /// Gets or sets category type
        /// </summary>
        [DataMember(Name = "Category", Order = 2)]
        public string Category { get; set; }
        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember(Name = "UserId", Order = 3)]
        public string UserId { get; set; }
        /// <summary>
        /// Gets or sets the user message.
        /// </summary>
        [DataMember(Name = "Message", Order = 4)]
        public string Message { get; set; }
        /// <summary>
        /// Gets or sets the stackTrace.
        /// </summary>
        [DataMember(Name = "StackTrace", Order = 5)]
        public string StackTrace { get; set; }
        /// <summary>
        /// Gets or sets the date and time.
        /// </summary>
        [DataMember(Name = "TimeStamp", Order = 6)]
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Gets or sets AppType like Word, CWSAnalysis etc
        /// </summary>
        [DataMember(Name = "AppType", Order = 7)]
        public string AppType { get; set; }

        /// <summary>
        /// Gets or sets the version LMOLA version
        /// </summary>
        [DataMember(Name = "LmolaVersion", Order = 8)]
        public string LmolaVersion { get; set; }
        /// <summary>
        /// Gets or sets the LnGuid
        /// </summary>
        [DataMember(Name = "LnGuid", Order = 9)]
        public string LnGuid { get; set; }
        /// <summary>
        /// Gets or sets ClientUsed like Browser type etc
        /// </summary>
        [DataMember(Name = "ClientUsed", Order = 10)]
        public string ClientUsed { get; set; }
    }
}
