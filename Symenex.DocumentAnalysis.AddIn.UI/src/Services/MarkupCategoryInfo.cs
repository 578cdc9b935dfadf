using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    /// <summary>
    /// Convenience structure for various data associated with markup categories (e.g. from template settings).
    /// </summary>
    internal class MarkupCategoryInfo
    {
        /// <summary>
        /// Holds a category's highlight colour, its on/off switch and a per-range store of style
        /// settings.
        /// </summary>
        public MarkupCategoryInfo(Color markupColor, bool isEnabled)
        {
            MarkupColor = markupColor;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// The color for markup of this category.
        /// </summary>
        public Color MarkupColor { get; set; }

        /// <summary>
        /// Whether or not markup of this category should be applied/highlighted.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Storage for en/disabling markup.
        /// </summary>
        public readonly Dictionary<Range, StyleSettings> MarkupStyles = new Dictionary<Range, StyleSettings>();
    }

}
