/*
 * Holds one citation's volume, reporter, page and last page as strings; a list of these forms the
 * citations field of CitationMetadataReponseRecord.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CitationRecords", Namespace = "")]
public class CitationRecords
{
    [DataMember(Order = 1)]
    public string Volume { get; set; }

    [DataMember(Order = 2)]
    public string Reporter { get; set; }

    [DataMember(Order = 3)]
    public string Page { get; set; }

    [DataMember(Order = 4)]
    public string LastPage { get; set; }
}
