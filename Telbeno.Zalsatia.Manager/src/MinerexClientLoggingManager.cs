/*
 * Reports caught exceptions to the instrumentation service through one shared instance.
 * LogException builds a "Type.Method" label, with leading dots trimmed from names such as ".ctor",
 * and passes it with the exception's message and stack trace. InstrumentError does not send the
 * report itself; it queues InstrumentErrorHandler on the calling thread's Dispatcher, so the
 * report runs later, when that dispatcher processes its queue. Errors while queueing and errors
 * inside the queued report are written to the add-in trace and are not rethrown.
 */
using System;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Diagnostics.Service;
using System.Windows.Threading;
using System.Reflection;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Manager
{
    public class MinerexClientLoggingManager
    {
        public static MinerexClientLoggingManager Instance
        {
            get
            {
                return instance;
            }
        }

        private MinerexClientLoggingManager()
        {
        }

        public void LogException(MethodBase method, Exception ex)
        {
            // Message and stack trace are read now, as strings, so the queued report does not
            // depend on the exception object later.
            InstrumentError(method.DeclaringType.Name + "." + method.Name.TrimStart('.'), ex.Message, ex.StackTrace);
        }

        private delegate void InstrumentDelegateError(string functionality, string errormessage, string stacktrace);

        private void InstrumentError(string functionality, string errorMessage, string stackTrace)
        {
            try
            {
                InstrumentDelegateError iError = new InstrumentDelegateError(InstrumentErrorHandler);
                // CurrentDispatcher belongs to the calling thread and is created if that thread
                // has none; the queued call runs only if that thread pumps its dispatcher.
                Dispatcher currDispatcher = Dispatcher.CurrentDispatcher;
                currDispatcher.BeginInvoke(iError, new object[] 
                    { functionality, errorMessage, stackTrace });
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void InstrumentErrorHandler(string functionality, string errorMessage, string stackTrace)
        {
            try
            {
                // Each report is tagged with the ActiveWord application type.
                Instrumentation.Current.InstrumentError(InstrumentationHelper.
                    PrepareFunctionalityErrorData(functionality, errorMessage, stackTrace,
                    OfficeAppType.ActiveWord.ToString()));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Built once when the type initializes; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static MinerexClientLoggingManager instance = new MinerexClientLoggingManager();
    }
}
