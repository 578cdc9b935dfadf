/*
 * Collection contract that serializes as a list of CitationMetadataReponseRecord items under the
 * collection name given in the attribute.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[CollectionDataContract(Name ="CitationMetdataReponseRecords", Namespace = "")]
public class CitationMetadataReponseRecords : List<CitationMetadataReponseRecord>
{
}
