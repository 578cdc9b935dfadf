namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
	using AnalysisClient.Word;
	using Microsoft.Office.Interop.Word;

	/// <summary>
	///     Provider for Microsoft Word content.
	///     Provides methods for fixing items in the selection pane.
	///     Ensures and repairs the ranges in the collection view model.
	///     Verifies range properties.
	/// </summary>
	public class RangeHighlighter : IRangeTransform
	{
		/// <summary>
		///     The value Word returns when a property is mixed across the range.
		/// </summary>
		private const int MixedValue = 9999999;

		/// <summary>
		/// Determines whether the specified range is governed by IgnoreRangeMarkup uniformly.
		/// </summary>
		/// <param name="range">The range to check for run.</param>
		/// <returns>
		/// A value indicating whether the range is homogeneous.
		/// </returns>
		public bool IsHomogeneous(Range range)
		{
			// Highlight, foreground and background shading must each be a single value, or
			// SaveState cannot record them.
			return
				range.HighlightColorIndex != (WdColorIndex)MixedValue &&
				range.Font.Shading.ForegroundPatternColor != (WdColor)MixedValue &&
				range.Font.Shading.BackgroundPatternColor != (WdColor)MixedValue;
		}

		/// <summary>
		/// Saves the highlight type and shading back and foreground pattern colors of the range.
		/// </summary>
		/// <param name="range">The range of Content Review Source.</param>
		/// <returns>
		/// Struct containing the settings.
		/// </returns>
		public StyleSettings SaveState(Range range)
		{
			return new HighlightStyle(
				range.HighlightColorIndex,
				range.Font.Shading.ForegroundPatternColor,
				range.Font.Shading.BackgroundPatternColor, 
				range.Font.Shading.Texture);
		}

		/// <summary>
		/// Transforms the specified range using the provided color.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <param name="markupColor">Color of the markup.</param>
		public void Transform(Range range, WdColor markupColor)
		{
			// Highlight is cleared so the shading colour shows; SaveState must be called first to
			// keep the original highlight.
			if (range.HighlightColorIndex != WdColorIndex.wdAuto)
			{
				range.HighlightColorIndex = WdColorIndex.wdAuto;
			}

			range.Font.Shading.BackgroundPatternColor = markupColor;
		}

		/// <summary>
		/// Undoes the markup highlighting.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <param name="saveState">The save state.</param>
		public void UndoTransform(Range range, StyleSettings saveState)
		{
			if (range != null && range.End > range.Start)
			{
				HighlightStyle highlightStyle;
				if ((highlightStyle = saveState as HighlightStyle) != null)
				{
					// Each property is written only when it differs, which avoids needless
					// document edits and undo entries.
					if (range.HighlightColorIndex != highlightStyle.HighlightType)
					{
						range.HighlightColorIndex = highlightStyle.HighlightType;
					}

					if (range.Font.Shading.BackgroundPatternColor != highlightStyle.BackgroundColor)
					{
						range.Font.Shading.BackgroundPatternColor = highlightStyle.BackgroundColor;
					}

					if (range.Font.Shading.ForegroundPatternColor != highlightStyle.ForegroundColor)
					{
						range.Font.Shading.ForegroundPatternColor = highlightStyle.ForegroundColor;
					}

					if (range.Font.Shading.Texture != highlightStyle.Texture)
					{
						range.Font.Shading.Texture = highlightStyle.Texture;
					}
				}
			}
		}
	}
}
