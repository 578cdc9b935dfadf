/*
 * Supplies the reference-clause settings that ReferenceMatcherBase works with: a keyword trigger
 * tree, the categories it tags and groups, and a sequence matcher driven by clause patterns.
 * Trigger building tags each preceding keyword with one classifier and each following keyword with
 * another, merging both kinds into one static tree that all instances share. The nested sequence
 * matcher reads its patterns from the shared dictionaries and swaps in a numbering comparer for
 * one named pattern token.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References
{
    /// <summary>
    /// Defines methods to find tokens containing text that denote a reference clause.
    /// </summary>
    public class ReferenceClauseMatcher : ReferenceMatcherBase
    {
        /// <summary>
        /// Both classifiers that BuildTriggers assigns are listed here, so grouping covers
        /// preceding and following keywords alike.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>() { "ReferenceClausePrecedingKeyword", "ReferenceClauseFollowingKeyword" };

        /// <summary>
        /// Static, so every instance hands the base class the same lock object; like the trigger
        /// tree and sequence matcher below, it belongs to the class, not to an instance.
        /// </summary>
        private static readonly object Lock = new object();

        private static readonly HashSet<string> MatchCategories = new HashSet<string>() { "ReferenceClauseSequence" };
        private static readonly HashSet<string> ReferenceClauseCategories = new HashSet<string>() { "ReferenceClause" };


        /// <summary>
        /// The text triggers
        /// </summary>
        private static TextTreeNode _textTriggers = null;

        /// <summary>
        /// The matchers
        /// </summary>
        private static ReferenceClauseSequenceMatcher _matchers = null;

        protected override HashSet<string> ApplyGroupSequenceCategories
        {
            get { return GroupSequenceCategories; }
        }

        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }
        /// <summary>
        /// Gets or sets the text triggers.
        /// </summary>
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
        /// Builds the triggers for matching.
        /// </summary>
        protected override void BuildTriggers()
        {
            // Each pass merges its keywords with its own classifier set, and both passes write
            // into the same tree, so a text found in both lists is merged twice with different
            // classifiers.
            var classifierPreceding = new HashSet<string> {
                "ReferenceClausePrecedingKeyword"
            };
            foreach (var text in MicroDictionaries.Shared.ReferenceClausePrecedingKeywords)
            {
                MergeTriggers(TextTriggers, text, classifierPreceding, true, false, true, true, true, false);
            }

            var classifierFollowing = new HashSet<string> {
                "ReferenceClauseFollowingKeyword"
            };
            foreach (var text in MicroDictionaries.Shared.ReferenceClauseFollowingKeywords)
            {
                MergeTriggers(TextTriggers, text, classifierFollowing, true, false, true, true, true, false);
            }
        }

        /// <summary>
        /// Gets the sequence matchers.
        /// </summary>
        /// <returns></returns>
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on the first read and then reused; the field is static, so every
                // ReferenceClauseMatcher shares one sequence matcher.
                if (_matchers == null)
                {
                    _matchers = new ReferenceClauseSequenceMatcher();
                }

                return _matchers;
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        /// <summary>
        /// Only "ReferenceClause" is used here, while the definition matcher lists it beside
        /// "ReferenceDefinition".
        /// </summary>
        protected override HashSet<string> ClauseCategories
        {
            get { return ReferenceClauseCategories; }
        }

        #region Inner Classes

        /// <summary>
        /// Pattern matches for a sequence of reference words
        /// </summary>
        private class ReferenceClauseSequenceMatcher : ReferenceSequenceMatcherBase
        {
            /// <summary>
            /// Gets the patterns.
            /// </summary>
            protected override IEnumerable<string> Patterns
            {
                get
                {
                    // The pattern list is read from the shared dictionaries on every access rather
                    // than cached in this matcher.
                    return MicroDictionaries.Shared.ReferenceClausePatterns;
                }
            }

            /// <summary>
            /// Gets the comparer.
            /// </summary>
            /// <param name="tokenCondition">The token condition.</param>
            /// <returns></returns>
            protected override Common.Comparers.ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
            {
                Common.Comparers.ITokenComparerPlus comparer;

                // A pattern token whose text is "ClauseSequenceReferenceNumbering" gets a comparer
                // built from ReferenceNumberingCategories and wrapped in
                // OptimizedSequenceComparer. The check is ordinal and ignores case, so
                // "clausesequencereferencenumbering" also qualifies. Any other token text falls
                // through to the base comparer, which is the only one that receives comparerCount.
                if (String.Compare(tokenCondition.Text, "ClauseSequenceReferenceNumbering", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    comparer = new OptimizedSequenceComparer(
                        new Common.Comparers.TokenComparerPlus(
                            ReferenceSequenceMatcherBase.ReferenceNumberingCategories,
                            false));
                }
                else
                {
                    comparer = base.GetComparer(tokenCondition, comparerCount);
                }

                return comparer;
            }
        }

        #endregion
    }
}
