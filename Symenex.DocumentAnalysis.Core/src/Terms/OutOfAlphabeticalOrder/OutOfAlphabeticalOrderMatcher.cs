using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Terms.OutOfAlphabeticalOrder
{
    /// <summary>
    /// Checks that the terms listed in each definitions section or table follow alphabetical
    /// order. The longest run of terms already in order is kept; every other term is out of
    /// order, so in "Agreement, Zone, Business Day, Closing" only "Zone" is reported.
    /// </summary>
    internal static class OutOfAlphabeticalOrderMatcher
    {
        /// <summary>
        /// Copies of the out-of-order definitions, with an ExpressionLevel of 1. Each group and
        /// each of its subgroups is checked on its own.
        /// </summary>
        internal static List<TokenResult> ProcessTokens(List<DefinitionGroup> definitionGroups)
        {
            var results = new List<TokenResult>();
            if (definitionGroups != null)
            {
                foreach (var group in definitionGroups.Where(g => g != null))
                {
                    AddOutOfOrder(group.TermDefinitions, results);
                    results.AddRange(ProcessTokens(group.Subgroups));
                }
            }

            return results;
        }

        private static void AddOutOfOrder(List<TokenResult> definitions, List<TokenResult> results)
        {
            var terms = definitions?.Where(d => d != null).ToList() ?? new List<TokenResult>();
            if (terms.Count < 2)
            {
                return;
            }

            var keys = terms.Select(t => GetSortKey(t.Text)).ToList();

            // longest[i]: length of the longest in-order run ending at i; previous[i]: its prior term.
            var longest = new int[keys.Count];
            var previous = new int[keys.Count];
            var end = 0;
            for (int i = 0; i < keys.Count; i++)
            {
                longest[i] = 1;
                previous[i] = -1;
                for (int j = 0; j < i; j++)
                {
                    if (string.CompareOrdinal(keys[j], keys[i]) <= 0 && longest[j] + 1 > longest[i])
                    {
                        longest[i] = longest[j] + 1;
                        previous[i] = j;
                    }
                }

                if (longest[i] > longest[end])
                {
                    end = i;
                }
            }

            var inOrder = new HashSet<int>();
            for (int i = end; i >= 0; i = previous[i])
            {
                inOrder.Add(i);
            }

            for (int i = 0; i < terms.Count; i++)
            {
                if (!inOrder.Contains(i))
                {
                    var result = terms[i].GetCopy();
                    result.ExpressionLevel = 1;
                    results.Add(result);
                }
            }
        }

        /// <summary>
        /// Lowercase letters, digits and single spaces only, so quotes and marks around a term do
        /// not change its place.
        /// </summary>
        private static string GetSortKey(string text)
        {
            var key = new StringBuilder();
            foreach (var character in text ?? string.Empty)
            {
                if (char.IsLetterOrDigit(character))
                {
                    key.Append(char.ToLowerInvariant(character));
                }
                else if (char.IsWhiteSpace(character) && key.Length > 0 && key[key.Length - 1] != ' ')
                {
                    key.Append(' ');
                }
            }

            return key.ToString().TrimEnd();
        }
    }
}
