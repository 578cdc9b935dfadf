using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	/// <summary>
	/// The source changed event args
	/// </summary>
	public class SourceChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The source changed event args
		/// </summary>
		/// <param name="sourceIndex"></param>
		public SourceChangedEventArgs(int sourceIndex)
		{
			// The index is stored without range checking.
			SourceIndex = sourceIndex;
		}

		/// <summary>
		/// Source index
		/// </summary>
		public int SourceIndex { get; set; }
	}
}
