namespace Symenex.DocumentAnalysis.AnalysisClient.Logging
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The client's log: entries go to the trace listeners configured for the host.
    /// </summary>
    public sealed class Logging
    {
        public static Logging Instance { get; } = new Logging();

        private Logging()
        {
        }

        public void WriteWarning(string message, Exception exception)
        {
            Trace.TraceWarning("{0} {1}", message, exception);
        }
    }
}
