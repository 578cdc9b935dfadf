/*
 * Matches a page and pinpoint pair such as "410, 415": an integer, a comma, then a second integer.
 * The step comes from GetResultsCount. The first two matched steps give PartialMatch and the
 * second integer gives FullMatch, while any mismatch gives NoMatch.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class PagePinciteComparer : CustomComparerBase
	{
		/// <summary>
		/// Two separate integer comparers with the same setup serve steps 0 and 2.
		/// </summary>
		private static readonly TokenComparerPlus ArabicNumberComparer1 = new TokenComparerPlus(false, "Integer");
		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus ArabicNumberComparer2 = new TokenComparerPlus(false, "Integer");

		internal PagePinciteComparer(bool optional) : base(true, CommaTextComparer.Texts)
		{
			Optional = optional;
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult result = CompareResult.NoMatch;
			switch (GetResultsCount(searchContext))
			{
				case 0:
					if (ArabicNumberComparer1.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 1:
					if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 2:
					if (ArabicNumberComparer2.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.FullMatch;
					}
					// A count above two matches no case, so the result stays NoMatch.
					break;
			}

			PushResultIfMatch(searchContext, result);
			return result;
		}
	}
}
