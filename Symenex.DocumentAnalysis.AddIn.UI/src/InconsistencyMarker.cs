/*
 * Source marker fixed to "Fix" with empty text; only category and id vary.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	internal class InconsistencyMarker : SourceMarker {
		public InconsistencyMarker(string category, int markerId) : base("Fix", category, markerId, "") {
		}
	}
}
