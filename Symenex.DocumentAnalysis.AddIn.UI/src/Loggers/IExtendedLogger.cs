/*
 * Telemetry recorder with an added Startup, which takes a log4net logger plus cloud and telemetry
 * switches. It offers two ways to log timings: a titled dictionary, or a single key and value.
 */
using System.Collections.Generic;

using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.Telemetry;

namespace Symenex.DocumentAnalysis.AddIn.UI.Loggers
{
    public interface IExtendedLogger : ITelemetryRecorder
    {
        void Startup(log4net.ILog localLog, bool traceToTheCloud, string applicationId, bool enableTemetry);
        void LogTime(Dictionary<string, double> data, string title);
        void LogTime(string dataKey, double dataValue);
    }
}
