/*
 * Asks the response passed in to create its final results set; the preferences argument is not
 * read, so the outcome depends only on the response.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.FinalOutputGeneration
{
    public class MicroEngineGenerateFinalResultsSet : AEngine
    {
        public override void Think(
            SoftResponse rawResponse,
            PreferencesPlus preferences)
        {
			rawResponse.CreateFinalResultsSet();
		}
	}
}
