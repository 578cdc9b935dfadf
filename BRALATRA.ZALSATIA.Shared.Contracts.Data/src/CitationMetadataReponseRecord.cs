/*
 * Describes one case returned by a citation metadata lookup: first and second party names, several
 * flag strings, docket number, court, decision date and an LNI value, plus the citation records
 * tied to the case.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

/// <summary>
/// The contract name is the string given here rather than the class name, so serialized elements
/// keep exactly that spelling.
/// </summary>
[DataContract(Name = "CitationMetdataReponseRecord", Namespace = "")]
public class CitationMetadataReponseRecord
{
    /// <summary>
    /// Written on the wire as lowercase "id", so renaming the property leaves the contract
    /// unchanged.
    /// </summary>
    [DataMember(Name = "id", Order = 1)]
    public int ID { get; set; }

    [DataMember(Order =2)]
    public string FirstParty { get; set; }

    [DataMember(Order = 3)]
    public string SecondParty { get; set; }

    [DataMember(Order = 4)]
    public string InReFlag { get; set; }

    [DataMember(Order = 5)]
    public string ExParteFlag { get; set; }

    [DataMember(Order = 6)]
    public string ExRelFlag { get; set; }

    [DataMember(Order = 7)]
    public string PerCuriamFlag { get; set; }

    [DataMember(Order = 8)]
    public string DocketNumber { get; set; }

    [DataMember(Order = 9)]
    public string Court { get; set; }

    [DataMember(Order = 10)]
    public string DecisionDate { get; set; }

    [DataMember(Order = 11)]
    public string LNI { get; set; }

    /// <summary>
    /// A public field rather than a property. DataMember works on fields too, and its Name keeps
    /// the element called CitationRecords whatever the field is named.
    /// </summary>
    [DataMember(Name = "CitationRecords", Order = 12)]
    public List<CitationRecords> citations;
}
