/*
 * Matches a parenthesized publication note that ends in a year, such as "(2d Cir. 1999)". An open
 * parenthesis starts the match, and every later token other than ")" is taken as PartialMatch. A
 * ")" completes the match only when the token before it carries the "Year" category.
 * GetTokenSelectionCriteria returns null until a result is recorded, then returns one shared
 * criteria object built with ")".
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class PublicationInfoComparer : TokenComparerPlus
	{
		private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", System.StringComparison.OrdinalIgnoreCase);
		private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria(null, true, true, new HashSet<string> { ")" });

		public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
		{
			if (GetResultsCount(searchContext) <= 0)
			{
				return null;
			}

			return TokenSelectCriteria;
		}

		public PublicationInfoComparer(bool optional) : base(false, optional, false) { }

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			if (token is null)
			{
				return CompareResult.NoMatch;
			}

			ISequentialToken prevN = token.Previous;
			// A token whose previous token lies in another sentence is rejected unless that
			// previous token is ":". This check applies to the opening parenthesis and to every
			// later token alike.
			if (prevN != null && prevN.SentenceNumber != token.SentenceNumber && prevN.Text != ":")
			{
				return CompareResult.NoMatch;
			}

			CompareResult isPassed = CompareResult.NoMatch;

			if (GetResultsCount(searchContext) == 0)
			{
				if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
				{
					isPassed = CompareResult.PartialMatch;
				}
			}
			else
			{
				if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
				{
					// For "(2d Cir.)", the token before ")" is a "." with no Year category, so the
					// closing parenthesis gives NoMatch.
					if (prevN != null && prevN.HasCategory("Year"))
					{
						isPassed = CompareResult.FullMatch;
					}
					else
					{
						isPassed = CompareResult.NoMatch;
					}
				}
				else
				{
					isPassed = CompareResult.PartialMatch;
				}
			}

			PushResultIfMatch(searchContext, isPassed);
			return isPassed;
		}
	}
}
