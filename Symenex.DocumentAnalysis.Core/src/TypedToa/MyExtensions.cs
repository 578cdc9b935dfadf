using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
	internal static class MyExtensions
	{
		/// <summary>
		/// "Match()" is syntactic sugar for testing CompareResult for success
		/// </summary>
		/// <param name="token"></param>
		/// <returns>false for failure. Otherwise, true</returns>
		internal static CompareResult Match(this TokenComparerPlus tokenComparer, ISequentialTokenPlus token )
		{
			// Runs a comparer over the rest of the token's line without touching the caller's
			// search context. Stops at the first NoMatch or at any result with the FullMatch bit set;
			// reaching line end returns the last result, which may be PartialMatch.
			CompareResult rval = CompareResult.NoMatch;
			SearchContext searchContext = new SearchContext();
			ISequentialTokenPlus wrk = token;
			for (int line = wrk.LineNumber;
				wrk != null && wrk.LineNumber == line;
				wrk = wrk.Next as ISequentialTokenPlus)
			{
				rval = tokenComparer.EqualsPlus(searchContext, wrk);
				if (rval == CompareResult.NoMatch || (rval & CompareResult.FullMatch) != CompareResult.NoMatch)
				{
					break;
				}
			}
			return rval;
		}
	}
}
