using System;
using System.Diagnostics;

namespace Telbeno.Zalsatia.Logger
{
    /// <summary>
    /// The add-ins' trace: every entry goes to System.Diagnostics.Trace, where the add-in attaches
    /// its log file listener (WordLog.txt under the roaming profile). Entries below the level set
    /// in AddInTraceLevel (the config "TraceLevel") are dropped.
    /// </summary>
    public static class AddInTrace
    {
        private static TraceLevel level = TraceLevel.Verbose;

        /// <summary>
        /// The trace level by name ("Off", "Error", "Warning", "Info", "Verbose") or number; an
        /// unknown value leaves the level unchanged.
        /// </summary>
        public static string AddInTraceLevel
        {
            get { return level.ToString(); }
            set
            {
                TraceLevel parsed;
                if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out parsed) && Enum.IsDefined(typeof(TraceLevel), parsed))
                {
                    level = parsed;
                }
            }
        }

        public static void WriteInfo(string message, TraceLevel traceLevel = TraceLevel.Info)
        {
            Write(message, traceLevel);
        }

        public static void WriteError(string message)
        {
            Write(message, TraceLevel.Error);
        }

        public static void WriteLine(string message)
        {
            Write(message, TraceLevel.Info);
        }

        /// <summary>Writes the exception with its inner exceptions and stack trace.</summary>
        public static void WriteException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            Write(exception.ToString(), TraceLevel.Error);
        }

        public static void LogMethodEntry(string methodName, string fileName, int lineNumber)
        {
            Write("Entering " + methodName + " (" + fileName + ":" + lineNumber + ")", TraceLevel.Verbose);
        }

        public static void LogMethodExit(string methodName, string fileName)
        {
            Write("Leaving " + methodName + " (" + fileName + ")", TraceLevel.Verbose);
        }

        private static void Write(string message, TraceLevel traceLevel)
        {
            if (traceLevel == TraceLevel.Off || traceLevel > level)
            {
                return;
            }
            Trace.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + " [" + traceLevel + "] " + message);
        }
    }

    /// <summary>ex.WriteException(): the same as AddInTrace.WriteException(ex).</summary>
    public static class ExceptionExtensions
    {
        public static void WriteException(this Exception exception)
        {
            AddInTrace.WriteException(exception);
        }
    }
}
