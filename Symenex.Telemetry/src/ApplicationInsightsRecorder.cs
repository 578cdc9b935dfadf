using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Net.Http;
using System.Net;

namespace Symenex.Telemetry
{
    /// <summary>
    /// Implementation of ITelemetryRecorder using Application Insights
    /// </summary>
    public sealed class ApplicationInsightsRecorder : ITelemetryRecorder, ITelemetryRecorder2
    {
        /// <summary>
        /// Read only when the client is first built, so setting it after any member has touched
        /// Client has no effect on the endpoint.
        /// </summary>
        public string TelemetryUrl { get; set; }

        /// <summary>
        /// Using TelemetryClient instead of static TelemetryClient to make it easier to add plugins more easily.
        /// </summary>
        private TelemetryClient _client;

        private const int AvailabilityFileRetryDelayMs = 50;
        private const int MaxAvailabilityFileReadAttempts = 2;

        /// <summary>
        /// Built lazily on first use; every setter and Record method goes through here, so the
        /// first call fixes which configuration the client uses.
        /// </summary>
        private TelemetryClient Client
        {
            get
            {
                if (_client == null)
                {
                    if (TelemetryUrl != null)
                    {
                        // A custom endpoint gets its own configuration with an empty
                        // instrumentation key; SetApplicationId must supply the key afterwards.
                        _client = new TelemetryClient(new TelemetryConfiguration(string.Empty, new InMemoryChannel() { EndpointAddress = TelemetryUrl }));
                    }
                    else
                    {
                        _client = new TelemetryClient();
                    }
                }
                return _client;
            }
        }

        /// <summary>
        /// Created on first access of the type, which also loads the statistics file and queues the
        /// availability check before any caller configures it.
        /// </summary>
        public static ApplicationInsightsRecorder Instance { get; } = new ApplicationInsightsRecorder();
        private readonly string _availabilityFile = "msTelegraph2.dat";
        private readonly string _availabilityFileSubFolder = @"Symenex\Modules\";
        private AvailabilityStatistics _currentStatistics;

        private bool _isEnabled;

        /// <summary>
        /// Order matters: stats must be loaded before the background check runs, since that check
        /// reads and replaces _currentStatistics.
        /// </summary>
        private ApplicationInsightsRecorder()
        {
            // Null when no file exists or both read attempts fail; the reachability properties
            // then report 0.
            _currentStatistics = LoadStatsFromFile();
            TestServiceAvailability();
        }

        private string AvailabilityFilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _availabilityFileSubFolder), _availabilityFile);
            }
        }

        #region ITelemetryRecorder Implementation

        /// <summary>
        /// Starts a new session using the given application ID
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="enabled">Optional - defaults to true - the false value is useful in the scenario when the code wants to control when recording is started. </param>
        public void Startup(string applicationId, bool enabled = true)
        {
            // Set the ID and start the session
            SetApplicationId(applicationId);
            // Overrides the true set by SetApplicationId, so Startup(id, false) leaves recording
            // off until EnableRecording.
            _isEnabled = enabled;
            StartSession();
        }

        /// <summary>
        /// Records an event, if recording is enabled
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="properties"></param>
        /// <param name="metrics"></param>
        public void RecordEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            if (_isEnabled)
            {
                try
                {
                    Client.TrackEvent(eventName, properties, metrics);
                }
                catch // there are documentated cases where the insights code itself may throw an unexpected exception that should NOT bubble up to the caller.
                { }
            }
        }

        /// <summary>
        /// Records a metric, if recording is enabled
        /// </summary>
        /// <param name="metricName"></param>
        /// <param name="value"></param>
        /// <param name="properties"></param>
        public void RecordMetric(string metricName, double value, IDictionary<string, string> properties = null)
        {
            if (_isEnabled)
            {
                try
                {
                    Client.TrackMetric(metricName, value, properties);
                }
                catch // there are documentated cases where the insights code itself may throw an unexpected exception that should NOT bubble up to the caller.
                { }
            }
        }

        /// <summary>
        /// Records an exception, if recording is enabled
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="properties"></param>
        public void RecordException(Exception exception, IDictionary<string, string> properties = null)
        {
            if (_isEnabled)
            {
                try
                {
                    if (properties == null)
                    {
                        properties = new Dictionary<string, string>();
                    }
                    // Adds to the caller's dictionary when one is passed, overwriting any existing
                    // ExceptionHResult entry; a null exception throws here and is swallowed.
                    properties["ExceptionHResult"] = exception.HResult.ToString();
                    Client.TrackException(exception, properties);
                }
                catch // there are documentated cases where the insights code itself may throw an unexpected exception that should NOT bubble up to the caller.
                { }
            }
        }

        /// <summary>
        /// Records an arbitrary trace, if recording is enabled.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="properties"></param>
        public void RecordTrace(string message, SeverityLevel severityLevel, IDictionary<string, string> properties = null)
        {
            if (_isEnabled)
            {
                try
                {
                    Client.TrackTrace(message, ConvertSeverityLevel(severityLevel), properties);
                }
                catch // there are documentated cases where the insights code itself may throw an unexpected exception that should NOT bubble up to the caller.
                { }
            }
        }

        /// <summary>
        /// Sets the user id that will be sent with all telemetry
        /// </summary>
        /// <param name="id"></param>
        public void SetUserId(string id)
        {
            Client.Context.User.Id = id;
        }

        /// <summary>
        /// Sets the account id that will be sent with all telemetry
        /// </summary>
        /// <param name="id"></param>
        public void SetAccountId(string id)
        {
            Client.Context.User.AccountId = id;
        }

        /// <summary>
        /// The enum member name becomes the property key, so renaming a member changes the
        /// dimension name sent.
        /// </summary>
        public void SetContextProperty(SymenexContextProperty property, string value)
        {
            var propName = property.ToString();
            Client.Context.Properties[propName] = value;
        }

        /// <summary>
        /// Starts a new session using the given session ID
        /// </summary>
        /// <param name="id"></param>
        public void StartSession(string id)
        {
            Client.Context.Session.Id = id;
        }

        /// <summary>
        /// Start a new session using a RANDOM GUID as the sessions ID
        /// </summary>
        public void StartSession()
        {
            Client.Context.Session.Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Ends the session by clearing out the session ID.  All telemetry events recorded after the session has ended
        /// will not show up in reports that use the Session ID dimension.
        /// </summary>
        public void EndSession()
        {
            Client.Context.Session.Id = string.Empty;
        }

        /// <summary>
        /// Set the iKey AFTER Startup() has been called and WITHOUT calling StartSession().  May be useful for scenarios where the app makes one API call in Startup()
        /// (with a null string) and a second API call once it is determined what instruumentation key to use.  This API will also act as a fail-safe to allow recording after
        /// the FIRST time it is called if the instance was not started previously with a null or empty appId.
        /// </summary>
        /// <param name="appId"></param>
        public void SetApplicationId(string appId)
        {
            Client.InstrumentationKey = appId;
            // Enables recording even for a null or empty key; EnableRecording is the one that
            // checks the key.
            _isEnabled = true;
        }

        /// <summary>
        /// Enables recording of telemetry if SetApplicationId has been called once with a non-null value in the lifetime of the process.  When enabling recording
        /// the code will not start a new session.
        /// </summary>
        public void EnableRecording()
        {
            // Client is never null after the getter, so this only tests whether a non-empty key
            // was set.
            if (!string.IsNullOrEmpty(Client?.InstrumentationKey))
            {
                _isEnabled = true;
            }
        }

        /// <summary>
        /// Disables recording of telemetry.  All calls to Record*() API's will be suppressed until EnableRecording() is called.
        /// </summary>
        public void DisableRecording()
        {
            _isEnabled = false;
        }

        /// <summary>
        /// Flushes the internal telemetry buffer - typicaly called when the application is exiting
        /// </summary>
        public void FlushBuffer()
        {
            try
            {
                Client.Flush();
            }
            catch // there are documentated cases where the insights code itself may throw an unexpected exception that should NOT bubble up to the caller.
            { }
        }

        /// <summary>
        /// Sets the application version that will be sent with all telemetry
        /// </summary>
        /// <param name="id"></param>
        public void SetApplicationVersion(string id)
        {
            Client.Context.Component.Version = id;
        }

        public string GetApplicationVersion()
        {
            return Client.Context.Component.Version;
        }

        public int AttemptsSinceLastReachable
        {
            get
            {
                return _currentStatistics?.AttemptsSinceLastAvailable ?? 0;
            }
        }

        public int DaysSinceLastReachable
        {
            get
            {
                // Rounded to the nearest day, not truncated: 1.6 days reports 2.
                return _currentStatistics != null ? System.Convert.ToInt32((DateTime.Now - _currentStatistics.LastAvailableDate).TotalDays) : 0;
            }
        }


        public void SetContextProperty(string propertyName, string value)
        {
            Client.Context.Properties[propertyName] = value;
        }


        #endregion

        #region Utility Methods

        /// <summary>
        /// Converts the enum
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private Microsoft.ApplicationInsights.DataContracts.SeverityLevel ConvertSeverityLevel(Symenex.Telemetry.SeverityLevel level)
        {
            // Default for any value outside the five mapped members.
            Microsoft.ApplicationInsights.DataContracts.SeverityLevel appInsightsSevLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information;

            switch (level)
            {
                case SeverityLevel.Critical:
                    appInsightsSevLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Critical;
                    break;
                case SeverityLevel.Error:
                    appInsightsSevLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Error;
                    break;
                case SeverityLevel.Information:
                    appInsightsSevLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information;
                    break;
                case SeverityLevel.Verbose:
                    appInsightsSevLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Verbose;
                    break;
                case SeverityLevel.Warning:
                    appInsightsSevLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning;
                    break;
            }
            return appInsightsSevLevel;
        }

        /// <summary>
        /// Loads our statistics object from the statistics file or returns null
        /// </summary>
        /// <returns></returns>
        private AvailabilityStatistics LoadStatsFromFile()
        {
            AvailabilityStatistics stats = null; 
            DataContractSerializer serializer = new DataContractSerializer(typeof(AvailabilityStatistics));

            var inputPath = AvailabilityFilePath;

            // Two attempts with a 50 ms pause between them; a missing file is not an error and
            // ends the loop at once with null.
            for (int attempt = 1; attempt <= MaxAvailabilityFileReadAttempts; attempt++)
            {
                try
                {
                    if (File.Exists(inputPath))
                    {
                        using (FileStream fs = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            stats = serializer.ReadObject(fs) as AvailabilityStatistics;
                        }
                    }
                }
                catch
                {
                    Thread.Sleep(AvailabilityFileRetryDelayMs);
                    continue;
                }

                // Reached after a successful read or when the file does not exist; only exceptions
                // retry.
                break;
            }

            return stats;
        }

        /// <summary>
        /// Perform a check of the service availability by sending a POST request to AppInsights endpoint
        /// </summary>
        private void TestServiceAvailability()
        {
            // Runs on a thread pool thread so the constructor does not wait on the network.
            ThreadPool.QueueUserWorkItem(new WaitCallback(CheckServiceAvailability));
        }

        /// <summary>
        /// Called on a background thread, performs a quick operation to determine onlin availability of the service and persist results to a file
        /// </summary>
        /// <param name="state"></param>
        private void CheckServiceAvailability(object state)
        {
            var serviceOnline = false;
            try
            {
                // Perform an operation that interrogates the AppInsights y-pipe and returns a 400 if available, if not available a timeout will take place
                using (HttpClient httpClient = new HttpClient())
                {
                    // The body is deliberately invalid; a 400 reply proves the endpoint answered.
                    // Any other status or an exception counts as unreachable. Blocks on Result,
                    // with HttpClient's default timeout.
                    using (var task = httpClient.PostAsync("https://dc.services.visualstudio.com/v2/track", new StringContent("nonsense")))
                    {
                        if (task.Result.StatusCode == HttpStatusCode.BadRequest)
                        {
                            serviceOnline = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                serviceOnline = false;
            }



            var outputPath = AvailabilityFilePath;

            if (serviceOnline)
            {
                // Delete the file
                try
                {
                    // Cleared before deleting so the properties report 0 even if deletion fails.
                    _currentStatistics = null;
                    if (File.Exists(outputPath))
                    {
                        File.Delete(outputPath);
                    }
                }
                catch
                { }
            }
            else
            {
                // Update the _currentStats object 
                try
                {
                    bool prepareFileWrite = false;
                    // First failure with no saved stats: the last available date is set to now, so
                    // DaysSinceLastReachable starts at 0.
                    if (_currentStatistics == null)
                    {
                        _currentStatistics = new AvailabilityStatistics()
                        {
                            LastAvailableDate = DateTime.Now,
                            LastIncrementDate = DateTime.Now,
                            AttemptsSinceLastAvailable = 1
                        };

                        prepareFileWrite = true;
                    }
                    else
                    {
                        // If the last increment date was more than N minutes previous, update again - puns intended.
                        if ((DateTime.Now - _currentStatistics.LastIncrementDate).TotalMinutes > 30)
                        {
                            _currentStatistics.LastIncrementDate = DateTime.Now;
                            _currentStatistics.AttemptsSinceLastAvailable++;

                            prepareFileWrite = true;
                        }
                    }

                    if (prepareFileWrite)
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(AvailabilityStatistics));
                        // The folder under LocalApplicationData is not created here, so the write
                        // fails and is swallowed if it does not exist.
                        using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                        {
                            serializer.WriteObject(fs, _currentStatistics);
                        }
                    }
                        
                }
                catch
                {
            }
        }

        }


        #endregion

    }

    /// <summary>
    /// Serialized with DataContractSerializer; renaming members breaks reading existing files.
    /// </summary>
    [DataContract]
    public class AvailabilityStatistics
    {
        [DataMember]
        public DateTime LastAvailableDate { get; set; }
        [DataMember]
        public DateTime LastIncrementDate { get; set; }
        [DataMember]
        public int AttemptsSinceLastAvailable { get; set; }
    }
    
}
