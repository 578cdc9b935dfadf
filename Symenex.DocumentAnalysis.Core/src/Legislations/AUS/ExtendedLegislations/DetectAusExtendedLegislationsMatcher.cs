/*
 * Supplies the AUS settings for the extended-legislation matcher, whose matching logic lives
 * entirely in DetectExtendedLegislationsMatcherBase. The class only provides its own static lock,
 * the Legislation category for results and the AusLegislationTreeTriggers group id.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using MicroEngineTokenCategories = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS.ExtendedLegislations
{
    internal class DetectAusExtendedLegislationsMatcher : DetectExtendedLegislationsMatcherBase
    {
        #region Properties

        /// <summary>
        /// This lock object is separate from the one in DetectAusLegislationsMatcher, although both
        /// matchers report under the same group id.
        /// </summary>
        private static readonly object Lock = new object();
        protected override object LockingObject { get { return Lock; } }

        private static readonly HashSet<string> MatchCategories = new HashSet<string> { MicroEngineTokenCategories.Legislation };
        protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }

        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AusLegislationTreeTriggers].GroupNameId;
        protected override string GroupNameId { get { return GrpName; } }
        #endregion
    }
}
