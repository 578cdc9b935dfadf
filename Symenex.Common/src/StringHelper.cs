using System;
using System.Collections.Generic;
using System.Text;


namespace Symenex.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// This test returns whether the specified character matches the condition.
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        public delegate bool CharacterTest(char character);

        #region Character and string constants
        /// <summary>
        /// Line feed.
        /// </summary>
        public const char Linefeed = '\n';
        /// <summary>
        /// Carriage return.
        /// </summary>
        public const char CarriageReturn = '\r';
        /// <summary>
        /// The character returned when reading beyond the end of a string.
        /// </summary>
        public const char EndOfStringCharacter = '\0';
        /// <summary>
        /// Tab.
        /// </summary>
        public const char Tab = '\t';
        /// <summary>
        /// Non-breaking space.
        /// </summary>
        public const char SpaceNonBreaking = '\u00A0';
        public const char DoubleQuoteChar = '"';
        public const char SingleQuoteChar = '\'';
        public const char GraveAccentQuoteChar = '`';
        public const char LeftCurlySingleQuoteChar = '‘';
        public const char RightCurlySingleQuoteChar = '’';
        public const char LeftCurlyDoubleQuoteChar = '“';
        public const char RightCurlyDoubleQuoteChar = '”';
        public const char LeftFrenchCurlyDoubleQuoteChar = '«';
        public const char RightFrenchCurlyDoubleQuoteChar = '»';
        public const char LeftBracketChar = '[';
        public const char RightBracketChar = ']';
        public const char LeftBraceChar = '{';
        public const char RightBraceChar = '}';
        public const char LeftParenthesisChar = '(';
        public const char RightParenthesisChar = ')';
        public const char LessThanChar = '<';
        public const char GreaterThanChar = '>';
        public const string DoubleQuoteString = "\"";
        public const string SingleQuoteString = "'";
        public const string GraveAccentQuoteString = "`";
        public const string LeftCurlyDoubleAngleQuoteString = "«";
        public const string RightCurlyDoubleAngleQuoteString = "»";
        public const string LeftCurlyDoubleQuoteString = "“";
        public const string RightCurlyDoubleQuoteString = "”";
        public const string LeftCurlySingleAngleQuoteString = "‹";
        public const string RightCurlySingleAngleQuoteString = "›";
        public const string LeftCurlySingleQuoteString = "‘";
        public const string RightCurlySingleQuoteString = "’";
        public const string LeftBracketString = "[";
        public const string RightBracketString = "]";
        public const string LeftBraceString = "{";
        public const string RightBraceString = "}";
        public const string LeftParenthesisString = "(";
        public const string RightParenthesisString = ")";
        public const string LessThanString = "<";
        public const string GreaterThanString = ">";
        #endregion Character and string constants

        /// <summary>
        /// Returns a new string that has all instances of the specified character removed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="character"></param>
        /// <returns></returns>
        public static string RemoveCharacter(this string source, char character)
        {
            if (!string.IsNullOrEmpty(source))
            {
                if (source.Contains(character))
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (char c in source)
                    {
                        if (c != character)
                        {
                            sb.Append(c);
                        }
                    }
                    return sb.ToString();
                }
                return source;
            }
            return string.Empty;
        }
        #region new static string NormalizeCurly
        /// <summary>
        /// Replaces curly quotes with straight quotes (no support for prime or grave, just the typical).
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public static string NormalizeCurly(this string original)
        {
            string retVal = original ?? string.Empty;
            if (!string.IsNullOrEmpty(original))
            {
                for (int i = 0; i < retVal.Length; i++)
                {
                    // 0x2018 is the lowest of the four curly quotes handled below, so any
                    // character under it cannot match a case and the switch is skipped.
                    if (retVal[i] >= 0x2018) // then possible curly
                    {
                        // Each case rewrites every occurrence in the whole string at once. A later
                        // index that held the same quote then already holds a straight quote, and
                        // the case does not fire again.
                        switch (retVal[i])
                        {
                            case LeftCurlyDoubleQuoteChar:
                                // Replace swaps one character for one character, so the length
                                // stays the same and index i remains valid for the rest of the
                                // loop.
                                retVal = retVal.Replace(LeftCurlyDoubleQuoteChar, DoubleQuoteChar);
                                break;
                            case RightCurlyDoubleQuoteChar:
                                retVal = retVal.Replace(RightCurlyDoubleQuoteChar, DoubleQuoteChar);
                                break;
                            case LeftCurlySingleQuoteChar:
                                retVal = retVal.Replace(LeftCurlySingleQuoteChar, SingleQuoteChar);
                                break;
                            case RightCurlySingleQuoteChar:
                                retVal = retVal.Replace(RightCurlySingleQuoteChar, SingleQuoteChar);
                                break;
                        }
                    }
                }
            }
            return retVal;
        }
        #endregion public static string NormalizeCurly(string original)

        #region public static string SubstringSafe(this string source, int startIndex, int length = int.MaxValue)
        /// <summary>
        /// Gets the requested substring, keeping the start and length within the boundaries of the source.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="startIndex"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string SubstringSafe(this string source, int startIndex, int length = int.MaxValue)
        {
            // Null and empty input always yield string.Empty, whatever the start or length.
            if (!string.IsNullOrEmpty(source))
            {
                // If the start is busted, bring it back into range
                if (startIndex < 0)
                {
                    // Handles it in the event that the start is NEGATIVE
                    length += startIndex;
                    startIndex = 0;
                    // If there are no length characters left, return an empty string
                    if (length <= 0)
                    {
                        return string.Empty;
                    }
                }
                // Use max length or total length to determine boundary
                int safeLength = source.Length - startIndex;
                // Make sure the string is not exhausted
                if (length > safeLength)
                {
                    length = safeLength;
                }
                // If there are remaining characters past the offset, send it off
                if (length > 0)
                {
                    // At this point 0 <= startIndex <= source.Length and 0 < length <=
                    // source.Length - startIndex, so Substring cannot throw.
                    return source.Substring(startIndex, length);
                }
            }
            return string.Empty;
        }
        #endregion public static string SubstringSafe(this string source, int startIndex, int length = int.MaxValue)

        #region  public static int CountLines(string source, int defaultIfNullOrEmpty = 0)
        /// <summary>
        /// Counts the lines in the source (delimited by \cr, \lf, or \cr+\lf)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="defaultIfNullOrEmpty"></param>
        /// <returns></returns>
        public static int CountLines(this string source, int defaultIfNullOrEmpty = 0, int startingIndex = 1)
        {
            // A single line break is not counted when it is read. It is held in a flag until the
            // next character shows whether it pairs into CR+LF, LF+CR or stands alone.
            int totalLines = startingIndex;
            if(string.IsNullOrEmpty(source))
            {
                totalLines = defaultIfNullOrEmpty;
            }
            else
            {
                bool hasLF = false;
                bool hasCR = false;
                foreach(char c in source)
                {
                    if (c == Linefeed)
                    {   // If we've already found a LF, or CR
                        // A second break while one is pending closes the pending one. For "\r\n"
                        // the first break is counted here and hasCR is cleared, so the pair counts
                        // as one line. For "\n\n", hasLF stays set, so the second LF is counted
                        // later as its own line.
                        if(hasLF || hasCR)
                        {
                            totalLines++;
                            // Only the opposite flag is cleared. A repeated LF leaves hasLF set,
                            // so "a\n\nb" counts 3 lines.
                            hasCR = false;
                        }
                        else
                        {   // save as flag to double lf-cr
                            hasLF = true;
                        }
                    }
                    else if (c == CarriageReturn)
                    {
                        // Mirror of the linefeed branch: "\n\r" counts once, while "\r\r" leaves
                        // hasCR set so that each CR counts.
                        if (hasLF || hasCR)
                        {
                            totalLines++;
                            hasLF = false;
                        }
                        else
                        {   // save as flag to double cr-lf
                            hasCR = true;
                        }
                    }
                    else if (hasLF || hasCR)
                    {   // if we had a lf or cr, and then found a plain character, reset and count
                        totalLines++;
                        hasLF = false;
                        hasCR = false;
                    }
                }
                // A string that ends on a lone break, or on an unpaired second break, still counts
                // that break here. For example, "a\n" gives 2.
                if(hasLF || hasCR)
                {   // End of String will terminate the previous SINGLE lf or cr
                    totalLines++;
                }
            }
            return totalLines;
        }
        #endregion  public static int CountLines(string source, int defaultIfNullOrEmpty = 0)

        #region public static string TrimSafe(string source)
        /// <summary>
        /// Trims the source string for white space, but handles nulls and empty strings (returns string.Empty instead).
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string TrimSafe(this string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                return source.Trim();
            }
            return string.Empty;
        }
        #endregion public static string TrimSafe(string source)
        #region public static string TrimStartSafe(string source)
        /// <summary>
        /// Trims the start of the source string for white space, but handles nulls and empty strings (returns string.Empty instead).
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string TrimStartSafe(this string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                return source.TrimStart();
            }
            return string.Empty;
        }
        #endregion public static string TrimSafe(string source)

        #region public static bool EndsWith(this string source, params char[] characters)
        /// <summary>
        /// Checks the final (ending) character of the source.  Returns whether it equals the set passed in.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="character"></param>
        /// <returns></returns>
        public static bool EndsWith(this string source, params char[] characters)
        {
            if (!string.IsNullOrEmpty(source) && characters != null)
            {
                char lastChar = source[source.Length - 1];
                foreach (char c in characters)
                {
                    if (c == lastChar)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion public static bool EndsWith(this string source, params char[] characters)

        #region public static bool EndsWith(this string source, char character)
        /// <summary>
        /// Checks the final (ending) character of the source.  Returns whether it equals the character passed in.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="character"></param>
        /// <returns></returns>
        public static bool EndsWith(this string source, char character)
        {
            return !string.IsNullOrEmpty(source) && source[source.Length - 1] == character;
        }
        #endregion public static bool EndsWith(this string source, char character)

        #region public static char EndsWith(this string source)
        /// <summary>
        /// Gets the final (ending) character of the source. (Returns default value, which is '\0' if the string is null or empty)
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static char EndsWith(this string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                return source[source.Length - 1];
            }
            return '\0';
            
        }
        #endregion public static char EndsWith(this string source)


        #region public static bool EndsWith(this string source, CharacterTest test)
        /// <summary>
        /// Ends the with.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="test">The test.</param>
        /// <returns></returns>
        public static bool EndsWith(this string source, CharacterTest test)
        {
            return (test != null && test(source.EndsWith()));
        }
        #endregion public static bool EndsWith(this string source, CharacterTest test)

        #region public static string RemoveIfEndsWith(this string source, params char[] characters)
        /// <summary>
        /// Removes the last character if it exists in the characters.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="characters">The characters.</param>
        /// <returns></returns>
        public static string RemoveIfEndsWith(this string source, params char[] characters)
        {
            if (source.EndsWith(characters))
            {
                return source.SubstringSafe(0, source.Length - 1);
            }
            return source ?? string.Empty;
        }
        #endregion public static string RemoveIfEndsWith(this string source, params char[] characters)

        #region public static string RemoveIfEndsWith(this string source, string ending)
        /// <summary>
        /// Removes the ending if it exists after ending with it.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="ending">The ending.</param>
        /// <returns></returns>
        public static string RemoveIfEndsWith(this string source, string ending)
        {
            // An empty ending is rejected here, so a zero-length removal never reaches
            // SubstringSafe.
            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(ending) && source.EndsWith(ending))
            {
                // For example, "report.txt" with ending ".txt" keeps the first 6 characters:
                // "report".
                return source.SubstringSafe(0, source.Length - ending.Length);
            }
            return source ?? string.Empty;
        }
        #endregion public static string RemoveIfEndsWith(this string source, string ending)

        #region public static string RemoveTrailingPunctuation(this string source)
        /// <summary>
        /// Removes the trailing punctuation.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static string RemoveTrailingPunctuation(this string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                int start = 0;
                // start counts matching characters from the end. It is the number of characters to
                // drop, not a position.
                for (int i = source.Length - 1; i >= 0; i--)
                {
                    if (!char.IsPunctuation(source[i]))
                    {
                        break;
                    }
                    else
                    {
                        start++;
                    }
                }
                // When every character is punctuation the length is 0, and SubstringSafe returns
                // string.Empty.
                return source.SubstringSafe(0, source.Length - start);
            }
            return source ?? string.Empty;
        }
        #endregion public static string RemoveTrailingPunctuation(this string source)

        #region public static string RemoveTrailingCharacters(this string source, HashSet<char> charactersToRemove)
        /// <summary>
        /// Removes the trailing characters in the set from the source string.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="charactersToRemove">The characters to remove.</param>
        /// <returns></returns>
        public static string RemoveTrailingCharacters(this string source, HashSet<char> charactersToRemove)
        {
            if (!string.IsNullOrEmpty(source) && charactersToRemove != null && charactersToRemove.Count > 0)
            {
                int start = 0;
                for (int i = source.Length - 1; i >= 0; i--)
                {
                    if (!charactersToRemove.Contains(source[i]))
                    {
                        break;
                    }
                    else
                    {
                        start++;
                    }
                }
                return source.SubstringSafe(0, source.Length - start);
            }
            return source ?? string.Empty;
        }
        #endregion public static string RemoveTrailingCharacters(string source, HashSet<char> charactersToRemove)

        #region public static string AppendIfDoesNotEndWith(this string source, char thisChar)
        /// <summary>
        /// Appends the character if does not end with.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="thisChar">The this character.</param>
        /// <returns></returns>
        public static string AppendIfDoesNotEndWith(this string source, char thisChar)
        {
            source = source ?? string.Empty;
            if (string.IsNullOrEmpty(source) || source[source.Length - 1] != thisChar)
            {
                return source + thisChar.ToString();
            }
            return source;
        }
        #endregion public static string AppendIfDoesNotEndWith(this string source, char thisChar)

        #region public static bool IsWhiteSpaceOrEndOfString(this char character)
        /// <summary>
        /// Determines whether the specified character is white space or end of string.
        /// Intended to be used so that the code can look beyond the end of the string
        /// without exception handling.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns>
        ///   <c>true</c> if [is white space or end of string] [the specified character]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWhiteSpaceOrEndOfString(this char character)
        {
            return (character == EndOfStringCharacter || char.IsWhiteSpace(character));
        }
        #endregion public static bool IsWhiteSpaceOrEndOfString(this char character)

        #region public static string RemoveNonDigits(this string source)
        /// <summary>
        /// Removes the non-digits from the string.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static string RemoveNonDigits(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }
            // The capacity equals the source length, which is the most the result can hold.
            StringBuilder sb = new StringBuilder(source.Length);
            foreach (char t in source)
            {
                if (char.IsDigit(t))
                {
                    sb.Append(t);
                }
            }
            return sb.ToString();
        }
        #endregion public static string RemoveNonDigits(this string source)

        #region public static bool Contains(this string source, char thisCharacter)
        /// <summary>
        /// Checks the string to see if it CONTAINS the character specified.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="thisCharacter"></param>
        /// <returns></returns>
        public static bool Contains(this string source, char thisCharacter)
        {
            if (!string.IsNullOrEmpty(source))
            {
                foreach (char character in source)
                {
                    if (character == thisCharacter)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion public static bool Contains(string theWord, char character)

        #region public static bool Contains(this string source, char thisCharacter, char orThisCharacter)
        /// <summary>
        /// Checks the specified this.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="thisCharacter">The this character.</param>
        /// <param name="orThisCharacter">The this character2.</param>
        /// <returns></returns>
        public static bool Contains(this string source, char thisCharacter, char orThisCharacter)
        {
            if (!string.IsNullOrEmpty(source))
            {
                foreach (char character in source)
                {
                    if ((character == thisCharacter) || (character == orThisCharacter))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion public static bool Contains(this string source, char thisCharacter, char orThisCharacter)


		#region public static bool ContainsAny(this HashSet<string> set1, HashSet<string> set2)
		/// <summary>
		/// Checks the two <see cref="HashSet{T}">HashSets</see> to see if they have any similar elements.  When
		/// both sets use the same comparer, the smaller set is the one that gets enumerated.
        /// </summary>
		/// <param name="set1">The set1.</param>
		/// <param name="set2">The set2.</param>
		/// <param name="performCheckEvenForNullOrEmpty">If TRUE, then won't skip checking nulls and empties.</param>
		/// <returns></returns>
        public static bool ContainsAny(this HashSet<string> set1, HashSet<string> set2, bool performCheckEvenForNullOrEmpty = false)
        {
            string firstFound;
            return set1.ContainsAny(set2, out firstFound, performCheckEvenForNullOrEmpty);
        }
        #endregion public static bool ContainsAny(this HashSet<string> set1, HashSet<string> set2)

        #region public static bool ContainsAny(this HashSet<string> set1, HashSet<string> set2, out string firstFound)
        /// <summary>
        /// Checks the two HashSets to see if they have any similar elements.  When
		/// both sets use the same comparer, the smaller set is the one that gets enumerated.
        /// firstFound will be the first element found that both sets contain.
        /// </summary>
        /// <param name="set1">The set1.</param>
        /// <param name="set2">The set2.</param>
		/// <param name="performCheckEvenForNullOrEmpty">If TRUE, then won't skip checking nulls and empties.</param>
        /// <returns></returns>
        public static bool ContainsAny(this HashSet<string> set1, HashSet<string> set2, out string firstFound, bool performCheckEvenForNullOrEmpty = false)
        {
            firstFound = null;
            if ((set1 != null) && (set2 != null) && set1.Count > 0 && set2.Count > 0)
            {
                // After the swap set2 is the smaller set, so the loop enumerates fewer items and
                // probes the larger set. Sets with different comparers are never swapped, because
                // membership follows set1's comparer and changing which side is probed could
                // change the answer.
                if (set1.Count < set2.Count && set1.Comparer.Equals(set2.Comparer))
                {   // If the first set is smaller, and the set types are the same, than we'll go ahead and switch them
                    HashSet<string> temp = set1;
                    set1 = set2;
                    set2 = temp;
                }
                // The first match found depends on the enumeration order of whichever set ends up
                // in set2.
                foreach (string each in set2)
                {
                    if (performCheckEvenForNullOrEmpty || (!string.IsNullOrEmpty(each)))
                    {
                        if (set1.Contains(each))
                        {
                            firstFound = each;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
		#endregion public static bool ContainsAny(this HashSet<string> set1, HashSet<string> set2, out string firstFound)
#region  public static void AddAllNotNullOrEmpty(this ICollection<string> destination, IEnumerable<string> source)
        /// <summary>
        /// Adds all items in the source to the destination, if the item is not null or empty.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static void AddAllNotNullOrEmpty(this ICollection<string> destination, IEnumerable<string> source)
        {
            if ((source != null) && (destination != null))
            {
                foreach (string each in source)
                {
                    if (!string.IsNullOrEmpty(each))
                    {
                        destination.Add(each);
                    }
                }
            }
        }
        #endregion public static void AddAllNotNullOrEmpty(this ICollection<string> destination, IEnumerable<string> source)

        /// <summary>
        /// Adds all items in the source to the destination, if the item is not null or empty, or contains only white space.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static void AddAllNotNullOrWhitespace(this ICollection<string> destination, IEnumerable<string> source)
        {
            if ((source != null) && (destination != null))
            {
                foreach (string each in source)
                {
                    if (!string.IsNullOrWhiteSpace(each))
                    {
                        destination.Add(each);
                    }
                }
            }
        }

        #region public static void Remove(this ICollection<string> source, IEnumerable<string> removeUs)
        /// <summary>
        /// Removes the specified items from the collection.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="removeUs"></param>
        public static void Remove(this ICollection<string> collection, IEnumerable<string> removeUs)
        {
            if ((removeUs != null) && (collection != null))
            {
                foreach (string each in removeUs)
                {
                    collection.Remove(each);
                }
            }
        }
        #endregion public static void Remove(this ICollection<string> source, IEnumerable<string> removeUs)

        #region  public static void Remove(this ICollection<string> collection, string[] removeUs)
        /// <summary>
        /// Removes the specified items from the source.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="removeUs">The strings to remove.</param>
        public static void Remove(this ICollection<string> collection, params string[] removeUs)
        {
            if ((removeUs != null) && (collection != null))
            {
                foreach (string each in removeUs)
                {
                    collection.Remove(each);
                }
            }
        }
        #endregion  public static void Remove(this ICollection<string> collection, string[] removeUs)

        #region public static bool IsPunctuation(string text)
        /// <summary>
        /// Determines whether the specified text is punctuation.
        /// Returns true only if every character in the text is punctuation.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        ///   <c>true</c> if the specified text is punctuation; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPunctuation(this string text)
        {
            bool retVal = false;
            if (!string.IsNullOrEmpty(text))
            {
                foreach(char c in text)
                {
                    if(char.IsPunctuation(c))
                    {
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            return retVal;
        }
        #endregion public static bool IsPunctuation(string text)

        #region public static bool LacksAnyUpper(string source)
        /// <summary>
        /// Lacks any upper.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static bool LacksAnyUpper(string source)
        {
            return source.LacksAny(char.IsUpper);
        }
        #endregion public static bool LacksAnyUpper(string source)

        #region public static bool LacksAnyLower(string source)
        /// <summary>
        /// Lacks any lower.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static bool LacksAnyLower(string source)
        {
            return source.LacksAny(char.IsLower);
        }
        #endregion public static bool LacksAnyLower(string source)

        #region public static bool ContainsAnyDigits(this string source)
        /// <summary>
        /// Determines whether the source has any digits.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if the specified source has any digits; otherwise, <c>false</c>.
        /// </returns>
        public static bool ContainsAnyDigits(this string source)
        {
            return source.ContainsAny(char.IsDigit);
        }
        #endregion public static bool ContainsAnyDigits(this string source)

        #region public static bool LacksAny(this string source, CharacterTest testMethod)
        /// <summary>
        /// Checks the string source to see if it lacks any character that fulfills the test method.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="testMethod"></param>
        /// <returns></returns>
        public static bool LacksAny(this string source, CharacterTest testMethod)
        {
            return !source.ContainsAny(testMethod);
        }
        #endregion public static bool LacksAny(this string source, CharacterTest testMethod)

        #region public static int IndexOf(string source, CharacterTest testMethod)
        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="testMethod">The test method.</param>
        /// <returns></returns>
        public static int IndexOf(this string source, CharacterTest testMethod)
        {
            if (!string.IsNullOrEmpty(source) && testMethod != null)
            {
                for (int characterIndex = 0; characterIndex < source.Length; characterIndex++)
                {
                    if (testMethod(source[characterIndex]))
                    {
                        return characterIndex;
                    }
                }
            }
            return -1;
        }
        #endregion public static int IndexOf(string source, CharacterTest testMethod)

        #region public static void SplitOnFinal(string source, out string start, out string end, CharacterTest testMethod)
        /// <summary>
        /// Final Index Of.  Starts at the end and breaks at the first character that does NOT match
        /// the method.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="testMethod">The test method.</param>
        public static void SplitOnFinal(string source, out string start, out string end, CharacterTest testMethod)
        {
            int index = IndexOfCharacterMatchGoingBackwards(source, testMethod);
            if (index < 0)
            {
                start = source ?? string.Empty;
                end = string.Empty;
                return;
            }
            else if (index == 0)
            {
                start = string.Empty;
                end = source ?? string.Empty;
                return;
            }
            // index is between 1 and Length - 1 here, so both parts are non-empty.
            start = source.SubstringSafe(0, index);
            end = source.SubstringSafe(index);
        }
        #endregion public static void SplitOnFinal(string source, out string start, out string end, CharacterTest testMethod)

        #region public static int IndexOfCharacterMatchGoingBackwards(string source, CharacterTest testMethod)
        /// <summary>
        /// Indexes the of character match.Starts at the end and breaks at the first character that does NOT match
        /// the method.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="testMethod">The test method.</param>
        /// <returns></returns>
        public static int IndexOfCharacterMatchGoingBackwards(string source, CharacterTest testMethod)
        {
            if (string.IsNullOrEmpty(source) || testMethod == null)
            {
                return -1;
            }
            int index = source.Length - 1;
            if (!testMethod(source[index])) // The final character doesn't match
            {
                return -1;
            }
            // Otherwise, we've got a match
            for (--index; (index >= 0) && testMethod(source[index]); )
            {   // Keep walking backwards until we no longer have a match
                --index;
            }
            return index + 1;
        }
        #endregion public static int IndexOfCharacterMatchGoingBackwards(string source, CharacterTest testMethod)

        #region public static bool ContainsAny(this string source, CharacterTest testMethod)
        /// <summary>
        /// Checks the string to see if it CONTAINS any of the character that fulfill the test method described.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="testMethod">The test method.</param>
        /// <returns></returns>
        public static bool ContainsAny(this string source, CharacterTest testMethod)
        {
            if ((source != null) && (testMethod != null))
            {   
                foreach (char character in source)
                {
                    if (testMethod(character))
                    {   // CONTAINS
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion public static bool ContainsAny(this string source, CharacterTest testMethod)

        #region public static bool ContainsOnly(this string source, CharacterTest testMethod)
        /// <summary>
        /// Contains only.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="testMethod">The test method.</param>
        /// <returns></returns>
        public static bool ContainsOnly(this string source, CharacterTest testMethod)
        {
            if (!string.IsNullOrEmpty(source) && testMethod != null)
            {
                foreach (char character in source)
                {
                    if (!testMethod(character))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        #endregion public static bool ContainsOnly(this string source, CharacterTest testMethod)

        #region public static string Replace(this string source, int index, char replacement)
        /// <summary>
        /// Replaces the source character at index with the replacement character.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="index">The index.</param>
        /// <param name="replacement">The replacement.</param>
        /// <returns></returns>
        public static string Replace(this string source, int index, char replacement)
        {
            if (string.IsNullOrEmpty(source) || (index < 0) || (index >= source.Length) || source[index] == replacement)
            {
                return source ?? string.Empty;
            }
            // For example, "cat" with index 1 and 'u' gives "c" + 'u' + "t", which is "cut".
            return source.SubstringSafe(0, index) + replacement + source.SubstringSafe(index + 1);
        }
        #endregion public static string Replace(this string source, int index, char replacement)

        #region public static string RemoveAt(this string source, int index)
        /// <summary>
        /// Replaces the source character at index by removing it.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public static string RemoveAt(this string source, int index)
        {
            if (string.IsNullOrEmpty(source) || (index < 0) || (index >= source.Length))
            {
                return source ?? string.Empty;
            }
            return source.SubstringSafe(0, index) + source.SubstringSafe(index + 1);
        }
        #endregion public static string RemoveAt(this string source, int index)

        #region public static string Insert(this string source, int index, char insert)
        /// <summary>
        /// Inserts the specified character at index.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="index">The index.</param>
        /// <param name="insert">The character to insert.</param>
        /// <returns></returns>
        public static string Insert(this string source, int index, char insert)
        {
            if (string.IsNullOrEmpty(source) || (index < 0) || index > source.Length)
            {
                return source ?? string.Empty;
            }
            return source.SubstringSafe(0, index) + insert + source.SubstringSafe(index);
        }
        #endregion public static string Insert(this string source, int index, char insert)

        #region public static char GetCharacterSafe(this string source, int index, bool toLower, char defaultChar = '\0')
        /// <summary>
        /// Gets the character at the index, at ToLower if that flag is set.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="index">The index.</param>
        /// <param name="toLower">if set to <c>true</c> [to lower].</param>
        /// <param name="defaultChar">The default character.</param>
        /// <returns></returns>
        public static char GetCharacterSafe(this string source, int index, bool toLower, char defaultChar = '\0')
        {
            if (!string.IsNullOrEmpty(source) && (index >= 0) && (index < source.Length))
            {
                char character = source[index];
                if (toLower)
                {
                    character = char.ToLower(character);
                }
                return character;
            }
            return defaultChar;
        }
        #endregion public static char GetCharacterSafe(this string source, int index, bool toLower, char defaultChar = '\0')

        /// <summary>
        /// Gets the character at the specified index safely (without throwing exceptions).
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="index">The index.</param>
        /// <param name="defaultChar">The default character.</param>
        /// <returns></returns>
        public static char GetCharacterSafe(this string source, int index, char defaultChar = '\0')
        {
            if (!string.IsNullOrEmpty(source) && (index >= 0) && (index < source.Length))
            {
                return source[index];
            }
            return defaultChar;
        }

        #region public static string ToDelimited(this ICollection<string> source, string delimiter)
        /// <summary>
        /// Converts the <see cref="ICollection{String}"/> to its string equivalent, delimited by <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static string ToDelimited(this ICollection<string> source, string delimiter)
        {
            if ((source == null) || (source.Count <= 0))
            {
                return string.Empty;
            }
            // A single item is returned directly and the delimiter is never used.
            if (source.Count == 1)
            {
                foreach (string each in source)
                {
                    return each ?? string.Empty;
                }
            }
            delimiter = delimiter ?? string.Empty;
            string first = string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (string each in source)
            {
                // first is empty for the first item and the delimiter after that, so no delimiter
                // comes before the first item or after the last.
                sb.Append(first);
                first = delimiter;
                sb.Append(each ?? string.Empty);
            }
            return sb.ToString();
        }
        #endregion public static string ToDelimited(this ICollection<string> source, string delimiter)

        #region public static List<string> FromDelimited(this string source, char delimiter, bool removeEmptyEntries = false, bool shouldTrimWhiteSpace = false)
        /// <summary>
        /// Parses the string on the delimiting character specified.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="delimiter"></param>
        /// <param name="removeEmptyEntries"></param>
        /// <param name="shouldTrimWhiteSpace"></param>
        /// <returns></returns>
        public static List<string> FromDelimited(this string source, char delimiter, bool removeEmptyEntries = false, bool shouldTrimWhiteSpace = false)
        {
            List<string> retVal = new List<string>();
            if(!string.IsNullOrEmpty(source))
            {
                string temp = null;
                int substringStart = 0;
                for (int index = 0; index < source.Length; index++)
                {
                    if (source[index] == delimiter)
                    {
                        // Adjacent delimiters give empty entries. For example, "a,,b" gives ["a",
                        // "", "b"] unless removeEmptyEntries is set.
                        temp = source.SubstringSafe(substringStart, index - substringStart);
                        if (shouldTrimWhiteSpace)
                        {
                            // Trimming happens before the empty check, so whitespace-only pieces
                            // are dropped too when both flags are set.
                            temp = temp.TrimSafe();
                        }
                        if (!removeEmptyEntries || !string.IsNullOrEmpty(temp))
                        {
                            retVal.Add(temp);
                        }
                        substringStart = index + 1;
                    }
                }
                // The text after the last delimiter is always handled here. A trailing delimiter
                // therefore gives a final empty entry, so "a," gives ["a", ""].
                temp = source.SubstringSafe(substringStart, source.Length - substringStart);
                if (shouldTrimWhiteSpace)
                {
                    temp = temp.TrimSafe();
                }
                if (!removeEmptyEntries || !string.IsNullOrEmpty(temp))
                {
                    retVal.Add(temp);
                }
            }
            return retVal;
        }
        #endregion public static List<string> FromDelimited(this string source, char delimiter, bool removeEmptyEntries = false, bool shouldTrimWhiteSpace = false)

        #region public static PunctuationMarks Punctuation 'Variables/Definitions', and functions that take advantage of it
        #region public static HashSet<char> HyphenCharacters
        /// <summary>
        /// The char and string sets list the same six hyphens. A change to one should be made to
        /// the other.
        /// </summary>
        public static readonly HashSet<char> HyphenCharacters = new HashSet<char>
        {
            '-',    // regular
            '\u00AD',   // soft
            '‐',    // hyphen
            '‑',    // nonbreaking
            '–',    // en
            '—',    // em
        };
        public static readonly HashSet<string> HyphenStrings = new HashSet<string>
        {
            "-",    // regular
            "\u00AD",   // soft
            "‐",    // hyphen
            "‑",    // nonbreaking
            "–",    // en
            "—",    // em
        };
		public static readonly string EnDashString = "–";
        public static readonly string EmDashString = "—";
        public static readonly string NonBreakingHyphenString = "\u001E";
        public static readonly string NonBreakingHyphenSubstituteString = "‑";
        public static readonly char NonBreakingHyphenChar = (char)0x001E;
        public static readonly char NonBreakingHyphenSubstituteChar = char.Parse(NonBreakingHyphenSubstituteString);
        #endregion public static HashSet<char> HyphenCharacters

        #region public static HashSet<char> QuoteCharacters
        /// <summary>
        /// QuoteCharacters includes the angle quotes, but QuoteStrings does not. IsQuote(char) and
        /// IsQuote(string) therefore disagree on them.
        /// </summary>
        public static readonly HashSet<char> QuoteCharacters = new HashSet<char>
        {
            '"',	// double
            '\'',	// apostrophe
			'`',	// grave
			'“',	// left double
			'”',	// right double
			'‘',	// left single
			'’',	// right Single
			'«',	// double angle quote
			'»',	// double angle quote
        };
        public static readonly HashSet<char> DoubleQuoteCharacters = new HashSet<char>
        {
            '"',	// double
			'“',	// left double
			'”',	// right double
			'«',	// double angle quote
			'»',	// double angle quote
        };
        public static readonly HashSet<string> QuoteStrings = new HashSet<string>
        {
            "\"",	// double
            "'",	// apostrophe
			"`",	// grave
			"“",	// left double
			"”",	// right double
			"‘",	// left single
			"’",	// right Single
        };
        #endregion public static HashSet<string> QuoteCharacters

        #region EnclosingPunctuationCharacters, EnclosingPunctuationPairStrings, etc...
        /// <summary>
        /// This defined enclosing pairs of punctuation, as well as the knowledge as to which of the pairs
        /// is the open and which is the closing.
        /// </summary>
        public static readonly Dictionary<char, EnclosingPunctuationType> EnclosingPunctuationCharacters = new Dictionary<char, EnclosingPunctuationType>
        {
            { DoubleQuoteChar, EnclosingPunctuationType.Neutral },
            { SingleQuoteChar, EnclosingPunctuationType.Neutral },
            { GraveAccentQuoteChar, EnclosingPunctuationType.Neutral },
            { LeftCurlyDoubleQuoteChar, EnclosingPunctuationType.Open },
            { RightCurlyDoubleQuoteChar, EnclosingPunctuationType.Close },
            { LeftCurlySingleQuoteChar, EnclosingPunctuationType.Open },
            { RightCurlySingleQuoteChar, EnclosingPunctuationType.Close },
            { LeftBracketChar, EnclosingPunctuationType.Open },
            { RightBracketChar, EnclosingPunctuationType.Close },
            { LeftBraceChar, EnclosingPunctuationType.Open },
            { RightBraceChar, EnclosingPunctuationType.Close },
            { LeftParenthesisChar, EnclosingPunctuationType.Open },
            { RightParenthesisChar, EnclosingPunctuationType.Close },
            { LessThanChar, EnclosingPunctuationType.Open },
            { GreaterThanChar, EnclosingPunctuationType.Close },
        };
        /// <summary>
        /// This defined enclosing pairs of punctuation, as well as the knowledge as to which of the pairs
        /// is the open and which is the closing.
        /// </summary>
        public static readonly Dictionary<string, EnclosingPunctuationType> EnclosingPunctuationStrings = new Dictionary<string, EnclosingPunctuationType>
        {
            { DoubleQuoteString, EnclosingPunctuationType.Neutral },
            { SingleQuoteString, EnclosingPunctuationType.Neutral },
            { GraveAccentQuoteString, EnclosingPunctuationType.Neutral },
            { LeftCurlyDoubleQuoteString, EnclosingPunctuationType.Open },
            { RightCurlyDoubleQuoteString, EnclosingPunctuationType.Close },
            { LeftCurlySingleQuoteString, EnclosingPunctuationType.Open },
            { RightCurlySingleQuoteString, EnclosingPunctuationType.Close },
            { LeftBracketString, EnclosingPunctuationType.Open },
            { RightBracketString, EnclosingPunctuationType.Close },
            { LeftBraceString, EnclosingPunctuationType.Open },
            { RightBraceString, EnclosingPunctuationType.Close },
            { LeftParenthesisString, EnclosingPunctuationType.Open },
            { RightParenthesisString, EnclosingPunctuationType.Close },
            { LessThanString, EnclosingPunctuationType.Open },
            { GreaterThanString, EnclosingPunctuationType.Close },
        };
        /// <summary>
        /// This defines the matching counterpart for each enclosing punctuation string.
        /// </summary>
        public static readonly Dictionary<string, string> EnclosingPunctuationPairStrings = new Dictionary<string, string>
        {
            { DoubleQuoteString, DoubleQuoteString },
            { SingleQuoteString, SingleQuoteString },
            { GraveAccentQuoteString, GraveAccentQuoteString },
            { LeftCurlyDoubleQuoteString, RightCurlyDoubleQuoteString },
            { RightCurlyDoubleQuoteString, LeftCurlyDoubleQuoteString },
            { LeftCurlySingleQuoteString, RightCurlySingleQuoteString },
            { RightCurlySingleQuoteString, LeftCurlySingleQuoteString },
            { LeftBracketString, RightBracketString },
            { RightBracketString, LeftBracketString },
            { LeftBraceString, RightBraceString },
            { RightBraceString, LeftBraceString },
            { LeftParenthesisString, RightParenthesisString },
            { RightParenthesisString, LeftParenthesisString },
            { LessThanString, GreaterThanString },
            { GreaterThanString, LessThanString },
        };
        /// <summary>
        /// This defines the matching counterpart for each enclosing punctuation character.
        /// </summary>
        public static readonly Dictionary<char, char> EnclosingPunctuationPairCharacters = new Dictionary<char, char>
        {
            { DoubleQuoteChar, DoubleQuoteChar },
            { SingleQuoteChar, SingleQuoteChar },
            { GraveAccentQuoteChar, GraveAccentQuoteChar },
            { LeftCurlyDoubleQuoteChar, RightCurlyDoubleQuoteChar },
            { RightCurlyDoubleQuoteChar, LeftCurlyDoubleQuoteChar },
            { LeftCurlySingleQuoteChar, RightCurlySingleQuoteChar },
            { RightCurlySingleQuoteChar, LeftCurlySingleQuoteChar },
            { LeftBracketChar, RightBracketChar },
            { RightBracketChar, LeftBracketChar },
            { LeftBraceChar, RightBraceChar },
            { RightBraceChar, LeftBraceChar },
            { LeftParenthesisChar, RightParenthesisChar },
            { RightParenthesisChar, LeftParenthesisChar },
            { LessThanChar, GreaterThanChar },
            { GreaterThanChar, LessThanChar },
        };
        /// <summary>
        /// This HashSet contains all of the hard-to-regex/parse punctuation.
        /// </summary>
        public static readonly HashSet<string> DifficultToMatchEnclosingPunctuationStrings = new HashSet<string>
        {
            SingleQuoteString, RightCurlySingleQuoteString,
        };
        /// <summary>
        /// A Dictionary for Determining Punctuation that Pairs Like Quote
        /// </summary>
        public static Dictionary<string, string> MatchingQuoteStrings = new Dictionary<string, string>
        {
            {DoubleQuoteString, DoubleQuoteString},
            {SingleQuoteString, SingleQuoteString},
            {GraveAccentQuoteString, GraveAccentQuoteString},
            {LeftCurlySingleQuoteString, RightCurlySingleQuoteString},
            {RightCurlySingleQuoteString, LeftCurlySingleQuoteString},
            {LeftCurlyDoubleQuoteString, RightCurlyDoubleQuoteString},
            {RightCurlyDoubleQuoteString, LeftCurlyDoubleQuoteString},
        };
        #endregion EnclosingPunctuationCharacters, EnclosingPunctuationPairStrings, etc...

        #region QuotePunctuationMarks
        /// <summary>
        /// None is the first member and the default value, and it is what the lookups below return
        /// when nothing matches.
        /// </summary>
        public enum EnclosingPunctuationType
        {
            None,
            Open,
            Close,
            Neutral,
            Both = Neutral,
            Opening = Open,
            Start = Open,
            Closing = Close,
            Ending = Close,
            // The lookups tell only open from close, not a quotation from a parenthesis.
            OpenQuotation = Open,
            OpenParenthesis = Open,
        }
        public static readonly HashSet<string> StraightQuotesStrings = new HashSet<string> 
        { 
            SingleQuoteString, 
            DoubleQuoteString, 
        };
        public static readonly HashSet<string> CurlyQuotesStrings = new HashSet<string> 
        { 
            LeftCurlyDoubleQuoteString, RightCurlyDoubleQuoteString,
            LeftCurlySingleQuoteString, RightCurlySingleQuoteString,
        };
        #endregion QuotePunctuationMarks

        #region public static bool IsHyphen(this char character)
		/// <summary>
		/// Determines whether the specified character is hyphen.
		/// </summary>
		/// <param name="character">The character.</param>
		/// <returns>
		///   <c>true</c> if the specified character is hyphen; otherwise, <c>false</c>.
		/// </returns>
        public static bool IsHyphen(this char character)
        {
            return StringHelper.HyphenCharacters.Contains(character);
        }
        /// <summary>
        /// Determines whether the specified text is hyphen.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        ///   <c>true</c> if the specified text is hyphen; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsHyphen(this string text)
        {
            return StringHelper.HyphenStrings.Contains(text);
        }
        #endregion public static bool IsHyphen(this string text)
        #region public static bool IsQuote(this char character)
        /// <summary>
        /// Determines whether the specified character is quote.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns>
        ///   <c>true</c> if the specified character is quote; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsQuote(this char character)
        {
            return QuoteCharacters.Contains(character);
        }
        #endregion public static bool IsQuote(this char character)

        #region public static bool IsDoubleQuote(this char character)
        /// <summary>
        /// Determines whether the specified character is quote.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns>
        ///   <c>true</c> if the specified character is quote; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDoubleQuote(this char character)
        {
            return DoubleQuoteCharacters.Contains(character);
        }
        #endregion public static bool IsDoubleQuote(this char character)

        #region public static bool IsApostrophe(this char character)
        /// <summary>
        /// Determines whether the specified character is.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns></returns>
        public static bool IsApostrophe(this char character)
        {
            return character == SingleQuoteChar || character == RightCurlySingleQuoteChar;
        }
        #endregion public static bool IsApostrophe(this char character)

        #region public static EnclosingPunctuationType GetEnclosingPunctuationType(string stringToCheck, HashSet<string> exclusions = null)
        /// <summary>
        /// Gets the enclosing punctuation type of the string, unless the string is one of the exclusions.
        /// </summary>
        /// <param name="stringToCheck">The string to check.</param>
        /// <param name="exclusions">The strings to ignore.</param>
        /// <returns></returns>
        public static EnclosingPunctuationType GetEnclosingPunctuationType(this string stringToCheck, HashSet<string> exclusions = null)
        {
            if (!string.IsNullOrEmpty(stringToCheck))
            {
                if (exclusions == null || !exclusions.Contains(stringToCheck))
                {
                    EnclosingPunctuationType punctuationType;
                    if (EnclosingPunctuationStrings.TryGetValue(stringToCheck, out punctuationType))
                    {
                        return punctuationType;
                    }
                }
            }
            return EnclosingPunctuationType.None;
        }
        #endregion public static EnclosingPunctuationType GetEnclosingPunctuationType(string stringToCheck, HashSet<string> exclusions = null)

        #region public static EnclosingPunctuationType GetEnclosingPunctuationType(char characterToCheck, HashSet<char> exclusions = null)
        /// <summary>
        /// Gets the enclosing punctuation type of the character, unless the character is one of the exclusions.
        /// </summary>
        /// <param name="characterToCheck">The character to check.</param>
        /// <param name="exclusions">The characters to ignore.</param>
        /// <returns></returns>
        public static EnclosingPunctuationType GetEnclosingPunctuationType(char characterToCheck, HashSet<char> exclusions = null)
        {
            // The exclusion check comes first, so excluded characters report None instead of their
            // real type.
            if (exclusions == null || !exclusions.Contains(characterToCheck))
            {
                EnclosingPunctuationType punctuationType;
                if (EnclosingPunctuationCharacters.TryGetValue(characterToCheck, out punctuationType))
                {
                    return punctuationType;
                }
            }
            return EnclosingPunctuationType.None;
        }
        #endregion public static EnclosingPunctuationType GetEnclosingPunctuationType(char characterToCheck, HashSet<char> exclusions = null)
        
        #region public static bool TryGetMatchingQuote(string characterAsString, out string matchingCharacter, bool allowLeft = true, bool allowRight = true, bool allowGrave = false)
        /// <summary>
        /// Attempts to get the matching quote.  If it fails, the bool returned will be false, otherwise
        /// the opening/leading/coming-from character will be true.
        /// </summary>
        /// <param name="characterAsString"></param>
        /// <param name="matchingCharacterAsString"></param>
        /// <returns></returns>
        public static bool TryGetMatchingQuote(string characterAsString, out string matchingCharacterAsString, bool allowLeft = true, bool allowRight = true, bool allowGrave = false)
        {
            bool success = MatchingQuoteStrings.TryGetValue(characterAsString, out matchingCharacterAsString);
            if (success)
            {
                // Grave is checked before the curly cases. The grave quote maps to itself, so only
                // allowGrave decides its result.
                if (matchingCharacterAsString == GraveAccentQuoteString)
                {
                    return allowGrave;
                }
                else if (characterAsString == LeftCurlySingleQuoteString || characterAsString == LeftCurlyDoubleQuoteString)
                {
                    return allowLeft;
                }
                else if (characterAsString == RightCurlySingleQuoteString || characterAsString == RightCurlyDoubleQuoteString)
                {
                    return allowRight;
                }
                else
                {
                    // Straight single and double quotes are neutral, so no flag can reject them.
                    return true;
                }
            }
            return false;
        }
        #endregion public static bool TryGetMatchingQuote(string characterAsString, out string matchingCharacter, bool allowLeft = true, bool allowRight = true)

        #region public static string GetMatchingPunctuatation(string punctuationToMatch)
        /// <summary>
        /// Gets the matching punctuatation.
        /// </summary>
        /// <param name="punctuationToMatch">The punctuation to match.</param>
        /// <returns></returns>
        public static string GetMatchingPunctuatation(this string punctuationToMatch)
        {
            string wrapUpPunctuation = string.Empty;
            if(!string.IsNullOrEmpty(punctuationToMatch))
            {
                switch (punctuationToMatch)
                {
                    case DoubleQuoteString:
                    case SingleQuoteString:
                    case GraveAccentQuoteString:
                        wrapUpPunctuation = punctuationToMatch;
                        break;
                    case LeftCurlySingleQuoteString:
                        wrapUpPunctuation = RightCurlySingleQuoteString;
                        break;
                    case RightCurlySingleQuoteString:
                        wrapUpPunctuation = LeftCurlySingleQuoteString;
                        break;
                    case LeftCurlyDoubleQuoteString:
                        wrapUpPunctuation = RightCurlyDoubleQuoteString;
                        break;
                    case RightCurlyDoubleQuoteString:
                        wrapUpPunctuation = LeftCurlyDoubleQuoteString;
                        break;
                    case LeftBracketString:
                        wrapUpPunctuation = RightBracketString;
                        break;
                    case RightBracketString:
                        wrapUpPunctuation = LeftBracketString;
                        break;
                    case LeftBraceString:
                        wrapUpPunctuation = RightBraceString;
                        break;
                    case RightBraceString:
                        wrapUpPunctuation = LeftBraceString;
                        break;
                    case LeftParenthesisString:
                        wrapUpPunctuation = RightParenthesisString;
                        break;
                    case RightParenthesisString:
                        wrapUpPunctuation = LeftParenthesisString;
                        break;
                }
            }
            return wrapUpPunctuation;
        }
        #endregion public static string GetMatchingPunctuatation(string punctuationToMatch)

        #region public static bool IsClosingBracket(this string value)
        /// <summary>
        /// Determines whether the specified value is closing bracket.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is closing bracket; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsClosingBracket(this string value)
        {
            // A Length check comes before the comparisons, so multi-character strings fail fast.
            return (value != null && value.Length == 1 && (value == RightBraceString || value == RightBracketString || value == RightParenthesisString));
        }
        #endregion public static bool IsClosingBracket(this string value)

        #region public static bool IsSingleQuote(this string value)
        /// <summary>
        /// Determines whether the specified value is single quote.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is single quote; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSingleQuote(this string value)
        {
            // Counts the grave accent as a single quote.
            return (value != null && value.Length == 1 && (value == SingleQuoteString || value == GraveAccentQuoteString || value == LeftCurlySingleQuoteString || value == RightCurlySingleQuoteString));
        }
        #endregion public static bool IsSingleQuote(this string value)

        #region public static bool IsDoubleQuoteOpen(this string value)
        /// <summary>
        /// Determines whether the string is a single character, and if that character is an opening quote.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is an opening double quote; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDoubleQuoteOpen(this string value)
        {
            // A straight double quote is both an opener and a closer, so it satisfies this method
            // and IsDoubleQuoteClose.
            return (value != null && value.Length == 1 && (value == DoubleQuoteString || value == LeftCurlyDoubleQuoteString));
        }
        #endregion public static bool IsDoubleQuoteOpen(this string value)

        #region public static bool IsDoubleQuoteClose(this string value)
        /// <summary>
        /// Determines whether the string is a single character, and if that character is an closing quote.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is a closing double quote; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDoubleQuoteClose(this string value)
        {
            return (value != null && value.Length == 1 && (value == DoubleQuoteString || value == RightCurlyDoubleQuoteString));
        }
        #endregion public static bool IsDoubleQuoteClose(this string value)

        #region public static bool IsQuote(this string value)
        /// <summary>
        /// Determines whether the specified value is quote.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is quote; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsQuote(this string value)
        {
            return !string.IsNullOrEmpty(value) && QuoteStrings.Contains(value);
        }
        #endregion public static bool IsQuote(this string value)

        #region public static bool IsMatchingQuotes(string left, string right)
        /// <summary>
        /// Determines whether the left and right quotes form a matching pair.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool IsMatchingQuotes(string left, string right)
        {
            if (!string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right))
            {
                switch (left)
                {
                    case DoubleQuoteString:
                        return right == DoubleQuoteString;
                    case SingleQuoteString:
                        return right == SingleQuoteString;
                    case GraveAccentQuoteString:
                        return right == GraveAccentQuoteString;
                    case LeftCurlyDoubleQuoteString:
                        return right == RightCurlyDoubleQuoteString;
                    case LeftCurlySingleQuoteString:
                        return right == RightCurlySingleQuoteString;
                    default:
                        return false;
                }
            }
            return false;
        }
        #endregion public static bool IsMatchingQuotes(string left, string right)
        #endregion public static PunctuationMarks Punctuation 'Variables/Definitions', and functions that take advantage of it

        #region public static bool IsAccent(this char source)
        /// <summary>
        /// Determines whether the specified source is accent.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if the specified source is accent; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAccent(this char source)
        {
            return (AccentCharacters.Contains(source));
        }
        #endregion public static bool IsAccent(this char source)

        #region public static bool HasAccent(this string source)
        /// <summary>
        /// Determines whether the specified source has accent.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if the specified source has accent; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasAccent(this string source)
        {
            foreach (char character in source)
            {
                if (character.IsAccent())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion public static bool HasAccent(this string source)

        #region public static string NormalizeAccents(this string source)
        /// <summary>
        /// Normalizes the accents.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static string NormalizeAccents(this string source)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char character in source)
            {
                char normalized;
                if (AccentToNormal.TryGetValue(character, out normalized))
                {
                    sb.Append(normalized);
                }
                else
                {
                    sb.Append(character);
                }
            }
            return sb.ToString();
        }
        #endregion public static string NormalizeAccents(this string source)
        #region public static bool IsBullet(this string source)
        /// <summary>
        /// Determines whether the specified source is bullet.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if the specified source is bullet; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBullet(this string source)
        {
            return BulletStrings.Contains(source);
        }
        #endregion public static bool IsBullet(this string source)
        #region public static bool IsGeometricShape(this char character)
        /// <summary>
        /// [Geometric Shapes](http://unicode-table.com/en/blocks/geometric-shapes/) 
        /// Unlike other items on the private use character list, the geometric shapes are at 25A0 - 25FF, 
        /// and they are also in the 'OTHER' category. There is a group of related characters that refer to private use: 
        /// See links at:
        /// https://en.wikipedia.org/wiki/Private_Use_Areas, 
        /// https://en.wikipedia.org/wiki/Help:Unicode;
        /// </summary>
        /// <param name="character">character</param>
        /// <returns></returns>
        public static bool IsGeometricShape(this char character)
        {
            // 0x25A0 to 0x25FF is the Geometric Shapes block, which includes the square bullets in
            // BulletCharacters.
            if (character >= 0x25A0 && character <= 0x25FF) { return true; }
            return false;
        }
        /// <summary>
        /// Determine if the string contains a geometric character.
        /// </summary>
        /// <param name="source">string</param>
        /// <returns></returns>
        public static bool IsGeometricShape(this string source)
        {
            // Only one-character strings can pass.
            if (!string.IsNullOrEmpty(source) && source.Length == 1 && (source[0] >= 0x25A0 && source[0] <= 0x25FF))
            {
                return true;
            }
            return false;
        }
        #endregion public static bool IsGeometricShape(this char character)
        #region public static bool IsPrivateUseAreaCharacter(this char character)
        /// <summary>
        /// There is a group of related characters that refer to private use: Private Use Area[1], 
        /// Help:Unicode[2], etc.
        /// This method returns whether the source character is part of the 'OTHER' category.
        /// https://en.wikipedia.org/wiki/Private_Use_Areas
        /// </summary>
        /// <param name="character">character</param>
        /// <returns></returns>
        public static bool IsPrivateUseAreaCharacter(this char character)
        {
            // 0xE000 to 0xF8FF is the Basic Multilingual Plane Private Use Area. Private use code
            // points outside that plane arrive as surrogate pairs and are not matched.
            if (character >= 0xE000 && character <= 0xF8FF) { return true; }
            return false;
        }
        /// <summary>
        /// There is a group of related characters that refer to private use: Private Use Area[1], 
        /// Help:Unicode[2], etc.
        /// This method returns whether the source string is part of the 'OTHER' category.
        /// https://en.wikipedia.org/wiki/Private_Use_Areas
        /// </summary>
        /// <param name="source">string</param>
        /// <returns></returns>
        public static bool IsPrivateUseAreaCharacter(this string source)
        {
            if (!string.IsNullOrEmpty(source) && source.Length == 1 && (source[0] >= 0xE000 && source[0] <= 0xF8FF))
            {
                return true;
            }
            return false;
        }
        #endregion public static bool IsPrivateUseAreaCharacter(this char character)
        #region public static bool IsMathematicalOperatorAreaCharacter(this string source)
        /// <summary>
        /// Ref: [Mathematical Operators](http://unicode-table.com/en/blocks/mathematical-operators/), 
        /// part of [Help:Unicode](https://en.wikipedia.org/wiki/Help:Unicode)
        /// </summary>
        /// <param name="source">string</param>
        /// <returns></returns>
        public static bool IsMathematicalOperatorAreaCharacter(this string source)
        {
            if (!string.IsNullOrEmpty(source) && source.Length == 1 && (source[0] >= 0x2200 && source[0] <= 0x2280))
            {
                return true;
            }
            return false;
        }
		#endregion public static bool IsMathematicalOperatorAreaCharacter(this string source)

		#region public static int RemoveEnding(this string source, StringComparison comparison, out string result, params string[] endings)
		/// <summary>
		/// If the endings are found, will return their index.  Otherwise, negative one.
        /// Sends source BACK, if endings are not found.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="result"></param>
		/// <param name="endings"></param>
		/// <returns></returns>
		public static int RemoveEnding(this string source, StringComparison comparison, out string result, params string[] endings)
		{
			// The cast picks the IEnumerable overload, so this call does not resolve back to
			// itself.
			return RemoveEnding(source, comparison, out result, (IEnumerable<string>)endings);
        }
		/// <summary>
		/// If the endings are found, will return their index.  Otherwise, negative one.
        /// Sends source BACK, if endings are not found.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="result"></param>
		/// <param name="endings"></param>
		/// <returns></returns>
		public static int RemoveEnding(this string source, StringComparison comparison, out string result, IEnumerable<string> endings)
        {
            // result is set before any check, so on failure it holds the source, or string.Empty
            // for null.
            result = source ?? string.Empty;
            if (!string.IsNullOrEmpty(source) && endings != null)
            {
                int index = 0;
                foreach (string each in endings)
                {
                    if (!string.IsNullOrEmpty(each))
                    {
                        if (source.EndsWith(each, comparison))
                        {
                            result = source.SubstringSafe(0, source.Length - each.Length);
                            return index;
                        }
                    }
                    // index also counts skipped null or empty entries, so the returned value is
                    // the position in the caller's list.
                    index++;
                }
            }
            return -1;
        }
        #endregion

        #region public static string ReplaceEnding(this string source, int lengthToRemove, string contentToAppend)
        /// <summary>
        /// Replaces the ending whose length is lengthToRemove with the appended content given.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="lengthToRemove">The length to remove.</param>
        /// <param name="contentToAppend">The content to append.</param>
        /// <param name="matchCaseOnAppendedContent">if set to <c>true</c> [match case on appended content].</param>
        /// <returns></returns>
        public static string ReplaceEnding(this string source, int lengthToRemove, string contentToAppend = null, bool matchCaseOnAppendedContent = true)
        {
            string start = string.Empty;
            string removed = string.Empty;
            if (source != null)
            {
                // Zero, negative or too-large lengths remove nothing, so the whole source is kept.
                if (lengthToRemove > 0 && lengthToRemove < source.Length)
                {
                    start = source.SubstringSafe(0, source.Length - lengthToRemove);
                    removed = source.SubstringSafe(source.Length - lengthToRemove, lengthToRemove);
                }
                else
                {
                    start = source;
                }
            }
            if (!string.IsNullOrEmpty(contentToAppend))
            {
                if (matchCaseOnAppendedContent)
                {
                    // When nothing was cut, the source's own last character sets the case.
                    if (string.IsNullOrEmpty(removed) && source != null)
                    {   // if we didn't remove anything for some reason, or if we removed more 
                        // than was in the string, start locally
                        removed = source;
                    }
                    if (removed.Length > 0)
                    {
                        // Only the single last character is checked. Anything that is not
                        // uppercase, such as digits or punctuation, produces lowercase.
                        if (char.IsUpper(removed[removed.Length - 1]))
                        {
                            contentToAppend = contentToAppend.ToUpper();
                        }
                        else
                        {
                            contentToAppend = contentToAppend.ToLower();
                        }
                    }
                }
                start = start + contentToAppend;
            }
            return start;
        }
		#endregion public static string ReplaceEnding(this string source, int lengthToRemove, string contentToAppend)

		#region public static string Append(this string existingOrEmpty, string addThis, string middle = " ")
		/// <summary>
		/// Intentionally named "Append", this method appends "middle", "addThis" to "existingOrEmpty", but every element
		/// can be empty, and the return will still be the right value (the combo that is not empty).
		/// </summary>
		/// <param name="existingOrEmpty"></param>
		/// <param name="addThis"></param>
		/// <param name="middle"></param>
		/// <returns></returns>
		public static string Append(this string existingOrEmpty, string addThis, string middle = " ")
		{
			if (!string.IsNullOrEmpty(addThis))
			{
				// When addThis is non-empty and existingOrEmpty is empty, only
				// addThis is returned.
				if (string.IsNullOrEmpty(existingOrEmpty))
				{
					return addThis;
				}
				else
				{
					return existingOrEmpty + middle + addThis;
				}
			}
			// An empty addThis leaves the existing text untouched, and null becomes string.Empty.
			return existingOrEmpty ?? string.Empty;
		}
		#endregion public static string Append(this string existingOrEmpty, string addThis, string middle = " ")

		#region public static string StartingLetters(this string source)
		/// <summary>
		/// Starting Letters.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns></returns>
		public static string StartingLetters(this string source)
        {
            return source.StartingSubstring(char.IsLetter);
        }
        #endregion public static string StartingLetters(this string source)
        #region public static string StartingSubstring(this string source, CharacterTest testMethod)
        /// <summary>
        /// Gets the starting substring whose characters all fulfill the test method.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="testMethod">The test method.</param>
        /// <returns></returns>
        public static string StartingSubstring(this string source, CharacterTest testMethod)
        {
            // Returns the longest leading run that passes the test. For example, "abc12" with
            // IsLetter gives "abc". It returns "" when the first character fails.
            if (!string.IsNullOrEmpty(source) && testMethod != null)
            {
                int index = 0;
                for (; index < source.Length; index++)
                {
                    if (!testMethod(source[index]))
                        break;
                }
                if (index > 0)
                {
                    return source.SubstringSafe(0, index);
                }
            }
            return string.Empty;
        }
        #endregion public static string StartingSubstring(this string source, CharacterTest testMethod)

        #region public static bool ContainsOnly(string source, char character)
        /// <summary>
        /// Contains only.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="character">The character.</param>
        /// <returns></returns>
        public static bool ContainsOnly(string source, char character)
        {
            if (!string.IsNullOrEmpty(source))
            {
                foreach (char item in source)
                {
                    if (item != character)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        #endregion public static bool ContainsOnly(string source, char character)

        #region public static bool IsCharacter(this string source, HashSet<char> characters)
        /// <summary>
        /// Determines whether the specified characters is character.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="characters">The characters.</param>
        /// <returns>
        ///   <c>true</c> if the specified characters is character; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsCharacter(this string source, HashSet<char> characters)
        {
            // The source must be exactly one character long and that character must be in the set.
            // A null or empty set always gives false.
            return (characters != null && characters.Count > 0 && !string.IsNullOrEmpty(source) && source.Length == 1 && characters.Contains(source[0]));  
        }
        #endregion public static bool IsCharacter(this string source, HashSet<char> characters)

		#region  public static BulletsExtended
		/// <summary>
		/// Bullets:
		/// ■ = Black Square (U+25A0)
		/// □ = White Square (U+25A1)
		/// ▪ = Black Small Square (U+25AA)
		/// ▫ = White Small Square (U+25AB)
		/// </summary>
		public static readonly HashSet<string> BulletStrings = new HashSet<string>
		{
			BulletString,
			TriangularBulletString,
			WhiteBulletString,
			HyphenBulletString,
			BlackLeftBulletString,
			BlackRightBulletString,
			BulletOperatorString,
			SquareBlackString,
			SquareWhiteString,
			SquareSmallBlackString,
			SquareSmallWhiteString,
		};

		/// <summary>
		/// The char and string sets must list the same bullets. Keep them in step when adding one.
		/// </summary>
		public static readonly HashSet<char> BulletCharacters = new HashSet<char>
		{
			BulletCharacter,
			TriangularBulletCharacter,
			WhiteBulletCharacter,
			HyphenBulletCharacter,
			BlackLeftBulletCharacter,
			BlackRightBulletCharacter,
			BulletOperatorCharacter,
			SquareBlackCharacter,
			SquareWhiteCharacter,
			SquareSmallBlackCharacter,
			SquareSmallWhiteCharacter,
		};
		#endregion public static BulletsExtended
		#region  public static BulletsStandard Definitions
		/// <summary>
		/// Bullet Character.
		/// </summary>
		public const char BulletCharacter = '•';
		/// <summary>
		/// Triangular Bullet.
		/// </summary>
		public const char TriangularBulletCharacter = '‣';
		/// <summary>
		/// White Bullet.
		/// </summary>
		public const char WhiteBulletCharacter = '◦';
		/// <summary>
		/// Hyphen Bullet.
		/// </summary>
		public const char HyphenBulletCharacter = '⁃';
		/// <summary>
		/// Black Left Bullet.
		/// </summary>
		public const char BlackLeftBulletCharacter = '⁌';
		/// <summary>
		/// Black Right Bullet.
		/// </summary>
		public const char BlackRightBulletCharacter = '⁍';
		/// <summary>
		/// Bullet Operator Character.
		/// </summary>
		public const char BulletOperatorCharacter = '∙';

		/// <summary>
		/// Black Square.
		/// </summary>
		public const char SquareBlackCharacter = '■';
		/// <summary>
		/// White Square.
		/// </summary>
		public const char SquareWhiteCharacter = '□';
		/// <summary>
		/// Small Black Square.
		/// </summary>
		public const char SquareSmallBlackCharacter = '▪';
		/// <summary>
		/// Small White Square.
		/// </summary>
		public const char SquareSmallWhiteCharacter = '▫';


		/// <summary>
		/// Bullet.
		/// </summary>
		public const string BulletString = "•";
		/// <summary>
		/// Triangular Bullet.
		/// </summary>
		public const string TriangularBulletString = "‣";
		/// <summary>
		/// White Bullet.
		/// </summary>
		public const string WhiteBulletString = "◦";
		/// <summary>
		/// Hyphen Bullet.
		/// </summary>
		public const string HyphenBulletString = "⁃";
		/// <summary>
		/// Black Left Bullet.
		/// </summary>
		public const string BlackLeftBulletString = "⁌";
		/// <summary>
		/// Black Right Bullet.
		/// </summary>
		public const string BlackRightBulletString = "⁍";
		/// <summary>
		/// Bullet Operator.
		/// </summary>
		public const string BulletOperatorString = "∙";


		/// <summary>
		/// Black Square.
		/// </summary>
		public const string SquareBlackString = "■";
		/// <summary>
		/// White Square.
		/// </summary>
		public const string SquareWhiteString = "□";
		/// <summary>
		/// Small Black Square.
		/// </summary>
		public const string SquareSmallBlackString = "▪";
		/// <summary>
		/// Small White Square.
		/// </summary>
		public const string SquareSmallWhiteString = "▫";
		#endregion public static BulletsStandard Definitions

		#region Accent character definitions
		public const char AcuteLowercaseACharacter = 'á';
		public const char AcuteUppercaseACharacter = 'Á';
		public const char AcuteLowercaseECharacter = 'é';
		public const char AcuteUppercaseECharacter = 'É';
		public const char AcuteLowercaseICharacter = 'í';
		public const char AcuteUppercaseICharacter = 'Í';
		public const char AcuteLowercaseOCharacter = 'ó';
		public const char AcuteUppercaseOCharacter = 'Ó';
		public const char AcuteLowercaseUCharacter = 'ú';
		public const char AcuteUppercaseUCharacter = 'Ú';
		public const char AcuteLowercaseYCharacter = 'ý';
		public const char AcuteUppercaseYCharacter = 'Ý';
		public const char CircumflexLowercaseACharacter = 'â';
		public const char CircumflexUppercaseACharacter = 'Â';
		public const char CircumflexLowercaseECharacter = 'ê';
		public const char CircumflexUppercaseECharacter = 'Ê';
		public const char CircumflexLowercaseICharacter = 'î';
		public const char CircumflexUppercaseICharacter = 'Î';
		public const char CircumflexLowercaseOCharacter = 'ô';
		public const char CircumflexUppercaseOCharacter = 'Ô';
		public const char CircumflexLowercaseUCharacter = 'û';
		public const char CircumflexUppercaseUCharacter = 'Û';
		public const char UmlautLowercaseACharacter = 'ä';
		public const char UmlautUppercaseACharacter = 'Ä';
		public const char UmlautLowercaseECharacter = 'ë';
		public const char UmlautUppercaseECharacter = 'Ë';
		public const char UmlautLowercaseICharacter = 'ï';
		public const char UmlautUppercaseICharacter = 'Ï';
		public const char UmlautLowercaseOCharacter = 'ö';
		public const char UmlautUppercaseOCharacter = 'Ö';
		public const char UmlautLowercaseUCharacter = 'ü';
		public const char UmlautUppercaseUCharacter = 'Ü';
		public const char GraveLowercaseACharacter = 'à';
		public const char GraveUppercaseACharacter = 'À';
		public const char GraveLowercaseECharacter = 'è';
		public const char GraveUppercaseECharacter = 'È';
		public const char GraveLowercaseICharacter = 'ì';
		public const char GraveUppercaseICharacter = 'Ì';
		public const char GraveLowercaseOCharacter = 'ò';
		public const char GraveUppercaseOCharacter = 'Ò';
		public const char GraveLowercaseUCharacter = 'ù';
		public const char GraveUppercaseUCharacter = 'Ù';
		public const char TildeLowercaseACharacter = 'ã';
		public const char TildeUppercaseACharacter = 'Ã';
		public const char TildeLowercaseNCharacter = 'ñ';
		public const char TildeUppercaseNCharacter = 'Ñ';
		public const char TildeLowercaseOCharacter = 'õ';
		public const char TildeUppercaseOCharacter = 'Õ';
		public const char CedillaLowercaseCCharacter = 'ç';
		public const char CedillaUppercaseCCharacter = 'Ç';
		public const char RingLowercaseACharacter = 'å';
		public const char RingUppercaseACharacter = 'Å';
		public const char StrokeLowercaseOCharacter = 'ø';
		public const char StrokeUppercaseOCharacter = 'Ø';
		#endregion Accent character definitions

		#region public static HashSet<char> AccentCharacters 'variable' defintion
		/// <summary>
		/// Only the precomposed characters listed here count. A base letter followed by a combining
		/// accent is not recognised.
		/// </summary>
		public static readonly HashSet<char> AccentCharacters = new HashSet<char>
		{
			AcuteLowercaseACharacter,
			AcuteUppercaseACharacter,
			AcuteLowercaseECharacter,
			AcuteUppercaseECharacter,
			AcuteLowercaseICharacter,
			AcuteUppercaseICharacter,
			AcuteLowercaseOCharacter,
			AcuteUppercaseOCharacter,
			AcuteLowercaseUCharacter,
			AcuteUppercaseUCharacter,
			AcuteLowercaseYCharacter,
			AcuteUppercaseYCharacter,
			CircumflexLowercaseACharacter,
			CircumflexUppercaseACharacter,
			CircumflexLowercaseECharacter,
			CircumflexUppercaseECharacter,
			CircumflexLowercaseICharacter,
			CircumflexUppercaseICharacter,
			CircumflexLowercaseOCharacter,
			CircumflexUppercaseOCharacter,
			CircumflexLowercaseUCharacter,
			CircumflexUppercaseUCharacter,
			UmlautLowercaseACharacter,
			UmlautUppercaseACharacter,
			UmlautLowercaseECharacter,
			UmlautUppercaseECharacter,
			UmlautLowercaseICharacter,
			UmlautUppercaseICharacter,
			UmlautLowercaseOCharacter,
			UmlautUppercaseOCharacter,
			UmlautLowercaseUCharacter,
			UmlautUppercaseUCharacter,
			GraveLowercaseACharacter,
			GraveUppercaseACharacter,
			GraveLowercaseECharacter,
			GraveUppercaseECharacter,
			GraveLowercaseICharacter,
			GraveUppercaseICharacter,
			GraveLowercaseOCharacter,
			GraveUppercaseOCharacter,
			GraveLowercaseUCharacter,
			GraveUppercaseUCharacter,
			TildeLowercaseACharacter,
			TildeUppercaseACharacter,
			TildeLowercaseNCharacter,
			TildeUppercaseNCharacter,
			TildeLowercaseOCharacter,
			TildeUppercaseOCharacter,
			CedillaLowercaseCCharacter,
			CedillaUppercaseCCharacter,
			RingLowercaseACharacter,
			RingUppercaseACharacter,
			StrokeLowercaseOCharacter,
			StrokeUppercaseOCharacter,
		};
		#endregion public static HashSet<char> AccentCharacters 'variable' defintion
		#region public static Dictionary<char, char> AccentToNormal 'variable' defintion
		/// <summary>
		/// Every key in AccentCharacters should appear here, or NormalizeAccents will leave that
		/// character unchanged.
		/// </summary>
		public static readonly Dictionary<char, char> AccentToNormal = new Dictionary<char, char>
		{
			{ AcuteLowercaseACharacter, 'a' },
			{ AcuteUppercaseACharacter, 'A' },
			{ AcuteLowercaseECharacter, 'e' },
			{ AcuteUppercaseECharacter, 'E' },
			{ AcuteLowercaseICharacter, 'i' },
			{ AcuteUppercaseICharacter, 'I' },
			{ AcuteLowercaseOCharacter, 'o' },
			{ AcuteUppercaseOCharacter, 'O' },
			{ AcuteLowercaseUCharacter, 'u' },
			{ AcuteUppercaseUCharacter, 'U' },
			{ AcuteLowercaseYCharacter, 'y' },
			{ AcuteUppercaseYCharacter, 'Y' },
			{ CircumflexLowercaseACharacter, 'a' },
			{ CircumflexUppercaseACharacter, 'A' },
			{ CircumflexLowercaseECharacter, 'e' },
			{ CircumflexUppercaseECharacter, 'E' },
			{ CircumflexLowercaseICharacter, 'i' },
			{ CircumflexUppercaseICharacter, 'I' },
			{ CircumflexLowercaseOCharacter, 'o' },
			{ CircumflexUppercaseOCharacter, 'O' },
			{ CircumflexLowercaseUCharacter, 'u' },
			{ CircumflexUppercaseUCharacter, 'U' },
			{ UmlautLowercaseACharacter, 'a' },
			{ UmlautUppercaseACharacter, 'A' },
			{ UmlautLowercaseECharacter, 'e' },
			{ UmlautUppercaseECharacter, 'E' },
			{ UmlautLowercaseICharacter, 'i' },
			{ UmlautUppercaseICharacter, 'I' },
			{ UmlautLowercaseOCharacter, 'o' },
			{ UmlautUppercaseOCharacter, 'O' },
			{ UmlautLowercaseUCharacter, 'u' },
			{ UmlautUppercaseUCharacter, 'U' },
			{ GraveLowercaseACharacter, 'a' },
			{ GraveUppercaseACharacter, 'A' },
			{ GraveLowercaseECharacter, 'e' },
			{ GraveUppercaseECharacter, 'E' },
			{ GraveLowercaseICharacter, 'i' },
			{ GraveUppercaseICharacter, 'I' },
			{ GraveLowercaseOCharacter, 'o' },
			{ GraveUppercaseOCharacter, 'O' },
			{ GraveLowercaseUCharacter, 'u' },
			{ GraveUppercaseUCharacter, 'U' },
			{ TildeLowercaseACharacter, 'a' },
			{ TildeUppercaseACharacter, 'A' },
			{ TildeLowercaseNCharacter, 'n' },
			{ TildeUppercaseNCharacter, 'N' },
			{ TildeLowercaseOCharacter, 'o' },
			{ TildeUppercaseOCharacter, 'O' },
			{ CedillaLowercaseCCharacter, 'c' },
			{ CedillaUppercaseCCharacter, 'C' },
			{ RingLowercaseACharacter, 'a' },
			{ RingUppercaseACharacter, 'A' },
			{ StrokeLowercaseOCharacter, 'o' },
			{ StrokeUppercaseOCharacter, 'O' },
		};
		#endregion public static Dictionary<char, char> AccentToNormal 'variable' defintion

        #region public static string InternString(string theWord)
        /// <summary>
        /// returns the string ... but also ensures that the string internally stored:
        /// Retrieves the system's reference to the specified String.
        /// </summary>
        /// <param name="theWord"></param>
        /// <returns></returns>
        public static string InternString(string theWord)
        {
            // Returns the pooled instance, so equal strings passed here share one reference.
            return (string.Intern(theWord));
        }
        #endregion public static string InternString(string theWord)
    }
}
