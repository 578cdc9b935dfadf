/*
 * Configures a MatcherBase subclass that finds holiday names. Its trigger tree and lock object are
 * static, so every instance hands the base class the same ones. BuildTriggers merges the shared
 * Holidays dictionary into that tree while leaving out "HolidayPart" entries. Its group id is the
 * Holiday group from MicroEngineGroupNames.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Holidays
{
    internal class DetectHolidayMatcher : MatcherBase
    {
        private static readonly object Lock = new object();
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.Holiday].GroupNameId;
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "Holiday" };
        /// <summary>
        /// The tree is held in a static field, so triggers built through one instance are seen by
        /// all of them.
        /// </summary>
        private static TextTreeNode _textTriggers;

        protected override object LockingObject
        {
            get { return Lock; }
        }

        #region triggers

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            // "HolidayPart" is kept out of the triggers even though it is the GroupCategory below.
            var excludedCategories = new HashSet<string> { "HolidayPart" };

            MergeTriggers(CacheVersion, "Holidays", TextTriggers,
                MicroDictionaries.Shared.Holidays,
                excludedCategories, true, true, true, true, true, false,
                EValueToList.AllCategoryValues, false);
        }

        #endregion

        #region properties

        protected override string GroupNameId
        {
            get { return GrpName; }
        }

        protected override string GroupCategory
        {
            // The category used for this matcher's group, separate from the "Holiday" match
            // category.
            get { return "HolidayPart"; }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }
        #endregion
    }
}
