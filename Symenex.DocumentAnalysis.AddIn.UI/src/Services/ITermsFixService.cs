/*
 * Terms fix contract whose Fix also takes whether to process revisions.
 */
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public interface ITermsFixService : IFixService
    {
        FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool processRevisions, bool shouldSelectFix);
    }
}
