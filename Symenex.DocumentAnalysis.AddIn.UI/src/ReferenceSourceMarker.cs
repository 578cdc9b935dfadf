/*
 * Reference marker with category "Ref" and empty other texts; it replaces GetPrefix with a fixed
 * prefix.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class ReferenceSourceMarker : SourceMarker {
		public ReferenceSourceMarker(int markerId) : base(string.Empty, "Ref", markerId, string.Empty) {
		}

		public override string GetPrefix() => "_Ref_ContractCompanion";
	}
}
