using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    /// <summary>
    /// Reads the installed font families and picks the symbol (special character) fonts.
    /// </summary>
    internal class FontGatherer
    {
        /// <summary>
        /// Adds the name of every installed family with a symbol typeface. False when the system
        /// fonts cannot be read or none is a symbol font, so the caller falls back to its list.
        /// </summary>
        public bool TryLoadFonts(List<string> specFonts)
        {
            try
            {
                foreach (FontFamily family in Fonts.SystemFontFamilies)
                {
                    foreach (Typeface typeface in family.GetTypefaces())
                    {
                        if (typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface) && glyphTypeface.Symbol)
                        {
                            specFonts.Add(family.Source);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return specFonts.Count > 0;
        }
    }
}
