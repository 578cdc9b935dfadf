/*
 * Reference contracts. The assign service links one lazy range to another under a bookmark name,
 * returns a string asynchronously and exposes its IBookmarker. The fix service has a plain Fix
 * overload.
 */
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Microsoft.Office.Interop.Word;
using System.Threading.Tasks;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public interface IReferencesAssignService
    {
        Task<string> Assign(LazyRange lazyRangeToFix, LazyRange linkTo, string bookmarkName, bool shouldSelectAssign, string defaultReferenceDisplayValue);

        IBookmarker Bookmarker { get; }

    }

    public interface IReferencesFixService : IFixService
    {
         FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix);
    }
}
