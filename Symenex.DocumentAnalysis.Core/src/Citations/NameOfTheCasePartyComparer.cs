/*
 * Accepts a token in the "NameOfCaseParty" category that is not also in "NameOfCase", and can
 * additionally require a font property.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class NameOfTheCasePartyComparer : TokenComparerPlus
	{
		internal NameOfTheCasePartyComparer(bool optional, EFontStyle style = EFontStyle.None, EFontUnderlineStyle underline = EFontUnderlineStyle.None, EFontEffect effect = EFontEffect.None) : base(false, "NameOfCaseParty", optional, true)
		{
			FontStyle = style;
			FontUnderlineStyle = underline;
			FontEffect = effect;
		}

		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			CompareResult result = base.EqualsPlus(searchContext, token);
			// Anything short of a full base match becomes NoMatch, including PartialMatch.
			if ((result & CompareResult.FullMatch) != CompareResult.FullMatch)
			{
				return CompareResult.NoMatch;
			}

			if (token.HasCategories("NameOfCase"))
			{
				return CompareResult.NoMatch;
			}

			// When any font filter is set, the token only needs to meet one of the filters that
			// are set. Style and effect are checked as flag subsets, while underline must match
			// exactly. For example, with FontStyle Italic, a token styled Bold and Italic passes.
			if (FontStyle != EFontStyle.None || FontUnderlineStyle != EFontUnderlineStyle.None || FontEffect != EFontEffect.None)
			{
				//Font matching
				if ((FontStyle != EFontStyle.None && (FontStyle & token.FontStyle) == FontStyle)
					|| (FontUnderlineStyle != EFontUnderlineStyle.None && FontUnderlineStyle == token.FontUnderlineStyle)
					|| (FontEffect != EFontEffect.None && (FontEffect & token.FontEffect) == FontEffect))
				{
					return result;
				}
				else
				{
					return CompareResult.NoMatch;
				}
			}
			else
			{
				return result;
			}
		}
	}
}
