using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    /// <summary>
    ///     This class can detect the full underline, even if the individual run elements
    ///     technically have partial underlines. The detection doesn't seem to work on plain
    ///     runs that aren't RunWrappers, however.
    /// </summary>
    internal class UnderlineCopier : IRunPropertyCopier
    {
        /// <summary>
        /// Walks from the run up through every parent Inline or Block, gathering all decorations,
        /// so underline set on an ancestor counts for the run.
        /// </summary>
        public void Copy(Run source, Run destination)
        {
            var decorations = new List<TextDecoration>();

            DependencyObject current = source;
            Inline currentAsInline = current as Inline;
            Block currentAsBlock = current as Block;

            while (currentAsInline != null || currentAsBlock != null)
            {
                var localDecorations = current.GetValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
                if (localDecorations != null)
                {
                    decorations.AddRange(localDecorations);
                }

                current = currentAsInline != null ? currentAsInline.Parent : currentAsBlock.Parent;
                currentAsInline = current as Inline;
                currentAsBlock = current as Block;
            }

            // Underlined only if every decoration in the standard underline set appears somewhere
            // in the chain; otherwise the destination is left unchanged.
            bool underline = TextDecorations.Underline.All(decorations.Contains);
            if (underline)
            {
                destination.TextDecorations = TextDecorations.Underline;
            }
        }
    }
}
