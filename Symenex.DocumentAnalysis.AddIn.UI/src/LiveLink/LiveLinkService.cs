/*
 * Watches Word application events for one document and turns input that can change its text (keys,
 * paste, cut, undo, redo, formatting, drag and drop) into DocumentChanged notifications tagged
 * with a reason string. While the service is not running, notifications are not raised; the latest
 * one is held and replayed by Start. A DocXtools detector stops the service when its processing
 * begins, raising DocXtoolsDetected, and restarts it through the dispatcher captured at
 * construction when processing finishes. Start creates the Word event source if none was injected
 * and then connects to it, Stop disconnects, and Dispose does a complete stop before disposing the
 * event source and detector.
 */
using log4net;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;
using Action = System.Action;


namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
  public class LiveLinkService : Disposable, ILiveLinkService
	{
    private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Foreground window handle taken when the service is built and handed to the Word event
		/// source that Start creates; only the one-argument constructor sets it.
		/// </summary>
		private readonly int _activeWindowHandle;
		/// <summary>
		/// Dispatcher of the constructing thread; DocXtoolsProcessingFinished uses it to run Start
		/// on that thread.
		/// </summary>
		private readonly Dispatcher _dispatcher;
		private readonly Document _document;
    private readonly IDocXtoolsDetector _docXtoolsDetector;

    private IApplicationEvents _appEvents;
		/// <summary>
		/// Most recent notification raised while not running; each later one overwrites it, and
		/// Start raises it once and clears it.
		/// </summary>
		private DocumentChangedEventArgs _argsOnHold;
		/// <summary>
		/// Keeps repeated Start calls from subscribing the handlers a second time.
		/// </summary>
		private bool _isConnectedToApplicationEvents;
		private bool _disposed;

		public LiveLinkService(Document document)
		{
			_document = document;

			_activeWindowHandle = WinApi.GetForegroundWindow();

			_docXtoolsDetector = new DocXtoolsDetector(_document);
		  AttachDocXtoolsEvents();
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

    /// <summary>
    /// Injecting constructor: when appEvents is supplied, Start uses it instead of creating a
    /// WordApplicationEvents.
    /// </summary>
    public LiveLinkService(Document document, IDocXtoolsDetector docXtoolsDetector, IApplicationEvents appEvents)
    {

      _document = document;
      _docXtoolsDetector = docXtoolsDetector;
      AttachDocXtoolsEvents();

      _dispatcher = Dispatcher.CurrentDispatcher;
      _appEvents = appEvents;
    }

    private void AttachDocXtoolsEvents()
    {
      // The injected detector may be null, in which case no DocXtools events are heard.
      if (_docXtoolsDetector != null)
      {
        _docXtoolsDetector.DocXtoolsProcessingDetected += DocXtoolsDetectorOnDocXtoolsProcessingDetected;
        _docXtoolsDetector.DocXtoolsProcessingFinished += DocXtoolsProcessingFinished;
      }
    }

    #region Events
    public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
		public event EventHandler DocXtoolsDetected;
		#endregion

		#region ILiveLinkService

		public bool IsRunning { get; private set; }

		/// <summary>
		/// The order matters: the service must be connected and marked running before the held args
		/// are replayed, or OnDocumentChanged would just hold them again.
		/// </summary>
		public void Start()
		{
			if (_appEvents == null)
			{
				_appEvents = new WordApplicationEvents(_document, _activeWindowHandle, _docXtoolsDetector);
			}

			ConnectApplicationEvents();
			IsRunning = true;

			if (_argsOnHold != null)
			{
				OnDocumentChanged(_argsOnHold);
				_argsOnHold = null;
			}
		}

    public bool HavePendingChanges => _argsOnHold != null;

    public void ClearPendingChanges()
    {
      _argsOnHold = null;
    }

		/// <summary>
		/// completeStop is passed on to the event source's Disconnect; Dispose is what passes true.
		/// </summary>
		public void Stop(bool completeStop = false)
		{
			DisconnectApplicationEvents(completeStop);
			IsRunning = false;
		}

		/// <summary>
		/// Leaves the handlers connected, so input still arrives but is held instead of raised; a
		/// later Start sees the connected flag and does not subscribe again.
		/// </summary>
		public void SoftStop()
		{
			IsRunning = false;
		}

		/// <summary>
		/// Goes through the same running check, so while stopped this reason is only held.
		/// </summary>
		public void ForceDocumentChanged(string reason)
		{
			OnDocumentChanged(new DocumentChangedEventArgs(reason));
		}

    public bool CheckDocXtoolsIsWorking()
    {
      return _docXtoolsDetector.IsDocXtoolsWorking();
    }

    /// <summary>
    /// Replaces any held notification; the next Start raises it.
    /// </summary>
    public void SetArgsOnHold(string reason)
    {
      _argsOnHold = new DocumentChangedEventArgs(reason);
    }
    #endregion

    /// <summary>
    /// Example: during a SoftStop the user presses Enter and then Ctrl+Z; only "CtrlZ" is held, and
    /// Start raises that one event.
    /// </summary>
    private void OnDocumentChanged(DocumentChangedEventArgs e)
		{
			if (IsRunning)
			{
				DocumentChanged?.Invoke(this, e);
			}
			else
			{
				_argsOnHold = e;
			}
		}

	  private void OnDocXtoolsDetected()
	  {
	    DocXtoolsDetected?.Invoke(this, null);
	  }

		private void ConnectApplicationEvents()
		{
			// The source is connected before the handlers are attached, and the flag is set last.
			if (_appEvents != null && (_isConnectedToApplicationEvents == false))
			{
				_appEvents.Connect();

				//Subscribe which methods should be invoked due to certaint event
				_appEvents.SelectionChanged += _appEvents_OnSelectionChanged;
				_appEvents.TextFormatted += _appEvents_OnTextFormatted;
				_appEvents.DragAndDropOccured += _appEvents_OnDragAndDropOccured;
				_appEvents.CtrlVPressed += _appEvents_OnCtrlVPressed;
				_appEvents.CtrlZPressed += _appEvents_OnCtrlZPressed;
				_appEvents.CtrlYPressed += _appEvents_OnCtrlYPressed;
				_appEvents.CtrlXPressed += _appEvents_OnCtrlXPressed;
				_appEvents.CtrlAPressed += _appEvents_OnCtrlAPressed;
				_appEvents.EnterKeyPressed += _appEvents_OnEnterKeyPressed;
				_appEvents.LiteralKeyDown += _appEvents_OnLiteralKeyDown;
				_appEvents.OtherKeyPressed += _appEvents_OnOtherKeyPressed;
				_appEvents.KeyPressedOutsideDocument += _appEvents_OnKeyPressedOutsideDocument;
				_appEvents.WindowOrPanelOpened += _appEvents_OnWindowOrPanelOpened;
				_appEvents.BreakingEventOccured += _appEvents_OnBreakingEventOccured;

				_isConnectedToApplicationEvents = true;
			}
		}

		private void DisconnectApplicationEvents(bool completeDisconnect = false)
		{
			// Every handler is removed even if it was never attached; removing one that is not
			// subscribed has no effect in C#. The flag is reset before the source is disconnected.
			if (_appEvents != null)
			{
				_appEvents.SelectionChanged -= _appEvents_OnSelectionChanged;
				_appEvents.TextFormatted -= _appEvents_OnTextFormatted;
				_appEvents.DragAndDropOccured -= _appEvents_OnDragAndDropOccured;
				_appEvents.CtrlVPressed -= _appEvents_OnCtrlVPressed;
				_appEvents.CtrlZPressed -= _appEvents_OnCtrlZPressed;
				_appEvents.CtrlYPressed -= _appEvents_OnCtrlYPressed;
				_appEvents.CtrlXPressed -= _appEvents_OnCtrlXPressed;
				_appEvents.CtrlAPressed -= _appEvents_OnCtrlAPressed;
				_appEvents.EnterKeyPressed -= _appEvents_OnEnterKeyPressed;
				_appEvents.LiteralKeyDown -= _appEvents_OnLiteralKeyDown;
				_appEvents.OtherKeyPressed -= _appEvents_OnOtherKeyPressed;
				_appEvents.KeyPressedOutsideDocument -= _appEvents_OnKeyPressedOutsideDocument;
				_appEvents.WindowOrPanelOpened -= _appEvents_OnWindowOrPanelOpened;
				_appEvents.BreakingEventOccured -= _appEvents_OnBreakingEventOccured;

				_isConnectedToApplicationEvents = false;
				_appEvents.Disconnect(completeDisconnect);
			}
		}

    private void DocXtoolsDetectorOnDocXtoolsProcessingDetected(object sender, EventArgs eventArgs)
    {
      // Disconnects first so that edits made by DocXtools raise no notifications, then informs
      // listeners.
      Stop();
		  OnDocXtoolsDetected();
    }

	  private void DocXtoolsProcessingFinished(object sender, EventArgs eventArgs)
    {
      // Invoke is synchronous, so Start finishes first (and replays any held args); the
      // notification that follows is then raised because IsRunning is true.
      _dispatcher.Invoke(new Action(Start));
      OnDocumentChanged(new DocumentChangedEventArgs("DocXtoolsProcessingFinished"));
    }

    #region Application Events Handling
    private void _appEvents_OnBreakingEventOccured(object sender, EventArgs e)
	{
		// After this event, input raises nothing until Start is called again.
		Stop();
	}

	/// <summary>
	/// Window or panel opening, keys outside the document, Ctrl+A and selection changes are
	/// subscribed but raise no notification.
	/// </summary>
	private void _appEvents_OnWindowOrPanelOpened(object sender, EventArgs e)
	{
	}

	private void _appEvents_OnKeyPressedOutsideDocument(object sender, EventArgs e)
	{
	}

	private void _appEvents_OnOtherKeyPressed(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("OtherKeyPressed"));
	}

	private void _appEvents_OnLiteralKeyDown(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("LiteralKeyDown"));
	}

	private void _appEvents_OnEnterKeyPressed(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("EnterKeyPressed"));
	}

	private void _appEvents_OnCtrlAPressed(object sender, EventArgs e)
	{
	}

	private void _appEvents_OnCtrlYPressed(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("CtrlY"));
	}

	private void _appEvents_OnCtrlZPressed(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("CtrlZ"));
	}

	private void _appEvents_OnCtrlXPressed(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("CtrlX"));
	}

	private void _appEvents_OnCtrlVPressed(object sender, EventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("CtrlVPressed"));
	}

	private void _appEvents_OnTextFormatted(object sender, ApplicationEventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("TextFormatted"));
	}

	private void _appEvents_OnDragAndDropOccured(object sender, EventArgs e)
	{
		OnDocumentChanged(new DocumentChangedEventArgs("DragAndDropOccured"));
	}

	private void _appEvents_OnSelectionChanged(object sender, ApplicationEventArgs e)
	{

	}
	#endregion

	/// <summary>
	/// Calls to this method are removed from builds that do not define DEBUG.
	/// </summary>
	[Conditional("DEBUG")]
	private void Log(string text, params object[] args)
	{
	}

	#region Dispose methods
	protected override void Dispose(bool disposing)
	{
		// A repeated Dispose does nothing.
		if (_disposed) return;

		Logger.Debug($"Dispose({disposing})");

		if (disposing)
		{
			// Clean up managed objects
			Stop(completeStop: true);
			_appEvents?.Dispose();
      _docXtoolsDetector?.Dispose();
		}

    _disposed = true;
	}
	#endregion
}
}
