/*
 * Base for the Oxford-comma matchers. It supplies the trigger tree, the group id and the search
 * settings that both the hits and suggestions matchers share. BuildTriggers merges four dictionary
 * lists into one text tree, tagging entries with "OCT", "OCE", "OCEWT" or "OCET" according to the
 * list they come from. The group sequence categories and ignored categories are empty sets, and no
 * punctuation is excluded from group sequences. Derived classes supply the sequence matchers and
 * ApplySecondaryLogic.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using Environment = System.Environment;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    public abstract class OxfordCommaMatcherBase : PatternMatcherBase
    {
        /// <summary>
        /// Never filled here, so the group sequence category set is always empty.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>();
        private static readonly string GrpNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.OxfordComma].GroupNameId;
        private static readonly HashSet<string> CategoriesIgnored = new HashSet<string>();
        /// <summary>
        /// The field is static on a non-generic class, so every derived matcher reads and writes
        /// the same single trigger tree.
        /// </summary>
        private static TextTreeNode _textTriggers = null;

        /// <summary>
        /// Runs on the output of ProcessTokens; OxfordCommaMatcherHits returns its input unchanged.
        /// </summary>
        public abstract List<TokenResult> ApplySecondaryLogic(List<TokenResult> results);

        protected override HashSet<string> ApplyGroupSequenceCategories
        {
            get
            {
                return GroupSequenceCategories;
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
        /// All four lists are merged with identical flags, so entries differ only by category. A
        /// phrase that appears in more than one list gets merged under each list's category.
        /// </summary>
        protected override void BuildTriggers()
        {
            HashSet<string> categories = new HashSet<string> { "OCT" };

            foreach (string trigger in MicroDictionaries.Shared.OxfordCommaTriggers)
            {
                MergeTriggers(TextTriggers, trigger, categories, true, false, true, true, true, false);
            }

            categories = new HashSet<string> { "OCE" };

            foreach (string exclusion in MicroDictionaries.Shared.OxfordCommaSentenceStartExclusions)
            {
                MergeTriggers(TextTriggers, exclusion, categories, true, false, true, true, true, false);
            }

            categories = new HashSet<string> { "OCEWT" };
            foreach (string exclusion in MicroDictionaries.Shared.OxfordCommaSentenceStartExclusionWordTrigger)
            {
                MergeTriggers(TextTriggers, exclusion, categories, true, false, true, true, true, false);
            }
            
            categories = new HashSet<string> { "OCET" };
            foreach (string exclusion in MicroDictionaries.Shared.OxfordCommaSentenceStartExclusionsTriggered)
            {
                MergeTriggers(TextTriggers, exclusion, categories, true, false, true, true, true, false);
            }
        }

        protected override HashSet<string> GroupSequenceExcludedPunctuations
        {
            get
            {
                return null;
            }
        }

        protected override string GroupNameId
        {
            get
            {
                return GrpNameId;
            }
        }

        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // A new SearchCriteria is built on each read, with the empty CategoriesIgnored
                // set.
                return new SearchCriteria(null, true, categoriesIgnored: CategoriesIgnored);
            }
        }
    }
}
