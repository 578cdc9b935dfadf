/*
 * Asks for delivery of a job's output, naming the job, a location string, the client and whether
 * the result should be zipped; Iszip is false when omitted.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "DeliveryRequest", Namespace = "")]
    public class DeliveryRequest
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }

        [DataMember(Name = "Location", Order = 2)]
        public string Location { get; set; }

        [DataMember(Name = "Iszip", Order = 3)]
        public bool Iszip { get; set; }

        [DataMember(Name = "ClientUsed", Order = 4)]
        public string ClientUsed { get; set; }
    }
}
