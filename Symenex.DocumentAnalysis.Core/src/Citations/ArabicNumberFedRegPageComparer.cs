/*
 * Matches a Federal Register style citation tail in the fixed order comma, integer, "Fed", dot,
 * "Reg", dot, integer. Each call to EqualsPlus chooses which token to expect from GetResultsCount.
 * Each matched step is handed to PushResultIfMatch, so the next call checks the next step. For ",
 * 45 Fed. Reg. 1234" the comma is step 0, "45" is step 1 and "1234" is step 6. A token that fails
 * its step returns NoMatch.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class ArabicNumberFedRegPageComparer : CustomComparerBase
	{
		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus FedTextComparer = new TokenComparerPlus("Fed", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus RegTextComparer = new TokenComparerPlus("Reg", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus DotTextComparer = new TokenComparerPlus(".", System.StringComparison.OrdinalIgnoreCase);
		/// <summary>
		/// ArabicNumberComparer and PageComparer are built the same way: the first checks the
		/// volume integer at step 1 and the second checks the page integer at step 6.
		/// </summary>
		private static readonly TokenComparerPlus ArabicNumberComparer = new TokenComparerPlus(false, "Integer");
		private static readonly TokenComparerPlus PageComparer = new TokenComparerPlus(false, "Integer");

		internal ArabicNumberFedRegPageComparer(bool optional) : base(true, CommaTextComparer.Texts)
		{
			Optional = optional;
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult result = CompareResult.NoMatch;
			// A count above six matches no case, so the result stays NoMatch.
			switch (GetResultsCount(searchContext))
			{
				case 0:
					if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 1:
					if (ArabicNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 2:
					if (FedTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 3:
					//little dot
					if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 4:
					if (RegTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}
					break;
				case 5:
					//little dot
					if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}
					break;
				case 6:
					// Only the final page integer returns FullMatch; every earlier step returns
					// PartialMatch.
					if (PageComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.FullMatch;
					}
					break;
			}

			PushResultIfMatch(searchContext, result);
			return result;
		}
	}
}
