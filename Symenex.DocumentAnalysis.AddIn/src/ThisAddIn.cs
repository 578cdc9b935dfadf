/*
 * Runs the Word add-in's behaviour on top of the generated host class. Startup (guarded by
 * _startupRan) enables logging first, starts product-key validation in the background, hooks Word
 * application events and subscribes to the coordinator client. Each document gets at most one
 * custom task pane, registered in _taskPanes, and one live-link service in _liveLinkServices;
 * CleanTaskPane removes and disposes both together. Ribbon commands resolve ActiveDocument and
 * CurrentTaskPane, create a pane with AddTaskPane when none exists, then run or refresh analysis.
 * Word events prune orphaned panes and hide panes of other windows. GetApi and GetApiAsync let
 * another add-in host this code by applying settings, validating the key and then running startup
 * directly.
 */
namespace Symenex.DocumentAnalysis.AddIn
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using AnalysisClient;
    using AnalysisClient.Authorization;
    using AnalysisClient.Word.Extensions;
    using AnalysisClient.Word.WordUtilities;
    using Coordinator.Client;
    using Coordinator.Client.CoordinatorService;
    using log4net;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Word;
    using Microsoft.Office.Tools;
    using Symenex.Licensing;
    using Symenex.Telemetry;
    using UI;
    using UI.Controls;
    using UI.Dialogs;
    using UI.Helpers;
    using UI.LiveLink;
    using UI.Loggers;
    using UI.Repositories;
    using UI.Services;
    using UI.ViewModels;
    using UI.ViewModels.Settings;
    using UI.ViewModels.TileDashboard;
    using UI.Views;
    using UI.WordUtilities;
    using Application = Microsoft.Office.Interop.Word.Application;
    using CoordinatorService = Coordinator.Client.CoordinatorService;
    using SymenexContext = UI.Loggers.IExtendedLogger;
    using Task = System.Threading.Tasks.Task;
    using Window = Microsoft.Office.Interop.Word.Window;

    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// Entries are created lazily by GetLiveLinkService and are removed and disposed either by
        /// CleanTaskPane or at shutdown. The generated constructor also assigns this field and
        /// _taskPanes before startup.
        /// </summary>
        private Dictionary<Document, ILiveLinkService> _liveLinkServices = new Dictionary<Document, ILiveLinkService>();
        /// <summary>
        /// Looked up both by document and by pane, so the code below can go from a Word document to
        /// its pane and back.
        /// </summary>
        internal TaskPaneStorage _taskPanes = new TaskPaneStorage();

        /// <summary>
        /// The first read builds the configuration from the saved settings and stores it in
        /// ConfigurationProvider. Every later read returns that same shared instance, so overrides
        /// written by ApplyApiSettings stay in effect for the rest of the session.
        /// </summary>
        internal IConfiguration Configuration
        {
            get
            {
                if (ConfigurationProvider.Configuration == null)
                {
                    ConfigurationProvider.SetConfiguration(new AddInConfiguration(Properties.Settings.Default));
                }
                return ConfigurationProvider.Configuration;
            }
        }

        /// <summary>
        /// Only the active document's pane is consulted. The value is false when there is no active
        /// document, no pane or no view model.
        /// </summary>
        public bool ActiveProofingEnabled => CurrentTaskPaneViewModel()?.IsMarkupButtonPressed == true;
        /// <summary>
        /// Reports true while validation has not finished (null) and false only after a completed
        /// check has failed, so commands stay enabled during the background check.
        /// </summary>
        public bool ProductKeyValidated => (!_productKeyValid.HasValue) || _productKeyValid.Value;
        /// <summary>
        /// Width before DPI scaling. AddTaskPane raises it to CustomTaskPaneWidth2013 for Word
        /// version 15 or later, and the raised value then stays for every later pane.
        /// </summary>
        private int _customTaskPaneWidth = 504;
        private object missing = Type.Missing;
        /// <summary>
        /// Remains null until startup creates it. AddTaskPane treats a null client as "no
        /// multi-document support".
        /// </summary>
        CoordinatorClient _coordinatorClient;
        /// <summary>
        /// Assigned by CreateRibbonExtensibilityObject. InvalidateRibbon does nothing while this
        /// field is null.
        /// </summary>
        private RibbonXml _ribbonXml;
        private SymenexContext _logger;
        /// <summary>
        /// Written by ValidateProductKey, which can run on a thread-pool thread when it is started
        /// from ValidateProductKeyAsync.
        /// </summary>
        private bool? _productKeyValid;
        /// <summary>
        /// Set only by GetApiInternal when this code is hosted by another add-in. Help and settings
        /// clicks are forwarded to it and are dropped while it is null.
        /// </summary>
        private RibbonXml _symenexApi;
        /// <summary>
        /// Startup can be reached three ways: from this add-in's Startup event, from a host
        /// add-in's Startup event, and from the direct call in GetApiInternal. This flag lets only
        /// the first of these do the work.
        /// </summary>
        private bool _startupRan;

        /// <summary>
        /// Used only as a telemetry context value. A product not listed in the switch yields an
        /// empty string.
        /// </summary>
        private string ProductTypeString
        {
            get
            {
                var result = string.Empty;
                switch (Configuration.Product)
                {
                    case SymenexProduct.ContractCompanion:
                        result = "Contract Companion";
                        break;
                    case SymenexProduct.LitigationCompanion:
                        result = "Litigation Companion";
                        break;
                    case SymenexProduct.DocXtoolsLifeSciences:
                        result = "DocXtools for Life Sciences";
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Uses the pane content itself when it is a dashboard. When the content is a
        /// ResultsViewModel, the dashboard it holds is used instead. In every other case, including
        /// when there is no pane, the result is null.
        /// </summary>
        public DashboardViewModelBase ActiveDashboard
        {
            get
            {
                DashboardViewModelBase result = null;
                var taskPaneVm = CurrentTaskPaneViewModel();
                if (taskPaneVm != null)
                {
                    result = taskPaneVm.Content as DashboardViewModelBase;
                    if (result == null && taskPaneVm.Content is ResultsViewModel resultsViewModel)
                    {
                        result = resultsViewModel.Dashboard;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Read once, when a pane is created, so later configuration changes do not rename existing
        /// panes.
        /// </summary>
        private string CustomTaskPaneTitle => Configuration.EnableWhiteLabel ? Configuration.WhiteLabelTitleText : Configuration.ProductName;

        /// <summary>
        /// Null means Word refused the read. Callers compare with == false and == true, so a null
        /// value makes both HideInactiveTaskPanes and the orphan test in RemoveOrphanedTaskPanes
        /// skip their work.
        /// </summary>
        private bool? ShowWindowsInTaskbar
        {
            get
            {
                try
                {
                    return Application.ShowWindowsInTaskbar;
                }
                catch (Exception ex)
                {
                    // Errors raised while a Find/Replace dialog or a rich-text edit control is
                    // active are expected and are not logged; any other error is logged. Every
                    // failure returns null.
                    if (ex.HResult != FindOrReplaceDialogErrorCode && !ex.Message.Contains("rich text edit control") && ex.HResult != CannotChangeFunctionOfKeyErrorCode)
                    {
                        _logger?.RecordException(ex);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Checking Documents.Count first avoids reading ActiveDocument when nothing is open. Null
        /// is returned when Application is unset, no document is open, or the read throws.
        /// </summary>
        private Document ActiveDocument
        {
            get
            {
                Document result = null;
                try
                {
                    if (Application != null && Application.Documents.Count > 0)
                    {
                        result = Application.ActiveDocument;
                    }
                }
                catch (Exception ex)
                {
                    // A "no document open" error is dropped silently; any other error is logged.
                    // In both cases the result stays null.
                    if (ex.HResult != NoDocumentIsOpenErrorCode)
                    {
                        result = null;
                        _logger?.RecordException(ex);
                    }
                }
                return result;
            }
        }

        // Word's COM errors (HRESULT 0x800A0000 + Word error number) and E_FAIL, as the handlers below expect them.
        private const int FindOrReplaceDialogErrorCode = -2147467259;
        private const int CannotChangeFunctionOfKeyErrorCode = -2146823683;
        /// <summary>
        /// Raised when a Word object behind a cached reference has gone away. The selection handler
        /// ignores it, and RemoveOrphanedTaskPanes treats it as a reason to clean up the pane.
        /// </summary>
        private const int ObjectHasBeenDeletedErrorCode = -2146822463;
        private const int NoDocumentIsOpenErrorCode = -2146824040;
        /// <summary>
        /// Applied from Word version 15 upward; see AddTaskPane.
        /// </summary>
        private const int CustomTaskPaneWidth2013 = 560;

        /// <summary>
        /// Attached once during startup and undone by DetachApplicationEvents at shutdown. The two
        /// lists must stay in step, or handlers will keep firing after shutdown.
        /// </summary>
        private void AttachApplicationEvents()
        {
            Application.WindowSelectionChange += Application_WindowSelectionChange;
            Application.DocumentChange += Application_DocumentChange;
            Application.DocumentOpen += Application_DocumentOpen;
            Application.DocumentBeforeClose += Application_DocumentBeforeClose;
            Application.DocumentBeforeSave += Application_BeforeSave;
        }

        private void DetachApplicationEvents()
        {
            Application.WindowSelectionChange -= Application_WindowSelectionChange;
            Application.DocumentChange -= Application_DocumentChange;
            Application.DocumentOpen -= Application_DocumentOpen;
            Application.DocumentBeforeClose -= Application_DocumentBeforeClose;
            Application.DocumentBeforeSave -= Application_BeforeSave;
        }

        /// <summary>
        /// One live-link service per document, made on first use and removed when its pane is cleaned.
        /// </summary>
        private ILiveLinkService GetLiveLinkService(Document document)
        {
            // Creates the service on the first request for a document and returns the same
            // instance on every later call until CleanTaskPane or shutdown removes it.
            if (!_liveLinkServices.TryGetValue(document, out var service))
            {
                service = new LiveLinkService(document);
                _liveLinkServices.Add(document, service);
            }
            return service;
        }

        /// <summary>
        /// Order matters: the crash marker is checked before anything else can fail, and logging is
        /// enabled before any step that uses _logger. Each timed step records its elapsed
        /// milliseconds for the timing log in the finally block.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            if (_startupRan)
            {
                return;
            }
            _startupRan = true;
            Dictionary<string, double> timeDictionary = new Dictionary<string, double>();
            try
            {
                var sw = new Stopwatch();
                sw.Start();
                // previousStart is the negation of the call's result and leads to
                // CrashLogger.LogError below. ThisAddIn_Shutdown removes the marker in its finally
                // block, so a marker that is already present comes from a session that never
                // reached that point.
                var previousStart = !CrashLogger.CreateStartedMarkerIfNotExists(Configuration.Product);
                timeDictionary.Add("StartupCreateStartedMarkerTime, ms", sw.ElapsedMilliseconds);

                sw.Restart();
                // The lines that follow use _logger without a null check, so this call must stay
                // first among the steps that log.
                EnableLogging();
                _logger.RecordTrace("Startup: Logging enabled");
                _logger.RecordEvent("Startup");
                timeDictionary.Add("StartupEnableTelemetryTime, ms", sw.ElapsedMilliseconds);

                sw.Restart();
                // The returned Task is discarded. The result reaches _productKeyValid later, and
                // until then ProductKeyValidated reports true.
                if (!_productKeyValid.HasValue)
                {
                    var unawaited = ValidateProductKeyAsync(); // ignore the result => fire and forget!
                    timeDictionary.Add("StartupInitiateProductKeyValidationTime, ms", sw.ElapsedMilliseconds);
                }

                if (previousStart)
                {
                    sw.Restart();
                    CrashLogger.LogError(_logger);
                    timeDictionary.Add("StartupCrashLoggingTime, ms", sw.ElapsedMilliseconds);
                }

                sw.Restart();
                SetCulture();
                timeDictionary.Add("StartupSetCultureTime, ms", sw.ElapsedMilliseconds);

                sw.Restart();
                AttachApplicationEvents();
                timeDictionary.Add("StartupAttachApplicationEventsTime, ms", sw.ElapsedMilliseconds);

                // The second subscription is attempted only when the first succeeded and the
                // product is one of the two listed. The handler is attached only if every
                // attempted subscription succeeded. For any other product, a single successful
                // subscription is enough to attach it.
                _coordinatorClient = new CoordinatorClient();
                bool subscribed = _coordinatorClient.Subscribe(CoordinatorService.Application.Word, CoordinatorService.Operation.OperatingSystemDocumentCount);
                if (subscribed)
                {
                    if (Configuration.Product == SymenexProduct.ContractCompanion || Configuration.Product == SymenexProduct.LitigationCompanion)
                    {
                        subscribed = _coordinatorClient.Subscribe(CoordinatorService.Application.Word, CoordinatorService.Operation.AppraiseAnalysisXml);
                    }
                }

                if (subscribed)
                {
                    _coordinatorClient.CoordinatorCommunicate += CoordinatorClientOnCoordinatorCommunicate;
                }

                // One undo-prefix resource is used for the life-sciences product value and the
                // other for every other product.
                CustomUndoRecord.SetPrefix(Configuration.Product == SymenexProduct.DocXtoolsLifeSciences ? Properties.Resources.CustomUndoPrefixWC: Properties.Resources.CustomUndoPrefixCC);

                _logger.RecordTrace("Startup complete");
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
            finally
            {
                // The total is the sum of the recorded steps, not wall-clock time, and the
                // coordinator setup is not timed. If a step throws, only the steps already
                // recorded are summed. For example, steps of 5, 40 and 2 ms log a total of 47.
                if (timeDictionary.Any())
                {
                    timeDictionary.Add("StartupTotalTime, ms", timeDictionary.Sum(s => s.Value));
                    _logger?.LogTime(timeDictionary, $"{nameof(ThisAddIn_Startup)} timings");
                }
            }
        }

        /// <summary>
        /// Answers coordinator requests by changing coordinatorData.Data in place. Data[0] names
        /// the request, and answers are written to or appended after it.
        /// </summary>
        private void CoordinatorClientOnCoordinatorCommunicate(object sender, CoordinatorData coordinatorData)
        {
            var targetOperation = coordinatorData.TargetOperation;
            if (targetOperation == CoordinatorService.Operation.OperatingSystemDocumentCount)
            {
                // Data[1] is padded with "0" when it is missing, then increased by this process's
                // pane count. For example, ["TaskPaneOpenCount","2"] with 3 panes becomes "5". A
                // non-numeric count is left unchanged, and any exception here is swallowed.
                if (string.Compare(coordinatorData.Data[0], "TaskPaneOpenCount", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        if (coordinatorData.Data.Count == 1)
                        {
                            coordinatorData.Data.Add(0.ToString());
                        }
                        if (coordinatorData.Data[1] != null && int.TryParse(coordinatorData.Data[1], out var documentCount))
                        {
                            if (_taskPanes != null && _taskPanes.CustomTaskPaneCount > 0)
                            {
                                coordinatorData.Data[1] = (documentCount + _taskPanes.CustomTaskPaneCount).ToString();
                            }
                        }
                    }
                    catch
                    {
                        // intentional
                    }
                }
            }
            else if (coordinatorData.TargetApplication == CoordinatorService.Application.Word)
            {
                // AppraiseAnalysisXml requests are handled only when they are addressed to Word.
                targetOperation = coordinatorData.TargetOperation;
                if (targetOperation == CoordinatorService.Operation.AppraiseAnalysisXml)
                {
                    // Appends the adjusted name of every open document after Data[0]. If
                    // enumeration throws partway through, the names appended so far remain.
                    if (string.Compare(coordinatorData.Data[0], "DocumentName", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        //Get a list of document names
                        try
                        {
                            foreach (Document document in Application.Documents)
                            {
                                coordinatorData.Data.Add(DocumentNameProcessing.GetDocumentNameAdjusted(document));
                            }
                        }
                        catch
                        {
                            // intentional
                        }
                    }
                    else if (string.Compare(coordinatorData.Data[0], "DocumentXml", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A request that already holds more than the request name is left
                        // untouched and returned as is.
                        if (coordinatorData.Data.Count > 1)
                        {
                            //pass-through
                            return;
                        }

                        //Get the document xml for coordinator.TargetId
                        foreach (Document document in Application.Documents)
                        {
                            // The match is an exact, case-sensitive ordinal comparison of TargetId
                            // with the adjusted name. The first match appends either the XML or
                            // the formatted corrupted-document message and returns. With no match,
                            // Data is left unchanged.
                            var name = DocumentNameProcessing.GetDocumentNameAdjusted(document);
                            if (string.CompareOrdinal(coordinatorData.TargetId, name) == 0)
                            {
                                //found
                                try
                                {
                                    coordinatorData.Data.Add(document.TryGetXml());
                                }
                                catch (Exception)
                                {
                                    coordinatorData.Data.Add(string.Format(Properties.Resources.CoordinatorMessageDocumentCorrupted, name));
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the current thread's culture and UI culture into the process-wide defaults, so
        /// threads started later, such as those from Task.Run, format text the same way. Each
        /// setting falls back to the installed UI culture on its own.
        /// </summary>
        private void SetCulture()
        {
            try
            {
                // match the culture to Word's language
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
            }
            catch
            {
                // Revert to installed culture
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InstalledUICulture;
            }

            try
            {
                // match the culture to Word's language
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;
            }
            catch
            {
                // Revert to installed culture
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InstalledUICulture;
            }
        }

        /// <summary>
        /// Shutdown runs in this order: detach events, stop and dispose live links, remove the
        /// session token if no panes remain, close the coordinator, and always remove the started
        /// marker. After that the log is flushed, the dispatcher is shut down, and a garbage
        /// collection is optionally forced.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            try
            {
                _logger.RecordTrace("Begin shutdown");

                DetachApplicationEvents();

                // Iterates over a snapshot taken with ToList because the loop removes entries from
                // the same dictionary.
                foreach (var server in _liveLinkServices.ToList())
                {
                    server.Value.Stop(false);
                    server.Value.Dispose();
                    _liveLinkServices.Remove(server.Key);
                }

                // The session token is removed only when no task pane is still registered.
                if (_taskPanes.TaskPanes.Count == 0)
                {
                    var tokenManager = new LocalTokenManagement(Configuration.StorageDirectory);
                    tokenManager.RemoveApplicationSessionToken();
                }

                // Unsubscribing and closing happen only while the client is online, but the client
                // is disposed and cleared in every case.
                if (_coordinatorClient != null && _coordinatorClient.OnLine)
                {
                    _coordinatorClient.CoordinatorCommunicate -= CoordinatorClientOnCoordinatorCommunicate;
                    _coordinatorClient.UnsubscribeAll();
                    _coordinatorClient.CloseCommunication();
                }
                _coordinatorClient?.Dispose();
                _coordinatorClient = null;
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
            finally
            {
                // Placed in finally so the marker is removed even when cleanup throws. A marker
                // left behind is what the next startup reports to CrashLogger.
                CrashLogger.RemoveStartedMarker();
            }

            _logger?.RecordTrace("Shutdown - flushing logger buffer");
            _logger?.FlushBuffer();

            Dispatcher.CurrentDispatcher.InvokeShutdown();
            //After InvokeShutdown, the current thread does no longer execute any components of the Dispatcher and continues to run when it returns from InvokeShutdown.
            if (bool.TryParse(Properties.Settings.Default.Addin_Shutdown_GC, out var gc))
            {
                if (gc)
                {
                    _logger?.LogTime("Shutdown: before GC", 8);
                    GC.Collect();
                    GC.Collect();
                    _logger?.LogTime("Shutdown: after GC", 8);
                }
            }
        }

        /// <summary>
        /// Selections made by the add-in's own code are ignored. Otherwise markup may be refreshed,
        /// panes are pruned and hidden, and a highlight applied from code is removed unless the
        /// document is split.
        /// </summary>
        private void Application_WindowSelectionChange(Selection sel)
        {
            try
            {
                if (DocumentExtensions.IsSelectingFromCode)
                {
                    return;
                }

                var doc = sel.Document;
                
                if (_taskPanes.ContainsDocument(doc))
                {
                    var taskPaneViewModel = _taskPanes[doc].GetViewModel();
                    // Refreshing happens only while markup is switched on and partial proofing is
                    // enabled for this pane.
                    if (taskPaneViewModel.IsMarkupButtonPressed && taskPaneViewModel.PartialProofingEnabled)
                    {
                        var liveLinkServer = GetLiveLinkService(doc);
                        // Refreshing is skipped while the live link has pending changes or an
                        // analysis is running, so a selection change does not start a refresh that
                        // overlaps them.
                        if (liveLinkServer != null && !liveLinkServer.HavePendingChanges && !taskPaneViewModel.IsAnalysing())
                        {
                            taskPaneViewModel.RefreshMarkup();
                        }
                    }
                }

                // Orphans are removed first so that HideInactiveTaskPanes only walks panes that
                // still belong to a document.
                RemoveOrphanedTaskPanes();
                HideInactiveTaskPanes();

                if (!sel.Document.IsSplitted() && sel.Document.IsHighlightedFromCode())
                {
                    sel.Document.RemoveHighlight();
                }
            }
            catch (Exception ex)
            {
                // The Find/Replace, rich-text and key-function errors are ignored, and so is a
                // deleted-object error. Only other errors are logged.
                if (ex.HResult != FindOrReplaceDialogErrorCode && !ex.Message.Contains("rich text edit control") && ex.HResult != CannotChangeFunctionOfKeyErrorCode)
                {
                    // Ignore HResult = -2147467259 or exception with message Selection.Find feature cannot be called by this application while a Find or Replace dialog box  is active
                    // Ignore Message = The selection cannot be changed by API calls because a function of the key "61440,55" is not available in rich text editing mode.
                    if (ex.HResult != ObjectHasBeenDeletedErrorCode)
                    {
                        _logger?.RecordException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs whenever the active document changes, so the panes and ribbon state follow the new
        /// document.
        /// </summary>
        private void Application_DocumentChange()
        {
            try
            {
                RemoveOrphanedTaskPanes();
                HideInactiveTaskPanes();
                InvalidateRibbon();
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// Only prunes panes and refreshes the ribbon; the newly opened document gets no pane until
        /// a command creates one.
        /// </summary>
        private void Application_DocumentOpen(Document doc)
        {
            try
            {
                //Remove task panes that do not have an associated document - e.g. after Analyze Multiple Documents command is run and the document switching is undone.
                RemoveOrphanedTaskPanes();
                InvalidateRibbon();
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// Markup is switched off before the pane is cleaned. The pane's disposal in CleanTaskPane
        /// also removes and disposes the document's live-link service.
        /// </summary>
        private void Application_DocumentBeforeClose(Document doc, ref bool cancel)
        {
            try
            {
                //In case closing doc was opened by live, stop active drafting for this doc
                var taskPaneVm = CurrentTaskPaneViewModel(doc);
                // Markup is not switched off here for the product excluded in this condition.
                if (taskPaneVm != null && ActiveProofingEnabled && Configuration.Product != SymenexProduct.LitigationCompanion)
                {
                    taskPaneVm.MarkupButtonPressed(false, taskPaneVm.CurrentMarkupFeature);
                }
                InvalidateRibbon();

                doc.RemoveScreenSplit();
                CleanTaskPane(doc);
                InvalidateRibbon();
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// For Save As, or for a save of a document with unsaved changes, markup is applied with
        /// false before Word writes the file.
        /// </summary>
        private void Application_BeforeSave(Document document, ref bool saveAsUi, ref bool cancel)
        {
            // For example, pressing Save on an unchanged document skips this block, while Save on
            // an edited document or any Save As enters it.
            if (saveAsUi || !document.Saved) // Ignores 'Save' but not 'SaveAs'
            {
                var taskPaneVm = CurrentTaskPaneViewModel(document);
                // Only perform markup for contract document not constructed by the Litigation product
                if (taskPaneVm != null && ActiveProofingEnabled && Configuration.Product != SymenexProduct.LitigationCompanion)
                {
                    taskPaneVm.MarkUp(false, taskPaneVm.CurrentMarkupFeature);
                }
            }
        }

        /// <summary>
        /// Turns markup off before printing when the document has a pane and active proofing is on.
        /// The ribbon is then invalidated so its toggle state follows.
        /// </summary>
        private void Application_BeforePrint(Document document, ref bool cancel)
        {
            if (_taskPanes.ContainsDocument(document) && ActiveProofingEnabled)
            {
                var taskPaneVm = CurrentTaskPaneViewModel();
                taskPaneVm?.MarkupButtonPressed(false, taskPaneVm.CurrentMarkupFeature);
                InvalidateRibbon();
            }
        }

        /// <summary>
        /// Word's default double-click action is cancelled only when active drafting is on and the
        /// dashboard opened an item from the selection. In that case the pane is also made visible.
        /// </summary>
        private void Application_DoubleClick(Selection selection, ref bool cancel)
        {
            var document = selection.Document;
            var taskPane = CurrentTaskPane(document);
            var tpViewModel = CurrentTaskPaneViewModel(document);

            if (taskPane != null && tpViewModel != null)
            {
                var dashboardViewModel = tpViewModel.CurrentDashboard;

                if (tpViewModel.IsMarkupButtonPressed && tpViewModel.CurrentMarkupFeature == MarkupFeature.ActiveDrafting
                    && dashboardViewModel.TryOpenItemFromSelection(selection))
                {
                    cancel = true;
                    taskPane.Visible = true;
                }
            }
        }

        /// <summary>
        /// A null argument means the active document. Null is returned when there is no document or
        /// no pane registered for it.
        /// </summary>
        public CustomTaskPane CurrentTaskPane(Document document = null)
        {
            CustomTaskPane result = null;
            if (document == null)
            {
                document = ActiveDocument;
            }

            if (document != null && _taskPanes.ContainsDocument(document))
            {
                result = _taskPanes[document];
            }
            return result;
        }

        /// <summary>
        /// Returns null when CurrentTaskPane finds no pane; otherwise returns the view model held
        /// by that pane.
        /// </summary>
        public TaskPaneViewModel CurrentTaskPaneViewModel(Document document = null)
        {
            var currentTaskPane = CurrentTaskPane(document);
            if (currentTaskPane == null)
            {
                return null;
            }

            return currentTaskPane.GetViewModel();
        }

        /// <summary>
        /// Creates the pane on the document's active window, registers it in _taskPanes and sizes
        /// it. The caller decides whether the pane is visible and what analysis runs.
        /// </summary>
        private CustomTaskPane AddTaskPane(Document document)
        {
            // The raised width is stored in the field, so it also applies to every pane created
            // afterwards in this session.
            if (document.GetWordVersion() >= 15)
            {
                _customTaskPaneWidth = CustomTaskPaneWidth2013;
            }

            // The control receives a factory delegate rather than a ready view model. The view
            // model is built with this document's live-link service and wired to forward help and
            // settings clicks.
            var taskPaneControl = new FormsHostControl(() =>
            {
                var assistant = new UserAssistantOnline(Configuration);

                var authorizationService = new AuthorizationService(Configuration);

                // Multi-document support requires a coordinator client and no configuration flag
                // disabling it.
                var isMultiDocument = _coordinatorClient != null && !Configuration.DisableMultipleDocuments;

                var taskPaneVm = new TaskPaneViewModel(document, assistant, authorizationService, GetLiveLinkService(document), isMultiDocument);
                taskPaneVm.HelpClicked += TaskPaneOnHelpClicked;
                taskPaneVm.SettingsClicked += TaskPaneOnSettingsClicked;
                return taskPaneVm;
            });

            // The pane is tied to the window that is active now. RemoveOrphanedTaskPanes later
            // compares this window with the document's windows.
            var taskpane = CustomTaskPanes.Add(taskPaneControl, CustomTaskPaneTitle, document.ActiveWindow);

            taskpane.VisibleChanged += CustomTaskPaneOnVisibleChanged;

            // Registration must come before SetTaskPaneWidthByDoc, which looks the pane up by
            // document.
            _taskPanes.Add(document, taskpane);

            SetTaskPaneWidthByDoc(document);

            return taskpane;
        }

        /// <summary>
        /// Sticky settings are reloaded only when the pane was hidden. The pane is then shown and a
        /// full analysis runs.
        /// </summary>
        private void ShowTaskPaneAndRunAnalysis(Document document)
        {
            if (_taskPanes.ContainsDocument(document))
            {
                var taskpane = _taskPanes[document];
                if (!taskpane.Visible)
                {
                    taskpane.ReloadStickySettings();
                }
                taskpane.Visible = true;
                taskpane.RunAnalysis();
            }
        }

        private void TaskPaneOnHelpClicked(object sender, RoutedEventArgs e) => _symenexApi?.OnHelpClicked(e);

        private void TaskPaneOnSettingsClicked(object sender, RoutedEventArgs e) => _symenexApi?.OnSettingsClicked(e);

        /// <summary>
        /// Sets the width on the pane control's own thread, queuing the call with BeginInvoke when
        /// the caller is on a different thread.
        /// </summary>
        private void SetTaskPaneWidthByDoc(Document doc)
        {
            if (doc != null)
            {
                var taskpane = _taskPanes[doc];
                if (taskpane != null)
                {
                    if (taskpane.Control.InvokeRequired)
                    {
                        taskpane.Control.BeginInvoke((Action)(() => { this.SetTaskPaneWidth(taskpane); }));
                    }
                    else
                    {
                        this.SetTaskPaneWidth(taskpane);
                    }
                }
            }
        }

        void SetTaskPaneWidth(CustomTaskPane taskPane)
        {
            // The stored width is scaled for the screen DPI by ScreenSettingsHelper before it is
            // applied.
            taskPane.Width = ScreenSettingsHelper.GetDpiDependentSize(_customTaskPaneWidth);
        }

        /// <summary>
        /// Passes every show/hide of a pane on to its view model; panes without a view model are
        /// ignored.
        /// </summary>
        private void CustomTaskPaneOnVisibleChanged(object sender, EventArgs eventArgs)
        {
            var ctp = (CustomTaskPane) sender;
            var taskPaneViewModel = ctp.GetViewModel();
            taskPaneViewModel?.VisibilityChanged(ctp.Visible);
        }

        /// <summary>
        /// Removes the pane from Word's collection, disposes it, unregisters it and disposes the
        /// document's live-link service. When the document has no pane, nothing is done, and any
        /// live-link service it has is left in place.
        /// </summary>
        private void CleanTaskPane(Document document)
        {
            var currentTaskPane = CurrentTaskPane(document);
            if (currentTaskPane != null)
            {
                CustomTaskPanes.Remove(currentTaskPane);
                currentTaskPane.Dispose();
                _taskPanes.Remove(document);
                if (_liveLinkServices.TryGetValue(document, out var server))
                {
                    _liveLinkServices.Remove(document);
                    server.Dispose();
                }
            }
        }

        /// <summary>
        /// Hides the task panes that is not attached to the active document
        /// </summary>
        private void HideInactiveTaskPanes()
        {
            // The pane visibility is adjusted only when a document is active.
            var document = ActiveDocument;

            if (document != null)
            {
                //cross-platform need:
                //Task panes must be hidden if open - this Task Pane is attached to another Word window
                //in addition the visible state must remain (that's why the ShowWindowsInTaskbar property is used)
                if (ShowWindowsInTaskbar == false)
                {
                    // Assigns Visible true to the active document's pane and false to every other
                    // pane. For example, with panes for documents A and B and B active, A is
                    // hidden and B is shown.
                    foreach (CustomTaskPane taskPane in _taskPanes.TaskPanes)
                    {
                        taskPane.Visible = document == _taskPanes[taskPane];
                    }
                }
            }
        }

        /// <summary>
        /// Remove task panes that do not have an associated document. For example, after Analyze Multiple Documents command is run and the document switching is undone.
        /// </summary>
        private void RemoveOrphanedTaskPanes()
        {
            // The loop walks backwards from Count to 1 because CleanTaskPane removes items from
            // this collection, and going backwards keeps the indices still to visit valid.
            for (int i = CustomTaskPanes.Count; i > 0; i--)
            {
                var customTaskPane = CustomTaskPanes[i - 1];

                // A live pane counts as orphaned only when ShowWindowsInTaskbar is true, the pane
                // is registered, and its window is none of its document's windows.
                if (IsCustomTaskPaneAlive(customTaskPane))
                {
                    //cross-platform need:
                    //see also: HideInactiveTaskPanes()
                    try
                    {
                        bool isOrphaned = ShowWindowsInTaskbar == true && _taskPanes.ContainsTaskPane(customTaskPane)
                            && !AnyWindowEquals(customTaskPane.Window, _taskPanes[customTaskPane].Windows);

                        if (isOrphaned)
                        {
                            CleanTaskPane(_taskPanes[customTaskPane]);
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException ex) when (ex.HResult == ObjectHasBeenDeletedErrorCode)
                    {
                        CleanTaskPane(_taskPanes[customTaskPane]);
                    }
                }
                else if (_taskPanes.ContainsTaskPane(customTaskPane))
                {
                    CleanTaskPane(_taskPanes[customTaskPane]);
                }
            }
        }

        /// <summary>
        /// Compares object references with ==, returning true on the first window that is the same
        /// reference.
        /// </summary>
        private bool AnyWindowEquals(object window, Windows windowsCollection)
        {
            foreach (object win in windowsCollection)
            {
                if (win == window)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Treats any COMException while reading Window as a pane that is no longer alive.
        /// </summary>
        private bool IsCustomTaskPaneAlive(CustomTaskPane customTaskPane)
        {
            try
            {
                return customTaskPane.Window != null;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Called by the generated FinishInitialization before OnStartup, so these handlers are
        /// attached before the Startup event is raised.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #region Ribbon

        /// <summary>
        /// The RibbonXml is built for the host's Word version and kept for InvalidateRibbon.
        /// GetApiInternal calls this again, which replaces _ribbonXml with the instance it also
        /// stores in _symenexApi.
        /// </summary>
        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            var application = GetHostItem<Application>(typeof(Application), "Application");
            _ribbonXml = new RibbonXml(application.GetWordVersion());
            return _ribbonXml;
        }

        /// <summary>
        /// Buttons are enabled only when the key is not known to be invalid, a document is active,
        /// and its adjusted name is non-empty. Any exception leaves them disabled.
        /// </summary>
        internal bool ButtonGetEnabled()
        {
            var enabled = false;
            try
            {
                if (ProductKeyValidated)
                {
                    var document = ActiveDocument;
                    if (document != null)
                    {
                        var name = DocumentNameProcessing.GetDocumentNameAdjusted(document);
                        enabled = !String.IsNullOrEmpty(name);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
            return enabled;
        }

        #endregion Ribbon

        #region Commands

        /// <summary>
        /// With an existing pane, a dashboard is refreshed if the last analysis was a dashboard;
        /// otherwise analysis runs and the dashboard is shown. Without a pane, one is created for
        /// the active document and analysed.
        /// </summary>
        internal void RunAnalysis(bool visible = true)
        {
            try
            {
                //Task Pane exists:
                var taskpane = CurrentTaskPane();
                if (taskpane != null)
                {
                    // Sticky settings are reloaded only when the pane moves from hidden to shown.
                    if (!taskpane.Visible)
                    {
                        taskpane.ReloadStickySettings();
                    }
                    taskpane.Visible = visible;

                    if (taskpane.LastAnalysisWasDashboard())
                    {
                        taskpane.RefreshResults();
                    }
                    else
                    {
                        taskpane.RunAnalysisAndShowDashboard();
                    }
                }
                else
                {
                    var doc = ActiveDocument;
                    if (doc != null)
                    {
                        taskpane = AddTaskPane(doc);
                        taskpane.Visible = visible;
                        taskpane.RunAnalysis();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// Runs or reuses analysis for a tile, calling actionAfterAnalysis with the outcome. A mini
        /// progress dialog may be shown in place of the pane.
        /// </summary>
        internal void RunTileAnalysis(string tileId, Action<bool> actionAfterAnalysis = null, AnalysisProgressDialog miniProgressDialog = null)
        {
            try
            {
                var doc = ActiveDocument;
                if (doc != null)
                {
                    bool displayMiniProgressDialog = false;

                    //First add user information to the logger - if the user is logged in
                    var authorizationService = new AuthorizationService(Configuration).CreateUserLoginObject();
                    // A logged-in user's name replaces the UserId log context. When nobody is
                    // logged in, the pane is shown instead of the mini dialog.
                    if (authorizationService.IsLoggedIn)
                    {
                        _logger.SetContextProperty(SymenexContextProperty.UserId, authorizationService.UserName);
                    }
                    else
                    {
                        displayMiniProgressDialog = true;
                    }

                    var taskpane = CurrentTaskPane(doc);
                    if (taskpane != null)
                    {
                        // Wait until the partial analysis is completed before running any other analysis to avoid multiple requests
                        if (taskpane.IsAnalysingPartial())
                        {
                            // Returns without calling actionAfterAnalysis while a partial analysis
                            // is running.
                            return;
                        }

                        bool displayedTaskPane = false;
                        if (!taskpane.Visible)
                        {
                            // The mini dialog is used only when one was passed and the user is
                            // logged in; otherwise the pane itself becomes visible.
                            if (miniProgressDialog != null && !displayMiniProgressDialog)
                            {
                                ShowAnalysisProgressDialog(miniProgressDialog, taskpane.GetViewModel().CurrentDashboard.Data);
                            }
                            else
                            {
                                taskpane.Visible = true;
                            }

                            displayedTaskPane = true;
                            taskpane.ReloadStickySettings();
                        }

                        // When some analysis is partially done, running analysis should do the complete one. This is similar to Document open.
                        if (!taskpane.LastAnalysisWasPartial())
                        {
                            // Existing results are reused when the last analysis was not partial
                            // and either no tile was requested or the last analysis was not a
                            // dashboard. For example, with no tile, a previous dashboard and a
                            // visible pane, the callback receives true immediately. A tile request
                            // after a dashboard falls through to a new analysis.
                            if (tileId == null || !taskpane.LastAnalysisWasDashboard())
                            {
                                //Open the tile as it was already analyzed
                                if (tileId != null)
                                {
                                    taskpane.OpenTile(tileId);
                                }

                                // A pane that was just made visible has its results refreshed,
                                // which passes the callback on. A pane that was already visible
                                // gets the callback at once.
                                if (displayedTaskPane)
                                {
                                    taskpane.RefreshResults(actionAfterAnalysis);
                                }
                                else
                                {
                                    actionAfterAnalysis?.Invoke(true);
                                }
                                return;
                            }
                        }

                        taskpane.RunAnalysis(tileId, actionAfterAnalysis);
                    }
                    else
                    {
                        // A new pane always runs a full analysis for the tile.
                        taskpane = AddTaskPane(doc);
                        if (miniProgressDialog != null && !displayMiniProgressDialog)
                        {
                            ShowAnalysisProgressDialog(miniProgressDialog, taskpane.GetViewModel().CurrentDashboard.Data);
                        }
                        else
                        {
                            taskpane.Visible = true;
                        }

                        taskpane.RunAnalysis(tileId, actionAfterAnalysis);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// Shows the dashboard for the active document, running analysis first when the last
        /// analysis was partial or was not a dashboard.
        /// </summary>
        internal void RunDashboard()
        {
            try
            {
                var doc = ActiveDocument;
                if (doc != null)
                {
                    var taskpane = CurrentTaskPane(doc);
                    if (taskpane != null)
                    {
                        // Wait until the partial analysis is completed before running any other analysis to avoid multiple requests.
                        if (taskpane.IsAnalysingPartial())
                        {
                            // Returns without any other action while a partial analysis is still
                            // running.
                            return;
                        }

                        if (!taskpane.Visible)
                        {
                            taskpane.ReloadStickySettings();
                        }

                        //Run new analysis in case last analysis type was not dashboard
                        //When some analysis is partially done, running analysis should do the complete one. This is similar to Document open.
                        if (taskpane.LastAnalysisWasPartial() || !taskpane.LastAnalysisWasDashboard())
                        {
                            taskpane.Visible = true;
                            taskpane.RunAnalysisAndShowDashboard();
                        }
                        else //We just view existing analysis data
                        {
                            // Reuses existing dashboard data: the dashboard is shown, refreshed
                            // and then made visible.
                            taskpane.ShowDashboard();
                            taskpane.RefreshResults();
                            taskpane.Visible = true;
                        }
                    }
                    else
                    {
                        taskpane = AddTaskPane(doc);
                        taskpane.Visible = true;
                        taskpane.RunAnalysis();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// Creates a pane if needed, but shows it and runs the partial analysis only when
        /// CanDoPartialScan allows. A newly created pane stays hidden when it does not.
        /// </summary>
        internal void RunTilePartialAnalysis(string tileId)
        {
            try
            {
                var doc = ActiveDocument;
                if (doc != null)
                {
                    var taskpane = CurrentTaskPane(doc);
                    if (taskpane != null)
                    {
                        if (!taskpane.Visible)
                        {
                            taskpane.ReloadStickySettings();
                        }
                    }
                    else
                    {
                        taskpane = AddTaskPane(doc);
                    }

                    if (taskpane.CanDoPartialScan())
                    {
                        taskpane.Visible = true;
                        taskpane.RunPartialAnalysis(tileId);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// An existing pane is shown and refreshed; when there is no pane, one is created and a
        /// full analysis runs instead.
        /// </summary>
        internal void RefreshResults()
        {
            try
            {
                var doc = ActiveDocument;
                if (doc != null)
                {
                    var taskpane = CurrentTaskPane(doc);
                    if (taskpane != null)
                    {
                        if (!taskpane.Visible)
                        {
                            taskpane.ReloadStickySettings();
                        }
                        taskpane.Visible = true;
                        taskpane.RefreshResults();
                    }
                    else
                    {
                        taskpane = AddTaskPane(doc);
                        taskpane.Visible = true;
                        taskpane.RunAnalysis();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        /// <summary>
        /// Opens the settings dialog with no tile filter and no owner view model.
        /// </summary>
        internal void OpenSettings()
        {
            const SettingsMainControlViewModel.SettingsTileFilter filter = SettingsMainControlViewModel.SettingsTileFilter.None;
            var vm = new SettingsDialogViewModel(null, filter, String.Empty);
            DialogService.Instance.ShowDialog(vm);
        }

        /// <summary>
        /// Does nothing when the active document has no pane.
        /// </summary>
        internal void OpenHelp()
        {
            var taskpane = CurrentTaskPaneViewModel();

            taskpane?.OpenHelp();
        }

        #endregion

        /// <summary>
        /// Safe to call before the ribbon exists, since the null check skips the call.
        /// </summary>
        internal void InvalidateRibbon() => _ribbonXml?.InvalidateRibbbon();

        /// <summary>
        /// Configures the shared logger once, setting its telemetry endpoint override, user id,
        /// context properties, log4net setup and telemetry switch. Later calls return at once
        /// because _logger is already set.
        /// </summary>
        private void EnableLogging()
        {
            if (_logger == null)
            {
                _logger = AddinLogger.Instance;

                if (!string.IsNullOrEmpty(Configuration.TelemetryUrlOverride))
                {
                    ((AddinLogger)_logger).TelemetryUrl = Configuration.TelemetryUrlOverride;
                }

                // The Windows identity is disposed by the using block after its name has been
                // read.
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
                {
                    if (identity != null)
                    {
                        _logger.SetUserId(identity.Name);
                    }
                }
                var addInVersion = Configuration.ApplicationVersion;
                var build = Application.Build;
                var language = Application.Language.ToString();
                var locale = CultureInfo.CurrentCulture.EnglishName;
                var osVersion = Environment.OSVersion.Version.ToString();
                var user = Environment.UserDomainName + @"\" + Environment.UserName;
                var processorArchitecture = Environment.Is64BitProcess ? "x64" : "x32";
                var productKey = Configuration.ProductKey;
                var ribbonOption = Configuration.RibbonOption;
                var ribbonPath = Configuration.RibbonPath;
                var installType = Configuration.InstallType.ToString();

                _logger.SetContextProperty(SymenexContextProperty.OfficeVersion, build);
                _logger.SetContextProperty(SymenexContextProperty.EnglishLocale, locale);
                _logger.SetContextProperty(SymenexContextProperty.Language, language);
                _logger.SetContextProperty(SymenexContextProperty.OperatingSystemVersion, osVersion);
                // The existing comment marks UserName as not overridable, while UserId below is
                // set to the same value and can later be replaced by RunTileAnalysis.
                _logger.SetContextProperty(SymenexContextProperty.UserName, user); //Not overridable
                _logger.SetContextProperty(SymenexContextProperty.AddinVersion, addInVersion);
                _logger.SetContextProperty(SymenexContextProperty.Environment, processorArchitecture);
                _logger.SetContextProperty(SymenexContextProperty.ProductKey, productKey);
                _logger.SetContextProperty(SymenexContextProperty.RibbonOption, ribbonOption);
                _logger.SetContextProperty(SymenexContextProperty.RibbonPath, ribbonPath);
                _logger.SetContextProperty(SymenexContextProperty.InstallType, installType);
                _logger.SetContextProperty(SymenexContextProperty.CustomerId, Configuration.CustomerId);

                _logger.SetContextProperty(SymenexContextProperty.ProductType, ProductTypeString);
                _logger.SetContextProperty(SymenexContextProperty.UserId, user);

                // Screen resolution (H x V)
                var horizResolution = Screen.PrimaryScreen.Bounds.Width;
                var vertResolution = Screen.PrimaryScreen.Bounds.Height;
                var horizAndVert = $"{horizResolution} x {vertResolution}";
                _logger.SetContextProperty(SymenexContextProperty.ScreenResolution, horizAndVert);

                // Telemetry is sent only when both the user-level and the customer-level flags are
                // true.
                var enableTelemetry = Configuration.IsTelemetryEnabledForUser && Configuration.IsTelemetryEnabledForCustomer;

                // log4net is configured from this AppDomain's configuration file and reloads it
                // when the file changes.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));

                var log4NetLogger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

                // Startup receives the log4net logger, the cloud tracing flag, the telemetry key
                // and the combined telemetry switch.
                _logger.Startup(log4NetLogger, Configuration.TraceToCloud, Configuration.TelemetryKey, enableTelemetry);
            }
        }

        /// <summary>
        /// Runs the blocking validation on the thread pool. The result is captured in the closure
        /// and returned after the await.
        /// </summary>
        private async Task<bool> ValidateProductKeyAsync()
        {
            var result = false;
            await Task.Run(() => { result = ValidateProductKey(); });
            return result;
        }

        /// <summary>
        /// Some products are checked against another product's key type: two listed products map to
        /// a different module, and every other product checks itself. The result is stored in
        /// _productKeyValid, and the ribbon is invalidated only on failure so its buttons turn off.
        /// </summary>
        private bool ValidateProductKey()
        {
            SymenexProduct moduleTypeForValidation;
            switch (Configuration.Product)
            {
                case SymenexProduct.LitigationCompanion:
                    moduleTypeForValidation = SymenexProduct.ContractCompanion;
                    break;
                case SymenexProduct.DocXtoolsLifeSciences:
                    moduleTypeForValidation = SymenexProduct.WorkingCopy;
                    break;
                default:
                    moduleTypeForValidation = Configuration.Product;
                    break;
            }
            _logger?.RecordTrace("Validating product key...");

            var productKeyValid = OnlineSymenexProductKey.IsValidKey(Configuration.ProductKey, moduleTypeForValidation, Configuration.StorageDirectory);
            _productKeyValid = productKeyValid;

            _logger?.RecordTrace("Product key validation check complete.");

            if (!_productKeyValid.Value)
            {
                InvalidateRibbon();
            }

            return productKeyValid;
        }

        /// <summary>
        /// Get Symenex API.
        /// </summary>
        public ISymenexApi GetApi(Application application, AddInBase addIn, CustomTaskPaneCollection customTaskPanes, ApiSettings apiSettings)
        {
            // Returns null when the key is invalid. Validation here is synchronous, so the
            // caller's thread waits for the online check.
            ISymenexApi result = null;
            // Application and the settings must both be in place before validation, because
            // ValidateProductKey reads the configuration and may invalidate the ribbon.
            Application = application;
            ApplyApiSettings(apiSettings);

            if (ValidateProductKey())
            {
                result = GetApiInternal(addIn, customTaskPanes);
            }
            return result;
        }

        /// <summary>
        /// Get Symenex API asynchronously.
        /// </summary>
        public async Task<ISymenexApi> GetApiAsync(Application application, AddInBase addIn, CustomTaskPaneCollection customTaskPanes, ApiSettings apiSettings)
        {
            ISymenexApi result = null;
            // Installs a dispatcher synchronization context when the thread has none, so the code
            // after the await resumes on this thread's dispatcher before GetApiInternal builds UI
            // objects.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            ApplyApiSettings(apiSettings);
            Application = application;
            if (await ValidateProductKeyAsync())
            {
                result = GetApiInternal(addIn, customTaskPanes);
            }
            return result;
        }

        /// <summary>
        /// Builds the ribbon object, runs the generated initialization, adopts the host's pane
        /// collection, hooks the host add-in's Startup and Shutdown events, and runs startup
        /// immediately. Null is returned when the ribbon object is not a RibbonXml.
        /// </summary>
        private ISymenexApi GetApiInternal(AddInBase addIn, CustomTaskPaneCollection customTaskPanes)
        {
            var sw = new Stopwatch();
            sw.Start();

            _symenexApi = CreateRibbonExtensibilityObject() as RibbonXml;
            if (_symenexApi != null)
            {
                // Initialize creates its own CustomTaskPanes collection through the factory. The
                // next line must come after it so that panes go into the host's collection
                // instead.
                Initialize();

                CustomTaskPanes = customTaskPanes;

                addIn.Startup += new EventHandler(ThisAddIn_Startup);
                addIn.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);

                // Startup is run now; when the host raises its Startup event later, the
                // handler finds startup already done and returns.
                ThisAddIn_Startup(null, null);
            }
            // The logged time covers ribbon creation, initialization and the startup run.
            const string timingName = "StartupGetSymenexApiTime (including ThisAddIn_Startup method), ms";
            _logger?.LogTime(timingName, sw.ElapsedMilliseconds);

            return _symenexApi;
        }

        /// <summary>
        /// Apply Api settings
        /// </summary>
        private void ApplyApiSettings(ApiSettings apiSettings)
        {
            // ApySettings will override add-in configuration setting
            if (apiSettings != null)
            {
                // Product key
                if (!String.IsNullOrEmpty(apiSettings.ProductKey))
                {
                    (Configuration as AddInConfiguration)?.SetProductKey(apiSettings.ProductKey);
                }

                // Customer id
                if (!String.IsNullOrEmpty(apiSettings.CustomerId))
                {
                    // Each override follows the same rule: a string is applied only when
                    // non-empty, a nullable value only when set, and a colour only when it differs
                    // from default(Color). An unset field therefore keeps the configured value and
                    // cannot clear it. The product key is applied only when Configuration is an
                    // AddInConfiguration.
                    Configuration.CustomerId = apiSettings.CustomerId;
                }

                // User is telemetry enabled
                if (apiSettings.TelemetryEnabledForUser != null)
                {
                    Configuration.IsTelemetryEnabledForUser = apiSettings.TelemetryEnabledForUser.Value;
                }

                // Server base address
                if (!String.IsNullOrEmpty(apiSettings.ServerBaseAddress))
                {
                    Configuration.ServerBaseAddress = apiSettings.ServerBaseAddress;
                }

                // User interface mode - OAuth
                if (apiSettings.OAuthEnabled != null)
                {
                    Configuration.OAuth = apiSettings.OAuthEnabled.Value;
                }

                // OAuth server base address
                if (!String.IsNullOrEmpty(apiSettings.OAuthServerBaseAddress))
                {
                    Configuration.OAuthServerBaseAddress = apiSettings.OAuthServerBaseAddress;
                }

                // OAuth client identifier
                if (!String.IsNullOrEmpty(apiSettings.OAuthClientId))
                {
                    Configuration.OAuthClientId = apiSettings.OAuthClientId;
                }

                // OAuth client secret
                if (!String.IsNullOrEmpty(apiSettings.OAuthClientSecret))
                {
                    Configuration.OAuthClientSecret = apiSettings.OAuthClientSecret;
                }

                // Enable white label
                if (apiSettings.EnableWhiteLabel != null)
                {
                    Configuration.EnableWhiteLabel = apiSettings.EnableWhiteLabel.Value;
                }

                // White label title text
                if (!String.IsNullOrEmpty(apiSettings.WhiteLabelTitleText))
                {
                    Configuration.WhiteLabelTitleText = apiSettings.WhiteLabelTitleText;
                }

                // Dashboard type
                if (apiSettings.DashboardType != null)
                {
                    Configuration.DashboardType = apiSettings.DashboardType.Value;
                }

                // Enable sticky settigngs
                if (apiSettings.EnableStickySettings != null)
                {
                    Configuration.EnableStickySettings = apiSettings.EnableStickySettings.Value;
                }

                // ActiveDrafting UsedNotDefinedColor
                if (apiSettings.ActiveDraftingUsedNotDefinedColor != default(Color))
                {
                    // Because default(Color) means "not set", a caller cannot use it to reset a
                    // colour.
                    Configuration.ActiveDraftingUsedNotDefinedColor = apiSettings.ActiveDraftingUsedNotDefinedColor;
                }

                // ActiveDrafting DefinedNotUsedColor
                if (apiSettings.ActiveDraftingDefinedNotUsedColor != default(Color))
                {
                    Configuration.ActiveDraftingDefinedNotUsedColor = apiSettings.ActiveDraftingDefinedNotUsedColor;
                }

                // ActiveDrafting InconsistentCapitalizationColor
                if (apiSettings.ActiveDraftingInconsistentCapitalizationColor != default(Color))
                {
                    Configuration.ActiveDraftingInconsistentCapitalizationColor = apiSettings.ActiveDraftingInconsistentCapitalizationColor;
                }

                // ActiveDrafting ActiveDraftingDefinitionColor
                if (apiSettings.ActiveDraftingDefinitionColor != default(Color))
                {
                    Configuration.ActiveDraftingDefinitionColor = apiSettings.ActiveDraftingDefinitionColor;
                }

                // Enable Google Scholar
                if (apiSettings.EnableGoogleScholar != null)
                {
                    Configuration.EnableGoogleScholar = apiSettings.EnableGoogleScholar.Value;
                }

                // Enable Telbeno Advance
                if (apiSettings.EnableTelbenoAdvance != null)
                {
                    Configuration.EnableTelbenoAdvance = apiSettings.EnableTelbenoAdvance.Value;
                }

                // Analysis language
                if (apiSettings.AnalysisLanguage != null)
                {
                    // Unlike the string overrides above, this one is checked only for null, so an
                    // empty string is applied.
                    Configuration.AnalysisLanguage = apiSettings.AnalysisLanguage;
                }
            }
        }

        /// <summary>
        /// Builds the About dialog view model from the current configuration and shows it through
        /// the dialog service.
        /// </summary>
        internal void OpenAboutDialog()
        {
            var windowViewModel = DialogHelper.GetAboutDialogViewModel(Configuration);
            DialogService.Instance.ShowDialog(windowViewModel);
        }

        /// <summary>
        /// The menu works on the active document's live-link service. Its position is not set here,
        /// since WindowStartupLocation is Manual.
        /// </summary>
        internal void OpenMarkIncompleteContextMenu()
        {
            var document = ActiveDocument;
            if (document != null)
            {
                var incompleteItemsRepository = new IncompleteItemsRepository();
                var liveLink = GetLiveLinkService(document);

                var window = new MarkIncompleteContextMenuWindow(
                     new MarkIncompleteContextMenuViewModel(Application, incompleteItemsRepository, liveLink))
                {
                    WindowStartupLocation = WindowStartupLocation.Manual
                };

                window.Show();
            }
        }

        /// <summary>
        /// Routes to SetDocumentMarkup with the active-drafting feature.
        /// </summary>
        internal void EnableActiveDrafting(bool enabled)
        {
            SetDocumentMarkup(enabled, MarkupFeature.ActiveDrafting);
        }

        #region Analysis Progress Display

        /// <summary>
        /// Binds the dialog to the analysis data and, when Word's process has a main window, makes
        /// that window its owner before showing it. An exception is logged and can leave the dialog
        /// unshown.
        /// </summary>
        void ShowAnalysisProgressDialog(AnalysisProgressDialog dialog, IData data)
        {
            dialog.DataContext = new AnalysisProgressDialogViewModel(data);
            try
            {
                // https://support.microsoft.com/en-us/kb/135577
                var process = System.Diagnostics.Process.GetCurrentProcess();
                process.Refresh();
                // MainWindowHandle is IntPtr.Zero when the process has no main window; in that
                // case the dialog is shown without an owner.
                var handle = process.MainWindowHandle;

                if (handle != IntPtr.Zero)
                {
                    // https://msdn.microsoft.com/en-us/library/system.windows.interop.windowinteroperhelper.aspx
                    var interopHelper = new WindowInteropHelper(dialog) { Owner = handle};
                }

                dialog.Show();
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }

            Task.Delay(TimeSpan.FromMilliseconds(20));
        }

        /// <summary>
        /// Hides the dialog synchronously on the given dispatcher, then disposes its view model if
        /// it is disposable and clears DataContext.
        /// </summary>
        void HideAnalysisProgressDialog(AnalysisProgressDialog progressDialog, Dispatcher dispatcher)
        {
            dispatcher.Invoke(progressDialog.Hide);
            (progressDialog.DataContext as IDisposable)?.Dispose();
            progressDialog.DataContext = null;
        }

        #endregion Analysis Progress Display

        #region TableOfAuthorities

        /// <summary>
        /// Works only on an active document that passes the protection check. The view model
        /// captured now may be null when no pane exists yet, so the action looks it up again once
        /// analysis has created the pane.
        /// </summary>
        internal void RemoveTableOfAuthorities(bool includeTaCodes)
        {
            var document = ActiveDocument;
            if (document != null && DocumentHelper.CheckForProtectedDocument(document))
            {
                var taskPaneVm = CurrentTaskPaneViewModel(document);
                AnalyzeAndRunAction(() => RemoveTableOfAuthoritiesInternal(taskPaneVm ?? CurrentTaskPaneViewModel(document), includeTaCodes));
            }
        }

        /// <summary>
        /// Runs a full analysis with a progress dialog and then, on the captured dispatcher, hides
        /// the dialog and runs the action only if results arrived. On failure the pane is shown
        /// instead. Nothing further happens if the document's pane was removed in the meantime.
        /// </summary>
        internal void AnalyzeAndRunAction(Action action)
        {
            var document = ActiveDocument;

            if (document != null)
            {
                // The dispatcher is captured here because the analysis callback may come back on
                // another thread.
                var dispatcher = Dispatcher.CurrentDispatcher;
                AnalysisProgressDialog progressDialog = new AnalysisProgressDialog();
                RunTileAnalysis(null, resultReceived =>
                {
                    dispatcher.BeginInvoke((Action)(() =>
                    {
                        HideAnalysisProgressDialog(progressDialog, dispatcher);

                        if (_taskPanes.ContainsDocument(document))
                        {
                            var taskPane = _taskPanes[document];
                            if (resultReceived)
                            {
                                action();
                            }
                            else
                            {
                                taskPane.Visible = true;
                            }
                        }
                    }));
                }, progressDialog);
            }
        }

        /// <summary>
        /// Results are refreshed only when the authorities service reports a change. A null service
        /// counts as no change.
        /// </summary>
        internal void RemoveTableOfAuthoritiesInternal(TaskPaneViewModel taskPaneVm, bool includeTaCodes)
        {
            var toaService = taskPaneVm.AuthoritiesService;
            var modified = toaService?.RemoveTableOfAuthorities(includeTaCodes) == true;

            if (modified )
            {
                taskPaneVm.RefreshResults(AnalysisInitiatingAction.Refresh);
            }
        }

        /// <summary>
        /// Wraps the flattening in one CustomUndoRecord so it can be undone as a single step, and
        /// refreshes the pane only if the document changed.
        /// </summary>
        internal void FlattenTableOfAuthorities()
        {
            var document = ActiveDocument;
            if (document != null && DocumentHelper.CheckForProtectedDocument(document))
            {
                using (var undoRecord = new CustomUndoRecord(document, "Flatten Table of Authorities"))
                {
                    var modified = AuthoritiesService.FlattenToaAndRemoveTaCodes(document);
                    if (modified)
                    {
                        var taskpane = CurrentTaskPane(document);
                        taskpane?.RefreshResults();
                    }
                }
            }
        }

        #endregion

        #region MarkCitation

        internal void MarkCitation()
        {
            var document = ActiveDocument;
            if (document != null && DocumentHelper.CheckForProtectedDocument(document))
            {
                // Before the dialog opens, ranges for the selection's first paragraph are ensured
                // in the active dashboard. Errors in this step are logged and do not stop the
                // dialog.
                if(ActiveDashboard != null)
                {
                    try
                    {
                        Range range = document.Application?.Selection?.Range;
                        if(range != null)
                        {
                            var paragraph = range.Paragraphs.First;
                            FixService.EnsureRanges(ActiveDashboard, paragraph);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.RecordException(ex);
                    }
                }


                // Queued on the dispatcher, so MarkCitation returns before Word's Mark Citation
                // dialog appears.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    object missing = Type.Missing;
                    var dlg = document.Application.Dialogs[WdWordDialog.wdDialogMarkCitation];
                    dlg.Display(ref missing);

                    // After the dialog returns, a running live link is told that the document
                    // changed, so markup reflects any new citation.
                    var livelink = GetLiveLinkService(document);
                    if (livelink.IsRunning)
                    {
                        livelink.ForceDocumentChanged("Mark Citation");
                    }
                }));
            }
        }

        #endregion MarkCitation

        internal void HighlightCitations(bool enableMarkup)
        {
            SetDocumentMarkup(enableMarkup, MarkupFeature.TableOfAuthorities);
        }

        /// <summary>
        /// Enabling analyses first, then presses the markup button, starts the live link if needed
        /// and invalidates the ribbon. Disabling releases the button and soft-stops the live link
        /// only when the pane is hidden.
        /// </summary>
        private void SetDocumentMarkup(bool enableMarkup, MarkupFeature markupFeature)
        {
            var document = ActiveDocument;
            if (document != null && DocumentHelper.CheckForProtectedDocument(document))
            {
                // Installs a dispatcher synchronization context when the thread has none, as
                // GetApiAsync does.
                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
                }

                var liveLink = GetLiveLinkService(document);

                if (enableMarkup)
                {
                    AnalyzeAndRunAction(() =>
                    {
                        var taskpaneViewModel = CurrentTaskPaneViewModel(document);
                        if (taskpaneViewModel != null)
                        {
                            taskpaneViewModel.MarkupButtonPressed(true, markupFeature);

                            if (!liveLink.IsRunning)
                            {
                                liveLink.Start();
                            }

                            InvalidateRibbon();
                        }
                    });
                }
                else
                {
                    var taskpane = CurrentTaskPane(document);
                    var taskpaneViewModel = CurrentTaskPaneViewModel(document);

                    if (taskpane != null && taskpaneViewModel != null)
                    {
                        taskpaneViewModel.MarkupButtonPressed(false, markupFeature);
                        if (!taskpane.Visible)
                        {
                            liveLink.SoftStop();
                        }

                        InvalidateRibbon();
                    }
                }
            }
        }

        /// <summary>
        /// When the update reports no change, analysis runs and a warning explains why, based on
        /// whether a table of authorities was found. When the update succeeds, the existing pane is
        /// refreshed.
        /// </summary>
        internal void UpdateToa()
        {
            var document = ActiveDocument;
            if (document != null && DocumentHelper.CheckForProtectedDocument(document))
            {
                var updated = AuthoritiesService.UpdateTableOfAuthorities(document);

                if (!updated)
                {
                    AnalyzeAndRunAction(() =>
                    {
                        var taskPane = CurrentTaskPane(document);
                        var taskPaneVm = CurrentTaskPaneViewModel(document);
                        if (taskPane != null && taskPaneVm != null)
                        {
                            taskPane.Visible = true;
                            var toaService = taskPaneVm.AuthoritiesService;

                            if(toaService != null)
                            {
                                // Either kind of table counts as found, which selects the
                                // only-typed-table message; otherwise the no-table message is
                                // shown.
                                bool haveToa = toaService.HaveToa || toaService.HaveTocToa;
                                string msgText = haveToa ? Properties.Resources.UpdateToaOnlyTypedToaFound : Properties.Resources.UpdateToaNoToaFound;
                                var windowViewModel = new WarningDialogViewModel(msgText);
                                DialogService.Instance.ShowDialog(windowViewModel);
                            }
                        }
                    });
                }

                // A successful update refreshes the pane directly without running a new analysis.
                if (updated)
                {
                    var taskpane = CurrentTaskPane(document);
                    taskpane?.RefreshResults();
                }
            }
        }
    }
}
