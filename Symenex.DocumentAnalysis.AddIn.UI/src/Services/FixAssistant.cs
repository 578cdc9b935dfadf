namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
	using Dialogs;
	using LiveLink;
	using Loggers;
	using Microsoft.Office.Interop.Word;
	using System;
	using System.Collections.Generic;
	using ViewModels;

	/// <summary>
	/// Provider for Microsoft Word content.
	/// Handles document configuration before and after a fix is performed.
	/// </summary>
	public class FixAssistant : IDisposable
	{
		private readonly Document _document;
		private readonly string _errorMessage;
		private readonly ILiveLinkService _liveLink;
		private readonly IData _data;

		private Pane _currentPane;
		private Range _currentSelection;
		private bool _havePendingChangesAtStartOfFix;
		private bool _isLiveLinkStoppedByFix;

		/// <summary>
		/// Initializes a new instance of the <see cref="FixAssistant" /> class.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="liveLink">The live link.</param>
		/// <param name="data">The data.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <param name="tileCaption">The tile caption.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="itemsCount">The items count.</param>
		/// <param name="logName">Name of the log.</param>
		public FixAssistant(Document document, ILiveLinkService liveLink, IData data,  
			string errorMessage, string tileCaption, string groupName, int itemsCount, string logName)
		{
			_document = document;
			_liveLink = liveLink;
			_data = data;
			_errorMessage = errorMessage;
			ActionsBeforeFix(tileCaption, groupName, itemsCount, logName);
		}

		/// <summary>
		/// Gets or sets a value indicating whether any fix errors.
		/// </summary>
		/// <value><c>true</c> if any fix errors; otherwise, <c>false</c>.</value>
		public bool AnyFixErrors { get; set; }

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary> 
		public void Dispose()
		{
			ActionsAfterFix();
		}

		/// <summary>
		/// Actions the before fix.
		/// </summary>
		/// <param name="tileCaption">The tile caption.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="itemsCount">The items count.</param>
		/// <param name="logName">Name of the log.</param>
		private void ActionsBeforeFix(string tileCaption, string groupName, int itemsCount, string logName)
		{
			var properties = new Dictionary<string, string>
			{
				{ "Tile", tileCaption },
				{ "Category", groupName }
			};

			// The pane and selection are only saved when there is more than one item. The
			// null-conditional calls in ActionsAfterFix skip restoring them for single fixes.
			if (itemsCount > 1)
			{
				var metrics = new Dictionary<string, double>
				{
					{ "Item Count", itemsCount }
				};
				AddinLogger.Instance.RecordEvent(logName, properties, metrics);

				// Prevent screen flashing.
				_currentPane = _document.ActiveWindow.ActivePane;
				_currentSelection = _document.Application.Selection.Range;
				_document.Application.ScreenUpdating = false;
			}
			else
			{
				AddinLogger.Instance.RecordEvent("Fix Single Issue", properties);
			}

			// Turn off the add-in for the duration of the fix.
			_isLiveLinkStoppedByFix = false;
			// Records whether changes were already pending, so that afterwards only changes that
			// appeared during the fix are cleared.
			_havePendingChangesAtStartOfFix = _liveLink.HavePendingChanges;
			if (_liveLink.IsRunning)
			{
				_isLiveLinkStoppedByFix = true;
				// Only a link that was running is stopped and flagged, so Dispose never starts a
				// link that was stopped before the fix.
				_liveLink.Stop(false);
			}
		}

		/// <summary>
		/// Actions the after fix.
		/// </summary>
		private void ActionsAfterFix()
		{
			// Page config.
			_currentPane?.Activate();
			// The selection is restored before screen updating is turned back on, so the user sees
			// only the final state.
			_currentSelection?.Select();
			_document.Application.ScreenUpdating = true;
			_document.Application.ScreenRefresh();

			// If there are any fix errors, display the warning dialog and offer to refresh.
			if (AnyFixErrors)
			{
				ShowWarningDialog(_errorMessage);
			}

			// In case someone initiated a change that was not accounted for in the fix
			// process (as of Nov 16, 2015 this was only known to happen in RM for renumbering actions on bookmarks
			// triggered by other actions)
			// allow that change to come through.
			if (!_havePendingChangesAtStartOfFix && _liveLink.HavePendingChanges)
			{
				// Pending changes that appeared only during the fix are discarded, so restarting
				// the link does not report the fix's own edits as user changes.
				_liveLink.ClearPendingChanges();
			}

			// Turn the live link back on if we turned it off.
			if (_isLiveLinkStoppedByFix)
			{
				// When the fix is caused by selecting show all, no event will restart the live link.
				_liveLink.Start();
			}
		}

		/// <summary>
		/// Show the warning dialog when there is an error setting a range for multiple affected sources.
		/// </summary>
		/// <param name="message"></param>
		private void ShowWarningDialog(string message)
		{
			var viewModel = new YesNoDialogViewModel(
				message: message, 
				yesButtonLabelOverride: Properties.Resources.DialogRefreshButtonText, 
				noButtonLabelOverride: Properties.Resources.WarningDialogCloseButtonText);

			DialogService.Instance.ShowDialog(viewModel);

			// true - refresh
			// false - close
			// closing the dialog (close button) - close only (i.e. false)
			if(viewModel.Result)
			{
				// Result is true only for the Refresh button; closing the dialog counts as false.
				_data?.Analyze(AnalysisInitiatingAction.Refresh, null);
			}
		}

	}
}
