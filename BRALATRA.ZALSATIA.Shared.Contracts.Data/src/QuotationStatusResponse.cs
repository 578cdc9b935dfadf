/*
 * Reports one job's quotation progress with the overall job status, the quotation status and the
 * elapsed time, a subset of the fields in the background status response.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "QuotationStatusResponse", Namespace = "")]
    public class QuotationStatusResponse
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }

        [DataMember(Name = "JobStatus", Order = 2)]
        public string JobStatus { get; set; }

        [DataMember(Name = "QuotationStatus", Order = 3)]
        public string QuotationStatus { get; set; }

        [DataMember(Name = "ElapsedTime", Order = 4)]
        public TimeSpan ElapsedTime { get; set; }
    }
}
