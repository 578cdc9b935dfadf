/*
 * Shows a dialog that adds selected document text to a clause bank folder. The constructor copies
 * the upload record's ids, ETag and title into the view model taken from the window's DataContext.
 * It then runs a modal ProgressForm whose work builds the folder tree and picks a default folder
 * before the dialog is used. Selecting a tree node refills the right-hand grid and enables the
 * new-folder button only for owned folders, and double-clicking a grid row navigates into it.
 * FileUpdate resolves the target folder from the grid or the tree, checks it and the name, uploads
 * through the view model and closes on success.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.UI.ViewModel;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;


namespace Telbeno.Zalsatia.UI
{
	/// <summary>
	/// Interaction logic for AddToClauseBank.xaml
	/// </summary>
	public partial class AddToClauseBank : Window
	{
		/// <summary>
		/// Holds the metadata returned by the last upload; FileUpdate copies its FolderId and ETAG
		/// back into the view model.
		/// </summary>
		ClauseBankMetaData atcbMetaData = new ClauseBankMetaData();
		private ClauseBankUpload atcbUploadData = new ClauseBankUpload();
		/// <summary>
		/// Taken from the XAML DataContext with "as", so a DataContext of another type gives null
		/// and the constructor's next assignments throw into its catch.
		/// </summary>
		public AddToClauseBankViewModel _viewModel;
		/// <summary>
		/// Target folder, set from the tree in FileUpdate and btnNewfolder_Click and read by
		/// CallCreateNewFolder as the parent of a new folder.
		/// </summary>
		private TreeFolderViewModel selectedFolder;

		public AddToClauseBank(ClauseBankUpload FileMetaData)
		{
			try
			{
				InitializeComponent();
				atcbUploadData = FileMetaData;
				string filepath = atcbUploadData.DocFullName;
				clauseName.Text = "Selected text from : " + filepath;
				_viewModel = this.DataContext as AddToClauseBankViewModel;
				_viewModel.FileID = FileMetaData.FileID;
				_viewModel.ETag = FileMetaData.ETag;
				_viewModel.FolderID = FileMetaData.FolderId;
				_viewModel.Title = FileMetaData.FileTitle;
				// ShowDialog is modal, so the constructor waits here until the folder list has
				// loaded or been cancelled, and only then sets focus on the tree.
				ProgressForm waitUploadScreen = new ProgressForm((DocumentOperation)39, true);
				waitUploadScreen.DoWork += AddToClauseBankUpload_DoWork;
				waitUploadScreen.WorkCompleted += AddToClauseBankUpload_WorkCompleted;
				waitUploadScreen.ShowDialog();
				bool? isUploaded = waitUploadScreen.ScreenResult;
				trvFolders.Focus();
			}
			catch (Exception ex)
			{
				// A failure during setup is only logged; the window is still returned to the
				// caller.
				AddInTrace.WriteException(ex);
			}
		}
		/// <summary>
		/// Runs as the progress form's work: loads the folder tree, then selects the default
		/// folder. Cancellation is checked only after both calls return, so a cancel request does
		/// not stop them but marks the result as cancelled.
		/// </summary>
		private void AddToClauseBankUpload_DoWork(object sender, DoWorkEventArgs e)
		{
			ProgressForm waitScreen = (ProgressForm)sender;
			try
			{
				_viewModel.CreateFolderList();
				_viewModel.SetDefaultFolder();
				if (waitScreen.worker.CancellationPending)
				{
					e.Cancel = true;
				}
			}
			catch (Exception)
			{
				// Rethrows unchanged, leaving the error to the progress form's worker.
				throw;
			}
		}

		/// <summary>
		/// Detaches both handlers so the progress form keeps no reference to this window. An error
		/// is shown and logged, and a cancel closes this dialog too.
		/// </summary>
		private void AddToClauseBankUpload_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ProgressForm waitUploadScreen = null;
			try
			{
				waitUploadScreen = sender as ProgressForm;
				waitUploadScreen.DoWork -= new ProgressForm.DoWorkEventHandler(AddToClauseBankUpload_DoWork);
				waitUploadScreen.WorkCompleted -= new ProgressForm.RunWorkerCompletedEventHandler(AddToClauseBankUpload_WorkCompleted);
				if (e.Error != null)
				{
					MessageBox.Show("Error occured while opening Add To Clause Bank dialog", CommonFunctions.GetFromResource("ZalsaRenCaption"));
					AddInTrace.WriteError(e.Error.Message);
				}
				// Either the worker's cancelled flag or the form's token is enough to close.
				if (e.Cancelled || waitUploadScreen.CancelToken.IsCancellationRequested)
				{
					this.Close();
				}
			}
			catch (Exception ex)
			{
				waitUploadScreen?.Close();
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Starts from the tree selection and replaces it with the grid's selected row when the
		/// view model maps that row to a folder; a back-navigation row is refused.
		/// </summary>
		private void FileUpdate(object sender, RoutedEventArgs e)
		{
			bool isUploaded = false;
			selectedFolder = (TreeFolderViewModel)trvFolders.SelectedValue;

			if (FolderGrid.SelectedItem != null)
			{
				var target = (FolderItemViewModel)FolderGrid.SelectedItem;
				if (target.ItemType.ToLower().Equals("backfolder"))
				{
					MessageBox.Show(CommonFunctions.GetFromResource("ClauseBankSelectFolder"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
					return;
				}

				var folderViewModel = _viewModel.GetSelectedFolderfromRightPane(target);
				selectedFolder = folderViewModel ?? selectedFolder;
			}

			// A folder with no URL or no AccessibleUsers list counts as not selected.
			if (selectedFolder == null || (selectedFolder != null
				&& (string.IsNullOrEmpty(selectedFolder.FolderUrl) || selectedFolder.AccessibleUsers == null)))
			{
				MessageBox.Show(CommonFunctions.GetFromResource("ClauseBankSelectFolder"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				return;
			}
			if (String.IsNullOrEmpty(clauseName.Text))
			{
				MessageBox.Show(CommonFunctions.GetFromResource("ClauseBankSelectName"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				return;
			}
			if (!Path.GetFileName(atcbUploadData.DocFullName).Equals(clauseName.Text))
			{
				atcbUploadData.DocFullName = " ";
				atcbUploadData.DocFullName = atcbUploadData.DocFullName.Replace(Path.GetFileName(atcbUploadData.DocFullName), clauseName.Text);
			}
			var fileRow = _viewModel._folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(_viewModel.FileID));
			// Upload is refused when the user does not own the folder or the target is the
			// shared-with-me folder.
			if (!selectedFolder.IsOwner || selectedFolder.FolderUrl.Equals("/shared/folder/sharedwithme"))
			{
				MessageBox.Show(CommonFunctions.GetFromResource("ClauseBankDenyUpload"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				return;
			}
			// Afterwards FileID, ETag, Title and FolderID describe the new item. FolderID keeps
			// only the URL part after the shared prefix, e.g. "/shared/folder/abc" gives "abc".
			atcbMetaData = _viewModel.UploadFile(selectedFolder, atcbUploadData, out isUploaded);
			_viewModel.FileID = atcbMetaData.FolderId;
			_viewModel.ETag = atcbMetaData.ETAG;
			_viewModel.Title = this.clauseName.Text;
			_viewModel.FolderID = selectedFolder.FolderUrl.Replace("/shared/folder/", string.Empty);

			if (isUploaded)
			{
				// The Canada adaptation uses its own success message.
				MessageBox.Show(CommonFunctions.GetFromResource(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LNCanadaXPressLawCitationDate)
					? "ClauseBankUploadSuccessForCanada" : "ClauseBankUploadSuccess"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				this.Close();
			}
			else
			{
				// The failure message key is the base key plus the adaptation name, so each
				// adaptation needs its own resource; the dialog stays open for another try.
				MessageBox.Show(CommonFunctions.GetFromResource("ClauseBankUploadFailed" + TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.ToString()), CommonFunctions.GetFromResource("ZalsaRenCaption"));
			}
			_viewModel.IsSuccess = isUploaded;
		}

		/// <summary>
		/// The popup opens only when a tree node is selected, and that node becomes the parent for
		/// CallCreateNewFolder.
		/// </summary>
		private void btnNewfolder_Click(object sender, RoutedEventArgs e)
		{
			selectedFolder = (TreeFolderViewModel)trvFolders.SelectedValue;
			if (selectedFolder != null)
			{
				newFolderPopup.IsOpen = true;
			}
		}

		private void txtFolderName_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				CallCreateNewFolder();
			}
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			CallCreateNewFolder();
		}

		private void btnPopupCancel_Click(object sender, RoutedEventArgs e)
		{
			txtFolderName.Text = String.Empty;
			newFolderPopup.IsOpen = false;
		}

		/// <summary>
		/// An empty name creates nothing, but the textbox is cleared and the popup closed either
		/// way; Items.Refresh redraws the tree so a new folder shows.
		/// </summary>
		private void CallCreateNewFolder()
		{
			var newfolderName = txtFolderName.Text;
			if (!string.IsNullOrEmpty(newfolderName))
			{
				_viewModel.CreateNewFolder(selectedFolder, newfolderName);
				trvFolders.Items.Refresh();
			}
			txtFolderName.Text = String.Empty;
			newFolderPopup.IsOpen = false;
		}

		/// <summary>
		/// Disables new-folder for folders the user does not own and for the shared root, then
		/// refills the grid from the selected folder's URL. A null selection throws here and is
		/// only logged.
		/// </summary>
		private void trvFolders_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			try
			{
				SetDefaultColumnSize();
				var target = (TreeFolderViewModel)trvFolders.SelectedValue;
				if (target.IsOwner == false || target.FolderUrl.Equals("/shared/folder/"))
				{
					btnNewfolder.IsEnabled = false;
				}
				else
				{
					btnNewfolder.IsEnabled = true;
				}
				var selectedFolderItem = target.FolderUrl;
				_viewModel.CreateFolderItemList(selectedFolderItem);

			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}
		private bool IsUploadFile(ClauseBankItemBe FolderItem)
		{
			if ((FolderItem == null) ||
				(!selectedFolder.FolderUrl.Contains(_viewModel.FolderID)) ||
				(!_viewModel.Title.Equals(clauseName.Text, StringComparison.CurrentCultureIgnoreCase)))
			{
				return true;
			}
			else
			{
				return false;
			}

		}
		/// <summary>
		/// Width 0 is below MinWidth 610, so the first column is laid out 610 wide.
		/// </summary>
		private void SetDefaultColumnSize()
		{
			FolderGrid.Columns[0].MinWidth = 610;
			FolderGrid.Columns[0].Width = 0;
		}

		/// <summary>
		/// The row whose id is the shared root selects that root in the tree and collapses its
		/// children rather than opening in the grid. Other rows open through the view model, whose
		/// result decides whether the tree is redrawn.
		/// </summary>
		private void FolderGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var selectedFolderItem = (FolderItemViewModel)FolderGrid.SelectedItem;
			if (selectedFolderItem != null)
			{
				if (selectedFolderItem.FolderItemId.Equals("/shared/folder/"))
				{
					foreach (TreeFolderViewModel tfModel in _viewModel.FolderList)
					{
						if (tfModel.FolderUrl.Equals("/shared/folder/"))
						{
							tfModel.IsSelected = true;
							foreach (TreeFolderViewModel child in tfModel.Children)
							{
								child.IsExpanded = false;
							}
							break;
						}
					}
					return;
				}
				if (_viewModel.OpenSelectedFolderInRightPane(selectedFolderItem))
				{
					trvFolders.Items.Refresh();
				}
			}
		}
	}
}
