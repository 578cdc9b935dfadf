/*
 * Supplies the patterns and token comparers for matching US full code names. Patterns come from
 * the shared full-code-name pattern list after ReplaceQuotes. Pattern tokens named "State" or
 * "USCodeChapterName" match by category rather than text, and every other token goes to the base
 * comparer.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using static Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.US.FullCodeNames
{
	/// <summary>
	/// The categories these comparers look for are the ones that
	/// DetectLegislationFullCodeNameMatcher gives to state names, codes and chapter names when it
	/// builds its triggers.
	/// </summary>
	internal class DetectLegislationFullCodeNameSequenceMatchers : LegislationSequenceMatcherBase
	{
		protected override IEnumerable<string> Patterns
		{
			get { return ReplaceQuotes(MicroDictionaries.Shared.UsLegislationFullCodeNamePatterns); }
		}

		protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
		{
			// A hyphen in the pattern accepts any of the hyphen strings, so different dash forms
			// in the text still match.
			return StringHelper.HyphenStrings.Contains(token.Text) ? 
				new TokenComparerPlus(true, StringHelper.HyphenStrings, false) : 
				new TokenComparerPlus(token.Text, StringComparison.OrdinalIgnoreCase, false, false);
		}
		
		protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
		{
			ITokenComparerPlus tokenComparer;

			// The "State" placeholder matches any token of the state category except lowercase
			// ones.
			if (string.Compare(tokenCondition.Text, "State", StringComparison.OrdinalIgnoreCase) == 0)
			{
				tokenComparer = new TokenComparerPlus(false, UsAddressState, Optional, true, false);
				tokenComparer.AddNotCategories(Lowercase);
			}
			else if (string.Compare(tokenCondition.Text, "USCodeChapterName", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// Matches tokens tagged with the chapter-name category, which the code-chapter
				// triggers carry.
				tokenComparer = new TokenComparerPlus(false, UsLegislationCodeChapterName, Optional, true, false);
			}
			else
			{
				// Any other pattern token is left to the base comparer.
				tokenComparer = base.GetComparer(tokenCondition, comparerCount);
			}
			return tokenComparer;
		}
	}
}
