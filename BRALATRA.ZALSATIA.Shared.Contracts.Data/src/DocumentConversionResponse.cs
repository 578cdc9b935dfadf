/*
 * Returns converted content as a MemoryStream or an error string. Because of their Order values,
 * DocumentConversionError is written before DocumentContent.
 */
using System.IO;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "DocumentConversionResponse", Namespace = "")]
public class DocumentConversionResponse
{

    [DataMember(Order = 8)]
    public MemoryStream DocumentContent { get; set; }

    [DataMember(Order = 2)]
    public string DocumentConversionError { get; set; }
}
