/*
 * Defines a response contract made of a list of CaseMapSignal entries. Each entry holds four
 * strings, written in the order citation, value, text, status. The Name and empty Namespace
 * settings fix the element names on the wire whatever the classes are called.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CaseMapResponse", Namespace = "")]
public class CaseMapResponse
{
    [DataMember(Order = 1)]
    public List<CaseMapSignal> Signals { get; set; }
}

[DataContract(Name = "CaseMapSignal", Namespace = "")]
public class CaseMapSignal
{
    [DataMember(Order = 1)]
    public string Citation { get; set; }

    [DataMember(Order = 2)]
    public string Value { get; set; }

    [DataMember(Order = 3)]
    public string Text { get; set; }

    [DataMember(Order = 4)]
    public string Status { get; set; }
}
