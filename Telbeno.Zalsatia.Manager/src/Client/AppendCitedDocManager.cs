/*
 * Finds citations in a document through a remote service, then builds an appendix for a Word
 * document. Each cited document's full text is fetched in parallel and written after a page break
 * at the end of the document, under its citation. AppendCitedCases drives the work in a fixed
 * order. GetContentForAppendCitedDocs maps citations to document ranges, merges duplicates and
 * calls CreateProcessFullDocThreads. That method stores every retrieved text on the first list
 * entry's fullDocContentList, where AppendFullDocContents later reads it. Failures collect in one
 * dictionary, passed by ref and keyed by citation text, which is shown in an error report at the
 * end.
 */
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Services;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Logger;
using System;
using System.Web;
using Telbeno.Zalsatia.Manager;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using DataFormats = System.Windows.Forms.DataFormats;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Dialogs;

namespace Telbeno.ZALSATIA.Manager.Client
{
	public partial class AppendCitedDocManager : MinerexManager
	{

		/// <summary>
		/// Set only by the two-argument constructor; InvalidateRibbon skips its call while this is
		/// null.
		/// </summary>
		private Microsoft.Office.Core.IRibbonUI m_ribbon;

		/// <summary>
		/// Word application used by DisplayWarningMessage to activate Word before and after showing
		/// a warning; set only by the two-argument constructor.
		/// </summary>
		private Microsoft.Office.Interop.Word.Application _application;

		/// <summary>
		/// Cleared at the start of each AppendCitedCases call and returned from all of its paths,
		/// so callers get this shared instance rather than a new collection.
		/// </summary>
		public Collection<CitationRangeFont> m_citationRangeFonts = new Collection<CitationRangeFont>();

		public AppendCitedDocManager()
		{
		}

		/// <summary>
		/// Use this constructor when warnings or ribbon updates are needed; the parameterless one
		/// leaves both fields null.
		/// </summary>
		public AppendCitedDocManager(Microsoft.Office.Core.IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
		{
			m_ribbon = ribbon;
			_application = Application;
		}

		/// <summary>
		/// Returns the service's citation list, or null when a web error, another exception or a
		/// non-rethrown aggregate failure occurs, so callers must test for null.
		/// </summary>
		public List<DocToolsCite> FindCitations(AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel, MinerexServiceClient minerexServiceObj)
		{
			List<DocToolsCite> _citationList = new List<DocToolsCite>();
			try
			{
				if (!string.IsNullOrEmpty(operation))
				{
					// The caller's "appendciteddocs" name is replaced by the enum name that the
					// service expects for this operation; any other value is sent unchanged.
					if (operation.Equals("appendciteddocs", StringComparison.OrdinalIgnoreCase))
					{
						operation = Telbeno.Zalsatia.Common.DocumentOperation.ValidateScanCitationsForAppendedCitations.ToString();
					}
				}

				// The request carries the document text held by the base manager, with
				// jurisdiction fixed to "1" and only citation entities asked for.
				ErrdDtRequest errdDTRequestData = new ErrdDtRequest
				{
					JurisdictionId = "1",
					HtmlText = DocumentText,
					Document = pDoc,
					Operation = operation,
					EntitySourceNames = "citation"
				};
				// The endpoint path is appended to the client's base URL, so ServiceUrl should not
				// end with a slash.
				string serviceUrl = minerexServiceObj.ServiceUrl + "/ERRDService/Process/ACDCitations";
				// Passing CancelToken in this mdethod invocation would help to cancel request while calling server operations
				_citationList = minerexServiceObj.FindEntitiesAndCitations(serviceUrl, errdDTRequestData, progressViewModel, progressViewModel.CancelToken);
			}
			catch (JobSubmissionServerException)
			{
				// A fresh exception carrying the operation name is thrown, so the caller sees
				// which operation failed but not the original stack.
				throw new JobSubmissionServerException(operation);
			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException();
			}
			catch (AggregateException aggrException)
			{
				// Authentication and job-submission failures inside the aggregate are rethrown to
				// the caller. Any other inner exception is logged and marked handled, so null is
				// returned.
				aggrException.Handle(exc =>
				{
					if (exc is TelbenoAuthenticationException)
					{
						throw new TelbenoAuthenticationException();
					}
					else if (exc is JobSubmissionServerException)
					{
						throw exc;
					}
					AddInTrace.WriteException(exc);
					return true;
				});
				// Reached only when Handle returns normally, meaning every inner exception was
				// logged.
				return null;
			}
			catch (WebException exWeb)
			{
				// Network failures are logged and reported as null rather than rethrown.
				AddInTrace.WriteException(exWeb);
				return null;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}

			return _citationList;
		}

		/// <summary>
		/// Closes the progress screen itself on success, on the no-citation path and on errors, and
		/// shows any failure report before returning.
		/// </summary>
		public Collection<CitationRangeFont> AppendCitedCases(IOfficeWindow researcher, ProgressForm progressScreen
			, List<DTCitations> citesList, Context zalsatiaContext, Microsoft.Office.Interop.Word.Document currentDocument, ProgressFormViewModel progressView)

		{
			Dictionary<string, string> retrievalFailedCitations = new Dictionary<string, string>();
			// Clearing first keeps entries from a previous call out of this result.
			m_citationRangeFonts.Clear();
			try
			{
				// A cancelled run returns before any document change and leaves the progress
				// screen open.
				if (progressScreen.CancelToken.IsCancellationRequested)
				{
					return m_citationRangeFonts;
				}
				//Code for no citations
				if (zalsatiaContext.CitationCount <= 0)
				{  // Close progress bar if no citation and show error message 
					// The progress screen is closed first so the warning box is not hidden behind
					// it.
					progressScreen.Close();
					DisplayWarningMessage(CommonFunctions.GetFromResource("NoCitations"));
					return m_citationRangeFonts;
				}
				// Lets queued UI messages run so the progress screen repaints before the long
				// retrieval starts.
				Application.DoEvents();

				List<FullDocCiteListResult> fullDocCiteListResult = new List<FullDocCiteListResult>();

				// Retrieval must finish first: it fills the content dictionary that the next call
				// reads, and it may replace retrievalFailedCitations with a new dictionary through
				// the ref chain.
				GetContentForAppendCitedDocs(zalsatiaContext, citesList, progressView, ref fullDocCiteListResult, ref retrievalFailedCitations);

				// Adds a failure entry for each deduplicated citation whose retrieved text is
				// empty or missing, on top of those recorded during retrieval.
				AppendFullDocContents(researcher, fullDocCiteListResult, currentDocument, progressView, ref retrievalFailedCitations);

				progressScreen.Close(); //the PROGRESS BAR CLOSING STATEMENT

				// The report lists each failed citation text with its reason.
				if (retrievalFailedCitations.Count > 0)
				{
					AppendCitedDocErrorReport errorReportingTool = new AppendCitedDocErrorReport(retrievalFailedCitations);
					errorReportingTool.ShowDialog();
				}
			}
			catch (COMException comEx)
			{
				if (progressScreen != null)
				{

					researcher.ProgressBar = null;
					progressScreen.Close();
				}

				AddInTrace.WriteException(comEx);

				// This one COM error code gets the fixed page-limit message; every other COM error
				// shows the generic resource text.
				if (comEx.ErrorCode == -2146822134)
				{
					MessageBox.Show("We are unable to insert documents for all citations into the appendix because your document exceeded the maximum number of pages that Microsoft® Word supports."
						, "Telbeno® for Microsoft® Office", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					MessageBox.Show(CommonFunctions.GetFromResource("AppendCitedDocError")
					   , CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK
					   , MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
				}
			}
			catch (Exception ex)
			{

				if (progressScreen != null)
				{

					researcher.ProgressBar = null;
					progressScreen.Close();
				}

				AddInTrace.WriteException(ex);
				MessageBox.Show(CommonFunctions.GetFromResource("AppendCitedDocError")
					, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK
					, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
			}
			return m_citationRangeFonts;
		}

		/// <summary>
		/// Builds one entry per distinct document id, carrying every range that cites that
		/// document, then retrieves the texts. Unresolved citations are recorded as failures. Any
		/// exception is logged and rethrown to AppendCitedCases.
		/// </summary>
		private void GetContentForAppendCitedDocs(Context zalsatiaContext, List<DTCitations> citeList, ProgressFormViewModel progressView, ref List<FullDocCiteListResult> fullDocCiteListResults, ref Dictionary<string, string> retrievalFailedCitations)
		{
			try
			{
				List<FullDocCiteListResult> fullDocCiteList = new List<FullDocCiteListResult>();
				// For ACD Enhanced fj edition
				if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == 1000213)
				{
					// For this adaptation value, ranges come from the matching citeList entry
					// rather than from offsets. First() throws when no citeList entry has
					// CitationIndex equal to the citation's Id, ending the whole run through the
					// catch below.
					fullDocCiteList = zalsatiaContext.Citations.AsEnumerable()
							   .Select(user => new FullDocCiteListResult
							   {
								   DocumentUrl = user.HrefMulti,
								   DocIDValue = user.DocumentId,
								   CitedTextValue = user.GetCitedDocsFullText,//Code for enhanced - Slice and Dice from ERR Pane or from Full Right Panel Snippet
								   IsSingleDoc = user.IsSingleDoc,
								   LCAUrl = user.CiteUrl,
								   CustomFilter = user.CustomFilter,
								   Id = Convert.ToInt32(user.Id),
								   RangeList = new List<CiteRange> { new CiteRange
							   {
								   Start =Convert.ToInt32(citeList.Where(cite=>cite.CitationIndex == Convert.ToInt32(user.Id)).Select(cite=>cite.Start).First()),
								   End = Convert.ToInt32(citeList.Where(cite=>cite.CitationIndex == Convert.ToInt32(user.Id)).Select(cite=>cite.End).First())
							   } }
							   }).ToList();
				}
				else
				{
					// Otherwise each offset becomes a document range through GetRangePoint, so a
					// point that cannot be mapped comes back as -1.
					fullDocCiteList = zalsatiaContext.Citations.AsEnumerable()
							   .Select(user => new FullDocCiteListResult
							   {
								   DocumentUrl = user.HrefMulti,
								   DocIDValue = user.DocumentId,
								   CitedTextValue = user.Name,
								   IsSingleDoc = user.IsSingleDoc,
								   LCAUrl = user.CiteUrl,
								   CustomFilter = user.CustomFilter,
								   Id = Convert.ToInt32(user.Id),
								   RangeList = user.Offsets.Select(o => new CiteRange
								   {
									   Start = GetRangePoint(o.Position, zalsatiaContext),
									   End = GetRangePoint(o.Position + o.Length, zalsatiaContext),
								   }).ToList()
							   }).ToList();
				}



				// Merges ranges for documents cited more than once. For example, citations Id 3
				// and Id 7 with the same doc id end with citation 3 holding [range of 3, range of
				// 7]. Only the first range of each citation is kept.
				foreach (var group in fullDocCiteList.GroupBy(Doc => Doc.DocIDValue))
				{
					if (!string.IsNullOrEmpty(group.Key) && group.Count() > 1)
					{
						List<CiteRange> lstCiteRange = new List<CiteRange>();
						foreach (FullDocCiteListResult groupedDoc in group)
						{
							lstCiteRange.Add(groupedDoc.RangeList.First());
						}
						// The first element in the list with the group's first Id is the group's
						// first member, so the merged ranges land on the entry that the next step
						// keeps.
						fullDocCiteList.Where(cite => cite.Id == group.First().Id).First().RangeList = lstCiteRange;
					}
				}

				// Keeps only the first entry per doc id, which holds the merged ranges. Entries
				// with an empty doc id are dropped, and the rest are ordered by Id, which sets the
				// appendix order.
				fullDocCiteListResults = fullDocCiteList.GroupBy(Doc => Doc.DocIDValue).Select(Doc => Doc.First()).Where(Doc => !string.IsNullOrEmpty(Doc.DocIDValue)).OrderBy(Doc => Doc.Id).ToList();

				if (fullDocCiteListResults.Count > 0)
				{
					// Must run before the failure entries below are added, since retrieval may
					// swap in a new dictionary and earlier entries would then be lost.
					CreateProcessFullDocThreads(progressView, ref fullDocCiteListResults, ref retrievalFailedCitations);
				}

				// Citations without a doc id, one per distinct cited text, are the ones that could
				// not be resolved to a document.
				List<FullDocCiteListResult> lstCitations = fullDocCiteList.GroupBy(Doc => Doc.CitedTextValue).Select(Doc => Doc.First()).Where(cite => string.IsNullOrEmpty(cite.DocIDValue)).ToList();
				foreach (var citation in lstCitations)
				{
					// The reason depends on the search URL: a case search with a custom filter
					// becomes a table case, a statutes search with a filter becomes multiple
					// results, and anything else is not available. Each ContainsKey guard stops a
					// duplicate-key exception when the same text is already recorded.
					if (!citation.IsSingleDoc)//Code for Full Citation Name
					{
						if (!string.IsNullOrEmpty(citation.LCAUrl) && citation.LCAUrl.Contains("/LegalSearchResults/GetSearchResults/cases") &&
								   !string.IsNullOrEmpty(citation.CustomFilter) && !retrievalFailedCitations.ContainsKey(citation.CitedTextValue))
						{
							retrievalFailedCitations.Add(citation.CitedTextValue, "Table Case Citation");
						}
						else if (!string.IsNullOrEmpty(citation.LCAUrl) && citation.LCAUrl.Contains("/LegalSearchResults/GetSearchResults/statutes-legislation") &&
								   !string.IsNullOrEmpty(citation.CustomFilter) && !retrievalFailedCitations.ContainsKey(citation.CitedTextValue))
						{
							retrievalFailedCitations.Add(citation.CitedTextValue, "Multiple Results Found");
						}
						else if (!retrievalFailedCitations.ContainsKey(citation.CitedTextValue))
						{
							retrievalFailedCitations.Add(citation.CitedTextValue, "Document not available on Telbeno®");
						}
					}
					else if (!retrievalFailedCitations.ContainsKey(citation.CitedTextValue))
					{
						// A single-document citation that still has no doc id is reported as
						// unresolved.
						retrievalFailedCitations.Add(citation.CitedTextValue, "Unable to Resolve");
					}
				}
			}
			catch (Exception exc)
			{
				AddInTrace.WriteException(exc);
				// The exception is logged here and rethrown, so AppendCitedCases logs it again and
				// shows the generic error.
				throw;
			}
		}

		/// <summary>
		/// Maps a text offset to a document position through the first binder whose offset span
		/// contains it, ends included. It returns -1 when no binder matches and 0 on an exception.
		/// </summary>
		int GetRangePoint(int offsetPosition, Context zalsatiaContext)
		{
			try
			{
				RangeOffsetBinder range = null;
				// The test is OffsetStart <= offset <= OffsetEnd, so when two spans share a
				// boundary the earlier binder in the list wins.
				range = zalsatiaContext.CitationRangeOffsets.Where(p => p.OffsetStart <= offsetPosition && !(p.OffsetEnd < offsetPosition)).FirstOrDefault();

				if (range == null)
				{
					return -1;
				}
				int offsetStart = range.OffsetStart,
					rangeStart = range.RangeStart,
					rangePoint = 0;
				// Maps linearly when the offset span is no longer than the range span, or exactly
				// 2 longer. Example: offsets 100..120 with range 50..70 send offset 105 to 55.
				if ((range.OffsetEnd - range.OffsetStart) <= (range.RangeEnd - range.RangeStart) || (range.OffsetEnd - range.OffsetStart) == ((range.RangeEnd - range.RangeStart) + 2))
				{
					rangePoint = offsetPosition - offsetStart + rangeStart;
				}
				else
				{
					// Otherwise it snaps to an end. Example: offsets 100..150 with range 50..60
					// send offset 150 to 60, and 120 or any other inner offset to 50.
					rangePoint = range.OffsetEnd == offsetPosition ? range.RangeEnd : range.RangeStart;
				}

				return rangePoint;
			}
			catch (Exception exc)
			{
				AddInTrace.WriteException(exc);
				// Returns 0 rather than -1, so a failure here maps to the document start instead
				// of "not found".
				return 0;
			}
		}

		/// <summary>
		/// Fetches each document's text in parallel and stores all texts on
		/// fullDocCiteList[0].fullDocContentList, keyed by doc id. Timeouts are reported by
		/// replacing retrievalFailedCitations. Nothing is fetched or replaced when the thread limit
		/// setting does not parse as an integer or the list is empty.
		/// </summary>
		void CreateProcessFullDocThreads(ProgressFormViewModel progressView, ref List<FullDocCiteListResult> fullDocCiteList, ref Dictionary<string, string> retrievalFailedCitations)
		{
			Dictionary<string, string> fullDocContentList = new Dictionary<string, string>();
			Dictionary<string, string> retrievalFailedList = new Dictionary<string, string>();
			object syncRoot = new object();
			double progressPercentage = 0;
			double progressValue = 0.0;
			try
			{
				int GetFullDocProcessMaxDegreeOfParallelism;
				// The configured value is used directly as MaxDegreeOfParallelism.
				if (Int32.TryParse(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FullDocRetrievalThreadLimit"), out GetFullDocProcessMaxDegreeOfParallelism)
					&& fullDocCiteList != null && fullDocCiteList.Count() > 0)
				{
					// Only the first entry holds the content dictionary; AppendFullDocContents
					// looks for it there.
					fullDocCiteList[0].fullDocContentList = new Dictionary<string, string>();
					progressView.UpdateProgress("RetrievingDoc");
					int retrivalCounter = 0;

					// Each finished document adds an equal share of 100. Example: 4 documents add
					// 25 each, reaching 100 after the fourth.
					if (fullDocCiteList.Count == 1)
					{
						progressValue = 100.0;
					}
					else
					{
						progressValue = 100.0 / fullDocCiteList.Count;
					}
					ParallelOptions options = new ParallelOptions();
					options.MaxDegreeOfParallelism = GetFullDocProcessMaxDegreeOfParallelism;

					List<FullDocCiteListResult> citeList = fullDocCiteList.ToList();

					// The loop runs on a separate task while this thread waits, so the progress
					// callbacks below can reach the UI dispatcher.
					Task.Factory.StartNew(() =>
					{
						Parallel.ForEach(citeList, options, cite =>
						{
							if (!string.IsNullOrEmpty(cite.DocIDValue))
							{
								string citationName = cite.CitedTextValue;
								string lniTerm = cite.DocIDValue;
								string documentURL = cite.DocumentUrl;
								// The lock is needed because Dictionary is not safe for concurrent
								// writes; an empty placeholder is stored before the slow call.
								lock (syncRoot)
								{
									if (!fullDocContentList.ContainsKey(lniTerm))
									{
										fullDocContentList.Add(lniTerm, "");
									}
								}
								// Runs outside the lock so several retrievals can proceed at once.
								var retrievedDocContent = RetrieveFullDocContent(citationName, lniTerm, documentURL, fullDocContentList);
								lock (syncRoot)
								{
									if (fullDocContentList.ContainsKey(lniTerm) && !string.IsNullOrEmpty(retrievedDocContent))
									{

										// A "Response Code:" reply is treated as no content. Only
										// "Response Code:504" is recorded, as a timeout; other
										// codes are left for the append step to report as failed.
										if (retrievedDocContent.StartsWith("Response Code:"))
										{
											if (retrievedDocContent.Equals("Response Code:504") && !retrievalFailedList.ContainsKey(citationName))
											{
												retrievalFailedList.Add(citationName, "Document Retrieval Timed Out");
											}
											retrievedDocContent = "";
										}
										fullDocContentList[lniTerm] = retrievedDocContent;
									}
								}
								// The counter and percentage change only inside dispatcher
								// callbacks, which a Dispatcher runs one at a time on its own
								// thread.
								UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
								{
									retrivalCounter++;
									progressPercentage += progressValue;
									progressView.UpdateProgress(Convert.ToInt32(progressPercentage), String.Format("{0} ({1} of {2})", "RetrievingDoc", retrivalCounter, citeList.Count));

								}));

							}
							System.Windows.Forms.Application.DoEvents();
						});

					}).WaitWithPumping();
					// Replaces the caller's dictionary through ref with one that holds only the
					// timeouts; entries the caller added before this call are dropped.
					retrievalFailedCitations = retrievalFailedList;

					foreach (var cite in fullDocCiteList)
					{
						// Doc ids are unique after the earlier deduplication, and each has a
						// placeholder, so the lookup finds one value and Add does not collide.
						fullDocCiteList[0].fullDocContentList.Add(cite.DocIDValue, fullDocContentList.Where(c => c.Key == cite.DocIDValue).Select(c => c.Value).First().ToString());
					}
				}
				System.Windows.Forms.Application.DoEvents();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				throw;
			}

		}
		/// <summary>
		/// Appends each retrieved document to the end of the current document, one per page, headed
		/// by its citation; a citation whose document came back empty is added to the failures.
		/// </summary>
		private void AppendFullDocContents(IOfficeWindow researcher, List<FullDocCiteListResult> fullDocCiteList, Microsoft.Office.Interop.Word.Document currentDocument,
			ProgressFormViewModel progressView, ref Dictionary<string, string> retrievalFailedCitations)
		{
			// When the list is empty, or retrieval never built the dictionary, an empty one is
			// used, so every citation counts as a failure.
			Dictionary<string, string> contents = fullDocCiteList.Count > 0 && fullDocCiteList[0].fullDocContentList != null ? fullDocCiteList[0].fullDocContentList : new Dictionary<string, string>();
			foreach (FullDocCiteListResult cite in fullDocCiteList)
			{
				string content;
				// The generic failure reason is added only when none exists, so a timeout recorded
				// earlier keeps its more specific text.
				if (cite.DocIDValue == null || !contents.TryGetValue(cite.DocIDValue, out content) || string.IsNullOrEmpty(content))
				{
					if (!string.IsNullOrEmpty(cite.CitedTextValue) && !retrievalFailedCitations.ContainsKey(cite.CitedTextValue))
						retrievalFailedCitations.Add(cite.CitedTextValue, CommonFunctions.GetFromResource("RetrievalFailed"));
					continue;
				}
				// The end of the content is collapsed to and the break inserted there.
				Microsoft.Office.Interop.Word.Range end = currentDocument.Content;
				end.Collapse(Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd);
				object pageBreak = Microsoft.Office.Interop.Word.WdBreakType.wdPageBreak;
				end.InsertBreak(ref pageBreak);
				// The end is fetched again so the text goes after the page break just added.
				end = currentDocument.Content;
				end.Collapse(Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd);
				// Tags are stripped by regex and entities decoded, so only plain text is inserted.
				// The citation text forms its own paragraph above the document body.
				end.InsertAfter(cite.CitedTextValue + "\r" + HttpUtility.HtmlDecode(Regex.Replace(content, "<[^>]+>", string.Empty)));
				System.Windows.Forms.Application.DoEvents();
			}
		}

		/// <summary>
		/// Delegates to GetCSRFullDocument, so a service failure reaches the parallel loop as an
		/// empty string.
		/// </summary>
		private string RetrieveFullDocContent(string citationName, string lniTerm, string documentURL, Dictionary<string, string> fullDocContentDictonary)
		{
			string result = string.Empty;
			result = GetCSRFullDocument(citationName, documentURL, lniTerm);
			return result;
		}

		// This method will take the documentation URL / LNITEM as parameter and return the full doc content.
		public string GetCSRFullDocument(string inputCitation, string inputDocumentURL, string inputLNITerm)
		{
			string fullDocContent = string.Empty;
			// A new service client is created for each call, so parallel retrievals do not share
			// one client.
			ERRDServiceClient client = new ERRDServiceClient();
			DocumentRequest docReq = new DocumentRequest();
			docReq.Citation = inputCitation;
			docReq.DocumentUrl = inputDocumentURL;
			docReq.LniTerm = inputLNITerm;
			docReq.Instrumentationdata = populateInstrumentationData("appendCitedDoc");
			// Overrides the client name after the helper has filled in the instrumentation data.
			docReq.Instrumentationdata.ClientUsed = "VSTO Client";

			try
			{
				fullDocContent = client.GetCSRFullDocument(docReq);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				// Any service error is logged and turned into an empty string, which later counts
				// as a failed retrieval.
				fullDocContent = String.Empty;
			}
			return fullDocContent;
		}

		/// <summary>
		/// Copies the helper's prepared instrumentation fields onto the request's contract type,
		/// field by field.
		/// </summary>
		private BRALATRA.ZALSATIA.Shared.Contracts.Data.InstrumentationDataRequest populateInstrumentationData(string classType)
		{
			BRALATRA.ZALSATIA.Shared.Contracts.Data.InstrumentationDataRequest instrumentationdata = new BRALATRA.ZALSATIA.Shared.Contracts.Data.InstrumentationDataRequest();
			Telbeno.Zalsatia.Common.InstrumentationData instrumentationDataTemp = new Telbeno.Zalsatia.Common.InstrumentationData();
			// The functionality name is fixed for every call, and the app type is always Word.
			instrumentationDataTemp = Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Zalsatia_Open_Full_Document_from_Table_of_Case_Citations_in_Appendix.ToString()
				, null, OfficeAppType.Word.ToString(), null, null, null, null, null);
			instrumentationdata.Functionality = instrumentationDataTemp.Functionality;
			instrumentationdata.Category = instrumentationDataTemp.Category;
			instrumentationdata.UserId = instrumentationDataTemp.UserId;
			instrumentationdata.Timestamp = instrumentationDataTemp.Timestamp;
			instrumentationdata.AppType = instrumentationDataTemp.AppType;
			instrumentationdata.ZalsatiaVersion = instrumentationDataTemp.ZalsatiaVersion;
			instrumentationdata.Details = instrumentationDataTemp.Details;
			instrumentationdata.LNGUID = instrumentationDataTemp.LNGUID;
			instrumentationdata.HostName = instrumentationDataTemp.HostName;
			instrumentationdata.Resource = instrumentationDataTemp.Resource;
			instrumentationdata.Ip = instrumentationDataTemp.Ip;
			instrumentationdata.OS = instrumentationDataTemp.OS;
			instrumentationdata.Citation = instrumentationDataTemp.Citation;
			instrumentationdata.ContentType = instrumentationDataTemp.ContentType;
			instrumentationdata.Details = instrumentationDataTemp.Details;
			instrumentationdata.DocIdPage = instrumentationDataTemp.DocIdPage;
			instrumentationdata.HomeCSI = instrumentationDataTemp.HomeCSI;
			instrumentationdata.OfficeVersion = instrumentationDataTemp.OfficeVersion;
			instrumentationdata.ScreenResolution = instrumentationDataTemp.ScreenResolution;
			instrumentationdata.WebId = instrumentationDataTemp.WebId;
			return instrumentationdata;
		}


		/// <summary>
		/// Pastes the HTML after a new page break at the end of the document and bookmarks the
		/// pasted range as "ACDBookmark" plus the number. A false return means only the specific
		/// COM error below; other failures are logged and still return true.
		/// </summary>
		public bool PasteHTMLContent(Microsoft.Office.Interop.Word.Document aDoc, StringBuilder htmlFragment, int bookmarkNumber)
		{
			try
			{
				object missing = System.Reflection.Missing.Value;
				object paste = Microsoft.Office.Interop.Word.WdPasteDataType.wdPasteHTML;
				object start, end;
				// The HTML is put on the clipboard and pasted as HTML, so Word keeps the
				// formatting; the clipboard is cleared afterward.
				DataObject obj = new DataObject();
				object unit = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd;
				Microsoft.Office.Interop.Word.Range r = aDoc.Content;
				r.Collapse(ref unit);

				unit = Microsoft.Office.Interop.Word.WdBreakType.wdPageBreak;
				r.InsertBreak(ref unit);
				obj.SetData(System.Windows.Forms.DataFormats.Html, HtmlClipboardData(htmlFragment));
				System.Windows.Forms.Clipboard.SetDataObject(obj, false);
				// The range end is read before and after the paste, so the bookmark covers exactly
				// the pasted content.
				start = r.End;
				r.PasteSpecial(ref missing, ref missing, ref missing, ref missing, ref paste, ref missing, ref missing);
				end = r.End;
				// Bookmarks.Add with an existing name moves that bookmark, so reusing a number
				// relocates the earlier one.
				aDoc.Bookmarks.Add("ACDBookmark" + bookmarkNumber.ToString(), aDoc.Range(ref start, ref end));
				Clipboard.Clear();
			}
			catch (COMException comEx)
			{
				AddInTrace.WriteException(comEx);
				// Only this error code shows the page-limit message and returns false; any other
				// COM error falls through to return true.
				if (comEx.ErrorCode == -2146822134)
				{
					MessageBox.Show("We are unable to insert documents for all citations into the appendix because your document will exceed the " +
										 "maximum number of pages that Microsoft® Word supports."
						, "Telbeno® for Microsoft® Office", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return true;
			}
			return true;
		}

		/// <summary>
		/// Builds the Windows "HTML Format" clipboard text, whose header gives UTF-8 byte offsets of
		/// the HTML and fragment. A document title h1 becomes a bold 24px div.
		/// </summary>
		private string HtmlClipboardData(StringBuilder input)
		{
			// Edits and returns the caller's StringBuilder itself, so the caller's instance is
			// left holding the full clipboard text.
			if (!string.IsNullOrEmpty(input.ToString()))
			{
				// Without Singleline, . does not match a newline, so the title is found only when
				// it sits on one line. Replace then swaps every copy of the matched text.
				Match docHeadingMatch = new Regex(@"<h1 id=""SS_DocumentTitle"">(?<content>.*)</h1>", RegexOptions.IgnoreCase).Match(input.ToString());
				if (docHeadingMatch.Success)
				{
					input = input.Replace(docHeadingMatch.Value, @"<div style=""font-size:24px""><b>" + docHeadingMatch.Groups["content"].Value + "</b></div>");
				}
			}
			// The wrapping SPAN sits inside the fragment markers, so its bytes count toward the
			// fragment offsets.
			input.Insert(0, @"<SPAN>");
			input.Append(@"</SPAN>");

			//Holds the header number places
			var headerDataPlaceHolder = string.Format("Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n", 0, 0, 0, 0);

			// Each offset field is formatted with eight zero-padded digits, so this zero-filled
			// header is the same length as the real one: 13 + 20 + 18 + 24 + 22 = 97 characters.
			var startHtml = headerDataPlaceHolder.Length;
			var startFragment = startHtml + @"<HTML>
<BODY style=""Margin:0px 15px 0px 15px"">
<!--StartFragment-->".Length;

			// UTF-8 bytes are counted, not characters, because the offsets are byte positions. A
			// fragment of 13 characters with one é counts 14.
			var endFragment = startFragment + Encoding.UTF8.GetByteCount(input.ToString());

			// The header and wrapper text use character lengths, which equal their byte counts
			// because they are plain ASCII.
			var endHtml = endFragment + @"
<!--EndFragment-->
</BODY>
</HTML>".Length;

			// Invariant culture keeps the digits ASCII whatever the user's locale.
			var header = string.Format(CultureInfo.InvariantCulture, "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n", startHtml, endHtml, startFragment, endFragment) + @"<HTML>
<BODY style=""Margin:0px 15px 0px 15px"">
<!--StartFragment-->";
			// The header and opening tags go in front of the fragment and the closing markers
			// after it, so the stored text matches the offsets computed above.
			input.Insert(0, header);
			input.Append(@"
<!--EndFragment-->
</BODY>
</HTML>");

			return input.ToString();
		}

		/// <summary>
		/// Does nothing when the manager was built without a ribbon.
		/// </summary>
		void InvalidateRibbon(string control)
		{
			if (m_ribbon != null)
				m_ribbon.InvalidateControl(control);
		}

		void DisplayWarningMessage(string message)
		{
			// Word is activated before and after the box so that focus returns to Word once the
			// message closes.
			_application.Activate();
			MessageBox.Show(_application.ActiveWindow as IWin32Window, message, CommonFunctions.GetFromResource("ZalsaRenCaption")
				, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
			_application.Activate();
		}
	}
}
