namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    using System.Collections.Generic;
    using NaturalLanguageProcessor;
    using Symenex.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using static Symenex.DocumentAnalysis.Core.Common.Shared;

    /// <summary>
    /// Base for heading matchers of one category; each one keeps the zero-based outline levels at
    /// which its headings are accepted, level 0 by default.
    /// </summary>
    public abstract class SectionHeadingsComparer
    {
        private const string CategoryNone = "None";

        private const string LevelsEnforcedAllKeyword = "All";

        protected const string LevelsEnforcedKeyword = "LevelsEnforced";

        // Level numbering is subtracted by 1, because the numbering for the hierarchy is zero based
        // the display convention is one based (Level0 -> Level1, Level1 -> Level2, etc.).
        private const int ReferenceLevelOffset = 1;

        private const int SectionHeadingDefaultAllowedLevel = 0;  // Level numbering is zero based.

        private static readonly HashSet<string> ReferenceNumberingCategories =
            new HashSet<string>(References.Raw.Cache.Reference.NumberingCategoriesForNumberReferences)
                                { "ReferenceNumberingKeyword",
                                 "ReferenceNumbering",
                                 "NumberingList",
                                 "ReferenceList",
                                 "NumberingKeyWord",
                                 "NumberingTyped",
                                 "Integer",
                                 "DotNumber" };

        private HashSet<int> _levelsOfEnforcement = null;

        public enum ComparerStyle
        {
            Unknown = 0,
            Any = 1,
            Keywords = 2,
            Phrase = 3
        }

        /// <summary>
        /// The type of comparison that this comparer performs. Required so that
        /// SectionHeadingComparerCache functions correctly. 
        /// </summary>
        public abstract SectionHeadingsComparer.ComparerStyle ComparerStyleUsed { get; }

        public string Category { get; private set; }

        private HashSet<int> LevelsOfEnforcement
        {
            get
            {
                return  _levelsOfEnforcement ?? ( _levelsOfEnforcement = new HashSet<int>());
            }
        }

        protected SectionHeadingsComparer(string category)
        {
            // An empty or null category is stored as "None", so Category is never empty.
            Category = string.IsNullOrEmpty(category) ? CategoryNone : category;

            SetDefaultLevelEnforcement();
        }

        private void SetDefaultLevelEnforcement()
        {
            LevelsOfEnforcement.Clear();
            LevelsOfEnforcement.Add(SectionHeadingDefaultAllowedLevel);
        }

        protected void ProcessLevelEnforcement(string levelsToEnforce)
        {
            if(!string.IsNullOrEmpty(levelsToEnforce))
            {
                // The separators strip the bracket, colon, comma and space notation, so
                // "LevelsEnforced: [1, 3]" yields the integers 1 and 3 among empty and keyword
                // terms.
                string[] split = levelsToEnforce.Split(new char[] { '[', ':', ',', ' ', ']' });

                bool clear = false;

                foreach (string term in split)
                {
                    int level;
                    if(int.TryParse(term, out level))
                    {
                        // The default level is cleared only once the first number is found, so a
                        // value with no numbers keeps level 0 and several numbers accumulate
                        // instead of replacing each other.
                        if(!clear)
                        {
                            LevelsOfEnforcement.Clear();
                            clear = true;
                        }

                        // Converts the one-based value from the file to the zero-based hierarchy
                        // level, so 1 becomes 0 and 3 becomes 2.
                        level -= ReferenceLevelOffset;
                        LevelsOfEnforcement.Add(level);
                    }
                    else if(term.Equals(LevelsEnforcedAllKeyword))
                    {
                        LevelsOfEnforcement.Clear();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes punctuation that surrounds the entire line. Works when there 
        /// is just one text string in the line, as well.
        /// </summary>
        protected string RemoveEnclosingPunctuation(string stringToClean)
        {
            string stringToReturn = stringToClean;

            if (!string.IsNullOrEmpty(stringToClean))
            {
                TokenLinkedList tokens = Tokenizer.StandardBaseline(stringToClean);

                // If the headerKeyword begins and ends with brackets or parentheses, then remove them.
                string punctuationToMatch;
                // More than two tokens are required, so a lone bracket pair such as "()" or a
                // two-token string is returned unchanged.
                if ((tokens?.Count > 2) && 
                    StringHelper.EnclosingPunctuationPairStrings.TryGetValue(tokens.First.Text, out punctuationToMatch) &&
                    tokens.Last.Text == punctuationToMatch)
                {
                    tokens.Remove(tokens.First);
                    tokens.Remove(tokens.Last);
                    // Only one enclosing pair is removed; "((Term))" becomes "(Term)".
                    stringToReturn = tokens.GetCombinedText();
                }
            }

            return stringToReturn;
        }

        /// <summary>
        /// Iterates through Section Heading Columns.
        /// </summary>
        public virtual void ProcessSectionHeaderColumns(List<string> columns)
        {
            if (columns != null)
            {
                foreach (string columnText in columns)
                {
                    if (!string.IsNullOrEmpty(columnText))
                    {
                        string cleanText = RemoveEnclosingPunctuation(columnText);

                        // The raw column is tested, not the cleaned one, so a bracketed level
                        // setting is still recognised; such a column is never loaded as heading
                        // text.
                        if(columnText.Contains(LevelsEnforcedKeyword))
                        {
                            ProcessLevelEnforcement(cleanText);
                            continue;
                        }

                        Load(cleanText);
                    }
                }
            }
        }

        protected List<ISequentialToken> GetCleanedSectionHeading(List<ISequentialToken> tokens)
        {
            if (tokens != null)
            {
                List<ISequentialToken> heading = new List<ISequentialToken>();

                // Remove ReferenceCategory tokens from front of heading.
                int firstIndex = 0;                
                // If every token is numbering or punctuation, firstIndex stays 0 and the whole
                // list is kept.
                for (int i = 0; i < tokens.Count; i++)
                {
                    if (!tokens[i].HasCategory(ReferenceNumberingCategories) && !StringHelper.IsPunctuation(tokens[i].Text))
                    {
                        firstIndex = i;
                        break;
                    }
                }

                // Remove end punctuation from the heading.
                int lastIndex = tokens.Count - 1;

                // The loop stops above firstIndex, so the first kept token is never trimmed even
                // when it is punctuation.
                for (int i = lastIndex; i > firstIndex; i--)
                {
                    if (!StringHelper.IsPunctuation(tokens[i].Text))
                    {
                        break;
                    }

                    lastIndex = i - 1;
                }

                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    heading.Add(tokens[i]);
                }

                return heading;
            }

            return null;
        }

        public bool SupportsLevel(int level)
        {
            return LevelsOfEnforcement.Contains(level);
        }

        public bool HasNoLevels()
        {
            return (LevelsOfEnforcement.Count == 0);
        }

        protected abstract void Load(string words);

        /// <param name="sortedTokensByText">sentenceForComparison keyed by Text.</param>
        /// <param name="sortedTokensByCategory">sentenceForComparison keyed by Category.</param>
        /// <param name="meetsHeadingCriteria">
        /// The function that determines if a sentence is a sectionHeading.
        /// When null, only the <see cref="ComparerStyle">SectionHeadingComparer</see> will
        /// determine it.
        /// </param>
        public abstract List<List<ISequentialToken>> GetSectionHeadings(
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
            MeetsCriteria meetsHeadingCriteria);

        /// <summary>
        /// Overridden by derived classes to determine if a sentence 
        /// is a Section Heading.
        /// None currently require tokens to be in the initial sentence constraint
        /// state, but this allows the option. 
        /// </summary>
        /// <param name="tokens">The tokens for a sentence.</param>
        public abstract bool IsMatch(List<ISequentialToken> tokens);
    }
}
