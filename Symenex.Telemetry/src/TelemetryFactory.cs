namespace Symenex.Telemetry
{
    /// <summary>
    /// Concrete implementations of the ITelemetryRecorder interface
    /// Gets a recorder instance with the default telemetry URL configured.
    /// </summary>
    public static class TelemetryFactory
    {
        /// <summary>
        /// Always returns the same singleton; RecorderId is not used, and a URL only takes effect
        /// if no member has built the client yet.
        /// </summary>
        public static ITelemetryRecorder CreateRecorder(string RecorderId, string telemetryUrl = null)
        {
            // Accessing Instance here may be what first creates the singleton and starts the
            // availability check.
            ITelemetryRecorder recorder = ApplicationInsightsRecorder.Instance;  // Singletons have to be just a smidge smarter
            if(telemetryUrl!=null)
            {
                ((ApplicationInsightsRecorder)recorder).TelemetryUrl = telemetryUrl;  // Params played on the singleton instance
            }

            return recorder;
        }
    }
}
