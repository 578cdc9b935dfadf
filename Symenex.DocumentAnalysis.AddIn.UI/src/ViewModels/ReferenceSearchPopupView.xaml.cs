namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	using System;

	/// <summary>
	/// Event arguments to be used when the selected reference item changes
	/// </summary>
	public class SelectedReferenceItemChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="item"></param>
		public SelectedReferenceItemChangedEventArgs(ReferenceTreeViewItem item)
		{
			// The item is stored as given, including null.
			ReferenceTreeViewItem = item;
		}

		/// <summary>
		/// The reference treeview item
		/// </summary>
		public ReferenceTreeViewItem ReferenceTreeViewItem { get; set; }
	}
}
