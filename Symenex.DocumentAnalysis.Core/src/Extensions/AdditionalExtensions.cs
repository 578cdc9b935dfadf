/*
 * Small extension helpers used by the analysis code: one turns a token's font effect, style and
 * underline into a pipe-joined key, three compare single font attributes of two tokens, and three
 * filter a list of string lists by inner list size. None of them keeps state. Each filter returns
 * a new outer list holding the same inner list objects in input order, and skips null inner lists.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Extensions
{
    public static class ISequentialTokenExtensions
    {
        /// <summary>
        /// Yields text like "effect|style|underline" built from the three font properties. A token
        /// that is not an ISequentialTokenPlus, including a null token, yields an empty string, so
        /// all such tokens share one key.
        /// </summary>
        public static string FormatIdentifier(this ISequentialToken token)
        {
            var identifier = new StringBuilder();

            var leafToken = token as ISequentialTokenPlus;
            if (leafToken != null)
            {
                identifier.Append(leafToken.FontEffect); identifier.Append("|");
                identifier.Append(leafToken.FontStyle); identifier.Append("|");
                identifier.Append(leafToken.FontUnderlineStyle);
            }
            return identifier.ToString();
        }
    }

    public static class ISequentialTokenPlusExtensions
    {
        /// <summary>
        /// Each comparer uses == on one font property only, so tokens that differ in the other two
        /// still count as equal here.
        /// </summary>
        public static bool HasTheSameFontStyle(this ISequentialTokenPlus token, ISequentialTokenPlus tokenToCompare)
        {
            return token.FontStyle == tokenToCompare.FontStyle;
        }
        public static bool HasTheSameFontUnderlineStyle(this ISequentialTokenPlus token, ISequentialTokenPlus tokenToCompare)
        {
            return token.FontUnderlineStyle == tokenToCompare.FontUnderlineStyle;
        }
        public static bool HasTheSameFontEffect(this ISequentialTokenPlus token, ISequentialTokenPlus tokenToCompare)
        {
            return token.FontEffect == tokenToCompare.FontEffect;
        }
    }

    public static class ListListOfStringExtension
    {
        // searches list size between min and max, and returns the result
        public static List<List<string>> GetLists(this List<List<string>> listOfLists, int minStringCount, int maxStringCount)
        {
            var targetLists = new List<List<string>>();
            foreach (var list in listOfLists)
            {
                // Both bounds are inclusive: with min 2 and max 3, lists of counts 1, 2, 3 and 4
                // keep only those of 2 and 3. A min greater than max keeps nothing.
                if (list != null && list.Count >= minStringCount && list.Count <= maxStringCount)
                {
                    targetLists.Add(list);
                }
            }

            return targetLists;
        }

        // returns list of list with one element
        public static List<List<string>> GetListsOneElement(this List<List<string>> listOfLists)
        {
            var targetLists = new List<List<string>>();
            foreach (var list in listOfLists)
            {
                // Same filter as GetLists with both bounds set to 1, so empty lists are dropped.
                if (list != null && list.Count == 1)
                {
                    targetLists.Add(list);
                }
            }

            return targetLists;
        }

        // returns list of list with more than one element
        public static List<List<string>> GetListsMoreThenOneElement(this List<List<string>> listOfLists)
        {
            var targetLists = new List<List<string>>();
            foreach (var list in listOfLists)
            {
                // Complement of GetListsOneElement, except that empty and null lists fall into
                // neither result.
                if (list != null && list.Count > 1)
                {
                    targetLists.Add(list);
                }
            }

            return targetLists;
        }

    }
}
