using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Minerex.Common;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;
using Telbeno.ZALSATIA.Manager.Doctools;

namespace Minerex.ClientFunctionality
{
	public partial class CheckQuotes
	{
		private IZalsatiaAPI _zalsatiaApi;
		private List<Quotation> QuoteList;
		private List<Quotation> OverlappingQuotesList;
		private List<BookmarkSortObject> _sortedBookmarks;

		/// <summary>
		/// The cite bookmarks (managed and psych cites, not ignore marks) in reading order: a note's
		/// cites sit at their note reference.
		/// </summary>
		private void getBookmarksAndStoreInsorted_bookmarks()
		{
			this._sortedBookmarks = new List<BookmarkSortObject>();
			foreach (Bookmark bm in this.oDoc.Bookmarks)
			{
				if (WordHelpers.IsCitrusBookmark(bm) || WordHelpers.IsPsychBookmark(bm))
				{
					this._sortedBookmarks.Add(new BookmarkSortObject(bm, WordHelpers.getReadOrderIndex(bm), bm.Start));
				}
			}
			this._sortedBookmarks.Sort(new BmComparer());
		}

		/// <summary>
		/// Sends the quotes to the quote service and copies its findings onto the quotes sent, which
		/// keep their document ranges and cites. Null when the service could not be reached.
		/// </summary>
		private List<Quotation> requestQuotationListFromServer(List<Quotation> quotes, ProgressFormViewModel progressScreen)
		{
			foreach (var quote in quotes)
			{
				quote.citation = quote.cite.getFullCite();
			}
			List<Quotation> checkedQuotes = new CheckQuotesManager().ExecuteCheckQuotes(quotes, progressScreen);
			if (checkedQuotes == null)
				return null;
			for (var i = 0; i < quotes.Count && i < checkedQuotes.Count; i++)
			{
				quotes[i].levCost = checkedQuotes[i].levCost;
				quotes[i].fullCaseText = checkedQuotes[i].fullCaseText;
				quotes[i].caseTextForQuote = checkedQuotes[i].caseTextForQuote;
				quotes[i].suggestedQuote = checkedQuotes[i].suggestedQuote;
			}
			return quotes.Take(checkedQuotes.Count).ToList();
		}
	}
}
