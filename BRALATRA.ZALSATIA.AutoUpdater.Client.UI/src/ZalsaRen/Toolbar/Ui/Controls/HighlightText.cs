/*
 * Rebuilds a TextBlock's inlines so each case-insensitive occurrence of a search string is
 * emphasized: italic normally, or yellow background when isAbstract is set. It also provides a
 * depth-first search of the visual tree for the first child of a given type.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;

namespace ZalsaRen.Toolbar.Ui.Controls
{
    public static class HighlightText
    {

        /// <summary>
        /// Example: text "Update ready", search "up". The match is at 0, so the empty leading piece
        /// is skipped, "Up" becomes emphasized, and the loop ends. "date ready" is then added as a
        /// plain run. A null or empty search string leaves the whole text as one plain run.
        /// </summary>
        public static void BoldOrHighlightText(TextBlock txtBlockControl, string searchstring, bool isAbstract = false)
        {
            Run generatedRun = null;
            string txtcontent = txtBlockControl.Text;
            string tmpContent = txtBlockControl.Text;
            // The text was saved first, because clearing the inlines empties Text.
            txtBlockControl.Inlines.Clear();
            //Search text highlight
            while (!string.IsNullOrEmpty(searchstring) && txtcontent.IndexOf(searchstring, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                //Search the string (case inensitive manner)
                int indx = txtcontent.IndexOf(searchstring, System.StringComparison.CurrentCultureIgnoreCase);
                //string part before highlighted text
                generatedRun = GenerateRun(tmpContent.Substring(0, indx), false, isAbstract);
                if (generatedRun != null)
                {
                    txtBlockControl.Inlines.Add(generatedRun);
                }
                //matched string part
                generatedRun = GenerateRun(tmpContent.Substring(indx, searchstring.Length), true, isAbstract);
                if (generatedRun != null)
                {
                    txtBlockControl.Inlines.Add(generatedRun);
                }

                // Both copies are cut by the same amount after each match, so indexes found in one
                // stay valid for the other.
                txtcontent = txtcontent.Substring(indx + searchstring.Length);

                //For copy split content after search
                tmpContent = tmpContent.Substring(indx + searchstring.Length);
            }

            //string part after last searched string
            generatedRun = GenerateRun(tmpContent, false, isAbstract);
            if (generatedRun != null)
            {
                txtBlockControl.Inlines.Add(generatedRun);
            }
        }

        /// <summary>
        /// Returns null for a null or empty piece, so callers add no empty runs. Non-highlighted
        /// abstract text gets a white background rather than none.
        /// </summary>
        public static Run GenerateRun(string searchedString, bool isHighlight, bool isAbstract)
        {
            if (!string.IsNullOrEmpty(searchedString))
            {
                return !isAbstract ? new Run(searchedString) { FontStyle = isHighlight ? FontStyles.Italic : FontStyles.Normal }
                    : new Run(searchedString) { Background = isHighlight ? Brushes.Yellow : Brushes.White };
            }
            return null;
        }


        /// <summary>
        /// Searches depth-first: each child is tested, then its own subtree, before the next
        /// sibling. It returns the first match found, or null if obj is null or nothing matches.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
                return null;
            }
            return null;
        }
    }
}
