using System;
using System.Diagnostics;
using System.Threading;

namespace Symenex.Common {
  /// <summary>
  /// A thread that can become busy with various 'work items'
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class Coworker<T>
  {
    #region 'Delegates'

    /// <summary>
    /// A delegate that returns a new Coworker object
    /// </summary>
    /// <returns></returns>
    public delegate Coworker<T> CreateWorkerDelegate();

    /// <summary>
    /// A delegate method that is called whenever there is a 'work item' to be processed
    /// </summary>
    /// <param name="sender">The Coworker object in charge of this item</param>
    /// <param name="item">The item to process</param>
    public delegate void DoWorkMethodDelegate(Coworker<T> sender, T item);

    #endregion

    #region 'Variables'

    /// <summary>
    /// Private lock for getter/setter of various properties in this style:
    ///   lock (_propertyLock) { return _property; }
    /// and
    ///   lock (_propertyLock) { _property = value; }
    /// </summary>
    private readonly object _propertyLock = new object();

    /// <summary>
    /// Object to allow correct Start() and Stop() code to operate for this thread handler
    /// </summary>
    protected readonly object StartStopLock = new object();

    /// <summary>
    /// An event that can be triggered to indicate the worker should stop work and quit
    /// </summary>
    protected readonly ManualResetEvent CancelEvent = new ManualResetEvent(false);

    /// <summary>
    /// A stopwatch that keeps track long the worker thread has actually been busy performing tasks
    /// </summary>
    private readonly Stopwatch _stopwatch = new Stopwatch();

    /// <summary>
    /// The delegate that tells the coworker how to do the work
    /// </summary>
    protected DoWorkMethodDelegate DoWork;

    /// <summary>
    /// The current 'tag' for the coworker object
    /// </summary>
    private object _tag;

    /// <summary>
    /// True if this worker is active
    /// </summary>
    protected bool IsStarted;

    /// <summary>
    /// Object handles all the work items in this thread
    /// </summary>
    protected CoworkerItems<T> WorkItems;

    /// <summary>
    /// Array of wait events that this coworker thread will watch and respond to
    /// </summary>
    protected WaitHandle[] WaitEvents;

    /// <summary>
    /// The work item completed count
    /// </summary>
    private long _workItemsCompleted;

    /// <summary>
    /// The actual worker thread
    /// </summary>
    protected Thread WorkerThread;

    #endregion

    #region 'Properties'

    /// <summary>
    /// True if this coworker thread is extremely busy doing work.
    /// </summary>
    public bool IsBusy { get; private set; }

    /// <summary>
    /// True once the coworker has been asked to stop working
    /// </summary>
    public bool CancellationPending { get; private set; }

    /// <summary>
    /// The current tag for the coworker object (stores an arbitrary user value)
    /// </summary>
    public object Tag
    {
      get { lock (_propertyLock) { return _tag; } }
      set { lock (_propertyLock) { _tag = value; } }
    }

    /// <summary>
    /// Returns a TimeSpan reflecting how much time this coworker thread has been busy doing tasks
    /// </summary>
    public TimeSpan TotalBusy
    {
      get { lock (_stopwatch) { return _stopwatch.Elapsed; } }
    }

    /// <summary>
    /// Keeps track of how many work items this coworked has completed, synchronized
    /// </summary>
    public long WorkItemsCompleted
    {
      get { lock (_propertyLock) { return _workItemsCompleted; } }
      set { lock (_propertyLock) { _workItemsCompleted = value; } }
    }

    #endregion

    #region 'Initialization'

    /// <summary>
    /// To be called by user after creating a Coworker object in order to provide a method that performs
    /// the tasks that this coworker will accomplish and also specify where all those tasks will come from.
    /// </summary>
    /// <param name="workItems">The collection of work items for this thread to work on</param>
    /// <param name="doWork">The actual worker method that performs the work of a work item</param>
    public void Initialize(CoworkerItems<T> workItems, DoWorkMethodDelegate doWork=null)
    {
      WorkItems = workItems;
      if (doWork != null) {
        DoWork = doWork;
      }
      // The order is fixed: cancel at index 0 and data at index 1, which ThreadProcedure's switch
      // relies on. Initialize must run before Start, or WaitAny gets a null array. A null doWork
      // keeps any delegate already set.
      WaitEvents = new WaitHandle[] { CancelEvent, WorkItems.DataEvent };
    }

    /// <summary>
    /// Create a new coworker object
    /// </summary>
    /// <returns>The new coworker thread object</returns>
    public static Coworker<T> Create()
    {
      return new Coworker<T>();
    }

    #endregion

    #region 'Worker Thread'

    /// <summary>
    /// The controlling method for the worker thread
    /// </summary>
    protected virtual void ThreadProcedure()
    {
      bool cont = true;

      do {
        // WaitAny returns the lowest index among the signaled handles, so a pending cancel (index
        // 0) wins over queued data, and the manual-reset CancelEvent stays set until the loop
        // exits.
        var ev = WaitHandle.WaitAny(WaitEvents);

        // Start the watch
        var stopwatch = _stopwatch;
        // TotalBusy reads the stopwatch under this same lock; the busy time also covers the short
        // pass that handles a cancel.
        lock (stopwatch) {
          _stopwatch.Start();
        }

        IsBusy = true;

        try {
          switch (ev) {
            case 0: // _cancelEvent
              // Shutting down...
              cont = false;
              break;

            case 1: // _dataEvent
              if (DoWork != null) {
                T wi;
                // DataEvent is manual-reset and can be shared by several workers, so another
                // worker may already have taken the item; a false result just loops back to wait.
                if (WorkItems.TryDequeue(out wi)) {
                  OnDoWork(wi);
                }
              }
              break;

            // Reached only when a subclass adds handles after the two set in Initialize.
            default:
              // Indicate shut down if they want...
              cont = DoOtherEvents(ev);
              break;
          }
        }
        catch (Exception) {
          // A failed work item is skipped and the worker keeps going; other failures stop it
          cont = ev == 1;
        }

        // Also reached after an exception from the work delegate, because the catch swallows it
        // and only sets cont, so the flag and the stopwatch still get reset.
        IsBusy = false;

        // Stop the watch
        stopwatch = _stopwatch;
        lock (stopwatch) {
          _stopwatch.Stop();
        }
      } while (cont);

      // IsStarted is cleared under StartStopLock so that a later Start can create a new thread
      // once this one has ended.
      var syncLock = StartStopLock;
      lock (syncLock) {
        IsStarted = false;
      }
    }

    /// <summary>
    /// A stub that allows a subclass to add a third or more event for which to watch.
    /// </summary>
    /// <param name="eventIndex"></param>
    /// <returns>Return true if the coworker should continue processing items, false if it should stop</returns>
    protected virtual bool DoOtherEvents(int eventIndex)
    {
      // The base class stops the worker on any extra signaled handle unless a subclass overrides
      // this.
      return false;
    }

    /// <summary>
    /// Called by the worker thread when it's time to perform a single task
    /// </summary>
    /// <param name="workItem">the task to work on</param>
    protected virtual void OnDoWork(T workItem)
    {
      if (DoWork != null) {
        DoWork(this, workItem);
        // The count rises only after DoWork returns, so an item whose delegate throws is not
        // counted.
        lock (_propertyLock) {
          _workItemsCompleted++;
        }
      }
    }
    #endregion

    #region 'Methods'

    /// <summary>
    /// Start this coworker thread up is it's not running already
    /// </summary>
    public void Start()
    {
      lock (StartStopLock) {
        // Start only if not currently busy
        if (!IsStarted) {
          CancellationPending = false;

          // CancelEvent is manual-reset and stays set after an earlier cancel; without this reset
          // the new thread would exit on its first wait.
          CancelEvent.Reset();

          // Each Start after a stop creates a new thread, and the old reference is replaced.
          WorkerThread = new Thread(ThreadProcedure);
          WorkerThread.Start();
          IsStarted = true;
        }
      }
    }

    /// <summary>
    /// Indicate to the coworker that its time to stop work and 'go home'
    /// </summary>
    public void CancelAsync()
    {
      lock (StartStopLock) {
        // Cancel only if currently running
        if (IsStarted) {
          CancellationPending = true;

          // Does nothing when the worker is not started, so a cancel issued before Start is not
          // remembered.
          CancelEvent.Set();
        }
      }
    }

    /// <summary>
    /// Wait for this thread to return or a timeout value to expire.
    /// </summary>
    /// <param name="millisecondsTimeout">The timeout value</param>
    /// <returns>True if the thread is no longer active or joined in time</returns>
    public bool Join(int millisecondsTimeout)
    {
      // WorkerThread is null before the first Start, and that counts as joined.
      return WorkerThread == null || WorkerThread.Join(millisecondsTimeout);
    }
  }
  #endregion
}
