/*
 * Shows a dialog that saves the current document to a work folder, either as a new file or as an
 * update of the file it came from. The constructor copies the upload record's ids, ETag and title
 * into the view model from the DataContext and runs a modal ProgressForm that loads the folder
 * tree before the dialog is used. Tree selection refills the right-hand grid and enables the
 * new-folder button for owned folders, and double-clicking a row navigates into it. FileUpdate
 * picks the target folder, rewrites the file name from the textbox and asks IsUploadFile whether
 * to upload a new file or update the existing one. An update that reports an older version can be
 * forced after a yes/no prompt.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.UI.ViewModel;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;


namespace Telbeno.Zalsatia.UI
{
	/// <summary>
	/// Interaction logic for WorkfolderUploadfiles.xaml
	/// </summary>
	public partial class WorkfolderUploadfiles : Window
	{
		/// <summary>
		/// Holds the metadata returned by a new upload; FileUpdate copies its FolderId and ETAG
		/// into the view model.
		/// </summary>
		WorkFolderMetaData wfMetaData = new WorkFolderMetaData();
		private WorkFoldersUpload wfUploadData = new WorkFoldersUpload();
		/// <summary>
		/// Taken from the XAML DataContext with "as", so a DataContext of another type gives null
		/// and the constructor's next assignments throw into its catch.
		/// </summary>
		public WorkfolderUploadfilesViewModel _viewModel;
		/// <summary>
		/// Target folder, set in FileUpdate and btnNewfolder_Click and used by CallCreateNewFolder
		/// and IsUploadFile.
		/// </summary>
		private TreeFolderViewModel selectedFolder;

		public WorkfolderUploadfiles(WorkFoldersUpload FileMetaData)
		{
			try
			{
				InitializeComponent();
				wfUploadData = FileMetaData;
				// Shows the name without its extension; FileUpdate adds ".docx" back when the
				// typed name lacks it.
				txtFileUpload.Text = Path.GetFileNameWithoutExtension(wfUploadData.DocFullName);
				_viewModel = this.DataContext as WorkfolderUploadfilesViewModel;
				_viewModel.FileID = FileMetaData.FileID;
				_viewModel.ETag = FileMetaData.ETag;
				_viewModel.FolderID = FileMetaData.FolderId;
				_viewModel.Title = FileMetaData.FileTitle;
				// ShowDialog is modal, so the constructor waits here until the folder list has
				// loaded or been cancelled.
				ProgressForm waitUploadScreen = new ProgressForm((DocumentOperation)38, true);
				waitUploadScreen.DoWork += WorkfolderUpload_DoWork;
				waitUploadScreen.WorkCompleted += WorkfolderUpload_WorkCompleted;
				waitUploadScreen.ShowDialog();
				_ = waitUploadScreen.ScreenResult;
				trvFolders.Focus();
				// The column header reads "Client" for the US patent adaptation and "Matter"
				// otherwise.
				tbMatterHeader.Text = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LNUSPatent ? "Client" : "Matter";
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Runs as the progress form's work: loads the folder tree, then selects the default
		/// folder. Cancellation is checked only after both calls return.
		/// </summary>
		private void WorkfolderUpload_DoWork(object sender, DoWorkEventArgs e)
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
		private void WorkfolderUpload_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ProgressForm waitUploadScreen = null;
			try
			{
				waitUploadScreen = sender as ProgressForm;
				waitUploadScreen.DoWork -= new ProgressForm.DoWorkEventHandler(WorkfolderUpload_DoWork);
				waitUploadScreen.WorkCompleted -= new ProgressForm.RunWorkerCompletedEventHandler(WorkfolderUpload_WorkCompleted);
				if (e.Error != null)
				{
					MessageBox.Show("Error occured while opening Workfolder dialog", CommonFunctions.GetFromResource("ZalsaRenCaption"));
					AddInTrace.WriteError(e.Error.Message);
				}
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
		/// Disables new-folder for folders the user does not own and for the shared-with-me folder,
		/// then refills the grid from the selected folder's URL. A null selection throws here and
		/// is only logged.
		/// </summary>
		private void trvFolders_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			try
			{
				SetDefaultColumnSize();
				var target = (TreeFolderViewModel)trvFolders.SelectedValue;
				if (target.IsOwner == false || target.FolderUrl.Equals("/shared/folder/sharedwithme"))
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

		/// <summary>
		/// The first column's Width 4 is below its MinWidth 396, so it is laid out 396 wide; the
		/// other two start at 120 and 150.
		/// </summary>
		private void SetDefaultColumnSize()
		{
			FolderGrid.Columns[0].MinWidth = 396;
			FolderGrid.Columns[0].Width = 4;
			FolderGrid.Columns[1].MinWidth = 100;
			FolderGrid.Columns[1].Width = 120;
			FolderGrid.Columns[2].MinWidth = 100;
			FolderGrid.Columns[2].Width = 150;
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
				var tempTarget = (FolderItemViewModel)FolderGrid.SelectedItem;
				if (tempTarget.ItemType.ToLower().Equals("backfolder"))
				{
					MessageBox.Show(CommonFunctions.GetFromResource("WorkFolderSelectFolder"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
					return;
				}

				var folderViewModel = _viewModel.GetSelectedFolderfromRightPane(tempTarget);
				selectedFolder = folderViewModel ?? selectedFolder;
			}

			// A folder with no URL or no AccessibleUsers list counts as not selected.
			if (selectedFolder == null || (selectedFolder != null
				&& (string.IsNullOrEmpty(selectedFolder.FolderUrl) || selectedFolder.AccessibleUsers == null)))
			{
				MessageBox.Show(CommonFunctions.GetFromResource("WorkFolderSelectFolder"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				return;
			}

			if (String.IsNullOrEmpty(txtFileUpload.Text))
			{
				MessageBox.Show(CommonFunctions.GetFromResource("WorkfolderSelectFileName"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				return;
			}
			// The name part of the path is swapped for the typed text, and ".docx" is appended
			// when the name does not end in ".docx". For example, "C:\d\a.docx" with "b" typed becomes
			// "C:\d\b", then "C:\d\b.docx".
			if (!Path.GetFileName(wfUploadData.DocFullName).Equals(txtFileUpload.Text))
			{
				wfUploadData.DocFullName = wfUploadData.DocFullName.Replace(Path.GetFileName(wfUploadData.DocFullName), txtFileUpload.Text);
				if (!Path.GetExtension(wfUploadData.DocFullName).Equals(".docx", StringComparison.OrdinalIgnoreCase))
				{
					wfUploadData.DocFullName = wfUploadData.DocFullName + ".docx";
				}
			}

			// The grid row whose FolderId equals the file's FileID, or null when the file is not
			// listed in the shown folder.
			var fileRow = _viewModel._folderItem.FolderItemList.FirstOrDefault(folderitem => folderitem.FolderId.Equals(_viewModel.FileID));
			if (IsUploadFile(fileRow))
			{
				// New uploads are refused when the user does not own the folder or the target is
				// the shared-with-me folder.
				if (!selectedFolder.IsOwner || selectedFolder.FolderUrl.Equals("/shared/folder/sharedwithme"))
				{
					MessageBox.Show(CommonFunctions.GetFromResource("WorkFolderDenyUpload"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
					return;
				}
				wfMetaData = _viewModel.UploadFile(selectedFolder, wfUploadData, out isUploaded);
				_viewModel.FileID = wfMetaData.FolderId;
				_viewModel.ETag = wfMetaData.ETAG;
				_viewModel.Title = this.txtFileUpload.Text;
				// FolderID keeps only the URL part after the shared prefix, e.g.
				// "/shared/folder/abc" gives "abc", so IsUploadFile can match it against a later
				// selection.
				_viewModel.FolderID = selectedFolder.FolderUrl.Replace("/shared/folder/", string.Empty);

			}
			else
			{
				// A shared file can be updated only when its PermissionList contains "write".
				if (fileRow.IsShared && !fileRow.PermissionList.Contains("write"))
				{
					MessageBox.Show(CommonFunctions.GetFromResource("WorkFolderDenyUpdate"), CommonFunctions.GetFromResource("ZalsaRenCaption"));
					return;
				}
				// UpdateFile returns the new ETag, or the marker "Older Version", which triggers
				// the prompt below.
				string eTag = _viewModel.UpdateFile(wfUploadData, out isUploaded);
				if (eTag.Equals("Older Version"))
				{
					if (CustomMessageBox.Show(CommonFunctions.GetFromResource("WorkFolderOlderVersionUpdate"), CommonFunctions.GetFromResource("ZalsaRenCaption"), CustomMessageButtons.YESNO) == CustomMessageReturn.YES)
					{
						// The retry sends an empty ETag. Answering no closes the dialog without a
						// result message and without setting IsSuccess.
						wfUploadData.ETag = string.Empty;
						eTag = _viewModel.UpdateFile(wfUploadData, out isUploaded);
						_viewModel.ETag = eTag;
					}
					else { this.Close(); return; }
				}
				else
				{
					_viewModel.ETag = eTag;
				}
			}
			// The success message key depends on the adaptation: US patent, Canada or the default.
			if (isUploaded)
			{
				string msgId = "WorkfolderUploadSuccess";
				if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LNUSPatent))
				{
					msgId = "WorkfolderUploadSuccessUS";
				}
				else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LNCanadaXPressLawCitationDate))
				{
					msgId = "WorkfolderUploadSuccessForCanada";
				}
				MessageBox.Show(CommonFunctions.GetFromResource(msgId), CommonFunctions.GetFromResource("ZalsaRenCaption"));
				this.Close();
			}
			else
			{
				// The failure key is the base key plus the adaptation name, so each adaptation
				// needs its own resource; the dialog stays open.
				MessageBox.Show(CommonFunctions.GetFromResource("WorkfolderUploadFailed" + TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.ToString()), CommonFunctions.GetFromResource("ZalsaRenCaption"));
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
		/// way.
		/// </summary>
		private void CallCreateNewFolder()
		{
			var newfolderName = txtFolderName.Text;
			if (!string.IsNullOrEmpty(newfolderName))
			{
				_viewModel.CreateNewFolder(selectedFolder, newfolderName);
			}
			txtFolderName.Text = String.Empty;
			newFolderPopup.IsOpen = false;
		}

		/// <summary>
		/// True means upload as a new file: no matching row, a selected folder URL that does not
		/// contain the original FolderID, or a typed name that differs from the original title
		/// ignoring case. For example, the same folder with "Memo" typed for title "memo" gives
		/// false, so the file is updated.
		/// </summary>
		private bool IsUploadFile(WorkFolderItemBe FolderItem)
		{
			if ((FolderItem == null) ||
				(!selectedFolder.FolderUrl.Contains(_viewModel.FolderID)) ||
				(!_viewModel.Title.Equals(txtFileUpload.Text, StringComparison.CurrentCultureIgnoreCase)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The row whose id is the shared root selects that root in the tree and collapses its
		/// children; other rows open in the grid through the view model.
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
				_viewModel.OpenSelectedFolderInRightPane(selectedFolderItem);

			}
		}
	}
}
