using System.Runtime.Serialization;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>What a work folder upload answers: where the document now is, as Facade.OpenWorkFolder serializes it.</summary>
    [DataContract]
    public class WorkFoldersUploadResponse
    {
        [DataMember] public string IsSuccess { get; set; }
        [DataMember] public string FileID { get; set; }
        [DataMember] public string ETag { get; set; }
        [DataMember] public string FolderId { get; set; }
        [DataMember] public string DocumentName { get; set; }
    }

    /// <summary>What a clause bank upload answers, as Facade.OpenClauseBankFolder serializes it.</summary>
    [DataContract]
    public class ClauseBankUploadResponse
    {
        [DataMember] public string IsSuccess { get; set; }
        [DataMember] public string FileID { get; set; }
        [DataMember] public string ETag { get; set; }
        [DataMember] public string FolderId { get; set; }
        [DataMember] public string DocumentName { get; set; }
    }
}
