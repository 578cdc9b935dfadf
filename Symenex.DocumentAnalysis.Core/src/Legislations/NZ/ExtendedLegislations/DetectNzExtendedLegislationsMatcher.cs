/*
 * Gives the extended-legislation matching in DetectExtendedLegislationsMatcherBase its New Zealand
 * settings: a lock of its own, the Legislation category and the NZ legislation references group
 * name.
 */
using Symenex.DocumentAnalysis.Core.Common;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Legislations.NZ.ExtendedLegislations
{
    internal class DetectNzExtendedLegislationsMatcher : DetectExtendedLegislationsMatcherBase
    {
        private static readonly object Lock = new object();
        /// <summary>
        /// Matches are tagged Legislation, whereas DetectNzLegislationsMatcher tags NzLegislation.
        /// Both report under the same group name.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "Legislation" };
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationReferencesNz].GroupNameId;

        #region Public Properties And Methods
        protected override object LockingObject => Lock;
        protected override HashSet<string> MatcherCategories => MatchCategories;
        protected override string GroupNameId => GrpName;
        #endregion Public Properties And Methods
    }
}
