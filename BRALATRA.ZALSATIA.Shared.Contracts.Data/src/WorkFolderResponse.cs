/*
 * Response contract wrapping a list of work folder records; the list is null until assigned,
 * having no initializer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderResponse", Namespace = "")]
    public class WorkFolderResponse
    {
        [DataMember(Name = "WorkFolderList", Order = 1)]
        public List<WorkFolderData> WorkFolderList { get; set; }
    }
}
