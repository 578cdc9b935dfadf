/*
 * Response contract wrapping a list of clause bank folder records; the list has no initializer and
 * stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "ClauseBankFolderResponse", Namespace = "")]
    public class ClauseBankFolderResponse
    {
        [DataMember(Name = "ClauseBankFolderList", Order = 1)]
        public List<ClauseBankFolderData> ClauseBankFolderList { get; set; }
    }
}
