/*
 * Request item for a citation metadata lookup. It identifies a citation by volume, reporter, first
 * page, pin page and jurisdiction, together with an integer id that tags the record.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CitationMetadataRequestRecord", Namespace = "")]
public class CitationMetadataRequestRecord
{
    [DataMember(Order = 1)]
    public int id { get; set; }

    [DataMember(Order = 2)]
    public string Volume { get; set; }

    [DataMember(Order = 3)]
    public string Reporter { get; set; }

    [DataMember(Order = 4)]
    public string FirstPage { get; set; }

    [DataMember(Order = 5)]
    public string PinPage { get; set; }

    [DataMember(Order = 6)]
    public string Juristiction { get; set; }
    
    /// <summary>
    /// Copies the six arguments into the properties unchanged, with no checks, so null or empty
    /// strings pass through. C# callers must supply all six values, while data contract
    /// deserialization does not run constructors.
    /// </summary>
    public CitationMetadataRequestRecord(int id, string volume, string reporter, 
        string firstPage, string pinPage, string juristiction)
    {
        this.id = id;
        this.Volume = volume;
        this.Reporter = reporter;
        this.FirstPage = firstPage;
        this.PinPage = pinPage;
        this.Juristiction = juristiction;
    }

}
