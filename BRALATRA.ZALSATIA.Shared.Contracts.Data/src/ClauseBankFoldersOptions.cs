/*
 * Name-and-ID pair for a clause bank folder, usable as a data contract and, through Serializable,
 * by formatters that require that attribute.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [Serializable]
    [DataContract(Name = "ClauseBankFoldersOptions", Namespace = "")]
    public class ClauseBankFoldersOptions
    {
        [DataMember(Name = "ClauseBankFolderName", Order = 1)]
        public string ClauseBankFolderName { get; set; }

        [DataMember(Name = "ClauseBankFolderID", Order = 2)]
        public string ClauseBankFolderID { get; set; }
    }
}
