/*
 * Returns only a job's identifier, serialized as the single JobId element.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "JobResponse", Namespace = "")]
    public class JobResponse
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }
    }
}
