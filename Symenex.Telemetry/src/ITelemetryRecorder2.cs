using System;
using System.Collections.Generic;

namespace Symenex.Telemetry
{
    /// <summary>
    /// Provides a virtual abstraction of the backend operation where telemetry data is sent
    /// </summary>
    public interface ITelemetryRecorder2
    {
        /// <summary>
        /// Called only once to setup the telemetry recorder with the the application ID or instrumentation key to use for telemetry centralization. 
        /// </summary>
        /// <param name="applicationId">Guid in the form of  "00000000-0000-0000-0000-000000000000"</param>
        /// <param name="enabled">Bool flag to enable or disable recording to Telemetry, this is useful when a subsequent call to the telemetry recorder enabled data collection such as when an EULA 
        /// is last accepted. It is best practice and usual to simply enable when calling startup </param>
        /// <remarks>Once initialized, a DLL might use the default Application ID unless object is released.</remarks>
        void Startup(string applicationId, bool enabled = true);

        /// <summary>
        /// Records an event using a name.  Optional collections of custom properties (Dimensions) and Metrics may be included.  Once the telemetry
        /// data is centralized any properties will appear as dimensions when the custom property for the event is examnined in the Metrics Explorer (R) [http://azure.microsoft.com/en-us/documentation/articles/app-insights-metrics-explorer/]
        /// </summary>
        /// <param name="eventName"> Name of the event (required) </param>
        /// <param name="properties"> Optional </param>
        /// <param name="metrics"> Optional </param>
        void RecordEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        /// <summary>
        /// Records the occurance of a metric using a name, a value, and optional collections of custom properties.
        /// </summary>
        /// <param name="metricName"> Name of the metric, it will appear under custom events when in Metrics Explorer</param>
        /// <param name="value"></param>
        /// <param name="properties"></param>
        void RecordMetric(string metricName, double value, IDictionary<string, string> properties = null);

        /// <summary>
        /// Records the occurance of a caught exception along with an optional collection of properties.  Telemetry data is sent once
        /// for each call to Record.  Use with caution in extremely tight loop scenarios.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="properties"></param>
        void RecordException(Exception exception, IDictionary<string, string> properties = null);

        /// <summary>
        /// Records an explicit call to trace an event, useful in an extremely flexible manner letting the developer record a trace event 
        /// with a message (Exception.Message), severity level, and optional dictionary of custom properties.
        /// </summary>
        /// <param name="message">Maps to displayed message in telemetry log</param>
        /// <param name="severityLevel">Passed with the event call</param>
        /// <param name="properties"></param>
        void RecordTrace(string message, SeverityLevel severityLevel, IDictionary<string, string> properties = null);

        /// <summary>
        /// Initializes a new session using the string id that is passed. In some implementations, calling Startup results in a new session being
        /// created.  This abstract API allows the developer to explicity start a new session and provide an id.
        /// </summary>
        /// <param name="id"></param>
        void StartSession(string id);

        /// <summary>
        /// Explicity start a new session letting the SDK implementation determine the session ID.
        /// </summary>
        void StartSession();

        /// <summary>
        /// Explicity end the session recording. Telemetry events after the session has ended will not maintain the session ID.
        /// </summary>
        void EndSession();

        /// <summary>
        /// Sets the application id (iKey) explicitly, useful for scenarios where it is more appropriate for a producer to take action (aka a call to a library)
        /// when the appId (iKey) should be known.  The SDK may not report telemetry until this is called. NOTE: Use with caution, some SDK's enforce a one once and only once
        /// assertion for program stability. Use in scenarios when Startup() call cannot be made.
        /// </summary>
        /// <param name="appId"></param>
        void SetApplicationId(string appId);

        /// <summary>
        /// Allows recording of events after a call to DisableRecording(). For example a library with a call to Startup(null) and subsequent call to SetApplicationId(myAppId) would be able
        /// to just call EnableRecording rather than SetApplicationId because EnableRecording() already re-establishes the appId.
        /// </summary>
        void EnableRecording();

        /// <summary>
        /// Enables or NOOP's telemetry recording. 
        /// </summary>
        void DisableRecording();

        /// <summary>
        /// If the SDK is caching any of the telemetry data, calling FlushBuffer should result in the SDK forcing
        /// all cached telemetry events to be sent.
        /// </summary>
        void FlushBuffer();

        /// <summary>
        /// Sets a unique string that is associate with the user of the application. Will appear as custom dimension on all telemetry out of the box.
        /// </summary>
        /// <param name="id"></param>
        void SetAccountId(string id);

        /// <summary>
        /// Sets an authenticated user id, which is useful for apps that have authentication. This property will shwon up out of the box out of the box on all telemetry.
        /// </summary>
        /// <param name="id"></param>
        void SetUserId(string id);

        /// <summary>
        /// Sets the application version that is sent with all telemetry.
        /// </summary>
        /// <param name="id"></param>
        void SetApplicationVersion(string id);

        /// <summary>
        /// Sets an extensible property with a known list of common properties . These properties have a better chance of being promoted to standard default dimensions that appear on more SDK
        /// implementations.
        /// </summary>
        /// <param name="property">Member of the strict enum that is required by this class to maintain conventions</param>
        /// <param name="value"></param>
        void SetContextProperty(SymenexContextProperty property, string value);
        
        /// <summary>
        /// Accepts any key, unlike the enum overload, and overwrites an existing value under the
        /// same name.
        /// </summary>
        void SetContextProperty(string propertyName, string value);

        /// <summary>
        /// Gets the application version
        /// </summary>
        /// <returns></returns>
        string GetApplicationVersion();

        /// <summary>
        /// Gets the number of whole days since the service was last reachable
        /// </summary>
        int DaysSinceLastReachable { get; }

        /// <summary>
        /// Gets the number of attempts that have been made to send telemetry since the last reachable date
        /// </summary>
        int AttemptsSinceLastReachable { get; }
    }

}
