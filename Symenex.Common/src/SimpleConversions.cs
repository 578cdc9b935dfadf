using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Symenex.Common {

  public static class SimpleConversions {

    //-----------------------------------------------------------------------------------------------

    public static bool TryParseHexadecimal(string source, out int value, bool allowLeadingDollarSign = true, bool allowLeadingX = true, bool allowLeadingU = true, bool failOnTrailingInvalidCharacters = true) {
      // Skips leading blanks and at most one prefix, then adds up digits until the first character
      // that is not hex. Example: "  $1F " skips two blanks and the $, 1 gives 1, F gives 31, and
      // the trailing blank is allowed, so the result is true with 31. "1G" stops at G with value 1
      // and fails unless failOnTrailingInvalidCharacters is false. value keeps its partial sum
      // even when false is returned.
      bool ret = false;
      value = 0;
      if (!string.IsNullOrEmpty(source)) {
        int i = 0, len = source.Length;
        // Skip leading blanks...
        for (; ((i < len) && (char.IsWhiteSpace(source[i]))); ++i) ;
        if (i < len) {
          // First see if we're allowing the starting $ to indicate a hexadecimal value...
          if (allowLeadingDollarSign && (source[i] == '$'))
            ++i;
          // Check to see if we're allowing 0x (or in some cases 0X)...
          else if (allowLeadingX && (source[i] == '0') && ((i + 1) < len) && ((source[i + 1] == 'X') || (source[i + 1] == 'x')))
            i += 2;
          // Check to see if we're allowing \u (or in some cases \U)...
          else if (allowLeadingU && (source[i] == '\\') && ((i + 1) < len) && ((source[i + 1] == 'U') || (source[i + 1] == 'u')))
            i += 2;

          // Now hunt upward to the end of the encoded number...
          if (i < len) {
            // Each prefix check needs a second character, so a lone "0" reaches this loop as the
            // digit 0. A prefix with nothing after it, such as "0x", never gets here and fails.
            for (; (i < len); ++i) {
              char src = source[i];
              if ((src >= '0') && (src <= '9')) {
                value *= 16;
                value += ((int) src) - ((int) '0');
                ret = true;
              } else if ((src >= 'A') && (src <= 'F')) {
                value *= 16;
                value += (((int) src) - ((int) 'A')) + 10;
                ret = true;
              } else if ((src >= 'a') && (src <= 'f')) {
                value *= 16;
                value += (((int) src) - ((int) 'a')) + 10;
                ret = true;
              } else
                break;
            }

            // Peek ahead to see if we skipped any trailing blanks...
            if (ret && failOnTrailingInvalidCharacters) {
              // Only whitespace may follow the digits. ret can be true here only if at least one
              // digit was read.
              for (; (i < len); ++i) {
                if (!(char.IsWhiteSpace(source[i]))) {
                  ret = false;
                  break;
                }
              }
            }
          }
        }
      }
      return ret;
    }

    public static bool IsHexadecimal(string source, bool allowLeadingDollarSign = true, bool allowLeadingX = true) {
      return TryParseHexadecimal(source, out _, allowLeadingDollarSign, allowLeadingX);
    }

    public static bool IsHexDigit(char character) {
      return ((character >= '0') && (character <= '9')) || ((character >= 'A') && (character <= 'F')) || ((character >= 'a') && (character <= 'f'));
    }

    //-----------------------------------------------------------------------------------------------

    public const string BooleanTrue = "true";
    public const string Boolean1 = "1";
    public const string BooleanOn = "on";
    public const string BooleanFalse = "false";
    public const string Boolean0 = "0";
    public const string BooleanOff = "off";

    public static string ToString(bool value) {
      return value ? BooleanTrue : BooleanFalse;
    }

    public static bool ToBoolean(string value, bool defaultValue = false) {
      // Exact matches are tried first. Anything else is trimmed and lowercased, so " On " gives
      // true, while "yes" or "2" gives defaultValue.
      if (!string.IsNullOrEmpty(value)) {
        switch (value) {
          case Boolean1:
          case BooleanTrue:
          case BooleanOn:
            return true;
          case Boolean0:
          case BooleanFalse:
          case BooleanOff:
            return false;
          default:
            value = value.Trim().ToLower();
            switch (value) {
              case Boolean1:
              case BooleanTrue:
              case BooleanOn:
                return true;
              case Boolean0:
              case BooleanFalse:
              case BooleanOff:
                return false;
            }
            break;
        }
      }
      return defaultValue;
    }

    //-----------------------------------------------------------------------------------------------

    public static decimal RoughToDecimal(string source, decimal defaultValue = 0M, char numberDecimalSeparator = '.') {
      if (!(string.IsNullOrEmpty(source))) {
        decimal value;
        // InvariantInfo is read-only, so a writable clone takes the custom decimal separator.
        NumberFormatInfo format = (NumberFormatInfo) NumberFormatInfo.InvariantInfo.Clone();
        format.NumberDecimalSeparator = numberDecimalSeparator.ToString();
        // A full parse is tried first; it uses the invariant culture with numberDecimalSeparator.
        if (decimal.TryParse(source, NumberStyles.Number, format, out value))
          return value;
        // If the full parse fails, leading characters are skipped until a digit or the separator
        // appears, and a minus found there is kept. Example: "USD 1,234.50" becomes "1234.50", and
        // "abc-12x.5y.3" becomes "-12.53".
        StringBuilder builder = new StringBuilder(source.Length);
        int i = 0;
        char c;
        while (i < source.Length) {
          c = source[i];
          if ((char.IsDigit(c)) || (c == numberDecimalSeparator))
            break;
          else {
            ++i;
            if (c == '-') {
              builder.Append(c);
              break;
            }
          }
        }
        bool hasNumberSeparator = false;
        // After that point, every character other than a digit or the first separator is dropped,
        // including later minus signs, later separators and group separators.
        while (i < source.Length) {
          c = source[i];
          if (char.IsDigit(c))
            builder.Append(c);
          else if ((c == numberDecimalSeparator) && (!(hasNumberSeparator))) {
            hasNumberSeparator = true;
            builder.Append(c);
          }
          ++i;
        }
        if (decimal.TryParse(builder.ToString(), NumberStyles.Number, format, out value))
          return value;
      }
      return defaultValue;
    }

    //-----------------------------------------------------------------------------------------------

    public static readonly Dictionary<char, int> RomanNumeralsAndValues = new Dictionary<char, int> {
      {'I', 1},
      {'V', 5},
      {'X', 10},
      {'L', 50},
      {'C', 100},
      {'D', 500},
      {'M', 1000},
      {'i', 1},
      {'v', 5},
      {'x', 10},
      {'l', 50},
      {'c', 100},
      {'d', 500},
      {'m', 1000}
    };

    /// <summary>
    /// Greedy table ordered from largest to smallest, with each subtractive pair placed between its
    /// neighbours so that ToRomanNumerals picks it before the smaller single letter.
    /// </summary>
    private static readonly List<Tuple<int, string>> RomanNumeralsPieces = new List<Tuple<int, string>> {
      Tuple.Create(1000, "M"), 
      Tuple.Create(900, "CM"), 
      Tuple.Create(500, "D"), 
      Tuple.Create(400, "CD"), 
      Tuple.Create(100, "C"), 
      Tuple.Create(90, "XC"),
      Tuple.Create(50, "L"),
      Tuple.Create(40, "XL"),
      Tuple.Create(10, "X"), 
      Tuple.Create(9, "IX"), 
      Tuple.Create(5, "V"), 
      Tuple.Create(4, "IV"), 
      Tuple.Create(1, "I")
    };

    public static int GetRomanNumeral(char digit, int defaultValue = 0) {
      if (!(RomanNumeralsAndValues.TryGetValue(digit, out int value)))
        return defaultValue;
      return value;
    }

    public static int FromRomanNumerals(string source) {
      int result = 0;
      if (!string.IsNullOrEmpty(source)) {
        int length = source.Length, index = 0, last = 0, roman;
        while ((index < length) && (char.IsWhiteSpace(source[index])))
          ++index;
        while (index < length) {
          roman = GetRomanNumeral(source[index], 0);
          // A blank or non-Roman character adds nothing and ends the scan, so "XIZ" gives 11.
          // Leading blanks are skipped, but a trailing blank stops the scan.
          if (roman <= 0)
            index = length;
          else
            ++index;
          if ((index >= length) || (roman >= GetRomanNumeral(source[index], 0))) {
            result += roman - last;
            last = 0;
          } else
            last = roman - last;
        }
      }
      return result;
    }

    public static string ToRomanNumerals(int value) {
      string result = string.Empty;
      // Each pass restarts at the top of the table and takes the largest piece that fits: 1994
      // becomes M, CM, XC, IV, which is "MCMXCIV". Zero or a negative value gives an empty string.
      // There is no upper bound, so 4000 gives "MMMM".
      while (value > 0) {
        foreach (Tuple<int, string> piece in RomanNumeralsPieces) {
          if (value >= piece.Item1) {
            value -= piece.Item1;
            result += piece.Item2;
            break;
          }
        }
      }
      return result;
    }

    public static bool IsRomanNumeral(char character) {
      // Both upper- and lowercase letters count, since the table holds both.
      return RomanNumeralsAndValues.ContainsKey(character);
    }

    //-----------------------------------------------------------------------------------------------

  }

}
