/*
 * Returns a content package as bytes, together with its adaptation, LSAFlavor, an integer version
 * and a flag telling whether an update is available.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "MoazResponse", Namespace = "")]
public class MoazResponse
{
    [DataMember(Order = 1)]
    public string Adaptation { get; set; }
    
    [DataMember(Order = 2)]
    public string LSAFlavor { get; set; }

    [DataMember(Order = 3)]
    public int Version { get; set; }

    [DataMember(Order = 4)]
    public byte[] Content { get; set; }

    [DataMember(Order = 5)]
    public bool IsUpdateAvailable { get; set; }
}
