/*
 * Carries the task pane's content from before and after a change as two read-only object
 * references for event handlers.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	public class TaskPaneContentChangedEventArgs : EventArgs
	{
		public TaskPaneContentChangedEventArgs(object previousContent, object newContent)
		{
			PreviousContent = previousContent;
			NewContent = newContent;
		}

		public object PreviousContent { get; }

		public object NewContent { get; }
	}
}
