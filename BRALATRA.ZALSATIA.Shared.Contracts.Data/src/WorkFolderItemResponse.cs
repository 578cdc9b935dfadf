/*
 * Response contract wrapping a list of work folder item records; the list has no initializer and
 * stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderItemResponse", Namespace = "")]
    public class WorkFolderItemResponse
    {
        [DataMember(Name = "WorkFolderItemList", Order = 1)]
        public List<WorkFolderItemData> WorkFolderItemList { get; set; }
    }
}
