/*
 * Upload request for a work folder item: the five DataMember properties (file name, parent folder
 * ID, client ID, content as text, client used) are serialized in that order.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderItemUploadRequest", Namespace = "")]
    public class WorkFolderItemUploadRequest
    {
        [DataMember(Name = "FileName", Order = 1)]
        public string FileName { get; set; }

        [DataMember(Name = "ParentFolderID", Order = 2)]
        public string ParentFolderID { get; set; }

        [DataMember(Name = "ClientID", Order = 3)]
        public string ClientID { get; set; }

        [DataMember(Name = "FileContent", Order = 4)]
        public string FileContent { get; set; }

        [DataMember(Name = "ClientUsed", Order = 5)]
        public string ClientUsed { get; set; }


        /// <summary>
        /// Properties from here on lack DataMember, so DataContractSerializer skips them and they
        /// are lost across a round trip.
        /// </summary>
        public string ParentFolderName { get; set; }

        public string SSALocation { get; set; }

        public string FileContentType { get; set; }

        public string WorkFolderID { get; set; }

        public byte[] BrieflinkFileContent { get; set; }
    }
}
