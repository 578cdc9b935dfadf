/*
 * Decides whether a token is an acronym spelled out by neighbouring tokens, and returns the tokens
 * that spell it. IsAcronymDefinition works out a starting token and walking direction from the
 * parentheses or quotes around the acronym. It then calls LettersOfEachWordEquals with looser and
 * looser letter rules. LettersOfEachWordEquals calls GetLettersOfEachWord once per candidate
 * spelling, using the spelling's length as the letter target. The builder and token list are
 * shared across attempts and cleared by each walk, so the returned list holds the tokens of the
 * most recent walk. IsPseudoAbbreviationDefinition is a separate check: it looks for the acronym's
 * letters, in order, inside the previous word.
 */
using System.Collections.Generic;
using System.Text;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public static class AcronymTokenLinkedListExtentions
    {
        /// <summary>
        /// Tries the full text first, then the alternate text, and returns true on the first
        /// case-insensitive equality. Each try rebuilds builder and tokens from item. For example,
        /// "SECs" first needs 4 letters, and then "SEC" needs 3.
        /// </summary>
        private static bool LettersOfEachWordEquals(
            this TokenLinkedList tokenLinkedList,
            ISequentialToken item,
            string firstText,
            string secondText,
            bool firstLettersOnly,
            bool upperOnly,
            bool forwards,
            StringBuilder builder,
            System.StringComparison comparison,
            List<ISequentialToken> tokens,
            Dictionary<string, string> substitutions = null)
        {
            // With firstLettersOnly each token adds at most one letter, so the walk stops at
            // exactly the target length. Without it, one token can push the builder past the
            // target, and the strings then compare unequal.
            if (!string.IsNullOrEmpty(firstText) && string.Equals(tokenLinkedList.GetLettersOfEachWord(item, firstText.Length, firstLettersOnly, upperOnly, forwards, builder, tokens, substitutions), firstText, comparison))
            {
                return true;
            }
            // The texts are the same when there is no trailing 's' to drop; skipping that case
            // avoids repeating an identical walk.
            if (!string.IsNullOrEmpty(secondText) && secondText != firstText && string.Equals(tokenLinkedList.GetLettersOfEachWord(item, secondText.Length, firstLettersOnly, upperOnly, forwards, builder, tokens, substitutions), secondText, comparison))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks from item in one direction, collecting qualifying letters until the builder holds
        /// at least howManyLetters or the list runs out. Every token visited, even one that adds
        /// nothing, such as ",", goes into tokens. The result can be shorter than requested at the
        /// end of the list, or longer when whole words are scanned.
        /// </summary>
        public static string GetLettersOfEachWord(
            this TokenLinkedList tokenLinkedList,
            ISequentialToken item,
            int howManyLetters,
            bool firstLettersOnly,
            bool upperOnly,
            bool forwards,
            StringBuilder builder,
            List<ISequentialToken> tokens,
            Dictionary<string, string> substitutions = null)
        {
            // The list is owned by the caller and reused, so it must hold only this walk's tokens;
            // a null builder is replaced by a local one whose text is still returned.
            tokens.Clear();
            if (builder == null) { builder = new StringBuilder(); }
            else { builder.Clear(); }

            while (item != null && builder.Length < howManyLetters)
            {
                tokens.Add(item);
                string text = item.Text;
                string substitutionText;
                // Substitution is keyed by the token's exact text and replaces it before any
                // letters are taken.
                if (substitutions != null && substitutions.TryGetValue(text, out substitutionText))
                {
                    text = substitutionText;
                }
                if (!string.IsNullOrEmpty(text))
                {
                    int increment = 0;
                    // With firstLettersOnly the break follows the first character even if it did
                    // not qualify, so with upperOnly "the" adds nothing and is passed over.
                    foreach (char character in text)
                    {
                        // Count only Upper or Letters added based on parameters
                        if (
                            (upperOnly && char.IsUpper(character))
                            ||
                            (!upperOnly && char.IsLetter(character)))
                        {
                            // Walking backwards, each token's letters are inserted at the front in
                            // their own order. Walking back over "Commission", "Exchange",
                            // "Securities" gives "C", then "EC", then "SEC".
                            if (forwards || increment >= builder.Length) { builder.Append(character); }
                            else { builder.Insert(increment, character); }
                            increment++;
                        }
                        // Beginning Characters Only get out before falling to end
                        if (firstLettersOnly) { break; }
                    }
                }
                item = forwards ? tokenLinkedList.Next(item) : tokenLinkedList.Previous(item);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns true when every letter of item appears, case-insensitively and in order, inside
        /// the previous non-punctuation word. For "Govt" after "Government", G, o and v are found
        /// at positions 0, 1 and 2, and t at 9. On a match the previous token is tagged as a side
        /// effect. Tokens with no letters, or in the first word position, return false.
        /// </summary>
        public static bool IsPseudoAbbreviationDefinition(this TokenLinkedList tokenLinkedList, ISequentialToken item)
        {
            int totalLettersMatched = 0;
            if (item != null && item.WordNumber > 1)
            {
                // get the previous word (skipping punctuation characters)
                var previous = tokenLinkedList.PreviousSkipPunctuation(item, 1, true);
                if (previous != null)
                {
                    // compare the letters of the previous word to letters represented in the acronym (from last letter of acronym to first letter of acronym order)
                    int scannedCharacterPositionOfPrevious = 0;
                    string previousText = previous.Text;
                    string text = item.Text;
                    foreach (char c in text)
                    {
                        if (char.IsLetter(c))
                        {
                            char toMatch = char.ToLower(c);
                            // Find a letter that matches the one listed in the abbreviation
                            while (char.ToLower(StringHelper.GetCharacterSafe(previousText, scannedCharacterPositionOfPrevious, '\0')) != toMatch)
                            {
                                scannedCharacterPositionOfPrevious++;
                                if (scannedCharacterPositionOfPrevious >= previousText.Length)
                                {
                                    // Failed need to match all the letters
                                    return false;
                                }
                            }
                            totalLettersMatched++;
                            // Moving past the matched position stops one letter of the previous
                            // word from satisfying two acronym letters; "EE" needs two separate
                            // e's.
                            scannedCharacterPositionOfPrevious++;
                        }
                    }

                    if (totalLettersMatched > 0)
                    {
                        previous.AddCategories("AcronymDefinition");
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lets the surrounding punctuation choose the starting token, with no comma or token
        /// skipping; forward starts true but can be flipped by that context.
        /// </summary>
        public static List<ISequentialToken> IsAcronymDefinition(this TokenLinkedList tokenLinkedList, ISequentialToken item)
        {
            return tokenLinkedList.IsAcronymDefinition(item, false, false, null, true);
        }

        /// <summary>
        /// Returns null when no start can be found or no pass matches; otherwise it returns the
        /// tokens walked by the last comparison made.
        /// </summary>
        public static List<ISequentialToken> IsAcronymDefinition(
            this TokenLinkedList tokenLinkedList,
            ISequentialToken item,
            bool skipComma,
            bool skipOne,
            ISequentialToken startingItem,
            bool forward)
        {
            bool isMatch = false;
            List<ISequentialToken> tokens = null;

            if (item != null && !string.IsNullOrWhiteSpace(item.Text))
            {
                tokens = new List<ISequentialToken>();

                string firstText = item.Text;
                string secondText = item.Text;
                // A trailing 's' is dropped for the alternate text, so a plural "SECs" can match
                // "Securities Exchange Commission"; this applies to any text ending in 's'.
                if (StringHelper.EndsWith(secondText) == 's')
                {
                    secondText = StringHelper.SubstringSafe(firstText, 0, (firstText.Length - 1));
                }

                // "SEC (Securities Exchange Commission)" || "Job Training Partnership Affairs (JTPA)" || 
                // "Federal Personnel Policy Association (FPPA)" || "United Automotive, Aerospace & Agricultural Implements Workers International Union (UAW)" ||
                // "The Housing Assistance Council (HAC)" for abbreviations on one side or the other of the () only
                if (startingItem == null)
                {
                    var nextText = tokenLinkedList.NextText(item);
                    // (" " <-) || (" " ->) for () && ''
                    if (tokenLinkedList.IsPreviousTextAQuote(item, true) && tokenLinkedList.IsNextTextAQuote(item, true))
                    {
                        // For a quoted acronym after "(" or "the (", the definition is read
                        // backwards from the token before that opening.
                        forward = false;
                        // (SEC ' ' ()
                        if (tokenLinkedList.IsPreviousText(item, 2, "("))
                        {
                            startingItem = tokenLinkedList.Previous(item, 3);
                        }
                        // the JTPA ' ' ()
                        else if (tokenLinkedList.IsPreviousText(item, 2, "the") && tokenLinkedList.IsPreviousText(item, 3, "("))
                        {
                            startingItem = tokenLinkedList.Previous(item, 4);
                        }
                    }
                    // (SEC) <-
                    else if (tokenLinkedList.IsPreviousText(item, "(") && nextText == ")")
                    {
                        // For "Securities Exchange Commission (SEC)" the walk runs backwards from
                        // the token just before "(".
                        forward = false;
                        startingItem = tokenLinkedList.Previous(item, 2);
                    }
                    // (
                    else if (nextText == "(")
                    {
                        // For "SEC (Securities ...)" the walk runs forwards from the first token
                        // inside the parenthesis.
                        startingItem = tokenLinkedList.Next(item, 2);
                    }
                }
                // If the starting item is a ","
                if (startingItem != null & skipComma && startingItem.Text == ",")
                {
                    if (forward) { startingItem = tokenLinkedList.Next(startingItem); }
                    else { startingItem = tokenLinkedList.Previous(startingItem); }
                }
                // Skip The Length of the Initial Starting Acronym
                if (startingItem != null & skipOne)
                {
                    if (forward) { startingItem = tokenLinkedList.Next(startingItem); }
                    else { startingItem = tokenLinkedList.Previous(startingItem); }
                    // The Length of the Initial Starting Acronym is followed by a ","
                    if (startingItem != null & skipComma && startingItem.Text == ",")
                    {
                        if (forward) { startingItem = tokenLinkedList.Next(startingItem); }
                        else { startingItem = tokenLinkedList.Previous(startingItem); }
                    }
                }
                if (startingItem != null)
                {
                    // Acronym match must be an uppercase letter match unless the acornym check was on letters only, then try to force letters only match
                    StringBuilder builder = new StringBuilder();
                    // First pass takes the first letter of each token, uppercase only; the
                    // comparison still ignores case.
                    isMatch = tokenLinkedList.LettersOfEachWordEquals(startingItem, firstText, secondText, true, true, forward, builder, System.StringComparison.CurrentCultureIgnoreCase, tokens);
                    if (isMatch == false)
                    {
                        // try the first letter of each word, uppercase or not
                        isMatch = tokenLinkedList.LettersOfEachWordEquals(startingItem, firstText, secondText, true, false, forward, builder, System.StringComparison.CurrentCultureIgnoreCase, tokens);
                    }
                    // Takes every uppercase letter in each token, so "PowerPoint" supplies "PP".
                    if (isMatch == false)
                    {
                        // use every uppercase letter of each word and see if it matches
                        isMatch = tokenLinkedList.LettersOfEachWordEquals(startingItem, firstText, secondText, false, true, forward, builder, System.StringComparison.CurrentCultureIgnoreCase, tokens);
                    }
                    // X may stand for a word, try again with the acronym substitutions
                    if (StringHelper.Contains(secondText, 'X', 'x'))
                    {
                        // When the acronym contains an X, the three passes are repeated with token
                        // text first mapped through the shared acronym substitution table.
                        var dictionary = MicroDictionaries.Shared.AcronymSubstitutions;
                        isMatch = tokenLinkedList.LettersOfEachWordEquals(startingItem, firstText, secondText, true, true, forward, builder, System.StringComparison.CurrentCultureIgnoreCase, tokens, dictionary);
                        if (isMatch == false)
                        {
                            isMatch = tokenLinkedList.LettersOfEachWordEquals(startingItem, firstText, secondText, true, false, forward, builder, System.StringComparison.CurrentCultureIgnoreCase, tokens, dictionary);
                        }
                        if (isMatch == false)
                        {
                            isMatch = tokenLinkedList.LettersOfEachWordEquals(startingItem, firstText, secondText, false, true, forward, builder, System.StringComparison.CurrentCultureIgnoreCase, tokens, dictionary);
                        }
                    }
                }
            }
            // Not A Match was produced so return nothing
            if (isMatch == false) { return null; }
            // Match so return items that needed to be looped to find it
            return tokens;
        }
    }
}
