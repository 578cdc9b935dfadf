/*
 * Recognizes URI-like runs of glued tokens, such as a host name with dots, slashes and a query,
 * and merges them into one Uri token. Matches needs a first token longer than one character
 * followed by connecting punctuation. It then extends the run over words, integers, slashes, dots,
 * hyphens and a single query section, and it needs at least one Word, MixedLettersAndDigits or
 * IPAddress token. A closing dot, percent sign, question mark or equals sign that is the last
 * token before white space or the end is dropped from the count. Merge zeroes the numeric value of
 * the merged token.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class UriTokenSequenceMatcher : TokenSequenceMatcher
    {
        private static readonly HashSet<string> Slashes = new HashSet<string>() { "/", "\\" };
        private static readonly HashSet<string> InitialPunctuation = new HashSet<string>() { ":", ".", "/", "\\" };
        private static readonly HashSet<string> SubsequentPunctuation = new HashSet<string>() { ".", "/", "\\", "%" };
        /// <summary>
        /// Example: in see example.com. Next, the run example, ".", com, "." reaches four, and the
        /// final dot brings it back to three, so the merge covers example.com.
        /// </summary>
        private static readonly HashSet<string> CannotEndWithThisPunctuation = new HashSet<string>() { ".", "%", "?", "=" };
        /// <summary>
        /// Unless at least one token in the run has one of these categories, Matches returns zero.
        /// </summary>
        private static readonly HashSet<string> MustHaveCategories = new HashSet<string>() { "Word", "MixedLettersAndDigits", "IPAddress" };


        /// <summary>
        /// The match count must be greater than this value, so the default of 2 needs at least
        /// three tokens.
        /// </summary>
        private readonly int _minNumberOfMatches;
        public UriTokenSequenceMatcher(int minNumberOfMatches = 2)
        {
            SameLineOnly = true;
            _minNumberOfMatches = minNumberOfMatches;
            AddReplacementCategories("Uri");
        } // End of constructor

        public override int Matches(ISequentialTokenCollection tokens, ISequentialToken token, bool isStartOfSentence)
        {
            int matchCount = 0;
            // The first token and the second token must both be unclaimed and glued to the token
            // after them.
            if (!token.HasWhiteSpaceAfter && !token.IsClaimed && token.Text.Length > 1)
            {
                int initialLineNumber = token.LineNumber;
                ISequentialToken nextToken = tokens.Next(token);
                // The next token must also be unclaimed.
                if (nextToken != null && !nextToken.HasWhiteSpaceAfter && !nextToken.IsClaimed)
                {
                    // When SameLineOnly is set, as the constructor does, the second token must be
                    // on the first token's line.
                    if (!SameLineOnly || nextToken.LineNumber == initialLineNumber)
                    {
                        bool foundRequiredCharacter = false;
                        if (token.IsTextEqual(Slashes))
                        {
                            // Allow <tld>//word and word//<word>.
                            if (nextToken.HasCategory("Word") || token.Text == nextToken.Text)
                            {
                                matchCount = 2;
                            }
                        }
                        else if (nextToken.IsTextEqual(InitialPunctuation))
                        {
                            // Example: example followed by "." is accepted as a start because
                            // example is a Word, which gives a count of two.
                            if (token.HasCategory(MustHaveCategories))
                            {
                                foundRequiredCharacter = true;
                                matchCount = 2;
                            }
                            else if (token.Text == nextToken.Text)
                            {
                                // Allow <tld>//word and word//<word>.
                                matchCount = 2;
                            }
                        }

                        // Extends the run from the third token while tokens stay glued and
                        // unclaimed; each accepted token adds one to matchCount.
                        if (matchCount >= 2)
                        {
                            token = tokens.Next(nextToken);
                            bool beyondQuestionMark = false;
                            IToken lastMatch = null;
                            while (token != null && !token.HasWhiteSpaceBefore && !token.IsClaimed && (!SameLineOnly || nextToken.LineNumber == initialLineNumber))
                            {
                                // lastMatch is cleared at the start of every pass, including a
                                // pass that then breaks, so after the loop it holds a token only
                                // when the last pass accepted that token as punctuation.
                                lastMatch = null;
                                if (token.HasCategory(MustHaveCategories))
                                {
                                    foundRequiredCharacter = true;
                                }
                                else if (!token.HasCategory("Integer") && !token.IsTextEqual(Slashes))
                                {
                                    if (token.IsTextEqual(SubsequentPunctuation))
                                    {
                                        // A dot directly after another dot ends the run one count
                                        // lower unless a slash comes before the pair. In
                                        // example.com.. the count drops from four to three, so
                                        // both dots are left out.
                                        if (token.Text == "." && matchCount >= 2)
                                        {
                                            // Verify that it's a TLD, i.e. begins with preceding "." or "//"
                                            ISequentialToken previousToken = tokens.Previous(token);
                                            if (previousToken != null && previousToken.Text == ".")
                                            {
                                                previousToken = tokens.Previous(previousToken);
                                                if (previousToken != null && !previousToken.IsTextEqual(Slashes))
                                                {
                                                    matchCount--;  // We didn't find enough to feel confident in claiming this as a URI or URI fragment.
                                                    break;
                                                }
                                            }
                                        }
                                        lastMatch = token;
                                    }
                                    else if (token.IsTextEqual("?"))
                                    {
                                        // The first "?" opens the query part and a second one ends
                                        // the run; "=" and "&" are accepted only after that first
                                        // "?".
                                        if (beyondQuestionMark)
                                        {
                                            break;
                                        }
                                        beyondQuestionMark = true;
                                        lastMatch = token;
                                    }
                                    else if (token.IsTextEqual("=") || token.IsTextEqual("&"))
                                    {
                                        if (!beyondQuestionMark)
                                        {
                                            break;
                                        }
                                        lastMatch = token;
                                    }
                                    else if (!token.IsTextEqual("-"))
                                    {
                                        // Not an integer, math number, slash or punctuation comment character
                                        break;
                                    }
                                }
                                // Integers, slashes and hyphens reach this line without further
                                // checks and are counted like words.
                                matchCount++;  // Allow integers nested in TLDs
                                token = tokens.Next(token);
                            }
                            if (!foundRequiredCharacter)
                            {
                                // A run without any required category is dropped entirely, even if
                                // it is long.
                                matchCount = 0;
                            }
                            else if (lastMatch != null && lastMatch.IsTextEqual(CannotEndWithThisPunctuation))
                            {
                                // Exclude punctuation that can't end a URI.
                                matchCount--;
                            }
                        }
                    }
                }
            }

            // Strictly greater: with the default minimum of 2, only runs of three or more tokens
            // are merged.
            if (matchCount > _minNumberOfMatches)
            {
                MergeThisMany = matchCount;
                return matchCount;
            }
            return 0;
        } // End of Matches method

        public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            base.Merge(tokens, token);
            // Set after the base merge, so the Uri token reports a numeric value of zero even when
            // integers were merged into it.
            token.NumericValue = 0;
        } // End of Merge method

    } // End of UriTokenSequenceMatcher class
} // End of namespace
