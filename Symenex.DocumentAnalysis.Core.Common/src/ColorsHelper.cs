/*
 * Translates highlight color names between two spellings, and packs an RGB color into one integer.
 * The first spelling is the lowercase names found in document XML, in camel or hyphenated form;
 * the second is the capitalized color index names. The two switch methods are near inverses, but
 * the reverse direction always emits the hyphenated spelling, so darkCyan goes to Teal and comes
 * back as dark-cyan.
 */
using System;
using System.Drawing;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public static class ColorsHelper
	{
		/// <summary>
		/// Matching is exact and case-sensitive, so a name not listed, including a differently
		/// cased one such as Cyan, falls through to the default.
		/// </summary>
		public static string ConvertST_HighlightColorToSimilarWdColorIndex(string xmlHighlight)
		{
			string wordColorIndex;
			switch (xmlHighlight)
			{
				case "cyan":
					wordColorIndex = "Turquoise";
					break;
				case "green":
					wordColorIndex = "BrightGreen";
					break;
				case "magenta":
					wordColorIndex = "Pink";
					break;
				// Hyphenated spellings have been seen in some documents.
				case "darkCyan":
				case "dark-cyan":
					wordColorIndex = "Teal";
					break;
				case "darkGreen":
				case "dark-green":
					wordColorIndex = "Green";
					break;
				case "darkMagenta":
				case "dark-magenta":
					wordColorIndex = "Violet";
					break;
				case "darkGray":
				case "dark-gray":
					wordColorIndex = "Gray50";
					break;
				case "lightGray":
				case "light-gray":
					wordColorIndex = "Gray25";
					break;
				case "none":
					wordColorIndex = "NoHighlight";
					break;
				case "black":
					wordColorIndex = "Black";
					break;
				case "blue":
					wordColorIndex = "Blue";
					break;
				case "red":
					wordColorIndex = "Red";
					break;
				case "yellow":
					wordColorIndex = "Yellow";
					break;
				case "white":
					wordColorIndex = "White";
					break;
				// Hyphenated spellings have been seen in some documents.
				case "dark-blue":
				case "darkBlue":
					wordColorIndex = "DarkBlue";
					break;
				case "dark-red":
				case "darkRed":
					wordColorIndex = "DarkRed";
					break;
				case "dark-yellow":
				case "darkYellow":
					wordColorIndex = "DarkYellow";
					break;
				default:
					// Unknown names, and null, are returned unchanged.
					wordColorIndex = xmlHighlight;
					break;
			}
			return wordColorIndex;
		}
		
		/// <summary>
		/// Maps index names back to highlight names; for the two-word colors it always picks the
		/// hyphenated form.
		/// </summary>
		public static string ConvertWdColorIndexToSimilarST_HighlightColor(string wdColor)
		{
			string hlColor;
			switch (wdColor)
			{
				case "Turquoise":
					hlColor = "cyan";
					break;
				case "BrightGreen":
					hlColor = "green";
					break;
				case "Pink":
					hlColor = "magenta";
					break;
				case "Teal":
					hlColor = "dark-cyan";
					break;
				case "Green":
					hlColor = "dark-green";
					break;
				case "Violet":
					hlColor = "dark-magenta";
					break;
				case "Gray50":
					hlColor = "dark-gray";
					break;
				case "Gray25":
					hlColor = "light-gray";
					break;
				case "NoHighlight":
					hlColor = "none";
					break;
				case "Black":
				case "Blue":
				case "Red":
				case "Yellow":
				case "White":
					// For these five the lowercased index name is already the highlight name, e.g.
					// Blue gives blue.
					hlColor = wdColor.ToLowerInvariant();
					break;
				case "DarkBlue":
					hlColor = "dark-blue";
					break;
				case "DarkRed":
					hlColor = "dark-red";
					break;
				case "DarkYellow":
					hlColor = "dark-yellow";
					break;
				default:
					// Unlisted names are lowercased rather than passed through as-is, unlike the
					// forward method.
					hlColor = wdColor.ToLowerInvariant();
					break;
			}
			return hlColor;
		}

		public static int WdColorIntFromColor(Color c)
		{
			// Red fills the low byte, green the next and blue the third, so R=255, G=128, B=0
			// gives 255 + 32768 = 33023; alpha is ignored.
			return c.R + c.G * 256 + c.B * 65536;
		}
    }
}
