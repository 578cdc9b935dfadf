/*
 * Supplies the shared behaviour behind the two Word task-pane dashboards, the tree view and the
 * tile view, while subclasses build the actual content. The constructor wires the commands and
 * weakly subscribes to the analysis lifecycle events on IData. Those handlers step the loader from
 * collecting data, to examining the document, to assessing risk and rendering. DataOnNewResponse
 * then rebuilds the dashboard on the UI dispatcher and tries to reopen TileIdToOpenAfterScan.
 * Reporting and commenting follow the same pattern: with nothing selected, the user is asked
 * whether to use all items, or is warned when there are none. Dispose removes the weak handlers
 * and disposes the child view models.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Repositories;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	public abstract class DashboardViewModelBase : DisposableViewModel
	{
		public IBookmarker Bookmarker;

		/// <summary>
		/// Read in DataOnNewResponse right after BuildDashboard. OnLogoutCommand sets it to
		/// TileIdShown, so the tile that was open is reopened after the next scan.
		/// </summary>
		public string TileIdToOpenAfterScan { get; set; }

		public bool IsRelatedButtonVisible { get; set; }

		public RefreshButtonViewModel RefreshButton { get; private set; }

		public IData Data { get; }

		public string UserName { get; set; }

		public bool CanLogOff { get; set; }

		public ICommand MarkCommand { get; private set; }

		public ICommand RelatedDocumentsCommand { get; private set; }

		public ICommand LogOffCommand { get; private set; }

		public ICommand RefreshResultsCommand { get; private set; }

		/// <summary>
		/// Used to marshal the dashboard rebuild and the warning dialogs onto the UI thread,
		/// including from the catch blocks of GenerateReport and AddComments.
		/// </summary>
		protected Dispatcher Dispatcher;

		public ILiveLinkService LiveLink;

		public TaskPaneViewModel TaskPane;

		/// <summary>
		/// Stays null until the first DataOnNewResponse, which assigns it only after BuildDashboard
		/// has run with the same context.
		/// </summary>
		public IAnalysisContextWordUi AnalysisContext;
		public DocumentNavigation DocumentNavigation { get; private set; }

		private bool _reviewTrackedChangesOnly;

		protected IExtendedLogger Logger;

		/// <summary>
		/// Chooses by runtime type: a TreeDashboardViewModel switches to Tile, and any other
		/// subclass switches to Tree. The choice is then persisted, so the next task pane opens in
		/// the same style.
		/// </summary>
		public void SwitchDashboardStyle()
		{
			// The setting saved is the other dashboard type, and is passed to the task
			// pane to switch to.
			var newDashboardType = this is TreeDashboardViewModel ? DashboardType.Tile : DashboardType.Tree;
			TaskPane.SwitchToDashboard(newDashboardType);

			// Save the new setting
			Configuration.DashboardType = newDashboardType;
		}

		public bool ReviewTrackedChangesOnly
		{
			get => _reviewTrackedChangesOnly;
			set
			{
				// Skipping equal values avoids spurious PropertyChanged notifications. The
				// constructor's assignment of false equals the field default, so it raises
				// nothing.
				if (value == _reviewTrackedChangesOnly)
					return;
				_reviewTrackedChangesOnly = value;
				OnPropertyChanged(nameof(ReviewTrackedChangesOnly));
			}
		}

		public SymenexProduct Product => Configuration.Product;

		public virtual string TileIdShown { get; protected set; }

		public TileSettings TileSettings { get; set; }

		public TreeSettings TreeSettings { get; set; }

		public ErrorMessageControlViewModel ErrorMessageViewModel { get; private set; }

		public LoaderViewModel Loader { get; }

		public bool IsAnimateDashboard { get; set; }

		public abstract IEnumerable<SourceViewModel> AllActiveSources { get; }

		public abstract IEnumerable<ItemViewModel> AllActiveItems { get; }

		/// <summary>
		/// Available to subclasses. The default HashSet comparer makes membership tests ordinal and
		/// case-sensitive.
		/// </summary>
		protected readonly HashSet<string> ActiveProofingTileIds = new HashSet<string> { "TD", "TDT" };

		/// <summary>
		/// Maps analysis group ids to markup categories, and two groups both map to Definition. The
		/// group ids must be distinct, because the collection initializer calls Add and a repeated
		/// key throws ArgumentException when the view model is created.
		/// </summary>
		protected readonly Dictionary<string, MarkupCategory> GroupIdToMarkupCategoryDictionary =
			new Dictionary<string, MarkupCategory>
					{
						{ MicroEngineGroupNames.GroupsByGroup[EGroupName.UndefinedUsage].GroupNameId, MarkupCategory.UsedNotDefined },
						{ MicroEngineGroupNames.GroupsByGroup[EGroupName.UnusedDefinition].GroupNameId, MarkupCategory.DefinedNotUsed },
						{ MicroEngineGroupNames.GroupsByGroup[EGroupName.InconsistentCapitalization].GroupNameId,
							MarkupCategory.InconsistentCapitalization },
						{
							MicroEngineGroupNames.GroupsByGroup[EGroupName.AmbiguousDefinition].GroupNameId,
							MarkupCategory.Definition
						},
						{
							MicroEngineGroupNames.GroupsByGroup[EGroupName.MultiplyDefinedAbbreviation].GroupNameId,
							MarkupCategory.Definition
						}
					};

		private readonly ICommentService _commentService;

		/// <summary>
		/// Shared by TileStringToTileArray and TileArrayToTileString, so a saved tile order
		/// round-trips through the same separator.
		/// </summary>
		private const string TilesOrderSeparator = ",";
		/// <summary>
		/// CommentItems warns before inserting when the summed AllChildrenCount of the chosen items
		/// exceeds this value.
		/// </summary>
		private const int CommentWarningThreshold = 25;

		/// <summary>
		/// Makes Dispose idempotent, so the handlers are removed and the children disposed at most
		/// once.
		/// </summary>
		private bool _disposed;

		public abstract void ReloadStickySettings();

		public abstract void BuildDashboard(IAnalysisContextWordUi context);

		/// <summary>
		/// Only TreeSettings is copied field by field through its copy constructor. Editing that
		/// copy therefore leaves Configuration.TreeSettings untouched until it is assigned back.
		/// </summary>
		protected DashboardViewModelBase(
			string userName,
			bool canLogOff,
			TaskPaneViewModel taskPane,
			IData data,
			IBookmarker bookmarker,
			ILiveLinkService liveLink,
			bool enableMultipleDocuments,
			Dispatcher dispatcher)
		{
			UserName = userName;
			CanLogOff = canLogOff;
			TaskPane = taskPane;
			Dispatcher = dispatcher;
			Bookmarker = bookmarker;
			LiveLink = liveLink;
			Data = data;
			IsAnimateDashboard = true;
			Logger = AddinLogger.Instance;
			Loader = new LoaderViewModel();
			TileSettings = new TileSettings(Configuration.TileSettings);
			TreeSettings = new TreeSettings(Configuration.TreeSettings);
			IsRelatedButtonVisible = enableMultipleDocuments;
			ReviewTrackedChangesOnly = false;
			ErrorMessageViewModel = new ErrorMessageControlViewModel(Data);
			RefreshButton = new RefreshButtonViewModel(Data);
			RelatedDocumentsCommand = new DelegateCommand(RelatedDocumentsClicked);
			MarkCommand = new DelegateCommand(MarkClicked);
			LogOffCommand = new DelegateCommand(LogOff);
			RefreshResultsCommand = new DelegateCommand(RefreshResults);
			// The comment service is bound to the document object current at construction and is
			// reused for both adding and removing comments.
			_commentService = new CommentService(data.DocumentObject, Configuration);

			// The weak event manager keeps IData from holding this view model alive. The same four
			// handlers are removed explicitly in Dispose.
			WeakEventManager<IData, EventArgs>.AddHandler(data, nameof(IData.AnalysisStarted), DataOnAnalysisStarted);
			WeakEventManager<IData, EventArgs>.AddHandler(data, nameof(IData.AnalysisRequestSent), DataOnAnalysisRequestSent);
			WeakEventManager<IData, EventArgs>.AddHandler(data, nameof(IData.AnalysisResponseJustReceived),
				DataOnAnalysisResponseJustReceived);
			WeakEventManager<IData, EventArgs>.AddHandler(data, nameof(IData.BadResponse), DataOnBadResponse);
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// Handler removal and child disposal happen only on explicit disposal, but _disposed
			// is set on either path.
			if (disposing)
			{
				WeakEventManager<IData, EventArgs>.RemoveHandler(Data, nameof(IData.AnalysisStarted), DataOnAnalysisStarted);
				WeakEventManager<IData, EventArgs>.RemoveHandler(Data, nameof(IData.AnalysisRequestSent), DataOnAnalysisRequestSent);
				WeakEventManager<IData, EventArgs>.RemoveHandler(Data, nameof(IData.AnalysisResponseJustReceived),
					DataOnAnalysisResponseJustReceived);
				WeakEventManager<IData, EventArgs>.RemoveHandler(Data, nameof(IData.BadResponse), DataOnBadResponse);
				ErrorMessageViewModel?.Dispose();
				RefreshButton?.Dispose();
			}

			_disposed = true;
			base.Dispose(disposing);
		}

		public void LogOff()
		{
			TaskPane.LoggedOff();
		}

		public void RefreshResults()
		{
			TaskPane.RefreshResults(AnalysisInitiatingAction.Refresh);
		}

		public void OpenSettings(RoutedEventArgs e)
		{
			TaskPane.OnSettingsClicked(e);
		}

		public virtual void OpenHelp(RoutedEventArgs e, string helpUrl = null)
		{
			TaskPane.OnHelpClicked(e, helpUrl);
		}

		/// <summary>
		/// The dialog view model is constructed on a thread-pool thread through Task.Run. The await
		/// resumes on the captured synchronization context before ShowDialog runs. The finally
		/// block logs the event whether or not construction succeeds.
		/// </summary>
		protected async void RelatedDocumentsClicked()
		{
			try
			{
				RelatedDocumentsDialogViewModel dialogViewModel = await GetRelatedDocumentsDialogViewModelAsync();
				DialogService.Instance.ShowDialog(dialogViewModel);
			}
			finally
			{
				Logger.RecordEvent("Open Related Dialog");
			}
		}

		private System.Threading.Tasks.Task<RelatedDocumentsDialogViewModel> GetRelatedDocumentsDialogViewModelAsync()
		{
			return System.Threading.Tasks.Task.Run(() => new RelatedDocumentsDialogViewModel(Data));
		}

		private void MarkClicked()
		{
			// The popup opens non-modally, and Manual startup placement leaves its position to the
			// window itself rather than centring it.
			MarkIncompleteContextMenuWindow popup = new MarkIncompleteContextMenuWindow(
				new MarkIncompleteContextMenuViewModel(Data.DocumentObject.Application, new IncompleteItemsRepository(),
					LiveLink))
			{
				WindowStartupLocation = WindowStartupLocation.Manual
			};
			popup.Show();
		}

		protected void DataOnAnalysisStarted(object sender, EventArgs eventArgs)
		{
			Loader.StepCollectingData.State = LoaderStepState.InProgress;
		}

		/// <summary>
		/// The sequence runs AnalysisStarted, then AnalysisRequestSent, then either
		/// AnalysisResponseJustReceived or BadResponse. Each handler closes the previous loader
		/// step and opens the next.
		/// </summary>
		protected void DataOnAnalysisRequestSent(object sender, EventArgs eventArgs)
		{
			Loader.StepCollectingData.State = LoaderStepState.Done;
			Loader.StepExaminingDocument.State = LoaderStepState.InProgress;
		}

		protected void DataOnAnalysisResponseJustReceived(object sender, EventArgs eventArgs)
		{
			Loader.StepExaminingDocument.State = LoaderStepState.Done;
			Loader.StepAssessingDocumentRisk.State = LoaderStepState.InProgress;
			Loader.StepRenderingResults.State = LoaderStepState.InProgress;
		}

		/// <summary>
		/// On a failed response every later step is marked Done, so the loader does not stay
		/// spinning. StepCollectingData is not touched here.
		/// </summary>
		protected void DataOnBadResponse(object sender, EventArgs eventArgs)
		{
			Loader.StepExaminingDocument.State = LoaderStepState.Done;
			Loader.StepAssessingDocumentRisk.State = LoaderStepState.Done;
			Loader.StepRenderingResults.State = LoaderStepState.Done;
		}

		public void DataOnNewResponse(object sender, NewResponseEventArgs newResponseEventArgs)
		{
			// Invoke is synchronous, so the dashboard is fully built, and the tile possibly
			// opened, before AnalysisContext and DocumentNavigation are assigned and the final
			// loader steps close. Animation is turned off only when the saved tile actually
			// opened.
			Dispatcher.Invoke(() =>
			{
				BuildDashboard(newResponseEventArgs.AnalysisContext);

				if (TryOpenTile(TileIdToOpenAfterScan))
				{
					TurnOffAnimation();
				}});
			AnalysisContext = newResponseEventArgs.AnalysisContext;
			DocumentNavigation = newResponseEventArgs.AnalysisContext.Navigation;
			Loader.StepAssessingDocumentRisk.State = LoaderStepState.Done;
			Loader.StepRenderingResults.State = LoaderStepState.Done;
		}

		internal void TurnOffAnimation()
		{
			IsAnimateDashboard = false;
		}

		public virtual void Show()
		{
			TaskPane.ShowDashboard(true);
		}

		/// <summary>
		/// Falls back to showing the whole dashboard when the subclass cannot open the tile.
		/// </summary>
		internal void OpenTile(string tileId)
		{
			if (!TryOpenTile(tileId))
			{
				Show();
			}
		}

		protected abstract bool TryOpenTile(string tileId);

		public string RelatedButtonText => Resources.DashboardFooterRelatedDocumentsButtonText;

		public abstract bool TryOpenItemFromSelection(Selection selection);

		/// <summary>
		/// Returns a collection of sources that are a member of the specified category.
		/// </summary>
		public abstract HashSet<SourceViewModel> GetSourcesFromCategory(MarkupCategory category, List<Range> documentRanges);

		/// <summary>
		/// Empty entries are dropped, for example "A,,B" gives ["A","B"] and an empty string gives
		/// an empty array. Passing ["A","B"] to TileArrayToTileString gives back "A,B".
		/// </summary>
		protected static string[] TileStringToTileArray(string tileString)
		{
			return tileString.Split(new[] { TilesOrderSeparator }, StringSplitOptions.RemoveEmptyEntries);
		}

		protected static string TileArrayToTileString(IEnumerable<string> tileArray)
		{
			return string.Join(TilesOrderSeparator, tileArray);
		}

		/// <summary>
		/// Generate a report from the corresponding tile's results, and save it to a file.
		/// </summary>
		/// <param name="selectedItems">Which items to report</param>
		/// <param name="allItems">All of the items that the tile is displaying. Used in the case when no items are checked.</param>
		/// <param name="tile">Only used to determine report file name.</param>
		public void Report(List<IResultItem> selectedItems, List<IResultItem> allItems, MicroEngineTile tile)
		{
			if (!selectedItems.Any())
			{
				if (allItems.Any())
				{
					if (ShowDialogWithQuestion(Resources.ReportAllTileResultsConfirmationDialogMessage))
					{
						selectedItems = allItems;
					}
				}
				else
				{
					ShowWarningDialog(Resources.ReportTileNoResultsWarningDialogMessage);
				}
			}

			if (selectedItems.Any())
			{
				using (new WaitCursor())
				{
					GenerateReport(selectedItems, tile);
				}
			}
		}

		/// <summary>
		/// Runs three stages: generate the report bytes through the API client, save them, and open
		/// the file only when a non-empty file name comes back. Any exception is logged and
		/// surfaced as a warning on the UI thread.
		/// </summary>
		private async void GenerateReport(List<IResultItem> items, MicroEngineTile tile)
		{
			try
			{
				var reportService = new ReportService(Data.ApiClient, Data.DocumentObject, Data.RelatedDocumentsNames);
				var byteArray = await reportService.GenerateReport(items, tile);
				var savedFilename = reportService.SaveReport(byteArray);
				if (!string.IsNullOrEmpty(savedFilename))
				{
					reportService.OpenReport(savedFilename);
				}
			}
			catch (Exception ex)
			{
				Logger.RecordException(ex);
				Dispatcher.Invoke(() => ShowWarningDialog(Resources.ErrorMessageReportGenerationFailed));
			}

		}

		/// <summary>
		/// Throw up a dialog if no items are selected. Comment all items if 'all' is selected, otherwise just the selected items.
		/// </summary>
		protected void CommentItems(List<ItemViewModel> selectedItems, List<ItemViewModel> allItems, string titleForTelemetry)
		{
			if (Data.DocumentObject.IsProtected())
			{
				ShowWarningDialog(Resources.CommentInsertedIntoProtectedDocumentWarningDialogMessage);
				return;
			}

			if (!selectedItems.Any())
			{
				if (allItems.Any())
				{
					if (ShowDialogWithQuestion(Resources.CommentAllTileResultsConfirmationDialogMessage))
					{
						selectedItems = allItems;
					}
				}
				else
				{
					ShowWarningDialog(Resources.CommentTileNoResultsWarningDialogMessage);
				}
			}

			if (selectedItems.Any())
			{
				var insertComments = true;

				var count = 0;
				selectedItems.ForEach(i => count += i.AllChildrenCount);
				if (count > CommentWarningThreshold && !Configuration.SuppressInsertCommentMessage)
				{
					// Because Invoke runs synchronously, insertComments is final before the check
					// below. Declining the dialog cancels the insertion.
					Dispatcher.Invoke(() =>
					{
						var dialogViewModel =
							new SuppressableMessageBoxViewModel(string.Format(Resources.InsertCommentWarningDialogText,
								CommentWarningThreshold), true, true);
						DialogService.Instance.ShowDialog(dialogViewModel);
						// Suppression is stored only when the user accepts.
						if (dialogViewModel.Result)
						{
							Configuration.SuppressInsertCommentMessage =
								dialogViewModel.IsSuppressionChecked;
						}
						else
						{
							insertComments = false;
						}
					});
				}

				if (insertComments)
				{
					AddComments(selectedItems, titleForTelemetry);
				}
			}
		}

		/// <summary>
		/// Remove all Symenex bookmarks.
		/// </summary>
		protected void OnRemoveBookmarksCommand()
		{
			// A failed bookmark removal is only logged. The results are refreshed either way.
			try
			{
				Data.DocumentObject.RemoveSymenexBookmarks();
			}
			catch (Exception exception)
			{
				Logger.RecordException(exception);
			}

			RefreshResults();
			Logger.RecordEvent("Hamburger - Clear Flagged, Reviewed Items Clicked");
		}

		/// <summary>
		/// Remove all 'Added by Symenex' comments.
		/// </summary>
		protected void OnRemoveCommentsCommand()
		{
			// The document-changed notification is forced only when the comment service reports
			// that it removed something.
			if (Data.DocumentObject.IsProtected())
			{
				ShowWarningDialog(Resources.CommentRemovedInProtectedDocumentWarningDialogMessage);
			}
			else if (_commentService.RemoveComments())
			{
				LiveLink.ForceDocumentChanged("RemoveComments");
			}

			Logger.RecordEvent("Hamburger - Remove Comments From All Items");
		}

		protected void OnLogoutCommand()
		{
			// Logout
			LogOff();
			// Recorded after LogOff so that the next scan result reopens the tile that was shown
			// at logout.
			TileIdToOpenAfterScan = TileIdShown;
			Logger.RecordEvent("Hamburger - Logout Clicked");
		}

		/// <summary>
		/// Commenting will be handled differently from other actions used by tiles the allow batch processing.
		/// This method will check with the bookmarks to verify no tampering has occurred before inserting comments.
		/// If the data is inconsistent, the user is asked whether the results should be refreshed.
		/// </summary>
		/// <param name="commentItems">Comment all of these items</param>
		/// <param name="titleForTelemetry">Title to be used in error event logging</param>
		private void AddComments(List<ItemViewModel> commentItems, string titleForTelemetry)
		{
			// Comments are inserted only when the inconsistency check returns true. Otherwise the
			// user may choose a fresh analysis, and Data's null-conditional call skips it when
			// Data is null.
			try
			{
				InconsistentDataDetector idd = new InconsistentDataDetector(Bookmarker);
				if (idd.CheckForInconsistentIds("Asg"))
				{
					using (new WaitCursor())
					{
						_commentService.AddComments(commentItems, titleForTelemetry);
					}
				}
				else
				{
					if (ShowDialogWithRefreshButton(Resources.WarningMessageCommentRangeErrors))
					{
						Data?.Analyze(AnalysisInitiatingAction.Refresh);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.RecordException(ex);
				Dispatcher.Invoke(() => ShowWarningDialog(Resources.ErrorMessageCommentGenerationFailed));
			}
		}
	}
}
