/*
 * Matches an exhibit reference of the form ", Ex. (12)": a comma, "Ex", a dot, an open
 * parenthesis, an integer and a close parenthesis. Each call checks the token against the step
 * chosen by GetResultsCount. A matched step is pushed, so the next call moves on to the next step.
 * A failed step gives NoMatch, so ", Ex. 12" without parentheses stops at step 3.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class ExDotArabicNumberComparer : CustomComparerBase
	{
		/// <summary>
		/// The comma comparer's texts are also passed to the base constructor.
		/// </summary>
		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus ExTextComparer = new TokenComparerPlus("Ex", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus DotTextComparer = new TokenComparerPlus(".", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", System.StringComparison.OrdinalIgnoreCase);
		/// <summary>
		/// Only tokens in the "Integer" category pass step 4, so "(A)" fails at its second token.
		/// </summary>
		private static readonly TokenComparerPlus ArabicNumberComparer = new TokenComparerPlus(false, "Integer");

		internal ExDotArabicNumberComparer(bool optional) : base(true, CommaTextComparer.Texts)
		{
			Optional = optional;
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult result = CompareResult.NoMatch;
			switch (GetResultsCount(searchContext))
			{
				case 0:
					if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 1:
					if (ExTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 2:
					if (DotTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 3:
					if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						result = CompareResult.PartialMatch;
					}

					break;
				case 4:
					if (ArabicNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
					{
						// Steps before the last return PartialMatch so the search keeps going;
						// only the closing parenthesis yields FullMatch.
						result = CompareResult.PartialMatch;
					}

					break;
				case 5:
					// A count beyond five falls through every case and leaves the result
					// NoMatch.
					if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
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
