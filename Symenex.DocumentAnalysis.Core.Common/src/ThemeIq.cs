using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// Object to hold the theme details from a word document.
    /// Currently we only need the color and font info but this contains the entire theme object(it also has image info in the themeFile attribute).
    /// </summary>
	public class ThemeIq
	{
		/// <summary>
		/// Color name is the key
		/// </summary>
		public Dictionary<string, ThemeColor> Colors = new Dictionary<string, ThemeColor>();

		/// <summary>
		/// Font enum is the key, Dictionary value: Font name is the key, value is the font details
		/// </summary>
		public Dictionary<EFontRange, Dictionary<string, ThemeFontIq>> Fonts = new Dictionary<EFontRange, Dictionary<string, ThemeFontIq>>();
	}

    /// <summary>
    /// Object to hold the theme color value. Value is sometimes the hex like C00000 or a link to the windows color like windowText.
    /// Links(Indicated by values like "windowText", "background1", "text1", "hyperlink"): These use color theme objects stored in styles.xml. 
    /// So the color refered to is not hard coded to a hex. The user can change styles.xml values and the number changes.
    /// Glyphs and highlight: The "lastClr" value holds the equivalent hex most like the claculated link color.
    /// </summary>
	public class ThemeColor
	{
		/// <summary>
		/// This indicates which theme property this color is linked to
		/// </summary>
		public string Identifier { get; private set; }

		/// <summary>
		/// Contains the color value which is sometimes a hex value and also sometimes a link to another color.
		/// </summary>
		public string Value { get; private set; }
		/// <summary>
		/// Contains a hex color value for reference for links. This value is what the front end can use to store into attributes which point to links.
		/// </summary>
		public string LastClr { get; private set; }

		/// <summary>
		/// LastClr carries the hex equivalent used when Value is a link such as a theme slot name
		/// rather than a hex colour.
		/// </summary>
		public ThemeColor(string identifier, string value, string lastClr)
		{
			Identifier = identifier;
			Value = value;
			LastClr = lastClr;
		}
		/// <summary>
		/// For colours with no separate reference hex; LastClr stays null, so callers must handle a
		/// missing equivalent.
		/// </summary>
		public ThemeColor(string identifier, string value)
		{
			Identifier = identifier;
			Value = value;
			LastClr = null;
		}
	}

    /// <summary>
    /// Object to hold the Fonts from the theme.
    /// </summary>
	public class ThemeFontIq
	{
		/// <summary>
		/// This indicates which theme property this font is linked to
		/// </summary>
		public string Identifier { get; private set; }
        /// <summary>
        /// Contains a font name value
        /// </summary>
		public string Typeface { get; private set; }
        /// <summary>
        /// What ever this ment this is the script that it is linked to. This has some odd values used by office.
        /// </summary>
		public string Script { get; private set; }

		/// <summary>
		/// Script keeps whatever value the theme holds; it is not checked here.
		/// </summary>
		public ThemeFontIq(string identifier, string typeface, string script)
		{
			Identifier = identifier;
			Typeface = typeface;
			Script = script;
		}
		/// <summary>
		/// For fonts with no script; Script stays null.
		/// </summary>
		public ThemeFontIq(string identifier, string typeface)
		{
			Identifier = identifier;
			Typeface = typeface;
			Script = null;
		}
	}
}
