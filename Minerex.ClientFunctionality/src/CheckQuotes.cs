using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Interop.Word;

using Minerex.AbstractDocLibrary;
using Minerex.Common;
using Minerex.Common.Data;
using static Minerex.Common.Data.CheckQuotesStructs;
using static Minerex.Common.Data.LevStructs;
using Minerex.Common.Utilities;

using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;

using BRALATRA.ZALSATIA.Shared.Contracts.Data;

using Application = System.Windows.Forms.Application;
using Preferences = Telbeno.Zalsatia.Helper.Preferences;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
	public partial class CheckQuotes
	{
		private static readonly Regex UnnecessaryWhiteSpaceRegex = new Regex(@"^([ ]{3,})");
		private static readonly Regex EndsWithColon = new Regex(@"(:\s+)$");
		private static readonly Regex WhiteSpaceUsedToIndent = new Regex(@"\s{5,12}(.*)");

		private class PrevBookMarkInfo
		{
			public readonly Bookmark Bm;
			public readonly string Var;

			public PrevBookMarkInfo( Bookmark bm, string var )
			{
				this.Bm = bm;
				this.Var = var;
			}
		}

		private enum CheckQuotesStatus
		{
			ContinueWithFullQuoteCheck,
			DoSingleQuoteCheck,
			WrongStoryType,
			NoManagedCitations,
			NotEnoughWordsSelect,
			ManagedCiteSelected
		} ;

		private enum SearchDirection
		{
			Forward = 1,
			Backward = -1,
		} ;

		private const string SingleQuoteWarning = "There was an error when searching for quotes.  Some quotes may not have been found.";
		private const string FatalError = "An internal error has occurred.  Check Quotes could not be performed on the document.  For assistance, please contact Customer Support.";
		private static readonly char[] NewParaChars = { ' ', '\n', '\r', '\t', '[', '(' };

		internal Range SelectionLocationBeforeQuoteCheck;
		private Range _toaRange;
		private List<DocToolsCite> _cites;

		private void ShowErrorMessageBox(string text, MessageBoxIcon icon)
		{
		}

		public List<Quotation> getQuoteList()
		{
			return this.QuoteList;
		}

		public List<Quotation> getOverlappingQuoteList()
		{
			return this.OverlappingQuotesList;
		}

		public Microsoft.Office.Interop.Word.Document oDoc { get; set; }
		public Microsoft.Office.Interop.Word.Application wdApp { get; set; }

		internal static object OMissing = System.Reflection.Missing.Value;

		private string IGNORE_QUOTE_BOOKMARK = "IGNORE_QUOTE_BOOKMARK";

		private readonly CheckQuotesStatus _status;

		public CheckQuotes(Microsoft.Office.Interop.Word.Application wdApp)
		{
			this.QuoteList = new List<Quotation>();
			this.OverlappingQuotesList = new List<Quotation>();
			this._sortedBookmarks = new List<BookmarkSortObject>();

			this._zalsatiaApi = ZalsatiaAPI.Instance;

			// The Analyze call inside fetches and marks up cites before the selection is
			// classified. A document without managed-cite bookmarks stops here with
			// NoManagedCitations.
			if (!this.initializeVariablesCheckForCitrusCites(wdApp, null, true))
			{
				this._status = CheckQuotesStatus.NoManagedCitations;
				return;
			}

			if (this._status != CheckQuotesStatus.NoManagedCitations)
			{
				// A non-empty selection requests a single-quote check. It is refused when the
				// selection is in an unsupported story, contains a managed cite, or has fewer than
				// three words.
				if (wdApp.Selection != null && !string.IsNullOrEmpty(wdApp.Selection.Range.Text))
				{
					if (WordHelpers.IsWrongStoryType(wdApp.Selection.Range))
					{
						this._status = CheckQuotesStatus.WrongStoryType;
					}
					else if (WordHelpers.GetCitrusMarksInRange(wdApp.ActiveDocument, wdApp.Selection.Range).Count > 0)
					{
						this._status = CheckQuotesStatus.ManagedCiteSelected;
					}
					else if (wdApp.Selection.Range.Words.Count < 3)
					{
						this._status = CheckQuotesStatus.NotEnoughWordsSelect;
					}
					else
					{
						this._status = CheckQuotesStatus.DoSingleQuoteCheck;
					}
				}
				else
				{
					this._status = CheckQuotesStatus.ContinueWithFullQuoteCheck;
				}
			}
		}

		public void Analyze(dynamic progressScreen, bool isNewDoc)
		{
			var methodManager = new ClientMethodManager(MethodInfo.GetCurrentMethod(), this._zalsatiaApi);

			try
			{
				var adoc = new WordAbstractDoc(this.oDoc, this._zalsatiaApi);

				// Existing analysis bookmarks are cleared first so that the markup from this run
				// does not mix with old markup. Confirmed-quote bookmarks are kept unless the
				// document is new.
				WordHelpers.clear_psych_bookmarks(this.oDoc, false);

				if (isNewDoc)
				{
					WordHelpers.clear_quote_is_confirmed_bookmarks(this.oDoc, isNewDoc);
				}

				var officeAppType = default(OfficeAppType);
				if (OfficeWindowManager.Current.AddIn != null)
				{
					var appType = OfficeWindowManager.Current.AddIn.AppType;
					if (appType.Equals(OfficeAppType.Word))
					{
						officeAppType = OfficeAppType.Word;
					}
				}

				// progressScreen is dynamic, so a null progressScreen is replaced by an empty
				// token here, before the null checks below.
				adoc.extractSegmentedText(null, true, progressScreen != null ? progressScreen.CancelToken : System.Threading.CancellationToken.None, null, officeAppType);

				adoc.ADoc.variables["modification_serialize_changed"] = "";
				adoc.ADoc.variables["modification_get_refers_to"] = "";
				adoc.ADoc.variables["modification_client_version"] = "ZALSATIA 4.2";
				adoc.ADoc.variables["modification_new_doc"] = "";

				if (progressScreen != null && !progressScreen.CancelToken.IsCancellationRequested)
				{
					this._cites = methodManager.CallMinerexManagerGetDocumentCites(adoc.ADoc, "OneTouchCQ", progressScreen);

					if (progressScreen != null && !progressScreen.CancelToken.IsCancellationRequested)
					{
						this.markupDtCites(this._cites);
					}
				}
			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException(); // top catcher to handle
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
				throw;
			}
			finally
			{
				methodManager.LogMethodExit();
			}
		}

		private void markupDtCites(IEnumerable<DocToolsCite> citations)
		{
			VBAMacros.DisableSelectionHandler();

			WordControl.GetCommentsInDocument(this.oDoc);

			foreach (var cite in citations)
			{
				Application.DoEvents();

				var xmlDocument = new XmlDocument();
				// kernel_data is parsed as XML, and malformed data throws. The exception ends the
				// whole markup loop, and EnableSelectionHandler is then never called.
				xmlDocument.LoadXml(cite.kernel_data);
				var xmlNode = xmlDocument.DocumentElement;

				WordControl.loadNodeData(this.oDoc, cite, xmlNode);

				if (!string.IsNullOrWhiteSpace(cite.error))
				{
					var minerexExceptionError = cite.error;

					cite.isNotUnderstandable = true;
					cite.suggestions = new List<string>();

					if (minerexExceptionError.IndexOf("excNotACitation", StringComparison.Ordinal) != -1)
					{
						cite.suggestions.Add("No Suggestion");
					}

					else if (minerexExceptionError.IndexOf("excAmbiguousCitation", StringComparison.Ordinal) != -1)
					{
						// Each match pairs two ambiguity entries. The first becomes a suggestion
						// and the link target, and the second becomes master. When there are
						// several matches, the last one decides master and refers_to_cite.
						var myRegex = new Regex(@"ambiguity\s*=\s*(.+?)\|.*?ambiguity\s*=\s*(.+?)\|", RegexOptions.IgnoreCase);

						for (var m = myRegex.Match(minerexExceptionError); m.Success; m = m.NextMatch())
						{
							cite.master = m.Result("$2").Trim();
							cite.refers_to_cite = m.Result("$1").Trim();
							cite.suggestions.Add(m.Result("$1").Trim());
						}

						if (cite.suggestions.Count > 0)
						{
							cite.isAmbiguous = true;
						}
						else
						{
							cite.suggestions = null;
						}
					}

					else if (minerexExceptionError.IndexOf("excGeneralException", StringComparison.Ordinal) != -1)
					{
						cite.isUnknown = true;
						cite.suggestions.Add("No Suggestion");
					}
				}

				if (cite.isUnknown)
				{
					cite.suggestions = new List<string>();

					if (cite.isUnmanaged)
					{
						cite.suggestions = null;
					}
					else if (cite.fullText.Replace('\u00A0', ' ').Equals(cite.current_string.Replace('\u00A0', ' ')))
					{
						cite.suggestions = null;
						cite.isCorrect = true;
					}
					else
					{
						cite.isCorrectable = true;
						cite.suggestions.Add(cite.current_string);
					}
				}
				else if (cite.isManaged)
				{
					cite.isCorrect = true;
				}
			}

			VBAMacros.EnableSelectionHandler();
		}

		private bool initializeVariablesCheckForCitrusCites(Microsoft.Office.Interop.Word.Application wordApplication, dynamic progressForm = null, bool isNewDoc = true)
		{
			this.wdApp = wordApplication;
			this.oDoc = wordApplication.ActiveDocument;

			this.Analyze(progressForm, isNewDoc);

			// The selection is saved after analysis so it can be restored when the quote check
			// ends.
			this.SelectionLocationBeforeQuoteCheck = wordApplication.Selection.Range.Duplicate;
			this._toaRange = null;

			var containsManagedCitations = false;

			if (progressForm != null && progressForm.CancelToken.IsCancellationRequested)
			{
				return containsManagedCitations;
			}

			foreach (Bookmark bm in this.oDoc.Bookmarks)
			{
				Application.DoEvents();

				// When several bookmark names contain CITRUS_TOA, the last one enumerated sets the
				// table-of-authorities range.
				if (bm.Name.IndexOf("CITRUS_TOA", StringComparison.Ordinal) != -1)
				{
					this._toaRange = bm.Range;
				}

				if (WordHelpers.IsAnyDocToolsBookmark(bm.Name))
				{
					containsManagedCitations = true;
				}
			}

			return containsManagedCitations;
		}

		public CheckQuotes(Microsoft.Office.Interop.Word.Document w)
		{
			this.QuoteList = new List<Quotation>();
			this.OverlappingQuotesList = new List<Quotation>();
			this._sortedBookmarks = new List<BookmarkSortObject>();

			this._zalsatiaApi = ZalsatiaAPI.Instance;

			// Any earlier analysis is undone first. Failures other than authentication are logged,
			// and oDoc and wdApp are set in any case.
			try
			{
				this._zalsatiaApi.UndoAnalysis(w);
			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException(); // top catcher to handle
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
			}
			finally
			{
				this.oDoc = w;
				this.wdApp = w.Application;
			}
		}

		public void Initialize(ProgressFormViewModel progressScreen, bool isNewDoc = true)
		{
			var methodLogger = new MinerexClientMethodLogger(MethodInfo.GetCurrentMethod());

			try
			{
				if (this.wdApp != null)
				{
					this.initializeVariablesCheckForCitrusCites(this.wdApp, progressScreen, isNewDoc);
				}

				// On cancel, QuoteList keeps its previous contents, because it is reset only after
				// this point.
				if (progressScreen != null && progressScreen.CancelToken.IsCancellationRequested)
				{
					return;
				}

				this.QuoteList = new List<Quotation>();
				this.OverlappingQuotesList = new List<Quotation>();

				if (progressScreen != null)
				{
					progressScreen.UpdateProgress(0, "FindingQuotes");
					Application.DoEvents();
				}

				this.buildQuoteList();
				this.updateCccListAndDoLevForAllQuotes(progressScreen);
			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException(); // top catcher to handle
			}
			catch (JobSubmissionServerException)
			{
				throw new JobSubmissionServerException(); // top catcher to handle
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
				this.ShowErrorMessageBox(FatalError, MessageBoxIcon.Hand);
			}
			finally
			{
				methodLogger.LogMethodExit();
			}
		}

		public void buildQuoteList()
		{
			this.getBookmarksAndStoreInsorted_bookmarks();
			this.findAnyQuotesAssociatedWithCites();
		}

		private void findAnyQuotesAssociatedWithCites()
		{
			try
			{
				var dummyVariable = string.Empty;
				PrevBookMarkInfo prevBookMarkInfo = null;
				PrevBookMarkInfo twoPrevBookMarksInfo = null;

				//For all bookmarks that we care about
				foreach (var boookmarkSortObject in this._sortedBookmarks)
				{
					Application.DoEvents();

					var currentBookmark = boookmarkSortObject.Bm;

					var currentBookMarkVar = WordHelpers.WordVariableExists(this.oDoc, currentBookmark.Name + "[0]");

					//If we are at the first bookmark in the doc, then skip this and record that we are at the first bookmark in the document
					//in the prevBookmark variablee
					if (currentBookmark.Start <= 0)
					{
						dummyVariable = currentBookMarkVar;
						continue;
					}

					//Copy the range of this citation
					Range restOfDoc = currentBookmark.Range.Duplicate;

					//Move to one character before this citation
					restOfDoc.Start = currentBookmark.Start - 1;

					//Get the range from the start of the document to one character before this citation (or its note reference).
					Range fromStartTobm;
					// For a cite inside a note, the backward text runs up to the note's reference
					// mark in the main text, not up to the cite inside the note.
					if (currentBookmark.StoryType == WdStoryType.wdFootnotesStory && currentBookmark.Range.Footnotes.Count >= 1)
						fromStartTobm = this.oDoc.Range(0, currentBookmark.Range.Footnotes[1].Reference.Start);
					else if (currentBookmark.StoryType == WdStoryType.wdEndnotesStory && currentBookmark.Range.Endnotes.Count >= 1)
						fromStartTobm = this.oDoc.Range(0, currentBookmark.Range.Endnotes[1].Reference.Start);
					else
						fromStartTobm = this.oDoc.Range(0, currentBookmark.Start - 1);

					// When the sentences before this cite contain a single unbalanced double quote, the quote
					// probably belongs to the cite before the previous one, so search from that one instead.

					int numOfCurlyQuotesInPrevSentences;
					var useOfNewParagraphCharacter = false;

					// A true result means no paragraph break precedes the cite, so inline quotes
					// are searched. A false result means the text before the cite may be a block
					// quote.
					if (checkForBlockQuoteParagraph(ref useOfNewParagraphCharacter, restOfDoc))
					{
						if (prevBookMarkInfo == null)
						{
							prevBookMarkInfo = new PrevBookMarkInfo(null, null);
						}

						var restOfSentences = extractListOfSentences(fromStartTobm, 2, prevBookMarkInfo.Bm, currentBookmark, SearchDirection.Backward);

						numOfCurlyQuotesInPrevSentences = 0;

						if (twoPrevBookMarksInfo != null)
						{
							foreach (var sentence in restOfSentences)
							{
								if (!string.IsNullOrEmpty(sentence.Text))
								{
									numOfCurlyQuotesInPrevSentences += sentence.Text.getCountOfCharsInString(LevConstants.ARRAY_OF_DOUBLE_QUOTE_CHARS, new IgnoreRulesForChars());
								}
							}

							if (numOfCurlyQuotesInPrevSentences == 1)
							{
								prevBookMarkInfo = twoPrevBookMarksInfo;
								restOfSentences = extractListOfSentences(fromStartTobm, 2, prevBookMarkInfo.Bm, currentBookmark, SearchDirection.Backward);
							}
						}
						
						// prevBookMarkInfo.Bm is the backward limit. It is null for the first
						// searchable cite, so the scan can go back to the start of the range.
						this.getQuotesFromSentenceListAndPutInQuoteList(prevBookMarkInfo.Bm, currentBookmark, currentBookMarkVar, restOfSentences, dummyVariable);

						//Logic for searching footnote if we are in the endnote and vice-versa
						if (currentBookmark.StoryType == WdStoryType.wdEndnotesStory && currentBookmark.Range.Endnotes.Count >= 1 ||
						    currentBookmark.StoryType == WdStoryType.wdFootnotesStory && currentBookmark.Range.Footnotes.Count >= 1)
						{
							fromStartTobm = this.oDoc.StoryRanges[currentBookmark.StoryType].Duplicate;
							fromStartTobm.SetRange(0, currentBookmark.Start - 1);
							restOfSentences = extractListOfSentences(fromStartTobm, 2, prevBookMarkInfo.Bm, currentBookmark, SearchDirection.Backward);
							this.getQuotesFromSentenceListAndPutInQuoteList(prevBookMarkInfo.Bm, currentBookmark, currentBookMarkVar, restOfSentences, dummyVariable);
						}

						// Searches forward from the previous cite for quotes that follow it. This
						// runs here because only now is the next cite known, and the next cite
						// bounds that search.
						this.getQuotesFromSentenceOfPrevCite(prevBookMarkInfo, currentBookmark, dummyVariable);
					}
					else
					{
						// The cite is preceded by a new paragraph, so the text before it may be a block quote.
						// fromStartTobm is cut off where the scan for the new paragraph stopped.

						var fromStartToRange = this.oDoc.Range(currentBookmark.Start, this.oDoc.Range(ref OMissing, Type.Missing).End).Duplicate;
						// Trims the backward range to the point where checkForBlockQuoteParagraph
						// stopped scanning, which is the paragraph break before the cite.
						fromStartTobm.End = restOfDoc.Start;

						Range blockQuote;
						// Non-short-circuit & on two bools has the same result as &&, but both
						// operands are always evaluated.
						if (fromStartTobm.Paragraphs.Count > 0 & useOfNewParagraphCharacter)
						{
							// Easy case, the cite spans one or more paragraphs.
							blockQuote = extractBlockQuoteFromProperlyFormattedText(fromStartTobm, fromStartToRange, SearchDirection.Backward);
						}
						else
						{
							// In this case, paragraph returns zero for the range from start to the bookmark, so
							// we need a different approach
							blockQuote = this.extractBlockQuoteFromPoorlyFormattedText(fromStartTobm);
						}

						// Text under 50 words is not treated as a block quote.
						if (blockQuote != null && blockQuote.Words.Count >= 50)
						{
							while (char.IsWhiteSpace(blockQuote.Text[0]))
							{
								++blockQuote.Start;
							}

							while (char.IsWhiteSpace(blockQuote.Text[blockQuote.Text.Length - 1]))
							{
								--blockQuote.End;
							}

							var quote = this.createSearchTermsAndQuote(currentBookmark, currentBookMarkVar, blockQuote, dummyVariable);
							quote.quoteType = Quotation.QuoteTypeEnum.IsBlockQuote;

							if (quote.cite.xlink == null)
							{
								quote.caseTextForQuote = CQErrorMessageGenerator.GetInstance().getDocumentFindingErrorsMessage(DocumentFindingErrors.COULD_NOT_FIND_BOOKMARK, quote.cite.getFullCite());
								quote.cite.setStatus(ColorEnum.COLORED_RED);
								quote.cite.addASuggestedCitation(quote.cite.originalCite);
							}

							// A quote is listed only when the cite has an xlink and a non-negative
							// expected page and the text is not marked to be ignored. Quotes
							// without an xlink get the red status above but are never added.
							if (quote.cite.expectedPage >= 0 && !string.IsNullOrEmpty(quote.cite.xlink) && !this.isNotAQuote(quote))
							{
								this.QuoteList.Add(quote);
							}
						}
					}

					// Also searches the cite's own range for a quoted parenthetical or title
					// inside the citation. No backward limit applies.
					var currBmCites = new List<Range> { currentBookmark.Range.Duplicate };
					this.getQuotesFromSentenceListAndPutInQuoteList(null, currentBookmark, currentBookMarkVar, currBmCites, dummyVariable);

					//Put the current bookmark information into the prevBookMarkInformation structure.
					twoPrevBookMarksInfo = prevBookMarkInfo;
					dummyVariable = currentBookMarkVar;
					prevBookMarkInfo = new PrevBookMarkInfo(currentBookmark, currentBookMarkVar);
				}
				//End this.bookmark for loop

				this.getQuotesFromSentenceOfPrevCite(prevBookMarkInfo, null, dummyVariable);
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);

				if (this.QuoteList != null && this.QuoteList.Count > 0)
				{
					this.ShowErrorMessageBox(SingleQuoteWarning, MessageBoxIcon.Warning);
				}
			}
		}

		private void removeImproperlyFoundQuotes()
		{
			try
			{
				for (var i = 0; i < this.QuoteList.Count; i++)
				{
					var q1 = this.QuoteList[i];
					if (q1.quoteType == Quotation.QuoteTypeEnum.IsBlockQuote)
					{
						// Any other quote lying wholly inside a block quote is removed. The block
						// quote takes precedence over the inline quotes found within it.
						for (var j = 0; j < this.QuoteList.Count; j++)
						{
							Application.DoEvents();
							var q2 = this.QuoteList[j];
							if (!q1.Equals(q2) && q2.quoteRange.InRange(q1.quoteRange))
							{
								this.QuoteList.RemoveAt(j);
								// Steps back after RemoveAt so the element shifted into slot j is
								// not skipped. Removing an entry before i shifts q1's index, but
								// the loop keeps using the q1 reference.
								--j;
							}
						}
					}

					// A quote touching the table of authorities at either end is dropped.
					// Inclusive bounds mean a quote that only meets the table's edge is also
					// dropped.
					if (this._toaRange != null)
					{
						if (isIntInRangeInclusive(this._toaRange, q1.quoteRange.Start) || isIntInRangeInclusive(this._toaRange, q1.quoteRange.End))
						{
							this.QuoteList.RemoveAt(i);
							--i;
						}
					}
				}
			}

			catch (Exception ex)
			{
				this.ShowErrorMessageBox(SingleQuoteWarning, MessageBoxIcon.Warning);
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
			}
		}

		private void getQuotesFromSentenceOfPrevCite(PrevBookMarkInfo bmToSearchFrowardFrom, Bookmark bm, string alternateCite)
		{
			try
			{
				if (bmToSearchFrowardFrom == null || bmToSearchFrowardFrom.Bm == null)
					return;

				Range restOfDoc;
				// Quotes after a note cite are not searched in the main text. restOfDoc becomes
				// null and extractListOfSentences returns an empty list, so only the note-story
				// search below runs.
				if (bmToSearchFrowardFrom.Bm.StoryType == WdStoryType.wdFootnotesStory && bmToSearchFrowardFrom.Bm.Range.Footnotes.Count >= 1)
					restOfDoc = null;
				else if (bmToSearchFrowardFrom.Bm.StoryType == WdStoryType.wdEndnotesStory && bmToSearchFrowardFrom.Bm.Range.Endnotes.Count >= 1)
					restOfDoc = null;
				else
					restOfDoc = this.oDoc.Range(bmToSearchFrowardFrom.Bm.Range.End, this.oDoc.Range(ref OMissing, Type.Missing).End);

				if (restOfDoc != null && restOfDoc.Sentences.Count > 0)
				{
					// A first sentence ending in a colon introduces a block quote that may follow
					// the previous cite.
					if (restOfDoc.Sentences[1].Text.Trim().EndsWith(":"))
					{
						var possibleBlockQuote = this.oDoc.Range(restOfDoc.Sentences[1].End, this.oDoc.Range(ref OMissing, Type.Missing).End);

						//Get rid of extra space before start of quote
						while (possibleBlockQuote.Text != null && char.IsWhiteSpace(possibleBlockQuote.Text[0])) 
							++possibleBlockQuote.Start;

						Range blockQuote = null;
						if (possibleBlockQuote.Paragraphs.Count > 0)
						{
							blockQuote = extractBlockQuoteFromProperlyFormattedText(possibleBlockQuote, bmToSearchFrowardFrom.Bm.Range, SearchDirection.Forward);
						}

						// Text of three characters or fewer is not a block quote. Note that this
						// forward path has no 50-word minimum like the backward path.
						if (blockQuote != null && blockQuote.Text.Length > 3)
						{
							while (char.IsWhiteSpace(blockQuote.Text[0]))
								++blockQuote.Start;

							while (char.IsWhiteSpace(blockQuote.Text[blockQuote.Text.Length - 1]))
								--blockQuote.End;

							var quote = this.createSearchTermsAndQuote(bmToSearchFrowardFrom.Bm, bmToSearchFrowardFrom.Var, blockQuote, alternateCite);
							quote.quoteType = Quotation.QuoteTypeEnum.IsBlockQuote;

							if (string.IsNullOrEmpty(quote.cite.xlink))
							{
								quote.caseTextForQuote = CQErrorMessageGenerator.GetInstance().getDocumentFindingErrorsMessage(DocumentFindingErrors.COULD_NOT_FIND_BOOKMARK, quote.cite.getFullCite());
								quote.cite.setStatus(ColorEnum.COLORED_RED);
								quote.cite.addASuggestedCitation(quote.cite.originalCite);
							}

							if (quote.cite.expectedPage >= 0 && !string.IsNullOrEmpty(quote.cite.xlink) && !this.isNotAQuote(quote))
							{
								this.QuoteList.Add(quote);
							}
						}
					}
				}

				var listOfSentences = extractListOfSentences(restOfDoc, 2, bm, bmToSearchFrowardFrom.Bm, SearchDirection.Forward);
				this.getQuotesFromSentenceListAndPutInQuoteList(bm, bmToSearchFrowardFrom.Bm, bmToSearchFrowardFrom.Var, listOfSentences, alternateCite);

				if (bmToSearchFrowardFrom.Bm.StoryType == WdStoryType.wdEndnotesStory && bmToSearchFrowardFrom.Bm.Range.Endnotes.Count >= 1 ||
				    bmToSearchFrowardFrom.Bm.StoryType == WdStoryType.wdFootnotesStory && bmToSearchFrowardFrom.Bm.Range.Footnotes.Count >= 1)
				{
					restOfDoc = this.oDoc.StoryRanges[bmToSearchFrowardFrom.Bm.StoryType].Duplicate;
					// Starts one character past the cite within the note's own story, so the
					// cite's last character is not rescanned.
					restOfDoc.SetRange(bmToSearchFrowardFrom.Bm.Range.End + 1, restOfDoc.End);
					listOfSentences = extractListOfSentences(restOfDoc, 2, bm, bmToSearchFrowardFrom.Bm, SearchDirection.Forward);
					this.getQuotesFromSentenceListAndPutInQuoteList(bm, bmToSearchFrowardFrom.Bm, bmToSearchFrowardFrom.Var, listOfSentences, alternateCite);
				}
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
				this.ShowErrorMessageBox(SingleQuoteWarning, MessageBoxIcon.Warning);
			}
		}

		private void getQuotesFromSentenceListAndPutInQuoteList(Bookmark prevBookmark, Bookmark bm, string var, List<Range> listOfSentences, string alternateCite)
		{
			if (listOfSentences.Count > 0)
			{
				//This loop determines if there was a quote in any of the sentences that were extracted

				for (var r = getFirstQuoteInSentenceList(listOfSentences, prevBookmark);
					r != null && r.Text != null;
					r = getFirstQuoteInSentenceList(listOfSentences, prevBookmark))
				{
					Application.DoEvents();

					//This is the current sentence quote that we want to test if we are going to analyze it or not.
					var sentence1stPara = r.Paragraphs[1].Range.Text;

					if (this.ignoreThisQuote(r))
						continue;

					// A quote is kept only when it sits in the same paragraph as the cite, or in
					// the paragraph of the cite's note reference when the cite is in a footnote or
					// endnote.
					if (sentence1stPara != bm.Range.Paragraphs[1].Range.Text)
					{
						if (bm.Range.StoryType == WdStoryType.wdFootnotesStory)
						{
							if (bm.Range.Footnotes[1].Reference.Paragraphs[1].Range.Text != sentence1stPara)
								continue;
						}
						else if (bm.Range.StoryType == WdStoryType.wdEndnotesStory)
						{
							if (bm.Range.Endnotes[1].Reference.Paragraphs[1].Range.Text != sentence1stPara)
								continue;
						}
						else
							continue;
					}

					var quote = this.createSearchTermsAndQuote(bm, var, r, alternateCite);
					this.identifyAndSetQuoteType(quote);

					//Trying to avoid adding quotes that are definitely for previous cites as they will
					//be overlapping
					var retv = true;

					foreach (var temp in this.QuoteList)
					{
						Application.DoEvents();

						// A quote that contains an earlier quote's cite belongs to that earlier
						// cite, so it is dropped.
						if (temp.cite.citeRange.InRange(quote.quoteRange))
						{
							retv = false;
							break;
						}

						// An overlap is kept only when the two ranges are identical. The duplicate
						// is then flagged so that updateCccListAndDoLevForAllQuotes can settle
						// which cite it belongs to. A partial overlap is dropped.
						if (quote.quoteRange.InRange(temp.quoteRange) ||
							temp.quoteRange.InRange(quote.quoteRange))
						{
							retv = temp.quoteRange.IsEqual(quote.quoteRange);
							quote.ForwardSearchDuplicate = retv;

							break;
						}
					}

					if (!retv)
						continue;

					if (!this.isNotAQuote(quote))
						this.QuoteList.Add(quote);

				}//end for loop
			}
		}

		private bool isNotAQuote(Quotation quote)
		{
			foreach (Bookmark bookmark in quote.quoteRange.Bookmarks)
			{
				if (bookmark.Name.StartsWith( IGNORE_QUOTE_BOOKMARK ))
					return true;
			}

			return false;
		}

		private void identifyAndSetQuoteType(Quotation quote)
		{
			// The simple case, this is an unquoted placeholder for part of case text.
			if (quote.userQuote.EndsWith(","))
			{
				quote.quoteType = Quotation.QuoteTypeEnum.IsPartialxlink;
				return;
			}

			//It is a partial quote unless it starts on its own line or follows punctuation other than ',' or ';'.

			var beforeQuote = this.oDoc.StoryRanges[quote.quoteRange.StoryType].Duplicate;
			// Scans back from the character just before the opening quote, skipping spaces but
			// stopping at a line break or tab.
			beforeQuote.End = quote.quoteRange.Start - 1;
			while(!string.IsNullOrEmpty(beforeQuote.Text) && beforeQuote.Text.Length - 1 >= 0 && char.IsWhiteSpace(beforeQuote.Text[beforeQuote.Text.Length - 1]) && Array.IndexOf(new []{'\r','\n','\t'}, beforeQuote.Text[beforeQuote.Text.Length - 1]) < 0)
				--beforeQuote.End;

			if (string.IsNullOrEmpty(beforeQuote.Text))
			{
				quote.quoteType = Quotation.QuoteTypeEnum.IsFullQuote;
				return;
			}

			var lastNonWhiteSpaceChar = beforeQuote.Text[beforeQuote.Text.Length - 1];

			// A quote is full when it starts a line or follows punctuation other than ',' or ';'.
			// After a word, comma or semicolon it is partial.
			if (Array.IndexOf(new []{'\r','\n','\t'}, lastNonWhiteSpaceChar) > -1 || (char.IsPunctuation(lastNonWhiteSpaceChar) && Array.IndexOf(new []{',',';'}, lastNonWhiteSpaceChar) < 0))
			{
				quote.quoteType = Quotation.QuoteTypeEnum.IsFullQuote;
			}
			else
			{
				quote.quoteType = Quotation.QuoteTypeEnum.IsPartialxlink;
			}
		}

		//returns false if it is a block quote
		private bool checkForBlockQuoteParagraph(ref bool useOfNewParagraphCharacter, Range restOfDoc)
		{
			var firstPart = true;

			//this is a modified version of helper addin's checkForBlockQuoteParagraph
			if (restOfDoc.Text != null && Array.IndexOf(NewParaChars, restOfDoc.Text[0]) != -1)//if there is whitespace right before the cite (it could be a block quote that is non-properly formatted
			{
				var ch = restOfDoc.Text[0];
				if (ch == '\r')
				{
					useOfNewParagraphCharacter = true;
					firstPart = false;
				}
				else if (ch == '[' || ch == '(')
				{
					// A cite that starts with '[' or '(' still counts as starting its own
					// paragraph when the character before the bracket is a paragraph mark.
					if (restOfDoc.Start > 0)
					{
						--restOfDoc.Start;

						if (restOfDoc.Text[0] == '\r')
						{
							firstPart = false;
							useOfNewParagraphCharacter = true;
						}
						else
							return true;
					}
					else
						return true;
				}
				else if (char.IsWhiteSpace(ch))
				{
					//if it is whitespace get rid of single whitespaces
					//if in all the single whitespaces we found a new para then we know we have a block quote
					var whiteSpaceNums = 0;

					while (restOfDoc.Start > 0 && char.IsWhiteSpace(ch) && firstPart)
					{
						--restOfDoc.Start;
						ch = restOfDoc.Text[0];
						++whiteSpaceNums;

						// One to three single spaces are normal spacing and are skipped. More than
						// three spaces, or a tab, count as indentation, so the next character must
						// be a line break, otherwise the text is treated as inline.
						if (whiteSpaceNums > 3 || ch == '\t')
						{
							if (ch == '\r')
							{
								useOfNewParagraphCharacter = true;
								firstPart = false;
							}
							else if (ch == '\n')
								firstPart = false;
							else
								return true;
						}
					}

					if (firstPart)
					{
						// Restores the start when no break was found, so callers still see the
						// character just before the cite.
						restOfDoc.Start += whiteSpaceNums;
					}
				}
			}

			return firstPart;
		}

		/// <summary>
		/// Grows a block quote paragraph by paragraph, starting from the paragraph next to the cite
		/// and moving in the given direction. It continues while paragraphs are indented compared
		/// with the cite's paragraph, differ from their neighbour by 0.1 to 0.2 inch, are empty, or
		/// start with three or more spaces. It returns null when the first paragraph does not
		/// qualify.
		/// </summary>
		private Range extractBlockQuoteFromProperlyFormattedText(Range restOfDoc, Range startOfbmToEnd, SearchDirection direction)
		{
			Range blockQuote = null;

			var index = direction == SearchDirection.Backward ? restOfDoc.Paragraphs.Count : 1;
			var len = 20;

			// Only the first 20 characters are tested for leading spaces. Shorter paragraphs are
			// tested whole so Substring does not throw.
			if (restOfDoc.Paragraphs[index].Range.Text.Length < 20)
				len = restOfDoc.Paragraphs[index].Range.Text.Length;

			var lastPara_ws = UnnecessaryWhiteSpaceRegex.Match(restOfDoc.Paragraphs[index].Range.Text.Substring(0, len));
			// This test is true only when the cite's paragraph is indented more than the paragraph
			// after it. Because of the &&, it only holds when the plain indent test also holds.
			var prevParaHasAdditionalTab = (startOfbmToEnd.Paragraphs.Count > 1) && (startOfbmToEnd.Paragraphs[1].LeftIndent > startOfbmToEnd.Paragraphs[2].LeftIndent);
			var bmLeftIndent = startOfbmToEnd.Paragraphs[1].LeftIndent;

			//keep going while the paragraphs are indented relative to the paragraph the bookmark is in,
			//are empty or start with unnecessary whitespace

			while (index > 0 && index <= restOfDoc.Paragraphs.Count && (
				   	this.bmIndentDifferentFromCurrPara(restOfDoc, bmLeftIndent, index) ||
				   	this.isLeftIndentDifferenceSignificantBetweenParagraphs(restOfDoc, index, direction) ||
					restOfDoc.Paragraphs[index].Range.Text.Length <= 1 ||
				    lastPara_ws.Success || (prevParaHasAdditionalTab && this.bmIndentDifferentFromCurrPara(restOfDoc, bmLeftIndent, index))))
			{
				var paraRange = restOfDoc.Paragraphs[index];
				if (blockQuote == null)
					blockQuote = paraRange.Range;
				else if(direction == SearchDirection.Backward)
					blockQuote.Start = paraRange.Range.Start;
				else
					blockQuote.End = paraRange.Range.End;

				if (index > 1 && direction == SearchDirection.Backward || index <= restOfDoc.Paragraphs.Count && direction == SearchDirection.Forward)
				{
					lastPara_ws = UnnecessaryWhiteSpaceRegex.Match(paraRange.Range.Text);

					if (direction == SearchDirection.Backward)
					{
						//stop when the previous paragraph is an introductory phrase ending in a colon
						if (EndsWithColon.IsMatch(restOfDoc.Paragraphs[index - 1].Range.Text))
							break;
					}
				}

				index += (int)direction;
			}

			return blockQuote;
		}

		private bool bmIndentDifferentFromCurrPara(Range fromStartTobm, double bmIndent, int iParagraph)
		{
			// Example: with the cite at 0 pt and a paragraph at 36 pt, 36 - 0 exceeds 7.2 pt (0.1
			// inch), so the paragraph counts as indented.
			return fromStartTobm.Paragraphs[iParagraph].LeftIndent - bmIndent > this.wdApp.InchesToPoints( 0.1f );
		}

		private bool isLeftIndentDifferenceSignificantBetweenParagraphs(Range fromStartTobm, int iParagraph, SearchDirection direction)
		{
			//if we are currently looking at the last paragraph for Backwards
			//or the first paragraph for Forwards, then return false
			if (iParagraph <= 1 && direction == SearchDirection.Backward || iParagraph >= fromStartTobm.Paragraphs.Count && direction == SearchDirection.Forward)
			{
				return false;
			}

			var prevPara = direction == SearchDirection.Backward ? fromStartTobm.Paragraphs[iParagraph - 1].LeftIndent : fromStartTobm.Paragraphs[iParagraph + 1].LeftIndent;
			var currPara = fromStartTobm.Paragraphs[iParagraph].LeftIndent;

			// Only a step of 7.2 to 14.4 pt (0.1 to 0.2 inch) counts. A larger change in indent
			// does not qualify under this test.
			return
				prevPara - currPara >= this.wdApp.InchesToPoints( 0.1f ) &&
				prevPara - currPara <= this.wdApp.InchesToPoints( 0.2f );
		}

		/// <summary>
		/// For text indented with runs of 5 to 12 whitespace characters instead of paragraph
		/// formatting. Matches are walked from the last one backward. The block quote starts at the
		/// match that follows the first gap of more than 110 characters.
		/// </summary>
		private Range extractBlockQuoteFromPoorlyFormattedText(Range fromStartTobm)
		{
			Range blockQuote = null;
			Match prevMatch = null;
			var wsString = "";
			//split string up into substrings of whitespace
			var ws = WhiteSpaceUsedToIndent.Matches(fromStartTobm.Text);

			for (var i = ws.Count - 1; i >= 0; --i)
			{
				int difference;

				if (prevMatch != null)
					difference = prevMatch.Index - ws[i].Index;
				else
					difference = ws[i].Index - fromStartTobm.End;

				if (difference <= 110)
				{
					wsString = ws[i].Value.TrimStart(' ', '\t') + wsString;
				}
				else
				{
					// This is not a copy: moving blockQuote.Start also moves the caller's
					// fromStartTobm.
					blockQuote = fromStartTobm;
					blockQuote.Start = (prevMatch != null) ? prevMatch.Index : ws[i].Index;
					break;
				}

				prevMatch = ws[i];
			}

			return blockQuote;
		}

		private Quotation createSearchTermsAndQuote(Bookmark bm, string var, Range quoteRange, string alternateCite)
		{
			var userCite = new Citation(bm.Name, var, "Not Used", bm.Range);
			var altCite = new Citation(bm.Name, alternateCite, "Not Used", bm.Range);

			return new Quotation(quoteRange.Text, quoteRange, userCite, altCite);
		}

		private int sortOnQuoteLocation(Quotation a, Quotation b)
		{
			return a.quoteRange.End.CompareTo(b.quoteRange.End);
		}

		/// <summary>
		/// Whether int is in the range (inclusive)
		/// </summary>
		/// <param name="r">Range to check if Int is in</param>
		/// <param name="theInt">Int to check</param>
		/// <returns></returns>
		public static bool isIntInRangeInclusive(Range r, int theInt)
		{
			return theInt >= r.Start && theInt <= r.End;
		}

		static readonly char[] SingleQuoteChars = new []{ '\'', '`', '\u0091', '\u0092', '\u00B4', '\u2018', '\u2019', '\u201B' };

		private bool ignoreThisQuote(Range quoteRange)
		{
			// When text between two double quotes is padded with whitespace or starts with
			// sentence punctuation, it lies between two separate quotes. It is ignored unless it
			// is itself wrapped in single quotes.
			if ((char.IsWhiteSpace(quoteRange.Text[0]) && char.IsWhiteSpace(quoteRange.Text[quoteRange.Text.Length - 1])) || Array.IndexOf(new []{'.',',','!','?'}, quoteRange.Text[0]) != -1)
			{
				var trimmedText = quoteRange.Text.Trim();

				if (trimmedText.Length == 0)
					return true;

				if (!this.is_single_quote(trimmedText[0]) || !this.is_single_quote(trimmedText.LastCharacter()))
					return true;
			}

			if (quoteRange.StoryType == WdStoryType.wdMainTextStory)
			{
				// A main-text quote that contains a note reference is skipped.
				if (quoteRange.Endnotes.Count > 0 || quoteRange.Footnotes.Count > 0)
					return true;
			}

			var test = false;
			var tempRange = quoteRange.Duplicate;

			if (tempRange.Start > 2)
			{
				tempRange.Start -= 2;
				if (tempRange.Text == null)
					return true;

				// A quoted term inside parentheses, such as ("ABC-1."), is a defined short name
				// and is ignored. This applies when it is one word, or when every character is an
				// uppercase letter, a digit, a dash or a period.
				if (tempRange.Text[0] == '(')
				{
					tempRange.End += 2;

					if (tempRange.Text[tempRange.End - tempRange.Start - 1] == ')')
					{
						test = true;
						if (quoteRange.Words.Count != 1)
						{
							for (var i = 2; i < tempRange.End - tempRange.Start - 2; ++i)
							{
								var ch = tempRange.Text[i];

								if (!char.IsUpper(ch) &&
								    !char.IsDigit(ch) &&
								    !Minerex.Common.Utilities.LevHelpers.is_dash(ch) &&
								    ch != '.')
								{
									test = false;
									break;
								}
							}
						}
					}
				}
			}
			return test;
		}

		private bool is_single_quote(char ch)
		{
			return Array.IndexOf(SingleQuoteChars, ch) != -1;
		}

		//returns a list of up to maxNumberOfSentences sentences next to the cite, in document order,
		//extended while the double quotes found are unbalanced and limited by the adjacent cite
		private List<Range> extractListOfSentences(Range restOfDoc, int maxNumberOfSentences, Bookmark bmOfCiteAdjacent, Bookmark bmOfCiteToFindQuotesFor, SearchDirection direction)
		{
			if (restOfDoc == null)
				return new List<Range>();

			try
			{
				var sentenceIterator = 0;
				var sentenceIteratorIncrement = 0;
				var limitIndex = -1;

				if ( direction == SearchDirection.Backward )
				{
					sentenceIterator = restOfDoc.Sentences.Count;
					sentenceIteratorIncrement = -1;
				}
				else if (direction == SearchDirection.Forward)
				{
					sentenceIterator = 1;
					sentenceIteratorIncrement = 1;
				}

				limitIndex = getNearestLocationOfAdjacentCite(bmOfCiteAdjacent, bmOfCiteToFindQuotesFor.StoryType, direction);

				var sentences = new List<Range>();

				// sentenceIterator is 0 here only when the Backward search has no sentences.
				if (sentenceIterator == 0 || restOfDoc.Sentences.Count <= 0)
					return sentences;

				if (restOfDoc.Sentences.Count == 1)
				{
					sentences.Add(restOfDoc);
					var nextSentenceStart = adjustFirstSentenceInList(restOfDoc, bmOfCiteToFindQuotesFor, direction, sentences);
					adjustLastAndFirstSentence(limitIndex, sentences, nextSentenceStart, direction);

					return sentences;
				}

				//this is a weird quirk, if the final sentence doesn't end in a '.'
				//then Range.Sentences sometimes, seemingly randomly, doesn't include it
				//so if the last Sentence doesn't include all the characters then
				//we want to add one to include that 
				if (restOfDoc.Sentences[sentenceIterator].End < restOfDoc.End && restOfDoc.Sentences[sentenceIterator].Text == null)
				{
					sentences.Add(restOfDoc.Paragraphs[restOfDoc.Paragraphs.Count].Range);
					var nextSentenceStart = adjustFirstSentenceInList(restOfDoc, bmOfCiteToFindQuotesFor, direction, sentences);
					adjustLastAndFirstSentence(limitIndex, sentences, nextSentenceStart, direction);

					return sentences;
				}

				sentences.Add(restOfDoc.Sentences[sentenceIterator]);
				var currBookmarkRange = adjustFirstSentenceInList(restOfDoc, bmOfCiteToFindQuotesFor, direction, sentences);
				sentenceIterator += sentenceIteratorIncrement;

				// Skips sentences whose Text is null, such as ranges that are empty after the
				// first adjustment.
				while (sentences[0].Text == null && sentenceIteratorInBoundsOfbmSentenceRange(restOfDoc.Sentences.Count, sentenceIterator))
				{
					sentences[0] = restOfDoc.Sentences[sentenceIterator];
					sentenceIterator += sentenceIteratorIncrement;
				}

				// Text is read here before the null check below. A null first sentence has already
				// gone through the extension method.
				var numberOfCurlyQuotes = sentences[0].Text.getCountOfCharsInString(LevConstants.ARRAY_OF_DOUBLE_QUOTE_CHARS, new IgnoreRulesForChars());

				// If the first sentence already reaches the adjacent cite, no more sentences are
				// added.
				if (sentences[0].Text != null && !isIntInRangeInclusive(sentences[0], limitIndex))
				{
					while (sentenceIteratorInBoundsOfbmSentenceRange(restOfDoc.Sentences.Count, sentenceIterator) &&
							(sentences.Count < maxNumberOfSentences ||
							numberOfCurlyQuotes % 2 != 0))
					{
						if (isIntInRangeInclusive(restOfDoc.Sentences[sentenceIterator], limitIndex))
						{
							sentences.Add(restOfDoc.Sentences[sentenceIterator]);
							break;
						}
						//Adjust max number of sentences to account for the sentences that are less than 3
						if (restOfDoc.Sentences[sentenceIterator].Words.Count < 3)
						{
							++maxNumberOfSentences;
						}
						else if (sentenceIteratorInBoundsOfbmSentenceRange(restOfDoc.Sentences.Count, sentenceIterator+1) && restOfDoc.Sentences[sentenceIterator+1].Words.Count < 3)
						{
							++maxNumberOfSentences;
						}

						if (restOfDoc.Sentences[sentenceIterator].Text != null)
						{
							sentences.Add(restOfDoc.Sentences[sentenceIterator]);
							numberOfCurlyQuotes +=restOfDoc.Sentences[sentenceIterator].Text.getCountOfCharsInString(LevConstants.ARRAY_OF_DOUBLE_QUOTE_CHARS, new IgnoreRulesForChars());
						}

						sentenceIterator += sentenceIteratorIncrement;
					}
				}

				if (direction == SearchDirection.Backward)
					sentences.Reverse();

				adjustLastAndFirstSentence( limitIndex, sentences, currBookmarkRange, direction );

				return sentences;
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
				this.ShowErrorMessageBox(SingleQuoteWarning, MessageBoxIcon.Warning);

				return new List<Range>();
			}
		}

		/// <summary>
		/// We need to make sure that if we are going forward we aren't accepting a quote over the bookmark (indicating a problem with the document)
		/// Also the first sentence needs to be within the bounds of the adjacent cite
		/// </summary>
		/// <param name="adjacentBookmarkEndOrStartRange"></param>
		/// <param name="previousSentences"></param>
		/// <param name="rangeOfCurrCite"></param>
		/// <param name="direction"></param>
		private static void adjustLastAndFirstSentence(int adjacentBookmarkEndOrStartRange, List<Range> previousSentences, Range rangeOfCurrCite, SearchDirection direction)
		{
			if (previousSentences.Count > 0)
			{
				if (direction == SearchDirection.Backward)
				{
					// The range next to the cite always ends at the cite, or at its note
					// reference, which undoes any earlier trimming.
					previousSentences[previousSentences.Count - 1].End = rangeOfCurrCite.Start;

					if (previousSentences[0].Start < adjacentBookmarkEndOrStartRange)
						previousSentences[0].Start = adjacentBookmarkEndOrStartRange;
				}
				else if (direction == SearchDirection.Forward)
				{
					previousSentences[0].Start = rangeOfCurrCite.End;
					// A negative limit means there is no adjacent cite, so the end is left alone.
					if (previousSentences[previousSentences.Count - 1].End > adjacentBookmarkEndOrStartRange &&
					    adjacentBookmarkEndOrStartRange >= 0)
						previousSentences[previousSentences.Count - 1].End = adjacentBookmarkEndOrStartRange;
				}
			}
		}

		private static int getNearestLocationOfAdjacentCite(Bookmark adjacentCitebm, WdStoryType storyTypeOfCitation, SearchDirection d)
		{
			var limitIndex = -1;
			if (adjacentCitebm != null)
			{
				var rOfAdjacentCitebm = adjacentCitebm.Range;
				// For a note cite, the adjacent cite is located at its note reference in the main
				// text, so that positions compare within the main story.
				if (storyTypeOfCitation == WdStoryType.wdEndnotesStory && rOfAdjacentCitebm.Endnotes.Count >= 1)
					rOfAdjacentCitebm = rOfAdjacentCitebm.Endnotes[1].Reference;
				else if (storyTypeOfCitation == WdStoryType.wdFootnotesStory && rOfAdjacentCitebm.Footnotes.Count >= 1)
					rOfAdjacentCitebm = rOfAdjacentCitebm.Footnotes[1].Reference;

				if (d == SearchDirection.Backward)
					limitIndex = rOfAdjacentCitebm.End;
				else if (d == SearchDirection.Forward)
					limitIndex = rOfAdjacentCitebm.Start;
			}

			return limitIndex;
		}

		private static Range adjustFirstSentenceInList(Range restOfDoc, Bookmark bmOfCite, SearchDirection d, List<Range> listOfSentences)
		{
			var rOfCite = bmOfCite.Range;

			// The note reference is used only when the search range is in the main text. Inside a
			// note story, the cite's own range is the boundary.
			if (restOfDoc.StoryType == WdStoryType.wdMainTextStory)//Make this so it works with fn and en reference correctly
			{
				if (bmOfCite.StoryType == WdStoryType.wdEndnotesStory)
				{
					var endnotes = rOfCite.Endnotes;
					if (endnotes.Count >= 1)
						rOfCite = endnotes[1].Reference;
				}
				else if (bmOfCite.StoryType == WdStoryType.wdFootnotesStory)
				{
					var footnotes = rOfCite.Footnotes;
					if (footnotes.Count >= 1)
						rOfCite = footnotes[1].Reference;
				}
			}

			if (d == SearchDirection.Backward)
			{
				// Leaves one character between the sentence and the cite.
				if (listOfSentences[0].End >= rOfCite.Start)
					listOfSentences[0].End = rOfCite.Start - 1;
			}
			else if (d == SearchDirection.Forward)
			{
				if(listOfSentences[0].Start <= rOfCite.End)
					listOfSentences[0].Start = rOfCite.End + 1;
			}

			return rOfCite;
		}

		private bool sentenceIteratorInBoundsOfbmSentenceRange(int sentenceCount, int iSentence)
		{
			return iSentence > 0 && iSentence <= sentenceCount;
		}

		private Range getFirstQuoteInSentenceList(List<Range> sentenceList, Bookmark previousBookmark, int sentenceListStartIndex = 0)
		{
			try
			{
				if (sentenceList.Count <= 0)
					return null;

				// Starts as a duplicate of the whole story. The returned quote is formed by moving
				// its Start just past the opening quote and its End just before the closing quote.
				var endOfStoryRange = this.oDoc.StoryRanges[sentenceList[ sentenceListStartIndex ].StoryType].Duplicate;
				var previousStoryType = sentenceList[ sentenceListStartIndex ].StoryType;

				var quoteStartFound = false;
				var quoteEndFound = false;
				var hitBookmark = false;

				// These are data for slow marks. Unmodified by block quote cases.
				var storeSlowEndRange = false;
				var slowEndCite = -1;
				var slowEndSite = 0;
				var slowEndQuoteRange = new List<Range>();

				// Compensating for unbalanced double quotes. This counts the opening double quotes
				// that have not been closed yet, so that a closing double quote inside a nested
				// quote does not end the quote.
				var numOpenDQSeen = 0;

				// Loop through each part (before, between, after) the bookmarks 
				for (var i = sentenceListStartIndex; i < sentenceList.Count; ++i)
				{
					Application.DoEvents();

					var s = sentenceList[i];

					//If we are switching story Types then return to the story we are analyzing.
					if (i != sentenceListStartIndex && s.StoryType != previousStoryType)
					{
						return this.getFirstQuoteInSentenceList(sentenceList, previousBookmark, i);
					}

					previousStoryType = s.StoryType;
					var bookmarkFound = false;

					if (s.Text != null)
					{
						if (previousBookmark != null)
							hitBookmark = previousBookmark.Range.InRange(s);

						//Search each character looking for opening or closing double-quote
						//unless the sentence holds the "previousBookmark".
						var startPos = 0;
						// Scans the sentence for double-quote characters, consuming the text as it
						// goes: each hit moves s.Start just past the quote, so the next IndexOfAny
						// starts again from position 0 of the shortened text. The loop ends once s
						// is empty, the text goes null, or the sentence holds the previous cite's
						// bookmark.
						while (s.Start < s.End && s.Text != null && !hitBookmark)
						{
							startPos = s.Text.IndexOfAny( LevConstants.ARRAY_OF_DOUBLE_QUOTE_CHARS, startPos );

							var ch = ' ';

							// The apostrophe test runs before startPos is checked for -1. A
							// double-quote character that serves as an apostrophe neither opens
							// nor closes a quote.
							var check = !Minerex.Common.Utilities.StringExtension.isCharBeingUsedAsApostrophe(s.Text, startPos);

							if (startPos < 0)
							{
								s.Start = s.End;
							}
							else
							{
								ch = s.Text[startPos];
								s.Start = s.Start + startPos; // Extend the range, 
								s.Start += 1; // Bump one char over to make the return range ignore this passed-by character
								startPos = 0; // start searching at next line at top of string.
							}

							// Counts opening double quotes that are still unclosed, floored at
							// zero. A closing quote only ends a quote that began with a true
							// opening quote when this count has dropped back to zero, so a nested
							// quote does not end the outer one early.
							if (Minerex.Common.Utilities.LevHelpers.is_opening_double_quote_only(ch))
								++numOpenDQSeen;
							else if (Minerex.Common.Utilities.LevHelpers.is_closing_double_quote_only(ch))
							{
								--numOpenDQSeen;
								if (numOpenDQSeen < 0)
									numOpenDQSeen = 0;
							}

							if ((Minerex.Common.Utilities.LevHelpers.is_double_quote(ch) && !quoteStartFound) && check )
							{
								if (Minerex.Common.Utilities.LevHelpers.is_opening_double_quote_only(ch))
								{
									// Snapshot of every sentence range taken when a real opening
									// quote is seen. If the quote never closes, the "slow end"
									// path uses these copies to put back the sentences that this
									// scan has consumed.
									storeSlowEndRange = true;
									slowEndQuoteRange.AddRange(sentenceList.Select(rTemp => rTemp.Duplicate));
								}

								endOfStoryRange.Start = s.Start;
								quoteStartFound = true;
							}
							else if (Minerex.Common.Utilities.LevHelpers.is_double_quote(ch) && quoteStartFound && check)
							{
								if (Minerex.Common.Utilities.LevHelpers.is_closing_double_quote_only(ch) && storeSlowEndRange && numOpenDQSeen == 0)
								{
									setReturnRangeEndAndBools(endOfStoryRange, ref quoteEndFound, s, ref bookmarkFound);
									break;
								}

                                // If the quote opened with a character that can open or close, the
                                // next double quote of any kind closes it.
                                if (!storeSlowEndRange)
								{
									setReturnRangeEndAndBools(endOfStoryRange, ref quoteEndFound, s, ref bookmarkFound);
									break;
								}

								// We got into a quoted thing, and didn't get out. Record the position where it starts.
								// Since we just mess with text after a failure, the display ends wrong
								// and we display every closing double-quote as a marker afterwards.
								// To avoid this effect, note the start of the slow condition, and push the
								// end back there later.
								slowEndSite = s.Start - 1;
								slowEndCite = i;
							}
						}//end while
					}

					if (bookmarkFound)
						break;
				}//end for

				// slowEndSite of 0 means no slow end was recorded. A closing quote at document
				// position 0 would look the same, but a quote cannot close there.
				if (quoteStartFound && slowEndSite != 0 && !quoteEndFound)
				{
					// Slow end condition.
					endOfStoryRange.End = slowEndSite;

					// Move the first part of the cite up to the quote. It now appears in the display,
					// but did not before. Overwrite the sentence list so that when we come around
					// again, we start in the right place.
					sentenceList[slowEndCite].Start = slowEndSite;
					// Overwriting the later sentences with the snapshots makes the next call, made
					// by the caller's loop, rescan from the end of this quote. Without this the
					// consumed text would be skipped.
					for (var i = slowEndCite + 1; i < sentenceList.Count; ++i)
						sentenceList[i] = slowEndQuoteRange[i];

					return endOfStoryRange;
				}

				if (quoteStartFound && quoteEndFound)
					return endOfStoryRange;

				return null;
			}
			catch (Exception ex)
			{
				MinerexClientLoggingManager.Instance.LogException(MethodInfo.GetCurrentMethod(), ex);
				this.ShowErrorMessageBox(SingleQuoteWarning, MessageBoxIcon.Warning);
				return null;
			}
		}

		private static void setReturnRangeEndAndBools(Range returnRange, ref bool foundEndOfQuote, Range r, ref bool breakOut)
		{
			// r.Start was already bumped one past the closing quote, so the end is pulled back by
			// one to leave the quote mark out of the range.
			returnRange.End = r.Start - 1;
			foundEndOfQuote = true;
			breakOut = true;
		}

		private void updateCccListAndDoLevForAllQuotes(ProgressFormViewModel progressScreen)
		{
			// A null result from the server ends processing, and QuoteList is then left null.
			this.QuoteList = this.requestQuotationListFromServer(this.QuoteList, progressScreen);

			if (this.QuoteList == null)
				return;

			if (progressScreen != null && progressScreen.CancelToken.IsCancellationRequested)
				return;

			this.removeImproperlyFoundQuotes();

			for (var i = 0; i < this.QuoteList.Count; ++i)
			{
				Application.DoEvents();
				var quoteI = this.QuoteList[i];
				// Matching is by bookmark name. A quote whose cite has no match keeps its
				// isManaged value.
				var dtCite = this._cites.Find(x => x.name.Equals(quoteI.cite.CiteID));

				if (dtCite != null)
				{
					quoteI.isManaged = dtCite.isManaged;
				}

				// Of two quotes with identical ranges, the one flagged by a forward search is
				// moved to OverlappingQuotesList, and only the first such match is moved. Because
				// RemoveAt(j) can shift entries before i, the following index may be skipped.
				for (var j = 0; j < this.QuoteList.Count; ++j)
				{
					//If another quote was found at exactly the same place by a forward search,
					//move it to the list of overlapping quotes.
					if (i != j && this.QuoteList[j].ForwardSearchDuplicate && quoteI.quoteRange.IsEqual( this.QuoteList[ j ].quoteRange ) )
					{
						// Rather than hiding the quote from the user, the error message of both quotes
						// is changed to report the other cite.
						if (CQErrorMessageGenerator.GetInstance().isADocumentFindingErrorMessage(quoteI.fullCaseText))
						{
							quoteI.fullCaseText = CQErrorMessageGenerator.GetInstance().GetAThisCiteErrorFromSingleCiteError(quoteI.fullCaseText, quoteI.cite.getFullCite());
							quoteI.suggestedQuote = quoteI.fullCaseText;
						}

						if (CQErrorMessageGenerator.GetInstance().isADocumentFindingErrorMessage(this.QuoteList[j].fullCaseText))
						{
							this.QuoteList[j].fullCaseText = CQErrorMessageGenerator.GetInstance().GetAThisCiteErrorFromSingleCiteError(this.QuoteList[j].fullCaseText, this.QuoteList[j].cite.getFullCite());
							this.QuoteList[j].suggestedQuote = this.QuoteList[j].fullCaseText;
						}

						this.OverlappingQuotesList.Add(this.QuoteList[j]);
						this.QuoteList.RemoveAt(j);
						break;
					}
				}

				//If "Accept Quote with Ellipsis" user preference is selected then check to see if the quote is the same though the ellipsis.
				//If it is then correct the quote to reflect this and remove any differences due to the ellipyssis.  The correction of the user's
				//text and typical page cite correction will be performed when the quote is converted to a DT type Quote in another function.
				if (Preferences.Current.AcceptQuoteWithEllipsis)
				{
					if (quoteI.userQuote.Contains(". . ."))
					{
						// Example: "the court . . . held" is split into "the court" and "held".
						// The pattern ^the court(.)*held$ then accepts source text in which the
						// ellipsis stands for anything.
						var quoteParts = Regex.Split(quoteI.userQuote, " ?" + Regex.Escape(". . .") + " ?").Select(Regex.Escape);
						var testSuggestedQuote = Regex.Match(quoteI.suggestedQuote
							, "^" + string.Join("(.)*", quoteParts) + "$");

						if (testSuggestedQuote.Success)
						{
							this.QuoteList[i].suggestedQuote = quoteI.userQuote;
						}
					}
				}
			}//End for loop

			//Sort this.QuoteList based on the end of the quote range of each quote
			this.QuoteList.Sort(this.sortOnQuoteLocation);

            var state = new Telbeno.Zalsatia.Helper.ProgressUserState();

			var realQuotes = new List<Quotation>();
			var quoteIndex = 1;

			var progressPercent = 1.0;
			var progressValue = 0.0;
			if (this.QuoteList != null && this.QuoteList.Any())
				progressValue = QuoteList.Count == 1 ? 100 : 100.0 / QuoteList.Count;

			foreach (var quote in this.QuoteList)
			{
				var duplicateQuote = this.OverlappingQuotesList.Find( x=>x.quoteRange.IsEqual( quote.quoteRange ) );

				if (progressScreen != null)
				{
					progressPercent += progressValue;

					state.UserState = string.Format("{0} ({1} of {2})", "ValidatingQuotes", quoteIndex.ToString(), QuoteList.Count.ToString());
					progressScreen.UpdateProgress(Convert.ToInt32(progressPercent), state.UserState);

					Application.DoEvents();
				}

				// For each place with an overlap, one of the two quotes is kept. A successful
				// match is preferred, then the lower edit cost, then the cite with no suggested
				// corrections.
				if (duplicateQuote == null)//The quote was likely good, add it
				{
					realQuotes.Add(quote);
				}

				else if (!quote.fullCaseText.Equals("Success") && duplicateQuote.fullCaseText.Equals("Success")) //Case that one wasn't found and the other was
				{
					realQuotes.Add(duplicateQuote);
				}

				else if (duplicateQuote.fullCaseText.Equals("Success") && quote.fullCaseText.Equals("Success"))//Choose the lower lev'ed quote in conflict.
				{
					if (duplicateQuote.levCost < quote.levCost)
					{
						realQuotes.Add(duplicateQuote);
					}
					else if (duplicateQuote.levCost > quote.levCost)
					{
						realQuotes.Add(quote);
					}
					else if (duplicateQuote.cite.suggestedCites.Count == 0 && quote.cite.suggestedCites.Count > 0)
					{
						realQuotes.Add(duplicateQuote);
					}
					else //Take the second one
					{
						realQuotes.Add(quote);
					}
				}
				else
				{
					realQuotes.Add(quote);
				}
				quoteIndex++;
			}

			this.QuoteList = realQuotes;
		}
		public void SetQuoteAsNotAQuotation(Quotation quote)
		{
			var iBmNum = 1;
			var bmName = this.IGNORE_QUOTE_BOOKMARK + "_" + iBmNum;

			// The lowest unused numbered name is chosen so that each ignored range gets its own
			// bookmark. isNotAQuote matches these names by prefix.
			while (this.oDoc.Bookmarks.Exists(bmName))
			{
				++iBmNum;
				bmName = this.IGNORE_QUOTE_BOOKMARK + "_" + iBmNum;
			}

			this.oDoc.Bookmarks.Add(bmName, quote.quoteRange);

			this.QuoteList.Remove(quote);
		}

		public void SetQuoteAsUserConfirmed(Quotation quote)
		{
			// Confirmations are stored as numbered bookmarks. Analyze clears them only when
			// isNewDoc is true.
			var iBmNum = 1;
			var bmName = WordHelpers.QUOTE_BOOKMARK_IS_CONFIRMED + "_" + iBmNum;
			while (this.oDoc.Bookmarks.Exists(bmName))
			{
				++iBmNum;
				bmName = WordHelpers.QUOTE_BOOKMARK_IS_CONFIRMED + "_" + iBmNum;
			}

			this.oDoc.Bookmarks.Add(bmName, quote.quoteRange);
		}
	}
}
