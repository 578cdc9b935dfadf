/*
 * Matches candidate section headings against sets of keywords loaded for one category.
 * Configuration arrives one word at a time through Load, or as a row of columns through
 * ProcessSectionHeaderColumns. That method groups a row's words into one WordSet and reads
 * optional level-enforcement and MustMatch settings from it. GetSectionHeadings uses each stored
 * word as a lookup key into the text-indexed tokens and expands each hit to its paragraph. It
 * keeps the paragraphs that IsMatch accepts against any of the word sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    public class SectionHeadingsByKeywordsComparer : SectionHeadingsComparer
    {
        #region Constants
        /// <summary>
        /// Marker in a configuration column that sets how many words of a row's WordSet are enough
        /// for a match, instead of all of them.
        /// </summary>
        private const string MustMatchNumberOfKeywordsKeyword = "MustMatch";
        #endregion Constants

        #region Data
        /// <summary>
        /// Each entry is one alternative: a heading matches if it satisfies any single set. The
        /// list is created lazily by WordsForComparison.
        /// </summary>
        private List<WordSet> _wordsForComparison;
        #endregion Data

        public override ComparerStyle ComparerStyleUsed { get { return ComparerStyle.Keywords; } }

        #region Constructors and Destructors
        public SectionHeadingsByKeywordsComparer(string category) : base(category)
        {
        }
 
        #endregion Constructors and Destructors

        #region Helpers
        private List<WordSet> WordsForComparison { get { return _wordsForComparison ?? (_wordsForComparison = new List<WordSet>()); } }

        /// <summary>
        /// Splits the value on '[', ':' and ']' and tries to parse every piece as an integer.
        /// Non-numeric pieces, such as the keyword itself, are ignored, and if several pieces are
        /// numbers the last one wins. For example, "MustMatch:2" splits into "MustMatch" and "2"
        /// and sets the requirement to 2.
        /// </summary>
        private void ProcessMustMatchValue(WordSet wordSet, string mustMatchValue)
        {
            if ((wordSet != null) && (!string.IsNullOrEmpty(mustMatchValue)))
            {
                string[] mustMatchValues = mustMatchValue.Split(new char[] { '[', ':', ']' });
                foreach (string value in mustMatchValues)
                {
                    int mustMatchNumberOfWords;
                    if (int.TryParse(value, out mustMatchNumberOfWords))
                    {
                        wordSet.NumberOfWordsRequiredForMatch = mustMatchNumberOfWords;
                    }
                }
            }
        }

        protected override void Load(string wordForComparison)
        {
            WordsForComparison.Add(new WordSet(wordForComparison));
        }

        /// <summary>
        /// Each non-empty column is either a setting or a word. The level-enforcement keyword is
        /// tested first, so a column containing both keywords is treated only as level enforcement.
        /// The keyword tests run on the raw column, while the cleaned text is what gets stored or
        /// parsed. A row with no plain words adds no WordSet, even if it carried a MustMatch value.
        /// </summary>
        public override void ProcessSectionHeaderColumns(List<string> wordsForComparison)
        {
            if (wordsForComparison != null)
            {
                WordSet wordSet = new WordSet();
                foreach (string wordForComparison in wordsForComparison)
                {
                    if (!string.IsNullOrEmpty(wordForComparison))
                    {
                        string cleanedWordForComparison = RemoveEnclosingPunctuation(wordForComparison);
                        if (wordForComparison.Contains(LevelsEnforcedKeyword))
                        {
                            ProcessLevelEnforcement(cleanedWordForComparison);
                        }
                        else if (wordForComparison.Contains(MustMatchNumberOfKeywordsKeyword))
                        {
                            ProcessMustMatchValue(wordSet, cleanedWordForComparison);
                        }
                        else
                        {
                            wordSet.Add(cleanedWordForComparison);
                        }
                    }
                }

                if (wordSet.Count > 0)
                    WordsForComparison.Add(wordSet);
            }
        }

        /// <summary>
        /// Tests every word set in turn and returns true on the first one that matches. A set
        /// matches early once its NumberOfWordsRequiredForMatch, when not -1, is reached. Otherwise
        /// the matched-token count must equal the set's size. Counting is per token, so a repeated
        /// word counts each time. With a three-word set and MustMatch 2, the second matching token
        /// returns true; without a threshold, three matching tokens are needed.
        /// </summary>
        public override bool IsMatch(List<ISequentialToken> tokens)
        {
            if (tokens != null)
            {
                foreach (WordSet wordSet in WordsForComparison)
                {
                    int matchCount = 0;
                    foreach (ISequentialToken token in tokens)
                    {
                        if ((token != null) && wordSet.Contains(token.Text))
                        {
                            matchCount++;
                            if ((wordSet.NumberOfWordsRequiredForMatch != -1) && (matchCount >= wordSet.NumberOfWordsRequiredForMatch)) 
                                return true;
                        }
                    }

                    // Reached after all tokens have been scanned. With no threshold, this requires
                    // as many matching tokens as the set has words.
                    if (matchCount == wordSet.Count)
                        return true;
                }
            }

            return false;
        }

        public override List<List<ISequentialToken>> GetSectionHeadings(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, Shared.MeetsCriteria meetsHeadingCriteria)
        {
            if (sortedTokensByText != null)
            {
                List<List<ISequentialToken>> sectionHeadings = new List<List<ISequentialToken>>();
                // Ids of the first token of every paragraph already examined, so a paragraph
                // reached through several keywords is evaluated only once.
                HashSet<int> ids = new HashSet<int>();
                foreach (WordSet wordSet in WordsForComparison)
                {
                    foreach (string wordForComparison in wordSet)
                    {
                        List<ISequentialTokenPlus> matchingTokens;
                        if (sortedTokensByText.TryGetValue(wordForComparison, out matchingTokens))
                        {
                            foreach (ISequentialTokenPlus matchingToken in matchingTokens)
                            {
                                List<ISequentialToken> section_tokens = Shared.GetParagraphIfAllTokensMeetPlusCriteria(matchingToken, meetsHeadingCriteria);
                                if ((section_tokens != null) && (section_tokens.Count > 0) && !ids.Contains(section_tokens[0].Id) && SectionHeadingsMatcher.IsSectionHeading(section_tokens))
                                {
                                    // The id is recorded before IsMatch runs, so a paragraph that
                                    // fails here is not tried again when a later keyword or word
                                    // set leads back to it. IsMatch already checks all sets, so a
                                    // retry would give the same result.
                                    ids.Add(section_tokens[0].Id);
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

            // Null only when no text index is supplied; otherwise the result is a list, possibly
            // empty.
            return null;
        }
        #endregion Helpers
    }
}
