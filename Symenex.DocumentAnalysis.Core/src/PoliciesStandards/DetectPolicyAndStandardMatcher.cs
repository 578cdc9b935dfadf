/*
 * Finds policy and standard names in token streams for the PolicyStandard group. Triggers come
 * from the shared PoliciesAndStandards word list and go into one static tree that every instance
 * shares. The base matcher reports each hit through OnMatch, which drops any hit that sits right
 * next to a capitalized, mixed-case or uppercase token of the same sentence.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.PoliciesStandards
{
    internal class DetectPolicyAndStandardMatcher : MatcherBase
    {
        /// <summary>
        /// These neighbour categories void a match; any one of them on the token just before or
        /// just after the hit is enough.
        /// </summary>
        private static readonly string[] NotValidSurroundedCategories = new []{"Capitalized", "MixedCase", "Uppercase"};

        /// <summary>
        /// These fields are static, so every instance reads the same trigger tree and hands the
        /// base class the same lock object.
        /// </summary>
        private static readonly object Lock = new object();
        private static TextTreeNode _textTriggers;

        protected override object LockingObject => Lock;

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            var combos = new HashSet<string> { "PolicyStandardPart" };
            foreach (string s in MicroDictionaries.Shared.PoliciesAndStandards)
            {
                MergeTriggers(TextTriggers, s, combos, true, true, true, true, true);
            }
        }

        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.PolicyStandard].GroupNameId;
        protected override string GroupNameId
        {
            get { return GrpName; }
        }

        protected override string GroupCategory
        {
            get { return "PolicyStandardPart"; }
        }

        private static readonly HashSet<string> MatchCategories = new HashSet<string>{"PolicyStandard"};
        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        protected override TokenResult OnMatch(List<ISequentialTokenPlus> match)
        {
            return IsValidMatch(match) ? base.OnMatch(match) : null;
        }

        /// <summary>
        /// The match must not be empty. Example: in "see the Internal ISO 9001 rules", a
        /// capitalized "Internal" just before the hit, in the same sentence, rejects it; if that
        /// token ended the previous sentence, the hit stands.
        /// </summary>
        private static bool IsValidMatch(List<ISequentialTokenPlus> match)
        {
            int matchLength = match.Count;
            ISequentialToken prev = match[0].Previous;
            ISequentialToken after = match[matchLength - 1].Next;

            int sentenceNumber = match[0].SentenceNumber;

            if(prev != null && prev.HasCategory(NotValidSurroundedCategories) && sentenceNumber == prev.SentenceNumber)
            {
                return false;
            }

            if(after != null && after.HasCategory(NotValidSurroundedCategories) && sentenceNumber == after.SentenceNumber)
            {
                return false;
            }

            return true;
        }
    }
}
