/*
 * Exception with a fixed message that keeps the original failure as InnerException and names the
 * related document involved.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class CorruptRelatedDocumentException : Exception {
		public string DocumentName { get; }

		public CorruptRelatedDocumentException(Exception ex, string documentName) : base("Corrupt related Document", ex) {
			DocumentName = documentName;
		}
	}
}
