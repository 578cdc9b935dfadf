/*
 * Matches the citation tail ", et seq." one token per call, and also the same tail without its
 * leading comma. Each call counts the results already pushed for the search context, compares the
 * token with the literal expected at that position, and pushes a result only on a match.
 * Per-context state records whether the run began with a comma, which shifts the position so both
 * forms share one switch. Reaching "seq" already counts as a full match, so the trailing dot is
 * optional.
 */
using System;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.US
{
	// if a ',' is encountered on the left side the right side must be and 'et'
	// if an 'et' is encountered on the left side the right side must be an 'seq'
	// if a 'seq' is encountered on the left side the right side must be a '.'
	internal class CommaEtSeqComparer : CustomComparerBase
	{

		/// <summary>
		/// Fetched per search context through GetState. IsStartWithComma is set only when the first
		/// token matches; when the run began with "et", the switch index is one higher.
		/// </summary>
		private class CommaEtSeqState
		{
			public bool IsStartWithComma;
		}

		/// <summary>
		/// Every instance shares these comparers. Each one compares a single literal, ignoring
		/// case, within the caller's search context.
		/// </summary>
		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, false, false);
		private static readonly TokenComparerPlus EtTextComparer = new TokenComparerPlus("et", StringComparison.OrdinalIgnoreCase, false, false);
		private static readonly TokenComparerPlus SeqTextComparer = new TokenComparerPlus("seq", StringComparison.OrdinalIgnoreCase, false, false);
		private static readonly TokenComparerPlus DotTextComparer = new TokenComparerPlus(".", StringComparison.OrdinalIgnoreCase, false, false);

		internal CommaEtSeqComparer(bool optional)
			: base(true, CommaTextComparer.Texts, true)
		{
			Optional = optional;
		}

		/// <summary>
		/// Clears the comma flag before the base class releases the result. The flag is set again
		/// only when a first token matches.
		/// </summary>
		public override void ReleaseResult(SearchContext searchContext)
		{
			var state = GetState<CommaEtSeqState>(searchContext);
			state.IsStartWithComma = false;
			base.ReleaseResult(searchContext);
		}

		public override string ToString(bool ignoreOptional)
		{
			var sb = new StringBuilder(base.ToString(true));
			sb.Append(" ");
			TokenComparer.GetCriteria(sb, CommaTextComparer.ToString(true));
			sb.Append(" ");
			TokenComparer.GetCriteria(sb, EtTextComparer.ToString(true));
			sb.Append(" ");
			TokenComparer.GetCriteria(sb, SeqTextComparer.ToString(true));
			sb.Append(" ");
			TokenComparer.GetCriteria(sb, DotTextComparer.ToString(true));
			return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
		}

		/// <summary>
		/// Trace for ", et seq.": a comma with no results gives PartialMatch and sets the flag;
		/// "et" at count 1 hits case 1; "seq" at count 2 gives Full|Partial; "." at count 3 gives
		/// FullMatch. For "et seq." the missing comma adds one, so "seq" at count 1 lands in case
		/// 2. Any other count yields NoMatch.
		/// </summary>
		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			if (token == null)
			{
				return CompareResult.NoMatch;
			}

			var nextCompareResult = CompareResult.NoMatch;
			var state = GetState<CommaEtSeqState>(searchContext);
			var resultCount = GetResultsCount(searchContext);

			if (resultCount == 0)
			{
				if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
				{
					nextCompareResult = CompareResult.PartialMatch;
					state.IsStartWithComma = true;
				}
				else if (EtTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
				{
					nextCompareResult = CompareResult.PartialMatch;
					state.IsStartWithComma = false;
				}
				PushResultIfMatch(searchContext, nextCompareResult);
				return nextCompareResult;

			}
			switch (resultCount + (state.IsStartWithComma ? 0 : 1))
			{
				case 1:
					if (EtTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						nextCompareResult = CompareResult.PartialMatch;
					}
					break;
				case 2:
					if (SeqTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						nextCompareResult = (CompareResult.FullMatch | CompareResult.PartialMatch);
					}
					break;
				case 3:
					if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						nextCompareResult = CompareResult.FullMatch;
					}
					break;
			}
			PushResultIfMatch(searchContext, nextCompareResult);
			return nextCompareResult;
		}
	}

}
