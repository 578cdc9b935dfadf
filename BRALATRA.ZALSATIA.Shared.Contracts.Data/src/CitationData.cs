/*
 * Carries one recognized citation: case name, court, display text, jurisdiction, reporter, several
 * links and report URLs, signal data, text offsets, document and pin identifiers and delivery
 * fields. Members serialize by their Order values under data contract rules with an empty
 * namespace. The class can be copied through ICloneable.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CitationData", Namespace = "")]
public class CitationData : System.ICloneable
{
    [DataMember(Order = 1)]
    public string CaseName { get; set; }

    [DataMember(Order = 2)]
    public string Court { get; set; }

    [DataMember(Order = 3)]
    public string Display { get; set; }

    [DataMember(Order = 4)]
    public string Essence { get; set; }

    [DataMember(Order = 5)]
    public string Id { get; set; }

    [DataMember(Order = 6)]
    public string Jurisdiction { get; set; }

    [DataMember(Order = 7)]
    public string Link { get; set; }

    [DataMember(Order = 8)]
    public string Name { get; set; }

    [DataMember(Order = 9)]
    public string Reporter { get; set; }

    [DataMember(Order = 10)]
    public string Shepardlink { get; set; }

     [DataMember(Order = 11)]
    public int Signal { get; set; }

    /// <summary>
    /// Shares Order 11 with Signal, and data contract serialization breaks such ties
    /// alphabetically, so MultiSignalList is written before Signal.
    /// </summary>
    [DataMember(Order = 11)]
    public List<SignalListData> MultiSignalList { get; set; }

    [DataMember(Order = 12)]
    public string CiteUrl { get; set; }

     [DataMember(Order = 13)]
    public string ShepardReportUrl { get; set; }

     [DataMember(Order = 14)]
    public string Offsets { get; set; }

    [DataMember(Order = 15)]
    public string DocumentId { get; set; }

    [DataMember(Order = 16)]
    public string ShepardId { get; set; }

    [DataMember(Order = 17)]
    public string ContentComponentId { get; set; }

    [DataMember(Order = 18)]
    public string CustomFilter { get; set; }

    [DataMember(Order = 19)]
    public bool IsSingleDoc { get; set; }

    [DataMember(Order = 20)]
    public string HrefMulti { get; set; }

    [DataMember(Order = 21)]
    public string reportId { get; set; }
    
    [DataMember(Order = 22)]
    public string pinPageId { get; set; }
    
    [DataMember(Order = 23)]
    public string PinPointId { get; set; }

    [DataMember(Order = 24)]
    public string EntityType { get; set; }

    [DataMember(Order = 25)]
    public string CasebaseCasename { get; set; }

    [DataMember(Order = 26)]
    public string CaseNameForDelivery { get; set; }

    [DataMember(Order = 27)]
    public string FullText { get; set; }

    [DataMember(Order = 28)]
    public bool IsFirstDoc { get; set; }


    /// <summary>
    /// Returns a shallow copy from MemberwiseClone. Value members and string references are copied,
    /// but MultiSignalList stays the same list object, so adding to or removing from it through the
    /// copy also changes the original. Callers cast the returned object back to CitationData.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
