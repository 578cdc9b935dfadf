/*
 * Finds which Word bookmark on a source's tokens belongs to a given marker. The first and last
 * tokens of the source are both checked for a bookmark the marker could be. Only when both have
 * one are the tokens scanned in order, returning the first matching bookmark name, and otherwise
 * null. Matching goes through SourceMarker.CouldBe, which compares names loosely rather than
 * exactly.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Source = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Source;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions
{
    public static class ApiExtensions
    {
        public static BookmarkName GetBookmarkNameForMarker(this Source source,
            Dictionary<int, Token> allDocumentTokens, SourceMarker marker)
        {
            // Gets only markers that are applied to the marked token of the source
            // discards all that are applied only to ancestors of the source

            var appliedFirst = IsMarkerAppliedToToken(allDocumentTokens[source.TokenIds.First().Id], marker);
            var appliedLast = IsMarkerAppliedToToken(allDocumentTokens[source.TokenIds.Last().Id], marker);
            if (appliedFirst && appliedLast)
            {
                foreach (var tokenId in source.TokenIds)
                {
                    // Returns on the first match, so tokens after the first one carrying a
                    // matching bookmark are never examined.
                    foreach (var bookmarkName in GetBookmarksForMarker(allDocumentTokens[tokenId.Id], marker))
                        return bookmarkName;
                }
            }

            return null;
        }

        private static BookmarkName GetBookmarkName(this Bookmark bookmark) =>
            BookmarkName.FromWordBookmarkName(bookmark.Name);

        private static IEnumerable<BookmarkName> GetBookmarksForMarker(Token token, SourceMarker marker) =>
            token.Bookmarks.Select(x => GetBookmarkName(x.Value)).Where(marker.CouldBe);

        /// <summary>
        /// A token whose Bookmarks is null counts as not carrying the marker.
        /// </summary>
        private static bool IsMarkerAppliedToToken(Token token, SourceMarker marker) =>
            token.Bookmarks != null && token.Bookmarks.Any(x => marker.CouldBe(GetBookmarkName(x.Value)));
    }
}
