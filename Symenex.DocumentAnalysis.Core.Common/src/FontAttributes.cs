using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Properties;

namespace Symenex.DocumentAnalysis.Core.Common
{
	/// <summary>
	/// Run or style formatting. FontSize and FontSizeComplexScript are in half points and default
	/// to 0 when not set.
	/// </summary>
	public class FontAttributes
	{
		public EFontEffect FontEffect { get; set; }
		public EFontStyle FontStyle { get; set; }
		public EFontUnderlineStyle FontUnderlineStyle { get; set; }
		public EStyleType StyleType { get; set; }
		public string StyleId { get; set; }
	    public FontIq FontIq { get; set; }

        /// <summary>
        /// This is the hex for the font color in the format rrggbb
        /// </summary>
	    public string FontColor { get; set; }
        /// <summary>
        /// Highlight value is the equiavlent highliht value of the detectip model
        /// </summary>
	    public string FontHighlight { get; set; }
        /// <summary>
        /// This is the size of the font in half points(OOXML standard). ex 22 = 11 pts
        /// </summary>
	    public short FontSize { get; set; }
        /// <summary>
        /// This is the size of the Complex script in half points(OOXML standard). ex 22 = 11 pts
        /// </summary>
	    public short FontSizeComplexScript { get; set; }


        public FontAttributes(EFontEffect fontEffect, EFontStyle fontStyle, EFontUnderlineStyle fontUnderlineStyle, string styleId, EStyleType styleType)
		{
			FontEffect = fontEffect;
			FontStyle = fontStyle;
			FontUnderlineStyle = fontUnderlineStyle;
			StyleType = styleType;
			StyleId = styleId;
		}

		/// <summary>
		/// Starts every enum at None and StyleId at empty rather than null; FontIq, the colours and
		/// the sizes stay unset.
		/// </summary>
		public FontAttributes()
		{
			FontEffect = EFontEffect.None;
			FontStyle = EFontStyle.None;
			FontUnderlineStyle = EFontUnderlineStyle.None;
			StyleType = EStyleType.None;
			StyleId = string.Empty;
		}
	}

	/// <summary>
	/// Records which effects, styles and underline kinds are explicitly switched off, as distinct
	/// from merely not set. Adding the same value twice is harmless because the sets ignore
	/// duplicates.
	/// </summary>
	public class FontAttributesWithOffState : FontAttributes
	{
        //HashSets don't allow duplicate values.
        //Performance: HashSet = Extremely fast- has overhead based on the "hashing code" - The best in this case because
        //it has the least amount of points to iterate over(only the number of objects in the set). HashSets don't iterate, they jump to collision buckets.
        //HashSet.Contains does a check to see if the object is there in constant time.
		private readonly HashSet<EFontEffect> _eFontEffectsOff = new HashSet<EFontEffect>();
		private readonly HashSet<EFontStyle> _eFontStyleOff = new HashSet<EFontStyle>();
		private readonly HashSet<EFontUnderlineStyle> _eFontFontUnderlineStyleOff = new HashSet<EFontUnderlineStyle>();
		private readonly HashSet<EStyleType> _eFontStyleTypeOff = new HashSet<EStyleType>();
		public void AddFontEffectOff(EFontEffect fontEffect)
		{
			_eFontEffectsOff.Add(fontEffect);
		}

		public void AddFontStyleOff(EFontStyle fontStyle)
		{
			_eFontStyleOff.Add(fontStyle);
		}

		/// <summary>
		/// This adds to the off set even though the name has no "Off" suffix.
		/// </summary>
		public void AddFontUnderlineStyle(EFontUnderlineStyle fontUnderlineStyle)
		{
			_eFontFontUnderlineStyleOff.Add(fontUnderlineStyle);
		}

		public void AddFontStyleTypeOff(EStyleType fontStyleType)
		{
			_eFontStyleTypeOff.Add(fontStyleType);
		}

		public bool IsFontEffectOff(EFontEffect fontEffect)
		{
			return _eFontEffectsOff.Contains(fontEffect);
		}

		public bool IsFontStyleOff(EFontStyle fontStyle)
		{
			return _eFontStyleOff.Contains(fontStyle);
		}

		public bool IsFontUnderlineStyle(EFontUnderlineStyle fontUnderlineStyle)
		{
			return _eFontFontUnderlineStyleOff.Contains(fontUnderlineStyle);
		}

		public bool IsFontStyleTypeOff(EStyleType fontStyleType)
		{
			return _eFontStyleTypeOff.Contains(fontStyleType);
		}
	}
}
