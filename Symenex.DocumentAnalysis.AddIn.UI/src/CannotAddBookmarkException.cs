/*
 * Wraps a failed bookmark add and puts a readable message in Cause. The message is chosen by the
 * inner failure's HResult: two known COM codes map to resource messages, and any other code keeps
 * the original exception's message.
 */
using System;

using M = Symenex.DocumentAnalysis.AddIn.UI.Properties.Resources;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class CannotAddBookmarkException : Exception {
		private const int ErrorTooManyBookmarks = -2146823680;
		private const int ErrorInContentControl = -2146823683;

		public string Cause { get; set; }

		public CannotAddBookmarkException(Exception ex) {
			switch (ex.HResult) {
				// Copied from: http://support.microsoft.com/kb/825900/en-us
				case ErrorInContentControl:
					Cause = M.ErrorMessageCannotFlagInContentControl;
					break;

				// Copied from: http://support.microsoft.com/kb/287616/en-us
				case ErrorTooManyBookmarks:
					Cause = M.ErrorMessageCannotFlagTooManyBookmarks;
					break;

				default:
					Cause = ex.Message;
					break;
			}
		}
	}
}
