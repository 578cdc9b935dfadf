/*
 * Matches candidate section headings whose whole cleaned text equals one of the phrases loaded for
 * a category, ignoring case. GetSectionHeadings tokenizes each phrase and uses its first token's
 * text as the lookup key into the text-indexed tokens. It expands every hit to its paragraph and
 * keeps those that pass both IsSectionHeading and IsMatch.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    internal  class SectionHeadingsByPhraseComparer : SectionHeadingsComparer
    {
        #region Data
        private HashSet<string> _wordsForComparison;
        #endregion Data

        public override ComparerStyle ComparerStyleUsed { get { return ComparerStyle.Phrase; } }

        #region Constructors and Destructors
        public SectionHeadingsByPhraseComparer(string category) : base(category)
        {
        }

        #endregion Constructors and Destructors

        #region Helpers
 
        /// <summary>
        /// Case-insensitive set, so phrases that differ only in letter case are stored once and
        /// comparisons ignore case.
        /// </summary>
        private HashSet<string> WordsForComparison { get { return _wordsForComparison ?? (_wordsForComparison = new HashSet<string>(StringComparer.OrdinalIgnoreCase)); } }

        protected override void Load(string wordForComparison)
        {
            if (!string.IsNullOrEmpty(wordForComparison))
                WordsForComparison.Add(wordForComparison);
        }

        /// <summary>
        /// The cleaned heading tokens are joined with single spaces, and the result must equal a
        /// stored phrase exactly apart from case. Partial or contained phrases do not match. If the
        /// joined text is "General Provisions", only a stored phrase of those two words matches,
        /// not "Provisions" alone.
        /// </summary>
        private bool IsMatch(List<ISequentialToken> tokens, StringComparison stringComparison)
        {
            List<ISequentialToken> textTokens = GetCleanedSectionHeading(tokens);
            if (textTokens != null)
            {
                string comparisonText = TokenHelper.GetCombinedText(textTokens, " ", null, null, true, true);
                if (!string.IsNullOrEmpty(comparisonText))
                {
                    foreach (string wordForComparison in WordsForComparison)
                    {
                        if (!string.IsNullOrEmpty(wordForComparison) && string.Compare(wordForComparison, comparisonText, stringComparison) == 0)
                            return true;
                    }
                }
            }

            return false;
        }

        public override bool IsMatch(List<ISequentialToken> tokens)
        {
            return IsMatch(tokens, StringComparison.OrdinalIgnoreCase);
        }

        public override List<List<ISequentialToken>> GetSectionHeadings(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, Shared.MeetsCriteria meetsHeadingCriteria)
        {
            if (sortedTokensByText != null)
            {
                List<List<ISequentialToken>> sectionHeadings = new List<List<ISequentialToken>>();
                foreach (string wordForComparison in WordsForComparison)
                {
                    // Only the phrase's first token is used to find candidates. The full phrase is
                    // checked later by IsMatch against the whole paragraph.
                    TokenLinkedList tokens = Tokenizer.StandardBaseline(wordForComparison);
                    if (tokens != null && tokens.Count > 0)
                    {
                        List<ISequentialTokenPlus> matchingTokens;
                        if (sortedTokensByText.TryGetValue(tokens.First.Text, out matchingTokens))
                        {
                            foreach (ISequentialTokenPlus matchingToken in matchingTokens)
                            {
                                List<ISequentialToken> section_tokens = Shared.GetParagraphIfAllTokensMeetPlusCriteria(matchingToken, meetsHeadingCriteria);
                                // IsSectionHeading also rejects an empty paragraph, since it
                                // requires at least one token.
                                if ((section_tokens != null) && SectionHeadingsMatcher.IsSectionHeading(section_tokens))
                                {
                                    if (IsMatch(section_tokens))
                                    {
                                        sectionHeadings.Add(section_tokens);
                                    }
                                }
                            }
                        }
                    }
                }

                return sectionHeadings;
            }

            return null;
        }
        #endregion Helpers
    }
}
