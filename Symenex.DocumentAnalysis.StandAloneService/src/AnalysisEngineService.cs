/*
 * Hosts document analysis and coordinator WCF endpoints inside a Windows service. When the local
 * analysis host runs, it also puts the process into a low-memory dormant state while a trigger
 * process is absent. OnStart opens the hosts chosen by app settings, reads the dormant settings
 * and starts a self-rescheduling timer, and OnStop stops that timer and closes the hosts and the
 * coordinator client. Each timer tick looks for the trigger by process name, optionally confirmed
 * by an open task pane count from the coordinator. After a quiet period it unloads shared
 * dictionaries, forces garbage collection and trims the working set. Coordinator messages and the
 * timer share static fields for the active flag and the last-seen time.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.ServiceProcess;
using System.Timers;
using Symenex.Coordinator.Client;
using Symenex.Coordinator.Client.CoordinatorService;
using Symenex.DocumentAnalysis.AnalysisEngine;
using Symenex.Coordinator.Library;

namespace Symenex.DocumentAnalysis.StandAloneService
{
    public class AnalysisEngineService : ServiceBase
    {
        /// <summary>
        /// Static timer that each tick stops and restarts in its finally block, so ticks never
        /// overlap.
        /// </summary>
        private static readonly Timer TriggerProcessWatchingTimer = new Timer();

        /// <summary>
        /// True while the service counts as active. It is cleared on entering the dormant state and
        /// set again when the trigger reappears or a coordinator message arrives, and both the
        /// timer thread and the coordinator callback write it.
        /// </summary>
        private static bool _iSeeTriggerProcess;

        /// <summary>
        /// Last time trigger activity was observed; dormancy begins once it is more than
        /// _dormantWait seconds old.
        /// </summary>
        private static DateTime _lastTimeTriggerProcessWasSeen = DateTime.Now;
        /// <summary>
        /// These defaults stay in effect unless ConfigureDormantState finds the matching app
        /// setting.
        /// </summary>
        private static bool _dormantState = true;
        /// <summary>
        /// Matched as a case-insensitive prefix of process names.
        /// </summary>
        private static string _dormantTrigger = "winword";
        /// <summary>
        /// Seconds without trigger activity before the service goes dormant.
        /// </summary>
        private static int _dormantWait = 20;
        /// <summary>
        /// Seconds between timer ticks after the first one.
        /// </summary>
        private static int _dormantCheckInterval = 5;
        private static bool _dormantEmptyWorkingSet = true;
        /// <summary>
        /// Bytes; while dormant, the working set is trimmed on any tick where it is at or above
        /// this, so the default 50,000,000 is about 50 MB.
        /// </summary>
        private static long _dormantEmptyWorkingSetThreshold = 50000000;
        private static bool _dormantUnloadDictionaries;
        /// <summary>
        /// Seconds; while active, a collection is forced on a tick if none has run for this long.
        /// </summary>
        private static readonly int _gcCheckInterval = 600;
        private static DateTime _lastTimeGCWasRun = DateTime.Now;
        private static CoordinatorClient _coordinatorClient;

        private const string EventLogSourceName = "Belrorix Document Analysis Service";

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Windows psapi call that removes as many pages as possible from the given process's
        /// working set; its return value is ignored here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("psapi", EntryPoint = "EmptyWorkingSet")]
        public static extern bool EmptyWorkingSet(IntPtr hProcess);

        /// <summary>
        /// One event-log entry template: format text, severity and fixed event id.
        /// </summary>
        private class EventDetails
        {
            public string Text;
            public System.Diagnostics.EventLogEntryType EntryType;
            public int Id;
        };

        // ReSharper disable once InconsistentNaming
        private enum EventType
        {
            StartInitiated,
            StartCompleted,
            StopInitiated,
            StopCompleted,
            StartException,
            StopException,
        }

        /// <summary>
        /// Maps each lifecycle event to its template; the two exception templates take the
        /// exception as {0}, formatted through its ToString.
        /// </summary>
        private readonly Dictionary<EventType, EventDetails> _eventTypeToDetails = new Dictionary<EventType, EventDetails>
        {
            {EventType.StartInitiated, new EventDetails { Text = "The service is starting.", Id = 1000 , EntryType = System.Diagnostics.EventLogEntryType.Information }},
            {EventType.StartCompleted, new EventDetails { Text = "The service has started.", Id = 1001 , EntryType = System.Diagnostics.EventLogEntryType.Information}},
            {EventType.StopInitiated, new EventDetails { Text = "The service is stopping.", Id = 1002 , EntryType = System.Diagnostics.EventLogEntryType.Information}},
            {EventType.StopCompleted, new EventDetails { Text = "The service has stopped.", Id = 1003 , EntryType = System.Diagnostics.EventLogEntryType.Information}},
            {EventType.StartException, new EventDetails { Text = "An exception occurred when starting the service: {0}", Id = 1004 , EntryType = System.Diagnostics.EventLogEntryType.Error}},
            {EventType.StopException, new EventDetails { Text = "An exception occurred when stopping the service: {0}", Id = 1005 , EntryType = System.Diagnostics.EventLogEntryType.Error}},
        };

        private ServiceHost Host { get; set; }

        private ServiceHost HostCoordinator { get; set; }

        /// <summary>
        /// False when LocalServer is missing or not a parseable boolean; the setting is read from
        /// configuration on every access.
        /// </summary>
        private static bool IsRunLocalServer
        {
            get
            {
                var b = false;
                bool.TryParse(ConfigurationManager.AppSettings["LocalServer"] ?? string.Empty, out b);
                return b;
            }
        }


        /// <summary>
        /// Same parsing rules for CoordinatorServer, which is also re-read on every timer tick.
        /// </summary>
        private static bool IsRunCoordinatorServer
        {
            get
            {
                var b = false;
                bool.TryParse(ConfigurationManager.AppSettings["CoordinatorServer"] ?? string.Empty, out b);
                return b;
            }
        }

        /// <summary>
        /// Takes a fresh reading of the current process working set in bytes on each access.
        /// </summary>
        private static bool IsWorkingSetAboveThreshold
        {
            get
            {
                return System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 >= _dormantEmptyWorkingSetThreshold;
            }

        }

        /// <summary>
        /// AutoLog is false so ServiceBase writes no start and stop entries of its own, leaving
        /// those to LogToEventLog. This ServiceName assignment runs after InitializeComponent and
        /// replaces the name set there.
        /// </summary>
        public AnalysisEngineService()
        {
            InitializeComponent();
            ServiceName = EventLogSourceName;
            AutoLog = false;
        }

        /// <summary>
        /// Fills the template's placeholders from values; a missing key, a format error or an
        /// event-log failure is swallowed.
        /// </summary>
        private void LogToEventLog(EventType type, params object[] values)
        {
            try
            {
                var eventDetails = _eventTypeToDetails[type];
                var message = string.Format(eventDetails.Text, values);
                EventLog.WriteEntry(message, eventDetails.EntryType, eventDetails.Id);
            }
            catch (Exception)
            {
                // just ignore failure so event logging doesn't prevent use of the service
            }
        }

        /// <summary>
        /// Each host starts only if its app setting is true. An exception skips the remaining steps
        /// but is logged rather than rethrown, so the service still reports itself as started.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                LogToEventLog(EventType.StartInitiated);

                if (IsRunLocalServer)
                {
                    // Warm-up runs on a separate instance before the host opens, so it finishes
                    // before any request is served.
                    var analysisServiceWebFlavor = new AnalysisServiceWebFlavor();
                    analysisServiceWebFlavor.WarmUp();

                    Host = new ServiceHost(typeof (AnalysisServiceWebFlavor));
                    Host.Open();
                    foreach (var ea in Host.BaseAddresses)
                    {
                       Console.WriteLine("Listening: {0}", ea);
                    }
                    // Dormant-state watching is set up only together with the local analysis host.
                    ConfigureDormantState();
                }
                if (IsRunCoordinatorServer)
                {
                    HostCoordinator = new ServiceHost(typeof(CoordinatorService));
                    HostCoordinator.Open();
                    foreach (var ea in HostCoordinator.BaseAddresses)
                    {
                        Console.WriteLine("Listening: {0}", ea);
                    }

                    // Subscribes to Watching messages for this application; the handler below
                    // refreshes the activity state.
                    _coordinatorClient = new CoordinatorClient();
                    _coordinatorClient.Subscribe(Application.AnalysisEngineService, Operation.Watching);
                    _coordinatorClient.CoordinatorCommunicate += CoordinatorClientOnCoordinatorCommunicate;
                }

                LogToEventLog(EventType.StartCompleted);
            }
            catch (Exception exception)
            {
                LogToEventLog(EventType.StartException, exception);
            }
        }

        /// <summary>
        /// Looks only at the first data item of Watching messages for this application, compared
        /// case-insensitively. AnalysisStart and AnalysisEnd both mark the service active and reset
        /// last-seen to now, so either message postpones dormancy by _dormantWait seconds. Other
        /// applications, operations and texts are ignored.
        /// </summary>
        private static void CoordinatorClientOnCoordinatorCommunicate(object sender, CoordinatorData coordinatorData)
        {
            if (coordinatorData.TargetApplication == Application.AnalysisEngineService)
            {
                switch (coordinatorData.TargetOperation)
                {
                    case Operation.Watching:
                        if (string.Compare(coordinatorData.Data[0], "AnalysisStart", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                _iSeeTriggerProcess = true;
                                _lastTimeTriggerProcessWasSeen = DateTime.Now;
                            }
                            catch
                            {
                                // If there are any errors here, just treat this like it hasn't happened
                            }
                        }
                        else if (string.Compare(coordinatorData.Data[0], "AnalysisEnd", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                _iSeeTriggerProcess = true;
                                _lastTimeTriggerProcessWasSeen = DateTime.Now;
                            }
                            catch
                            {
                                // If there are any errors here, just treat this like it hasn't happened
                            }
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// The timer stops first so no tick runs while the hosts close. The coordinator client is
        /// released only inside the coordinator host branch because OnStart creates both together.
        /// An exception skips the remaining steps and is logged.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                LogToEventLog(EventType.StopInitiated);

                TriggerProcessWatchingTimer.Stop();
                if (Host != null)
                {
                    Host.Close();
                    Host = null;
                }
                if (HostCoordinator != null)
                {
                    HostCoordinator.Close();
                    HostCoordinator = null;

                    if (_coordinatorClient != null)
                    {
                        _coordinatorClient.CoordinatorCommunicate -= CoordinatorClientOnCoordinatorCommunicate;
                        _coordinatorClient.UnsubscribeAll();
                        _coordinatorClient.CloseCommunication();
                        _coordinatorClient = null;
                    }
                }

                LogToEventLog(EventType.StopCompleted);
            }
            catch (Exception exception)
            {
                LogToEventLog(EventType.StopException, exception);
            }
        }

        /// <summary>
        /// Each default is overridden only when its setting is present and non-empty. A present but
        /// unparseable value leaves false or 0, because TryParse writes its default on failure. If
        /// DormantState ends up false, nothing else is read and no timer starts.
        /// </summary>
        private static void ConfigureDormantState()
        {

            var dormantState = ConfigurationManager.AppSettings["DormantState"];
            if (!string.IsNullOrEmpty(dormantState))
            {
                Boolean.TryParse(dormantState, out _dormantState);
            }

            if (_dormantState)
            {
                var dormantTrigger = ConfigurationManager.AppSettings["DormantTrigger"];
                if (!string.IsNullOrEmpty(dormantTrigger))
                {
                    _dormantTrigger = dormantTrigger;
                }

                var dormantWait = ConfigurationManager.AppSettings["DormantWait"];
                if (!string.IsNullOrEmpty(dormantWait))
                {
                    Int32.TryParse(dormantWait, out _dormantWait);
                }

                var dormantCheckInterval = ConfigurationManager.AppSettings["DormantCheckInterval"];
                if (!string.IsNullOrEmpty(dormantCheckInterval))
                {
                    Int32.TryParse(dormantCheckInterval, out _dormantCheckInterval);
                }

                var dormantCheckUnloadDictionaries = ConfigurationManager.AppSettings["DormantUnloadDictionaries"];
                if (!string.IsNullOrEmpty(dormantCheckUnloadDictionaries))
                {
                    Boolean.TryParse(dormantCheckUnloadDictionaries, out _dormantUnloadDictionaries);
                }

                var dormantEmptyWorkingSet = ConfigurationManager.AppSettings["DormantEmptyWorkingSet"];
                if (!string.IsNullOrEmpty(dormantEmptyWorkingSet))
                {
                    Boolean.TryParse(dormantEmptyWorkingSet, out _dormantEmptyWorkingSet);
                }

                var dormantEmptyWorkingSetThreshold = ConfigurationManager.AppSettings["DormantEmptyWorkingSetThreshold"];
                if (!string.IsNullOrEmpty(dormantEmptyWorkingSetThreshold))
                {
                    Int64.TryParse(dormantEmptyWorkingSetThreshold, out _dormantEmptyWorkingSetThreshold);
                }
                // Starting active with last-seen at DateTime.MinValue makes the first tick enter
                // the dormant state. Either nothing is seen, or the sighting only moves last-seen
                // to MinValue plus ten days, which is still far older than any _dormantWait. Later
                // sightings set last-seen to now.
                _iSeeTriggerProcess = true;
                _lastTimeTriggerProcessWasSeen = DateTime.MinValue;

                // The first tick fires after 50 ms; the finally block of the tick switches to the
                // configured interval.
                TriggerProcessWatchingTimer.Interval = 50; // start immediate check
                TriggerProcessWatchingTimer.Elapsed += TriggerProcessWatchingTimer_Elapsed;
                TriggerProcessWatchingTimer.Start();
            }
        }


        /// <summary>
        /// Example with wait 20 and interval 5: after the last sighting, ticks at +5 through +20 do
        /// not exceed 20 seconds, so dormancy begins at the +25 tick. The finally block restarts
        /// the timer even when the tick throws.
        /// </summary>
        private static void TriggerProcessWatchingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TriggerProcessWatchingTimer.Stop();
            try
            {

            var iSeeTriggerProcessThisTimeAround = CanSeeTriggerProcess(_dormantTrigger);
            // With the coordinator server enabled, a task pane count replaces the process-name
            // result, but only if the coordinator returned one. For example, a count of "0" turns
            // a visible process into not seen.
            if (iSeeTriggerProcessThisTimeAround && IsRunCoordinatorServer)
            {
                var iSeeTriggerProcessAgainViaInspectorCount = false;
                if (CanSeeTriggerTaskPanes(ref iSeeTriggerProcessAgainViaInspectorCount))
                {
                    iSeeTriggerProcessThisTimeAround = iSeeTriggerProcessAgainViaInspectorCount;
                }

            }
            if (iSeeTriggerProcessThisTimeAround)
            {
                if (_lastTimeTriggerProcessWasSeen > DateTime.MinValue)
                {
                    _lastTimeTriggerProcessWasSeen = DateTime.Now;
                }
                else
                {
                    _lastTimeTriggerProcessWasSeen += TimeSpan.FromDays(10);
                }
            }
            // A new sighting after dormancy reactivates the service; last-seen was just set to
            // now, so the check below does not go dormant again.
            if (!_iSeeTriggerProcess && iSeeTriggerProcessThisTimeAround)
            {
                // See process after _iSeeTriggerProcess == false
                _iSeeTriggerProcess = true;
            }

            if (_iSeeTriggerProcess)
            {
                // Dormancy is entered once per quiet period because the flag is cleared here;
                // later dormant ticks only take the trimming branch.
                if ((DateTime.Now - _lastTimeTriggerProcessWasSeen).TotalSeconds > _dormantWait)
                {
                    _iSeeTriggerProcess = false;
                    Console.WriteLine("Entering dormant state");
                    // The result of ResetTextKeyData is written to the console, and shared
                    // dictionaries are cleared through a fresh instance.
                    if (_dormantUnloadDictionaries)
                    {
                        var analysisServiceWebFlavor = new AnalysisServiceWebFlavor();
                        Console.Write(analysisServiceWebFlavor.ResetTextKeyData());
                        analysisServiceWebFlavor.ClearSharedDictionaries();
                    }
                    TriggerGc();

                    if (_dormantEmptyWorkingSet)
                    {
                        EmptyWorkingSet(System.Diagnostics.Process.GetCurrentProcess().Handle);
                    }
                }
                else if ((DateTime.Now - _lastTimeGCWasRun).TotalSeconds > _gcCheckInterval)
                {
                    // Periodic collection while active, at most once per _gcCheckInterval seconds
                    // as measured at tick times.
                    TriggerGc();
                }
            }
            else if (_dormantEmptyWorkingSet && IsWorkingSetAboveThreshold)
            {
                // While dormant, the working set is trimmed again whenever it grows back to the
                // threshold, checked once per tick.
                EmptyWorkingSet(System.Diagnostics.Process.GetCurrentProcess().Handle);
            }

            }
            finally
            {
            // In practice only the first tick changes the interval, replacing the 50 ms start
            // value with _dormantCheckInterval seconds.
            if ((int)TriggerProcessWatchingTimer.Interval != _dormantCheckInterval * 1000)
            {
                TriggerProcessWatchingTimer.Interval = _dormantCheckInterval * 1000;
            }
            TriggerProcessWatchingTimer.Start();
            }
        }


        /// <summary>
        /// Asks the coordinator for the open task pane count by sending a Watching request with the
        /// item "TaskPaneOpenCount", then reads the reply's second data item. The method returns
        /// true only if that item exists and is non-null. In that case the ref flag becomes true
        /// for a positive integer such as "3" and false for "0" or "n/a". Without a count, the flag
        /// is left untouched.
        /// </summary>
        private static bool CanSeeTriggerTaskPanes(ref bool iSeeTriggerProcess)
        {
            var coordinatorData = new CoordinatorData
            {
                // ReSharper disable once RedundantArgumentDefaultValue
                TargetApplication = Application.AnalysisEngineService,
                    TargetOperation = Operation.Watching
            };
            if (coordinatorData.Data == null)
            {
                coordinatorData.Data = new List<string>();
            }
            coordinatorData.Data.Add("TaskPaneOpenCount");
            // A new client is created for each call and closed right after the request.
            var coordinatorClient = new CoordinatorClient();
            coordinatorClient.SendCoordinatorEvent(ref coordinatorData);
            coordinatorClient.CloseCommunication();

            var iSeeTaskPaneCount = false;

            if (coordinatorData != null && coordinatorData.Data != null && coordinatorData.Data.Count > 1 &&
                coordinatorData.Data[1] != null)
            {
                iSeeTaskPaneCount = true;
                int taskpaneOpenCount;
                if (int.TryParse(coordinatorData.Data[1], out taskpaneOpenCount) && taskpaneOpenCount > 0)
                {
                    iSeeTriggerProcess = true;
                }
                else
                {
                    iSeeTriggerProcess = false;
                }
            }

            return iSeeTaskPaneCount;
        }

        /// <summary>
        /// Enumerates all processes and stops at the first whose name starts with the trigger,
        /// ignoring case, so "abc" also matches "abcd". Console messages are written only when the
        /// result differs from the current active flag.
        /// </summary>
        private static bool CanSeeTriggerProcess(string dormantTrigger)
        {
            var iSeeTriggerProcessThisTimeAround = false;
            var allProcesses = System.Diagnostics.Process.GetProcesses();
            foreach (var process in allProcesses)
            {
                if (process.ProcessName.StartsWith(dormantTrigger, StringComparison.OrdinalIgnoreCase))
                {
                    iSeeTriggerProcessThisTimeAround = true;
                    break;
                }
            }
            if (iSeeTriggerProcessThisTimeAround && !_iSeeTriggerProcess)
            {
                Console.WriteLine("{0} detected", dormantTrigger);
            }
            if (!iSeeTriggerProcessThisTimeAround && _iSeeTriggerProcess)
            {
                Console.WriteLine("{0} is not detected", dormantTrigger);
            }
            return iSeeTriggerProcessThisTimeAround;
        }

        private static void TriggerGc()
        {
            // The time is recorded first so the periodic check measures from this run.
            _lastTimeGCWasRun = DateTime.Now;
            // CompactOnce makes the next blocking full collection also compact the large object
            // heap, after which the setting reverts to its default.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            GC.Collect();
        }

        #region Service Utility methods
        //------------------------------------

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>       
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Symenex.AnalysisEngine.Service";
        }

        #endregion
    }
}
