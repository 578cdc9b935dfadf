using System;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the work folder service: work folders, clause bank folders and their files.</summary>
    public class WorkFolderServiceClient
    {
        private const string Path = "/WorkFolderService/";

        /// <summary>The user's work folders (WorkFolderResponse XML).</summary>
        public string RetrieveFolderList()
        {
            return ServiceCaller.Call(Path + "RetrieveFolderList", null, null);
        }

        /// <summary>The items of the user's work folders (WorkFolderItemResponse XML).</summary>
        public string RetrieveFolderItemList()
        {
            return ServiceCaller.Call(Path + "RetrieveFolderItemList", null, null);
        }

        /// <summary>Creates the folder described by the request's InputXml; returns the folder made.</summary>
        public WorkFolderResponse CreateWorkFolderItem(WorkFolderRequest request)
        {
            return ServiceCaller.Call<WorkFolderResponse>(Path + "CreateWorkFolderItem", typeof(WorkFolderRequest), request);
        }

        public WorkFolderMetaData UploadWorkFolderFile(string folderUrl, string clientId, WorkFoldersUpload upload, out bool isSuccess)
        {
            // Only the file name part of DocFullName is sent, without its directory.
            var request = new WorkFolderItemUploadRequest { FileName = System.IO.Path.GetFileName(upload.DocFullName), ParentFolderID = folderUrl, ClientID = clientId, FileContent = upload.DocContent, ClientUsed = "VSTO Client" };
            var result = ServiceCaller.Call<WorkFolderMetaData>(Path + "UploadWorkFolderFile", typeof(WorkFolderItemUploadRequest), request);
            // Success needs a non-empty FolderId in the reply. The result is never null, so
            // callers must check isSuccess rather than null.
            isSuccess = result != null && !string.IsNullOrEmpty(result.FolderId);
            return result ?? new WorkFolderMetaData();
        }

        /// <summary>Replaces the file's content; returns the new ETag, or "Older Version" when the ETag sent is stale.</summary>
        public string UpdateWorkFolderFile(WorkFoldersUpload upload, out bool isSuccess)
        {
            var request = new WorkFolderItemUpdateRequest { FileID = upload.FileID, FileContent = upload.DocContent, ClientUsed = "VSTO Client" };
            // The ETag goes URL-escaped in the query string; a null ETag is sent as empty, and a
            // null reply becomes an empty string.
            string eTag = ServiceCaller.Call(Path + "UpdateWorkFolderFile?etag=" + Uri.EscapeDataString(upload.ETag ?? string.Empty), typeof(WorkFolderItemUpdateRequest), request) ?? string.Empty;
            // An empty reply or "Older Version" is a failure. The text is still returned so
            // callers can tell a stale ETag from no reply.
            isSuccess = eTag.Length > 0 && eTag != "Older Version";
            return eTag;
        }

        /// <summary>The delivery job id for downloading the folder item.</summary>
        public string GetCourierJobId(WorkFolderItemRequest request)
        {
            return ServiceCaller.Call(Path + "GetCourierJobId", typeof(WorkFolderItemRequest), request);
        }

        /// <summary>The user's clause bank folders (ClauseBankFolderResponse XML).</summary>
        public string RetrieveClauseBankFolderList()
        {
            return ServiceCaller.Call(Path + "RetrieveClauseBankFolderList", null, null);
        }

        /// <summary>The items of the clause bank folders (ClauseBankFolderItemResponse XML).</summary>
        public string RetrieveClauseBankFolderItemList()
        {
            return ServiceCaller.Call(Path + "RetrieveClauseBankFolderItemList", null, null);
        }

        public ClauseBankFolderResponse CreateClauseBankItem(ClauseBankFolderRequest request)
        {
            return ServiceCaller.Call<ClauseBankFolderResponse>(Path + "CreateClauseBankItem", typeof(ClauseBankFolderRequest), request);
        }

        public ClauseBankMetaData UploadClauseBankFolderItem(string folderUrl, string clientId, ClauseBankUpload upload, out bool isSuccess)
        {
            // Unlike the work folder upload, DocFullName is sent as given, with any directory.
            var request = new ClauseBankFolderItemUploadRequest { FileName = upload.DocFullName, ParentFolderID = folderUrl, ClientID = clientId, FileContent = upload.DocContent, ClientUsed = "VSTO Client" };
            var result = ServiceCaller.Call<ClauseBankMetaData>(Path + "UploadClauseBankFolderItem", typeof(ClauseBankFolderItemUploadRequest), request);
            isSuccess = result != null && !string.IsNullOrEmpty(result.FolderId);
            return result ?? new ClauseBankMetaData();
        }

        public string UpdateClauseBankFile(ClauseBankUpload upload, out bool isSuccess)
        {
            var request = new ClauseBankFolderItemUpdateRequest { FileID = upload.FileID, FileContent = upload.DocContent };
            // Same ETag handling as UpdateWorkFolderFile: escaped, null sent as empty, "Older
            // Version" meaning stale.
            string eTag = ServiceCaller.Call(Path + "UpdateClauseBankFile?etag=" + Uri.EscapeDataString(upload.ETag ?? string.Empty), typeof(ClauseBankFolderItemUpdateRequest), request) ?? string.Empty;
            isSuccess = eTag.Length > 0 && eTag != "Older Version";
            return eTag;
        }
    }
}
