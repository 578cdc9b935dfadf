/*
 * Loads the user's work folders and folder items from the work folder service, turns the folders
 * into a two-root tree (Shared Folders and My Folders) for a tree view, and fills a right-hand
 * item list for one folder URL. CreateFolderList caches the item list in _folderItem and builds
 * FolderList. The right-pane list, the back item, default-folder selection and right-pane-to-tree
 * lookups then all read that cache and tree. The tree searches hand back their results through the
 * shared fields DefaultFolder and tv and the static selectedflag. Folder creation, file upload and
 * update, and download delivery call service clients directly, and their failures are caught
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.ZALSATIA.Manager.Doctools;
using System.Windows;

namespace Telbeno.Zalsatia.UI.ViewModel
{
    public class WorkfolderUploadfilesViewModel: TreeViewItemBase
    {
        #region variables declaration
        /// <summary>
        /// Item list from the last CreateFolderList call. It is null until then, or when
        /// GetWorkFolderItemList failed. Lookups by item id and the right-pane list read it without
        /// querying the service again.
        /// </summary>
        public WorkFolderItem _folderItem;
        /// <summary>
        /// Static, so one flag is shared by every instance. OpenSelectedFolderInRightPane resets it
        /// before each search, and the recursive OpenSelectedFoldersInRightPane sets it to end the
        /// search at every level.
        /// </summary>
        private static bool selectedflag = false;
        #endregion

        #region Properties
        /// <summary>
        /// FileID and FolderID feed SetDefaultFolder: FileID must match an item id in the cache,
        /// and FolderID is then looked for as a substring of tree folder URLs.
        /// </summary>
        public string FileID { get; set; } //To get passed file Id
        public string ETag { get; set; }
        public string FolderID { get; set; } // To get passed folder ID
        public string Title { get; set; }
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Starts collapsed; CreateFolderItemList makes the item grid visible before it loads the
        /// list.
        /// </summary>
        private Visibility _gridVisibility = Visibility.Collapsed;
        private ObservableCollection<TreeFolderViewModel> _folderList = new ObservableCollection<TreeFolderViewModel>();
        /// <summary>
        /// The setter raises a change even when given the same instance. CreateFolderList can
        /// assign null here when GetFolderList fails.
        /// </summary>
        public ObservableCollection<TreeFolderViewModel> FolderList
        {
            get
            {
                return _folderList;
            }
            set
            {
                _folderList = value;
                OnPropertyChanged("FolderList");
            }
        }

        private ObservableCollection<FolderItemViewModel> _folderItemList = new ObservableCollection<FolderItemViewModel>();
        /// <summary>
        /// CreateFolderItemList replaces the whole collection rather than editing it, so the
        /// binding sees one change per folder. It becomes null when GetFolderItemList fails.
        /// </summary>
        public ObservableCollection<FolderItemViewModel> FolderItemList
        {
            get
            {
                return _folderItemList;
            }
            set
            {
                _folderItemList = value;
                OnPropertyChanged("FolderItemList");
            }
        }

        /// <summary>
        /// Only GetInnerFolders assigns it, and nothing in this class resets it. Once it is
        /// non-null, it halts that search and SetDefaultFolder's loop.
        /// </summary>
        public TreeFolderViewModel DefaultFolder;
        /// <summary>
        /// Result slot for the right-pane lookup: GetSelectedFolderfromRightPane clears it, and
        /// GetInnerFoldersfromRightPane writes each match into it during recursion.
        /// </summary>
        public TreeFolderViewModel tv;

        public Visibility GridVisibility
        {
            get
            {
                return _gridVisibility;
            }
            set
            {
                _gridVisibility = value;
                OnPropertyChanged("GridVisibility");
            }
        }
        #endregion

        #region Constructor
        public WorkfolderUploadfilesViewModel()
        {

        }
        #endregion

        #region populate Treeviewitems
        /// <summary>
        /// populate the workfolder datas and load to TreeView
        /// </summary>
        public void CreateFolderList()
        {
            try
            {
                //Get Work Folder information.
                WorkFolder workfolder = GetWorkFolderList();
                WorkFolderItem workFolderItem = GetWorkFolderItemList();

                // The item cache is stored before the tree is built. If GetWorkFolderList returned
                // null, the cache is still refreshed, the NullReferenceException from
                // workfolder.FolderList is logged, and FolderList keeps its old value.
                _folderItem = workFolderItem;
                FolderList = GetFolderList(workfolder.FolderList);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// get work folder list from serices server
        /// </summary>
        /// <returns></returns>
        public WorkFolder GetWorkFolderList()
        {
            // Calls RetrieveFolderList, deserializes the output as a WorkFolderResponse with
            // data-contract serialization, and copies each entry's id, title, paths, owner flag
            // and permission list into a WorkFolderBe. Any exception, including a failed cast, is
            // logged and yields null rather than a partly filled WorkFolder.
            var workfolder = new WorkFolder();
            try
            {
                //Get workFolder from client proxy
                var objWFClient = new Telbeno.Zalsatia.ClientProxy.WorkFolderServiceClient();
                var output = objWFClient.RetrieveFolderList();

                //Deserialization - output to WorkFolderList Object
                var response = Telbeno.Zalsatia.Common.CommonFunctions.DataContractDeserializeObject(output, typeof(WorkFolderResponse));

                var workfolderlist = (WorkFolderResponse)response;
                Collection<WorkFolderBe> wfcollection = new Collection<WorkFolderBe>();
                // An empty WorkFolderList gives an empty collection, not null.
                foreach (var foldDetails in workfolderlist.WorkFolderList)
                {
                    var entityfolder = new WorkFolderBe
                    {
                        FolderId = foldDetails.FolderId,
                        FolderTitle = foldDetails.FolderTitle,
                        FolderPath = foldDetails.FolderPath,
                        ParentFolderPath = foldDetails.ParentFolderPath,
                        IsOwner = foldDetails.IsOwner,
                        PermissionList = foldDetails.PermissionList
                    };
                    wfcollection.Add(entityfolder);
                }
                workfolder.SetWorkFolderCollection(wfcollection);


            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
            return workfolder;
        }

        /// <summary>
        /// get work folder item list from services server
        /// </summary>
        /// <returns></returns>
        public WorkFolderItem GetWorkFolderItemList()
        {
            // Same flow as GetWorkFolderList, for items. RetrieveFolderItemList output is
            // deserialized as a WorkFolderItemResponse and each entry is copied into a
            // WorkFolderItemBe. ItemType, CoreDataItem, ModifiedDate and the sharing fields are
            // kept for the right pane. Returns null on any exception.
            var workFolderItem = new WorkFolderItem();
            try
            {
                var output = new WorkFolderServiceClient().RetrieveFolderItemList();
                var response = Telbeno.Zalsatia.Common.CommonFunctions.DataContractDeserializeObject(output, typeof(WorkFolderItemResponse));
                var workfolderitemlist = (WorkFolderItemResponse)response;
                Collection<WorkFolderItemBe> wficollection = new Collection<WorkFolderItemBe>();
                foreach (var foldItemDetails in workfolderitemlist.WorkFolderItemList)
                {
                    var enitityItem = new WorkFolderItemBe
                    {
                        FolderId = foldItemDetails.FolderId,
                        FolderTitle = foldItemDetails.FolderTitle,
                        ItemType = foldItemDetails.ItemType,
                        Matter = foldItemDetails.Matter,
                        ModifiedDate = foldItemDetails.ModifiedDate,
                        ParentFolderPath = foldItemDetails.ParentFolderPath,
                        CoreDataItem = foldItemDetails.CoreDataItem,
                        IsShared = foldItemDetails.IsShared,
                        IsOwner = foldItemDetails.IsOwner,
                        PermissionList = foldItemDetails.PermissionList
                    };

                    wficollection.Add(enitityItem);
                }
                workFolderItem.SetWorkFolderItemCollection(wficollection);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
                 return workFolderItem;
        }

        #endregion

        #region Populate the right folder and files

        /// <summary>
        /// Refresh the item list in right pane
        /// </summary>
        /// <param name="folderUrl"></param>
        public void CreateFolderItemList(string folderUrl)
        {
            try
            {
                // The grid is shown first, so it stays visible even when the list load fails and
                // FolderItemList is set to null.
                GridVisibility = Visibility.Visible;
                FolderItemList = GetFolderItemList(folderUrl);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Resolves the courier job for an item through WorkFolderManager, then asks
        /// DeliveryServiceClient to fetch it in download mode, with IsWorkFolder set and an empty
        /// delivery file name. Nothing is returned; errors are only logged.
        /// </summary>
        public void GetCourierJobId(string folderItemId,string fileName,string coreDataItem)
        {
            try
            {
                string deliveryFileName=string.Empty;
                 WorkFolderManager workFolderManager = new WorkFolderManager();
                    string courierJobId = workFolderManager.GetCourierJobId(folderItemId, coreDataItem);
                 DeliveryServiceClient downloadClient = new DeliveryServiceClient();
                downloadClient.IsWorkFolder = true;
                downloadClient.GetDelivery(courierJobId, deliveryFileName, "&mode=Download", false);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion

        #region CreateFolder
        /// <summary>
        /// Create new folder
        /// </summary>
        /// <param name="ParentFolder"> folder under which the new folder is created</param>
        /// <param name="folderName"> name of the new folder</param>
        public void CreateNewFolder(TreeFolderViewModel ParentFolder, string folderName)
        {
            try
            {
                // Builds the create request: the escaped folder name fills the title, and the
                // parent node's FolderUrl fills the parenturi href. SecurityElement.Escape turns
                // characters such as & and < into entities, so a name like A&B is sent as A&amp;B
                // and the XML stays well formed.
                string xmldata = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><workfolderitemlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://services.legalpublisher.example/shared/xmlschema/workfolderitemlist/2\"><createactivityitem>true</createactivityitem><timezone><offset xmlns=\"http://services.legalpublisher.example/shared/xmlschema/servicescommon/2\">-240</offset></timezone><workfolderitemmetadata><coreworkfolderitem xmlns=\"http://services.legalpublisher.example/shared/xmlschema/workfolderscommon/2\"><coredataitem xmlns=\"http://services.legalpublisher.example/shared/xmlschema/coredataitem/2\" folderitem=\"true\"><itemtype sortkey=\"Folder\">folder</itemtype><title>{0}</title></coredataitem></coreworkfolderitem><dataitemmetadata xmlns=\"http://services.legalpublisher.example/shared/xmlschema/workfolderscommon/2\"><itemtype sortkey=\"Folder\">folder</itemtype><parenturi href=\"{1}\" type=\"application/x-folderitemmetadata+xml\" /></dataitemmetadata></workfolderitemmetadata></workfolderitemlist>", SecurityElement.Escape(folderName), ParentFolder.FolderUrl);
            
                //call the create folder method passing xml data
                var workFolderResponse = CreateWorkFolderItem(xmldata);
                
                //bind latest folders to treeView
                if (workFolderResponse != null)
                {
                    // Each folder the service returns becomes a new child of ParentFolder, so the
                    // tree shows it without a reload. A null response from a failed call leaves
                    // the tree unchanged.
                    foreach (var foldDetails in workFolderResponse.WorkFolderList)
                    {
                        var entityfolder = new TreeFolderViewModel
                        {
                            FolderName = foldDetails.FolderTitle,
                            FolderUrl = foldDetails.FolderPath,
                            IsOwner = foldDetails.IsOwner,
                            AccessibleUsers = foldDetails.PermissionList
                        };
                        ParentFolder.Children.Add(entityfolder);
                    }
                }
            }
            catch (System.Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// method to call the create folder web serives
        /// </summary>
        /// <param name="requestData">xml passing to save in database</param>
        /// <returns></returns>
        private WorkFolderResponse CreateWorkFolderItem(string requestData)
        {
            try
            {
                // Wraps the XML in a WorkFolderRequest tagged with a client label and returns the
                // service's response. Only SystemException is caught here, and that path returns
                // null; any other exception reaches CreateNewFolder's catch.
                var request = new WorkFolderRequest();
                WorkFolderServiceClient wfclient = new WorkFolderServiceClient();
                request.InputXml = requestData;
                request.ClientUsed = "VSTO Client";
                return wfclient.CreateWorkFolderItem(request);
            }
            catch (SystemException ex)
            {
                AddInTrace.WriteException(ex);
            }
            return null;
        }

        #endregion

        #region Set Default Folder
        /// <summary>
        /// Set Default Folder - Get Path from client and select automatically
        /// </summary>
        public void SetDefaultFolder()
        {
            //if the file is empty , close the autoopenfolder 
            if (!string.IsNullOrEmpty(FileID) && !string.IsNullOrEmpty(FolderID) && _folderItem != null)
            {
                //Check if the file is available in API Server , If exists , go inside
                var curWorkFolderItem = _folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(FileID));
                // FileID must match an item id in the cached item list before FolderID is looked
                // for in the tree. When FileID, FolderID or the cache is missing, nothing is
                // selected.
                if (curWorkFolderItem != null)
                {
                    // Roots are tried in order, Shared Folders then My Folders. The loop returns
                    // as soon as one search has set DefaultFolder.
                    foreach (var folderViewModel in FolderList)
                    {
                        //Method to Expand Folder recursively
                        GetInnerFolders(folderViewModel, FolderID);

                        //Close the folder list if the value is found.
                        if (DefaultFolder != null)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Function to auto expand the folders 
        /// </summary>
        /// <param name="Children"> Treeview Children</param>
        /// <param name="ParentUrl">Treeview folder Url</param>
        private void GetInnerFolders(TreeFolderViewModel Children, string ParentUrl)
        {
            //Condition to check the selected folder
            foreach (var child in Children.Children)
            {
                // Substring match: a FolderID of abc matches /shared/folder/abc and also any URL
                // that merely contains abc. The loop does not stop at a match, so every matching
                // sibling is selected and the last one becomes DefaultFolder.
                if (child.FolderUrl.Contains(ParentUrl))
                {
                    DefaultFolder = child;
                    //To Select the Selected folder
                    child.IsSelected = true;
                }

                //Go inside each child recursively if the value is not selected.
                if (DefaultFolder == null)
                {
                    // The search goes deeper only while nothing has been found anywhere. After a
                    // match, the remaining siblings are still tested but not searched below.
                    GetInnerFolders(child, ParentUrl);
                }
            }

            //Expand the selected field
            if (DefaultFolder != null)
            {
                // Runs as each call returns. After a match, the node holding it and every ancestor
                // up to the root passed from SetDefaultFolder are expanded, which opens the path;
                // the matched folder itself is not expanded.
                Children.IsExpanded = true;
            }
        }

        /// <summary>
        /// Maps a right-pane item of type folder, compared case-insensitively through ToLower, to
        /// its tree node. The item id must be in the cached list; the tree is then searched for a
        /// URL containing that id. Returns null for other item types or unknown ids, and needs
        /// _folderItem to be loaded already.
        /// </summary>
        public TreeFolderViewModel GetSelectedFolderfromRightPane(FolderItemViewModel selectedFolderItem)
        {
            if (selectedFolderItem.ItemType.ToLower().Equals("folder"))
            {
                    var curWorkFolderItem = _folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(selectedFolderItem.FolderItemId));
                    if (curWorkFolderItem != null)
                    {
                        // The tv field is cleared before the search, so only a folder found by
                        // this call is returned.
                        selectedflag = false;
                        tv = null;
                        foreach (var folderViewModel in FolderList)
                        {
                            // Each root's search overwrites tv, and the loop stops at the first
                            // root whose result has a non-blank URL. If no root matches, tv stays
                            // null and null is returned.
                            tv = GetInnerFoldersfromRightPane(folderViewModel, curWorkFolderItem.FolderId);
                            if (tv != null && !string.IsNullOrWhiteSpace(tv.FolderUrl))
                            {
                                break;
                            }
                        }
                        return tv;
                    }
            }
            return null;
                    
        }
        /// <summary>
        /// Depth-first search that records its match in the tv field; the recursive call's return
        /// value is ignored because the result is read back from tv. After a deeper match, the loop
        /// stops on its next pass, once that sibling's own URL test has run. Matching is by
        /// substring, as in GetInnerFolders.
        /// </summary>
        private TreeFolderViewModel GetInnerFoldersfromRightPane(TreeFolderViewModel Children, string ParentUrl)
        {
            //Condition to check the selected folder
            foreach (var child in Children.Children)
            {
                if (child.FolderUrl.Contains(ParentUrl))
                {
                    tv = child;
                   
                }
                if (tv != null && !string.IsNullOrWhiteSpace(tv.FolderUrl))
                {
                   break;     
                }
                GetInnerFoldersfromRightPane(child, ParentUrl);
            }
            return tv;
        }
        /// <summary>
        /// To Open the selected folder in Treeview
        /// </summary>
        /// <param name="selectedFolderItem"></param>
        public bool OpenSelectedFolderInRightPane(FolderItemViewModel selectedFolderItem)
        {
            // Accepts folder and backfolder items, case-insensitively, and returns true for them
            // even when no tree node is found. Any other item type returns false without touching
            // the tree.
            if(selectedFolderItem.ItemType.ToLower().Equals("folder") || selectedFolderItem.ItemType.ToLower().Equals("backfolder"))
            {   
                // The item id must exist in the cached list. For a back item this id is the one
                // CreateBackButton set. When the cache has no such entry, the tree is left as it
                // is.
                var curWorkFolderItem = _folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(selectedFolderItem.FolderItemId));
                    if (curWorkFolderItem != null)
                    {
                        selectedflag = false;
                        foreach (var folderViewModel in FolderList)
                        {
                            // selectedflag is overwritten by each root's result, and the loop ends
                            // at the first root that reports a match.
                            selectedflag =  OpenSelectedFoldersInRightPane(folderViewModel, curWorkFolderItem.FolderId);
                           if(selectedflag)
                            break;
                        }
                        
                    }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get the selected child to expand and open automatically in treeview
        /// </summary>
        /// <param name="Children"></param>
        /// <param name="ParentUrl"></param>
        private bool OpenSelectedFoldersInRightPane(TreeFolderViewModel Children, string ParentUrl)
        {
            //Condition to check the selected folder
            foreach (var child in Children.Children)
            {
                // On a match, the folder is selected and expanded, its parent node is expanded,
                // and each of its direct children is collapsed, so the folder opens one level
                // deep. Only the immediate parent is expanded here; higher ancestors keep their
                // current state. Matching is by substring, as in GetInnerFolders.
                if (child.FolderUrl.Contains(ParentUrl))
                {
                    child.IsSelected = true;
                    child.IsExpanded = true;
                    Children.IsExpanded = true;
                   selectedflag = true;
                   foreach (var Innerchild in child.Children)
                    {
                        Innerchild.IsExpanded = false;
                    }
                }

                //Go inside each child recursively if the value is not selected.
                if(selectedflag)
                    break;
                // The recursive result is carried by the static selectedflag, not by the ignored
                // return value. A deeper match ends this loop on its next pass, after that
                // sibling's own URL test.
                OpenSelectedFoldersInRightPane(child, ParentUrl);
            }
            // Returns the shared flag, so it reports a match found at any depth below this node.
            return selectedflag;
        }
        #endregion

        #region Save file to WorkFolder
        /// <summary>
        /// To save file to workfolder by passing folder Url and ClientID
        /// </summary>
        /// <param name="selectFolderItem"></param>
        /// <param name="wfUploadData"></param>
        /// <param name="isSuccess"></param>
        /// <returns></returns>
        public WorkFolderMetaData UploadFile(TreeFolderViewModel selectFolderItem, WorkFoldersUpload wfUploadData,out bool isSuccess)
        {
            // The out value is set first, so it is false on every failure path, including the
            // catch below.
            isSuccess = false;
            try
            {
                // The client id comes from CommonFunctions. When that is null or empty, the
                // DefaultClientID configuration value is used instead.
                string clientID = Telbeno.Zalsatia.Common.CommonFunctions.RetrieveClientIdInfo();
                if (string.IsNullOrEmpty(clientID))
                {
                     clientID = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("DefaultClientID");
                }
                var wfclient = new WorkFolderServiceClient();
               // Uploads into the selected tree folder's URL; isSuccess is whatever the service
               // client reports.
               return wfclient.UploadWorkFolderFile(selectFolderItem.FolderUrl, clientID,  wfUploadData,out isSuccess);
            }
            catch
            {
                // Any exception is swallowed without a trace entry and an empty WorkFolderMetaData
                // is returned. Callers must therefore rely on isSuccess, which stays false.
                return new WorkFolderMetaData();
            }
        }

        #endregion
        /// <summary>
        /// Sends the updated file data straight to the service. On an exception it logs, leaves
        /// isSuccess false and returns an empty string instead of the service's result.
        /// </summary>
        public string UpdateFile(WorkFoldersUpload wfUpdateData, out bool isSuccess)
        {
            isSuccess = false;
            try
            {
                var wfclient = new WorkFolderServiceClient();
                return wfclient.UpdateWorkFolderFile(wfUpdateData, out isSuccess);

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return string.Empty;
        }

        #region Private Methods
        /// <summary>
        /// create tree node folder list from work folders list
        /// </summary>
        /// <param name="workFolderList"></param>
        private static ObservableCollection<TreeFolderViewModel> GetFolderList(Collection<WorkFolderBe> workFolderList)
        {
            // Builds the two root nodes, files each service folder under one of them, and returns
            // them with Shared Folders first. Entries are placed in list order, so a folder whose
            // parent appears later in the list finds no parent node and is left out. For example,
            // a child of /shared/folder/a listed before /shared/folder/a itself is dropped.
            ObservableCollection<TreeFolderViewModel> SubFolder = new ObservableCollection<TreeFolderViewModel>();
            try
            {
                // Its URL is empty, so CreateSubFolder attaches an entry directly to it only if
                // that entry's ParentFolderPath is also empty.
                TreeFolderViewModel objShareFolder = new TreeFolderViewModel { FolderName = "Shared Folders", FolderUrl = String.Empty };

                ////Check if the folder is rootDirectory ////
                /////Purchase and bin Folders are not returned - Expected////

                TreeFolderViewModel objMyFolder = new TreeFolderViewModel { FolderName = "My Folders", IsOwner = true, FolderUrl = "/shared/folder/" };

                // Excludes exactly three system paths by exact comparison. Folders below them,
                // whose paths are longer, still pass this filter.
                foreach (WorkFolderBe list in workFolderList.Where(FolderList => !FolderList.FolderPath.Equals("/shared/folder/purchase") && !FolderList.FolderPath.Equals("/shared/folder/recyclebin") && !FolderList.FolderPath.Equals("/shared/folder/sharedbyme")))
                {                    
                    var folder = new TreeFolderViewModel { FolderName = list.FolderTitle, FolderUrl = list.FolderPath, IsOwner = list.IsOwner, AccessibleUsers = list.PermissionList };
                    
                    // Tested before ownership: any path containing sharedwithme or
                    // sharedclausebank, at any depth, goes straight under Shared Folders as a flat
                    // child.
                    if (list.FolderPath.Contains("/shared/folder/sharedwithme") || list.FolderPath.Contains("/shared/folder/sharedclausebank"))
                    {
                        objShareFolder.Children.Add(folder);
                    }
                    else if (!list.IsOwner)
                    {
                        if(list.ParentFolderPath.Equals("/shared/folder/"))
                        {
                            // Only "Shared Folders" is indexed here, so a folder arrives under it
                            // only if a sharedwithme or sharedclausebank entry came earlier in the
                            // list; otherwise the folder is left out of the tree.
                            if (objShareFolder.Children.Count > 0)
                                objShareFolder.Children[0].Children.Add(folder);
                        }
                        else
                            CreateSubFolder(objShareFolder, list, folder);
                    }
                    else
                    {
                        // Owned folders are attached under My Folders by matching ParentFolderPath
                        // against node URLs. A folder directly under /shared/folder/ matches the
                        // root's own URL and becomes a top-level child.
                        CreateSubFolder(objMyFolder, list, folder);
                    }

                }

                SubFolder.Add(objShareFolder);
                SubFolder.Add(objMyFolder);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // On any exception the partly built roots are discarded and null is returned,
                // which CreateFolderList assigns to FolderList.
                return null;
            }
            return SubFolder;
        }
        /// <summary>
        /// Depth-first. At a node whose FolderUrl equals the folder's ParentFolderPath, the new
        /// node is added and that branch ends; otherwise every child is searched. If several nodes
        /// share that URL, the same node instance is added under each; if none matches, nothing is
        /// added.
        /// </summary>
        private static void CreateSubFolder(TreeFolderViewModel MainFolder, WorkFolderBe WorkFolder, TreeFolderViewModel SubFolder)
        {
            if (MainFolder.FolderUrl.Equals(WorkFolder.ParentFolderPath))
            {
                  MainFolder.Children.Add(SubFolder);
                 return;
            }
            foreach (var child in MainFolder.Children)
            {
                CreateSubFolder(child, WorkFolder, SubFolder);
            }
        }
        /// <summary>
        /// Builds the "..." item that leads up one level. Removing every /shared/folder/ from the
        /// URL gives the current folder's id; the root URL gives an empty id and no back item. The
        /// cached entry for that id supplies the parent: with a ParentFolderPath of
        /// /shared/folder/, the parent id is empty, so FolderItemId becomes /shared/folder/.
        /// Returns null when the id is not in the cache.
        /// </summary>
        private FolderItemViewModel CreateBackButton(string folderUrl)
        {
            FolderItemViewModel selectedFolderItem = null;
            string backfolderId = folderUrl.Replace("/shared/folder/", string.Empty);
               if (!string.IsNullOrWhiteSpace(backfolderId))
                {
                   var ForDate = _folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(backfolderId));
                   if (ForDate != null)
                   {
                       // The date comes from the current folder's own ModifiedDate, parsed with
                       // the current culture, or is the current time when that is empty.
                       string parentfolderId = ForDate.ParentFolderPath.Replace("/shared/folder/", string.Empty);
                       selectedFolderItem = new FolderItemViewModel
                       {
                           FolderItemName = "...",
                           FolderItemId = string.IsNullOrWhiteSpace(parentfolderId) ? "/shared/folder/" : parentfolderId,
                           DateModified = string.IsNullOrEmpty(ForDate.ModifiedDate) ? DateTime.Now : Convert.ToDateTime(ForDate.ModifiedDate),
                           ItemType = "backfolder",
                           CoreDataItem = ForDate.CoreDataItem,
                           Matter = ForDate.Matter,
                           FolderItemType = getItemTypeIcon("backfolder")
                       };
                   }
            }
            return selectedFolderItem;
        }
        /// <summary>
        /// create folder and item list
        /// </summary>
        /// <param name="folderUrl"></param>
        private ObservableCollection<FolderItemViewModel> GetFolderItemList(string folderUrl)
        {
            // The back item, when there is one, comes first, followed by the matching cached items
            // in cache order.
            ObservableCollection<FolderItemViewModel> folderAndItemlist = new ObservableCollection<FolderItemViewModel>();
            try
            {
                    FolderItemViewModel backfolder = CreateBackButton(folderUrl);
                    if (backfolder != null)
                        folderAndItemlist.Add(backfolder);

                    foreach (WorkFolderItemBe folderItem in _folderItem.FolderItemList)
                    {
                        // For the sharedwithme URL, every shared item with at least one permission
                        // is listed, wherever it lives. This test is independent of the parent
                        // check below, so an item whose parent path is also sharedwithme is added
                        // twice.
                        if (folderUrl.Equals("/shared/folder/sharedwithme"))
                        {
                            if (folderItem.IsShared && folderItem.PermissionList.Count > 0)
                            {
                                var FolderAndItem = GetSelectedFolderItems(folderItem);
                                folderAndItemlist.Add(FolderAndItem);
                            }
                        }
                        // Exact match on the parent path, so only the folder's direct items are
                        // listed.
                        if (folderItem.ParentFolderPath.Equals(folderUrl))
                        {
                            var FolderAndItem = GetSelectedFolderItems(folderItem);
                             folderAndItemlist.Add(FolderAndItem);
                        }
                    }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Any exception, such as an unloaded cache or a bad date from
                // GetSelectedFolderItems, discards the whole list and returns null.
                return null;
            }
            return folderAndItemlist;
        }

        /// <summary>
        /// To collect FolderItems into a List
        /// </summary>
        /// <param name="folderItem"></param>
        /// <returns></returns>
        private static FolderItemViewModel GetSelectedFolderItems(WorkFolderItemBe folderItem)
        {
            // ModifiedDate is parsed with Convert.ToDateTime when present; the current time is
            // used when it is null or empty. An unparseable date throws FormatException, which
            // GetFolderItemList catches.
            var date = folderItem.ModifiedDate;
            var datetime = Convert.ToDateTime(DateTime.Now);

            if (!string.IsNullOrEmpty(date))
                datetime = Convert.ToDateTime(date);
            
            string ItemTypeIcon = folderItem.ItemType;
           

             FolderItemViewModel foderlist = new FolderItemViewModel
            {
                FolderItemName = folderItem.FolderTitle,
                FolderItemId = folderItem.FolderId,
                DateModified = datetime,
                ItemType = folderItem.ItemType,
                CoreDataItem = folderItem.CoreDataItem,
                Matter = folderItem.Matter,
                FolderItemType = getItemTypeIcon(ItemTypeIcon)
            };
            return foderlist;
        }

        /// <summary>
        /// To Get Document Type from CoreDataItem and return the extention of the file
        /// </summary>
        /// <param name="workfolderItemdata"></param>
        /// <returns></returns>
        private string GetDocumentType(string workfolderItemdata)
        {
            // Returns .pdf only when the first linktemplate element with rel self, in the
            // servicescommon namespace, has type application/pdf, and .html otherwise. Invalid
            // XML, a missing element, or a missing rel or type attribute throws inside the try and
            // is logged, which also yields .html.
            string AttachedPath = ".html";
            try
            {
                XElement elementData = XElement.Parse(workfolderItemdata).Elements("{http://services.legalpublisher.example/shared/xmlschema/servicescommon/2}linktemplate").First(x => x.Attribute("rel").Value == "self");
                if (elementData != null && elementData.Attribute("type").Value == "application/pdf")
                {
                    AttachedPath = ".pdf";
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return AttachedPath;
        }

        /// <summary>
        /// Maps an item type to a pack URI of an image in this assembly, comparing
        /// case-sensitively. document and lmoindexeddocument share word.png, Pdf must be
        /// capitalised, folder and backfolder share the closed-folder icon, and any other type gets
        /// Unknown.png. A null type throws.
        /// </summary>
        private static string getItemTypeIcon(string ItemType)
        {
            string Icon = null;
            if (ItemType.Equals("document"))
            {
                Icon = "/Telbeno.Zalsatia.UI;component/Images/word.png";
            }
            else if (ItemType.Equals("Pdf"))
            {
                Icon = "/Telbeno.Zalsatia.UI;component/Images/Pdf.png";
            }
            else if (ItemType.Equals("lmoindexeddocument"))
            {
                Icon = "/Telbeno.Zalsatia.UI;component/Images/word.png";
            }
            else if (ItemType.Equals("folder") || ItemType.Equals("backfolder"))
            {
                Icon = "/Telbeno.Zalsatia.UI;component/Images/Icon-FolderClosed.png";
            }
            else
            {
                Icon = "/Telbeno.Zalsatia.UI;component/Images/Unknown.png";
            }
            return Icon;
        }
       #endregion
    }
}
