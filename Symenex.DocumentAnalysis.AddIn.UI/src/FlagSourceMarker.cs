/*
 * Source marker whose first base argument is fixed to "Flag"; the other three arguments pass
 * through.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class FlagSourceMarker : SourceMarker {
		public FlagSourceMarker(string category, int markerId, string text) : base("Flag", category, markerId, text) {
		}
	}
}
