using System.Collections.Generic;
using System.Threading;

namespace Symenex.Common {
  /// <summary>
  /// A thread-safe collection of work items for a Coworker to work on
  /// </summary>
  /// <typeparam name="T">A task item of some kind</typeparam>
  public class CoworkerItems<T>
  {
    #region 'Variables'

    /// <summary>
    /// The data event (when set indicates data present)
    /// </summary>
    private readonly ManualResetEvent _dataEvent = new ManualResetEvent(false);

    /// <summary>
    /// The list of dequeued work items
    /// </summary>
    private readonly LinkedList<T> _list = new LinkedList<T>();

    /// <summary>
    /// The lock on the work item list
    /// </summary>
    private readonly object _listLock = new object();

    #endregion

    #region 'Properties'

    /// <summary>
    /// The event for which a thread can wait when there's no work to do
    /// </summary>
    public ManualResetEvent DataEvent {  get { return _dataEvent; } }

    #endregion

    #region 'Methods'
    /// <summary>
    /// Adds a new item(good for priority stuff since it'll get dequeued first)
    /// </summary>
    /// <param name="item"></param>
    public void AddFirst(T item)
    {
      lock (_listLock) {
        _list.AddFirst(item);
        // The event is set under the list lock, so it stays in step with the Reset in TryDequeue
        // and Clear.
        _dataEvent.Set();
      }
    }

    /// <summary>
    /// Add a new items to the end of the list
    /// </summary>
    /// <param name="item">the item to add to the items to handle</param>
    public void Add(T item)
    {
      lock (_listLock) {
        _list.AddLast(item);
        _dataEvent.Set();
      }
    }

    /// <summary>
    /// Get (and remove) the next item from the item list
    /// </summary>
    /// <param name="item">Storage for removed item or, if none, the an uninitialized value</param>
    /// <returns>True if an item was available from the item list</returns>
    public bool TryDequeue(out T item)
    {
      lock (_listLock) {
        if (_list.Count > 0) {
          item = _list.First.Value;
          _list.RemoveFirst();

          // The event is reset only when the last item is taken, so it stays set while any item
          // remains and waiting workers keep waking.
          if (_list.Count <= 0) {
            _dataEvent.Reset();
          }

          // Found!
          return true;
        }
      }
      // None found!
      item = default(T);
      return false;
    }

    /// <summary>
    /// The number of items currently in the queue
    /// </summary>
    public int Count
    {
get { lock (_listLock) { return _list.Count; } }
    }

    /// <summary>
    /// Clear out all items from the list if they haven't already been handled
    /// </summary>
    public void Clear()
    {
      lock (_listLock) {
        _list.Clear();
        // After Clear, workers block again until the next Add or AddFirst.
        _dataEvent.Reset();
      }
    }
    #endregion
  }
}
