using System.ComponentModel;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>Background workers kept in a field: a fresh one per run, disposed and the field cleared after.</summary>
    public static class AsyncUtilities
    {
        /// <summary>Disposes the worker in <paramref name="worker"/> (if any) and puts a new one, with no handlers, in its place.</summary>
        public static void CreateNewBackgroundWorker(ref BackgroundWorker worker)
        {
            ClearBackgroundWorker(ref worker);
            worker = new BackgroundWorker();
        }

        /// <summary>Disposes the worker and clears the field.</summary>
        public static void ClearBackgroundWorker(ref BackgroundWorker worker)
        {
            if (worker != null)
            {
                worker.Dispose();
                worker = null;
            }
        }
    }
}
