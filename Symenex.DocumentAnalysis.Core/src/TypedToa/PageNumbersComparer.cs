/*
 * Matches the page-number tail of a typed table-of-authorities entry. That tail is either the word
 * "passim" standing last on its line, or a run of integers, Roman numerals or letter page labels
 * separated by commas or hyphens. Each call sees one token: the match stays PartialMatch while
 * more tokens follow on the same line and becomes FullMatch on the line's last token. With
 * requirePreceedingTab, the first token must follow a tab or at most three whitespace characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
	internal class PageNumbersComparer : CustomComparerBase
	{
		internal PageNumbersComparer(bool optional, bool requirePreceedingTab = false)
			: base("", true)
		{
			this.Optional = optional;
			this._requirePreceedingTab = requirePreceedingTab;
			// The separators are a comma plus every entry in Characters.Hyphens, so both "3, 7"
			// and "3-7" are accepted between page labels.
			var separators = new List<string>();
			separators.Add(",");
			foreach (string s in Characters.Hyphens) 
			{
				separators.Add(s);
			}
			this._pagesComparer = new GroupedTypeComparer(
					new TokenComparerPlus(false
						, new[]
								{
									"Integer",
									"RomanNumeral",
									"SingleLetter",
									"RepeatingLetter",
									"DoubleUppercaseLetters",
								}, false), new List<ITokenComparerPlus>()
								{
								new TokenComparerPlus(true, false, false, false, separators.ToArray())
								} // separator between pages
						, false);
			// "passim" is compared ignoring case under the current culture, so "Passim" also
			// matches.
			this._passimComparer = new TokenComparerPlus(StringComparison.CurrentCultureIgnoreCase, false, "passim");
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult rval = CompareResult.NoMatch;
			// Results already pushed in this context mean this token continues a match, so the tab
			// test and the passim test apply only to the first token.
			bool haveResults = GetResultsCount(searchContext) > 0;
			if (!haveResults && this._requirePreceedingTab && !token.HasTabBefore
				// there must also be a tab preceeding the token,
				// with a maximum of three white space characters between the start and the first page number.
				&& (!token.HasWhiteSpaceBefore || token.WhiteSpaceBeforeCount > 3))
			{
				rval = CompareResult.NoMatch;
			}
			else if (!haveResults && CompareResult.FullMatch == this._passimComparer.Match(token) )
			{
				// "passim" counts only when nothing follows it on its line; for example, "passim
				// 12" gives NoMatch.
				if (token.Next == null || token.LineNumber != token.Next.LineNumber)
				{
					rval = CompareResult.FullMatch;
				}
				else
				{
					rval = CompareResult.NoMatch;
				}
			}
			else
			{
				rval = this._pagesComparer.EqualsPlus(searchContext, token);
				// The page comparer's own result only decides match or no match; the line position
				// below sets Partial or Full.
				if (rval != CompareResult.NoMatch)
				{
					// More tokens on the same line keep the match open (PartialMatch); the last token
					// on the line completes it.
					if( token.Next != null && token.LineNumber == token.Next.LineNumber)
					{
						rval = CompareResult.PartialMatch;
					}
					else
					{
						rval = CompareResult.FullMatch;
					}
				}
			}

			this.PushResultIfMatch(searchContext, rval);
			return rval;
		}

		public override void ReleaseResult(SearchContext searchContext)
		{
			// The inner comparers' state is cleared before the base state, so the next search
			// starts fresh.
			this._passimComparer.ReleaseResult(searchContext);
			this._pagesComparer.ReleaseResult(searchContext);
			base.ReleaseResult(searchContext);
		}

		private readonly GroupedTypeComparer _pagesComparer;
		private readonly TokenComparerPlus _passimComparer;
		private readonly bool _requirePreceedingTab;
	}
}
