/*
 * Engine for US legislations that runs DetectUsLegislationsMatcher through the shared base
 * processing.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.US
{
	public class MicroEngineDetectUsLegislations : MicroEngineDetectLegislationsBase
	{
		protected override PatternMatcherBase GetMatcher()
		{
			return new DetectUsLegislationsMatcher();
		}

		protected override EGroupName GroupName { get { return EGroupName.LegislationUs; } }

		/// <summary>
		/// Left empty, so results are neither stored on the document nor registered on the
		/// response, unlike the extended US engine. Think passes false where that engine passes
		/// true.
		/// </summary>
		public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
		{
		}

		public override void Think(SoftResponse response, PreferencesPlus preferences)
		{
			ProcessResponse(response, preferences, false);
		}
	}
}
