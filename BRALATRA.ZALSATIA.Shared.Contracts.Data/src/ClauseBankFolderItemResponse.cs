/*
 * Response contract wrapping a list of clause bank folder item records; the list property has no
 * initializer, so it stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "ClauseBankFolderItemResponse", Namespace = "")]
    public class ClauseBankFolderItemResponse
    {
        [DataMember(Name = "ClauseBankFolderItemList", Order = 1)]
        public List<ClauseBankFolderItemData> ClauseBankFolderItemList { get; set; }
    }
}
