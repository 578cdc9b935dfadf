using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Terms.Instances
{
    /// <summary>
    /// Text helpers for comparing the written form of a defined term with its instances.
    /// </summary>
    internal static class FormsHelper
    {
        /// <summary>
        /// Removes trademark, copyright and registered signs; the spaces left around a removed
        /// sign collapse to one, so "Term ® Name" gives "Term Name".
        /// </summary>
        internal static string RemoveSigns(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var result = new StringBuilder(text.Length);
            foreach (var character in text)
            {
                if (Characters.TrademarkCopyRightEtcCharacters.Contains(character))
                {
                    continue;
                }

                if (character == ' ' && (result.Length == 0 || result[result.Length - 1] == ' '))
                {
                    continue;
                }

                result.Append(character);
            }

            return result.ToString().TrimEnd(' ');
        }

        /// <summary>
        /// The tokens other than the signs, in order.
        /// </summary>
        internal static List<IToken> WithoutSigns(IEnumerable<IToken> tokens)
        {
            return tokens.Where(token => token != null && !Characters.TrademarkCopyRightEtcStrings.Contains(token.Text)).ToList();
        }
    }
}
