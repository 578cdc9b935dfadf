using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>A work folder as the work folder screens list it.</summary>
    public class WorkFolderBe
    {
        public string FolderId { get; set; }
        public string FolderTitle { get; set; }
        public string FolderPath { get; set; }
        public string ParentFolderPath { get; set; }
        public bool IsOwner { get; set; }
        public List<string> PermissionList { get; set; }
    }

    /// <summary>A file or folder inside a work folder.</summary>
    public class WorkFolderItemBe
    {
        public string FolderId { get; set; }
        public string FolderTitle { get; set; }
        public string ItemType { get; set; }
        public string Matter { get; set; }
        public string ModifiedDate { get; set; }
        public string ParentFolderPath { get; set; }
        public string CoreDataItem { get; set; }
        public bool IsShared { get; set; }
        public bool IsOwner { get; set; }
        public List<string> PermissionList { get; set; }
    }

    /// <summary>A clause bank folder.</summary>
    public class ClauseBankBe : WorkFolderBe
    {
    }

    /// <summary>A file or folder inside a clause bank folder.</summary>
    public class ClauseBankItemBe : WorkFolderItemBe
    {
    }

    /// <summary>The user's work folders.</summary>
    public class WorkFolder
    {
        public Collection<WorkFolderBe> FolderList { get; private set; }

        public void SetWorkFolderCollection(Collection<WorkFolderBe> folders)
        {
            FolderList = folders;
        }
    }

    /// <summary>The items of the user's work folders.</summary>
    public class WorkFolderItem
    {
        public Collection<WorkFolderItemBe> FolderItemList { get; private set; }

        public void SetWorkFolderItemCollection(Collection<WorkFolderItemBe> items)
        {
            FolderItemList = items;
        }
    }

    /// <summary>The user's clause bank folders.</summary>
    public class ClauseBank
    {
        public Collection<ClauseBankBe> ClauseBankFolderList { get; private set; }

        public void SetAddToClauseBankCollection(Collection<ClauseBankBe> folders)
        {
            ClauseBankFolderList = folders;
        }
    }

    /// <summary>The items of the user's clause bank folders.</summary>
    public class ClauseBankItem
    {
        public Collection<ClauseBankItemBe> FolderItemList { get; private set; }

        public void SetAddToClauseBankItemCollection(Collection<ClauseBankItemBe> items)
        {
            FolderItemList = items;
        }
    }

    /// <summary>A document to put in a work folder (same fields as a clause bank upload).</summary>
    public class WorkFoldersUpload : ClauseBankUpload
    {
    }
}
