/*
 * Matches "at" followed by a bracketed reference number, such as "at [12]". Steps 0 and 1 require
 * "at" and then "[", and each gives PartialMatch. From step 2 on, each token is first offered to
 * the shared like-reference-number comparer, and a closing "]" ends the match with FullMatch.
 * Because the default case covers every later count, several number tokens can sit between the
 * brackets before "]".
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class AtFollowedByBracketedNumberComparer : CustomComparerBase
	{
		private static readonly TokenComparerPlus TextComparer = new TokenComparerPlus("at", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus OpenBracketTextComparer = new TokenComparerPlus("[", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus CloseBracketTextComparer = new TokenComparerPlus("]", System.StringComparison.OrdinalIgnoreCase);
		private static readonly ITokenComparerPlus LikeReferenceNumberComparer = CitationSequenceMatcherBase.GetLikeReferenceNumberComparer();

		internal AtFollowedByBracketedNumberComparer(bool optional) : base(true, TextComparer.Texts)
		{
			Optional = optional;
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult result = CompareResult.NoMatch;
			switch (GetResultsCount(searchContext))
			{
				case 0:
					if (TextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 1:
					if (OpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				default:
					{
						// The number comparer's result must equal both flags combined. A result of
						// plain FullMatch or plain PartialMatch falls through to the "]" check.
						if (LikeReferenceNumberComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
						{
							result = CompareResult.PartialMatch;
						}
						else if (CloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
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
