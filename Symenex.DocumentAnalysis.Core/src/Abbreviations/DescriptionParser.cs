using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Finds the description that an abbreviation stands for. Read backwards, every letter and
    /// digit of the abbreviation must appear in order in the description, and its first one must
    /// begin a word there: "ABC" fits "Alpha Beta Company" and "Agreement for Bulk Cargo". The
    /// shortest such description is taken, and it holds at most as many words as the abbreviation
    /// has characters plus <see cref="AbbreviationDescription.MaxDescriptionWordsNotRepresentedInAbbreviation"/>.
    /// </summary>
    internal static class DescriptionParser<T> where T : class, ISequentialToken
    {
        /// <summary>
        /// Text that ends the search for a description before an inline definition.
        /// </summary>
        private static readonly HashSet<string> DescriptionStops = new HashSet<string> { ".", ";", ":", "!", "?", "(", ")", "[", "]" };

        /// <summary>
        /// For an inline definition match such as "(ABC)", looks for its description in the words
        /// just before it on the same line. Null when none fits.
        /// </summary>
        internal static List<T> Parse(List<T> definitionTokens)
        {
            if (definitionTokens == null || definitionTokens.Count == 0 || definitionTokens[0] == null)
            {
                return null;
            }

            var abbreviationTokens = new Abbreviation.EnumerableDelimiterlessAbbreviation(definitionTokens).OfType<T>().ToList();
            var maxWords = AbbreviationDescription.GetMaxDescriptionCount(abbreviationTokens);

            var candidates = new List<T>();
            var words = 0;
            var opening = definitionTokens[0];
            for (var token = opening.Previous as T; token != null && words < maxWords; token = token.Previous as T)
            {
                if (token.LineNumber != opening.LineNumber || DescriptionStops.Contains(token.Text))
                {
                    break;
                }

                candidates.Insert(0, token);
                if (!token.Text.IsPunctuation())
                {
                    words++;
                }
            }

            var start = FindDescriptionStart(candidates, abbreviationTokens);
            return start < 0 ? null : candidates.GetRange(start, candidates.Count - start);
        }

        /// <summary>
        /// Index of the description token where the abbreviation starts to be spelled out, or -1
        /// when the description does not fit the abbreviation.
        /// </summary>
        internal static int Validate(List<T> descriptionTokens, List<T> abbreviationTokens)
        {
            if (descriptionTokens == null || abbreviationTokens == null ||
                descriptionTokens.Count(token => token != null && !token.Text.IsPunctuation()) > AbbreviationDescription.GetMaxDescriptionCount(abbreviationTokens))
            {
                return -1;
            }

            return FindDescriptionStart(descriptionTokens.Where(token => token != null).ToList(), abbreviationTokens);
        }

        private static int FindDescriptionStart(List<T> descriptionTokens, List<T> abbreviationTokens)
        {
            var shortForm = string.Concat(abbreviationTokens.Where(token => token != null).Select(token => token.Text))
                .Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray();

            // Trailing punctuation such as a closing quote or comma is not part of the description.
            var count = descriptionTokens.Count;
            while (count > 0 && descriptionTokens[count - 1].Text.IsPunctuation())
            {
                count--;
            }

            if (shortForm.Length == 0 || count == 0)
            {
                return -1;
            }

            // The words joined by single spaces; tokenOfCharacter maps each character back to its token.
            var longForm = new StringBuilder();
            var tokenOfCharacter = new List<int>();
            for (var i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    longForm.Append(' ');
                    tokenOfCharacter.Add(i);
                }

                foreach (var character in descriptionTokens[i].Text ?? string.Empty)
                {
                    longForm.Append(char.ToLowerInvariant(character));
                    tokenOfCharacter.Add(i);
                }
            }

            var longIndex = longForm.Length - 1;
            for (var shortIndex = shortForm.Length - 1; shortIndex >= 0; shortIndex--)
            {
                var character = shortForm[shortIndex];
                while (longIndex >= 0 && (longForm[longIndex] != character ||
                       (shortIndex == 0 && longIndex > 0 && char.IsLetterOrDigit(longForm[longIndex - 1]))))
                {
                    longIndex--;
                }

                if (longIndex < 0)
                {
                    return -1;
                }

                if (shortIndex > 0)
                {
                    longIndex--;
                }
            }

            return tokenOfCharacter[longIndex];
        }
    }
}
