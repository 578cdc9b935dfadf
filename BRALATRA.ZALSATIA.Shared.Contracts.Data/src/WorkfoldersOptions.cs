/*
 * Name-and-ID pair for a work folder, usable as a data contract and, through Serializable, by
 * formatters that require that attribute.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [Serializable]
    [DataContract(Name = "WorkFoldersOptions", Namespace = "")]
    public class WorkFoldersOptions
    {
        [DataMember(Name = "WorkfolderFolderName", Order = 1)]
        public string WorkfolderFolderName { get; set; }

        [DataMember(Name = "WorkfolderFolderID", Order = 2)]
        public string WorkfolderFolderID { get; set; }
    }
}
