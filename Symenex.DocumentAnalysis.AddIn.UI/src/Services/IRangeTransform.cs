/*
 * Transforms a range with a markup colour, then undoes the change using the StyleSettings that
 * SaveState returned beforehand.
 */
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    internal interface IRangeTransform
    {
        StyleSettings SaveState(Range range);
        bool IsHomogeneous(Range range);
        void Transform(Range range, WdColor markupColor);
        void UndoTransform(Range range, StyleSettings saveState);
    }
}
