/*
 * Abbreviation fix contract. Its Fix takes an optional source, a selection flag and a nullable
 * FixType; with null, the implementation chooses the fix kind.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public interface IAbbreviationsFixService : IFixService
    {
        FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix = null, bool shouldSelectFix = false,
                      FixType? fixType = null);
    }
}
