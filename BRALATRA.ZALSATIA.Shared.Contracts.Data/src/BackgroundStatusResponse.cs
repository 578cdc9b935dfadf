/*
 * Reports a background job's progress: an overall job status, separate status strings for
 * citation, entity and quotation work, and the elapsed time, in a fixed element order.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "BackgroundStatusResponse", Namespace = "")]
    public class BackgroundStatusResponse
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }

        [DataMember(Name = "JobStatus", Order = 2)]
        public string JobStatus { get; set; }

        [DataMember(Name = "CitationStatus", Order = 3)]
        public string CitationStatus { get; set; }

        [DataMember(Name = "EntityStatus", Order = 4)]
        public string EntityStatus { get; set; }

        [DataMember(Name = "QuotationStatus", Order = 5)]
        public string QuotationStatus { get; set; }

        /// <summary>
        /// DataContractSerializer writes a TimeSpan as an XML duration, so 90 seconds appears as
        /// PT1M30S.
        /// </summary>
        [DataMember(Name = "ElapsedTime", Order = 6)]
        public TimeSpan ElapsedTime { get; set; }
    }
}
