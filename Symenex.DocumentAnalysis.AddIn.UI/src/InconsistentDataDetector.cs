/*
 * Keeps one marker bookmark per category at the start of the document and checks its id against
 * the id locked for that category. SetInconsistencyDetector writes the marker and
 * CheckForInconsistentIds reads it back. Both find the marker through GetBookmarkName.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Word;

using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;

using Range = Microsoft.Office.Interop.Word.Range;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	internal class InconsistentDataDetector {
		public const string REF_ASSIGMENT = "Asg";
		private readonly IBookmarker _bookmarker;

		public InconsistentDataDetector(IBookmarker bookmarker)
			=> _bookmarker = bookmarker;

		/// <summary>
		/// The old marker is removed before a new id is locked and added. Any exception ends the
		/// call with false.
		/// </summary>
		public async Task<bool> SetInconsistencyDetector(string category) {
			Range range = null;

			try {
				var bookmark = GetBookmarkName(category);
				if (bookmark != null) {
					await _bookmarker.Remove(bookmark);
				}

				InconsistencyMarker inconsMarker = new InconsistencyMarker(category, _bookmarker.GetLockedId(category));

				range = _bookmarker.Document.Range().Duplicate;
				// Collapsing the duplicate to its Start gives an empty range at position 0, so the
				// marker sits at the document start.
				range.End = range.Start;
				await _bookmarker.Add(inconsMarker, range);
			} catch (Exception) {
				return false;
			} finally {
				if (range != null) {
					Marshal.ReleaseComObject(range);
				}
			}

			return true;
		}

		public bool CheckForInconsistentIds(string category) {
			// With no locked id there is nothing to compare. Otherwise the marker must exist with
			// the same id: locked 7 and marker 7 passes, while marker 6 fails.
			if (!_bookmarker.LockedIdExists(category)) {
				return true;
			}

			var bookmark = GetBookmarkName(category);
			return bookmark != null && _bookmarker.LockedIdHasMatch(category, bookmark.GetId());
		}

		/// <summary>
		/// Returns the first start-of-document bookmark in the category, or null when none matches
		/// or the lookup throws.
		/// </summary>
		private BookmarkName GetBookmarkName(string category) {
			Range range = null;
			try {
				range = _bookmarker.Document.Range().Duplicate;
				range.End = range.Start;

				foreach (var bookmark in _bookmarker.GetBookmarkNames(range))
					if (bookmark.GetCategory() == category) {
						return bookmark;
					}
			} catch (Exception) {
				return null;
			} finally {
				if (range != null) {
					Marshal.ReleaseComObject(range);
				}
			}
			return null;
		}
	}
}
