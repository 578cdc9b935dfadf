/*
 * Configures citation detection for Australian sources. It supplies the categories AusCitation and
 * NameOfCaseParty, a fresh DetectAusCitationsMatcher and the Australian citations group to the
 * shared citation engine base. Think hands the work to the base ProcessResponse. The base then
 * calls back into Register, which stores the results on the document and registers them with the
 * response.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Citations.AUS
{
    internal class MicroEngineDetectAusCitations : MicroEngineDetectCitationsBase
    {
        #region Fields
        /// <summary>
        /// Case-party names are treated as citation categories alongside the citations themselves.
        /// </summary>
        private static readonly HashSet<string> CitationCategories = new HashSet<string> { "AusCitation", "NameOfCaseParty" };
        #endregion

        #region Overridden Methods - AEngine
        protected override HashSet<string> GetCitationCategories()
        {
            return CitationCategories;
        }
        #endregion

        #region Overridden Methods - MicroEngineDetectCitationsBase

        protected override PatternMatcherBase GetMatcher()
        {
            // A new matcher is created on every call.
            return new DetectAusCitationsMatcher();
        }

        protected override EGroupName GroupName => EGroupName.GrpDetectAusCitations;

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            // Stores the results on the document before registering them, so the document's own
            // list and the response refer to the same results.
            document.Matches.CitationsAus = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.CitationsAus));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences, true);
        }
        #endregion
    }
}
