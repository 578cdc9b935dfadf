using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Word;

using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Bookmark = Microsoft.Office.Interop.Word.Bookmark;
using BookmarkName = Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities.BookmarkName;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	/// <summary>
	/// Adds, finds and removes bookmarks whose Word names are a prefix plus the encrypted
	/// BookmarkName. It also keeps an in-memory set of the decrypted names and a per-category table
	/// of locked ids.
	/// </summary>
	public class Bookmarker : IBookmarker {
		private readonly Document _document;
		private readonly IBookmarksHelper _encryptor;
		private readonly HashSet<BookmarkName> _names;
		private int _lastId;
		private readonly object _lockIdsDictionary = new object();
		private Dictionary<string, int> _lockedIdsDictionary = new Dictionary<string, int>();

		public Bookmarker(Document document) {
			_encryptor = new BookmarksHelper();
			_document = document;
			// The name cache is filled once here. Bookmarks changed outside this class are not
			// reflected later.
			_names = GetBookmarkNames();
		}

		public async Task<BookmarkName> Add(SourceMarker marker, Range range) {
			if (range == null) {
				return null;
			}

			// The name is built against the current cache, which Add then extends.
			var bookmarkName = marker.GetWordBookmarkName(_names);
			string encryptedBookmark = marker.GetPrefix() + GetEncryptedBookmarkName(bookmarkName.ToString());
			
			try {
				_document.Bookmarks.Add(encryptedBookmark,Range:range);
				// The cache is updated only after Word accepted the bookmark, so a failed add
				// leaves it unchanged.
				_names.Add(bookmarkName);
			}
			catch (Exception ex) {
				throw new CannotAddBookmarkException(ex);
			}
			// Yields briefly so the caller's continuation does not run synchronously within the
			// COM call.
			await Task.Delay(TimeSpan.FromMilliseconds(1));
			return bookmarkName;
		}

		public async Task Remove(BookmarkName bookmarkName) {
			// Widens an empty range by one character and may select it before scanning; the 200 ms
			// delay follows the selection.
			Range range = bookmarkName.GetWordRange(_document);
			// Make range non-empty
			if (range.Start == range.End) {
				++range.End;
			}

			// Select the text
			if (_document.ActiveWindow.Selection.Start > range.Start) {
				range.Select();
			}
			await Task.Delay(TimeSpan.FromMilliseconds(200));
			IEnumerable<string> encryptedBookmarks =
					from Bookmark item in _document.Bookmarks
					orderby item.Name
					select item.Name;

			foreach (string encryptedBookmark in encryptedBookmarks) {
				string decryptedBookmark = DecryptBookmark(encryptedBookmark);
				// Names that fail to decrypt belong to other bookmarks and are skipped.
				if (decryptedBookmark == null) // if the bookmark cannot be decrypted, just move on.
				{
					continue;
				}

				if (bookmarkName.Equals(BookmarkName.FromWordBookmarkName(decryptedBookmark))) {
					// Remove Bookmark
					_document.Bookmarks[encryptedBookmark].Delete();
					// Only the first matching bookmark is deleted.
					break;
				}
			}

			// Update our local cache
			_names.Remove(bookmarkName);
		}
		/// <summary>
		/// Ids start one above the highest id in the cache. Example: with cached ids 3 and 7 the
		/// first call returns 8 and the next 9. A value of 0 means not yet seeded, so an empty
		/// cache starts at 1.
		/// </summary>
		public int GetNewId() {
			// Populate initial value for _lastId if needed
			if (_lastId == 0) {
				// Get maximum bookmark id
				int lastId = 0;
				foreach (BookmarkName name in _names) {
					int id = name.GetId();
					if (id > lastId) {
						lastId = id;
					}
				}
				_lastId = lastId;
			}

			// Increment _lastId and return
			return ++_lastId;
		}


		public string GetEncryptedBookmarkName(string text) => _encryptor.Encrypt(text);

		private string DecryptBookmark(string text) => _encryptor.Decrypt(text);

		/// <summary>
		/// ShowHidden is switched on for the scan and then restored. Hidden bookmarks are included,
		/// and the user's view setting is kept.
		/// </summary>
		private HashSet<BookmarkName> GetBookmarkNames() {
			// Get bookmarks
			// Turn ShowHidden on then restore it so that we can decrypt hidden too
			bool showHidden = _document.Bookmarks.ShowHidden;
			_document.Bookmarks.ShowHidden = true;
			var names = new HashSet<BookmarkName>();
			foreach (Bookmark bookmark in _document.Bookmarks.Cast<Bookmark>()) {
				try {
					names.Add(BookmarkName.FromWordBookmarkName(DecryptBookmark(bookmark.Name)));
				}
				catch (COMException) {
					// Do nothing since the conversion from word bookmarks to BookmarkName happens
					// for all bookmarks and we know some wont match the pattern and therefore
					// will not be convertible.
				}
			}
			// This restore is skipped if the loop throws anything other than COMException.
			_document.Bookmarks.ShowHidden = showHidden;
			return names;
		}

		/// <summary>
		/// Same scan as above, limited to the bookmarks in the given range.
		/// </summary>
		public HashSet<BookmarkName> GetBookmarkNames(Range range) {
			// Get bookmarks
			// Turn ShowHidden on then restore it so that we can decrypt hidden too
			bool showHidden = range.Bookmarks.ShowHidden;
			range.Bookmarks.ShowHidden = true;
			var names = new HashSet<BookmarkName>();
			foreach (Bookmark bookmark in range.Bookmarks.Cast<Bookmark>()) {
				try {
					names.Add(BookmarkName.FromWordBookmarkName(DecryptBookmark(bookmark.Name)));
				}
				catch (COMException) {
					// Do nothing since the conversion from word bookmarks to BookmarkName happens
					// for all bookmarks and we know some wont match the pattern and therefore
					// will not be convertible.
				}
			}
			range.Bookmarks.ShowHidden = showHidden;
			return names;
		}

		public Document Document => _document;

		/// <summary>
		/// Each call takes a new id, so locking a category again makes any older marker stop
		/// matching.
		/// </summary>
		public int GetLockedId(string category) {
			int id = GetNewId();
			lock (_lockIdsDictionary) {
				_lockedIdsDictionary[category] = id;
			}
			return id;
		}

		public bool LockedIdHasMatch(string category, int id) {
			lock (_lockIdsDictionary) {
				if (_lockedIdsDictionary.TryGetValue(category, out int lockedId)) {
					return id == lockedId;
				}
				// With no id locked, only id 0 counts as a match.
				return id == 0;
			}
		}

		public bool ResetLockedId(string category) {
			lock (_lockIdsDictionary) {
				if (_lockedIdsDictionary.Remove(category)) {
					return true;
				}
				return false;
			}
		}

		public bool ResetLockedIds() {
			lock (_lockIdsDictionary) {
				_lockedIdsDictionary.Clear();
				return true;
			}
		}

		/// <summary>
		/// True only for a locked id above zero.
		/// </summary>
		public bool LockedIdExists(string category) {
			lock (_lockIdsDictionary) {
				if (_lockedIdsDictionary.TryGetValue(category, out int id)) {
					if (id > 0)
						return true;
				}
				return false;
			}
		}
	}
}
