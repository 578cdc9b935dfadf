/*
 * Holds email recipient, subject and notes strings. DataContract governs data contract
 * serialization, and the Serializable attribute also marks the type for runtime serialization.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CourierOptions", Namespace = "")]
[System.SerializableAttribute()]
public class CourierOptions
{
    [DataMember(Order = 1)]
    public string EmailTo { get; set; }

    [DataMember(Order = 2)]
    public string EmailSubject { get; set; }

    [DataMember(Order = 3)]
    public string EmailNotes { get; set; }
}
