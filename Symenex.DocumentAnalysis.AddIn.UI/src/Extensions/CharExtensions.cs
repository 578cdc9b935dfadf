/*
 * Reports whether any typeface of a WPF font family has a glyph for the character. It checks the
 * typefaces one by one, skips those without a glyph typeface and stops at the first hit.
 */
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    public static class CharExtensions
    {
        public static bool IsSupportedInFont(this char character, FontFamily fontFamily)
        {
            foreach (var typeface in fontFamily.GetTypefaces())
            {
                if (!typeface.TryGetGlyphTypeface(out var glyphTypeface))
                {
                    continue;
                }

                if (glyphTypeface.CharacterToGlyphMap.ContainsKey(character))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
