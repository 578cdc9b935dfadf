/*
 * Connects NZ citation detection to the micro-engine pipeline. It supplies the NZ matcher and the
 * two categories to detect, stores the token results on the document and registers them with the
 * response under the CcoreNZ group. Think then processes the response with tag assignment on.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.NZ
{
    internal class MicroEngineDetectNzCitations : MicroEngineDetectCitationsBase
    {
        #region Protected Methods

        protected override HashSet<string> GetCitationCategories()
        {
            return CitationCategories;
        }

        protected override PatternMatcherBase GetMatcher()
        {
            // A new matcher is built on every call.
            return new DetectNzCitationsMatcher();
        }

        protected override EGroupName GroupName
        {
            get { return EGroupName.CcoreNZ; }
        }

        public override void Register(SoftResponse response,
            MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            document.Matches.CitationsNz = tokenResults;
            // The results are stored on document.Matches before registration. The name passed to
            // Register is taken from the CitationsNz property expression rather than written as a
            // literal.
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.CitationsNz));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences, true /* assignTag */);
        }

        #endregion

        #region Private Fields

        private static readonly HashSet<string> CitationCategories =
            new HashSet<string>(new[] { "NzCitation", "NameOfCaseParty"  });

        #endregion
    }
}
