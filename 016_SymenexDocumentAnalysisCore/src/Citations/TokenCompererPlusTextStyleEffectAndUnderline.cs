using System;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    /// <summary>
    /// A case-insensitive text match that can also require a font style, underline or effect; any
    /// of these left at Default is not checked.
    /// </summary>
    internal class TokenCompererPlusTextStyleEffectAndUnderline : TokenComparerPlus
    {
        internal TokenCompererPlusTextStyleEffectAndUnderline
            (string text, bool optional, EFontStyle style = EFontStyle.Default, EFontUnderlineStyle underline = EFontUnderlineStyle.Default)
            : base(text, StringComparison.OrdinalIgnoreCase, optional, false)
        {
            Optional = optional;
            FontStyle = style;
            FontUnderlineStyle = underline;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (base.EqualsPlus(searchContext, token) != CompareResult.Equal)
                return CompareResult.NotEqual;

            // Style and effect are flags, so the token must carry every requested flag and may
            // carry more; for example, a request for Italic matches Bold|Italic.
            if (FontStyle != EFontStyle.Default && (FontStyle & token.FontStyle) != FontStyle)
                return CompareResult.NotEqual;

            // Underline is compared for equality, not as flags.
            if (FontUnderlineStyle != EFontUnderlineStyle.Default &&
                FontUnderlineStyle != token.FontUnderlineStyle)
                return CompareResult.NotEqual;

            if (FontEffect != EFontEffect.Default && (FontEffect & token.FontEffect) != FontEffect)
                return CompareResult.NotEqual;

            return CompareResult.Equal;
        }
    }
}
