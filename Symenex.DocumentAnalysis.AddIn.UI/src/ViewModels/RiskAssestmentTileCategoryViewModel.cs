namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	/// <summary>
	/// Risk assessment tile category view model
	/// </summary>
	public class RiskAssestmentTileCategoryViewModel : BaseViewModel
	{
		/// <summary>
		/// Risk assessment tile category view model constructor
		/// </summary>
		/// <param name="title">title</param>
		/// <param name="count">issue count</param>
		/// <param name="iconStyle">icon style</param>
		public RiskAssestmentTileCategoryViewModel(string title, int count, string iconStyle)
		{
			// Count is the issue count shown on the tile; values are stored as given with no range
			// check.
			Count = count;
			IconStyle = iconStyle;
			Title = title;
		}

		/// <summary>
		/// Icon style
		/// </summary>
		public string IconStyle { get; set; }

		/// <summary>
		/// Issue count
		/// </summary>
		public int Count { get; set; }

		/// <summary>
		/// Title
		/// </summary>
		public string Title { get; set; }
	}
}
