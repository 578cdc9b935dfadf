/*
 * Gives token sequences helpers that build normalized text, append one token's content onto
 * another, and find the first token of a line by walking Next and Previous links and comparing
 * LineNumber.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
    internal static class SequentialTokenExtensions
    {
        /// <summary>
        /// Each non-null token the predicate does not skip is passed through
        /// RemovePluralAndPossessive and joined with single spaces; a null sequence returns an
        /// empty string.
        /// </summary>
        internal static string GetCombinedTextNormalized(this IEnumerable<IToken> collection, Predicate<IToken> skipToken = null)
        {
            if (collection != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var formToken in collection)
                {
                    if (formToken != null && (skipToken == null || !skipToken(formToken)))
                    {
                        string text = NaturalWordHelper.RemovePluralAndPossessive(formToken.Text);
                        sb.Append(text + " ");
                    }
                }
                // Drops the trailing space; with no kept tokens the length is already zero. If the
                // helper returns "x" and "y", the result is "x y".
                sb.Length = sb.Length > 0 ? sb.Length - 1 : 0;
                return sb.ToString();
            }
            return string.Empty;
        }

        internal static void ConcatenateTo(this ISequentialToken source, ISequentialToken target, bool keepExistingCategories)
        {
            // A null target is ignored, and so is a token concatenated to itself.
            if (target != null && target != source)
            {
                target.Text += source.Text;
                target.NumericValue += source.NumericValue;
                // The source's spacing flags replace the target's because the source text now
                // forms the end of the target.
                target.HasWhiteSpaceAfter = source.HasWhiteSpaceAfter;
                target.HasTabAfter = source.HasTabAfter;
                // An existing target tag wins; the source tag only fills an empty one.
                if (target.Tag == null)
                {
                    target.Tag = source.Tag;
                }
                if (keepExistingCategories && source.Categories != null)
                {
                    try
                    {
                        lock(source.Categories)
                        {
                            target.MergeCategories(source.Categories);
                        }
                    }
                    catch(Exception) 
                    { }
                }
            }
        }

        internal static ISequentialToken GetNextParagraphStartingToken(this ISequentialToken source)
        {
            if (source != null)
            {
                while (source.Next != null && source.Next.LineNumber == source.LineNumber)
                {
                    source = source.Next;
                }

                if (source.Next != null)
                {
                    return source.Next;
                }
            }

            return null;
        }

        internal static ISequentialToken GetCurrentParagraphStartingToken(this ISequentialToken source)
        {
            if (source != null)
            {
                while (source.Previous != null && source.Previous.LineNumber == source.LineNumber)
                {
                    source = source.Previous;
                }
                return source;
            }
            return null;
        }
    }
}
