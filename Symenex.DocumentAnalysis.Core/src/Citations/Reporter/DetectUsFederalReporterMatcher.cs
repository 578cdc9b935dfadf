/*
 * Configures a trigger-based matcher for federal reporter citations. BuildTriggers merges the
 * Shared.UsReporterAbbreviationsFederal list into one trigger tree twice: first as single values
 * tagged with the abbreviation category, then as delimited values tagged with the name category.
 * Both category sets also carry MatcherBaseCategory. The tree and its lock are static, so every
 * instance shares one trigger tree, and MatcherCategories exposes only the base category.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.Reporter
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    public class DetectUsFederalReporterMatcher : MatcherBase
    {
        public static string MatcherBaseCategory = "UsCitationFederalReporter";

        private static readonly HashSet<string> ReporterCategories = new HashSet<string>
        {
            "UsCitationReporterAbbreviation",
            MatcherBaseCategory,
        };
        
        private static readonly HashSet<string> ReporterNameCategories = new HashSet<string>
        {
            "UsCitationReporterName",
            MatcherBaseCategory,
        };

        public string MatcherName
        {
            get
            {
                return MatcherBaseCategory;
            }
        }

        private static readonly object Lock = new object();

        protected override object LockingObject
        {
            get { return Lock; }
        }

        /// <summary>
        /// Static backing field for TextTriggers, so the merged triggers are held once for the type
        /// rather than once per instance. Lock is the matching static object returned as
        /// LockingObject.
        /// </summary>
        private static TextTreeNode _textTriggers;

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            // Both calls read the same source list. They differ in the cache key, the category
            // set, the EValueToList mode and the last flag, so one entry yields abbreviation
            // triggers and name triggers in the same tree.
            MergeTriggers(CacheVersion, "UsCitationReporterAbbreviationFederal", TextTriggers,
                          Shared.UsReporterAbbreviationsFederal,
                          ReporterCategories, true, false, false, false, false, false, EValueToList.SingleValue, true);


            MergeTriggers(CacheVersion, "UsCitationReporterNameFederal", TextTriggers,
                          Shared.UsReporterAbbreviationsFederal,
                          ReporterNameCategories, true, false, false, false, false, false, EValueToList.DelimitedValue, false);
        }
        
        private static readonly HashSet<string> MatchCategories = new HashSet<string>
        {
            MatcherBaseCategory,
        };

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
            return new List<TokenResult>();
        }
    }
}
