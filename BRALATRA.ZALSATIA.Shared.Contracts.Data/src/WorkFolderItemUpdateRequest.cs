/*
 * Carries a file identifier, its content as text and the client identifier for an update on a work
 * folder item, serialized in that order.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderItemUpdateRequest", Namespace = "")]
    public class WorkFolderItemUpdateRequest
    {
        [DataMember(Name = "FileID", Order = 1)]
        public string FileID { get; set; }

        [DataMember(Name = "FileContent", Order = 2)]
        public string FileContent { get; set; }

        [DataMember(Name = "ClientUsed", Order = 3)]
        public string ClientUsed { get; set; }
    }
}
