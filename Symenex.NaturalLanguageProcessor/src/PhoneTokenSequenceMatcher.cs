/*
 * Recognizes phone numbers as a NumericSequenceMatcher whose patterns are loaded once from a
 * tab-separated file into a static table that every instance shares. The overrides refine the base
 * matching. RejectShortMatch discards most lone integers unless a calling word such as "call" or
 * "fax" comes before them. AdditionalExtensionsButThatShouldNotBeMerged counts the tokens of a
 * trailing extension found by CheckForExtension. FinalApproval screens the no-area-code US pattern
 * against low leading numbers and Japanese postal context. GetResults later walks a tagged token
 * list and pairs each PhoneNumber token with the PhoneNumberExtension tokens that follow it.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class PhoneTokenSequenceMatcher : NumericSequenceMatcher
    {
        /// <summary>
        /// Case-insensitive words that let RejectShortMatch keep a single-integer candidate when
        /// one of them comes just before it, after skipping at most one punctuation mark and then
        /// one "number" or "#".
        /// </summary>
        public static HashSet<string> PrecededBy = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ring", "phone", "dial", "call", "text", "tel", "telephone", "fax", "emergency", "fire", "ambulance", "emt", "police", "help", "assistance"
        }; // End of PrecededBy initialization
        /// <summary>
        /// Pattern table keyed by a string. It is filled by a constructor while empty and shared by
        /// all instances, and its empty-string key holds the default sequences.
        /// </summary>
        public static readonly Dictionary<string, List<NumericTokenSequence>> AllPhoneNumberSequences = new Dictionary<string, List<NumericTokenSequence>>();
        /// <summary>
        /// Punctuation allowed between a calling word and a lone number, as in call: 911 or call
        /// "911.
        /// </summary>
        private static readonly HashSet<string> ShortNumbersMayBePrecededByThisPunctuation = new HashSet<string>() { "'", ":", "\"", "(" };

        public const string JapanesePostalMark = "〒";
        public const string JapanesePostalMarkFace = "〠";
        public const string JapanesePostalMarkCircled = "〶";
        /// <summary>
        /// FinalApproval rejects a no-area-code US match when the token just before it is one of
        /// these marks; the text Japan is checked on both sides of the match.
        /// </summary>
        public static readonly HashSet<string> JapanesePostalMarks = new HashSet<string>() { JapanesePostalMark, JapanesePostalMarkFace, JapanesePostalMarkCircled };
        public static readonly HashSet<string> JapanesePostalText = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Japan" };

        public PhoneTokenSequenceMatcher()
        {
            // The file is loaded only while the table is empty, and the lock keeps two
            // constructors from loading it at the same time.
            lock (AllPhoneNumberSequences)
            {
                if (AllPhoneNumberSequences.Count == 0)
                {
                    NumericTokenSequence.BuildNumericTokenSequencePatterns("Phone numbers.tsv", AllPhoneNumberSequences);
                }
            }
            AllSequences = AllPhoneNumberSequences;
            // The dictionary indexer throws KeyNotFoundException if the loaded patterns have no
            // entry under the empty key.
            DefaultSequences = AllSequences[string.Empty];

            AddReplacementCategories("PhoneNumber");
            // This is the same category name that GetResults looks for when it collects extension
            // tokens after a phone number.
            ExtensionCategory = "PhoneNumberExtension";
        } // End of constructor

        /// <summary>
        /// Returns true to discard a one-token candidate. A leading-zero integer longer than three
        /// characters is kept. Otherwise the code walks back, skipping one mark from
        /// ShortNumbersMayBePrecededByThisPunctuation and then one "number" or "#", and keeps the
        /// match only if the token it reaches is in PrecededBy. Example: call number: 911 steps
        /// back over ":" and then "number" and reaches "call", so it is kept. call: number 911
        /// steps over "number" and reaches ":", so it is rejected, because the punctuation is
        /// skipped only first.
        /// </summary>
        protected override bool RejectShortMatch(ISequentialTokenCollection tokens, ISequentialToken token, List<IToken> candidateTokens, string candidateAsText)
        {
            // Multi-token candidates, and calls without a token collection or token, are never
            // rejected here.
            if (candidateTokens.Count == 1 && tokens != null && token != null) // Only a single integer.
            {
                // Example: 0044 has four characters and a leading zero, so it passes if it is
                // categorized Integer; 044 is too short and falls through to the context check.
                if (token.Text.Length > 3 && token.Text[0] == '0' && token.HasCategory("Integer"))
                {
                    // A number that starts with a zero followed by three or more digits is considered an IDD code -- always five or six digits, so confirmed to be a phone number.
                    return false;
                }

                var previousToken = tokens.Previous(token);
                if (previousToken != null && ShortNumbersMayBePrecededByThisPunctuation.Contains(previousToken.Text))
                {
                    previousToken = tokens.Previous(previousToken);
                }
                if (previousToken != null)
                {
                    if (previousToken.Text.Equals("number", StringComparison.OrdinalIgnoreCase) || previousToken.Text == "#")
                    {
                        previousToken = tokens.Previous(previousToken);
                    }
                }
                // Reaching the start of the collection counts as having no calling word, so the
                // candidate is rejected.
                if (previousToken == null || !PrecededBy.Contains(previousToken.Text))
                {
                    return true;
                }
            }
            return false;
        } // End of RejectShortMatch method

        /// <summary>
        /// Returns how many tokens past endingToken belong to an extension, counted up to and
        /// including the extension's number token, or zero when there is none. Example: if
        /// endingToken is followed by ext, ".", 12, then CheckForExtension returns the 12 token and
        /// the loop counts three steps.
        /// </summary>
        protected override int AdditionalExtensionsButThatShouldNotBeMerged(ISequentialTokenCollection tokens, ISequentialToken startingToken, ISequentialToken endingToken, NumericTokenSequence sequence)
        {
            int additionalExtensions = 0;
            if (tokens != null && startingToken != null && endingToken != null && sequence != null)
            {
                ISequentialToken tokenAfterExtension = CheckForExtension(tokens, endingToken);
                if (tokenAfterExtension != null && endingToken != tokenAfterExtension)
                {
                    // Walks forward from endingToken so that the count equals the distance to the
                    // extension number.
                    while (endingToken != null && endingToken != tokenAfterExtension)
                    {
                        endingToken = tokens.Next(endingToken);
                        additionalExtensions++;
                    }
                }
            }
            return additionalExtensions;
        } // End of AdditionalExtensionsButThatShouldNotBeMerged method

        /// <summary>
        /// Returns the extension's number token, or null when none follows. Indicators such as "ext",
        /// "ext.", "extension", "/", "x" and "#", each after an optional ",", may each be followed
        /// by "." or "#".
        /// </summary>
        private static ISequentialToken CheckForExtension(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                ISequentialToken nextToken = tokens.Next(token);
                if (nextToken != null)
                {
                    bool onlySingleDigitAllowed = false;
                    bool foundExtensionIndicator = false;
                    if (string.Equals(nextToken.Text, ",", StringComparison.OrdinalIgnoreCase))
                    {
                        // The comma alone is no indicator, so ", 12" or a second phone number
                        // after the comma is not taken as an extension.
                        nextToken = tokens.Next(nextToken); // Optional comma before "ext"
                    }
                    if (nextToken != null)
                    {
                        // After ext, an optional "." and then an optional "#" are stepped over, so
                        // ext.#12 still reaches the 12.
                        if (string.Equals(nextToken.Text, "ext", StringComparison.OrdinalIgnoreCase))
                        {
                            foundExtensionIndicator = true;
                            onlySingleDigitAllowed = true;
                            ISequentialToken afterNextToken = tokens.Next(nextToken);
                            if (afterNextToken != null && afterNextToken.Text == ".")
                            {
                                nextToken = afterNextToken;
                                afterNextToken = tokens.Next(nextToken);
                            }    
                            if (afterNextToken != null && afterNextToken.Text == "#")
                            {
                                nextToken = afterNextToken;
                            }
                        }
                        else if (string.Equals(nextToken.Text, "extension", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(nextToken.Text, "ext.", StringComparison.OrdinalIgnoreCase))
                        {
                            foundExtensionIndicator = true;
                            onlySingleDigitAllowed = true;
                            ISequentialToken afterNextToken = tokens.Next(nextToken);
                            if (afterNextToken != null && afterNextToken.Text == "#")
                            {
                                nextToken = afterNextToken;
                            }
                        }
                        else if (string.Equals(nextToken.Text, "/", StringComparison.OrdinalIgnoreCase))
                        {
                            foundExtensionIndicator = true;

                            ISequentialToken twoTokensAway = tokens.Next(nextToken, 2);
                            if (twoTokensAway != null && twoTokensAway.Text == "-" && twoTokensAway.LineNumber == nextToken.LineNumber)
                            {
                                // This is likely a 404 response code followed by a range from a DEBUG statement.  404/1321-1329
                                return null;
                            }
                        }
                        else if (string.Equals(nextToken.Text, "x", StringComparison.OrdinalIgnoreCase))
                        {
                            foundExtensionIndicator = true;

                            ISequentialToken afterNextToken = tokens.Next(nextToken);
                            if (afterNextToken != null && afterNextToken.Text == "#")
                            {
                                nextToken = afterNextToken;
                            }
                        }
                        else if (string.Equals(nextToken.Text, "#", StringComparison.OrdinalIgnoreCase))
                        {
                            foundExtensionIndicator = true;
                        }
                        else
                        {
                            // A single token of category LetterFollowedByDigitsAndLetters that
                            // starts with x or ext is returned as the extension directly, with no
                            // value or line check.
                            if (nextToken.HasCategory("LetterFollowedByDigitsAndLetters"))
                            {
                                if (nextToken.Text.StartsWith("x", StringComparison.OrdinalIgnoreCase))
                                {
                                    return nextToken;
                                }
                                if (nextToken.Text.StartsWith("ext", StringComparison.OrdinalIgnoreCase))
                                {
                                    return nextToken;
                                }
                            }
                        }

                        if (foundExtensionIndicator)
                        {
                            nextToken = tokens.Next(nextToken);
                            // The number must be a WholeNumber no larger than 9999, so 12345 after
                            // ext is not taken as an extension.
                            if (nextToken != null && nextToken.HasCategory("WholeNumber") && nextToken.NumericValue <= 9999)
                            {
                                // After ext, ext. or extension the line test is skipped. After /,
                                // x or # the number must be on the same line as token, the last
                                // token of the phone number.
                                if (onlySingleDigitAllowed || nextToken.LineNumber == token.LineNumber)
                                {
                                    return nextToken;
                                }
                            }
                        }
                    }
                }
            }    
            return null;
        } // End of CheckForExtension method

        /// <summary>
        /// Returns false when any argument is null. Only sequences tagged
        /// PhoneNumberUnitedStatesNoAreaCode get further checks; every other sequence is approved.
        /// </summary>
        protected override bool FinalApproval(ISequentialTokenCollection tokens, ISequentialToken startToken, ISequentialToken endToken, NumericTokenSequence sequence)
        {
            if (tokens == null || startToken == null || endToken == null || sequence == null)
            {
                return false;
            }

            // Example: 123-4567 under this pattern fails because 123 is below 200, and 358-4852
            // fails when it is preceded by 〒 or followed by Japan.
            if (sequence.AdditionalCategories != null && sequence.AdditionalCategories.Contains("PhoneNumberUnitedStatesNoAreaCode"))
            {
                // Validate area code.
                if (startToken.NumericValueAsInt < 200)
                {
                    return false;
                }

                // Looks one token past the match and first steps over a single one-character
                // punctuation mark, so Japan after a comma still causes a rejection.
                var nextToken = tokens.Next(endToken);
                if (nextToken != null)
                {
                    if (nextToken.Text.Length == 1 && StringHelper.IsPunctuation(nextToken.Text))
                    {
                        // Exclude something like 358-485-2797:
                        nextToken = tokens.Next(nextToken);
                    }

                    if (nextToken != null && JapanesePostalText.Contains(nextToken.Text))
                    {
                        // Exclude postal markers.
                        return false;
                    }
                }

                // Only the single token directly before the start is checked, for either a postal
                // mark or the word Japan.
                var previousToken = tokens.Previous(startToken);
                if (previousToken != null)
                {
                    if (JapanesePostalMarks.Contains(previousToken.Text) ||
                        JapanesePostalText.Contains(previousToken.Text))
                    {
                        // Exclude postal markers.
                        return false;
                    }
                }
            }

            return true;
        } // End of FinalApproval method

        /// <summary>
        /// Returns one TokenResult for each PhoneNumber token, in list order. The loop variable is
        /// moved onto the last extension gathered, so the scan resumes after the extensions.
        /// </summary>
        public static List<TokenResult> GetResults(TokenLinkedList tokens)
        {
            List<TokenResult> results = new List<TokenResult>();
            if (tokens != null)
            {
                for (ISequentialToken token = tokens.First; token != null; token = tokens.Next(token))
                {
                    if (token.HasCategory("PhoneNumber"))
                    {
                        ISequentialToken phoneToken = token;
                        string phoneText = token.Text;
                        List<IToken> foundTokens = new List<IToken>() { token };
                        // Only consecutive PhoneNumberExtension tokens are gathered; the first
                        // token without that category ends the run.
                        var nextToken = tokens.Next(token);
                        while (nextToken != null && nextToken.HasCategory("PhoneNumberExtension"))
                        {
                            token = nextToken;
                            foundTokens.Add(token);
                            nextToken = tokens.Next(token);
                        }
                        string reason = string.Empty;
                        // The first category that matches, in this order, picks the reason text; a
                        // token with none of them gets an empty reason.
                        if (phoneToken.HasCategory("PhoneNumberInternational"))
                        {
                            reason = string.Format("{0} is an international phone number", phoneText);
                        }
                        else if (phoneToken.HasCategory("PhoneNumberUnitedStates"))
                        {
                            reason = string.Format("{0} is a US/Canada phone number", phoneText);
                        }
                        else if (phoneToken.HasCategory("PhoneNumberEurope"))
                        {
                            reason = string.Format("{0} is a European phone number", phoneText);
                        }
                        else if (phoneToken.HasCategory("PhoneNumberAustralia"))
                        {
                            reason = string.Format("{0} is an Australian phone number", phoneText);
                        }
                        var foundPhoneResult = new TokenResult(foundTokens, "PhoneNumber", null, reason);
                        results.Add(foundPhoneResult);
                    }
                }
            }
            return results;
        }
    } // End of PhoneTokenSequenceMatcher class
} // End of namespace
