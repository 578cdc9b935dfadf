/*
 * Collects the Word bookmarks found for one result group into four lists keyed by result type, and
 * lets the UI step through each list by selecting bookmarks in the document. The Add methods fill
 * the lists, the count properties read them, and the two navigation commands keep a separate
 * cursor per result type in ResultsNavigationIndexes. Both classes here are data contracts, so the
 * group name, counts, list contents and each bookmark's text can be serialized, while commands and
 * the live Bookmark objects are not.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Api;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class GroupResults
	{
		#region Properties
		[DataMember]
		public string GroupName { get; private set; }
		[DataMember]
		public int TotalCount
		{
			// Counts are derived from Results; the empty setter lets serialization assign a value
			// without changing anything.
			get { return Results[EResultType.Total].Count; }
			set { }
		}
		[DataMember]
		public int FalsePositiveCount
		{
			get { return Results[EResultType.FalsePositive].Count; }
			set { }
		}
		[DataMember]
		public int MissCount
		{
			get { return Results[EResultType.Miss].Count; }
			set { }
		}
		[DataMember]
		public int NotScoredCount
		{
			get { return Results[EResultType.NotScored].Count; }
			set { }
		}
		public ICommand NextBookmarkCommand { get; private set; }
		public ICommand PreviousBookmarkCommand { get; private set; }
		private Dictionary<EResultType, int> ResultsNavigationIndexes { get; set; }
		[DataMember]
		public Dictionary<EResultType, List<BookmarkPlus>> Results { get; set; }
		public EResultType ResultTypeTotal { get { return EResultType.Total; } }
		public EResultType ResultTypeFalsePositive { get { return EResultType.FalsePositive; } }
		public EResultType ResultTypeMiss { get { return EResultType.Miss; } }
		public EResultType ResultTypeNotScored { get { return EResultType.NotScored; } }
		#endregion

		public GroupResults(string groupName)
		{
			GroupName = groupName;
			NextBookmarkCommand = new DelegateCommand<EResultType>(NextBookmark);
			PreviousBookmarkCommand = new DelegateCommand<EResultType>(PreviousBookmark);
			ResultsNavigationIndexes = new Dictionary<EResultType, int>
			{
				{EResultType.Total, 0},
				{EResultType.FalsePositive, 0},
				{EResultType.Miss, 0},
				{EResultType.NotScored, 0}
			};
			Results = new Dictionary<EResultType, List<BookmarkPlus>>
			{
				{EResultType.Total, new List<BookmarkPlus>()},
				{EResultType.FalsePositive, new List<BookmarkPlus>()},
				{EResultType.Miss, new List<BookmarkPlus>()},
				{EResultType.NotScored, new List<BookmarkPlus>()}
			};
		}

		#region Navigation
		private void PreviousBookmark(EResultType resultType)
		{
			// Moves back one and wraps from 0 to the last item: with 3 items, 0 becomes 2. With an
			// empty list the wrap gives -1, and the method returns without touching the cursor.
			var idx = ResultsNavigationIndexes[resultType];
			if (idx == 0)
			{
				idx = Results[resultType].Count - 1;
			}
			else
			{
				idx--;
			}
			if (idx < 0)
			{
				return;
			}
			ResultsNavigationIndexes[resultType] = idx;
			// Any exception from selecting the bookmark is discarded; the cursor has already
			// moved, so the next press continues from the new position.
			try { 
                Results[resultType][idx].Bookmark.Select();
            }catch { }
		}

		private void NextBookmark(EResultType resultType)
		{
			var idx = ResultsNavigationIndexes[resultType];
			// With an empty list Count - 1 is -1, so idx wraps to 0 and the Select below throws
			// and is swallowed.
			if (idx >= Results[resultType].Count - 1)
			{
				idx = 0;
			}
			else
			{
				// From the initial cursor 0 the first press selects item 1; with 3 items the
				// cursor then runs 1, 2, 0.
				idx++;
			}

			if (idx < 0)
			{
				return;
			}
			ResultsNavigationIndexes[resultType] = idx;
            try
            {
				Results[resultType][idx].Bookmark.Select();
			}
            catch { }
		}
		#endregion

		#region Add Bookmark
		public void AddTotalBookmark(Bookmark bookmark)
		{
			Results[EResultType.Total].Add(new BookmarkPlus(bookmark));
        }

		public void AddFalsePositiveBookmark(Bookmark bookmark)
		{
			// False positives and misses go into Total as well as their own list, each as a
			// separate BookmarkPlus wrapping the same Bookmark.
			Results[EResultType.Total].Add(new BookmarkPlus(bookmark));
			Results[EResultType.FalsePositive].Add(new BookmarkPlus(bookmark));
		}

		public void AddMissBookmark(Bookmark bookmark)
		{
			Results[EResultType.Total].Add(new BookmarkPlus(bookmark));
			Results[EResultType.Miss].Add(new BookmarkPlus(bookmark));
		}

		public void AddNotScoredBookmark(Bookmark bookmark)
		{
			// Not-scored bookmarks are added only to their own list, so TotalCount does not
			// include them.
			Results[EResultType.NotScored].Add(new BookmarkPlus(bookmark));
		}
		#endregion
	}

	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class BookmarkPlus
	{
		public Bookmark Bookmark { get; set; }

		[DataMember]
		public string Text
		{
			get
			{
				// Text is read from the live Word range on every access and normalized by
				// XmlParserData, and each control character is replaced with Characters.Space; the
				// setter ignores assigned values.
				var text = Symenex.XmlParser.XmlParserData.GetNormalizedText(Bookmark.Range.Text);
				var sb = new System.Text.StringBuilder();
				for (int i = 0; i < text.Length; i++)
				{
					sb.Append(char.IsControl(text[i]) ? Core.Common.Characters.Space : text[i]);
				}
				return sb.ToString();
			}
			set { }
		}

		public BookmarkPlus(Bookmark bookmark)
		{
			Bookmark = bookmark;
		}
	}
}
