/*
 * Supplies the extended Ca legislation matcher, with its own static lock and the Legislation
 * result category, reporting under the same DetectCaLegislations group id as the main Ca matcher;
 * all matching logic comes from DetectExtendedLegislationsMatcherBase.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Legislations.CA.ExtendedLegislations
{
    internal class DetectCaExtendedLegislationsMatcher : DetectExtendedLegislationsMatcherBase
    {
        private static readonly object Lock = new object();
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "Legislation" };
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.DetectCaLegislations].GroupNameId;

        protected override object LockingObject => Lock;

        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override string GroupNameId => GrpName;
    }
}
