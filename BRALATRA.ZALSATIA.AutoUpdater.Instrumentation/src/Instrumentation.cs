/*
 * Provides a process-wide instrumentation singleton that forwards log entries to a service client,
 * plus static helpers that write errors and exceptions as Trace lines. The private constructor
 * runs when Current is first reached. It reads fixed settings and, when instrumentation is
 * enabled, obtains a client through the ServiceClient property. InstrumentLog then hands each
 * entry to that client. WriteError, WriteLine and WriteException call one another to report their
 * own failures, and a thread-static flag stops WriteLine from recursing without end when reporting
 * a failure fails again.
 */
namespace BRALATRA.ZALSATIA.AutoUpdater.Instrumentation
{
    #region Namespaces

    using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Entities;
    using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    #endregion Namespaces

    /// <summary>
    /// Instrumentation class
    /// </summary>
    public sealed class Instrumentation : IInstrumentation
    {
        #region Fields
        /// <summary>
        /// Decides whether InstrumentLog forwards entries. It is set from a fixed literal in
        /// ReadInstrumentationSettings before any client is created.
        /// </summary>
        private bool m_InstrumentationEnabled;
        /// <summary>
        /// Parsed from a fixed literal, and only when instrumentation is enabled; otherwise it
        /// keeps its default of false.
        /// </summary>
        private bool m_IsErrorLoggingEnabled;
        /// <summary>
        /// Built by the static initializer, so the private constructor runs once per application
        /// domain, before Current first returns a value.
        /// </summary>
        private static readonly Instrumentation current = new Instrumentation();
        /// <summary>
        /// Stays null when instrumentation is disabled or ServiceClient yields null. InstrumentLog
        /// then drops entries without writing any trace line.
        /// </summary>
        private IInstrumentation m_IInstrumentationServiceClient;
        /// <summary>
        /// Number of call-stack frames WriteException prints after the exception chain.
        /// </summary>
        private const int ExceptionStackFrameDepth = 3;
        private Uri m_InstrumentLogUri;
        private Uri m_InstrumentLogsUri;
        private Uri m_InstrumentErrorUri;
        private Collection<InstrumentationData> logEntrylist;
        private int logEntryLimit;
        /// <summary>
        /// Set while WriteLine reports its own failure on the current thread.
        /// </summary>
        [ThreadStatic]
        private static bool writingFailure;
        #endregion Fields

        #region Properties
        /// <summary>
        /// The single shared instance; the constructor is private, so callers cannot create
        /// another.
        /// </summary>
        public static Instrumentation Current { get { return current; } }
        #endregion Properties

        /// <summary>
        /// Instruments log entry
        /// </summary>
        /// <param name="logData">The log data</param>
        public void InstrumentLog(InstrumentationData logData)
        {
            try
            {
                // Only the disabled case writes a trace line. When instrumentation is enabled but
                // the client is null, the entry is dropped quietly.
                if (m_InstrumentationEnabled)
                {
                    if (m_IInstrumentationServiceClient != null)
                    {
                        // The service client queues the entry on a background task and returns at
                        // once, so this call does not wait on the network.
                        m_IInstrumentationServiceClient.InstrumentLog(logData);
                    }
                }
                else
                {
                    Instrumentation.WriteError("Instrumentation is disabled.");
                }
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }
        /// <summary>
        /// Routes text through WriteLine, which catches its own exceptions, so the catch here only
        /// reports what escapes that call.
        /// </summary>
        [CLSCompliant(false)]
        public static void WriteError(string text)
        {
            try
            {
                Instrumentation.WriteLine(text);
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }
        /// <summary>
        /// Writes one Trace line prefixed with the managed thread id and the local long time. For
        /// example, text "x" on thread 7 becomes "[7 3:04:05 PM] x"; the time format follows the
        /// current culture.
        /// </summary>
        [CLSCompliant(false)]
        public static void WriteLine(string text)
        {
            try
            {
                StringBuilder message = new StringBuilder();
                message.Append("[");
                message.Append(Thread.CurrentThread.ManagedThreadId);
                message.Append(" ");
                message.Append(DateTime.Now.ToLongTimeString());
                message.Append("] ");
                message.Append(text);
                Trace.WriteLine(message.ToString());
            }
            catch (Exception ex)
            {
                // If WriteLine itself fails, WriteException calls WriteLine again; a failure while
                // that report is being written is swallowed.
                if (!writingFailure)
                {
                    writingFailure = true;
                    try
                    {
                        Instrumentation.WriteException(ex);
                    }
                    finally
                    {
                        writingFailure = false;
                    }
                }
            }
        }
        /// <summary>
        /// Traces each exception in the InnerException chain, one line apiece, then up to three
        /// caller frames. Only ArgumentOutOfRangeException is caught here; any other exception goes
        /// back to the caller, and WriteLine's guard flag handles that case.
        /// </summary>
        [CLSCompliant(false)]
        public static void WriteException(Exception ex)
        {
            StringBuilder text = new StringBuilder();
            try
            {
                int startLevel;
                int stopLevel;
                while (ex != null)
                {
                    // A new builder per exception, so each line holds only one exception's text.
                    text = new StringBuilder();
                    text.Append(ex.GetType().Name);
                    text.Append(" occurred in ");
                    text.Append(ex.Source);
                    text.Append(": ");
                    // Cases match on the exact runtime type name, so a subclass of one of these
                    // exception types takes the default branch.
                    switch (ex.GetType().Name)
                    {
                        case "ApplicationException":
                            ApplicationException aex = (ApplicationException)ex;
                            text.Append("Error ");
                            text.Append(aex.Message);
                            if (aex.InnerException != null)
                            {
                                text.Append("InnerException:");
                                text.Append(aex.InnerException.Message);
                            }
                            text.Append(") ");
                            text.Append(ex.Message);
                            break;
                        case "COMException":
                            System.Runtime.InteropServices.COMException cex = (System.Runtime.InteropServices.COMException)ex;
                            text.Append("Error ");
                            // Prints the error code in decimal and then as eight hex digits. An
                            // ErrorCode of 5 gives "Error 5(0x00000005) " before the message.
                            text.Append(cex.ErrorCode);
                            text.Append("(0x");
                            text.Append(cex.ErrorCode.ToString("X8", System.Globalization.CultureInfo.CurrentCulture));
                            text.Append(") ");
                            text.Append(ex.Message);
                            break;
                        case "Win32Exception":
                            System.ComponentModel.Win32Exception win32ex = (System.ComponentModel.Win32Exception)ex;
                            text.Append("Error ");
                            text.Append(win32ex.ErrorCode);
                            text.Append("(0x");
                            text.Append(win32ex.ErrorCode.ToString("X8", System.Globalization.CultureInfo.CurrentCulture));
                            text.Append(") ");
                            text.Append(ex.Message);
                            break;
                        default:
                            text.Append(ex.Message);
                            break;
                    }
                    Instrumentation.WriteLine(text.ToString());
                    // For an exception A that wraps B, the loop writes A's line, then "Inner
                    // Exception:", then B's line, and stops when InnerException is null.
                    ex = ex.InnerException;
                    if (ex != null)
                    {
                        Instrumentation.WriteLine("Inner Exception:");
                    }
                }
                Instrumentation.WriteLine("Call stack:");
                startLevel = 1;
                // Frame 1 is the method that called WriteException. When that frame is itself
                // named WriteException, one more frame is skipped, so the printed stack starts one
                // level further out.
                StackFrame frame2 = new StackFrame(1, false);
                if (frame2.GetMethod().Name == "WriteException")
                {
                    // Skip over the nested WriteException frame.
                    startLevel = 2;
                }
                // With startLevel 1 the loop prints frames 1, 2 and 3; with startLevel 2 it prints
                // frames 2, 3 and 4.
                stopLevel = ExceptionStackFrameDepth + startLevel;
                for (int i = startLevel; i < stopLevel; ++i)
                {
                    try
                    {
                        // Passing true requests file and line information. File and line appear
                        // only when the runtime can supply them; otherwise the line shows just the
                        // type and method.
                        StackFrame frame = new StackFrame(i, true);
                        StringBuilder frameText = new StringBuilder();
                        frameText.Append("   ");
                        if (frame.GetMethod().ReflectedType != null)
                        {
                            frameText.Append(frame.GetMethod().ReflectedType.FullName);
                        }
                        frameText.Append(".");
                        frameText.Append(frame.GetMethod().Name);
                        frameText.Append("()");
                        if (frame.GetFileName() != null)
                        {
                            if (frame.GetFileLineNumber() > 0)
                            {
                                frameText.Append("   ");
                                frameText.Append(frame.GetFileName());
                                frameText.Append('(');
                                frameText.Append(frame.GetFileLineNumber());
                                frameText.Append(')');
                            }
                        }
                        Instrumentation.WriteLine(frameText.ToString());
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        Instrumentation.WriteLine(e.Message);
                        break;
                    }
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                Instrumentation.WriteLine(e.Message);
            }
        }

        #region Private Methods

        #region Constructor
        /// <summary>
        /// Private constructor
        /// </summary>
        private Instrumentation()
        {
            try
            {
                // Settings must be read first, because the client is retrieved only when they
                // enable instrumentation.
                this.ReadInstrumentationSettings();

                if (m_InstrumentationEnabled)
                {
                    this.RetrieveServiceClient();
                }
            }
            catch (Exception ex)
            {
                // A failure is only traced, so Current still returns an instance holding whatever
                // fields were set before the error.
                Instrumentation.WriteException(ex);
            }
        }
        /// <summary>
        /// Gets the service client
        /// </summary>
        private void RetrieveServiceClient()
        {
            try
            {
                // Keeps an existing client, so a repeated call never replaces it.
                if (m_IInstrumentationServiceClient == null)
                {
                    m_IInstrumentationServiceClient = ServiceClient;
                }
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }
        /// <summary>
        /// Reads instrumentation error settings
        /// </summary>
        private void ReadInstrumentationSettings()
        {
            try
            {
                // The setting is a fixed literal, so TryParse yields true and instrumentation is
                // enabled; the fallback to false applies only to an unparsable value.
                string stringEnabled = "true";
                if (!Boolean.TryParse(stringEnabled, out m_InstrumentationEnabled))
                {
                    m_InstrumentationEnabled = false;
                }

                if (m_InstrumentationEnabled)
                {
                    // Fixed in the same way, so error logging stays false.
                    string stringErrorLoggingEnabled = "false";
                    if (!Boolean.TryParse(stringErrorLoggingEnabled, out m_IsErrorLoggingEnabled))
                    {
                        m_IsErrorLoggingEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Instrumentation.WriteException(ex);
            }
        }
        #endregion Constructor


        /// <summary>
        /// Creates a new client on every get by matching a fixed type name without regard to case.
        /// An unknown or empty name traces an error and yields null, and so does any exception
        /// while the client is constructed.
        /// </summary>
        private static IInstrumentation ServiceClient
        {
            get
            {
                try
                {
                    string serviceClientType = "ZalsatiaInstrumentationService";
                    if (string.IsNullOrEmpty(serviceClientType))
                    {
                        Instrumentation.WriteError("Instrumentation service client type not configured.");
                        return null;
                    }
                    IInstrumentation serviceClient = null;
                    // ToUpper turns the literal into the single case label, so the switch creates
                    // an InstrumentationServiceClient.
                    switch (serviceClientType.ToUpper())
                    {
                        case "ZALSATIAINSTRUMENTATIONSERVICE":
                            serviceClient = new InstrumentationServiceClient();
                            break;
                        default:
                            Instrumentation.WriteError("Instrumentation service client type not configured.");
                            break;
                    }
                    return serviceClient;
                }
                catch (Exception ex)
                {
                    Instrumentation.WriteException(ex);
                    return null;
                }
            }
        }
        #endregion Private Methods
    }
}
