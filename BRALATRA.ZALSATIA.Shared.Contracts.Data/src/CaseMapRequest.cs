/*
 * Request contract carrying a time value as a string and a list of citation strings, written in
 * that order under an empty XML namespace.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CaseMapRequest", Namespace = "")]
public class CaseMapRequest
{
    [DataMember(Order = 1)]
    public string TimeObject { get; set; }

    [DataMember(Order = 2)]
    public List<string> Cites { get; set; }
}
