/*
 * Finds clusters of reference keywords and numbering in token streams by configuring the
 * ReferenceMatcherBase machinery. Keyword lists from MicroDictionaries.Shared are merged into a
 * trigger tree held in a static field, and each list is tagged with one category. A nested
 * sequence matcher supplies the cluster patterns, and the search criteria pass a set holding the
 * square brackets. When a pattern matches, numeric or single-letter tokens in the match are tagged
 * as appended numbering before the base class builds the token result.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.References
{
    /// <summary>
    /// Search for patterns for autonumbered document sections that refer to a main term, e.g., 
    /// [Term(769)] [Term(679)] and [Term(170)] in [Autonumber(2)]["GB";"examined(7)";"by";"a";"test agency(4)".]
    /// </summary>
    public class ReferenceClusterMatcher : ReferenceMatcherBase
    {
        /// <summary>
        /// Static, so every instance of this matcher shares one trigger tree; the TextTriggers
        /// property is the read and write path shown for it.
        /// </summary>
        private static TextTreeNode _textTriggers;

        /// <summary>
        /// Return the trigger table.
        /// </summary>
        protected override TextTreeNode TextTriggers { get { return _textTriggers; } set { _textTriggers = value; } }

        /// <summary>
        /// Only eight of the ten categories registered in BuildTriggers take part in sequence
        /// scoring; ReferenceClusterSeparatorKeyword and ReferenceRelativeChildKeyword become
        /// triggers but are not in this set.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>

        {
            "ReferenceDirectionDependentAboveKeyword",
            "ReferenceDirectionIndependentAboveKeyword",
            "ReferenceDirectionDependentBelowKeyword",
            "ReferenceDirectionIndependentBelowKeyword",
            
            "ReferenceProximityFarKeyword",
            "ReferenceProximityNearKeyword",

            "ReferenceClusterPrecedingKeyword",
            "ReferenceClusterConjunctionKeyword"
        };

        /// <summary>
        /// Return the set of trigger categories for sequence scoring.
        /// </summary>
        protected override HashSet<string> ApplyGroupSequenceCategories { get { return GroupSequenceCategories; } }

        /// <summary>
        /// A lock.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Return locking object.
        /// </summary>
        protected override object LockingObject { get { return Lock; } }

        /// <summary>
        /// Build triggers from dictionary resources.
        /// </summary>
        protected override void BuildTriggers()
        {
            // Each line merges one dictionary list into the shared tree under a single category
            // and passes the same six flags on every call. The lists therefore differ only in
            // their source and their category name.
            HashSet<string> categories = new HashSet<string>() { "ReferenceDirectionDependentAboveKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceDirectionDependentAboveKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceDirectionIndependentAboveKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceDirectionIndependentAboveKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceDirectionDependentBelowKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceDirectionDependentBelowKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceDirectionIndependentBelowKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceDirectionIndependentBelowKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
           
            categories = new HashSet<string>() { "ReferenceProximityFarKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceProximityFarKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceProximityNearKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceProximityNearKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            
            categories = new HashSet<string>() { "ReferenceClusterSeparatorKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceClusterSeparatorKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceClusterPrecedingKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceClusterPrecedingKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceClusterConjunctionKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceClusterConjuctionKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
            categories = new HashSet<string>() { "ReferenceRelativeChildKeyword" }; foreach (string trigger in MicroDictionaries.Shared.ReferenceRelativeChildKeywords) { MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false); }
        }

        /// <summary>
        /// Static and created on the first read of SequenceMatchers, then reused, so one instance
        /// serves every matcher of this class.
        /// </summary>
        private static ReferenceClusterSequenceMatcher _matchers;
        protected override SequenceMatcherBase SequenceMatchers { get { if (_matchers == null) { _matchers = new ReferenceClusterSequenceMatcher(); } return _matchers; } }

        /// <summary>
        /// Overrides only Patterns, so all other behaviour comes from ReferenceSequenceMatcherBase.
        /// The patterns are read from MicroDictionaries.Shared.ReferenceClusterPatterns each time
        /// the property is read.
        /// </summary>
        private class ReferenceClusterSequenceMatcher : ReferenceSequenceMatcherBase
        {
            /// <summary>
            /// Return patterns.
            /// </summary>
            protected override IEnumerable<string> Patterns { get { return MicroDictionaries.Shared.ReferenceClusterPatterns; } }
        }

        /// <summary>
        /// Return the search criteria for this matching call.
        /// </summary>
        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // A new SearchCriteria is built on every read; its last argument is a set holding
                // the opening and closing square bracket.
                return new SearchCriteria(null, true, null, false, new HashSet<string> { "[", "]" });
            }
        }

        /// <summary>
        /// Executed when a pattern match of tokens is detected by the sequence matcher.
        /// </summary>
        /// <param name="searchResults">The search search results.</param>
        /// <returns>A token result or empty results.</returns>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // where autonumbering is in place the list number will be appended
            foreach (ISequentialToken token in searchResults.Match)
                
                if (token != null && !token.HasCategory("ReferenceNumbering"))
                    
                    if (token.HasCategory("Integer") || token.HasCategory("SingleLetter"))
                    
                        token.AddCategories("ReferenceNumberingAppended");
                    

            // Tagging happens before this call, so the base class sees the added categories. Null
            // entries and tokens already tagged ReferenceNumbering are left alone. Any other token
            // tagged Integer or SingleLetter gains ReferenceNumberingAppended: in a match holding
            // a keyword, "3" and "b", the "3" gains the tag if it carries Integer and the "b" if
            // it carries SingleLetter, while the keyword is unchanged.
            return base.OnPatternMatch(searchResults, searchContext);
        }
    }
}
