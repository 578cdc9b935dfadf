using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// Small token tests shared by the matchers.
    /// </summary>
    public static class SemanticAides
    {
        /// <summary>
        /// True for a missing token or one whose text is all punctuation.
        /// </summary>
        public static bool IsPunctuationOrNull(IToken token)
        {
            return token == null || token.Text.IsPunctuation();
        }

        /// <summary>
        /// True for a footnote or endnote reference mark: the tokenizer gives such a token an
        /// anchor and the FootnoteEndnote category.
        /// </summary>
        public static bool IsFootnoteOrEndnoteReference(ISequentialTokenPlus token)
        {
            return token != null && (token.Anchor != null || token.HasCategory(TokenCategory.FootnoteEndnote));
        }

        /// <summary>
        /// The items common to every set; a null set counts as empty, no sets give an empty result.
        /// </summary>
        public static HashSet<T> IntersectAll<T>(IEnumerable<IEnumerable<T>> sets)
        {
            HashSet<T> result = null;
            foreach (var set in sets)
            {
                if (result == null)
                {
                    result = new HashSet<T>(set ?? new T[0]);
                }
                else
                {
                    result.IntersectWith(set ?? new T[0]);
                }
            }
            return result ?? new HashSet<T>();
        }

        /// <summary>
        /// The items of the first list that every other list also holds by comparer, kept in the
        /// first list's order; a null list counts as empty, no lists give an empty result.
        /// </summary>
        public static List<T> IntersectAll<T>(this IEnumerable<IEnumerable<T>> lists, IEqualityComparer<T> comparer)
        {
            HashSet<T> result = null;
            foreach (var list in lists)
            {
                if (result == null)
                {
                    result = new HashSet<T>(list ?? new T[0], comparer);
                }
                else
                {
                    result.IntersectWith(list ?? new T[0]);
                }
            }
            return result == null ? new List<T>() : new List<T>(result);
        }
    }
}
