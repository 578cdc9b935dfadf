namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
	using AnalysisClient.Word;
	using Microsoft.Office.Interop.Word;

	/// <summary>
	/// Provider for Microsoft Word content.
	/// Provides methods for fixing items in the selection pane.
	/// Ensures and repairs the ranges in the collection view model.
	/// Verifies range properties.
	/// </summary>
	public class RangeUnderliner : IRangeTransform
	{
		/// <summary>
		/// The value to use that corresponds to the word native WdUnderline.wdUnderlinemixed
		/// </summary>
		private const int MixedValue = 9999999;

		/// <summary>
		/// The underline style to use during ignore range.
		/// </summary>
		private const Microsoft.Office.Interop.Word.WdUnderline UnderLineStyle = Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineThick;

		/// <summary>
		/// Saves the underline type and color of the range.
		/// </summary>
		/// <param name="range">The range of Content Review Source.</param>
		/// <returns>UnderlineStyle.</returns>
		public StyleSettings SaveState(Range range)
		{
			return new UnderlineStyle(range.Underline, range.Font.UnderlineColor);
		}

		/// <summary>
		/// Determines whether the specified range has a uniform underline type and color.
		/// </summary>
		/// <param name="range">The range to check.</param>
		/// <returns>A value indicating whether the range is homogeneous.</returns>
		public bool IsHomogeneous(Range range)
		{
			// Word reports 9999999 when a property differs across the range. Such a range cannot
			// be restored from a single saved value.
			return (range.Underline != (WdUnderline)MixedValue
				&& range.Font.UnderlineColor != (WdColor)MixedValue);
		}

		/// <summary>
		/// Transforms the specified range using the provided color.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <param name="markupColor">Color of the markup.</param>
		public void Transform(Range range, WdColor markupColor)
		{
			range.Underline = UnderLineStyle;
			range.Font.UnderlineColor = markupColor;
		}

		/// <summary>
		/// Get rid of the normal range visibility.
		/// </summary>
		/// <param name="range">Range that has been ignored.</param>
		/// <param name="saveState">The save state.</param>
		public void UndoTransform(Range range, StyleSettings saveState)
		{
			if (range != null && range.End > range.Start)
			{
				UnderlineStyle underlineStyle;
				if ((underlineStyle = saveState as UnderlineStyle) != null)
				{
					// Only restored while the thick markup underline is still there, so
					// underlining the user changed in the meantime is kept.
					if (range.Underline == UnderLineStyle)
					{
						range.Underline = underlineStyle.UnderlineType;
						range.Font.UnderlineColor = underlineStyle.UnderlineColor;
					}
				}
			}
		}
	}
}
