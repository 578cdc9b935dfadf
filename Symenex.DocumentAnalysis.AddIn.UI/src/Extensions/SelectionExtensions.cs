/*
 * Compares Word selections by position, story and text.
 */
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    /// <summary>
    ///     Provide helpful extensions for COM Selection objects.
    /// </summary>
    public static class SelectionExtensions
    {
        public static bool EqualTo(this Selection selection, Selection selToCompare)
        {
            // Equal offsets in different stories, such as the main text and a footnote, do not
            // count as equal; a null selToCompare throws.
            return selToCompare.Start == selection.Start
                   && selToCompare.End == selection.End
                   && selToCompare.StoryType == selection.StoryType
                   && selToCompare.Text == selection.Text;
        }

        public static bool NotEqualTo(this Selection selection, Selection selToCompare)
        {
            return !selection.EqualTo(selToCompare);
        }
    }
}
