/*
 * Reports whether a client id is valid, with a numeric message code and message text. All four
 * members are marked required, so deserializing input that omits any of them fails.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "ClientIdResponse", Namespace = "")]
public class ClientIdResponse
{
    [DataMember(IsRequired = true, Order = 1)]
    public string ClientId { get; set; }

    [DataMember(IsRequired = true, Order = 2)]
    public bool IsValid { get; set; }

    [DataMember(IsRequired = true, Order = 3)]
    public int MessageCode { get; set; }

    [DataMember(IsRequired = true, Order = 4)]
    public string Message { get; set; }
}
