/*
 * Two MatchEvaluator-shaped helpers that Regex.Replace can use to shrink each match to its first
 * or last character.
 */
using System.Text.RegularExpressions;

namespace Minerex.Common.Utilities
{
    public static class CheckQuoteHelpers
    {
        public static string keepFirstCharacter(Match m)
        {
            return m.ToString()[0].ToString();
        }

        public static string keepLastCharacter(Match m)
        {
            return m.ToString()[m.Length - 1].ToString();
        }
    }
}
