using System;
using System.Configuration;
using System.IO;
using System.Text;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities
{
    /// <summary>
    /// Manages the logging functionality of the application
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Variable
        /// </summary>
        private static string logFilePath;

        /// <summary>
        ///  Variable
        /// </summary>
        private static StreamWriter fileWriter;

        /// <summary>
        /// Static constructor to initialize all static variable.
        /// </summary>
        static Logger()
        {
            // Logging depends on the config value and the directory being reachable; if this
            // throws, every later use of Logger raises TypeInitializationException.
            logFilePath = string.Empty;
            fileWriter = null;

            logFilePath = CommonFunction.GetConfigFilePathValue("LogFile");

            // Opens the file in append mode and keeps it open for the life of the process.
            fileWriter = new StreamWriter(logFilePath, true);
        }

        #region LogException
        /// <summary>
        /// Log for any exception raised in the application
        /// </summary>
        /// <param name="FunctionName">exception raised Function</param>
        /// <param name="EvenName"> exception raised Class name</param>
        /// <param name="ErrorDetails">Reason of exception</param>
        public static void LogException(string FunctionName, string EvenName, Exception ErrorDetails)
        {
            // The names are passed through in swapped order, so "Method" in the output shows the
            // first argument.
            WriteLogException(EvenName, FunctionName, ErrorDetails);
        }
        #endregion //End of functionality

        #region LogMessage
        /// <summary>
        /// Method used to log any message
        /// </summary>
        /// <param name="FunctionName">exception raised Function</param>
        /// <param name="EventName">exception raised Class name</param>
        /// <param name="logMessage">message to log</param>
        public static void LogMessage(string FunctionName, string EventName, string logMessage)
        {
            WriteLog(EventName, FunctionName, logMessage);
        }
        #endregion //End of functionality

        #region WriteLog
        /// <summary>
        /// Logs the information in the logfile
        /// </summary>
        /// <param name="EventName">Class Name</param>
        /// <param name="MethodName">Method Name</param>
        /// <param name="Details">Details</param>
        private static void WriteLog(string EventName, string MethodName, string Details)
        {
            try
            {
                // The log is rotated before writing so the entry lands in the current file.
                CheckFileDetails();

                StringBuilder errorString = new StringBuilder();
                errorString.AppendLine("***-------------------------------------------------------------------***");
                errorString.AppendLine("Date\t\t: " + DateTime.Now.ToShortDateString());
                errorString.AppendLine("Time\t\t: " + DateTime.Now.ToLongTimeString());
                errorString.AppendLine("EventName  : " + EventName);
                errorString.AppendLine("Method      : " + MethodName);
                errorString.AppendLine("LogMessage : " + Details);
                errorString.AppendLine("***-------------------------------------------------------------------***");
                fileWriter.Write(errorString.ToString());
                // Flushed at once so entries survive a crash.
                fileWriter.Flush();
            }
            catch (Exception ex)
            {
                // Unlike exception logging, failures here reach the caller.
                throw ex;
            }
        }
        #endregion

        #region WriteLogException
        /// <summary>
        /// This function writes the log exceptions in the log file
        /// </summary>
        /// <param name="methodName">current method used</param>
        /// <param name="eventName">calling method</param>
        /// <param name="ex">exception to be printed in Logfile</param>
        private static void WriteLogException(string methodName, string eventName, Exception ex)
        {
            try
            {
                CheckFileDetails();

                StringBuilder errorString = new StringBuilder();
                errorString.AppendLine("***-------------------------------------------------------------------***");
                errorString.AppendLine("Date\t\t: " + DateTime.Now.ToShortDateString());
                errorString.AppendLine("Time\t\t: " + DateTime.Now.ToLongTimeString());
                errorString.AppendLine("EventName  : " + eventName);
                errorString.AppendLine("Method      : " + methodName);
                errorString.AppendLine("Error\t\t: " + ex.Message);
                errorString.AppendLine("Trace\t\t: " + ex.StackTrace);
                errorString.AppendLine("***-------------------------------------------------------------------***");
                fileWriter.Write(errorString.ToString());
                fileWriter.Flush();
            }
            catch
            {
            }
        }
        #endregion

        #region CheckErrorLogFile
        /// <summary>
        /// This method checks for the log file existes or not.
        /// If File size exceeds the limit then creates a new logfile
        /// </summary>
        private static void CheckFileDetails()
        {
            try
            {
                if (File.Exists(logFilePath))
                {
                    FileInfo info = new FileInfo(logFilePath);
                    long logFileSize = info.Length;

                    // A missing MaxSize converts to 0, so any non-empty file is rotated on every
                    // write.
                    int logFileMaxSize = Convert.ToInt32(ConfigurationManager.AppSettings["MaxSize"]);

                    // MaxSize is in megabytes, e.g. 5 becomes 5 * 1024 * 1024 = 5,242,880 bytes;
                    // int arithmetic overflows from 2048 upward.
                    logFileMaxSize = logFileMaxSize * 1024 * 1024;

                    if (logFileSize > logFileMaxSize)
                    {
                        // The writer must be closed before the file can be moved.
                        fileWriter.Close();
                        string destinationFile = logFilePath + ".bak";
                        // File.Move fails if the target exists, so the old backup is deleted
                        // first; only one backup is kept.
                        File.Delete(destinationFile);
                        File.Move(logFilePath, destinationFile);
                        fileWriter = new StreamWriter(logFilePath, true);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        } 
        #endregion
    }
}
