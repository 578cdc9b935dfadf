/*
 * Finds typed Table of Authorities header lines. Its setup mirrors the entry matcher: no text
 * triggers, the ToaHeader category, a lazily built TypedToaHeaderSequenceMatcher and case- and
 * punctuation-sensitive criteria. Unlike the entry matcher, it filters each pattern match in
 * OnPatternMatch and keeps only a match that fills an entire line by itself. The kept tokens are
 * tagged ToaHeader and returned as a TokenResult holding their combined text.
 */
using System.Collections.Generic;
using System.Linq;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

using Symenex.DocumentAnalysis.DataLayer;

using Symenex.NaturalLanguageProcessor;

using SearchContext = Symenex.DocumentAnalysis.Core.Common.SearchContext;
using SearchCriteria = Symenex.DocumentAnalysis.Core.Common.SearchCriteria;
using SearchResults = Symenex.DocumentAnalysis.Core.Common.SearchResults;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
	internal class TypedToaHeaderMatcher : PatternMatcherBase
	{
		private static readonly object Lock = new object();
		#region constructors

		public TypedToaHeaderMatcher()
			: base()
		{
		}

		#endregion

		#region Properties

		#region Overrides

		protected override object LockingObject
		{
			get { return Lock; }
		}

		protected override TextTreeNode TextTriggers { get; set; }


		#endregion
		#endregion

		#region MatcherBase inherited

		protected override void BuildTriggers()
		{
		}

		private static readonly HashSet<string> MatchCategories
			= new HashSet<string>()
				{
				"ToaHeader",
				};

		protected override HashSet<string> MatcherCategories
		{
			get
			{
				return MatchCategories;
			}
		}

		/// <summary>
		/// Static and created on first access, so all instances share one sequence matcher.
		/// </summary>
		private static TypedToaHeaderSequenceMatcher _matchers;

		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				if (_matchers == null)
				{
					_matchers = new TypedToaHeaderSequenceMatcher();
				}
				return _matchers;
			}
		}

		protected override SearchCriteria SearchCriteria
		{
			get
			{
				// Search with attention to case and to punctuation.
				return new SearchCriteria(
					null,
					true,
					null, false);
			}
		}

		protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
		{
			TokenResult rval = null; 
			// An empty match leaves first and last null, so the checks below fail and null is
			// returned.
			ISequentialToken first = searchResults.Match.FirstOrDefault();
			ISequentialToken last = searchResults.Match.LastOrDefault();
			ISequentialToken beforeFirst = (null == first) ? null : first.Previous;
			ISequentialToken afterLast = (null == last) ? null : last.Next;
			// The match must lie on a single line, with no token directly before it or after it on
			// that line; for example, "TABLE OF AUTHORITIES" alone on a line passes, but "See
			// TABLE OF AUTHORITIES" does not.
			if (null != first && null != last && first.LineNumber == last.LineNumber)
			{
				if (beforeFirst == null || beforeFirst.LineNumber != first.LineNumber)
				{
					if (afterLast == null || afterLast.LineNumber != last.LineNumber)
					{
						// The tokens are tagged in place before the result is built, so the
						// category stays on them even after this method returns.
						Token.AddCategory(searchResults.Match, MatcherCategories);
						rval = new TokenResult(
							new List<IToken>(searchResults.Match),
							string.Empty,
							TokenHelper.GetCombinedText(
								(IEnumerable<IToken>)searchResults.Match,
								" "),
							null
							);
					}
				}
			}
			// Null when the match does not fill its line.
			return rval;
		}
		#endregion
	}
}
