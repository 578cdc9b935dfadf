using System.Collections.Generic;

using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
	internal class TabLeaderComparer : CustomComparerBase
	{
		/// <summary>
		/// Citation tokens are excluded so periods inside a citation are not taken for leader dots.
		/// </summary>
		internal TabLeaderComparer(bool optional)
			: base(false, new HashSet<string> { ".", "…" },false)
		{
			//"…" is specific to the test file for Table 5 of the test data file.
			this.Optional = optional;
			this.NotCategories = new HashSet<string>() { "Citation" };
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult rval = CompareResult.NoMatch;
			State state = GetState<State>(searchContext);
			if (token.Text == "." || token.Text == "…")
			{//"…" is specific to the test file for Table 5 of the test data file.
				// Spacing before the leader counts only for its first token, so gaps between dots
				// are counted once, as trailing space.
				if (!state.HaveFirstToken)
				{
					if (token.HasWhiteSpaceBefore)
					{
						state.LeaderCount += token.WhiteSpaceBeforeCount;
					}
					if (token.HasTabBefore)
					{
						// A tab is weighted as four columns.
						state.LeaderCount += 4;
					}
				}
				if (token.HasTabAfter)
				{
					state.LeaderCount += 4;
				}
				if (token.HasWhiteSpaceAfter)
				{
					state.LeaderCount += token.WhiteSpaceAfterCount;
				}
				if (token.Text == ".")
				{
					state.LeaderCount += 1;
				}
				else if (token.Text == "…")
				{
					// An ellipsis counts as three dots.
					state.LeaderCount += 3;
				}
				rval = CompareResult.PartialMatch;
			}
			// At least four columns of leader are needed: ". . ." scores 1+1+1+1+1 = 5 and
			// completes on its third dot, while a single "." with one trailing space scores 2 and
			// stays PartialMatch.
			if (state.LeaderCount >= 4)
			{
				// Only dot tokens can complete; a non-dot token past the threshold still returns
				// NoMatch.
				if (token.Text == "." || token.Text == "…")
				{//"…" is specific to the test file for Table 5 of the test data file.
					rval |= CompareResult.FullMatch;
				}
			}
			if (rval != CompareResult.NoMatch)
			{
				state.HaveFirstToken = true;
			}
			this.PushResultIfMatch(searchContext, rval);
			return rval;
		}

		public override void ReleaseResult(SearchContext searchContext)
		{
			State state = GetState<State>(searchContext);
			// Reset so a later leader starts counting from zero.
			state.LeaderCount = 0;
			state.HaveFirstToken = false;
			base.ReleaseResult(searchContext);
		}

		private class State
		{
			public int LeaderCount;
			public bool HaveFirstToken;
		}

	}
}
