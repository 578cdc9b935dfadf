using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Matches a word: a letter followed by letters and digits. An apostrophe (and an underscore
    /// when AllowUnderscore is set) is taken only between two letters or digits, so "don't" is one
    /// word while the quote in "dogs'" is left for MergeApostropheAtEnd.
    /// </summary>
    public class TokenMatcherLetter : TokenMatcher
    {
        /// <summary>
        /// Also marks a word that is a well-formed Roman numeral, with its value.
        /// </summary>
        public bool CheckForRoman { get; set; }
        public bool AllowUnderscore { get; set; }

        private bool _joinerPending;

        public TokenMatcherLetter()
        {
            StartsWithFilter = TokenMatcherStartsWithFilter.Letter;
            MatchedCategories.UnionWith(new[]
            {
                TokenCategory.Word, TokenCategory.Uppercase, TokenCategory.Lowercase, TokenCategory.Capitalized, TokenCategory.MixedCase,
                TokenCategory.MixedLettersAndDigits, TokenCategory.LetterFollowedByDigitsAndLetters, TokenCategory.SingleLetter,
                TokenCategory.RepeatingLetter, TokenCategory.DoubleLowercaseLetters, TokenCategory.DoubleUppercaseLetters, TokenCategory.RomanNumeral
            });
        }

        protected override TokenMatch CheckMatchSoFar(int indexSoFar, char mostRecentCharacter)
        {
            if (indexSoFar == 0)
            {
                _joinerPending = false;
                return char.IsLetter(mostRecentCharacter) ? TokenMatch.Exact : TokenMatch.None;
            }
            if (char.IsLetterOrDigit(mostRecentCharacter))
            {
                _joinerPending = false;
                return TokenMatch.Exact;
            }
            if (!_joinerPending && (mostRecentCharacter.IsApostrophe() || (AllowUnderscore && mostRecentCharacter == '_')))
            {
                _joinerPending = true;
                return TokenMatch.Partial;
            }
            return TokenMatch.None;
        }

        public override void Matched(IToken token)
        {
            string text = token.Text;
            token.AddCategories(TokenCategory.Word);
            string wordCase = NaturalWordHelper.Case(text);
            if (wordCase.Length > 0)
            {
                token.AddCategories(wordCase);
            }
            if (text.ContainsAnyDigits())
            {
                token.AddCategories(TokenCategory.MixedLettersAndDigits, TokenCategory.LetterFollowedByDigitsAndLetters);
            }
            else if (text.Length == 1)
            {
                token.AddCategories(TokenCategory.SingleLetter);
            }
            else if (text.ContainsOnly(c => c == text[0]))
            {
                token.AddCategories(TokenCategory.RepeatingLetter);
                if (text.Length == 2)
                {
                    token.AddCategories(char.IsLower(text[0]) ? TokenCategory.DoubleLowercaseLetters : TokenCategory.DoubleUppercaseLetters);
                }
            }
            if (CheckForRoman)
            {
                int value = RomanNumeralValue(text);
                if (value > 0)
                {
                    token.AddCategories(TokenCategory.RomanNumeral);
                    token.NumericValue = value;
                }
            }
        }

        /// <summary>
        /// The value a list marker counts as: a Roman numeral its value, a letter its place in the
        /// alphabet ("b" is 2, "aa" is 27), and anything else its NumericValue. "i" reads as Roman;
        /// the other one-letter numerals ("c", "v", "x"...) read as letters.
        /// </summary>
        public static decimal GetNumericValue(IToken token)
        {
            string text = token.Text;
            if (token.HasCategory(TokenCategory.RomanNumeral) && (text.Length > 1 || text == "i" || text == "I"))
            {
                return RomanNumeralValue(text);
            }
            if (token.HasCategory(TokenCategory.SingleLetter, TokenCategory.RepeatingLetter) && text.Length > 0)
            {
                return 26 * (text.Length - 1) + char.ToLowerInvariant(text[0]) - 'a' + 1;
            }
            return token.NumericValue;
        }

        /// <summary>
        /// The value of a Roman numeral written all in one case and in its canonical form, else 0,
        /// which keeps "IIII", "IC" or "XCX" out.
        /// </summary>
        private static int RomanNumeralValue(string text)
        {
            if (string.IsNullOrEmpty(text) || (text != text.ToUpperInvariant() && text != text.ToLowerInvariant()))
            {
                return 0;
            }
            int value = SimpleConversions.FromRomanNumerals(text);
            return SimpleConversions.ToRomanNumerals(value) == text.ToUpperInvariant() ? value : 0;
        }
    }
}
