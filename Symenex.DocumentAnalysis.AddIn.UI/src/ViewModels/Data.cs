/*
 * Runs analysis of one Word document and reports its progress to the UI through property-change
 * notifications and events. The public Analyze overloads choose a full or partial scope. The
 * private Analyze then reads view settings, fetches the XML of related open documents through the
 * coordinator client, sends everything through the API client, times each step, logs metrics, and
 * turns each kind of failure into an Error message plus an event. Partial scans keep a duplicate
 * of the last scanned Word range, so Refresh and LiveLink runs can rescan the same region, and
 * shift token paragraph numbers to whole-story numbering. A server message already shown is
 * filtered out of later responses through a static set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Symenex.Common;
using Symenex.Coordinator.Client;
using Symenex.Coordinator.Client.CoordinatorService;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Exceptions;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Exceptions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Mappers;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
using Application = Symenex.Coordinator.Client.CoordinatorService.Application;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// View-model for a single document. State changes are announced through OnPropertyChanged, and
    /// only when the new value differs from the stored one.
    /// </summary>
    public class Data : BaseViewModel, IData
    {
        #region Fields
        /// <summary>
        /// Static, so it is shared by every Data instance: a server message shown for one document
        /// is not shown again for another document in the same process.
        /// </summary>
        private static readonly HashSet<string> ServerMessagesSeen = new HashSet<string>();
        /// <summary>
        /// Exclusive upper bounds of the size categories that DocumentSizeToSizeGroup reports with
        /// metrics. They are compared against the raw XML size of the analysed document.
        /// </summary>
        private const int VerySmallDocumentSize = 75000;
        private const int SmallDocumentSize = 150000;
        private const int MediumDocumentSize = 500000;
        private const int LargeDocumentSize = 2000000;
        private readonly Dispatcher _dispatcher;
        private readonly IExtendedLogger _logger;
        private string _error;
        private bool _isAnalysing;
        private bool _isDocumentChanged;
        private bool _isFirstTimeAnalysing;
        private AnalysisDocumentScope _lastAnalysisDocumentScope;
        /// <summary>
        /// Starts at None. Only InitialScanAll and SelectAllTiles runs change it; every other
        /// initiating action reuses the last stored value.
        /// </summary>
        private AnalysisResultSet _lastAnalysisResultSet = AnalysisResultSet.None;
        /// <summary>
        /// Duplicate of the range used by the last partial scan, so Refresh and LiveLink can rescan
        /// the same region. It is set to null before every full scan.
        /// </summary>
        private Microsoft.Office.Interop.Word.Range _lastPartialScanRange;
        private readonly ILiveLinkService _liveLink;
        private readonly AuthoritiesService _authoritiesService;
        #endregion Fields

        /// <summary>
        /// Sets IsFirstTimeAnalysing through its property, and the backing field starts false, so
        /// this raises a change notification. RelatedDocumentsNames starts as an empty list, which
        /// the private Analyze relies on when it reads Count.
        /// </summary>
        public Data(Document documentObject, IAnalysisClientWordUi api, ILiveLinkService liveLink, Dispatcher dispatcher, AuthoritiesService authoritiesService)
        {
            DocumentObject = documentObject;
            RelatedDocumentsNames = new List<string>();
            ApiClient = api;
            _logger = AddinLogger.Instance;
            _dispatcher = dispatcher;
            _liveLink = liveLink;
            _authoritiesService = authoritiesService;
            IsFirstTimeAnalysing = true;
        }

        #region Properties

        /// <summary>
        /// Replaced only after an analysis whose context reports success. It keeps its old value
        /// after a failed run.
        /// </summary>
        public List<Result> DocumentReferencesHierarchy { get; set; }

        /// <summary>
        /// True only while a partial-scope run is in progress. The finally block of the public
        /// Analyze clears it again.
        /// </summary>
        public bool IsAnalysingPartial { get; set; }

        /// <summary>
        /// Kept between runs and reused when a caller passes no list. Names are removed when the
        /// coordinator cannot deliver that document or reports it as corrupted.
        /// </summary>
        public List<string> RelatedDocumentsNames { get; set; }

        public Document DocumentObject { get; }

        /// <summary>
        /// Recorded after each run that yields a context, whether or not that context is
        /// successful. Refresh and LiveLink runs use it to repeat the previous scope.
        /// </summary>
        public AnalysisDocumentScope LastAnalysisDocumentScope
        {
            get => _lastAnalysisDocumentScope;

            set
            {
                if (value == _lastAnalysisDocumentScope)
                    return;
                _lastAnalysisDocumentScope = value;
                OnPropertyChanged(nameof(LastAnalysisDocumentScope));
            }
        }

        public IAnalysisClientWordUi ApiClient { get; }

        /// <summary>
        /// Cleared after the first successful analysis. From then on, ProcessBadResponseException
        /// reports a generic services-down message instead of the server's exception text.
        /// </summary>
        public bool IsFirstTimeAnalysing
        {
            get => _isFirstTimeAnalysing;

            set
            {
                if (value.Equals(_isFirstTimeAnalysing))
                    return;
                _isFirstTimeAnalysing = value;
                OnPropertyChanged(nameof(IsFirstTimeAnalysing));
            }
        }
        #endregion

        #region Events

        public event EventHandler<NewResponseEventArgs> NewResponse;

        public event EventHandler<DataExceptionEventArgs> ExceptionThrown;
        /// <summary>
        /// Raised in place of ExceptionThrown for authorization failures. Error is not set in that
        /// case.
        /// </summary>
        public event EventHandler NotAuthorizedExceptionThrown;

        /// <summary>
        /// The private Analyze raises AnalysisStarted, AnalysisRequestSent and
        /// AnalysisResponseJustReceived in that order. AnalysisComplete comes later, from the
        /// public overload's finally block.
        /// </summary>
        public event EventHandler AnalysisStarted;

        public event EventHandler AnalysisRequestSent;

        public event EventHandler AnalysisResponseJustReceived;

        public event EventHandler BadResponse;

        public event EventHandler<AnalysisCompleteEventArgs> AnalysisComplete;
        public event EventHandler<DataExceptionEventArgs> CorruptedRelatedDocument;

        #endregion Events

        /// <summary>
        /// Cleared at the start of each request, and set to a user-facing message when that request
        /// fails.
        /// </summary>
        public string Error
        {
            get => _error;

            set
            {
                if (value == _error)
                    return;
                _error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        /// <summary>
        /// Serves as the re-entry guard for the public Analyze. It is set true inside the try, and
        /// the finally block always sets it false again.
        /// </summary>
        public bool IsAnalysing
        {
            get => _isAnalysing;

            set
            {
                if (value.Equals(_isAnalysing))
                    return;
                _isAnalysing = value;
                OnPropertyChanged(nameof(IsAnalysing));
            }
        }

        /// <summary>
        /// Reset to false whenever an analysis starts. Nothing in this class sets it to true.
        /// </summary>
        public bool IsDocumentChanged
        {
            get => _isDocumentChanged;

            set
            {
                if (value.Equals(_isDocumentChanged))
                    return;
                _isDocumentChanged = value;
                OnPropertyChanged(nameof(IsDocumentChanged));
            }
        }

        /// <summary>
        /// Each of these strings equals the name of the matching event declared above.
        /// </summary>
        public const string EventNameNewResponse = "NewResponse";

        public const string EventNameAnalysisStarted = "AnalysisStarted";

        public const string EventNameAnalysisRequestSent = "AnalysisRequestSent";
        public const string EventNameAnalysisResponseJustReceived = "AnalysisResponseJustReceived";
        public const string EventNameBadResponse = "BadResponse";
        public const string EventNameExceptionThrown = "ExceptionThrown";
        public const string EventNameNotAuthorizedExceptionThrown = "NotAuthorizedExceptionThrown";
        public const string EventNameCorruptedRelatedDocument = "CorruptedRelatedDocument";
        public const string EventNameAnalysisComplete = "AnalysisComplete";

        /// <summary>
        /// Returns the client's result. On any exception it logs the exception, maps it to a
        /// message and returns false. A TaskCanceledException is reported as a timeout; HttpClient
        /// raises that type when a request times out. The catch order matters, because the final
        /// catch of Exception would otherwise absorb the specific cases.
        /// </summary>
        public async Task<bool> TryHideAlways(string itemText, string itemCategory)
        {
            Error = string.Empty;
            try
            {
                return await ApiClient.HideAlways(itemText, itemCategory);
            }
            catch (NotAuthorizedException ex)
            {
                _logger.RecordException(ex);
                FireEvent(NotAuthorizedExceptionThrown);
            }
            catch (TaskCanceledException ex)
            {
                _logger.RecordException(ex);
                Error = Resources.ErrorMessageRequestTimeout;
                OnExceptionThrown(Error);
            }
            catch (HttpRequestException ex)
            {
                _logger.RecordException(ex);
                Error = string.Format(Resources.ErrorMessageUnableToReachServer, Configuration.ServerBaseAddress);
                OnExceptionThrown(Error);
            }
            catch (Exception ex)
            {
                _logger.RecordException(ex);
                Error = ex.InnerMessagesCombined();
                OnExceptionThrown(Error);
            }

            return false;
        }

        /// <summary>
        /// Mirrors TryHideAlways, with the same exception-to-message mapping and a false result on
        /// any failure.
        /// </summary>
        public async Task<bool> TryUnHideAlways(string itemText, string itemCategory)
        {
            Error = string.Empty;
            try
            {
                return await ApiClient.UnHideAlways(itemText, itemCategory);
            }
            catch (NotAuthorizedException ex)
            {
                _logger.RecordException(ex);
                FireEvent(NotAuthorizedExceptionThrown);
            }
            catch (TaskCanceledException ex)
            {
                _logger.RecordException(ex);
                Error = Resources.ErrorMessageRequestTimeout;
                OnExceptionThrown(Error);
            }
            catch (HttpRequestException ex)
            {
                _logger.RecordException(ex);
                Error = string.Format(Resources.ErrorMessageUnableToReachServer, Configuration.ServerBaseAddress);
                OnExceptionThrown(Error);
            }
            catch (Exception ex)
            {
                _logger.RecordException(ex);
                Error = ex.InnerMessagesCombined();
                OnExceptionThrown(Error);
            }

            return false;
        }

        /// <summary>
        /// Asks the coordinator for the names of documents open in Word and returns them without
        /// duplicates, leaving out this document (compared case-insensitively). Example: current
        /// name "Report.docx" and replies "report.docx", "Memo.docx", "Memo.docx" give just
        /// "Memo.docx".
        /// </summary>
        public List<string> GetOpenDocumentsNames()
        {
            string currentDocumentName = DocumentNameProcessing.GetDocumentNameAdjusted(DocumentObject);

            CoordinatorData data = new CoordinatorData
            {
                TargetApplication = Application.Word,
                TargetOperation = Operation.Analysis
            };
            // A freshly built CoordinatorData may have a null Data list, so one is created before
            // the request key is added.
            if (data.Data == null)
                data.Data = new List<string>();
            data.Data.Add("DocumentName");

            using (CoordinatorClient coordinator = new CoordinatorClient())
            {
                // The client subscribes before sending and unsubscribes and closes right after, so
                // the reply is fully in data before the loop reads it.
                coordinator.Subscribe(Application.Word, Operation.Analysis);
                coordinator.SendCoordinatorEvent(ref data);
                coordinator.Unsubscribe(Application.Word, Operation.Analysis);
                coordinator.CloseCommunication();

                HashSet<string> documents = new HashSet<string>();

                // Starts at 1 and skips the first entry, which is where the request key was
                // placed.
                for (int i = 1; i < data.Data.Count; i++)
                {
                    if (string.Compare(currentDocumentName, data.Data[i], StringComparison.InvariantCultureIgnoreCase) != 0) //exclude analyzed document
                        documents.Add(data.Data[i]);
                }

                return documents.ToList();
            }
        }

        /// <summary>
        /// Refresh and LiveLink repeat the scope of the previous run. Every other initiating action
        /// analyses the full document.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task Analyze(AnalysisInitiatingAction initiatingAction, List<string> relatedDocumentsNames = null)
        {
            if (initiatingAction == AnalysisInitiatingAction.Refresh ||
                initiatingAction == AnalysisInitiatingAction.LiveLink)
                await Analyze(initiatingAction, LastAnalysisDocumentScope, relatedDocumentsNames);
            else
            {
                await Analyze(initiatingAction, AnalysisDocumentScope.Full, relatedDocumentsNames);
            }
        }

        /// <summary>
        /// Results are not returned. A usable response is delivered through NewResponse, and
        /// AnalysisComplete carries true only when that event was raised.
        /// </summary>
        public async Task Analyze(AnalysisInitiatingAction initiatingAction, AnalysisDocumentScope documentScope, List<string> relatedDocumentsNames = null)
        {
            bool success = false;
            // This guard rejects a second run while one is in progress. It stands before the try,
            // so the finally block below is left to the run in progress.
            if (IsAnalysing)
                return;
            try
            {
                IsAnalysing = true;

                IAnalysisContextWordUi result;
                // Clearing the saved partial range means the next partial Refresh or LiveLink run
                // starts again from the current selection.
                if (documentScope == AnalysisDocumentScope.Full)
                {
                    this.ResetLastPartialScanRange();
                    result = await this.AnalyzeFullDocument(initiatingAction, relatedDocumentsNames);
                }
                else
                {
                    // Range and paragraph calculation for a partial scan happen outside the
                    // private Analyze's own try, so COM errors from them end up in the catch of
                    // this method.
                    IsAnalysingPartial = true;
                    result = await this.AnalyzePartial(initiatingAction);
                }

                if (result == null)
                    return; //this can happen if LiveLink fails to communicate

                // Not reached when the result is null, so the previous scope stays in place after
                // a failed request.
                LastAnalysisDocumentScope = documentScope;

                // Both a response body and a success flag are needed. Otherwise the run completes
                // quietly with success false.
                if (result.AnalysisResponse.Response != null && result.IsSuccess)
                {
                    OnNewResponse(new NewResponseEventArgs(result, initiatingAction));
                    success = true;

                    await UpdateUiInstantly(); //to ensure NewResponse event is processed before control is freed up to other tasks
                }

            }
            catch (Exception ex)
            {
                // Catches what escapes the private Analyze: mostly failures in range handling and
                // in NewResponse handlers.
                _logger.RecordException(ex);
                Error = ex.InnerMessagesCombined();
                OnExceptionThrown(Error);
            }
            finally
            {
                IsAnalysing = false;
                IsAnalysingPartial = false;
                AnalysisComplete?.Invoke(this, new AnalysisCompleteEventArgs(success));
            }
        }

        /// <summary>
        /// A null range with partialScan false asks the client for the whole document, with no
        /// forced story type.
        /// </summary>
        private async Task<IAnalysisContextWordUi> AnalyzeFullDocument(AnalysisInitiatingAction initiatingAction, List<string> relatedDocumentsNames = null)
        {
            _liveLink.ClearPendingChanges(); //ensures subsequent live-link analysis request will not be delayed due to analysis triggered internally by the Live-Link service

            return await Analyze(initiatingAction, null, false, EStoryType.None, relatedDocumentsNames, false);
        }

        /// <summary>
        /// Analyses the paragraphs around the selection, or the saved range. The story type is
        /// forced only when Word reports a known story (not None or Unknown).
        /// </summary>
        private async Task<IAnalysisContextWordUi> AnalyzePartial(AnalysisInitiatingAction initiatingAction)
        {
            Microsoft.Office.Interop.Word.Range range = this.GetRangeForPartialAnalysis(initiatingAction);
            // Computed before the request is sent, from the same range object that is then
            // analysed.
            int insertFromParagraph = this.GetFirstParagraphNumber(range);
            EStoryType storyType = EnumsMapper.WdStoryTypeToEStoryType(range.StoryType);
            bool isForcedStoryType = storyType != EStoryType.None && storyType != EStoryType.Unknown;

            var result = await this.Analyze(initiatingAction, range, isForcedStoryType, storyType, partialScan: true);

            AnalysisResponse response = result?.AnalysisResponse;
            // When the range starts at paragraph 1 the offset would be 0, so no adjustment is
            // needed.
            if (insertFromParagraph > 1)
            {
                // Only the first document in the response is adjusted, and only when it has
                // tokens.
                if (response?.Response?.Documents != null && response.Response.Documents.Any() && response.Response.Documents[0].Tokens != null)
                {
                    foreach (Token token in response.Response.Documents[0].Tokens)
                    {
                        // The service numbers paragraphs from 0 inside the scanned range, so
                        // tokens are shifted to whole-story numbers. For example, if the range
                        // starts at paragraph 12, a token on paragraph 3 becomes paragraph 14.
                        token.StoryParagraphNumber += insertFromParagraph - 1;
                        token.StoryParagraphNumberEnd += insertFromParagraph - 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the range to scan and always stores a duplicate of it for the next Refresh or
        /// LiveLink run.
        /// </summary>
        private Microsoft.Office.Interop.Word.Range GetRangeForPartialAnalysis(AnalysisInitiatingAction initiatingAction)
        {
            Microsoft.Office.Interop.Word.Range range;

            if (_lastPartialScanRange != null && (initiatingAction == AnalysisInitiatingAction.Refresh || initiatingAction == AnalysisInitiatingAction.LiveLink))
            {
                //When Refresh or when Live-Link initiated the analysis of partial selected content,
                //use _lastPartialScanRange instead of current selection
                range = _lastPartialScanRange;
                // A Word range whose content was deleted or changed can throw when read. Reading
                // it here detects that before the range is sent.
                try
                {
                    //Access existing range - which could get disabled due to changes in the document
                    //WordOpenXML is just one example of accessible property
                    string docText = range.WordOpenXML;
                }
                catch (Exception)
                {
                    //the underlying data has changed so we can't use the saved range
                    range = this.GetSelectionForAnalysis();
                }
            }
            else
            {
                range = this.GetSelectionForAnalysis();
            }

            // Duplicate gives a separate Range object, so later changes to the returned range do
            // not move the saved one.
            _lastPartialScanRange = range.Duplicate;
            return range;
        }

        /// <summary>
        /// Widens the current selection to whole paragraphs. Example: a selection from the middle
        /// of paragraph 4 to the middle of paragraph 6 becomes paragraphs 4 through 6 in full.
        /// </summary>
        private Microsoft.Office.Interop.Word.Range GetSelectionForAnalysis()
        {
            Microsoft.Office.Interop.Word.Selection wordSelection = this.DocumentObject.ActiveWindow.Selection;
            Microsoft.Office.Interop.Word.Range range = wordSelection.Range;
            range.Start = wordSelection.Paragraphs.First.Range.Start;
            range.End = wordSelection.Paragraphs.Last.Range.End;

            return range;
        }

        private void ResetLastPartialScanRange()
        {
            _lastPartialScanRange = null;
        }

        /// <summary>
        /// Finds the one-based position of the range's first paragraph by counting the paragraphs
        /// that lie between position 0 and that paragraph's start. Example: a range starting at
        /// paragraph 5 gives a before-range covering four paragraphs, so the result is 5.
        /// </summary>
        private int GetFirstParagraphNumber(Microsoft.Office.Interop.Word.Range range)
        {
            int paragraphStart = range.Paragraphs.First.Range.Start;

            Microsoft.Office.Interop.Word.Range beforeRange = range.Duplicate;
            beforeRange.Start = 0;
            beforeRange.End = paragraphStart;

            int firstParagraphNumber = beforeRange.Paragraphs.Count + 1;
            // When the range starts at position 0 the before-range is empty, so the result is
            // fixed at 1 instead of relying on the paragraph count of an empty range.
            if (beforeRange.End == 0)
            {
                firstParagraphNumber = 1;
            }

            // Releases the temporary COM range created above; it is not used afterwards.
            Marshal.ReleaseComObject(beforeRange);

            return firstParagraphNumber;
        }

        /// <summary>
        /// Returns the analysis context, or null when any exception is caught. Each failure is
        /// logged and reported here, so callers only need to check for null. The stopwatch first
        /// measures preparation, then the request and response.
        /// </summary>
        private async Task<IAnalysisContextWordUi> Analyze(AnalysisInitiatingAction initiatingAction, Microsoft.Office.Interop.Word.Range range, bool isForcedStoryType = false, EStoryType forcedStoryType = EStoryType.None, List<string> relatedDocumentsNames = null, bool partialScan = false)
        {
            IAnalysisContextWordUi analysisContextWordUi = null;
            try
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                IsDocumentChanged = false;
                Error = string.Empty;
                FireEvent(AnalysisStarted);

                await UpdateUiInstantly(); //to ensure AnalysisStarted event is processed before control is freed up to other tasks

                bool showHiddenText = false;
                ETrackChangesView trackChangesView = ETrackChangesView.None;
                // Runs on the dispatcher's thread and blocks until both Word view settings have
                // been read.
                _dispatcher.Invoke(() =>
                {
                    showHiddenText = DocumentObject.IsShowHiddenText();
                    trackChangesView = DocumentObject.GetTrackChangesView();
                });

                List<DocumentXml> documents = new List<DocumentXml>();
                // Set analyzed documents name
                if (relatedDocumentsNames != null)
                    RelatedDocumentsNames = relatedDocumentsNames;
                // Related documents from an earlier run are reused when none are passed. Each
                // listed name costs one coordinator request.
                if (RelatedDocumentsNames.Count > 0)
                {
                    List<DocumentXml> linkedDocuments = await GetLinkedDocumentsXmlAsync(RelatedDocumentsNames);
                    documents.AddRange(linkedDocuments);
                }

                // Empty entries are dropped: for example "A,,B" yields the two tiles A and B.
                string[] hiddenTiles = Configuration.HiddenTiles.Split(new[] { ","}, StringSplitOptions.RemoveEmptyEntries);
                AnalysisResultSet resultsToInclude;

                // InitialScanAll requests all result sets and SelectAllTiles requests none. Both
                // become the stored set that other actions reuse.
                if ((initiatingAction == AnalysisInitiatingAction.InitialScanAll) || (initiatingAction == AnalysisInitiatingAction.SelectAllTiles))
                {
                    resultsToInclude = initiatingAction == AnalysisInitiatingAction.InitialScanAll ? AnalysisResultSet.All : AnalysisResultSet.None;
                    _lastAnalysisResultSet = resultsToInclude;
                }
                else
                {
                    resultsToInclude = _lastAnalysisResultSet;
                }

                // Preparation time includes the 20 ms UI yield and the fetching of linked-document
                // XML.
                long elapsedPreparationTime = stopWatch.ElapsedMilliseconds;

                stopWatch.Restart();
                Task<IAnalysisContextWordUi> apiCall = ApiClient.PerformAnalysis(
                    DocumentObject,
                    documents,
                    SymenexProductToEProductType(Configuration.Product),
                    showHiddenText,
                    trackChangesView,
                    Configuration.ApplicationVersion,
                    Configuration.InternalClientVersion,
                    hiddenTiles.ToList(),
                    resultsToInclude,
                    _authoritiesService.CategoryToAuthorityType.Select(authority => new WordCategoryInfo(authority.Key, authority.Value)).ToList(),
                    _dispatcher,
                    range,
                    partialScan,
                    isForcedStoryType,
                    forcedStoryType,
                    Configuration.AnalysisLanguage);
                documents = null;

                // Raised after the request task has started but before it is awaited.
                FireEvent(AnalysisRequestSent);

                IAnalysisContextWordUi result = await apiCall;
                analysisContextWordUi = result;
                FireEvent(AnalysisResponseJustReceived);

                await UpdateUiInstantly(); //to ensure AnalysisResponseJustReceived event is processed before control is freed up to other tasks
                // Transmission time includes the 20 ms UI yield that follows the response.
                long elapsedTransmissionTime = stopWatch.ElapsedMilliseconds;

                // The raw XML size comes from the context and drives both the size category and
                // the byte measurement in the metrics.
                ReportMetrics(analysisContextWordUi.AnalysisResponse, DocumentObject.Name, analysisContextWordUi.RawXmlSize, initiatingAction, elapsedTransmissionTime, elapsedPreparationTime);
                SetItemGroupId(analysisContextWordUi.AnalysisResponse.Response);
            }
            catch (NotAuthorizedException ex)
            {
                _logger.RecordException(ex);
                FireEvent(NotAuthorizedExceptionThrown);
            }
            catch (TaskCanceledException ex)
            {
                _logger.RecordException(ex);
                Error = Resources.ErrorMessageRequestTimeout;
                OnExceptionThrown(Error);
            }
            catch (HttpRequestException ex)
            {
                _logger.RecordException(ex);

                Error = string.Format(Resources.ErrorMessageUnableToReachServer, Configuration.ServerBaseAddress);
                OnExceptionThrown(Error);
            }
            catch (ResponseDeserializationException ex)
            {
                _logger.RecordException(ex);

                // Offline installations get their own wording of the deserialization error. Both
                // wordings are formatted with the product name.
                string message = Configuration.InstallType == InstallationType.Offline ? Resources.ErrorMessageResponseDeserializationForOffline : Resources.ErrorMessageResponseDeserialization;

                Error = string.Format(message, Configuration.ProductName);
                OnExceptionThrown(Error);
            }
            catch (BadResponseException ex)
            {
                ProcessBadResponseException(ex);
                FireEvent(BadResponse);
            }
            catch (ApiException ex)
            {
                _logger.RecordException(ex);

                Error = string.Format(Resources.ErrorMessageUnableToReachServer, Configuration.ServerBaseAddress);
                OnExceptionThrown(Error);
            }
            catch (CorruptRelatedDocumentException ex)
            {
                _logger.RecordException(ex);
                // Dropping the corrupted name means the next run no further requests it. No Error
                // is set; the UI is told through CorruptedRelatedDocument instead.
                RelatedDocumentsNames.Remove(ex.DocumentName);

                OnCorruptedRelatedDocument(ex.DocumentName);
            }
            catch (CorruptDocumentException ex)
            {
                _logger.RecordException(ex);
                Error = string.Format(Resources.ErrorMessageCorruptedDocument, Configuration.AboutInfoEmail);
                OnExceptionThrown(Error);
            }
            catch (CorruptGraphicsException ex)
            {
                _logger.RecordException(ex);
                Error = string.Format(Resources.ErrorMessageCorruptedGraphics, Configuration.AboutInfoEmail);
                OnExceptionThrown(Error);
            }
            catch (GetXmlOutOfMemoryException ex)
            {
                _logger.RecordException(ex);
                Error = string.Format(Resources.ErrorMessageGetXmlOutOfMemoryException, Configuration.AboutInfoEmail);
                OnExceptionThrown(Error);
            }
            catch (Exception ex)
            {
                _logger.RecordException(ex);
                Error = ex.InnerMessagesCombined();
                OnExceptionThrown(Error);
            }

            // The server version is stored even for unsuccessful contexts. The hierarchy and
            // first-time flag change only on success.
            if (analysisContextWordUi != null)
            {
                Configuration.ServerVersion = analysisContextWordUi.ServerVersion;
                if (analysisContextWordUi.IsSuccess)
                {
                    DocumentReferencesHierarchy = analysisContextWordUi.DocumentReferencesHierarchy;
                    IsFirstTimeAnalysing = false;

                    // Server messages are never shown for LiveLink runs, so background analysis
                    // does not open dialogs.
                    if (analysisContextWordUi.Messages != null && initiatingAction != AnalysisInitiatingAction.LiveLink)
                        DisplayMessages(analysisContextWordUi);
                }
            }

            return analysisContextWordUi;
        }

        /// <summary>
        /// Three licence variants share one product type. Any product not listed maps to Unknown.
        /// </summary>
        private EProductType SymenexProductToEProductType(SymenexProduct product)
        {
            EProductType productType = EProductType.Unknown;

            switch (product)
            {
                case SymenexProduct.AppRiskWordPro:
                case SymenexProduct.AppRiskWord:
                case SymenexProduct.Trial:
                    productType = EProductType.AppRiskWord;
                    break;

                case SymenexProduct.AppRiskWord2015:
                    productType = EProductType.AppRiskWord2015;
                    break;

                case SymenexProduct.iForensics:
                    productType = EProductType.iForensics;
                    break;

                case SymenexProduct.AppRiskWord365:
                    productType = EProductType.AppRiskWord365;
                    break;
            }

            return productType;
        }

        /// <summary>
        /// Runs on a thread-pool thread and uses one coordinator session for all requests. A reply
        /// with one entry means no content was delivered; with two entries, the second is the XML
        /// or a corruption notice. Replies of any other size are neither added nor removed.
        /// </summary>
        private Task<List<DocumentXml>> GetLinkedDocumentsXmlAsync(List<string> documentsToProcess)
        {
            return Task.Run(() =>
            {
                List<DocumentXml> documentsXml = new List<DocumentXml>();
                using (CoordinatorClient coordinator = new CoordinatorClient())
                {
                    coordinator.Subscribe(Application.Word, Operation.Analysis);
                    List<string> documentsToRemove = new List<string>();
                    foreach (string documentToProcess in documentsToProcess)
                    {
                        CoordinatorData data = new CoordinatorData();
                        data.TargetApplication = Application.Word;
                        data.TargetOperation = Operation.Analysis;
                        data.TargetId = documentToProcess;
                        if (data.Data == null)
                            data.Data = new List<string>();
                        data.Data.Add("DocumentXml");

                        // A failed send removes that name and stops the loop, so the remaining
                        // documents are left out of this run but stay in the list.
                        if (coordinator.SendCoordinatorEvent(ref data))
                        {
                            if (data.Data != null)
                            {
                                if (data.Data.Count == 1)
                                    documentsToRemove.Add(documentToProcess);
                                else if (data.Data.Count == 2)
                                {
                                    // On a corruption notice the session is closed and the
                                    // exception skips the pruning loop below; the caller's catch
                                    // then removes that name.
                                    if (data.Data[1].StartsWith(Resources.CoordinatorMessageDocumentCorruptedPrefix))
                                    {
                                        CoordinatorCloseCommunication(coordinator);
                                        throw new CorruptRelatedDocumentException(null, documentToProcess);
                                    }

                                    documentsXml.Add(new DocumentXml(documentToProcess, data.Data[1]));
                                }
                            }
                        }
                        else
                        {
                            documentsToRemove.Add(documentToProcess);
                            break;
                        }
                    }
                    // Prunes the shared RelatedDocumentsNames list, so later runs stop requesting
                    // documents that delivered nothing.
                    foreach (string startupDocumentName in documentsToRemove)
                        RelatedDocumentsNames.Remove(startupDocumentName);

                    CoordinatorCloseCommunication(coordinator);
                }
                return documentsXml;
            });
        }

        private void CoordinatorCloseCommunication(CoordinatorClient coordinator)
        {
            coordinator.Unsubscribe(Application.Word, Operation.Analysis);
            coordinator.CloseCommunication();
        }

        /// <summary>
        /// Awaiting a short delay hands control back to the dispatcher, so events raised just
        /// before can be handled before analysis continues.
        /// </summary>
        private Task UpdateUiInstantly()
        {
            return Task.Delay(TimeSpan.FromMilliseconds(20));
        }

        /// <summary>
        /// Only Warning and Info messages that have not been shown before pass. Out-of-date
        /// warnings are also dropped once the user has chosen to suppress them.
        /// </summary>
        private bool IsMessageSuit(MicroEngineMessage message)
        {
            if ((message.Severity == Severity.Warning || message.Severity == Severity.Info) && !ServerMessagesSeen.Contains(message.Message))
            {
                if (Configuration.IsWarningOutOfDateMessageSuppressed && message.Message.StartsWith(Resources.WarningMessageVersionOutOfDateIndicator))
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the passing messages with a blank line between each and marks each as seen before
        /// the dialog opens. The dialog runs on the dispatcher thread. The suppression checkbox is
        /// offered only when the text contains the out-of-date indicator.
        /// </summary>
        private void DisplayMessages(IAnalysisContextWord analysisContext)
        {
            List<MicroEngineMessage> filteredMessages = analysisContext.Messages.Where(IsMessageSuit).ToList();

            if (filteredMessages.Any())
            {
                bool addSeparator = false;
                string combinedMessages = string.Empty;
                foreach (MicroEngineMessage message in filteredMessages)
                {
                    if (addSeparator)
                        combinedMessages += "\r\n\r\n";
                    else
                        addSeparator = true;

                    combinedMessages += message.Message;

                    ServerMessagesSeen.Add(message.Message);
                }

                if (!string.IsNullOrEmpty(combinedMessages))
                {
                    bool allowSuppression = combinedMessages.Contains(Resources.WarningMessageVersionOutOfDateIndicator);

                    if (!allowSuppression || !Configuration.IsWarningOutOfDateMessageSuppressed)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            var vm = new SuppressableMessageBoxViewModel(combinedMessages, false, allowSuppression)
                            {
                                CloseButtonText = Resources.ServerDialogCloseButtonText
                            };
                            DialogService.Instance.ShowDialog(vm);

                            // The checkbox value is saved only when the dialog returns a true
                            // result and suppression was offered.
                            if (vm.Result && allowSuppression)
                            {
                                Configuration.IsWarningOutOfDateMessageSuppressed = vm.IsSuppressionChecked;
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Fills in each result's GroupId by looking up its group name among the response's groups.
        /// </summary>
        private void SetItemGroupId(Response response)
        {
            foreach (Result result in response.Lists)
            {
                result.GroupId = GetGroupIdByGroupName(response, result.GroupName);
            }
        }

        /// <summary>
        /// Returns the first group with a matching name, or an empty string when there is none.
        /// </summary>
        private string GetGroupIdByGroupName(Response response, string groupName)
        {
            MicroEngineGroupName group = response.Groups.FirstOrDefault(x => x.GroupName == groupName);
            if (group != null)
                return group.GroupId;
            return string.Empty;
        }

        /// <summary>
        /// Before any successful analysis the server's own exception is reported. After one, a
        /// generic services-down message naming the product is logged and shown instead.
        /// </summary>
        private void ProcessBadResponseException(BadResponseException ex)
        {
            Exception exception = ex;

            if (!IsFirstTimeAnalysing)
            {
                exception = new Exception(string.Format(Resources.ErrorMessageServicesDownAfterAnalisys, Configuration.ProductName));
            }

            _logger.RecordException(exception);

            Error = exception.Message;

            OnExceptionThrown(Error);
        }

        /// <summary>
        /// The session id is a SHA-256 hash of the document name, so runs on the same name share an
        /// id. The event name separates LiveLink runs from manual ones.
        /// </summary>
        private void ReportMetrics(AnalysisResponse response, string documentName, long documentLength, AnalysisInitiatingAction initiatingAction, long elapsedTransmissionTime, long elapsedPreparationTime)
        {
            string documentSessionId = CryptoHelper.HashSha256(documentName);
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                { "DocumentSessionId", documentSessionId },
                { "XML Size (category)", DocumentSizeToSizeGroup(documentLength) },
                { "Web Server Version", response.Version },
                { "AnalysisLanguage", Configuration.AnalysisLanguage }
            };

            Dictionary<string, double> measurements = new Dictionary<string, double>();

            long serviceTotalTime;
            // The service's total time is optional and is added only when the response reports it.
            if (response.Response.ProcessingTimeInMilliseconds.TryGetValue("Service Total", out serviceTotalTime))
            {
                measurements.Add("Time - Service Total (ms)", serviceTotalTime);
            }

            measurements.Add("XML Size (bytes)", documentLength);

            // LogTime receives only the service total and the size, because the per-engine and
            // per-tile entries are added afterwards.
            _logger.LogTime(measurements, documentName);

            // Each engine timing gets a suffix: for example "MicroEngine X" becomes "MicroEngine X
            // Time (ms)".
            foreach (string name in response.Response.ProcessingTimeInMilliseconds.Keys)
            {
                if (name.StartsWith("MicroEngine"))
                {
                    string key = $"{name} Time (ms)";
                    measurements.Add(key, response.Response.ProcessingTimeInMilliseconds[name]);
                }
            }

            // Every tile reports its issue and item counts. The "Risk Assessment" tile's counts
            // are also recorded as the overall totals.
            foreach (MicroEngineTile tile in response.Response.Tiles)
            {
                if (tile.Title == "Risk Assessment")
                {
                    measurements.Add("Total Issues Found", tile.Risk.CountTileIssues);
                    measurements.Add("Total Items Found", tile.Risk.CountTileAllEntries);
                }

                string issuesKey = $"Issues Found - {tile.Title}";
                string itemsKey = $"Items Found - {tile.Title}";

                measurements.Add(issuesKey, tile.Risk.CountTileIssues);
                measurements.Add(itemsKey, tile.Risk.CountTileAllEntries);
            }

            // Total analysis time is preparation plus transmission: for example 120 ms plus 880 ms
            // gives 1000 ms.
            measurements.Add("Time - Analysis (ms)", elapsedTransmissionTime + elapsedPreparationTime);
            measurements.Add("Time - Transmission (ms)", elapsedTransmissionTime);

            _logger.RecordEvent(initiatingAction == AnalysisInitiatingAction.LiveLink ? "Live-Link Analysis" : "Run Manual Analysis", properties, measurements);
        }

        /// <summary>
        /// Each bound is exclusive, so a value equal to a bound falls in the next category.
        /// Example: 74999 is Very Small, while 150000 is Medium.
        /// </summary>
        private string DocumentSizeToSizeGroup(long size)
        {
            string sizeGroup;
            if (size < VerySmallDocumentSize)
            {
                sizeGroup = $"Very Small (0 - {VerySmallDocumentSize})";
            }
            else if (size < SmallDocumentSize)
            {
                sizeGroup = $"Small ({VerySmallDocumentSize} - {SmallDocumentSize})";
            }
            else if (size < MediumDocumentSize)
            {
                sizeGroup = $"Medium ({SmallDocumentSize} - {MediumDocumentSize})";
            }
            else if (size < LargeDocumentSize)
            {
                sizeGroup = $"Large ({MediumDocumentSize} - {LargeDocumentSize})";
            }
            else
            {
                sizeGroup = $"Very Large ({LargeDocumentSize} and larger)";
            }
            return sizeGroup;
        }

        /// <summary>
        /// Raises ExceptionThrown with the message, if any handler is attached. Callers set Error
        /// first.
        /// </summary>
        protected void OnExceptionThrown(string errorMessage)
        {
            ExceptionThrown?.Invoke(this, new DataExceptionEventArgs(errorMessage));
        }

        protected void OnNewResponse(NewResponseEventArgs e)
        {
            NewResponse?.Invoke(this, e);
        }

        /// <summary>
        /// Passes the document name, not an error text, through DataExceptionEventArgs.
        /// </summary>
        protected void OnCorruptedRelatedDocument(string documentName)
        {
            CorruptedRelatedDocument?.Invoke(this, new DataExceptionEventArgs(documentName));
        }
    }
}
