namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	using System;
	using System.Windows.Threading;
	using Extensions;
	using Loggers;
	using Properties;

	/// <summary>
	/// The search bar view model.
	/// </summary>
	public class SearchBarViewModel : BaseViewModel
	{
		/// <summary>
		/// Telemetry fires at most once per this many seconds; later keystrokes inside the window
		/// are not recorded.
		/// </summary>
		private const int SearchTelemetryTimerSeconds = 10;
		private const int SearchTypingDelayMilliseconds = 400;

		private readonly IExtendedLogger _logger;

		private string _searchQuery;
		private readonly DispatcherTimer _searchTimer;
		/// <summary>
		/// MinValue makes the first change always exceed the throttle window, so the first search
		/// is recorded.
		/// </summary>
		private DateTime _lastSearchTracked = DateTime.MinValue;

		/// <summary>
		/// Constructor
		/// </summary>
		public SearchBarViewModel()
		{
			_logger = AddinLogger.Instance;
			_searchTimer = new DispatcherTimer();
			// Tick only fires after typing pauses for the full delay; each keystroke restarts the
			// timer.
			_searchTimer.Tick += TriggerQueryUpdate;
		}

		private void TriggerQueryUpdate(object sender, EventArgs e)
		{
			// Stopped first so one pause raises the event once rather than every interval.
			_searchTimer.Stop();
			OnNewSearchQuery();
		}

		/// <summary>
		/// Search query text
		/// </summary>
		public string SearchQuery
		{
			get { return _searchQuery; }

			set
			{
				// track each search as it happens in Risks pane, but throttle telemetry event to prevent flooding.
				DateTime now = DateTime.Now;
				// Example: a change at 12s after the last record is logged, one at 8s is not.
				if((now - _lastSearchTracked).TotalSeconds > SearchTelemetryTimerSeconds)
				{
					_logger.RecordEvent("Search Results", null, null);
					_lastSearchTracked = now;
				}
				// Stored normalized, so the getter and Accept see the normalized text rather than
				// the raw input.
				_searchQuery = (value).NormalizeQuotesAndHyphens();
				OnPropertyChanged("SearchQuery");

				// Reset timer
				_searchTimer.Stop();
				_searchTimer.Interval = new TimeSpan(0, 0, 0, 0, SearchTypingDelayMilliseconds);
				_searchTimer.Start();
			}
		}

		/// <summary>
		/// Returns the resource string for the search hint text
		/// in the current culture
		/// </summary>
		public string SearchBoxHintText
		{
			get { return Resources.ResultsSearchBoxHintText; }
		}

		/// <summary>
		/// New search query event
		/// </summary>
		public event EventHandler NewSearchQuery;

		/// <summary>
		/// Accept
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Accept(ISearchableItem item)
		{
			return item.AcceptsSearchQuery(SearchQuery);
		}

		/// <summary>
		/// This is a callback method that invokes the new search query event
		/// </summary>
		private void OnNewSearchQuery()
		{
			var handler = NewSearchQuery;
			if(handler != null)
			{
				handler(this, null);
			}
		}
	}
}
