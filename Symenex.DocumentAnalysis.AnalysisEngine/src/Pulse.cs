using System;

namespace Symenex.DocumentAnalysis.AnalysisEngine
{
    /// <summary>
    /// Used to determine whether the service pipeline is active
    /// </summary>
    public class Pulse
    {
        public string User { get; set; }
        /// <summary>
        /// Left unassigned, this stays DateTime.MinValue rather than the current time.
        /// </summary>
        public DateTime TimeStump { get; set; }
        public string User1 { get; set; }
    }
}
