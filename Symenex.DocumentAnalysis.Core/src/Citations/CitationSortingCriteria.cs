/*
 * Orders capitalization variants: more occurrences first, then earlier text index, then lower
 * footnote index. CitationGrouper raises Occurrences after construction as it counts matching
 * citations.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class CitationSortingCriteria : IComparable
    {
        public int Occurrences;
        public int TextIndex;
        public int FootnoteIndex;

        public CitationSortingCriteria(int occurrences, int textIndex, int footnoteIndex)
        {
            Occurrences = occurrences;
            TextIndex = textIndex;
            FootnoteIndex = footnoteIndex;
        }

        /// <summary>
        /// Example: (3, 10, 0) sorts before (1, 5, 0) because occurrences compare in reverse; at
        /// equal occurrences (2, 4, 1) sorts before (2, 9, 0). Any other object makes this instance
        /// sort first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is CitationSortingCriteria other)
            {
                if (Occurrences.CompareTo(other.Occurrences) == 0)
                {
                    if (TextIndex.CompareTo(other.TextIndex) == 0)
                    {
                        return FootnoteIndex.CompareTo(other.FootnoteIndex);
                    }
                    else
                    {
                        return TextIndex.CompareTo(other.TextIndex);
                    }
                }
                else
                {
                    return other.Occurrences.CompareTo(Occurrences);
                }
            }

            return -1;
        }
    }
}
