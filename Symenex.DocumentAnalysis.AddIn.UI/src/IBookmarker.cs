/*
 * Contract for managing bookmarks in one Word Document. It adds and removes bookmarks
 * asynchronously, keyed by BookmarkName, and looks up the names inside a range. It also hands out
 * new ids and keeps per-category locked ids that can be checked, matched and reset one at a time
 * or all together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.DocumentAnalysis.AddIn.UI
{
    public interface IBookmarker
    {
        Task<BookmarkName> Add(SourceMarker marker, Range range);
        Task Remove(BookmarkName bookmarkName);
        int GetNewId();
        string GetEncryptedBookmarkName(string text);
        HashSet<BookmarkName> GetBookmarkNames(Range range);
        Document Document { get; }
        int GetLockedId(string category);
        bool LockedIdHasMatch(string category, int id);
        bool ResetLockedId(string category);
        bool ResetLockedIds();
        bool LockedIdExists(string category);
    }
}
