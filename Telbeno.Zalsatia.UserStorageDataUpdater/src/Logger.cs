using System;
using System.IO;
using System.Text;

namespace Telbeno.Zalsatia.UserStorageDataUpdater
{
    public static class Logger
    {
        private static string LogFilePath;

        private static StreamWriter fileWriter;

        /// <summary>
        /// Initialize.
        /// </summary>
        static Logger()
        {
            LogFilePath = string.Empty;
            fileWriter = null;
            try
            {
                // The log file sits directly in the roaming profile root, for example
                // "<AppData>\ZALSATIAUserSetup.log", and is opened for append so earlier runs are kept.
                LogFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZALSATIALogFile;
                fileWriter = new StreamWriter(LogFilePath, true);
            }
            catch (Exception)
            {
                // A failure here surfaces as a TypeInitializationException on the first Logger
                // call, and every later call fails the same way.
                throw;
            }
        }

        /// <summary>
        ///  Writes the details of the exception to the log file.
        /// </summary>
        /// <param name="ex">The exception to be logged</param>
        public static void LogException( Exception ex )
        {
            WriteLogException(ex);
        }

        /// <summary>
        /// Each message is written as its own line and flushed at once, so the log holds everything
        /// up to a crash.
        /// </summary>
        public static void LogMessage(string logMessage)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(logMessage);

                fileWriter.Write(sb.ToString());
                fileWriter.Flush();
            }
            catch (Exception ex)
            {
                // A failed write is passed to the exception writer, which uses the same writer and
                // swallows any second failure.
                WriteLogException( ex );
            }
        }

        /// <summary>
        /// This logs the exception to the log file.
        /// </summary>
        /// <param name="ex">This contains the error to be logged</param>
        static private void WriteLogException(Exception ex)
        {
            // Logging must never throw back into the copy or update steps, so all errors here are
            // dropped.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("***-------------------------------------------------------------------***");
                sb.AppendLine("Date\t\t: " + System.DateTime.Now.ToShortDateString());
                sb.AppendLine("Time\t\t: " + System.DateTime.Now.ToLongTimeString());
                sb.AppendLine("Error\t\t: " + ex.Message);
                if (ex.InnerException != null)
                {
                    sb.AppendLine("Inner Exception\t\t: " + ex.InnerException.Message);
                }
                sb.AppendLine("Trace\t\t: " + ex.StackTrace);
                sb.AppendLine("***-------------------------------------------------------------------***");

                fileWriter.Write(sb.ToString());
                fileWriter.Flush();
            }
            catch
            {
            }
        }


    }
 }
