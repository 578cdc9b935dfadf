namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Serialization
	/// </summary>
	public class MostPopularTextSample
	{
		/// <summary>
		/// Text of the node
		/// </summary>
		public string Text;

		/// <summary>
		/// Text of the node with Curly quotes removed
		/// </summary>
		public string NoCurly;

		/// <summary>
		/// Count of occurances in this sample node
		/// </summary>
		public int Count;
	}
}
