/*
 * Finds reference numbering with the inherited pattern search. Its inputs are keyword triggers
 * built from the shared keyword list and the patterns of ReferenceNumberingSequenceMatcher, and
 * matches are tagged ReferenceNumbering. The trigger tree, sequence matcher and lock live in
 * static fields, so every instance shares them. After the base search, results are sorted by
 * position. Each result headed by a ReferenceList token without a reference element is then folded
 * into the result just before it.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References
{
    public class ReferenceNumberingMatcher : PatternMatcherBase
    {
        /*============================ Static Fields =================================*/

        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string> { "ReferenceNumberingKeyword" };

        /// <summary>
        /// Handed to the base as LockingObject, so all instances share one static lock object.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Handed to the base as MatcherCategories, so matched tokens are tagged
        /// ReferenceNumbering.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "ReferenceNumbering" };

        /// <summary>
        /// Static backing store for TextTriggers, shared by every instance once set.
        /// </summary>
        private static TextTreeNode _textTriggers;

        private static ReferenceNumberingSequenceMatcher _matchers;

        /*=========================== Protected Properties ===========================*/

        protected override HashSet<string> ApplyGroupSequenceCategories
        {
            get { return GroupSequenceCategories; }
        }

        protected override object LockingObject
        {
            get { return Lock; }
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

        /*=========================== Protected Methods ==============================*/

        protected override void BuildTriggers()
        {
            // Every keyword is merged into the shared trigger tree under this single category
            // filter.
            var categoryFilter = new HashSet<string>() { "ReferenceNumberingKeyword" };
            foreach (var keyword in MicroDictionaries.Shared.ReferenceNumberingKeywords)
            {
                MergeTriggers(TextTriggers, keyword, categoryFilter, true, true, true, true, true, false);
                // Plural and possessive forms of each keyword are also added to a shared
                // dictionary list for use elsewhere.
                foreach (var possessivePlural in new PluralPossessiveHelper(keyword, true, true, true, false))
                {
                    MicroDictionaries.ReferenceNumberingPluralAndPossessiveKeywords.Add(possessivePlural);
                }
            }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on first access and kept in a static field, so all instances reuse one
                // sequence matcher.
                return _matchers ?? (_matchers = new ReferenceNumberingSequenceMatcher());
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        protected override SearchCriteria SearchCriteria
        {
            get { return new SearchCriteria(null, true, null, false, null); }
        }

        /*============================ Static Methods ================================*/

        protected static int MergeAutoReferenceInstances(List<TokenResult> numberingInstances)
        {
            int count = 0;
            if (numberingInstances != null)
            {
                // The walk goes backwards so RemoveAt never shifts an unvisited entry, and so a
                // chain of list items collapses into the first. For [A, L1, L2], L2 is appended to
                // L1, then L1, now holding both, is appended to A.
                for (int i = numberingInstances.Count - 1; i >= 0; i--)
                {
                    var numberingInstance = numberingInstances[i];
                    if (numberingInstance?.Tokens != null && numberingInstance.Tokens.Count > 0)
                    {
                        var pToken = numberingInstance.HeadToken as ISequentialTokenPlus;
                        // Index 0 has no predecessor, and a head token already linked to a
                        // reference element stays a separate result.
                        if (pToken != null && i > 0 && pToken.ReferenceElement == null && pToken.HasCategory("ReferenceList"))
                        {
                            var previousInstance = numberingInstances[i - 1];
                            if (previousInstance.TextSources == null || previousInstance.TextSources.Count == 0)
                            {
                                // A predecessor with no text source takes the merged instance's
                                // first token list as its only source; the list reference itself
                                // is reused.
                                previousInstance.TextSources = new List<ITokenResultPhrase>()
                                {
                                    new TokenResultPhrase() { Tokens = numberingInstance.TextSources[0].Tokens }
                                };
                            }
                            else
                            {
                                if (previousInstance.TextSources[0].Tokens == null)
                                {
                                    previousInstance.TextSources[0].Tokens = new List<IToken>();
                                }

                                // Only the first text source of each instance takes part in the
                                // merge.
                                previousInstance.TextSources[0].Tokens.AddRange(numberingInstance.TextSources[0].Tokens);
                            }
                            numberingInstances.RemoveAt(i);
                            ++count;
                        }
                    }
                }
            }
            return count;
        }

        public override List<TokenResult> ProcessTokens(
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, 
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, 
            ref int categoryId, 
            HashSet<string> excludedFromAllResults)
        {
            var result = base.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref categoryId, excludedFromAllResults);
            result.Sort(Comparisons.GetCompareTokenResultPositionAsc()); // Ensures all results are sorted in ascending token position order.
            // Sorting first makes index i-1 the preceding result in the text, which the merge
            // depends on; the merge count is not used here.
            MergeAutoReferenceInstances(result);
            return result;
        }
    }
}
