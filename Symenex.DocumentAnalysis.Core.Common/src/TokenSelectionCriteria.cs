/*
 * Bundles the settings for choosing the next token: ignored categories, the single-line rule, and
 * punctuation skipping with exception texts. Properties are set only in the constructor.
 * SearchCriteria.SelectNextToken reads them, both for the search's own criteria and for a criteria
 * returned by a comparer.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class TokenSelectionCriteria
    {
        public HashSet<string> CategoriesIgnored { get; private set; }
        public bool SingleLineRestriction { get; private set; }
        public bool PunctuationIgnored { get; private set; }
        public HashSet<string> PunctuationIgnoredExceptions { get; private set; }

        public TokenSelectionCriteria(HashSet<string> categoriesIgnored, bool singleLineRestriction, 
            bool punctuationIgnored, HashSet<string> punctuationIgnoredExceptions = null)
        {
            CategoriesIgnored = categoriesIgnored;
            SingleLineRestriction = singleLineRestriction;
            PunctuationIgnored = punctuationIgnored;
            PunctuationIgnoredExceptions = punctuationIgnoredExceptions;
        }

        /// <summary>
        /// Returns false for a null or empty string, or when there is no exception set. Otherwise
        /// it tests the string against the exception texts that SelectNextToken compares with token
        /// text.
        /// </summary>
        public bool PunctuationIgnoredExeptionsContains(string category)
        {
            return string.IsNullOrEmpty(category) == false && PunctuationIgnoredExceptions != null && PunctuationIgnoredExceptions.Contains(category);
        }
    }
}
