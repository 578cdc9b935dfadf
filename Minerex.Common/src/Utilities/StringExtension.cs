/*
 * String extension methods used by the quote checks. The main path is getCountOfCharsInString,
 * which finds each wanted char with IndexOfAny and can drop those that isCharBeingUsedAsApostrophe
 * accepts. The other methods are small first-char, last-char and replace-first helpers with null
 * or empty guards. The last two swap char 31 for CHAR_SPECIAL_NULL and back.
 */
using Minerex.Common.Data;
using System;
using System.Text.RegularExpressions;
using static Minerex.Common.Data.CheckQuotesStructs;

namespace Minerex.Common.Utilities {

    public static class StringExtension {

        /// <summary>
        /// True only for a char set between a letter or digit on the left and one or two letters or
        /// digits on the right, followed by a non-letter or the string end. Example: "it's fine" at
        /// index 2 gives true. A first or last index is never an apostrophe.
        /// </summary>
        public static bool isCharBeingUsedAsApostrophe (this String theString, int indexOfCharToCheck)
        {
            if (indexOfCharToCheck <= 0 || indexOfCharToCheck >= (theString.Length - 1))
                return false;

            if (Char.IsLetterOrDigit(theString[indexOfCharToCheck - 1]) == false)
            {
                return false;
            }


            if (Char.IsLetterOrDigit(theString[indexOfCharToCheck + 1]) == false)
            {
                return false;
            }


            int offset = 1;
            while (offset <= 3 && indexOfCharToCheck + offset < theString.Length)
            {
                if (Char.IsLetterOrDigit(theString[indexOfCharToCheck + offset]) == false)
                {
                    // Once offset passes 3, the result is false, so a longer
                    // tail such as "o'clock" is not treated as an apostrophe.
                    if ( offset - 1 <= 2 )
                    {
                        return true;
                    }
                }
                else
                {
                    offset++;
                }
            }

            // The text ended after at most two letters, e.g. "don't" at the very end.
            return indexOfCharToCheck + offset >= theString.Length && offset - 1 <= 2;
        }

        /// <summary>
        /// Counts every occurrence of any char in charsToCount, and can leave out apostrophes.
        /// Example: "don't 'x'" with only a straight quote and IgnoreQuotesUsedAsApostrophes gives
        /// 2, because index 3 is an apostrophe while index 6 (space before it) and index 8 (last
        /// char) are counted.
        /// </summary>
        public static int getCountOfCharsInString(this String theString, Char[] charsToCount, IgnoreRulesForChars irc)
        {
            if (theString == null || theString == Constants.STRING_EMPTY)
                return 0;

            int cntAll = 0;
            int actualCount = 0;
            while (cntAll >= 0 && cntAll < theString.Length)
            {
                cntAll = theString.IndexOfAny(charsToCount, cntAll);

                if (cntAll >= 0)
                {
                    actualCount++;
                    // Stepping past the hit keeps IndexOfAny from finding the same char again;
                    // cntAll - 1 below is the hit itself.
                    cntAll++;

                    switch (irc)
                    {
                        case IgnoreRulesForChars.IgnoreQuotesUsedAsApostrophes:
                            if (isCharBeingUsedAsApostrophe(theString, cntAll - 1))
                            {
                                actualCount--;
                            }

                            break;

                        case IgnoreRulesForChars.NoRule:
                            break;
                    }
                }
            }

            return actualCount;
        }

        public static char FirstWordCharacter(this String input)
        {
            // Returns the first char matching the regex \w, which takes letters, digits and
            // underscore; CHAR_NULL when there is none.
            if (input.Length <= 0) return Constants.CHAR_NULL;

            Match m = Regex.Match(input, @"\w");

            if (!String.IsNullOrEmpty(m.Value))
            {
                return m.Value[0];
            }
            else
            {
                return Constants.CHAR_NULL;
            }
        }

        public static String ReplaceFirst(this String input, String oldValue, String newValue)
        {
            // Ordinal search and only the first hit is replaced. Example:
            // "a-b-c".ReplaceFirst("-","+") gives "a+b-c".
            int position = input.IndexOf(oldValue, StringComparison.Ordinal);
            if (position < 0)
            {
                return input;
            }
            return input.Substring(0, position) + newValue + input.Substring(position + oldValue.Length);
        }

        public static char LastCharacter(this String input) {
            if (String.IsNullOrEmpty(input)) { return Constants.CHAR_NULL; }
            return input[input.Length - 1];
        }

        public static String RemoveLastCharacter(this String input) {
            if (String.IsNullOrEmpty(input)) { return input; }
            return input.Remove(input.Length - 1);
        }

        /// <summary>
        /// With false, char 31 becomes CHAR_SPECIAL_NULL, which putBackSpecialCharEquivFromMSWord
        /// can turn back. With true, it is removed and cannot be restored.
        /// </summary>
        public static String replaceMSWordSpecChar(this String theText, bool replaceWithNullCharacters)
        {
            //replace the chr(31) in MS Word with special character defined
            char origChr = System.Convert.ToChar(31);

            String ss = theText;
            if (replaceWithNullCharacters == false)
            {
                char newChr = Constants.CHAR_SPECIAL_NULL;
                ss = theText.Replace(origChr, newChr);
            }
            else
            {
                // need to go back to the earlier behavior (because the rest of the code fails to accomodate this)
                ss = theText.Replace(origChr.ToString(), Constants.STRING_EMPTY);
            }


            return ss;
        }

        public static String putBackSpecialCharEquivFromMSWord(this String theText)
        {
            char origChr = System.Convert.ToChar(31);
            char newChr = Constants.CHAR_SPECIAL_NULL; // '¬';

            // Any CHAR_SPECIAL_NULL already in the text before the first swap also becomes char 31
            // here.
            return theText.Replace(newChr, origChr);
        }
    }
}
