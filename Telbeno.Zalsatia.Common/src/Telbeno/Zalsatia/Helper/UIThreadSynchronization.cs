using System.Windows.Threading;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>The dispatcher of the add-in's UI thread: work queued on it runs on that thread.</summary>
    public static class UIThreadSynchronization
    {
        public static Dispatcher Dispatcher { get; set; }
    }
}
