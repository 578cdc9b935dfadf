/*
 * Matcher for extended UK legislation references. It takes its matching behaviour from
 * DetectExtendedLegislationsMatcherBase and sets only its own lock, its Legislations group id and
 * its output category.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using CategoryLibrary = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK.ExtendedLegislations
{
    internal class DetectUkExtendedLegislationsMatcher : DetectExtendedLegislationsMatcherBase
    {
        /// <summary>
        /// Static, so every instance of this matcher uses the same lock.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Tags results with the general Legislation category, not UkLegislation as
        /// DetectUkLegislationsMatcher does.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>
            {
                CategoryLibrary.Legislation
            };
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.Legislations].GroupNameId;

        protected override object LockingObject => Lock;

        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override string GroupNameId => GrpName;
    }
}
