/*
 * Wildcard comparer that matches the authority text opening a typed TOA entry line. It starts on a
 * line's first token, provided more tokens follow on that line. It then keeps accepting words
 * until the next token begins a tab leader. A leader is a token preceded by a tab, or a dot run
 * that TabLeaderComparer fully matches. The start flag lives in per-search State and is reset by
 * ReleaseResult.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
	internal class PossibleCitationComparer : CustomComparerBase
	{
		/// <summary>
		/// One static instance is shared by all comparers; IsTabLeader runs it through Match, which
		/// gives it a new SearchContext on each call.
		/// </summary>
		private static readonly TabLeaderComparer TabLeaderComparer = new TabLeaderComparer(false);
		internal PossibleCitationComparer(bool optional)
			: base(
				new HashSet<string>()
				{
					"Capitalized",
					"Uppercase",
					"WholeNumber",
				}, false)
		{
			this.Optional = optional;
			this.IsWildcard = true;
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult rval = CompareResult.NoMatch;

			State state = GetState<State>(searchContext);
			if (!state.HaveStart)
			{// check the first word
				// The first word must open its line and must not be alone on it; a one-word line
				// gives NoMatch.
				if ((token.Previous == null || token.Previous.LineNumber != token.LineNumber)
					&& token.Next != null && token.Next.LineNumber == token.LineNumber)
				{
					state.HaveStart = true;
					// For example, "Smith<TAB>12" completes at once because the next token has a
					// tab before it; otherwise the match stays open.
					rval = IsTabLeader((ISequentialTokenPlus)token.Next) ? CompareResult.FullMatch : CompareResult.PartialMatch;
				}
			}
			else if (IsTabLeader((ISequentialTokenPlus)token.Next))
			{
				rval = CompareResult.FullMatch;
			}
			else if (token.Next != null && token.Next.LineNumber == token.LineNumber)
			{// this was already a match. More words until the tab leader is found.
				// A later word that is last on its line with no leader after it falls through as
				// NoMatch.
				rval = CompareResult.PartialMatch;
			}
			this.PushResultIfMatch(searchContext, rval);
			return rval;
		}

		public override void ReleaseResult(SearchContext searchContext)
		{
			TabLeaderComparer.ReleaseResult(searchContext);
			State state = GetState<State>(searchContext);
			state.HaveStart = false;
			state.HaveTabLeader = false;
			state.InTabLeader = false;
			base.ReleaseResult(searchContext);
		}

		private bool IsTabLeader(ISequentialTokenPlus token)
		{
			bool rval = false;
			if (token != null)
			{
				if (token.HasTabBefore)
				{
					rval = true;
				}
				else if (token.Text == "." || token.Text == "…")
				{// "…" is specific to the test file for Table 5 of the test data file.
					// A dot starts a leader only if the dots from here to the line end reach a
					// full TabLeaderComparer match.
					rval = (TabLeaderComparer.Match(token) & CompareResult.FullMatch) != CompareResult.NoMatch;
				}
			}
			return rval;
		}
		protected class State
		{
			public bool HaveStart;
			public bool InTabLeader;
			public bool HaveTabLeader;
		}
	}
}
