/*
 * A text comparer that also checks formatting. The base must give a full case-insensitive match,
 * then the token must carry every requested style and effect flag and the exact underline style. A
 * check is skipped when its setting is None or Undefined, so with the defaults only the text test
 * remains.
 */
using System;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class TokenCompererPlusTextStyleEffectAndUnderline : TokenComparerPlus
    {
        internal TokenCompererPlusTextStyleEffectAndUnderline
            (string text, bool optional, EFontStyle style = EFontStyle.None, EFontUnderlineStyle underline = EFontUnderlineStyle.Undefined)
            : base(text, StringComparison.OrdinalIgnoreCase, optional, false)
        {
            Optional = optional;
            FontStyle = style;
            FontUnderlineStyle = underline;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // Any base result other than FullMatch, PartialMatch included, becomes NoMatch.
            if (base.EqualsPlus(searchContext, token) != CompareResult.FullMatch)
                return CompareResult.NoMatch;

            // Subset test: with FontStyle Bold|Italic, an Italic-only token fails because
            // (Bold|Italic) & Italic = Italic, which is not Bold|Italic.
            if (FontStyle != EFontStyle.None && (FontStyle & token.FontStyle) != FontStyle)
                return CompareResult.NoMatch;

            if (FontUnderlineStyle != EFontUnderlineStyle.Undefined &&
                FontUnderlineStyle != token.FontUnderlineStyle)
                return CompareResult.NoMatch;

            // FontEffect is not set in this constructor, so this test uses whatever value the base
            // holds.
            if (FontEffect != EFontEffect.None && (FontEffect & token.FontEffect) != FontEffect)
                return CompareResult.NoMatch;

            return CompareResult.FullMatch;
        }
    }
}
