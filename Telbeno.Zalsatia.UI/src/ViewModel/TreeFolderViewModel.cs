using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telbeno.Zalsatia.UI.ViewModel;

namespace Telbeno.Zalsatia.UI.ViewModel
{
    /// <summary>
    /// Tree Folder View model - Clause Bank Implementation
    /// </summary>
    public class TreeFolderViewModel : TreeViewItemBase
    {
        /// <summary>
        /// Defined Private Members for Tree Folder View Model
        /// </summary>
        private string _folderName;
        private string _folderUrl;
        /// <summary>
        /// Starts empty so that children can be added without a null check. Replacing the whole
        /// collection raises "Children" for bindings.
        /// </summary>
        private ObservableCollection<TreeFolderViewModel> _children = new ObservableCollection<TreeFolderViewModel>();

        /// <summary>
        /// FolderName Property
        /// </summary>
        public string FolderName
        {
            get { return _folderName; }
            set
            {
                _folderName = value;
                OnPropertyChanged("FolderName");
            }
        }
        /// <summary>
        /// FolderUrl Property
        /// </summary>
        public string FolderUrl
        {
            get { return _folderUrl; }
            set
            {
                _folderUrl = value;
                OnPropertyChanged("FolderUrl");
            }
        }

        /// <summary>
        /// Children Property
        /// </summary>
        public ObservableCollection<TreeFolderViewModel> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                OnPropertyChanged("Children");
            }
        }


        /// <summary>
        /// IsOwner Property
        /// </summary>
        public bool IsOwner { get; set; }

        /// <summary>
        /// Accessibility of Folder to User 
        /// </summary>
        public List<string> AccessibleUsers { get; set; }
    }

    /// <summary>
    /// One row in the item list. ItemType drives behaviour: "folder" and "backfolder" navigate,
    /// other types are files. FolderItemType holds the icon path, not a type.
    /// </summary>
    public class FolderItemViewModel : TreeViewItemBase
    {
        /// <summary>
        /// Defined Private Members for Folder Item View Model
        /// </summary>
        private string _folderItemName;
        /// <summary>
        /// For folders this is the folder id, and it is compared against ClauseBankItemBe.FolderId.
        /// For a back row it is the parent id, or "/shared/folder/" for the root.
        /// </summary>
        private string _folderItemId;
        private DateTime _dateModified;
        private string _itemType;
        private string _matter;
        private string _coreDataItem;
        private string _folderItemType;

        /// <summary>
        /// FolderItemName Property
        /// </summary>
        public string FolderItemName
        {
            get { return _folderItemName; }
            set
            {
                _folderItemName = value;
                OnPropertyChanged("FolderItemName");
            }
        }
        /// <summary>
        /// FolderItemId Property
        /// </summary>
        public string FolderItemId
        {
            get { return _folderItemId;  }
            set
            {
                _folderItemId = value;
                OnPropertyChanged("FolderItemId");
            }
        }
        /// <summary>
        /// DateModified Property
        /// </summary>
        public DateTime DateModified 
        {
            get { return _dateModified; }
            set
            {
                _dateModified = value;
                OnPropertyChanged("DateModified");
            } 
        }

        /// <summary>
        /// ItemType Property
        /// </summary>
        public string ItemType 
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                OnPropertyChanged("ItemType");
            }
        }
        /// <summary>
        /// Matter Property
        /// </summary>
        public string Matter
        {
            get { return _matter; }
            set
            {
                _matter = value;
                OnPropertyChanged("Matter");
            }
        }

        /// <summary>
        /// CoreDataItem Property
        /// </summary>
        public string CoreDataItem
        {
            get { return _coreDataItem; }
            set
            {
                _coreDataItem = value;
                OnPropertyChanged("CoreDataItem");
            }
        }

        /// <summary>
        /// FolderItemType Property
        /// </summary>
        public string FolderItemType
        {
            get { return _folderItemType; }
            set
            {
                _folderItemType = value;
                OnPropertyChanged("FolderItemType");
            }
        }
    }
}
