/*
 * Independent string helpers for Word text and telemetry; they share no state beyond the two
 * static character sets.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The switches of a field code by their letter, as FieldCodeHelper reads them.
        /// </summary>
        public static Dictionary<char, string> GetCodesFromFieldString(this string fieldText) =>
            FieldCodeHelper.GetCodesFromFieldString(fieldText);

        public static Stream ToStream(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // The writer is left undisposed because disposing it would close the stream returned
            // to the caller; it writes UTF-8 without a byte order mark.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(source);
            writer.Flush();
            // Rewinding lets the caller read from the first byte.
            stream.Position = 0;
            return stream;
        }

        public static bool ContainsIgnoringCase(this String source, string value)
        {
            // An empty value is found at index 0 and so returns true; a null source throws.
            return CultureInfo.InvariantCulture.CompareInfo.IndexOf(source, value, CompareOptions.IgnoreCase) >= 0;
        }

        public static string NormalizeQuotesAndHyphens(this string text)
        {
            var result = new StringBuilder();
            foreach (char c in text)
            {
                // Every character in Quotes, single quotes included, becomes a straight double
                // quote, so an apostrophe inside a word turns into one too.
                if (Quotes.Contains(c))
                {
                    result.Append('"');
                }
                else if (Symenex.Common.StringHelper.HyphenCharacters.Contains(c))
                {
                    result.Append('-');
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        private static readonly char[] LineBreakCharacters = new[] { '\v' };
        private static readonly HashSet<char> Quotes = new HashSet<char> { '"', '\'', '‘', '’', '“', '”', '«', '»' };

        public static string RemoveLineBreaks(this string text)
        {
            string result;

            if (text.Contains('\v'.ToString()))
            {
                // RemoveEmptyEntries collapses runs of breaks and drops leading and trailing ones;
                // text made only of vertical tabs yields an empty string.
                var parts = text.Split(LineBreakCharacters, StringSplitOptions.RemoveEmptyEntries);
                result = parts.Length > 0 ? parts[0] : string.Empty;

                for (int i = 1; i < parts.Length; i++)
                {
                    char t0idx = parts[i - 1].Last();
                    char t1Idx = parts[i].First();

                    // Characters.Space is added only when neither side of the break already has
                    // whitespace or a non-breaking space: foo, break, bar gets one inserted, while
                    // foo, space, break, bar keeps just its own.
                    if (!char.IsWhiteSpace(t0idx) && t0idx != Characters.SpaceNonbreaking &&
                        !char.IsWhiteSpace(t1Idx) && t1Idx != Characters.SpaceNonbreaking)
                    {
                        result += Characters.Space;
                    }

                    result += parts[i];
                }
            }
            else
            {
                result = text;
            }

            return result;
        }

        public static string CleanForTelemetry(this string text)
        {
            // CRLF pairs are replaced first so that each becomes one space; a lone carriage return
            // is left as it is.
            return text.Replace("\r\n", " ")
                       .Replace("\n", " ");
        }
    }
}
