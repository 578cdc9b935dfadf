/*
 * Request contract naming one work folder item, an accompanying core data item and the client
 * identifier, serialized in the order FolderItemId, CoreDataItem, ClientUsed.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderItemRequest", Namespace = "")]
    public class WorkFolderItemRequest
    {
        [DataMember(Name = "FolderItemId", Order = 1)]
        public string FolderItemId { get; set; }

        [DataMember(Name = "CoreDataItem", Order = 2)]
        public string CoreDataItem { get; set; }

        /// <summary>
        /// Client identifier from requestDetails input xml.
        /// </summary>
        [DataMember(Name = "ClientUsed", Order = 3)]
        public string ClientUsed { get; set; }
    }
}
