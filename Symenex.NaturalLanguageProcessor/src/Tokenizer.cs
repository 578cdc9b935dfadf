/*
 * Turns raw text into a TokenLinkedList of categorized tokens and then refines that list in place.
 * Tokenize scans the text, lets Match narrow the candidate TokenMatchers character by character,
 * cuts each token at the longest exact match and records whitespace, tab and line data on
 * neighbouring tokens; MetaTokenize runs the same selection over an IMetaTokenize source. Merge
 * applies the longest-matching TokenSequenceMatcher at each token and numbers sentences and words.
 * The remaining passes add categories, rewrite text or remove tokens, and they read what earlier
 * passes set, which is why StandardBaseline and Sample chain them in a fixed order.
 */
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TokenCategoryName = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Holds only static members and a constant, so calls share no state apart from the
    /// MicroDictionaries.Shared data some passes read.
    /// </summary>
    public class Tokenizer
    {
        /// <summary>
        /// End-of-input marker: MetaTokenize and MetaMatch stop when IMetaTokenize.Peek returns
        /// this character.
        /// </summary>
        public const char NoCharacter = '\0';

        /// <summary>
        /// Null-tolerant wrapper that hands the whole list to a fresh TokenDateCategorizer;
        /// CheckForDotNumbers later skips tokens carrying the Date category.
        /// </summary>
        public static void CheckForDates(TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                TokenDateCategorizer categorizer = new TokenDateCategorizer();
                categorizer.Categorize(tokens);
            }
        }
        
        /// <summary>
        /// Marks a number followed by a unit that MicroDictionaries.IsUnit recognises: the number
        /// gets MeasurementValue and the unit token gets MeasurementUnit, and so does a second unit
        /// token when IsUnit reports one. For a range written with "to" or "-", the number before
        /// the separator is marked as a value too. Only categories are added and no token is merged
        /// or removed, so the foreach over the list is not disturbed.
        /// </summary>
        public static void CheckForMeasurementUnits(TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                foreach (ISequentialToken token in tokens)
                {
                    if (token != null && token.HasCategory(TokenCategoryName.MathNumber))
                    {
                        ISequentialToken nextToken = tokens.Next(token);
                        if (nextToken != null)
                        {
                            // When neither the number nor the following token has whitespace after
                            // it, a hyphen or period between number and unit is skipped, so in
                            // "5-mm" the unit lookup sees "mm" rather than "-".
                            if (!token.HasWhiteSpaceAfter && !nextToken.HasWhiteSpaceAfter)
                            {
                                // could be a dash or a period
                                if (nextToken.Text == "-" || nextToken.Text == ".")
                                {
                                    nextToken = tokens.Next(nextToken);
                                }
                            }
                            if (nextToken != null)
                            {
                                ISequentialToken nextNextToken = tokens.Next(nextToken, true);
                                // IsUnit's result is read as follows: 0 means no unit, 1 or more
                                // marks nextToken, and above 1 also marks nextNextToken.
                                // nextNextToken is null at the end of the list, hence the
                                // null-conditional on its text.
                                int unitMatch = MicroDictionaries.IsUnit(nextToken.Text, nextNextToken?.Text);
                                if (unitMatch > 0)
                                {
                                    nextToken.AddCategories(TokenCategoryName.MeasurementUnit);
                                    token.AddCategories(TokenCategoryName.MeasurementValue);
                                    if (unitMatch > 1 && nextNextToken != null)
                                    {
                                        nextNextToken.AddCategories(TokenCategoryName.MeasurementUnit);
                                    }
                                    // In "10 to 20 mm" the unit follows 20, so the token before 20
                                    // is checked for "to" or "-", and the number before that, 10,
                                    // is also marked MeasurementValue.
                                    ISequentialToken previousToken = tokens.Previous(token, true);
                                    if (previousToken != null)
                                    {
                                        if (previousToken.Text == "to" || previousToken.Text == "-")
                                        {
                                            ISequentialToken earlierToken = tokens.Previous(previousToken, true);
                                            if (earlierToken != null && earlierToken.HasCategory(TokenCategoryName.MathNumber))
                                            {
                                                earlierToken.AddCategories(TokenCategoryName.MeasurementValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a mixed letter/digit token whose trailing letters are a key of the shared Months
        /// dictionary, so "12Feb" becomes "12" and "Feb", and recomputes the categories of both
        /// pieces. If the token three positions after the split-off letters is a number of at least
        /// five digits on the same line, that number is also cut after its fourth character. The
        /// list changes while it is walked, and the walk continues with tokens.Next from the
        /// shortened token.
        /// </summary>
        public static void PatentSpecialSplitter(TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                TokenMatcher letterMatcher = null;
                TokenMatcher numberMatcher = null;
                Dictionary<string, long> months = MicroDictionaries.Shared.Months;
                for (ISequentialToken token = tokens.First; token != null; token = tokens.Next(token))
                {
                    // Candidates are tokens of more than three characters in
                    // DigitFollowedByLettersAndDigits, or tokens of any length in
                    // LetterFollowedByDigitsAndLetters.
                    if (token.Text.Length > 3 && token.HasCategory(TokenCategoryName.DigitFollowedByLettersAndDigits) || token.HasCategory(TokenCategoryName.LetterFollowedByDigitsAndLetters))
                    {
                        // The returned index is used as the start of the trailing letters: for
                        // "12Feb" it is 2, so lettersAfter is "Feb". An index of 0 or below leaves
                        // the token unchanged, so the original token always keeps at least one
                        // leading character.
                        int indexOfCategoryChange = StringHelper.IndexOfCharacterMatchGoingBackwards(token.Text, new StringHelper.CharacterTest(char.IsLetter));
                        if (indexOfCategoryChange > 0)
                        {
                            string lettersAfter = token.Text.SubstringSafe(indexOfCategoryChange);
                            if (months.ContainsKey(lettersAfter))
                            {
                                //
                                // these two are split to avoid mangling "3M12Feb2012
                                //
                                token.Text = token.Text.SubstringSafe(0, indexOfCategoryChange);
                                // The shortened text no longer carries the letters that made it
                                // mixed, so these categories are dropped before the matcher
                                // recomputes the token's categories.
                                token.RemoveCategories(TokenCategoryName.MixedLettersAndDigits);
                                token.RemoveCategories(TokenCategoryName.DigitFollowedByLettersAndDigits);
                                SequentialToken newToken = new SequentialToken()
                                {
                                    Text = lettersAfter
                                };
                                // The new token is prepared against the original before either is
                                // recategorized, and it joins the list only at the Insert call
                                // below, once its categories are set.
                                tokens.PrepareToInsert(token, newToken, indexOfCategoryChange, false);
                                // Matchers are created on first use and reused for every later
                                // split in this call; Recategorize restarts them each time.
                                if (letterMatcher == null)
                                {
                                    letterMatcher = new TokenMatcherLetter();
                                }
                                if (numberMatcher == null)
                                {
                                    numberMatcher = new TokenMatcherNumber();
                                }
                                // Recategorize removes the matcher's categories and adds them back
                                // only when the whole text is an exact match. The front part goes
                                // through the letter matcher when it still has
                                // LetterFollowedByDigitsAndLetters, and through the number matcher
                                // otherwise.
                                Recategorize(newToken, letterMatcher);
                                if (token.HasCategory(TokenCategoryName.LetterFollowedByDigitsAndLetters))
                                {
                                    Recategorize(token, letterMatcher);
                                }
                                else
                                {
                                    Recategorize(token, numberMatcher);
                                }
                                tokens.Insert(token, newToken);
                                // A NumericValue above 9999 means at least five digits before any
                                // fraction, and the line check keeps the split from reaching into
                                // the next line.
                                ISequentialToken possibleMonthAndDay = tokens.Next(newToken, 3);
                                if (possibleMonthAndDay != null && possibleMonthAndDay.LineNumber == token.LineNumber && possibleMonthAndDay.HasCategory(TokenCategoryName.MathNumber) && possibleMonthAndDay.NumericValue > 9999)
                                {
                                    // The first four characters stay in place and the rest become
                                    // a new token: "201215" is cut into "2012" and "15", and
                                    // "10000" into "1000" and "0".
                                    string numberAfter = possibleMonthAndDay.Text.SubstringSafe(4);
                                    if (!string.IsNullOrEmpty(numberAfter))
                                    {
                                        possibleMonthAndDay.Text = possibleMonthAndDay.Text.SubstringSafe(0, 4);
                                        SequentialToken newNumberToken = new SequentialToken()
                                        {
                                            Text = numberAfter
                                        };
                                        tokens.PrepareToInsert(possibleMonthAndDay, newNumberToken, indexOfCategoryChange, false);
                                        // Both numeric pieces go back through the number matcher
                                        // so that their categories match their new, shorter texts.
                                        Recategorize(possibleMonthAndDay, numberMatcher);
                                        Recategorize(newNumberToken, numberMatcher);
                                        tokens.Insert(possibleMonthAndDay, newNumberToken);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Within each sentence, takes the first integer followed by ")" and, if it is at least 1,
        /// collects the following numbers that are also followed by ")" in the same sentence, as
        /// long as each is one more than the last. When at least two are collected, all get
        /// NumberingWithinSentence: "1) red 2) green 3) blue" tags 1, 2 and 3. A break in the
        /// sequence, as in "1) a 3) b", discards the whole run. Grouping uses SentenceNumber, which
        /// Merge assigns.
        /// </summary>
        public static void CheckForParenthesisNumbering(TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                int currentSentenceNumber = 0;
                bool foundNumbering = false;
                List<ISequentialToken> collectedTokens = new List<ISequentialToken>();
                foreach (ISequentialToken token in tokens)
                {
                    if (token != null)
                    {
                        // Entering a new sentence clears foundNumbering. Only the first integer
                        // followed by ")" in a sentence can start a run, even when that run fails
                        // or its value is below 1.
                        if (currentSentenceNumber != token.SentenceNumber)
                        {
                            currentSentenceNumber = token.SentenceNumber;
                            foundNumbering = false;
                        }
                        if (!foundNumbering && token.HasCategory(TokenCategoryName.MathNumber) && token.HasCategory(TokenCategoryName.Integer) && tokens.NextText(token) == ")")
                        {
                            foundNumbering = true;
                            if (token.NumericValue >= 1)
                            {
                                collectedTokens.Clear();
                                collectedTokens.Add(token);
                                // Next(token, 2) steps over the ")" after the starting number;
                                // nextValue is the value the next item must have, such as 2 after
                                // "1)".
                                ISequentialToken nextToken = tokens.Next(token, 2);
                                decimal nextValue = token.NumericValue + 1;
                                while (nextToken != null && nextToken.SentenceNumber == currentSentenceNumber)
                                {
                                    // Tokens in between, such as the item text, are stepped over;
                                    // only numbers followed by ")" are compared with nextValue.
                                    if (nextToken.HasCategory(TokenCategoryName.MathNumber) && tokens.IsNextText(nextToken, ")"))
                                    {
                                        if (nextToken.NumericValue == nextValue)
                                        {
                                            nextValue++;
                                            collectedTokens.Add(nextToken);
                                        }
                                        else
                                        {
                                            collectedTokens.Clear();
                                            break;
                                        }
                                    }
                                    nextToken = tokens.Next(nextToken);
                                }
                                // A lone "1)" is not treated as numbering; at least two
                                // consecutive items are required.
                                if (collectedTokens.Count > 1)
                                {
                                    foreach (ISequentialToken tokenInSequence in collectedTokens)
                                    {
                                        tokenInSequence.AddCategories(TokenCategoryName.NumberingWithinSentence);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Null-tolerant wrapper that runs a TokenCompanyCategorizer over the whole list in one
        /// call.
        /// </summary>
        public static void CheckForCompanyNames(TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                TokenCompanyCategorizer categorizer = new TokenCompanyCategorizer();
                Stopwatch timer = new Stopwatch();
                timer.Start();
                categorizer.Categorize(tokens, false);
                timer.Stop();
            }
        }
        /// <summary>
        /// Decides whether a quote character directly after previousToken can be a trailing
        /// apostrophe on it. The token must be a Word with no whitespace after it and must not be
        /// MixedLettersAndDigits. A single-letter word qualifies only as o, O, n or N. A longer
        /// word qualifies when it ends in s or S, or in "in" in any letter case, so "James" and
        /// "goin" pass while "cat" does not.
        /// </summary>
        private static bool CouldBeAnApostrophe(ISequentialToken previousToken)
        {
            bool retVal = false;
            if (previousToken != null && !previousToken.HasWhiteSpaceAfter && previousToken.HasCategory(TokenCategoryName.Word) && !previousToken.HasCategory(TokenCategoryName.MixedLettersAndDigits))
            {
                string text = previousToken.Text;
                if (text.Length == 1)
                {
                    retVal = previousToken.Text == "o" || previousToken.Text == "O" || previousToken.Text == "n" || previousToken.Text == "N";
                }
                else if (text.Length > 1)
                {
                    switch (text[text.Length - 1])
                    {
                        case 's':
                        case 'S':
                            retVal = true;
                            break;
                        case 'n':
                        case 'N':
                            if (text[text.Length - 2] == 'i' || text[text.Length - 2] == 'I')
                            {
                                retVal = true;
                            }
                            break;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Joins a trailing apostrophe to the word before it, so "James" and "'" become the single
        /// token "James'", while leaving quote characters that open or close a quotation as they
        /// are. Separate counters of unclosed opening quotes are kept for straight single quotes,
        /// backticks and curly single quotes. A quote that can close an open one does so instead of
        /// being merged. Only single-character tokens are examined.
        /// </summary>
        public static void MergeApostropheAtEnd(TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                ISequentialToken currentToken = tokens.First;
                ISequentialToken previousToken = null;
                int lineNumber = 0;
                int singleQuote = 0;
                int backTick = 0;
                int singleCurlyQuote = 0;
                while (currentToken != null)
                {
                    // Quote counts are kept per line: at the first token of a new line all three
                    // counters restart at zero, so an unclosed quote never carries over.
                    if (lineNumber != currentToken.LineNumber)
                    {
                        lineNumber = currentToken.LineNumber;
                        singleQuote = 0;
                        backTick = 0;
                        singleCurlyQuote = 0;
                    }
                    if (currentToken.Text.Length == 1)
                    {
                        bool goodApostrophe = false;
                        switch (currentToken.Text)
                        {
                            // A straight quote first closes an open one; failing that it is merged
                            // when the word before can take an apostrophe. Otherwise it counts as
                            // opening when it starts the list, follows whitespace, or follows a
                            // token that fails the Word/MixedLettersAndDigits category check.
                            // Directly after a word that cannot take an apostrophe, as in "cat'",
                            // it is neither merged nor counted.
                            case "'":
                                if (singleQuote > 0)
                                {
                                    singleQuote--;
                                }
                                else if(CouldBeAnApostrophe(previousToken))
                                {
                                    goodApostrophe = true;
                                }
                                else if (previousToken == null)
                                {
                                    singleQuote++;
                                }
                                else
                                {
                                    if (previousToken.HasWhiteSpaceAfter || !previousToken.HasCategory(TokenCategoryName.Word, TokenCategoryName.MixedLettersAndDigits))
                                    {
                                        singleQuote++;
                                    }
                                }
                                break;
                            // Backticks follow the same rules as straight quotes, with their own
                            // counter.
                            case "`":
                                if (backTick > 0)
                                {
                                    backTick--;
                                }
                                else if (CouldBeAnApostrophe(previousToken))
                                {
                                    goodApostrophe = true;
                                }
                                else if (previousToken == null)
                                {
                                    backTick++;
                                }
                                else
                                {
                                    if (previousToken.HasWhiteSpaceAfter || !previousToken.HasCategory(TokenCategoryName.Word, TokenCategoryName.MixedLettersAndDigits))
                                    {
                                        backTick++;
                                    }
                                }
                                break;
                            // A left curly quote can only open a quotation, so it always raises
                            // its counter and is never merged.
                            case "‘":
                                singleCurlyQuote++;
                                break;
                            // A right curly quote closes an open left one if there is one;
                            // otherwise it follows the same merge-or-open rules as the straight
                            // quote.
                            case "’":
                                if (singleCurlyQuote > 0)
                                {
                                    singleCurlyQuote--;
                                }
                                else if (CouldBeAnApostrophe(previousToken))
                                {
                                    goodApostrophe = true;
                                }
                                else if (previousToken == null)
                                {
                                    singleCurlyQuote++;
                                }
                                else
                                {
                                    if (previousToken.HasWhiteSpaceAfter || !previousToken.HasCategory(TokenCategoryName.Word, TokenCategoryName.MixedLettersAndDigits))
                                    {
                                        singleCurlyQuote++;
                                    }
                                }
                                break;
                        }
                        // The quote is merged onto the word, SingleLetter is dropped because a
                        // word like "o'" now has two characters, and the quote token is removed.
                        // Setting currentToken back to the merged word makes it the previous token
                        // for the next step and lets tokens.Next continue from a token that is
                        // still in the list.
                        if (goodApostrophe && previousToken != null)
                        {
                            currentToken.MergeTo(previousToken, true);
                            previousToken.RemoveCategories(TokenCategoryName.SingleLetter);
                            tokens.Remove(currentToken);
                            currentToken = previousToken;
                        }
                    }
                    previousToken = currentToken;
                    currentToken = tokens.Next(currentToken);
                }
            }
        }
        /// <summary>
        /// Wherever TrySimpleConversion reports a span starting at the current token, every token
        /// up to lastValidToken is tagged CardinalNumber and gets its own NumericValue from
        /// GetCardinalTokenValue, called with long.MinValue. Scanning resumes after the span, so
        /// its inner tokens are not tried again as starts; otherwise it moves on one token.
        /// </summary>
        public static void CheckForCardinalNumbers(TokenLinkedList tokens, bool setIndividualTokenValues)
        {
            if (tokens != null && tokens.Count > 0)
            {
                TokenCardinalNumberCategorizer categorizer = new TokenCardinalNumberCategorizer();
                ISequentialToken currentToken = tokens.First;
                while (currentToken != null)
                {
                    decimal overallValue;
                    ISequentialToken lastValidToken;
                    if (categorizer.TrySimpleConversion(tokens, currentToken, out overallValue, out lastValidToken))
                    {
                        // The span is walked through the Next links and bounded by Id, so Ids must
                        // increase along the list; Tokenize's default Id of text index plus one
                        // meets this.
                        for (ISequentialToken loop = currentToken; loop != null && loop.Id <= lastValidToken.Id; loop = loop.Next)
                        {
                            loop.AddCategories(TokenCategoryName.CardinalNumber);
                            loop.NumericValue = (decimal)categorizer.GetCardinalTokenValue(loop, long.MinValue);
                        }
                        currentToken = lastValidToken.Next;
                    }
                    else
                    {
                        currentToken = currentToken.Next;
                    }
                }
            }
        }
        /// <summary>
        /// Merges dotted runs such as "1.2.3" into one token whose NumericValue comes from
        /// RoughToDecimal and whose only category becomes DotNumber, or DotXNumber when an "x" or
        /// "X" appears in place of a number, as in "1.x". A run is a WholeNumber followed by
        /// touching "." and Integer pairs. A Date or ReferenceList token inside the run cancels it,
        /// and runs that look like phone numbers stay split. Categories named in
        /// categoriesToPreserve survive the reset. ignorePartial drops a run that ends on anything
        /// other than whitespace or the end of the list.
        /// </summary>
        public static void CheckForDotNumbers(TokenLinkedList tokens, List<string> categoriesToPreserve = null, bool ignorePartial = false)
        {
            if (tokens != null)
            {
                for (ISequentialToken startingToken = tokens.First; startingToken != null; startingToken = tokens.Next(startingToken))
                {
                    // The start must touch the next token and be a WholeNumber that no earlier
                    // pass marked as Date or ReferenceList.
                    if (!startingToken.HasWhiteSpaceAfter && startingToken.HasCategory(TokenCategoryName.WholeNumber) && !startingToken.HasCategory(TokenCategoryName.Date) && !startingToken.HasCategory(TokenCategoryName.ReferenceList))
                    {
                        ISequentialToken xORxtoken = null;
                        ISequentialToken endingToken = null;
                        ISequentialToken partialMatch = null;
                        ISequentialToken nextToken = tokens.Next(startingToken);
                        // Consumes touching "." plus integer pairs; endingToken is the last
                        // integer accepted, and partialMatch keeps it for the case where the run
                        // ends on something unexpected.
                        while (nextToken != null && !nextToken.HasWhiteSpaceBefore)
                        {
                            // A date anywhere in the run, whether directly or after a dot,
                            // discards the whole run instead of merging it.
                            if (nextToken.HasCategory(TokenCategoryName.Date))
                            {
                                endingToken = null;
                                break;
                            }
                            // A touching token other than ".", such as the "a" in "1.2a", ends the
                            // run. By default "1.2" is still merged through partialMatch; with
                            // ignorePartial nothing is.
                            if (nextToken.Text != ".")
                            {
                                endingToken = ignorePartial ? null : partialMatch;
                                break;
                            }
                            else
                            {
                                ISequentialToken checkForDate = tokens.Next(nextToken);
                                if (checkForDate != null && checkForDate.HasCategory(TokenCategoryName.Date))
                                {
                                    endingToken = null;
                                    break;
                                }
                                else if (checkForDate != null && checkForDate.HasCategory(TokenCategoryName.ReferenceList))
                                {
                                    endingToken = null;
                                    break;
                                }
                                // A dot with nothing touching after it, as in "1.2. Next", stops
                                // the run at the last integer; "1. Next" has no integer after a
                                // dot, so partialMatch is null and nothing merges.
                                if (checkForDate == null || checkForDate.HasWhiteSpaceBefore)
                                {
                                    endingToken = ignorePartial ? null : partialMatch;
                                    break;
                                }
                                // An x after a dot is accepted in place of an integer and switches
                                // the final category to DotXNumber.
                                if (checkForDate.Text == "X" || checkForDate.Text == "x")
                                {
                                    xORxtoken = checkForDate;
                                }
                                else if (!checkForDate.HasCategory(TokenCategoryName.Integer))
                                {
                                    endingToken = ignorePartial ? null : partialMatch;
                                    break;
                                }
                                partialMatch = checkForDate;
                                endingToken = checkForDate;
                                nextToken = tokens.Next(checkForDate);
                            }
                        }
                        // Only a run that reached at least one integer after a dot is merged.
                        if (endingToken != null && endingToken != startingToken)
                        {
                            // Phone-like runs stay as separate tokens; moving startingToken to
                            // endingToken makes the for loop resume after the run, so its inner
                            // numbers are not tried as new starts.
                            if (LooksLikeAPhoneNumber(tokens, startingToken, endingToken))
                            {
                                startingToken = endingToken;
                                continue;
                            }
                            // Every token after the start, up to and including endingToken and the
                            // dots between, is merged into startingToken; the successor is read
                            // before temp is removed from the list.
                            ISequentialToken p = tokens.Next(startingToken);
                            while (p != null)
                            {
                                ISequentialToken temp = p;
                                temp.MergeTo(startingToken, false);
                                p = tokens.Next(temp);
                                tokens.Remove(temp);
                                if (temp == endingToken)
                                {
                                    break;
                                }
                            }
                            // The merged text is converted as a whole, so "1.2.3" gets whatever
                            // value RoughToDecimal yields for that string.
                            startingToken.NumericValue = SimpleConversions.RoughToDecimal(startingToken.Text);
                            // save these categories
                            HashSet<string> savedCategories = null;
                            // Only the preserved categories the token actually has are saved,
                            // because ClearCategories below removes every category, WholeNumber
                            // included.
                            if (categoriesToPreserve != null && startingToken.HasCategory(categoriesToPreserve))
                            {
                                savedCategories = new HashSet<string>();
                                foreach (string categoryName in categoriesToPreserve)
                                {
                                    if (startingToken.HasCategory(categoryName))
                                    {
                                        savedCategories.Add(categoryName);
                                    }
                                }
                            }
                            startingToken.ClearCategories();
                            startingToken.AddCategories(xORxtoken != null ? TokenCategoryName.DotXNumber : TokenCategoryName.DotNumber);
                            if (savedCategories != null)
                            {
                                startingToken.AddCategories(savedCategories);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is a basic check. It doesn't check for area codes.
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="startingToken"></param>
        /// <param name="endingToken"></param>
        /// <returns></returns>
        private static bool LooksLikeAPhoneNumber(TokenLinkedList tokens, ISequentialToken startingToken, ISequentialToken endingToken)
        {
            // Encodes the run's number groups by their lengths, one decimal digit per group, and
            // accepts only the 1-3-3-4 and 3-3-4 layouts. Each group must be a WholeNumber of at
            // most four characters. For "555.123.4567" the lengths 3, 3 and 4 give total 334; for
            // "1.555.123.4567" they give 1334. Once total exceeds 2000, no further group can
            // produce either value, so the walk stops early.
            if (tokens != null && startingToken != null && endingToken != null)
            {
                int total = 0;
                for (ISequentialToken token = startingToken; token != null; token = tokens.Next(token))
                {
                    if (token.Text != ".")
                    {
                        if (token.Text.Length > 4 || !token.HasCategory(TokenCategoryName.WholeNumber) || total > 2000)
                        {
                            return false;
                        }
                        total *= 10;
                        total += token.Text.Length;
                    }
                    if (token == endingToken)
                    {
                        break;
                    }
                }
                if (total == 1334 || total == 334)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Convenience overload that uses the shared Punctuated dictionary from MicroDictionaries.
        /// </summary>
        public static TokenLinkedList StandardBaseline(string source)
        {
            return StandardBaseline(source, MicroDictionaries.Shared.Punctuated);
        }
        /// <summary>
        /// Common basic matchers and punctuation for numbers and words
        /// </summary>
        /// <param name="source"></param>
        /// <param name="punctuated"></param>
        /// <param name="modifyTokenSentenceFields"></param>
        /// <returns></returns>
        public static TokenLinkedList StandardBaseline(string source, DictionaryStringTreeNode punctuated, bool modifyTokenSentenceFields = true)
        {
            // Character matchers for numbers, line-counting whitespace, letters (CheckForRoman and
            // AllowUnderscore on) and underscore fields; Tokenize lets the longest exact match
            // among them decide each token.
            List<TokenMatcher> fundamentalMatchers = new List<TokenMatcher>()
            {
                new TokenMatcherNumber()
                , new TokenMatcherWhiteSpaceWithLineCounter()
                , new TokenMatcherLetter()
                {
                    CheckForRoman = true
                    , AllowUnderscore = true
                }
                , new TokenMatcherUnderscoreField()
            };
            TokenLinkedList tokens = new TokenLinkedList();
            // No factory is passed, so tokens are SequentialToken instances, and each character no
            // matcher claims becomes its own single-character token.
            Tokenize(tokens, null, source, fundamentalMatchers);
            // Apostrophes are merged before punctuation merging, while quote characters are still
            // separate single-character tokens and the whitespace flags are still as Tokenize set
            // them.
            MergeApostropheAtEnd(tokens);
            // Without a punctuation dictionary Merge is skipped, so SentenceNumber and WordNumber
            // are not assigned here.
            if (punctuated != null)
            {
                List<TokenSequenceMatcher> punctuations = new List<TokenSequenceMatcher>()
                {
                    new PunctuatedTokenSequenceMatcher(punctuated)
                };
                Merge(tokens, punctuations, modifyTokenSentenceFields);
            }
            return tokens;
        }
        /// <summary>
        /// A very simple sample of how to create a complete tokenizer with specific matchers in a useful general order.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TokenLinkedList Sample(string source)
        {
            // Sequence matchers for Merge. Merge keeps the first matcher with the strictly longest
            // match, so the order of this list only settles ties between equally long matches.
            List<TokenSequenceMatcher> sequences = new List<TokenSequenceMatcher>()
            {
                new EmailSimpleTokenSequenceMatcher(),
                new CreditCardTokenSequenceMatcher(),
                new SocialSecurityTokenSequenceMatcher(),
                new FederalEmployerIdentificationNumberTokenSequenceMatcher(),
                new NationalInsuranceNumberTokenSequenceMatcher(),
                new NationalInsuranceNumberNoSpacesTokenSequenceMatcher(),
                new SocialInsuranceNumberTokenSequenceMatcher(),
                new SocialInsuranceNumberNoSpacesTokenSequenceMatcher(),
                new PhoneTokenSequenceMatcher(),
                new CurrencyUnitedStatesTokenSequenceMatcher(),
                new PercentageTokenSequenceMatcher(),
                new StartOfSentenceParenthesesNumberingTokenSequenceMatcher(),
                new ParenthesesNumberingTokenSequenceMatcher(),
                new PatentParagraphNumberTokenSequenceMatcher(),
                new StartOfSentenceNumberPeriodTokenSequenceMatcher(),
                new StartOfSentenceNumberParenthesesTokenSequenceMatcher(),
                new StartOfSentenceDecimalNumberTokenSequenceMatcher(),
                new UriTokenSequenceMatcher(2),
                new DesignPatentTokenSequenceMatcher(),
                new SingularAndPluralTokenSequenceMatcher(),
                new MixedLettersAndDigitsHyphenatedMatcher(),
                new HyphenatedNumbersMatcher(),
            };

            // Splitting, date, company and dot-number passes run before Merge so the sequence
            // matchers see their categories and merged tokens. Dates come before dot numbers
            // because CheckForDotNumbers skips Date tokens. Parenthesis numbering follows Merge
            // because it groups by the SentenceNumber that Merge assigns.
            TokenLinkedList tokens = StandardBaseline(source);
            PatentSpecialSplitter(tokens);
            CheckForDates(tokens);
            CheckForCompanyNames(tokens);
            CheckForDotNumbers(tokens, null, false);
            Merge(tokens, sequences);
            CheckForParenthesisNumbering(tokens);
            CheckForMeasurementUnits(tokens);
            return tokens;
        }
        /// <summary>
        /// Tokenize from the source document into the token collection
        /// </summary>
        /// <param name="collection">Output result: will populate a list of tokens</param>
        /// <param name="create">Factory pattern to create an ISequentialToken type</param>
        /// <param name="source">A string of text from an input document</param>
        /// <param name="matchers">Matchers built-in to the tokenizers or custom that contain categorization instructions</param>
        public static void Tokenize(ISequentialTokenCollection collection, CreateISequentialToken create, string source, IEnumerable<TokenMatcher> matchers, bool addTokensThatDoNotIncludeACategory = true)
        {
            // A null collection is ignored; an empty source adds no tokens.
            if (collection == null) return;
            TokenMatchers tokenMatchers = new TokenMatchers(matchers);
            if (!string.IsNullOrEmpty(source))
            {
                // Line numbers start at 1, and the first token counts as preceded by whitespace
                // with no tab.
                int lineCounter = 1;
                int index = 0;
                int lengthRemaining = source.Length;
                ISequentialToken previousToken = null;
                bool previousTokenWhiteSpaceAfter = true;
                bool previousTokenTabAfter = false;
                TokenMatcherWhiteSpaceWithLineCounter whiteSpaceSpecialMatcher = tokenMatchers.WhiteSpaceSpecialMatcher;
                // Each pass consumes matchLength characters, at least one, so the scan always
                // advances.
                while (index < lengthRemaining)
                {
                    // Matchers see the last emitted token through the shared Context; whitespace
                    // produces no token, so across a gap this is still the token before it.
                    tokenMatchers.Context.PreviousToken = previousToken;
                    // Candidates are preselected by the first character. When none apply,
                    // matchLength stays 1 and the character becomes a token without categories, or
                    // is not added when addTokensThatDoNotIncludeACategory is false.
                    List<TokenMatcher> filteredMatchers = tokenMatchers.GetMatchers(source[index]);
                    int matchLengthTotal = 0;
                    if (filteredMatchers.Count > 0)
                    {
                        matchLengthTotal = Match(source, index, lengthRemaining - index, filteredMatchers);
                    }
                    int matchLength = 1;
                    int bestIndex = -1;
                    bool matchFound = false;
                    TokenMatcher matcherWithExactMatch = null;
                    if (matchLengthTotal > 0)
                    {
                        // The winner is the matcher with the largest LongestIndexExactMatch; when
                        // several share that index, matcherWithExactMatch is cleared and all of
                        // them are applied below. For example, if a number matcher's exact match
                        // ends at index 2 and a letter matcher's at 0, the token is three
                        // characters long and only the number matcher categorizes it.
                        foreach (TokenMatcher matcher in filteredMatchers)
                        {
                            int indexOfExact = matcher.LongestIndexExactMatch;
                            if (indexOfExact >= 0)
                            {
                                if (bestIndex < indexOfExact)
                                {
                                    bestIndex = indexOfExact;
                                    matchFound = true;
                                    matcherWithExactMatch = matcher;
                                }
                                else if (bestIndex == indexOfExact)
                                {
                                    matcherWithExactMatch = null;
                                }
                            }
                        }
                        if (matchFound)
                        {
                            matchLength = bestIndex + 1;
                        }
                    }
                    ISequentialToken newToken = null;
                    bool whiteSpace = false;
                    bool whiteSpaceTab = false;
                    // When the whitespace matcher alone wins, no token is created; the run only
                    // updates whitespace flags, the line counter and, for a non-breaking space,
                    // the previous token's categories.
                    if (matcherWithExactMatch == whiteSpaceSpecialMatcher && whiteSpaceSpecialMatcher != null)
                    {
                        whiteSpace = true;
                        // A single ordinary space holds no tab or line break, so Calculate is
                        // skipped for it.
                        if(matchLength > 1 || source[index] != ' ')
                        {
                            whiteSpaceTab = whiteSpaceSpecialMatcher.Calculate(source.SubstringSafe(index, matchLength));
                            // LineCount is read after Calculate has processed this same whitespace
                            // text.
                            lineCounter += whiteSpaceSpecialMatcher.LineCount;
                            // a non-breaking space is noted on the token before it
                            if (source[index] == '\u00A0' && previousToken != null)
                            {
                                previousToken.AddCategories("HasNonBreakingSpaceAfter");
                            }
                        }
                    }
                    else if (matchFound || addTokensThatDoNotIncludeACategory || whiteSpaceSpecialMatcher == null)
                    {
                        string matchedText = source.SubstringSafe(index, matchLength);
                        if (matchFound || addTokensThatDoNotIncludeACategory)
                        {
                            // A token without a positive Id gets index + 1, so Ids rise with the
                            // text position; CheckForCardinalNumbers compares Ids along the list.
                            newToken = create != null ? create() : new SequentialToken();
                            if (newToken.Id <= 0)
                            {
                                newToken.Id = index + 1;
                            }
                            newToken.Text = matchedText;
                            newToken.TextIndex = index;
                            newToken.LineNumber = lineCounter;
                            // The before flags come from the previous pass, because whitespace is
                            // consumed as its own step before the next token is built.
                            newToken.HasWhiteSpaceBefore = previousTokenWhiteSpaceAfter;
                            newToken.HasTabBefore = previousTokenTabAfter;
                            // LineBreakBefore compares against the last emitted token, so a line
                            // break inside skipped whitespace still registers on the next token.
                            if(previousToken != null && previousToken.LineNumber != lineCounter)
                            {
                                newToken.LineBreakBefore = true;
                            }
                            bool suppress = false;
                            if (matchFound)
                            {
                                // A single winner either suppresses the token or categorizes it.
                                // With tied winners, each tied matcher categorizes it in list
                                // order until one that suppresses is reached.
                                if (matcherWithExactMatch != null)
                                {
                                    if (matcherWithExactMatch.SuppressToken)
                                    {
                                        suppress = true;
                                    }
                                    else
                                    {
                                        matcherWithExactMatch.Matched(newToken);
                                    }
                                }
                                else
                                {
                                    foreach (TokenMatcher matcher in filteredMatchers)
                                    {
                                        if (bestIndex == matcher.LongestIndexExactMatch)
                                        {
                                            if (matcher.SuppressToken)
                                            {
                                                suppress = true;
                                                break;
                                            }
                                            matcher.Matched(newToken);
                                        }
                                    }

                                }
                            }
                            // Both non-breaking hyphen forms from StringHelper get
                            // NonBreakingHyphen, whichever matcher produced them.
                            if (matchedText == StringHelper.NonBreakingHyphenString || matchedText == StringHelper.NonBreakingHyphenSubstituteString)
                            {
                                newToken.AddCategories(TokenCategoryName.NonBreakingHyphen);
                            }
                            // A suppressed token is built but not added. With
                            // addTokensThatDoNotIncludeACategory false, tokens left with no
                            // categories are also not added.
                            if (!suppress)
                            {
                                if (addTokensThatDoNotIncludeACategory || newToken.CategoriesCount > 0)
                                {
                                    collection.Add(newToken);
                                }
                            }
                            // A token categorized as WhiteSpace marks the gap for the next token
                            // in the same way as skipped whitespace does.
                            whiteSpace = newToken.HasCategory(TokenCategoryName.WhiteSpace);
                            whiteSpaceTab = whiteSpace && newToken.HasCategory(TokenCategoryName.Tab);
                        }
                        // Lines are counted from the matched text when several matchers tied or
                        // when there is no whitespace matcher; in the other cases line breaks are
                        // counted only in the whitespace branch above.
                        if (matchFound && matcherWithExactMatch == null || whiteSpaceSpecialMatcher == null)
                        {
                            lineCounter += matchedText.CountLines();
                        }
                    }
                    // The token before a whitespace run is flagged as having whitespace after it,
                    // plus a tab when the run held one.
                    if (previousToken != null && whiteSpace)
                    {
                        previousToken.HasWhiteSpaceAfter = true;
                        if (whiteSpaceTab)
                        {
                            previousToken.HasTabAfter = true;
                        }
                    }
                    // Whitespace builds no token, so the token before it stays the previous one.
                    previousToken = newToken ?? previousToken;
                    // This step's whitespace state becomes the next token's HasWhiteSpaceBefore
                    // and HasTabBefore.
                    previousTokenWhiteSpaceAfter = whiteSpace;
                    previousTokenTabAfter = whiteSpaceTab;
                    index += matchLength;
                }
                // The end of the text counts as whitespace after the last token, without a tab.
                if (previousToken != null)
                {
                    previousToken.HasWhiteSpaceAfter = true;
                    previousToken.HasTabAfter = false;
                }
            }
        }
        /// <summary>
        /// This is the recursive matching for tokenizing
        /// </summary>
        /// <param name="source">the text to work with</param>
        /// <param name="textIndex">the text index of the text to work with</param>
        /// <param name="lengthRemaining">the number of characters remaining on the original string to work with</param>
        /// <param name="filteredMatchers">the current list of matchers that might still match</param>
        /// <returns>the length of the matching text, referencing the segment of 'source' that is analyzed from 'index' an forward.</returns>
        private static int Match(string source, int textIndex, int lengthRemaining, List<TokenMatcher> filteredMatchers)
        {
            // Feeds characters to the candidate matchers in lockstep and drops each one that
            // reports TokenMatch.None by swapping it into the tail of the list and shrinking
            // countDownFrom, reordering the list in place. While two or more matchers remain, they
            // all advance together; once only one is left, it runs alone until it fails or the
            // text ends. The returned length only tells the caller that something was consumed;
            // the token length comes from each matcher's LongestIndexExactMatch.
            int matchLength = 0;
            foreach(TokenMatcher matcher in filteredMatchers)
            {
                // Each matcher is reset before a new token is scanned.
                matcher.Start();
            }
            // countDownFrom is the index of the last surviving matcher; with a single candidate it
            // is already 0, so the shared loop is skipped.
            int countDownFrom = filteredMatchers.Count - 1;
            for (; matchLength < lengthRemaining && countDownFrom > 0; matchLength++)
            {
                char nextCharacter = source[textIndex + matchLength];
                for (int loop = 0; loop <= countDownFrom; loop++)
                {
                    TokenMatcher matcher = filteredMatchers[loop];
                    // The failed matcher swaps places with the last survivor, and loop is
                    // decremented so the survivor moved into this slot is still tested against the
                    // same character.
                    if (matcher.IsMatchSoFar(matchLength, nextCharacter) == TokenMatch.None)
                    {
                        filteredMatchers[loop] = filteredMatchers[countDownFrom];
                        filteredMatchers[countDownFrom] = matcher;
                        countDownFrom--;
                        loop--;
                    }
                }
            }
            // If the last matchers all failed on the same character, countDownFrom is -1 and the
            // single-matcher loop does not run.
            if (countDownFrom == 0)
            {
                TokenMatcher matcher = filteredMatchers[0];
                for (; matchLength < lengthRemaining; matchLength++)
                {
                    if (matcher.IsMatchSoFar(matchLength, source[textIndex + matchLength]) == TokenMatch.None)
                    {
                        break;
                    }
                }
            }
            return matchLength;
        }
        /// <summary>
        /// Uses the same matcher selection as Tokenize, but characters and token construction come
        /// from an IMetaTokenize source: Peek looks ahead, Create(matchLength) builds the token for
        /// the chosen length, and Add receives each token with its suppress flag. Begin and End
        /// bracket the run. Whitespace, line and Id bookkeeping are left to the source.
        /// </summary>
        public static void MetaTokenize(ISequentialTokenCollection collection, IMetaTokenize source, IEnumerable<TokenMatcher> matchers)
        {
            if (source == null) return;
            source.Begin(collection);
            TokenMatchers tokenMatchers = new TokenMatchers(matchers);
            char currentCharacter = source.Peek(0);
            while (currentCharacter != NoCharacter)
            {
                // Context sees the collection's last token, or null when no collection is given.
                tokenMatchers.Context.PreviousToken = collection?.Last;
                List<TokenMatcher> filteredMatchers = tokenMatchers.GetMatchers(currentCharacter);
                int matchLengthTotal = 0;
                if (filteredMatchers.Count > 0)
                {
                    matchLengthTotal = MetaMatch(source, currentCharacter, filteredMatchers);
                }
                int matchLength = 1;
                int bestIndex = -1;
                bool matchFound = false;
                TokenMatcher matcherWithExactMatch = null;
                if (matchLengthTotal > 0)
                {
                    foreach (TokenMatcher matcher in filteredMatchers)
                    {
                        int indexOfExact = matcher.LongestIndexExactMatch;
                        if (indexOfExact >= 0)
                        {
                            if (bestIndex < indexOfExact)
                            {
                                bestIndex = indexOfExact;
                                matchFound = true;
                                matcherWithExactMatch = matcher;
                            }
                            else if (bestIndex == indexOfExact)
                            {
                                matcherWithExactMatch = null;
                            }
                        }
                    }
                    if (matchFound)
                    {
                        matchLength = bestIndex + 1;
                    }
                }
                // we notify the 'source' at the same close to when 'index' should be incremented for start of the new token
                ISequentialToken newToken = source.Create(matchLength);
                // A null token from Create skips categorizing and adding; the loop goes on with
                // what Peek(0) returns next.
                if (newToken != null)
                {
                    bool suppress = false;
                    if (matchFound)
                    {
                        if (matcherWithExactMatch != null)
                        {
                            // Here matchers categorize the token even when they suppress it, and
                            // the flag is handed to source.Add to act on.
                            suppress = matcherWithExactMatch.SuppressToken;
                            matcherWithExactMatch.Matched(newToken);
                        }
                        else
                        {
                            foreach (TokenMatcher matcher in filteredMatchers)
                            {
                                if (bestIndex == matcher.LongestIndexExactMatch)
                                {
                                    // Among tied matchers, any one that suppresses marks the whole
                                    // token as suppressed, and every tied matcher still
                                    // categorizes it.
                                    suppress |= matcher.SuppressToken;
                                    matcher.Matched(newToken);
                                }
                            }

                        }
                    }
                    source.Add(collection, newToken, suppress);
                }
                // Peek(0) is read again for the next token, so the loop ends only when the source
                // reports NoCharacter after Create.
                currentCharacter = source.Peek(0);
            }

            source.End(collection);
        }
        /// <summary>
        /// Runs Match's lockstep narrowing, but reads characters through source.Peek(matchLength)
        /// and stops at NoCharacter instead of a length limit. The source is only peeked here,
        /// never advanced.
        /// </summary>
        private static int MetaMatch(IMetaTokenize source, char currentCharacter, List<TokenMatcher> filteredMatchers)
        {
            int matchLength = 0;
            foreach (TokenMatcher matcher in filteredMatchers)
            {
                matcher.Start();
            }
            int countDownFrom = filteredMatchers.Count - 1;
            while (currentCharacter != NoCharacter && countDownFrom > 0)
            {
                for (int loop = 0; loop <= countDownFrom; loop++)
                {
                    TokenMatcher matcher = filteredMatchers[loop];
                    if (matcher.IsMatchSoFar(matchLength, currentCharacter) == TokenMatch.None)
                    {
                        filteredMatchers[loop] = filteredMatchers[countDownFrom];
                        filteredMatchers[countDownFrom] = matcher;
                        countDownFrom--;
                        loop--;
                    }
                }
                matchLength++;
                currentCharacter = source.Peek(matchLength);
            }
            if (countDownFrom == 0)
            {
                TokenMatcher matcher = filteredMatchers[0];
                while (currentCharacter != NoCharacter)
                {
                    if (matcher.IsMatchSoFar(matchLength, currentCharacter) == TokenMatch.None)
                    {
                        break;
                    }
                    matchLength++;
                    currentCharacter = source.Peek(matchLength);
                }
            }
            return matchLength;
        }
        /// <summary>
        /// Sets whitespace and tab flags for collections that keep whitespace as tokens. Each
        /// token's before flags copy the state left by the previous token: after a WhiteSpace token
        /// they are true and take that token's Tab category, and after any other token they copy
        /// its own after flags. The first token counts as preceded by whitespace, and the last as
        /// followed by whitespace without a tab.
        /// </summary>
        public static void MarkWhiteSpaceBeforeAndAfter(ISequentialTokenCollection collection)
        {
            if (collection != null)
            {
                ISequentialToken previousToken = null;
                ISequentialToken currentToken = collection.First;
                bool whiteSpace = true;
                bool tab = false;
                while (currentToken != null)
                {
                    currentToken.HasWhiteSpaceBefore = whiteSpace;
                    currentToken.HasTabBefore = tab;
                    if (currentToken.HasCategory(TokenCategoryName.WhiteSpace))
                    {
                        whiteSpace = true;
                        tab = currentToken.HasCategory(TokenCategoryName.Tab);
                        if (previousToken != null)
                        {
                            previousToken.HasWhiteSpaceAfter = true;
                            previousToken.HasTabAfter = tab;
                        }
                    }
                    else
                    {
                        whiteSpace = currentToken.HasWhiteSpaceAfter;
                        tab = currentToken.HasTabAfter;
                    }
                    previousToken = currentToken;
                    currentToken = currentToken.Next;
                }
                if (previousToken != null)
                {
                    previousToken.HasWhiteSpaceAfter = true;
                    previousToken.HasTabAfter = false;
                }
            }
        }

        /// <summary>
        /// To use the purest version of Segment, provide a list of TokenSequenceMatchers that takes the whole string from standard tokenization and takes it to the next step.
        /// </summary>
        /// <param name="tokens">list of tokens to work on. This includes whitespace, punctuation, etc. because the tokenizer knows nothing about sentences at this point. Tokenizer.StandardBaseline is a great all-around starting point.</param>
        /// <param name="sequences">Think of these sequences as any rule or instructions to set the attributes on individual tokens. The biggest use is merging. The general merge checks and applies all available rules at every available token. So if you already know from your source document being a baseline / markup language, you can strip out all that you don't want before.</param>
        /// <param name="modifySentenceFields">For standard sentence creation do not change this, but if you are building a tokenizer where sentences are not important it can run quicker to leave it out even within Merge.</param>
        public static void Merge(TokenLinkedList tokens, List<TokenSequenceMatcher> sequences, bool modifySentenceFields = true)
        {
            // For each token, every sequence matcher reports a match length, and the first one
            // with the strictly longest match merges from that token; a length of 0 never wins.
            // Sentence numbers start at 0 and word numbers at 1. A sentence breaks on a new line
            // unless the previous token already ended one, and after tokens that look like a
            // sentence end.
            if (tokens == null || sequences == null || sequences.Count <= 0) return;
            // Reset rewinds the list cursor so that MoveNext starts at the first token.
            tokens.Reset();
            int sentenceCounter = -1;
            int wordCounter = 1;
            int lastLineNumber = -1;
            bool previousPunctuation = false;
            HashSet<string> lastNamesInclusive = MicroDictionaries.Shared.LastNamesInclusive;
            while (tokens.MoveNext())
            {
                ISequentialToken token = tokens.Current;
                // A line change starts a new sentence unless the token before already ended one,
                // so "Done." at a line end does not count as two sentences. Starting
                // sentenceCounter at -1 puts the first token in sentence 0.
                if ((token.LineNumber != lastLineNumber && !previousPunctuation) && modifySentenceFields)
                {
                    sentenceCounter++;
                    wordCounter = 1;
                }

                TokenSequenceMatcher sequenceMatcher = null;
                int longestMatch = 0;
                bool startOfSentence = wordCounter == 1; 
                foreach (TokenSequenceMatcher sequence in sequences)
                {
                    // Matches may move the list cursor while looking ahead, which is why Current
                    // is restored after every matcher, not just the winner.
                    int theMatch = sequence.Matches(tokens, token, startOfSentence);
                    if (longestMatch < theMatch)
                    {
                        longestMatch = theMatch;
                        sequenceMatcher = sequence;
                    }
                    // return to where we left off
                    tokens.Current = token;
                }

                if (sequenceMatcher != null)
                {
                    // The sentence and word fields below are written to token after the merge has
                    // run.
                    sequenceMatcher.Merge(tokens, token);
                }
                lastLineNumber = token.LineNumber;
                if (modifySentenceFields)
                {
                    token.SentenceNumber = sentenceCounter;
                    token.WordNumber = wordCounter;
                    // A token ends a sentence when IsLikelyEndofSentencePeriod says so, or when it
                    // has whitespace after it and is followed by a tab, is a colon, question mark
                    // or exclamation mark, or passes the double-quote, bracket or soft-return
                    // checks. In "Why? Because", the "?" ends sentence n and "Because" becomes
                    // word 1 of sentence n + 1.
                    if(tokens.IsLikelyEndofSentencePeriod(token, lastNamesInclusive)
                        || (token.HasWhiteSpaceAfter &&
                        (token.HasTabAfter || token.Text == ":" || token.Text == "?" || token.Text == "!" || tokens.IsLikelyEndOfSentenceDoubleQuote(token) || tokens.IsLikelyEndOfSentenceBracket(token) || tokens.IsLikelyEndOfSentenceSoftReturn(token)))
                    )
                    {
                        sentenceCounter++;
                        wordCounter = 1;
                        previousPunctuation = true;
                    }
                    else
                    {
                        previousPunctuation = false;
                        wordCounter++;
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes the categories one matcher gives a token's current text. The text is fed to
        /// the matcher character by character, and its categories are applied only if the match is
        /// still Exact at the last character; stopping early on None, or ending on a partial match,
        /// leaves them off. Null or empty text gets only the removal step.
        /// </summary>
        public static void Recategorize(IToken token, TokenMatcher matcher, bool removeCategoriesBeforeStarting = true)
        {
            if (token != null && matcher != null)
            {
                // With removeCategoriesBeforeStarting false, categories already on the token stay
                // even when the text no longer matches.
                if (removeCategoriesBeforeStarting)
                {
                    matcher.RemoveCategories(token);
                }
                string text = token.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    matcher.Start();
                    int length = text.Length;
                    TokenMatch match = TokenMatch.None;
                    for (int loop = 0; loop < length; loop++)
                    {
                        match = matcher.IsMatchSoFar(loop, text[loop]);
                        if (match == TokenMatch.None)
                        {
                            break;
                        }
                    }
                    if (match == TokenMatch.Exact)
                    {
                        matcher.Matched(token);
                    }
                }
            }
        }
    }
}
