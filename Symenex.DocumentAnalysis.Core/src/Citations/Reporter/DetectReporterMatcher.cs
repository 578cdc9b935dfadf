/*
 * Registers the US reporter abbreviation dictionary as text triggers twice: keys go under the
 * abbreviation categories and values under the name categories. It produces no results of its own,
 * because Process returns an empty list. Both category sets include "UsCitationReporter", which is
 * the category MicroEngineDetectReporter selects after this matcher's ProcessTokens has run.
 */
namespace Symenex.DocumentAnalysis.Core.Citations.Reporter
{
    using System.Collections.Generic;

    using Common;
    using Common.Plus;

    using NaturalLanguageProcessor;
    using static NaturalLanguageProcessor.MicroDictionaries;

    internal class DetectReporterMatcher : MatcherBase
    {
        /// <summary>
        /// Both sets share "UsCitationReporter", so an abbreviation match and a name match can
        /// later be found through that one category.
        /// </summary>
        private static readonly HashSet<string> ReporterCategories = new HashSet<string>
        {
            "UsCitationReporterAbbreviation",
            "UsCitationReporter"
        };

        private static readonly HashSet<string> ReporterNameCategories = new HashSet<string>
        {
            "UsCitationReporterName",
            "UsCitationReporter"
        };

        /// <summary>
        /// Static so every instance locks on the same object that guards the static trigger tree
        /// below.
        /// </summary>
        private static readonly object Lock = new object();

        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "UsCitationReporter" };
        private static TextTreeNode _textTriggers;

        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }

        protected override TextTreeNode TextTriggers
        {
            get
            {
                return _textTriggers;
            }
            set
            {
                _textTriggers = value;
            }
        }

        /// <summary>
        /// Both merges read UsReporterAbbreviations, the first with EValueToList.Key and the second
        /// with EValueToList.Value. They also differ in the final flag, true for the first and
        /// false for the second.
        /// </summary>
        protected override void BuildTriggers()
        {
            MergeTriggers(
                CacheVersion,
                "UsCitationReporterAbbreviation",
                TextTriggers,
                MicroDictionaries.Shared.UsReporterAbbreviations,
                ReporterCategories,
                true,
                false,
                false,
                false,
                false,
                false,
                EValueToList.Key,
                true);

            MergeTriggers(
                CacheVersion,
                "UsCitationReporterName",
                TextTriggers,
                MicroDictionaries.Shared.UsReporterAbbreviations,
                ReporterNameCategories,
                true,
                false,
                false,
                false,
                false,
                false,
                EValueToList.Value,
                false);
        }

        protected override HashSet<string> MatcherCategories
        {
            get
            {
                return MatchCategories;
            }
        }

        /// <summary>
        /// Always returns a new empty list.
        /// </summary>
        protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
            return new List<TokenResult>();
        }
    }
}
