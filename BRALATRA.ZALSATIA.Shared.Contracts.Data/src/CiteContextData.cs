/*
 * Locates a citation in text by integer start and end positions, with a sequence number, a link
 * and an integer signal code. Members serialize in the order End, Href, Number, Start, Signal.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;
[DataContract(Name = "CiteContextData", Namespace = "")]
public class CiteContextData
{
    [DataMember(Order = 1)]
    public int End { get; set; }

    [DataMember(Order = 2)]
    public string Href { get; set; }

    [DataMember(Order = 3)]
    public int Number { get; set; }

    [DataMember(Order = 4)]
    public int Start { get; set; }
    
    [DataMember(Order = 5)]
    public int Signal { get; set; }
}
