/*
 * Source marker whose first base argument is fixed to "Hide"; the other three arguments pass
 * through.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class HideSourceMarker : SourceMarker {
		public HideSourceMarker(string category, int markerId, string text) : base("Hide", category, markerId, text) {
		}
	}
}
