/*
 * Loads clause bank folders and a flat item list from the work folder service, builds the folders
 * into one tree under a "My Clause Bank" root for FolderList, and fills FolderItemList with the
 * entries whose parent path matches a chosen folder URL. The item list is kept in _folderItem, and
 * every id lookup, the back entry and the tree searches read it, so CreateFolderList must run
 * first. Tree searches mark nodes through IsSelected and IsExpanded and pass their results through
 * DefaultFolder, tv and selectedflag. Folder creation, upload and update each use a new service
 * client, and most failures are logged and become null, empty or false results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.ClientProxy;
using CommonMessages = Telbeno.Zalsatia.Common.CommonMessages;
using System.Windows;
using System.Windows.Interop;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.ZALSATIA.Manager.Doctools;
using ClauseBankUpload = Telbeno.Zalsatia.Common.ClauseBankUpload;

namespace Telbeno.Zalsatia.UI.ViewModel
{
    /// <summary>
    /// Add To Clause Bank
    /// </summary>
    public class AddToClauseBankViewModel : TreeViewItemBase
    {
        /// <summary>
        /// Starts collapsed and is only ever set to Visible, by CreateFolderItemList; nothing in
        /// this class hides the grid again.
        /// </summary>
        private Visibility _gridVisibility = Visibility.Collapsed;
        private ObservableCollection<TreeFolderViewModel> _folderList = new ObservableCollection<TreeFolderViewModel>();
        private ObservableCollection<FolderItemViewModel> _folderItemList = new ObservableCollection<FolderItemViewModel>();
        /// <summary>
        /// Flat item list from the last CreateFolderList, or null if that fetch failed. Items are
        /// matched by FolderId, and CreateBackButton looks them up by the folder URL with
        /// "/shared/folder/" removed.
        /// </summary>
        public ClauseBankItem _folderItem;
        /// <summary>
        /// Static, so every instance of this view model shares it; OpenSelectedFoldersInRightPane
        /// uses it as the found flag across its recursion levels, and both right-pane entry points
        /// reset it before they search.
        /// </summary>
        private static bool selectedflag = false;
        /// <summary>
        /// Result of the SetDefaultFolder search; GetInnerFolders also reads it as the signal to
        /// stop descending.
        /// </summary>
        public TreeFolderViewModel DefaultFolder = null;
        /// <summary>
        /// Result slot shared by GetSelectedFolderfromRightPane and GetInnerFoldersfromRightPane;
        /// the recursive method writes each match here and reads it back to decide when to stop.
        /// </summary>
        public TreeFolderViewModel tv = null;
        /// <summary>
        /// FileID and FolderID drive SetDefaultFolder: FileID must equal a loaded item's FolderId,
        /// and FolderID is searched for as a substring of tree folder URLs.
        /// </summary>
        public string FileID { get; set; }
        public string ETag { get; set; }
        public string FolderID { get; set; }
        public string Title { get; set; }
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Folder List
        /// </summary>
        public ObservableCollection<TreeFolderViewModel> FolderList
        {
            get { return _folderList; }
            set
            {
                _folderList = value;
                OnPropertyChanged("FolderList");
            }
        }

        /// <summary>
        /// Folder Item for Selected Folder
        /// </summary>
        public ObservableCollection<FolderItemViewModel> FolderItemList
        {
            get { return _folderItemList; }
            set
            {
                _folderItemList = value;
                OnPropertyChanged("FolderItemList");
            }
        }

        /// <summary>
        /// This Grid have all Back Folders and Folder Items saparated as vertical list view
        /// </summary>
        public Visibility GridVisibility
        {
            get { return _gridVisibility; }
            set
            {
                _gridVisibility = value;
                OnPropertyChanged("GridVisibility");
            }
        }


        /// <summary>
        /// Create FOlder List
        /// </summary>
        public void CreateFolderList()
        {
            try
            {
                //Get Complete List of Clause Bank Folder from Web Service Call
                ClauseBank clauseBank = GetClauseBankFolderList();
                ClauseBankItem ClauseBankItemList = GetClauseBankFolderItemList();
                // Assigned before the tree is built, so the item list is kept even if building the
                // tree throws; it becomes null when the item fetch failed.
                _folderItem = ClauseBankItemList;
                //Create FOlderList
                FolderList = GetFolderList(clauseBank.ClauseBankFolderList);
            }
            catch (Exception ex)
            {
                // Exceptions from either fetch or from building the tree end here, are logged, and
                // leave FolderList with its earlier value.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Web Service Calls - GetClauseBankFolderList
        /// </summary>
        /// <returns>ClauseBank Response</returns>
        public ClauseBank GetClauseBankFolderList()
        {
            // Asks the service for the folder list, deserializes the payload into the
            // data-contract response with CommonFunctions, and copies each folder's id, title,
            // paths, owner flag and permissions into a ClauseBankBe, keeping service order.
            ClauseBank atcbList = new ClauseBank();            
            try
            {
                WorkFolderServiceClient proxy = new WorkFolderServiceClient();
                BRALATRA.ZALSATIA.Shared.Contracts.Data.ClauseBankFolderResponse serviceResult = (BRALATRA.ZALSATIA.Shared.Contracts.Data.ClauseBankFolderResponse)CommonFunctions.DataContractDeserializeObject(proxy.RetrieveClauseBankFolderList(), typeof(BRALATRA.ZALSATIA.Shared.Contracts.Data.ClauseBankFolderResponse));

                Collection<ClauseBankBe> atcbBeList = new Collection<ClauseBankBe>();
                foreach (ClauseBankFolderData atcbData in serviceResult.ClauseBankFolderList)
                {
                    ClauseBankBe atcbBeData = new ClauseBankBe
                    {
                        FolderId = atcbData.FolderId,
                        FolderTitle = atcbData.FolderTitle,
                        FolderPath = atcbData.FolderPath,
                        ParentFolderPath = atcbData.ParentFolderPath,
                        IsOwner = atcbData.IsOwner,
                        PermissionList = atcbData.PermissionList,
                    };
                    atcbBeList.Add(atcbBeData);
                }

                atcbList.SetAddToClauseBankCollection(atcbBeList);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // The collection is attached only after the loop completes, so a failure part-way
                // through gives null rather than a partial list.
                return null;
            }
            return atcbList;
        }

        /// <summary>
        /// Web Service Calls - GetClauseBankFolderItemList
        /// </summary>
        /// <returns>ClauseBank Response</returns>
        public ClauseBankItem GetClauseBankFolderItemList()
        {
            // Same pattern as the folder fetch, for items: each entry becomes a ClauseBankItemBe
            // carrying its type, matter, modified-date string, parent path, core data item, shared
            // and owner flags and permissions.
            ClauseBankItem atcbList = new ClauseBankItem();
            try
            {
                WorkFolderServiceClient proxy = new WorkFolderServiceClient();
                ClauseBankFolderItemResponse serviceResult = (ClauseBankFolderItemResponse)CommonFunctions.DataContractDeserializeObject(proxy.RetrieveClauseBankFolderItemList(), typeof(ClauseBankFolderItemResponse));

                Collection<ClauseBankItemBe> atcbBeList = new Collection<ClauseBankItemBe>();
                foreach (ClauseBankFolderItemData atcbData in serviceResult.ClauseBankFolderItemList)
                {
                    ClauseBankItemBe atcbBeData = new ClauseBankItemBe
                    {
                        FolderId = atcbData.FolderId,
                        FolderTitle = atcbData.FolderTitle,
                        ItemType = atcbData.ItemType,
                        Matter = atcbData.Matter,
                        ModifiedDate = atcbData.ModifiedDate,
                        ParentFolderPath = atcbData.ParentFolderPath,
                        CoreDataItem = atcbData.CoreDataItem,
                        IsShared = atcbData.IsShared,
                        IsOwner = atcbData.IsOwner,
                        PermissionList = atcbData.PermissionList
                    };
                    atcbBeList.Add(atcbBeData);
                }

                atcbList.SetAddToClauseBankItemCollection(atcbBeList);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Returns null on any exception; because the collection is only attached after
                // every item is copied, callers never receive a partial list.
                return null;
            }
            return atcbList;
        }

        /// <summary>
        /// Create Folder Item List as per Selected FOlder
        /// </summary>
        /// <param name="folderUrl"></param>
        public void CreateFolderItemList(string folderUrl)
        {
            try
            {
                // Set before loading, so the grid shows even if loading fails; in that case
                // FolderItemList becomes null, because GetFolderItemList returns null on error.
                GridVisibility = Visibility.Visible;

                //Get List of Files as per Selected Folder
                FolderItemList = GetFolderItemList(folderUrl);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Asks WorkFolderManager for a courier job id for the item and its core data item, then
        /// hands that job to a work-folder delivery client in download mode with an empty query
        /// string. Failures are only logged.
        /// </summary>
        public void GetCourierJobId(string folderItemId, string fileName, string coreDataItem)
        {
            try
            {

                //Get Data from DocsManagementAPI and Dowload Document
                WorkFolderManager manager = new WorkFolderManager();
                string queryString = string.Empty;
                string jobListResult = manager.GetCourierJobId(folderItemId, coreDataItem);
                DeliveryServiceClient proxy = new DeliveryServiceClient { IsWorkFolder = true };
                proxy.GetDelivery(jobListResult, queryString, "&mode=Download", false);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Create New Folder in ZALSATIA
        /// </summary>
        public void CreateNewFolder(TreeFolderViewModel ParentFolder, string folderName)
        {
            try
            {
                // The request XML has two slots: {0} is the new folder title and {1} is the parent
                // folder URL. Both pass through SecurityElement.Escape, so a name such as A & B
                // <x> is sent as A &amp; B &lt;x&gt;.
                string requestData = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><workfolderitemlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://services.legaldocs.example/shared/xmlschema/workfolderitemlist/2\">" +
                    "<createactivityitem>true</createactivityitem>" +
                    "<timezone><offset xmlns=\"http://services.legaldocs.example/shared/xmlschema/servicescommon/2\">-240</offset></timezone>" +
                    "<workfolderitemmetadata>" +
                    "<coreworkfolderitem xmlns=\"http://services.legaldocs.example/shared/xmlschema/workfolderscommon/2\">" +
                    "<coredataitem xmlns=\"http://services.legaldocs.example/shared/xmlschema/coredataitem/2\" folderitem=\"true\">" +
                    "<itemtype sortkey=\"Folder\">folder</itemtype>" +
                    "<title>{0}</title>" +
                    "</coredataitem>" +
                    "</coreworkfolderitem>" +
                    "<dataitemmetadata xmlns=\"http://services.legaldocs.example/shared/xmlschema/workfolderscommon/2\">" +
                    "<itemtype sortkey=\"Folder\">folder</itemtype>" +
                    "<parenturi href=\"{1}\" type=\"application/x-folderitemmetadata+xml\" />" +
                    "</dataitemmetadata>" +
                    "</workfolderitemmetadata>" +
                    "</workfolderitemlist>"
                    , SecurityElement.Escape(folderName)
                    , SecurityElement.Escape(ParentFolder.FolderUrl));

                // Null here means the call failed with a SystemException, which has already been
                // logged; any other exception thrown by the client reaches the catch below.
                ClauseBankFolderResponse serviceResult = CreateClauseBankItem(requestData);


                //ProXML Response 
                if (serviceResult != null)
                {
                    foreach (ClauseBankFolderData atcbData in serviceResult.ClauseBankFolderList)
                    {
                        TreeFolderViewModel atcbFolder = new TreeFolderViewModel
                        {
                            FolderName = atcbData.FolderTitle,
                            FolderUrl = atcbData.FolderPath,
                            IsOwner = atcbData.IsOwner,
                            AccessibleUsers = atcbData.PermissionList,
                        };
                        // Each folder in the response is appended as a new node under
                        // ParentFolder, so the observable tree shows it at once; _folderItem is
                        // not refreshed here, so item lookups do not yet know the new folder.
                        ParentFolder.Children.Add(atcbFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Web Service Calls - CreateClauseBank
        /// </summary>
        /// <returns>ClauseBank Response</returns>
        private BRALATRA.ZALSATIA.Shared.Contracts.Data.ClauseBankFolderResponse CreateClauseBankItem(string requestData)
        {
            try
            {
                // Wraps the XML in a request tagged with the client name and sends it on a new
                // WorkFolderServiceClient. Only a SystemException is caught and logged, which
                // gives null; other exceptions propagate to the caller.
                ClauseBankFolderRequest request = new ClauseBankFolderRequest();
                request.InputXml = requestData;
                request.ClientUsed = "VSTO Client";
                WorkFolderServiceClient proxy = new WorkFolderServiceClient();
                return proxy.CreateClauseBankItem(request);
            }
            catch (SystemException sysEx)
            {
                AddInTrace.WriteException(sysEx);
            }
            return null;
        }

        /// <summary>
        /// Set Default Folder
        /// </summary>
        public void SetDefaultFolder()
        {
            // FileID only acts as a gate, because it must match a loaded item; the tree itself is
            // searched for FolderID.
            if (!string.IsNullOrEmpty(this.FileID) && !string.IsNullOrEmpty(this.FolderID) && this._folderItem != null)
            {

                // Nothing is selected if the item list failed to load, because _folderItem is null then.
                ClauseBankItemBe selectedFolderItem = this._folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(this.FileID));
                if (selectedFolderItem != null)
                {
                    // Roots are searched in order, and the loop ends at the first root under which
                    // DefaultFolder gets set. DefaultFolder is not cleared first, so if it already
                    // holds a value, only the first root's direct children are checked.
                    foreach (var folder in this.FolderList)
                    {
                        this.GetInnerFolders(folder, this.FolderID);
                        if (DefaultFolder != null)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Iteration to get Default Folder
        /// </summary>
        /// <param name="Children"></param>
        /// <param name="ParentUrl"></param>
        private void GetInnerFolders(TreeFolderViewModel Children, string ParentUrl)
        {
            // Depth-first search. Each direct child whose URL contains ParentUrl is selected and
            // becomes DefaultFolder, and the scan continues through the remaining siblings, so a
            // later matching sibling replaces the earlier one while both stay selected.
            foreach (var child in Children.Children)
            {
                // Contains is a substring test, so a ParentUrl of "12" also matches
                // "/shared/folder/123".
                if (child.FolderUrl.Contains(ParentUrl))
                {
                    DefaultFolder = child;
                    child.IsSelected = true;
                }
                if (DefaultFolder == null)
                {
                    // The search only descends while nothing has been found, so siblings after a
                    // match are never searched below their own level.
                    GetInnerFolders(child, ParentUrl);
                }
            }
            if (DefaultFolder != null)
            {
                // Runs as each call unwinds once a match exists, so every ancestor of the match up
                // to the root ends up expanded; the matched node itself is not expanded.
                Children.IsExpanded = true;
            }
        }

        /*Condition for telling Whether  Sub folder has to be expanded or not Begin*/

        public TreeFolderViewModel GetSelectedFolderfromRightPane(FolderItemViewModel selectedFolderItem)
        {

            // Only entries whose type is "folder", in any letter case, are looked up; any other
            // type, or an id missing from the item list, gives null.
            if (selectedFolderItem.ItemType.ToLower().Equals("folder"))
            {
                ClauseBankItemBe folderItem = this._folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(selectedFolderItem.FolderItemId));

                if (folderItem != null)
                {
                    selectedflag = false;
                    // Both shared results are cleared here so a value left by an earlier search
                    // does not carry into this one.
                    tv = null;
                    foreach (TreeFolderViewModel folder in this.FolderList)
                    {
                        // Roots are tried in order, and the loop stops at the first root after
                        // which tv holds a folder with a non-blank URL; tv is returned even when
                        // it is null.
                        tv = this.GetInnerFoldersfromRightPane(folder, folderItem.FolderId);
                        if (tv != null)
                        {
                            if (!string.IsNullOrWhiteSpace(tv.FolderUrl))
                            {
                                break;
                            }
                        }
                    }

                    return tv;
                }
            }
            return null;
        }



        /// <summary>
        /// Depth-first search that stores any child whose URL contains ParentUrl in tv, without
        /// selecting or expanding anything. The recursive call's return value is ignored because
        /// the result travels through the field; once tv holds a folder with a non-blank URL, each
        /// level breaks at the start of its next iteration.
        /// </summary>
        private TreeFolderViewModel GetInnerFoldersfromRightPane(TreeFolderViewModel Children, string ParentUrl)
        {
            foreach (var child in Children.Children)
            {
                if (child.FolderUrl.Contains(ParentUrl))
                {
                    tv = child;
                }
                if (tv != null)
                {
                    if (!string.IsNullOrWhiteSpace(tv.FolderUrl))
                    {
                        break;
                    }
                }
                GetInnerFoldersfromRightPane(child, ParentUrl);
            }
            return tv;
        }

        /*Condition for telling Whether  Sub folder has to be expanded or not End*/

        /// <summary>
        /// Iteration to Open the selected folder from right pane Begin
        /// </summary>
        /// <param name="selectedFolderItem"></param>
        /// <returns></returns>
        public bool OpenSelectedFolderInRightPane(FolderItemViewModel selectedFolderItem)
        {

            // Both "folder" and "backfolder" entries count, in any letter case. The method returns
            // true for them even when no tree node matched, so the return value reflects the item
            // type only.
            if (selectedFolderItem.ItemType.ToLower().Equals("folder") || selectedFolderItem.ItemType.ToLower().Equals("backfolder"))
            {
                ClauseBankItemBe folderItem = this._folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(selectedFolderItem.FolderItemId));

                if (folderItem != null)
                {
                    // Reset because the flag is static and may still be true from an earlier
                    // search, which would end the walk at the first child.
                    selectedflag = false;
                    foreach (var folder in this.FolderList)
                    {
                        selectedflag = this.OpenSelectedFoldersInRightPane(folder, folderItem.FolderId);
                        if (selectedflag)
                        {
                            break;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// For the first child whose URL contains ParentUrl, this selects and expands the child,
        /// expands its direct parent, and collapses the child's own subfolders, so one open level
        /// shows. Ancestors above the direct parent keep their current state.
        /// </summary>
        private bool OpenSelectedFoldersInRightPane(TreeFolderViewModel Children, string ParentUrl)
        {
            foreach (var child in Children.Children)
            {
                if (child.FolderUrl.Contains(ParentUrl))
                {
                    child.IsSelected = true;
                    child.IsExpanded = true;
                    Children.IsExpanded = true;
                    selectedflag = true;

                    // Collapse the children inside a Parent folder.
                    foreach (var folder in child.Children)
                    {
                        folder.IsExpanded = false;
                    }
                }
                // if we already know what folder 'd be Selected, then Stop Recursive Iteration.
                if (selectedflag)
                {
                    break;
                }
                // The recursive result is not read: a match found deeper sets the static flag, and
                // this level then breaks on its next iteration.
                OpenSelectedFoldersInRightPane(child, ParentUrl);
            }
            // Returns the shared flag, so the result is true if a match was found at any depth of
            // this walk.
            return selectedflag;
        }


        /// <summary>
        /// Upload File Service Call
        /// </summary>
        /// <param name="selectFolderItem"></param>
        /// <param name="atcbUploadData"></param>
        /// <param name="isSuccess"></param>
        /// <returns></returns>
        public ClauseBankMetaData UploadFile(TreeFolderViewModel selectFolderItem, ClauseBankUpload atcbUploadData, out bool isSuccess)
        {

            // isSuccess is cleared first so that a failure before the service answers reports
            // false.
            isSuccess = false;
            try
            {
                string selectedClientId = CommonFunctions.RetrieveClientIdInfo();
                if (string.IsNullOrEmpty(selectedClientId))
                {
                    // Falls back to the DefaultClientID configuration value when CommonFunctions
                    // returns no client id, whether null or empty.
                    selectedClientId = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("DefaultClientID");
                }
                return this.UploadClauseBank(selectFolderItem.FolderUrl, selectedClientId, atcbUploadData, out isSuccess);
            }
            catch
            {
                // Any exception ends here, including a non-System exception passed up from
                // UploadClauseBank, and returns an empty ClauseBankMetaData without logging.
                return new ClauseBankMetaData();
            }

        }

        /// <summary>
        /// Upload Clause Bank Web Service Calls- UploadClauseBankFolderItem
        /// </summary>
        /// <returns>ClauseBank Response</returns>
        private ClauseBankMetaData UploadClauseBank(string selectedFolder, string clientID, ClauseBankUpload atcbUploadData, out bool isSuccess)
        {
            isSuccess = false;
            try
            {
                WorkFolderServiceClient proxy = new WorkFolderServiceClient();
                // Uploads to the given folder URL for the given client on a new service client. A
                // SystemException is logged and gives an empty ClauseBankMetaData; other
                // exceptions go on to UploadFile.
                return proxy.UploadClauseBankFolderItem(selectedFolder, clientID, atcbUploadData, out isSuccess);
            }
            catch (SystemException sysEx)
            {
                AddInTrace.WriteException(sysEx);
            }
            return new ClauseBankMetaData();
        }

        /// <summary>
        /// Update Clause Bank Web Service Calls- UpdateClauseBankFile
        /// </summary>
        /// <returns>ClauseBank Response</returns>
        public string UpdateFile(ClauseBankUpload atcbUpdateData, out bool isSuccess)
        {
            isSuccess = false;
            try
            {
                WorkFolderServiceClient proxy = new WorkFolderServiceClient();
                // Sends the update on a new client; any exception is logged and gives an empty
                // string, with isSuccess already set to false.
                return proxy.UpdateClauseBankFile(atcbUpdateData, out isSuccess);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return string.Empty;
        }

        #region FolderList

        /// <summary>
        /// Convert ClauseBankBe collection to TreeFolderViewModel collection
        /// </summary>
        /// <param name="atcbList"></param>
        /// <returns></returns>
        private static ObservableCollection<TreeFolderViewModel> GetFolderList(Collection<ClauseBankBe> atcbList)
        {
            ObservableCollection<TreeFolderViewModel> folderList = new ObservableCollection<TreeFolderViewModel>();
            try
            {

                // The tree has a single root, which starts as "My Clause Bank" at
                // "/shared/folder/"; folders are placed by walking the service list in order.
                TreeFolderViewModel MainFolder = new TreeFolderViewModel
                {
                    FolderName = "My Clause Bank",
                    IsOwner = true,
                    FolderUrl = "/shared/folder/",                   
                };
                
                // These exclusions are exact string matches, so a deeper path such as
                // "/shared/folder/recyclebin/x" is not filtered by this test.
                foreach (ClauseBankBe ClauseBankFolder in atcbList.Where(FolderList => !FolderList.FolderPath.Equals("/shared/folder/purchase")
                        && !FolderList.FolderPath.Equals("/shared/folder/recyclebin")
                        && !FolderList.FolderPath.Equals("/shared/folder/sharedbyme")))
                {
                    TreeFolderViewModel SubFolder = new TreeFolderViewModel
                    {
                        FolderName = ClauseBankFolder.FolderTitle,
                        FolderUrl = ClauseBankFolder.FolderPath,
                        IsOwner = ClauseBankFolder.IsOwner,
                        AccessibleUsers = ClauseBankFolder.PermissionList,
                    };

                    if (ClauseBankFolder.ParentFolderPath.Equals("/shared/folder/"))
                    {
                        // A folder whose parent is exactly "/shared/folder/" is not added as a
                        // node; instead, the root takes over its path, owner flag and permissions.
                        // For example, a folder at "/shared/folder/f1" makes the root URL
                        // "/shared/folder/f1", so a folder whose parent is "/shared/folder/f1"
                        // then lands directly under the root. If several such folders exist, the
                        // last one wins.
                        MainFolder.FolderUrl = ClauseBankFolder.FolderPath;
                        MainFolder.IsOwner = ClauseBankFolder.IsOwner;
                        MainFolder.AccessibleUsers = ClauseBankFolder.PermissionList;
                    }
                    else if (ClauseBankFolder.FolderPath.Contains("/shared/folder/sharedwithme"))
                    {
                        // Reached only when the first branch did not apply; any path containing
                        // "/shared/folder/sharedwithme" is added flat under the root instead of
                        // being nested by parent.
                        MainFolder.Children.Add(SubFolder);
                    }
                    else if (!ClauseBankFolder.IsOwner)
                    {
                        if (ClauseBankFolder.ParentFolderPath.Equals("/shared/folder/"))
                        {
                            MainFolder.Children[0].Children.Add(SubFolder);
                        }
                        else
                        {
                            CreateSubFolder(MainFolder, ClauseBankFolder, SubFolder);
                        }
                    }
                    else
                    {
                        // Owned and not-owned folders both end up in CreateSubFolder, which needs
                        // the parent node to exist already; a folder listed before its parent
                        // finds no match and is dropped without notice.
                        CreateSubFolder(MainFolder, ClauseBankFolder, SubFolder);
                    }
                }

                folderList.Add(MainFolder);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Returns null on any exception, and CreateFolderList assigns that null to
                // FolderList.
                return null;
            }
            return folderList;
        }


        private static void CreateSubFolder(TreeFolderViewModel MainFolder, ClauseBankBe ClauseBankFolder, TreeFolderViewModel SubFolder)
        {
            // Depth-first search that adds SubFolder under a node whose FolderUrl equals the
            // folder's ParentFolderPath and does not search inside a matched node. If several
            // nodes share that URL, the same SubFolder instance is added to each of them.
            if (MainFolder.FolderUrl.Equals(ClauseBankFolder.ParentFolderPath))
            {
                MainFolder.Children.Add(SubFolder);
            }
            else
            {
                foreach (var child in MainFolder.Children)
                {
                    CreateSubFolder(child, ClauseBankFolder, SubFolder);
                }
            }
        }
        #endregion

        #region FolderItemList

        /// <summary>
        /// Create Back Button 
        /// </summary>
        /// <param name="folderUrl"></param>
        /// <returns></returns>
        private FolderItemViewModel CreateBackButton(string folderUrl)
        {
            FolderItemViewModel backFolderItem = null;
            // Removes every "/shared/folder/" occurrence to get the current folder's item id; for
            // example, "/shared/folder/abc" gives "abc". The root URL reduces to empty, so the
            // root gets no back entry.
            string backfolderId = folderUrl.Replace("/shared/folder/", string.Empty);

            if (!string.IsNullOrWhiteSpace(backfolderId))
            {

                // A back entry is built only when the current folder appears in the loaded item
                // list.
                ClauseBankItemBe selectedFolderItem = this._folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(backfolderId));
                if (selectedFolderItem != null)
                {

                    // To get Parent Folder Item
                    string parentFolder = selectedFolderItem.ParentFolderPath.Replace("/shared/folder/", string.Empty);

                    // Points at the parent's id. A parent of "/shared/folder/" reduces to empty
                    // and is replaced by that root URL, so for "abc" under the root the back
                    // entry's id is "/shared/folder/". The date comes from the current folder's
                    // ModifiedDate, or the current time when that is empty.
                    backFolderItem = new FolderItemViewModel
                    {
                        FolderItemName = "...",
                        FolderItemId = string.IsNullOrWhiteSpace(parentFolder) ? "/shared/folder/" : parentFolder,
                        DateModified = string.IsNullOrEmpty(selectedFolderItem.ModifiedDate) ? DateTime.Now : Convert.ToDateTime(selectedFolderItem.ModifiedDate),
                        ItemType = "backfolder",
                        CoreDataItem = selectedFolderItem.CoreDataItem,
                        Matter = selectedFolderItem.Matter,
                        FolderItemType = getItemTypeIcon("backfolder"),

                    };
                }
            }

            return backFolderItem;
        }

        /// <summary>
        /// Convert Folder Item to Folder Item View Model
        /// </summary>
        /// <param name="folderUrl"></param>
        /// <returns></returns>
        private ObservableCollection<FolderItemViewModel> GetFolderItemList(string folderUrl)
        {
            ObservableCollection<FolderItemViewModel> folderItemList = new ObservableCollection<FolderItemViewModel>();
            try
            {


                // Adding Back Folders
                FolderItemViewModel backFolderItem = CreateBackButton(folderUrl);
                if (backFolderItem != null)
                {
                    // When there is a back entry, it always comes first, ahead of the items in
                    // service order.
                    folderItemList.Add(backFolderItem);
                }

                foreach (ClauseBankItemBe folderItem in this._folderItem.FolderItemList)
                {
                    // Listing the sharedwithme URL adds every shared item with a non-empty
                    // permission list, wherever it lives in the tree.
                    if (folderUrl.Equals("/shared/folder/sharedwithme") && folderItem.IsShared && folderItem.PermissionList.Count > 0)
                    {
                        FolderItemViewModel folderItemViewData = GetSelectedFolderItems(folderItem);
                        folderItemList.Add(folderItemViewData);
                    }
                    // Any URL also lists the items whose ParentFolderPath equals it by an ordinal,
                    // case-sensitive comparison, so a trailing slash or a case difference leaves
                    // an item out.
                    if (folderItem.ParentFolderPath.Equals(folderUrl))
                    {
                        FolderItemViewModel folderItemViewData = GetSelectedFolderItems(folderItem);
                        folderItemList.Add(folderItemViewData);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Any exception, such as one item's unparseable date, discards the whole list and
                // returns null.
                return null;
            }
            return folderItemList;
        }


        /// <summary>
        /// Get Selected Folder Items 
        /// </summary>
        /// <param name="folderItem"></param>
        /// <returns></returns>
        private static FolderItemViewModel GetSelectedFolderItems(ClauseBankItemBe folderItem)
        {
            string modifiedDate = folderItem.ModifiedDate;
            DateTime LastModified = DateTime.Now;
            // An empty date shows as the current time; otherwise Convert.ToDateTime parses it
            // under the current culture and throws on text it cannot read.
            if (!string.IsNullOrEmpty(modifiedDate))
            {
                LastModified = Convert.ToDateTime(modifiedDate);
            }

            string icon = folderItem.ItemType;
            return new FolderItemViewModel
            {
                FolderItemName = folderItem.FolderTitle,
                FolderItemId = folderItem.FolderId,
                DateModified = LastModified,
                ItemType = folderItem.ItemType,
                CoreDataItem = folderItem.CoreDataItem,
                Matter = folderItem.Matter,
                FolderItemType = getItemTypeIcon(icon),

            };
        }


        private static string getItemTypeIcon(string ItemType)
        {
            string itemTypeIcon = null;
            // Matches are exact and case-sensitive: "document" and "lmoindexeddocument" share the
            // Word icon, only "Pdf" with a capital P gets the PDF icon, folder and backfolder
            // share the closed-folder icon, and any other value, including "pdf", falls back to
            // Unknown.png. The paths are WPF component resource paths into this assembly's Images
            // folder.
            if (ItemType.Equals("document"))
            {
                itemTypeIcon = "/Telbeno.Zalsatia.UI;component/Images/word.png";
            }
            else if (ItemType.Equals("Pdf"))
            {
                itemTypeIcon = "/Telbeno.Zalsatia.UI;component/Images/Pdf.png";
            }
            else if (ItemType.Equals("lmoindexeddocument"))
            {
                itemTypeIcon = "/Telbeno.Zalsatia.UI;component/Images/word.png";
            }
            else if (ItemType.Equals("folder") || ItemType.Equals("backfolder"))
            {
                itemTypeIcon = "/Telbeno.Zalsatia.UI;component/Images/Icon-FolderClosed.png";
            }
            else
            {
                itemTypeIcon = "/Telbeno.Zalsatia.UI;component/Images/Unknown.png";
            }
            return itemTypeIcon;
        }
        #endregion
    }
}
