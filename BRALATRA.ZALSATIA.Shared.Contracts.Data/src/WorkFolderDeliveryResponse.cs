/*
 * Response contract returning a single job identifier as text, serialized as the JobId element.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderDeliveryResponse", Namespace = "")]
    public class WorkFolderDeliveryResponse
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }
    }
}
