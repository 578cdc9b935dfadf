/*
 * Contracts for auto-conform. One is a find-and-replace delegate with an optional font name. The
 * other is a conformer that is initialised on a range, is then given single characters or strings,
 * and supplies an undo label.
 */
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.AutoConform
{
    public delegate void FindExecute(Microsoft.Office.Interop.Word.Range range, string toFind, string replaceWith, string fontName = null);

    public interface IConformer
    {
        void Init(Range range);
        void ProcessSingleChar(Range range);
        void ProcessString(Range range);
        string GetUndoLabel();
    }
}
