using System.Globalization;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Matches a number: digits, with thousands separators ("1,000") and one decimal point
    /// ("1,234.50", "$3.5"), or digits followed by letters and digits ("3M12", "1st"). Other
    /// dotted numbers, as in "1.1", "1.2.3" or "555.123.4567", stay in whole-number parts for
    /// CheckForDotNumbers and the phone matchers.
    /// </summary>
    public class TokenMatcherNumber : TokenMatcher
    {
        private bool _hasLetters;
        private int _dotIndex;
        private bool _dotPending;
        private bool _secondDot;
        private int _commaIndex;
        private int _digitsSinceComma;

        public TokenMatcherNumber()
        {
            StartsWithFilter = TokenMatcherStartsWithFilter.Digit;
            MatchedCategories.UnionWith(new[]
            {
                TokenCategory.MathNumber, TokenCategory.Integer, TokenCategory.WholeNumber, TokenCategory.Decimal,
                TokenCategory.IntegerWithCommas, TokenCategory.DecimalWithCommas, TokenCategory.LeadingZero,
                TokenCategory.MixedLettersAndDigits, TokenCategory.DigitFollowedByLettersAndDigits
            });
        }

        protected override TokenMatch CheckMatchSoFar(int indexSoFar, char mostRecentCharacter)
        {
            if (indexSoFar == 0)
            {
                _hasLetters = _dotPending = _secondDot = false;
                _dotIndex = _commaIndex = -1;
                _digitsSinceComma = 0;
                return char.IsDigit(mostRecentCharacter) ? TokenMatch.Exact : TokenMatch.None;
            }
            if (_secondDot)
            {
                if (char.IsDigit(mostRecentCharacter))
                {
                    LongestIndexExactMatch = _dotIndex - 1;
                }
                return TokenMatch.None;
            }
            bool afterSeparator = _dotPending || (_commaIndex >= 0 && _digitsSinceComma == 0);
            if (char.IsLetter(mostRecentCharacter))
            {
                if (_hasLetters || (_dotIndex < 0 && _commaIndex < 0))
                {
                    _hasLetters = true;
                    return TokenMatch.Exact;
                }
                return TokenMatch.None;
            }
            if (char.IsDigit(mostRecentCharacter))
            {
                if (_hasLetters || _dotIndex >= 0 || _commaIndex < 0)
                {
                    _dotPending = false;
                    return TokenMatch.Exact;
                }
                // A thousands group takes exactly three digits; a fourth undoes the comma.
                _digitsSinceComma++;
                if (_digitsSinceComma > 3)
                {
                    LongestIndexExactMatch = _commaIndex - 1;
                    return TokenMatch.None;
                }
                return _digitsSinceComma == 3 ? TokenMatch.Exact : TokenMatch.Partial;
            }
            if (_hasLetters || afterSeparator)
            {
                return TokenMatch.None;
            }
            if (mostRecentCharacter == ',' && _dotIndex < 0 && (_commaIndex < 0 ? indexSoFar <= 3 : _digitsSinceComma == 3))
            {
                _commaIndex = indexSoFar;
                _digitsSinceComma = 0;
                return TokenMatch.Partial;
            }
            if (mostRecentCharacter == '.' && (_commaIndex < 0 || _digitsSinceComma == 3))
            {
                if (_dotIndex >= 0)
                {
                    _secondDot = true;
                    return TokenMatch.Partial;
                }
                // Otherwise a decimal point is taken only after thousands groups ("1,234.50") or
                // after a currency symbol ("$3.50", "$ 3.50"): "1.1" stays 1 . 1, which CheckForDotNumbers
                // joins into the DotNumber the numbering and reference matchers read.
                IToken previousToken = Context?.PreviousToken;
                if (_commaIndex < 0 && !(previousToken != null && previousToken.Text.Length == 1 && char.GetUnicodeCategory(previousToken.Text[0]) == UnicodeCategory.CurrencySymbol))
                {
                    return TokenMatch.None;
                }
                _dotIndex = indexSoFar;
                _dotPending = true;
                return TokenMatch.Partial;
            }
            return TokenMatch.None;
        }

        public override void Matched(IToken token)
        {
            string text = token.Text;
            if (text.ContainsAny(char.IsLetter))
            {
                token.AddCategories(TokenCategory.MixedLettersAndDigits, TokenCategory.DigitFollowedByLettersAndDigits);
                return;
            }
            token.AddCategories(TokenCategory.MathNumber);
            bool hasCommas = text.Contains(',');
            if (text.Contains('.'))
            {
                token.AddCategories(TokenCategory.Decimal);
                if (hasCommas)
                {
                    token.AddCategories(TokenCategory.DecimalWithCommas);
                }
            }
            else if (hasCommas)
            {
                token.AddCategories(TokenCategory.IntegerWithCommas);
            }
            else
            {
                token.AddCategories(TokenCategory.Integer, TokenCategory.WholeNumber);
            }
            if (text.Length > 1 && text[0] == '0')
            {
                token.AddCategories(TokenCategory.LeadingZero);
            }
            if (decimal.TryParse(text, NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal value))
            {
                token.NumericValue = value;
            }
        }
    }
}
