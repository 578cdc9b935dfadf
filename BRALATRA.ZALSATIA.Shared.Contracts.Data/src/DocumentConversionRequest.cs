/*
 * Asks for a document conversion. It gives the document type, name and conversion type as strings,
 * along with the raw file bytes, which data contract XML serialization writes as base64.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "DocumentConversionRequest", Namespace = "")]
[System.SerializableAttribute()]
public class DocumentConversionRequest
{
    [DataMember(Order = 1)]
    public string DocumentType { get; set; }

    [DataMember(Order = 2)]
    public string DocumentName { get; set; }

    [DataMember(Order = 3)]
    public string DocumentConversionType { get; set; }

    [DataMember(Order = 4)]
    public byte[] DocumentContent { get; set; }


}
