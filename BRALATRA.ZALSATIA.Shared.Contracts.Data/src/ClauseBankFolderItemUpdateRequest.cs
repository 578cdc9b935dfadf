/*
 * Carries a file identifier and its content as text for an update on a clause bank folder item,
 * serialized in that order.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "ClauseBankFolderItemUpdateRequest", Namespace = "")]
    public class ClauseBankFolderItemUpdateRequest
    {
        [DataMember(Name = "FileID", Order = 1)]
        public string FileID { get; set; }

        [DataMember(Name = "FileContent", Order = 2)]
        public string FileContent { get; set; }
    }
}
