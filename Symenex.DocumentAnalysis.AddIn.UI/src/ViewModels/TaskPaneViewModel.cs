/*
 * Drives the Word task pane for document analysis: it decides what the pane shows (login form,
 * tile or tree dashboard, results views), starts and stops live-linked re-analysis, and draws
 * markup into the document. The constructor wires live-link events and two markup services. If the
 * user is already logged in, it then prepares a client, a data object and a dashboard; otherwise
 * it shows the login form, whose LoggedIn handler does the same preparation and starts an initial
 * scan. Each NewResponse from the data object updates the current dashboard and results view,
 * retunes the re-analysis timer and reapplies markup. Document edits restart a one-shot timer
 * whose elapse queues a LiveLink analysis on the dispatcher. Callbacks handed to RefreshResults or
 * RunAnalysis collect on a private event that fires once on AnalysisComplete, or with false on
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using log4net;
using Microsoft.Office.Interop.Word;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Win32;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;


namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Main document analysis view model.
    /// </summary>
    public class TaskPaneViewModel : DisposableViewModel
    {
        private const int DefaultUpdateResultsTimer = 5000;
        /// <summary>
        /// Fastest rate of report updating based on results set.
        /// </summary>
        private const int SmallResultsSetUpdateTimer = 5000;

        /// <summary>
        /// Interval in milliseconds used for medium result sets when UpdateResultsTimerInterval
        /// receives a LiveLinkWaitTime of zero.
        /// </summary>
        private const int MediumResultsSetUpdateTimer = 10000;

        /// <summary>
        /// Interval in milliseconds for result sets classified as neither small nor medium, again
        /// only when the server wait time is zero.
        /// </summary>
        private const int LargeResultsSetUpdateTimer = 15000;

        /// <summary>
        /// One-shot timer (PrepareToAnalysis sets AutoReset to false) that delays live-link
        /// re-analysis. Each TriggerAnalysisTimer restarts the countdown, so a burst of edits
        /// yields one analysis after the last edit plus the interval. Elapsed has no synchronizing
        /// object and runs on a pool thread, which is why its handler queues Analyze through
        /// _dispatcher.
        /// </summary>
        private readonly System.Timers.Timer _updateResultsTimer = new System.Timers.Timer();
        private readonly IBookmarker _bookmarker;
        /// <summary>
        /// Dispatcher of the thread that constructs the view model; response handlers, markup and
        /// timer callbacks marshal UI and document work onto it.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly Document _document;
        private readonly bool _enableMultipleDocuments;
        /// <summary>
        /// One markup service per feature, both filled in the constructor. ApplyMarkup and the
        /// color helpers look them up with TryGetValue, so a feature without an entry is silently
        /// skipped.
        /// </summary>
        private readonly Dictionary<MarkupFeature, MarkupService> _markupServices = new Dictionary<MarkupFeature, MarkupService>();
        private readonly List<MarkupCategory> _toaCategories = new List<MarkupCategory>{ MarkupCategory.TableOfAuthorities };
        /// <summary>
        /// ApplyMarkup walks this list in order and filters each category only against categories
        /// already added before it whose enum value is lower, so reordering the list changes which
        /// overlapping sources survive.
        /// </summary>
        public static readonly List<MarkupCategory> ActiveDraftingCategories = new List<MarkupCategory> {
            MarkupCategory.UsedNotDefined,
            MarkupCategory.DefinedNotUsed,
            MarkupCategory.InconsistentCapitalization,
            MarkupCategory.Definition
        };
        private readonly ILiveLinkService _liveLink;
        private readonly IUserAssistant _userAssistant;
        private readonly IUserLogin _userLogin;
        private bool _disposed;

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Scope saved by RunAnalysis while logged out; LoginViewModelOnLoggedIn runs the first
        /// scan with it. It keeps the enum default if RunAnalysis was never called before login.
        /// </summary>
        private AnalysisDocumentScope _analysisDocumentScopeToRunAfterLogin;
        private object _content;
        /// <summary>
        /// Context from the most recent NewResponse. It is null until the first response and after
        /// LoggedOff, and SwitchToDashboard builds a dashboard only when it is set.
        /// </summary>
        private IAnalysisContextWordUi _currentContext;
        private TileDashboardViewModel _tileDashboard;
        private TreeDashboardViewModel _treeDashboard;
        /// <summary>
        /// Whichever cached dashboard SwitchToDashboard last chose. Most members dereference it
        /// without a null check, so it has to be set by PrepareToAnalysis before analyses, markup
        /// or ShowDashboard run.
        /// </summary>
        private DashboardViewModelBase _currentDashboard;
        private IData _data;
        private LoginFormViewModel _loginForm;
        /// <summary>
        /// Tile requested through OpenTile or RunAnalysis while logged out. After login it is
        /// queued on the new dashboard and makes the first scan InitialScanPartial.
        /// </summary>
        private string _tileIdToOpenAfterLogin;
        /// <summary>
        /// True only while _liveLink.Start() runs inside the Content setter. A DocumentChanged
        /// raised during that call analyses at once instead of waiting for the timer.
        /// </summary>
        private bool _startingNewContent;

        public MarkupFeature CurrentMarkupFeature;
        /// <summary>
        /// While true, leaving result content or hiding the pane keeps live link running, and
        /// RefreshMarkup does its work.
        /// </summary>
        public bool IsMarkupButtonPressed;
        public bool MarkedUp;
        /// <summary>
        /// MarkUp sets it to true for ActiveDrafting and false for any other feature. When true,
        /// markup is limited to the ranges from PartialMarkupRanges.
        /// </summary>
        public bool PartialProofingEnabled = true;
        private AuthoritiesService _authoritiesService;
        private IAnalysisClientWordUi _client;
        /// <summary>
        /// COM range of the page marked up last. RefreshMarkup compares against it to skip
        /// redundant partial refreshes, and it is released with Marshal.ReleaseComObject whenever
        /// it is replaced or cleared.
        /// </summary>
        private Range _markupPageRange;

        public TaskPaneViewModel(Microsoft.Office.Interop.Word.Document document, IUserAssistant userAssistant, IAuthorizationService authorizationService, ILiveLinkService liveLink, bool enableMultipleDocuments)
        {
            _document = document;
            _userAssistant = userAssistant;
            _bookmarker = new Bookmarker(_document);
            _dispatcher = Dispatcher.CurrentDispatcher;
            _liveLink = liveLink;
            _enableMultipleDocuments = enableMultipleDocuments;

            // Subscribed before login and never removed here, so edits reach
            // LiveLinkOnDocumentChanged whenever the live-link service raises them.
            _liveLink.DocumentChanged += LiveLinkOnDocumentChanged;
            _liveLink.DocXtoolsDetected += LiveLinkOnDocXtoolsDetected;

            _userLogin = authorizationService.CreateUserLoginObject();

            // Active drafting underlines its four categories, each in its configured color, while
            // table of authorities highlights its single category; each service handles only its
            // own feature's markup.
            var activeDraftingMarkupService = new MarkupService(document, MarkupFeature.ActiveDrafting, DocumentMarkupType.Underline);
            activeDraftingMarkupService.AddCategory(MarkupCategory.UsedNotDefined, Configuration.ActiveDraftingUsedNotDefinedColor);
            activeDraftingMarkupService.AddCategory(MarkupCategory.DefinedNotUsed, Configuration.ActiveDraftingDefinedNotUsedColor);
            activeDraftingMarkupService.AddCategory(MarkupCategory.InconsistentCapitalization, Configuration.ActiveDraftingInconsistentCapitalizationColor);
            activeDraftingMarkupService.AddCategory(MarkupCategory.Definition, Configuration.ActiveDraftingDefinitionColor);
            _markupServices[MarkupFeature.ActiveDrafting] = activeDraftingMarkupService;

            var toaMarkupService = new MarkupService(document, MarkupFeature.TableOfAuthorities, DocumentMarkupType.Highlight);
            toaMarkupService.AddCategory(MarkupCategory.TableOfAuthorities, MarkupService.ToaColor);
            _markupServices[MarkupFeature.TableOfAuthorities] = toaMarkupService;

            // When the user is already logged in, preparation runs synchronously through Wait().
            // This blocks the constructing thread until the client, data, dashboard and settings
            // import are ready. Otherwise the login form takes the pane, and
            // LoginViewModelOnLoggedIn does the preparation later.
            if (IsLoggedIn)
            {
                AddinLogger.Instance.SetContextProperty(Symenex.Telemetry.SymenexContextProperty.Username, _userLogin.UserName);
                PrepareToAnalysis().Wait();
            }
            else
            {
                ShowLoginPage();
            }
        }

        public bool LastAnalysisWasPartial
        {
            // False when no data object exists yet, that is, before login or preparation.
            get { return null != _data && _data.LastAnalysisDocumentScope == AnalysisDocumentScope.Partial; }
        }

        // keep track of whether the last analysis was via dashboard button so we can show dashboard if "no errors" result comes up
        public bool LastAnalysisWasDashboard { get; set; }

        public bool IsLoggedIn
        {
            get { return _userLogin != null && _userLogin.IsLoggedIn; }
        }

        public DashboardViewModelBase CurrentDashboard
        {
            get { return _currentDashboard; }
            set { _currentDashboard = value; }
        }

        public bool IsAnalysed { get; private set; }

        /// <summary>
        /// An equal value is ignored, so ContentChanged and the live-link start or stop happen only
        /// on a real change.
        /// </summary>
        public object Content
        {
            get { return _content; }

            set
            {
                if (Equals(value, _content))
                    return;

                var oldContent = _content;

                _content = value;

                ContentChanged?.Invoke(this, new TaskPaneContentChangedEventArgs(oldContent, _content));

                // Results views and dashboards follow edits, so live link starts for them. Any
                // other content soft-stops it, unless markup is active and must keep tracking the
                // document.
                if (Content is ResultsViewModel || Content is DashboardViewModelBase)
                {
                    _startingNewContent = true;
                    _liveLink.Start();
                    _startingNewContent = false;
                }
                else
                {
                    if (!IsMarkupButtonPressed)
                    {
                        _liveLink.SoftStop();
                    }
                }

                OnPropertyChanged("Content");
            }
        }

        public event EventHandler<TaskPaneContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// Runs a one-time settings upgrade. When the settings XML exists under %APPDATA% and the
        /// marker file does not, the client is asked to upgrade from it, and the empty marker is
        /// created on success so later startups skip the step. Exceptions are swallowed, so a
        /// failed upgrade leaves no marker and is retried on the next preparation.
        /// </summary>
        private async System.Threading.Tasks.Task ImportEagleEyeSettingsIfExist()
        {
            //Creates file with upgrade settings if EE 10.5 settings were imported. Only once check
            var eagleEyePath = Environment.ExpandEnvironmentVariables("%APPDATA%/Symenex/EESettings.xml");
            var upgradedFilePath = Environment.ExpandEnvironmentVariables("%APPDATA%/Symenex/EESettingsUpgraded.txt");
            if (File.Exists(eagleEyePath) && !File.Exists(upgradedFilePath))
            {
                try
                {
                    bool upgraded = await ((AnalysisClient.AnalysisClient)_client).UpgradeSettings(eagleEyePath);
                    if (upgraded)
                    {
                        File.Create(upgradedFilePath).Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// The form is created once and reused. Its LoggedIn subscription goes through
        /// WeakEventManager so the form does not keep this view model alive, and Dispose removes
        /// it.
        /// </summary>
        internal void ShowLoginPage()
        {
            if (_loginForm == null)
            {
                _loginForm = new LoginFormViewModel(_userLogin, _userAssistant);
                WeakEventManager<LoginFormViewModel, LoggedInEventArgs>.AddHandler(_loginForm, "LoggedIn", LoginViewModelOnLoggedIn);
            }

            Content = _loginForm;
        }

        /// <summary>
        /// LoggedIn event from LoginFormViewModel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LoginViewModelOnLoggedIn(object sender, LoggedInEventArgs e)
        {
            // A dispatcher synchronization context is installed when none exists, so the code
            // after the await resumes through this thread's dispatcher rather than a pool thread.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            await PrepareToAnalysis(_tileIdToOpenAfterLogin);

            // With a pending tile the first scan is InitialScanPartial, which leaves
            // LastAnalysisWasDashboard unchanged; without one it is a dashboard scan.
            Analyze(_tileIdToOpenAfterLogin != null ? AnalysisInitiatingAction.InitialScanPartial : AnalysisInitiatingAction.InitialScanDashboard, _analysisDocumentScopeToRunAfterLogin);
        }

        public void ReloadStickySettings()
        {
            _tileDashboard?.ReloadStickySettings();
            _treeDashboard?.ReloadStickySettings();
        }

        public void ShowDashboard(bool resetDestinationTile = true)
        {
            // Passing false keeps a tile queued by InitDashboard or OpenTile, so it can still open
            // after the scan.
            if (resetDestinationTile)
            {
                _currentDashboard.TileIdToOpenAfterScan = null;
            }

            Content = _currentDashboard;
        }

        internal void ShowContent (object content)
        {
            Content = content;
        }

        /// <summary>
        /// Shows the settings modal.
        /// </summary>
        public void OpenSettings()
        {
            // Opens with no tile filter and an empty string as its third argument.
            var settingsViewModel = new SettingsDialogViewModel(_currentDashboard, SettingsMainControlViewModel.SettingsTileFilter.None, "");

            DialogService.Instance.ShowDialog(settingsViewModel);
        }

        public void OpenHelp(string helpUrl = null)
        {
            _userAssistant.OpenHelp(helpUrl);
        }

        /// <summary>
        /// Clearing the context and both cached dashboards makes the next PrepareToAnalysis build
        /// fresh dashboards for the next user. The login page is shown only for OAuth
        /// configurations, but live link stops in every case.
        /// </summary>
        public void LoggedOff()
        {
            _userLogin.LogOut();
            _currentContext = null;
            _tileDashboard = null;
            _treeDashboard = null;

            if (((IAuthorizationData)Configuration).OAuth)
            {
                // prompt login page if OAuth
                ShowLoginPage();
            }

            // Stop listening for context changes when logged out.
            _liveLink.Stop(false);
        }

        /// <summary>
        /// Order matters: the client must exist before Data, which takes it, and Data must exist
        /// before the dashboards, whose constructors take _data. The dashboard is then shown
        /// without clearing its queued tile.
        /// </summary>
        private async System.Threading.Tasks.Task PrepareToAnalysis(string tileIdToOpen = null)
        {
            _client = new AnalysisClientWordUi(Configuration, _userLogin);

            InitDataForAnalysis();

            InitDashboard(tileIdToOpen);
            ShowDashboard(false);

            await ImportEagleEyeSettingsIfExist();

            // Removing the handler before adding it keeps exactly one Elapsed subscription across
            // repeated preparations, for example after logging in again. The interval returns to
            // the small-set value, and AutoReset false gives one elapse per start.
            _updateResultsTimer.Stop();
            _updateResultsTimer.Close();
            _updateResultsTimer.Elapsed -= UpdateResultsTimerOnElapsed;
            _updateResultsTimer.AutoReset = false;
            _updateResultsTimer.Interval = SmallResultsSetUpdateTimer;
            _updateResultsTimer.Elapsed += UpdateResultsTimerOnElapsed;
        }

        private void Analyze(AnalysisInitiatingAction initiatingAction)
        {
            // Without a data object, that is, before preparation, this does nothing. IsAnalysed
            // stays true once any analysis has been started.
            if (_data != null)
            {
                _data.Analyze(initiatingAction);
                IsAnalysed = true;
            }
        }

        private void Analyze(AnalysisInitiatingAction initiatingAction, AnalysisDocumentScope documentScope)
        {
            if (_data != null)
            {
                // Only the two initial-scan actions record the dashboard flag; other actions leave
                // its previous value.
                if (initiatingAction == AnalysisInitiatingAction.InitialScanAll)
                    LastAnalysisWasDashboard = false;
                else if (initiatingAction == AnalysisInitiatingAction.InitialScanDashboard)
                    LastAnalysisWasDashboard = true;

                _data.Analyze(initiatingAction, documentScope);
                IsAnalysed = true;
            }
        }

        /// <summary>
        /// Carries the queued tile across the dashboard switch. An explicit tileIdToOpen wins;
        /// otherwise the current dashboard's queued id is kept. It is restored after
        /// SwitchToDashboard, because the switch may clear it through ShowDashboard. Example: the
        /// current dashboard has queued "X" and tileIdToOpen is null, so the new dashboard ends up
        /// with "X" queued.
        /// </summary>
        private void InitDashboard(string tileIdToOpen = null)
        {
            string tileIdToOpenAfterScan = null;

            if (tileIdToOpen == null)
            {
                // save whatever tile id was to be opened last so the dashboards don't get upset
                if (_currentDashboard != null)
                {
                    tileIdToOpenAfterScan = _currentDashboard.TileIdToOpenAfterScan;
                }
            }
            else
            {
                tileIdToOpenAfterScan = tileIdToOpen;
            }
            SwitchToDashboard(Configuration.DashboardType);

            var eventName = $"Dashboard - Starting Dashboard Type {Configuration.DashboardType}";
            AddinLogger.Instance.RecordEvent(eventName);
            
            // set the opened tile id back for managedcitations opening after trustindicators (or similar?) going to dashboard first
            if (_currentDashboard != null)
            {
                _currentDashboard.TileIdToOpenAfterScan = tileIdToOpenAfterScan;
            }
        }

        public void SwitchToDashboard(DashboardType style)
        {
            string id = null;
            // Both dashboards are created lazily and cached until LoggedOff, so switching back and
            // forth reuses the same instances and their state.
            if (style == DashboardType.Tile)
            {
                if (_tileDashboard == null)
                {
                    _tileDashboard = new TileDashboardViewModel(_userLogin.UserName, _userLogin is OAuthLogin, this, _data, _bookmarker, _liveLink, _enableMultipleDocuments, _dispatcher);
                }
                _currentDashboard = _tileDashboard;
                if (_currentContext != null)
                {
                    _tileDashboard.BuildDashboard(_currentContext);
                    id = _treeDashboard?.TileIdShown;
                }
            }
            else
            {
                if (_treeDashboard == null)
                {
                    _treeDashboard = new TreeDashboardViewModel(_userLogin.UserName, _userLogin is OAuthLogin, this, _data, _bookmarker, _liveLink, _enableMultipleDocuments, _dispatcher);
                }
                _currentDashboard = _treeDashboard;
                if (_currentContext != null)
                {
                    _treeDashboard.BuildDashboard(_currentContext);
                    id = _treeDashboard?.TileIdShown;
                }
            }

            // A tile id read from the tree dashboard reopens that tile on the current dashboard. With
            // no id, the dashboard is shown and its queued tile is cleared.
            if (id != null)
            {
                _currentDashboard.OpenTile(id);
            }
            else
            {
                ShowDashboard();
            }
        }

        /// <summary>
        /// The AuthoritiesService argument is evaluated before _data is assigned, so a service
        /// created here captures the previous data object. DataOnNewResponse later overwrites its
        /// Data, Dashboard and AnalysisContext.
        /// </summary>
        private void InitDataForAnalysis()
        {
            _data = new Data(_document, _client, _liveLink, _dispatcher, AuthoritiesService);

            // Weak handlers keep Data from holding this view model alive; Dispose removes both.
            WeakEventManager<IData, NewResponseEventArgs>.AddHandler(_data, "NewResponse", DataOnNewResponse);
            WeakEventManager<IData, AnalysisCompleteEventArgs>.AddHandler(_data, "AnalysisComplete", OnAnalysisComplete);
        }

        private void DataOnNewResponse(object sender, NewResponseEventArgs e)
        {
            _currentContext = e.AnalysisContext;
            // The service is updated only if it already exists, so a response never creates it;
            // the property getter simply returns the existing instance here.
            if (_authoritiesService != null)
            {
                AuthoritiesService.AnalysisContext = _currentContext;
                AuthoritiesService.Dashboard = _currentDashboard;
                AuthoritiesService.Data = _data;
            }
            // Edits made while this analysis ran are not in its results, so the debounce timer is
            // restarted to run a follow-up analysis.
            if (_liveLink.IsRunning && _data.IsDocumentChanged)
            {
                TriggerAnalysisTimer();
            }

            _currentDashboard.DataOnNewResponse(sender, e);

            // Initial scans feed only the dashboard; other actions also push results into an open
            // results or abbreviations view. Invoke runs on the dispatcher thread and waits for
            // it.
            if (NeedToUpdateResultsView(e))
            {
                if (Content is ResultsViewModel)
                {
                    var resultContent = (ResultsViewModel)Content;
                    _dispatcher.Invoke(() => { resultContent.SetResults(e.AnalysisContext, ResetDocument); });
                }
                else if (Content is InsertAbbreviationsViewModel)
                {
                    var insertContent = (InsertAbbreviationsViewModel)Content;
                    _dispatcher.Invoke(() => { insertContent.UpdateResults(e.AnalysisContext); });
                }
            }

            var inconsistentDataDetector = new InconsistentDataDetector(_bookmarker);
            // When the detector returns false for this prefix, the bookmarker's locked ids are
            // reset.
            if (!inconsistentDataDetector.CheckForInconsistentIds(@"Asg"))
            {
                _bookmarker.ResetLockedIds();
            }


            // The interval is retuned only when the server's wait time differs from the current
            // one. Example: interval 5000 with a LiveLinkWaitTime of 8000 gives 8000. A wait time
            // of 0 with interval 5000 also differs, so the interval is chosen from the list count
            // instead.
            if (Math.Abs(e.AnalysisContext.AnalysisResponse.LiveLinkWaitTime - _updateResultsTimer.Interval) > double.Epsilon)
            {
                UpdateResultsTimerInterval(e.AnalysisContext.AnalysisResponse.LiveLinkWaitTime, e.AnalysisContext.Response.Lists.Count);
            }

            // Markup is redrawn only when no edits are waiting or live link is off, so it is not
            // painted from results that a pending analysis is about to replace.
            if (!_liveLink.HavePendingChanges || !_liveLink.IsRunning)
            {
                RefreshMarkup();
            }
        }

        private void OnAnalysisComplete(object sender, AnalysisCompleteEventArgs args)
        {
            RunAnalysisCompleteAction(args.ResponseReturned);
        }

        /// <summary>
        /// Every accumulated callback receives the flag, and the event is then cleared so each
        /// callback fires once.
        /// </summary>
        private void RunAnalysisCompleteAction(bool responseReturned)
        {
            // invoke the analysis complete action
            ActionAfterAnalysis?.Invoke(responseReturned);
            ActionAfterAnalysis = null;
        }

        /// <summary>
        /// Multicast event. RefreshResults and RunAnalysis add their callbacks even when they
        /// return early because an analysis is running, so those callbacks fire when that running
        /// analysis completes.
        /// </summary>
        private event Action<bool> ActionAfterAnalysis;

        private bool NeedToUpdateResultsView(NewResponseEventArgs e)
        {
            return e.InitiatingAction != AnalysisInitiatingAction.InitialScanDashboard && e.InitiatingAction != AnalysisInitiatingAction.InitialScanAll;
        }

        /// <summary>
        /// Handed to SetResults as a callback for the results view; it removes the screen split and
        /// calls RemoveHighlight with null.
        /// </summary>
        private void ResetDocument()
        {
            _document.RemoveScreenSplit();
            _document.RemoveHighlight(null);
        }

        /// <summary>
        /// A nonzero server wait time is used as is. A zero wait time picks the small, medium or
        /// large interval from the result count through ResultsSizeClassifyHelper. When the timer
        /// starts disabled, it is enabled around the change and disabled again, so it ends in the
        /// same Enabled state it started in.
        /// </summary>
        private void UpdateResultsTimerInterval(int milliseconds, int numberOfResults)
        {
            var wasStopped = _updateResultsTimer.Enabled;
            if (!wasStopped)
            {
                _updateResultsTimer.Enabled = true;
            }

            if (milliseconds != 0)
            {
                _updateResultsTimer.Interval = milliseconds;
            }
            else
            {
                var resultsSizeClassifyHelper = new ResultsSizeClassifyHelper(numberOfResults);
                if (resultsSizeClassifyHelper.IsSmallSet)
                {
                    _updateResultsTimer.Interval = SmallResultsSetUpdateTimer;
                }
                else if (resultsSizeClassifyHelper.IsMediumSet)
                {
                    _updateResultsTimer.Interval = MediumResultsSetUpdateTimer;
                }
                else
                {
                    _updateResultsTimer.Interval = LargeResultsSetUpdateTimer;
                }
            }

            if (!wasStopped)
            {
                _updateResultsTimer.Enabled = false;
            }
        }

        private void LiveLinkOnDocXtoolsDetected(object sender, EventArgs eventArgs)
        {
            // Stops any pending live-link re-analysis when this event arrives.
            _updateResultsTimer.Stop();
        }

        private void LiveLinkOnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // Flagged first, so an analysis already running sees the change in DataOnNewResponse
            // and restarts the timer.
            _data.IsDocumentChanged = true;

            if (!_data.IsAnalysing)
            {
                // During a content switch the analysis is queued at once with BeginInvoke;
                // otherwise the debounce timer is restarted.
                if (_startingNewContent)
                {
                    _dispatcher.BeginInvoke(new Action(() => { Analyze(AnalysisInitiatingAction.LiveLink); }));
                    return;
                }

                TriggerAnalysisTimer();
            }
        }

        private void TriggerAnalysisTimer()
        {
            // Stop followed by Start restarts the countdown from zero, so only the last of several
            // quick edits leads to an analysis.
            _updateResultsTimer.Stop();
            _updateResultsTimer.Start();
        }

        private void UpdateResultsTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            // Analysis is queued only when live link runs, CheckDocXtoolsIsWorking returns false
            // and edits are flagged. BeginInvoke does not block the pool thread.
            if (_liveLink.IsRunning && !_liveLink.CheckDocXtoolsIsWorking() && _data.IsDocumentChanged)
            {
                _dispatcher.BeginInvoke(new Action(() => { Analyze(AnalysisInitiatingAction.LiveLink); }));
            }
            else
            {
                if (!_liveLink.IsRunning)
                {
                    // timer elapsed while we were stopping live link
                    _liveLink.SetArgsOnHold("Timer elapsed during livelink stop");
                }
            }
        }

        /// <summary>
        /// Hiding collapses result items and leaves tile configure mode with false. Showing
        /// restarts live link and one timer countdown only for content that uses live link. Hiding
        /// stops both unless markup is active, so markup keeps following edits while the pane is
        /// hidden.
        /// </summary>
        public void VisibilityChanged(bool visible)
        {
            if (!visible)
            {
                UnSelectItems();
                var tileDashboard = _currentDashboard as TileDashboardViewModel;
                if (tileDashboard != null && tileDashboard.IsConfigureTileMode)
                {
                    tileDashboard.ExitConfigureTileMode(false);
                }
            }

            if (visible)
            {
                if (ContentUsesLivelink && !_liveLink.IsRunning)
                {
                    _liveLink.Start();
                    _updateResultsTimer.Start();
                }
            }
            else
            {
                if (!IsMarkupButtonPressed)
                {
                    _liveLink.Stop(false);
                    _updateResultsTimer.Stop();
                }
            }
        }
        private bool ContentUsesLivelink
        {
            get
            {
                return Content is ResultsViewModel || Content is DashboardViewModelBase;
            }
        }
        public AuthoritiesService AuthoritiesService
        {
            get
            {
                // Created lazily from the document, dashboard, context and data current at first
                // access; later changes reach it only through DataOnNewResponse or the setter.
                return _authoritiesService ?? (_authoritiesService = new AuthoritiesService(_document, _currentDashboard, _currentContext, _data, _liveLink));
            }
            set
            {
                _authoritiesService = value;
            }
        }


        #region Private methods

        private void UnSelectItems()
        {
            (Content as ResultsViewModel)?.CollapseItems();
        }

        #endregion

        #region Commands

        public void OpenTile(string tileId)
        {
            // While logged out, the tile is only remembered for LoginViewModelOnLoggedIn. During a
            // partial scan the request is dropped.
            if (!IsLoggedIn)
            {
                // user must be logging in
                _tileIdToOpenAfterLogin = tileId;
                return;
            }

            if (_data.IsAnalysingPartial)
            {
                return;
            }

            // The tile is queued in any case. It opens now only when no analysis is running;
            // otherwise it is left in TileIdToOpenAfterScan for the dashboard.
            _currentDashboard.TileIdToOpenAfterScan = tileId;

            if (!_data.IsAnalysing)
            {
                _currentDashboard.OpenTile(tileId);
            }
        }

        public void RefreshResults(AnalysisInitiatingAction initiatingAction = AnalysisInitiatingAction.Refresh, Action<bool> actionAfterAnalysis = null)
        {
            // The callback is added before the busy check, so a refresh requested during an
            // analysis still gets called back when that analysis completes.
            ActionAfterAnalysis += actionAfterAnalysis;
            if (_data.IsAnalysing)
            {
                return;
            }

            if (IsLoggedIn)
            {
                Analyze(initiatingAction);
            }
        }

        /// <summary>
        /// A tile id makes this a partial scan that opens the tile afterwards; no tile id means a
        /// dashboard scan. When logged out, nothing is analysed, and the tile and scope wait for
        /// login, while the callback still accumulates.
        /// </summary>
        public void RunAnalysis(AnalysisDocumentScope documentScope, string tileId = null, Action<bool> actionAfterAnalysis = null)
        {
            ActionAfterAnalysis += actionAfterAnalysis;
            if (_data.IsAnalysing)
            {
                return;
            }

            if (IsLoggedIn)
            {
                if (tileId != null)
                {
                    // set the tile to open after analysis
                    _currentDashboard.TileIdToOpenAfterScan = tileId;
                    LastAnalysisWasDashboard = false;
                }
                else
                    LastAnalysisWasDashboard = true;

                Analyze(tileId != null ? AnalysisInitiatingAction.InitialScanPartial : AnalysisInitiatingAction.InitialScanDashboard, documentScope);
            }
            else
            {
                _tileIdToOpenAfterLogin = tileId;
                _analysisDocumentScopeToRunAfterLogin = documentScope;
            }
        }

        /// <summary>
        /// Unlike RunAnalysis, there is no busy check. The dashboard is shown, with its queued tile
        /// cleared, only after the awaited analysis finishes, and the context setup lets that
        /// continuation resume through the dispatcher.
        /// </summary>
        public async void RunAnalysisAndShowDashboard()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            if (IsLoggedIn)
            {
                LastAnalysisWasDashboard = true;
                await _data.Analyze(AnalysisInitiatingAction.InitialScanDashboard);
                ShowDashboard();
            }
        }

        #endregion

        #region Public may be better moved to data

        public bool IsAnalysing()
        {
            // False rather than an exception when no data object exists yet.
            return null != _data && _data.IsAnalysing;
        }

        public bool IsAnalysingPartial()
        {
            return null != _data && _data.IsAnalysingPartial;
        }

        /// <summary>
        /// A too-small selection is checked first, then a selection with multiple ranges. Either
        /// case shows a warning and returns false.
        /// </summary>
        public bool CanDoPartialScan()
        {
            var canDoScan = false;

            if (_document.IsLessThanParagraphSelected())
            {
                ShowWarningDialog(Resources.PartialScanNotEnoughTextSelected);
            }
            else if (_document.AreMultipleRangesSelected())
            {
                ShowWarningDialog(Resources.PartialScanMultipleRangesSelected);
            }
            else
            {
                canDoScan = true;
            }

            return canDoScan;
        }

        #endregion

        #region markup functionality


        public void MarkupButtonPressed(bool pressed, MarkupFeature feature)
        {
            // Records the button state, which RefreshMarkup, VisibilityChanged and the Content
            // setter consult. MarkUp alone does not change it.
            IsMarkupButtonPressed = pressed;
            MarkUp(pressed, feature);
        }

        public void MarkUp(bool markup, MarkupFeature feature)
        {
            MarkedUp = markup;
            PartialProofingEnabled = false;
            // The label is only a telemetry property; features other than the two named keep the
            // default label and get PartialProofingEnabled false.
            var proofingType = "Table of Authorities";

            CurrentMarkupFeature = feature;
            switch (feature)
            {
                case MarkupFeature.ActiveDrafting:
                    proofingType = "Used Not Defined";
                    PartialProofingEnabled = true;
                    break;
                case MarkupFeature.TableOfAuthorities:
                    proofingType = "Table of Authorities";
                    PartialProofingEnabled = false;
                    break;
            }

            // Runs synchronously on the dispatcher under a wait cursor, so the caller returns only
            // after the document markup has changed.
            _dispatcher.Invoke(() =>
            {
                using (new WaitCursor())
                {
                    var properties = new Dictionary<string, string>()
                    {
                        {
                            "Active Proofing Type", proofingType
                        }
                    };

                    if (markup)
                    {
                        AddinLogger.Instance.RecordEvent("Enable Active Proofing", properties);
                        ApplyMarkup(ApplyMarkupType.FullMarkup);

                        // The current page becomes the baseline that RefreshMarkup compares
                        // against to skip partial refreshes.
                        if (PartialProofingEnabled)
                        {
                            _markupPageRange = _data?.DocumentObject?.GetCurrentPageRange();
                        }
                    }
                    else
                    {
                        AddinLogger.Instance.RecordEvent("Disable Active Proofing", properties);
                        // Undoes only the given feature's markup and releases the stored page
                        // range so the COM object is not held.
                        _markupServices[feature].UndoMarkup();
                        if (_markupPageRange != null)
                        {
                            Marshal.ReleaseComObject(_markupPageRange);
                            _markupPageRange = null;
                        }
                    }
                }
            });
        }

        public void RefreshMarkup(bool fullRefresh = true)
        {
            // if markup button isn't pressed then don't do anything
            if (!IsMarkupButtonPressed)
            {
                return;
            }

            // A full refresh always redraws. A partial refresh is skipped while the caret stays on
            // the same page: if the current page range IsEqual the stored one, nothing happens;
            // after moving to another page, markup is redrawn and the new range is stored. When
            // partial proofing is off, the range stays null, so every call redraws.
            ApplyMarkupType applyMarkupType = fullRefresh ? ApplyMarkupType.FullRefresh : ApplyMarkupType.PartialRefresh;

            Range markupPageRange = null;
            if (PartialProofingEnabled && CurrentMarkupFeature == MarkupFeature.ActiveDrafting)
            {
                markupPageRange = _data?.DocumentObject?.GetCurrentPageRange();
            }

            if (fullRefresh || markupPageRange == null || _markupPageRange == null || !markupPageRange.IsEqual(_markupPageRange))
            {
                _dispatcher.Invoke(() =>
                {
                    using (new WaitCursor())
                    {
                        // Checked again because the button state can change between the first
                        // check and the moment the dispatcher runs this delegate.
                        if (IsMarkupButtonPressed)
                        {
                            ScreenUpdating.Stop(_document, () =>
                            {
                                ApplyMarkup(applyMarkupType);
                            }, false);
                            // The old COM range is released before being replaced, so only one
                            // page range is held at a time.
                            if (_markupPageRange != null)
                            {
                                Marshal.ReleaseComObject(_markupPageRange);
                            }
                            _markupPageRange = markupPageRange;
                        }
                    }
                });
            }
        }

        private void ApplyMarkup(ApplyMarkupType type)
        {
            // Gathers one source set per category from the current dashboard, limited to the
            // partial ranges when partial proofing is on, or to no range list when it is off.
            // FullRefresh first undoes existing markup. PartialRefresh hands the sets to
            // RefreshMarkup; FullMarkup and FullRefresh draw them with MarkUpSources.
            MarkupService markupService;
            if (_markupServices.TryGetValue(CurrentMarkupFeature, out markupService))
            {
                var sourceLists = new Dictionary<MarkupCategory, HashSet<SourceViewModel>>();
                var markupPageRanges = PartialProofingEnabled ? PartialMarkupRanges() : null;

                if (type == ApplyMarkupType.FullRefresh)
                {
                    markupService.UndoMarkup();
                }

                switch (CurrentMarkupFeature)
                {
                    case MarkupFeature.ActiveDrafting:
                        foreach (var category in ActiveDraftingCategories)
                        {
                            if (markupService.IsCategoryEnabled(category))
                            {
                                var categorySources = _currentDashboard.GetSourcesFromCategory(category, markupPageRanges);
                                // Each category is filtered before it is added, so it is compared
                                // only with categories added earlier in this loop; disabled
                                // categories are neither marked nor used for filtering.
                                RemoveOverlappingSources(ActiveDraftingCategories, category, sourceLists, categorySources);
                                sourceLists.Add(category, categorySources);
                            }
                        }
                        break;
                    case MarkupFeature.TableOfAuthorities:
                        sourceLists.Add(MarkupCategory.TableOfAuthorities, _currentDashboard.GetSourcesFromCategory(MarkupCategory.TableOfAuthorities, markupPageRanges));
                        break;
                }

                if (type == ApplyMarkupType.PartialRefresh)
                {
                    markupService.RefreshMarkup(sourceLists);
                }
                else
                {
                    markupService.MarkUpSources(sourceLists);
                }
            }
        }

        /// <summary>
        /// Removes sources which are covered by higher-precedence categories from the removal set for a given category.
        /// </summary>
        /// <param name="categories">List of all categories, sorted by increasing precedence.</param>
        /// <param name="removalSetCategory">The MarkupCategory which holds the set of sources from which we are removing the coverd ones.</param>
        /// <param name="sourceLists">All source lists that (may) have sources covering elements in removalSet.</param>
        /// <param name="removalSet">The source set from which we are removing covered elements.</param>
        private static void RemoveOverlappingSources(List<MarkupCategory> categories, MarkupCategory removalSetCategory, Dictionary<MarkupCategory, HashSet<SourceViewModel>> sourceLists, HashSet<SourceViewModel> removalSet)
        {
            // Each source's LazyRange is fetched once into a map, so the inner loop reuses it for
            // every comparison.
            var ranges = new Dictionary<SourceViewModel, LazyRange>();
            foreach (var source in removalSet)
            {
                ranges.Add(source, source.LazyRange);
            }

            // Iterates a snapshot because the loop removes sources from the set it reads.
            foreach (var source in removalSet.ToList())
            {
                var removeSource = false;
                foreach (var category in categories)
                {
                    HashSet<SourceViewModel> coverSources;
                    // Example: if a category with a lower enum value has already added a source
                    // for which Overlaps returns true against the current source, the current
                    // source is removed, and removeSource skips all remaining categories for it.
                    if (!removeSource && category < removalSetCategory && sourceLists.TryGetValue(category, out coverSources))
                    {
                        // this is a lower-precedence category and has sources, check if current source is overlapped
                        foreach (var cover in coverSources)
                        {
                            if (ranges[source].Overlaps(cover.LazyRange))
                            {
                                removalSet.Remove(source);
                                removeSource = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting a color also enables the category, so it is drawn on the next markup.
        /// </summary>
        public void SetActiveDraftingColor(MarkupCategory category, System.Drawing.Color color)
        {
            MarkupService markupService;
            if (_markupServices.TryGetValue(MarkupFeature.ActiveDrafting, out markupService))
            {
                markupService.SetCategoryColor(category, color);
                markupService.SetCategoryEnabled(category, true);
            }
        }

        public System.Drawing.Color GetActiveDraftingColor(MarkupCategory category)
        {
            MarkupService markupService;
            // Returns White when no active drafting service exists.
            return _markupServices.TryGetValue(MarkupFeature.ActiveDrafting, out markupService) ? markupService.GetCategoryColor(category) : System.Drawing.Color.White;
        }

        public void DisableMarkupCategory(MarkupCategory category)
        {
            MarkupService markupService;
            if (_markupServices.TryGetValue(MarkupFeature.ActiveDrafting, out markupService))
            {
                // A disabled category is also reset to White, the same value
                // GetActiveDraftingColor returns without a service.
                markupService.SetCategoryEnabled(category, false);
                markupService.SetCategoryColor(category, System.Drawing.Color.White);
            }
        }

        public bool IsCategoryEnabled(MarkupCategory category)
        {
            MarkupService markupService;
            return _markupServices.TryGetValue(MarkupFeature.ActiveDrafting, out markupService) && markupService.IsCategoryEnabled(category);
        }

        public HashSet<MarkupCategory> GetEnabledActiveDraftingCategories()
        {
            // Holds the enabled active drafting categories; it stays empty without an active
            // drafting service.
            var enabledCategories = new HashSet<MarkupCategory>();
            MarkupService markupService;
            if (_markupServices.TryGetValue(MarkupFeature.ActiveDrafting, out markupService))
            {
                foreach (var category in ActiveDraftingCategories)
                {
                    if (markupService.IsCategoryEnabled(category))
                    {
                        enabledCategories.Add(category);
                    }
                }
            }

            return enabledCategories;
        }

        /// <summary>
        /// Builds the ranges that partial markup covers: a page range around the selection, one
        /// joined range for that page's footnotes, and single endnote ranges when endnotes are
        /// flagged. The list is empty when there is no selection, the story type cannot be read, or
        /// the story is none of the three handled ones.
        /// </summary>
        private List<Range> PartialMarkupRanges()
        {
            var ranges = new List<Range>();
            var selectionRange = _data?.DocumentObject?.Application?.Selection?.Range;
            var pageRange = default(Range);
            if (selectionRange != null)
            {
                var currentStoryTypeIsFootnote = false;
                if (selectionRange.StoryTypeSafe().HasValue)
                {
                    if (selectionRange.StoryType == WdStoryType.wdFootnotesStory)
                    {
                        // In the footnotes story, the page is rebuilt around the first selected
                        // footnote's reference mark in the main text, widened one page each way.
                        if (selectionRange.Footnotes.Count > 0)
                        {
                            pageRange = selectionRange.Footnotes[1].Reference.Duplicate;
                            // set pageRange to the page surrounding Footnote
                            // get next page
                            pageRange.ExpandRangeByAPage(false);
                            // get prev page
                            pageRange.ExpandRangeByAPage(true);

                            // Endnotes are flagged when the widened range contains any or reaches
                            // the end of the main text story.
                            currentStoryTypeIsFootnote = pageRange.Endnotes.Count > 0 ||
                                                         pageRange.End ==
                                                         selectionRange.Document.StoryRanges[
                                                             WdStoryType.wdMainTextStory].End;
                        }
                    }
                    else if (selectionRange.StoryType == WdStoryType.wdEndnotesStory)
                    {
                        // if the current page is entirely endnotes, (we've entered a story type we can't find the story type of)
                        pageRange = selectionRange.Sections.First.Range;
                        // In the endnotes story, the range starts collapsed at the end of the
                        // first section in the selection and is widened by a page. Endnotes are
                        // always flagged in this case.
                        pageRange.Collapse(WdCollapseDirection.wdCollapseEnd);

                        // set pageRange to the page surrounding Footnote
                        // get prev page
                        pageRange.ExpandRangeByAPage(false);

                        currentStoryTypeIsFootnote = true;
                    }

                    // try to use some multi-page aware trick or assume fragment contains only results and no other special stories
                    else if (selectionRange.StoryType == WdStoryType.wdMainTextStory)
                    {
                        // In the main text story, the current page is widened by up to 10
                        // paragraphs on each side to catch nearby notes.
                        pageRange = _data?.DocumentObject?.GetCurrentPageRange();

                        // try to expand pageRange to include relevant footnote text
                        if (pageRange != null)
                        {
                            // expand by 10 paragraphs at the start and at the end
                            pageRange.MoveStart(WdUnits.wdParagraph, -10);
                            pageRange.MoveEnd(WdUnits.wdParagraph, 10);

                            currentStoryTypeIsFootnote = pageRange.Endnotes.Count > 0 || pageRange.End == selectionRange.Document.StoryRanges[WdStoryType.wdMainTextStory].End;
                        }
                    }
                }

                if (pageRange != null)
                {
                    ranges.Add(pageRange);
                    var footnotes = pageRange.Footnotes;
                    var footnoteCount = footnotes.Count;
                    if (footnoteCount > 0)
                    {
                        // joining footnotes as a page range is often faster than individual ones
                        var footnoteRange = footnotes[1].Range.Duplicate;
                        if (footnoteCount > 1)
                        {
                            footnoteRange.End = footnotes[footnoteCount].Range.End;
                        }
                        ranges.Add(footnoteRange);
                    }

                    // consider endnotes if the collapsed ranged spans them, or if part of an endnotes story does
                    // (otherwise, we don't need to consider endnotes at all since they are a document-exclusive story)
                    if (currentStoryTypeIsFootnote)
                    {
                        // Each endnote of every section the page range touches is added as its own
                        // range.
                        foreach (Section section in pageRange.Sections)
                        {
                            foreach (Endnote endnote in section.Range.Endnotes)
                            {
                                ranges.Add(endnote.Range);
                            }
                        }
                    }
                }
            }
            return ranges;
        }

        #endregion

        #region Events

        public event RoutedEventHandler SettingsClicked;

        /// <summary>
        /// Acts only when something is subscribed. The subscriber runs first, and the default
        /// settings dialog opens only if it left Handled false. With no subscribers, nothing
        /// happens.
        /// </summary>
        public void OnSettingsClicked(RoutedEventArgs e)
        {
            var handler = SettingsClicked;

            if (handler != null)
            {
                handler(this, e);

                if (!e.Handled)
                {
                    OpenSettings();
                }
            }
        }

        public event RoutedEventHandler HelpClicked;

        /// <summary>
        /// Same pattern as OnSettingsClicked: with no subscribers, the help is not opened.
        /// </summary>
        public void OnHelpClicked(RoutedEventArgs e, string helpUrl = null)
        {
            var handler = HelpClicked;

            if (handler != null)
            {
                handler(this, e);

                if (!e.Handled)
                {
                    OpenHelp(helpUrl);
                }
            }
        }

        #endregion

        #region Dispose pattern

        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (_disposed)
            {
                return;
            }

            Logger.Debug(string.Format("Dispose({0})", disposing));
            if (disposing)
            {
                // unregister some important events

                if (_data != null)
                {
                    // see if we need to run analysis complete
                    if (ActionAfterAnalysis != null)
                    {
                        RunAnalysisCompleteAction(false);
                    }

                    WeakEventManager<IData, NewResponseEventArgs>.RemoveHandler(_data, "NewResponse", DataOnNewResponse);
                    WeakEventManager<IData, AnalysisCompleteEventArgs>.RemoveHandler(_data, "AnalysisComplete",
                        OnAnalysisComplete);
                }

                if (_loginForm != null)
                {
                    WeakEventManager<LoginFormViewModel, LoggedInEventArgs>.RemoveHandler(_loginForm, "LoggedIn",
                        LoginViewModelOnLoggedIn);
                }

                // Both cached dashboards are disposed, not only the current one; the timer is
                // stopped before disposal so no Elapsed callback queues a new analysis.
                _tileDashboard?.Dispose();
                _treeDashboard?.Dispose();

                _updateResultsTimer.Stop();
                _updateResultsTimer.Dispose();

                _liveLink.Stop(false);
            }

            _disposed = true;
            
            // The base dispose runs whether or not managed cleanup happened.
            base.Dispose(disposing);
        }

        #endregion
    }
}
