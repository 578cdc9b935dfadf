/*
 * Pattern matcher for US time zones. It fills a static trigger tree from Shared.UsTimeZones,
 * tagging each entry UsTimeZonePart, and hands pattern comparison to
 * DetectUsTimeZoneSequenceMatcher, whose TimeZone placeholder looks for that same category.
 * OnPatternMatch is not overridden here, so turning matches into results is left to the base
 * class. The matcher reports the UsTimeZone category set, and its lock, triggers and sequence
 * matcher are static and shared.
 */
using Symenex.DocumentAnalysis.Core.Common;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.TimeZones
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectUsTimeZonesMatcher : PatternMatcherBase
    {
        private static readonly object Lock = new object();
        private static TextTreeNode _textTriggers;
        private static DetectUsTimeZoneSequenceMatcher _matchers;
        /// <summary>
        /// Returned by MatcherCategories; a single static set used by all instances.
        /// </summary>
        private static readonly HashSet<string> MatchCategories =
            new HashSet<string>
                {
                    "UsTimeZone"
                };

        protected override object LockingObject
        {
            get { return (Lock); }
        }

        protected override TextTreeNode TextTriggers
        {
            get { return (_textTriggers); }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            var supportedCategories =
                "UsTimeZonePart"
                    .ToCategoryHashSet();

            foreach (var timeZoneExample in Shared.UsTimeZones)
            {
                // Uses MergeTriggersWithProcessingHCharacters, not the plain MergeTriggers that
                // the numbering matcher uses.
                MergeTriggersWithProcessingHCharacters(
                    TextTriggers, timeZoneExample, supportedCategories, true);
            }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on first access; later reads return the same static instance.
                if (_matchers == null)
                {
                    _matchers = new DetectUsTimeZoneSequenceMatcher();
                }

                return (_matchers);
            }
        }

        protected override SearchCriteria SearchCriteria { get { return (new SearchCriteria()); } }

        protected override HashSet<string> MatcherCategories { get { return (MatchCategories); } }
    }
}
