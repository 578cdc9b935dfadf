/*
 * Event data that holds a free-text reason for one document-change notification.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
	public class DocumentChangedEventArgs : EventArgs
	{
		public DocumentChangedEventArgs(string reason)
		{
			Reason = reason;
		}

		public string Reason { get; set; }
	}
}
