/*
 * Request carrying a client id, which deserialization requires to be present, and an optional
 * ClientUsed string.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "ClientIdRequest", Namespace = "")]
public class ClientIdRequest
{
    [DataMember(IsRequired = true, Order = 1)]
    public string ClientId { get; set; }
    [DataMember(Name = "ClientUsed", Order = 2)]
    public string ClientUsed { get; set; }
}
