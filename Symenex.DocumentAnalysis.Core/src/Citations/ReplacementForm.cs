/*
 * Pairs a replacement text with a sort key so that forms can be ordered; CompareTo hands ordering
 * entirely to SortingCriteria, and Text plays no part in it.
 */
using System;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    public class ReplacementForm : IComparable<ReplacementForm>
    {

        public string Text;
        public IComparable SortingCriteria;

        public ReplacementForm(string text, IComparable sortingCriteria)
        {
            Text = text;
            SortingCriteria = sortingCriteria;
        }

        public int CompareTo(ReplacementForm other)
        {
            // Both keys must be non-null; the other key arrives as object, so keys of different
            // types may throw.
            return SortingCriteria.CompareTo(other.SortingCriteria);
        }
    }
}
