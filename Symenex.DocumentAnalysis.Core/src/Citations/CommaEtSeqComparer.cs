/*
 * Matches "et seq." with or without a leading comma, as in ", et seq." or "et seq.". The first
 * token sets a flag in CommaEtSeqState recording whether a comma opened the match. Later steps
 * shift the count by that flag, so both forms share one switch. ReleaseResult clears the flag
 * before the base release, and ToString lists the criteria of the four token comparers.
 */
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class CommaEtSeqComparer : CustomComparerBase
	{
		/// <summary>
		/// Fetched through GetState with the search context, and read by every step after the
		/// first.
		/// </summary>
		private class CommaEtSeqState
		{
			public bool IsStartWithComma;
		}

		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus EtTextComparer = new TokenComparerPlus("et", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus SeqTextComparer = new TokenComparerPlus("seq", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus DotTextComparer = new TokenComparerPlus(".", System.StringComparison.OrdinalIgnoreCase);

		internal CommaEtSeqComparer(bool optional) : base(true, CommaTextComparer.Texts)
		{
			Optional = optional;
		}

		public override void ReleaseResult(SearchContext searchContext)
		{
			// Clears the flag along with the released results, so the state looks as it would at
			// the start of a fresh search.
			GetState<CommaEtSeqState>(searchContext).IsStartWithComma = false;
			base.ReleaseResult(searchContext);
		}

		public override string ToString(bool ignoreOptional)
		{
			// Starts from the base text and appends each part's text with a space before it, then
			// passes the result and ignoreOptional to ApplyOptionalFormattingIfRequired.
			StringBuilder criteria = new StringBuilder(base.ToString(true));
			criteria.Append(" ");
			GetCriteria(criteria, CommaTextComparer.ToString(true));
			criteria.Append(" ");
			GetCriteria(criteria, EtTextComparer.ToString(true));
			criteria.Append(" ");
			GetCriteria(criteria, SeqTextComparer.ToString(true));
			criteria.Append(" ");
			GetCriteria(criteria, DotTextComparer.ToString(true));

			return ApplyOptionalFormattingIfRequired(criteria, ignoreOptional);
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			// A null token is rejected before any state is read or any result is pushed.
			if (token is null)
			{
				return CompareResult.NoMatch;
			}

			CompareResult result = CompareResult.NoMatch;
			CommaEtSeqState state = GetState<CommaEtSeqState>(searchContext);

			int noRes = GetResultsCount(searchContext);
			if (noRes == 0)
			{
				if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
				{
					result = CompareResult.PartialMatch;
					state.IsStartWithComma = true;
				}
				else if (EtTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
				{
					result = CompareResult.PartialMatch;
					state.IsStartWithComma = false;
				}
			}
			else
			{
				// Trace: after a comma, counts 1, 2 and 3 map to "et", "seq" and "." directly.
				// When the match started with "et", count 1 becomes 2 for "seq" and count 2
				// becomes 3 for the dot, so case 1 is reached only after a comma.
				switch (noRes + (state.IsStartWithComma ? 0 : 1))
				{
					case 1:
						if (EtTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
						{
							result = CompareResult.PartialMatch;
						}

						break;
					case 2:
						//seq
						if (SeqTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
						{
							// "seq" is returned as FullMatch | PartialMatch: the match may end here
							// or go on to take the dot.
							result = (CompareResult.FullMatch | CompareResult.PartialMatch);
						}

						break;
					// The dot after "seq" turns the match into FullMatch. Any count past the dot
					// step hits no case and gives NoMatch.
					case 3:
						if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
						{
							result = CompareResult.FullMatch;
						}

						break;
				}
			}

			PushResultIfMatch(searchContext, result);
			return result;
		}
	}
}
