/*
 * Holds a case-insensitive set of words together with how many of them must match. The default
 * count, -1, equals NumberOfWordsRequiredForMatchAll. The single-word constructor adds the word
 * only when it is non-empty.
 */
namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    using System.Collections.Generic;
    using System;

    public class WordSet : HashSet<string>
    {
        public const int NumberOfWordsRequiredForMatchAll = -1;

        private const int NumberOfWordsRequiredForMatchDefault = -1;

        public int NumberOfWordsRequiredForMatch { get; set; }

        public WordSet() : base(StringComparer.OrdinalIgnoreCase)
        {
            NumberOfWordsRequiredForMatch = NumberOfWordsRequiredForMatchDefault;
        }

        public WordSet(string wordForComparison) : base(StringComparer.OrdinalIgnoreCase)
        {
            NumberOfWordsRequiredForMatch = NumberOfWordsRequiredForMatchDefault;

            if (!string.IsNullOrEmpty(wordForComparison))
            {
                Add(wordForComparison);
            }
        }
    }
}
