/*
 * Capitalization fix contract. Fix takes the replacement text explicitly, together with the item,
 * the source and whether to select the result.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    internal interface ICapitalizationFixService : IFixService
    {
        FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix, string replacementText);
    }
}
