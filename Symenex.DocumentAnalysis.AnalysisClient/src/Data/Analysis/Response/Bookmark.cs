namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    /// <summary>
    /// Contains a bookmark that was found within the document
    /// </summary>
	public class Bookmark
	{
        /// <summary>
        /// Gets or sets the Id of the BookMark
        /// </summary>
		public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the BookMark
        /// </summary>
		public string Name { get; set; }
	}
}
