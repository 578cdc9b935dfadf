using System;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Lets one instance of the application run per user: the first launch takes a named mutex
    /// and holds it until Cleanup.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, uniqueName + ":" + Environment.UserName, out firstInstance);
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }
    }

    /// <summary>
    /// Window message ids, as taken by NativeMethods.MessageHandler.
    /// </summary>
    internal enum WM
    {
    }
}
