using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    /// <summary>
    /// Maps Word's named text and highlight colours to WPF brushes and back.
    /// </summary>
    public static class WordColorToSolidBrushConverter
    {
        private static readonly Dictionary<WordColors, Color> Colors = new Dictionary<WordColors, Color>
        {
            { WordColors.Black, Color.FromRgb(0x00, 0x00, 0x00) },
            { WordColors.Blue, Color.FromRgb(0x00, 0x00, 0xFF) },
            { WordColors.BrightGreen, Color.FromRgb(0x00, 0xFF, 0x00) },
            { WordColors.DarkBlue, Color.FromRgb(0x00, 0x00, 0x80) },
            { WordColors.DarkRed, Color.FromRgb(0x80, 0x00, 0x00) },
            { WordColors.DarkYellow, Color.FromRgb(0x80, 0x80, 0x00) },
            { WordColors.Gray25, Color.FromRgb(0xC0, 0xC0, 0xC0) },
            { WordColors.Gray50, Color.FromRgb(0x80, 0x80, 0x80) },
            { WordColors.Green, Color.FromRgb(0x00, 0x80, 0x00) },
            { WordColors.Pink, Color.FromRgb(0xFF, 0x00, 0xFF) },
            { WordColors.Red, Color.FromRgb(0xFF, 0x00, 0x00) },
            { WordColors.Teal, Color.FromRgb(0x00, 0x80, 0x80) },
            { WordColors.Turquoise, Color.FromRgb(0x00, 0xFF, 0xFF) },
            { WordColors.Violet, Color.FromRgb(0x80, 0x00, 0x80) },
            { WordColors.White, Color.FromRgb(0xFF, 0xFF, 0xFF) },
            { WordColors.Yellow, Color.FromRgb(0xFF, 0xFF, 0x00) },
        };

        /// <summary>
        /// A colour without a value (automatic, no highlight, by author) is black text or a
        /// transparent background.
        /// </summary>
        public static SolidColorBrush GetBrush(WordColors color, bool isForeground)
        {
            if (Colors.TryGetValue(color, out var value))
                return new SolidColorBrush(value);
            return isForeground ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }

        /// <summary>
        /// The Word colour nearest to a brush's colour; NoHighlight for no brush or a transparent one.
        /// </summary>
        public static WordColors GetWordColorsByBrush(SolidColorBrush brush)
        {
            if (brush == null || brush.Color.A == 0)
                return WordColors.NoHighlight;
            var c = brush.Color;
            return Colors.OrderBy(w => (w.Value.R - c.R) * (w.Value.R - c.R) + (w.Value.G - c.G) * (w.Value.G - c.G) + (w.Value.B - c.B) * (w.Value.B - c.B)).First().Key;
        }
    }
}
