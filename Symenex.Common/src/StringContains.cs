/*
 * Classifies each character of a string once and keeps the counts in readonly fields: letters by
 * case, Roman numeral letters, digits, whitespace, four connective punctuation marks and
 * everything else. It also derives a connective total and letters-only and digits-only flags. A
 * null or empty string leaves every count at zero and both flags false.
 */
using System;

namespace Symenex.Common {

  public class StringContains {

    //-------------------------------------------------------

    public readonly int Uppercase;
    public readonly int Lowercase;
    public readonly int Letters;
    /// <summary>
    /// True only for a non-empty string made of letters alone: "Abc" qualifies, "Ab c" and "Ab1" do
    /// not.
    /// </summary>
    public readonly bool LettersOnly;
    public readonly int RomanNumerals;
    public readonly int Digits;
    public readonly bool DigitsOnly;
    public readonly int WhiteSpace;
    public readonly int Underscores;
    public readonly int Dashes;
    public readonly int Periods;
    public readonly int Commas;
    public readonly int ConnectiveSymbols;
    public readonly int OtherSymbols;

    //-------------------------------------------------------

    public StringContains(string source) {
      if (string.IsNullOrEmpty(source))
        return;

      string str = source;
      for (int i = 0; i < str.Length; i++) {
        char character = str[i];
        if (char.IsLetter(character)) {
          ++Letters;
          if (char.IsUpper(character)) {
            ++Uppercase;
          } else {
            // Any letter that is not uppercase counts here, including letters that have no case.
            ++Lowercase;
          }
          // Counts letters that are Roman digits in either case: "Mix" counts M, i and x, giving
          // 3.
          if (SimpleConversions.IsRomanNumeral(character)) {
            ++RomanNumerals;
          }
        } else if (char.IsDigit(character)) {
          ++Digits;
        } else if (char.IsWhiteSpace(character)) {
          ++WhiteSpace;
        } else {
          switch (character) {
            case '_':
              ++Underscores;
              break;
            case '-':
              ++Dashes;
              break;
            case '.':
              ++Periods;
              break;
            case ',':
              ++Commas;
              break;
            default:
              ++OtherSymbols;
              break;
          }
        }
      }

      // Example: "IV-2" gives Letters 2, Uppercase 2, RomanNumerals 2, Digits 1, Dashes 1 and
      // ConnectiveSymbols 1, so both flags are false.
      ConnectiveSymbols = Underscores + Dashes + Periods + Commas;
      LettersOnly = (Letters > 0) && (Digits == 0) && (ConnectiveSymbols == 0) && (OtherSymbols == 0) && (WhiteSpace == 0);
      DigitsOnly = (Digits > 0) && (Letters == 0) && (ConnectiveSymbols == 0) && (OtherSymbols == 0) && (WhiteSpace == 0);
    }

    //-------------------------------------------------------


  }

}
