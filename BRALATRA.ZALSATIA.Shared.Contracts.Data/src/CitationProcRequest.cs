/*
 * Wraps one input string; on the wire the contract is named CitationRequest, not after the class.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CitationRequest", Namespace = "")]
public class CitationProcRequest
{
    [DataMember(Order = 1)]
    public string inputdata { get; set; }
}
