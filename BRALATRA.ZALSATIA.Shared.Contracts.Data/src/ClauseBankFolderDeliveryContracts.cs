/*
 * Data contracts for a clause bank folder delivery call: the request carries no members, and the
 * response returns one job identifier as text.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "ClauseBankFolderDeliveryRequest", Namespace = "")]
    public class ClauseBankFolderDeliveryRequest
    {
    }

    [DataContract(Name = "ClauseBankFolderDeliveryResponse", Namespace = "")]
    public class ClauseBankFolderDeliveryResponse
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }
    }
}
