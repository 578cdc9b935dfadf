/*
 * Options for a document processing job: a Shepardize setting string, a flag for overwriting
 * citations, the document type, a compression flag and the document name. It also holds a courier
 * type with its email CourierOptions, the raw document bytes and WorkFoldersOptions, all written
 * in Order from 1 to 9.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "DocumentServiceOptions", Namespace = "")]
[System.SerializableAttribute()]
public class DocumentServiceOptions
{
    [DataMember(Order = 1)]
    public string Shepardize { get; set; }

    [DataMember(Order = 2)]
    public bool OverwriteCitations { get; set; }

    [DataMember(Order = 3)]
    public string DocumentType { get; set; }

    [DataMember(Order = 4)]
    public bool DocumentCompress { get; set; }

    [DataMember(Order = 5)]
    public string DocumentName { get; set; }

    [DataMember(Order = 6)]
    public string CourierType { get; set; }

    [DataMember(Order = 7)]
    public CourierOptions CourierOptions { get; set; }

    [DataMember(Order = 8)]
    public byte[] DocumentContent { get; set; }

    [DataMember(Order = 9)]
    public WorkFoldersOptions WorkFoldersOptions { get; set; }
}
