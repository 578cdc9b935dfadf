/*
 * Keeps one process-wide logger that forwards metrics, events, exceptions, session calls and
 * context ids to a lazily created telemetry recorder, and mirrors exceptions, traces and timings
 * to an optional log4net log. The recorder is built on first use from whatever TelemetryUrl holds
 * then, so the URL must be set before any call reaches the recorder; later URL changes do not
 * rebuild it. The four-argument Startup stores the local log and the cloud-trace switch. Until it
 * runs, RecordTrace and LogTime do nothing, because the log is null and the switch is false.
 */
using System;
using System.Collections.Generic;
using log4net;

using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.Telemetry;

namespace Symenex.DocumentAnalysis.AddIn.UI.Loggers
{
    public class AddinLogger : IExtendedLogger
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode builds the single instance once, even if several
        /// threads ask for it first at the same time.
        /// </summary>
        private static readonly Lazy<AddinLogger> Lazy = new Lazy<AddinLogger>(() => new AddinLogger());
       
        private ITelemetryRecorder _telemetryRecorder;
        private ILog _localLog;
        private bool _traceToTheCloud;

        private AddinLogger()
        {
        }

        private ITelemetryRecorder TelemetryRecorder
        {
            // Created on first access with the current TelemetryUrl and then reused; every
            // forwarding method below goes through this getter.
            get { return _telemetryRecorder ?? (_telemetryRecorder = TelemetryFactory.CreateRecorder(null, TelemetryUrl)); }
        }

        public static IExtendedLogger Instance => Lazy.Value;

        /// <summary>
        /// Always 0, as is AttemptsSinceLastReachable; neither value is ever tracked here.
        /// </summary>
        public int DaysSinceLastReachable => 0;

        public int AttemptsSinceLastReachable => 0;

        public string TelemetryUrl { get; set; }

        public void Startup(string applicationId, bool enabled = true)
        {
            TelemetryRecorder.Startup(applicationId, enabled);
        }

        /// <summary>
        /// The local log is stored before the recorder starts. The cloud-trace switch is stored
        /// only after recorder startup returns, so if that startup throws, traces stay local.
        /// </summary>
        public void Startup(ILog localLog, bool traceToTheCloud, string applicationId, bool enableTemetry)
        {
            _localLog = localLog;

            Startup(applicationId, enableTemetry);

            _traceToTheCloud = traceToTheCloud;
        }
        
        public void RecordMetric(string metricName, double value, IDictionary<string, string> properties = null)
        {
            TelemetryRecorder.RecordMetric(metricName, value, properties);
        }

        public void RecordEvent(string eventName, IDictionary<string, string> properties = null,
            IDictionary<string, double> metrics = null)
        {
            TelemetryRecorder.RecordEvent(eventName, properties, metrics);
        }
 
        public void RecordException(Exception exception, IDictionary<string, string> properties = null)
        {
            // Writes to the local log at Error level when one is set, then always sends the
            // exception to the recorder.
            _localLog?.Error(Properties.Resources.ExceptionLogLabel, exception);

            TelemetryRecorder.RecordException(exception, properties);
        }

        public void RecordTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information,
            IDictionary<string, string> properties = null)
        {
            // Cloud tracing depends only on the switch set in Startup, not on whether recording is
            // enabled.
            if (_traceToTheCloud)
            {
                TelemetryRecorder.RecordTrace(message, severityLevel, properties);
            }

            if (_localLog != null)
            {
                // The message goes out at Debug level, and each property on its own Info line as
                // tab, key, colon, value.
                _localLog.Debug(message);
                if (properties != null)
                {
                    foreach (var property in properties)
                    {
                        _localLog.Info("\t" + property.Key + ": " + property.Value);
                    }
                }
            }
        }

        public void StartSession(string id)
        {
            TelemetryRecorder.StartSession(id);
        }

        public void StartSession()
        {
            TelemetryRecorder.StartSession();
        }
        
        public void EndSession()
        {
            TelemetryRecorder.EndSession();
        }

        public void SetApplicationId(string appId)
        {
            TelemetryRecorder.SetApplicationId(appId);
        }

        public void EnableRecording()
        {
            TelemetryRecorder.EnableRecording();
        }

        public void DisableRecording()
        {
            TelemetryRecorder.DisableRecording();
        }

        public void FlushBuffer()
        {
            TelemetryRecorder.FlushBuffer();
        }

        public void SetAccountId(string id)
        {
            TelemetryRecorder.SetAccountId(id);
        }
        public void SetUserId(string id)
        {
            TelemetryRecorder.SetUserId(id);
        }

        public void SetApplicationVersion(string id)
        {
            TelemetryRecorder.SetApplicationVersion(id);
        }

        public void SetContextProperty(SymenexContextProperty property, string value)
        {
            TelemetryRecorder.SetContextProperty(property, value);
        }

        public string GetApplicationVersion()
        {
            return TelemetryRecorder.GetApplicationVersion();
        }

        /// <summary>
        /// When cloud tracing is on, sends the whole dictionary as the metrics of one event named
        /// by title. It then logs each pair locally as "Key: Value". data must not be null, because
        /// the loop dereferences it even without a local log.
        /// </summary>
        public void LogTime(Dictionary<string, double> data, string title)
        {
            if (_traceToTheCloud)
            {
                TelemetryRecorder?.RecordEvent(title, null, data);
            }
            foreach (var kv in data)
            {
                _localLog?.Info(
                    $"{kv.Key}: {kv.Value}");
            }
        }

        public void LogTime(string dataKey, double dataValue)
        {
            // The key doubles as the event title: LogTime("Load", 12.5) records event "Load" with
            // metric Load=12.5 and logs "Load: 12.5".
            LogTime(new Dictionary<string, double> { { dataKey, dataValue } }, dataKey);
        }
    }
}
