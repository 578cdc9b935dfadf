/*
 * Finds dates and date-like phrases in a token list, tags the matched tokens with date categories
 * and can also produce DateTokenResult entries for them. DoWork walks the tokens. At each
 * candidate start it rates every TokenDatePattern that could begin there by calling MatchAndMark
 * without marking, then calls it again with marking for the highest-rated pattern and resumes
 * after the tokens that pattern consumed. MatchAndMark fills two shared DateBuilder scratch
 * objects, one for a date and one for the second half of a range, and applies rejection rules
 * (RejectMathDate among them) so arithmetic and ordinary words are not read as dates. Categorize
 * only tags tokens, while GetResults also collects results and then passes them through
 * MergeResults, which folds results covering identical tokens into one.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Every pass writes to the fields _tokens, _startingToken, _date, _dateEnd and _results, so
    /// two overlapping passes on one instance would share and overwrite that state.
    /// </summary>
    public class TokenDateCategorizer
    {
        /// <summary>
        /// In this mode matching starts only at tokens that already carry the DateStart category.
        /// If no token has it, the only results produced are the missing-space typo warnings.
        /// </summary>
        public List<DateTokenResult> GetResults(TokenLinkedList tokens)
        {
            this.DoWork(tokens, true);
            return MergeResults(_results);
        }

        /// <summary>
        /// Results are grouped by their first text-source token, and a later result whose token
        /// sequence equals an earlier kept one is folded into it. The earlier object takes the
        /// higher severity, its title and the joined messages, and the later result is dropped from
        /// the output. Results that share only the first token stay separate.
        /// </summary>
        public static List<DateTokenResult> MergeResults(List<DateTokenResult> originalResults)
        {
            // Null or empty input comes back as the same instance, unmerged.
            if (originalResults == null || originalResults.Count == 0) { return originalResults; }
            // Holds only results that were kept, keyed by their first text-source token, so each
            // lookup finds the latest kept result starting there.
            var dictionaryByStartingToken = new Dictionary<IToken, DateTokenResult>();
            var mergedResults = new List<DateTokenResult>();
            foreach (var result in originalResults)
            {
                // Null entries are dropped from the output instead of being copied through.
                if (result == null) { continue; }
                bool somethingWasMerged = false;
                var textSourceTokens = Symenex.NaturalLanguageProcessor.TokenResult.GetAllTextSourceTokens(result);
                // A result with no text-source tokens is never merged and goes straight into the
                // output.
                if (textSourceTokens != null && textSourceTokens.Count > 0)
                {
                    DateTokenResult dateResultOfSameSpot;
                    if (dictionaryByStartingToken.TryGetValue(textSourceTokens[0], out dateResultOfSameSpot))
                    {
                        if (dateResultOfSameSpot != null)
                        {
                            var allTokensOfMergedResult = TokenResult.GetAllTextSourceTokens(dateResultOfSameSpot);
                            // Sharing the first token is not enough; the whole token sequence must
                            // be identical and in the same order.
                            if (Token.HasExactlyTheSameTokensInExactlyThisSameOrder(textSourceTokens, allTokensOfMergedResult))
                            {
                                somethingWasMerged = true;
                                string message1 = dateResultOfSameSpot.Message ?? string.Empty;
                                string message2 = result.Message ?? string.Empty;
                                // The higher-severity side wins the severity and the title, and
                                // the swap puts its message first. For example, kept "Bad day" at
                                // a lower severity plus new "Check year" at a higher one gives
                                // message1 "Check year" and message2 "Bad day".
                                if (dateResultOfSameSpot.Severity < result.Severity)
                                {
                                    dateResultOfSameSpot.Severity = result.Severity;
                                    dateResultOfSameSpot.MessageTitle = result.MessageTitle;
                                    string messageSwap = message1;
                                    message1 = message2;
                                    message2 = messageSwap;
                                }
                                // Identical messages, including two empty ones, leave the kept
                                // message as it is.
                                if (message1 != message2)
                                {
                                    // When the leading message is empty, the other one is used
                                    // alone, so no separator is added.
                                    if (string.IsNullOrEmpty(message1))
                                    {
                                        dateResultOfSameSpot.Message = message2;
                                    }
                                    else if (!string.IsNullOrEmpty(message2))
                                    {
                                        // Joins the two messages. A period is added unless the
                                        // character obtained here is punctuation, and a space is
                                        // added unless it is whitespace. "Check year" plus "Bad
                                        // day" gives "Check year. Bad day", and "Check year!"
                                        // gives "Check year! Bad day".
                                        var lastChar = message1.EndsWith();
                                        if (!char.IsWhiteSpace(lastChar))
                                        {
                                            if (!char.IsPunctuation(lastChar)) { message1 += "."; }
                                            message1 += " ";
                                        }
                                        // Only the appended message is trimmed; the leading one
                                        // keeps its text as built above.
                                        dateResultOfSameSpot.Message = message1 + message2.TrimSafe();
                                    }
                                }
                            }
                        }
                    }
                    if (!somethingWasMerged)
                    {
                        // Only unmerged results are registered, so a result that covers the same
                        // first token but other tokens is kept separately. A second such result
                        // starting on that token becomes the merge target for that token.
                        dictionaryByStartingToken[textSourceTokens[0]] = result;
                    }
                }
                // A merged result has already been absorbed into an earlier output entry, so
                // adding it too would duplicate it.
                if (!somethingWasMerged) { mergedResults.Add(result); }
            }
            return mergedResults;
        }

        /// <summary>
        /// Tags tokens without collecting results. Unlike GetResults, every token is tried as a
        /// start, not only those marked DateStart.
        /// </summary>
        public void Categorize(TokenLinkedList tokens)
        {
            this.DoWork(tokens, false);
        }

        /// <summary>
        /// Set by DoWork for the whole pass; MatchAndMark and all neighbour lookups in the helpers
        /// walk this list.
        /// </summary>
        private TokenLinkedList _tokens;
        /// <summary>
        /// The token the current pattern trial begins at. It is set once before all patterns for a
        /// start are tried and is read by MatchAndMark, RejectMathDate and the post-match checks.
        /// </summary>
        private ISequentialToken _startingToken;
        /// <summary>
        /// These lookup tables come from MicroDictionaries.Shared. The long each one returns is
        /// stored on the builder or as the token's NumericValue.
        /// </summary>
        private readonly Dictionary<string, long> _monthsWritten = MicroDictionaries.Shared.MonthsCaseInsensitive;
        private readonly Dictionary<string, long> _daysOfWeek = MicroDictionaries.Shared.DaysOfWeekCaseInsensitive;
        private readonly Dictionary<string, long> _ordinalNumbers = MicroDictionaries.Shared.OrdinalNumbers;
        private readonly Dictionary<string, long> _cardinalNumbers = MicroDictionaries.Shared.CardinalNumbers;
        private readonly Dictionary<string, long> _quarterYears = MicroDictionaries.Shared.QuarterYears;
        private readonly Dictionary<string, long> _datePeriods = MicroDictionaries.Shared.DatePeriods;
        private readonly Dictionary<string, long> _datePeriodModifiers = MicroDictionaries.Shared.DatePeriodModifiers;
        private readonly Dictionary<string, long> _datePeriodsRelative = MicroDictionaries.Shared.DatePeriodRelative;
        /// <summary>
        /// _date takes the first occurrence of each date part in a pattern, and _dateEnd takes a
        /// repeat of the same part. This is how the second half of a range such as a pair of days
        /// is captured.
        /// </summary>
        private DateBuilder _date = new DateBuilder();
        private DateBuilder _dateEnd = new DateBuilder();
        /// <summary>
        /// Years above this are rejected, except after a text month with no day, and score 8 when
        /// not rejected.
        /// </summary>
        public static readonly decimal MaximimValidYear = 2500M;
        /// <summary>
        /// If one of these words comes before a questionable capitalized month or weekday name,
        /// CouldBeADateEvenIfStandalone accepts it as a date.
        /// </summary>
        private static readonly HashSet<string> SuggestsADate = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "on", "when", "if", "in" };
        /// <summary>
        /// Compared case-insensitively. A single-token match on one of these words needs extra
        /// context in CouldBeADateEvenIfStandalone, and a decimal-containing match ending on one is
        /// checked again after matching.
        /// </summary>
        private static readonly HashSet<string> QuestionableDates = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "march", "April", "may", "June", "Jan", "Jan.", "may.", "sun", "wed", "sat", "sun.", "wed.", "sat.", "Su", "Mo", "Tu", "We", "Th", "Fr", "Sa" };
        /// <summary>
        /// Null during Categorize, which makes both Add overloads do nothing.
        /// </summary>
        private List<DateTokenResult> _results;

        /// <summary>
        /// Looks up the exact text first, then retries once with the plural and possessive ending
        /// removed, so a trailing plural or possessive form still finds the same patterns.
        /// </summary>
        public static bool DatePatternsByWordTryGet(string text, out List<TokenDatePattern> patterns)
        {
            if (TokenDatePatterns.DatePatternsByWord.TryGetValue(text, out patterns)) { return true; }

            //try again after removing ending plural and possessive
            text = NaturalWordHelper.RemovePluralAndPossessive(text);
            if (TokenDatePatterns.DatePatternsByWord.TryGetValue(text, out patterns)) { return true; }

            return false;
        }

        /// <summary>
        /// With generateResults false, only tags are written and every token is a candidate start.
        /// With true, only DateStart tokens are candidates and results are collected as well.
        /// </summary>
        private void DoWork(TokenLinkedList tokens, bool generateResults)
        {
            // A fresh list is created on each call, so results from an earlier pass are not
            // carried over.
            _results = generateResults ? new List<DateTokenResult>() : null;
            if (tokens != null)
            {
                _tokens = tokens;
                // The loop advances with Next from whatever token holds. After a match, token is
                // reassigned to the last matched token, so the following iteration starts just
                // past the date.
                for (var token = _tokens.First; token != null; token = tokens.Next(token))
                {
                    List<TokenDatePattern> loopPatterns;
                    // In result mode, tokens without DateStart skip pattern matching but still
                    // reach the typo check below.
                    if (generateResults == false || token.HasCategory("DateStart"))
                    {
                        bool needsAWordPass = DatePatternsByWordTryGet(token.Text, out loopPatterns);
                        // A token can start a date if it has word patterns or is an Integer,
                        // Symbol or Field token.
                        if (needsAWordPass || token.HasCategory("Integer", "Symbol", "Field"))
                        {
                            // A start attached to the preceding token is skipped unless that token
                            // is a '.', and this continue also bypasses the typo check for that
                            // token.
                            if (!token.HasWhiteSpaceBefore && !tokens.IsPrecededByPunctuation(token, '.')) { continue; }
                            // Starters with no word patterns (numbers, symbols, fields) are tried
                            // against the numeric-start pattern list.
                            if (loopPatterns == null) { loopPatterns = TokenDatePatterns.DatePatternStartingWithNumber; }
                            TokenDatePattern bestPattern = null;
                            int bestPatternRating = 0;
                            _startingToken = token;
                            // Each pattern is rated from the same start. The strict comparison
                            // means that, among equally rated patterns, the first in the list
                            // wins.
                            foreach (var pattern in loopPatterns)
                            {

                                int thisPatternRating = this.MatchPattern(pattern);
                                if (bestPatternRating < thisPatternRating)
                                {
                                    bestPatternRating = thisPatternRating;
                                    bestPattern = pattern;
                                }
                            }
                            // A best rating of 0 means every pattern returned 0 and nothing is
                            // tagged at this start.
                            if (bestPatternRating <= 0) { continue; }
                            // The winning pattern is run again with marking on, which repeats the
                            // checks, writes categories and returns the last consumed token.
                            var lastToken = this.MarkPattern(bestPattern);
                            token = lastToken; //continue the loop on the token after the last token
                            continue;
                        }
                    }
                    // Catches tokens such as letters fused with digits whose leading letters, when
                    // longer than two characters, match a date word, and reports a warning that a
                    // space may be missing.
                    if (generateResults && token.HasCategory("LetterFollowedByDigitsAndLetters"))
                    {
                        string startingLetters = token.Text.StartingLetters();
                        if (startingLetters.Length > 2 && DatePatternsByWordTryGet(startingLetters, out loopPatterns))
                        {
                            this.Add(new DateTokenResult(new List<IToken> { token }, null, null, null, DateMessageCategory.Typo, "Might be a date that is missing a space", TokenResultSeverity.Warning));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards each element to the single-result overload, so nulls and the Categorize case
        /// are handled there.
        /// </summary>
        private void Add(ICollection<DateTokenResult> results)
        {
            if (results != null)
            {
                foreach (var result in results) { this.Add(result); }
            }
        }

        /// <summary>
        /// Null results are ignored, and nothing is stored when _results is null, as during
        /// Categorize.
        /// </summary>
        private void Add(DateTokenResult result)
        {
            if (result != null && this._results != null)
            {
                this._results.Add(result);
            }
        }

        /// <summary>
        /// Runs the full match without tagging and discards the ending token; only the rating is
        /// needed to compare patterns.
        /// </summary>
        private int MatchPattern(TokenDatePattern pattern)
        {
            ISequentialToken yetUnused;
            return this.MatchAndMark(pattern, false, out yetUnused);
        }

        /// <summary>
        /// Runs the match with tagging and returns the last token consumed; the rating is ignored
        /// because the caller already knows it is positive.
        /// </summary>
        private ISequentialToken MarkPattern(TokenDatePattern pattern)
        {
            ISequentialToken lastToken;
            this.MatchAndMark(pattern, true, out lastToken);
            return lastToken;
        }

        /// <summary>
        /// Walks pattern.TokenTexts in step with the tokens from _startingToken. Each element
        /// either matches and adds to the rating (8 for a doubtful match, 10 normally, 11 for a
        /// stronger one) or makes the method return 0. Checks after the walk can still reject the
        /// match. With mark set it also tags tokens, records results and replaces the builders.
        /// </summary>
        private int MatchAndMark(TokenDatePattern pattern, bool mark, out ISequentialToken endingToken)
        {
            var token = this._startingToken;
            endingToken = token;
            ISequentialToken extraToken = null; 
            int rating = 0;
            // Both builders are reused for every pattern trial, so they are cleared before
            // filling.
            _date.Clear();
            _dateEnd.Clear();
            // Counts numeric month, day and year values written into _date only (repeats go to
            // _dateEnd uncounted), so the count is at most 3. A value of 3 means _date has a year
            // token.
            int integerCount = 0;
            // Counts only the elements matched by the literal branch near the end of the loop.
            int sumOfPatternTokenCounts = 0;
            bool containsADecimal = false;
            bool containsADash = false;
            bool isFirstText = true;
            foreach (var text in pattern.TokenTexts)
            {
                // The first element is matched against _startingToken itself. Each later one
                // advances first, leaving endingToken on the previously matched token.
                if (!isFirstText)
                {
                    endingToken = token;
                    token = this._tokens.NextRestrictive(token);
                }
                isFirstText = false;
                // A pattern may not run past the last token or continue onto another line.
                if (token == null || (token.LineNumber != _startingToken.LineNumber)) { return 0; }
                // A numeric month must be an Integer token holding a valid month value. A second
                // month fills _dateEnd, and only the first is counted as an integer.
                if (text == "Month") //-V3139
                {
                    int month = token.NumericValueAsInt;
                    if (DateBuilder.IsValidMonth(month) && token.HasCategory("Integer"))
                    {
                        var dateToFill = _date;
                        if (dateToFill.HasMonth) { dateToFill = _dateEnd; } else { integerCount++; }
                        dateToFill.Month = month;
                        dateToFill.MonthToken = token;
                        if (mark) { token.AddCategories("Month"); }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                // A written month scores 11 against 10 for a numeric month, so a pattern using the
                // written name outranks an otherwise equal numeric one.
                if (text == "MonthWritten")
                {
                    long writtenMonth;
                    if (this._monthsWritten.TryGetValue(token.Text, out writtenMonth))
                    {
                        // A pattern made of a written month alone needs at least three characters
                        // and enough context to count.
                        if (pattern.TokenTexts.Count == 1 && this.CouldBeADateEvenIfStandalone(token, 3) == false) { return 0; }
                        var dateToFill = _date;
                        if (dateToFill.HasMonth) { dateToFill = _dateEnd; }
                        dateToFill.Month = (int)writtenMonth;
                        dateToFill.MonthToken = token;
                        if (mark) { token.AddCategories("Month", "MonthWritten"); token.NumericValue = writtenMonth; }
                        rating += 11;
                        continue;
                    }
                    return 0;
                }
                if (text == "OrdinalNumber")
                {
                    long foundNumber;
                    if (this._ordinalNumbers.TryGetValue(token.Text, out foundNumber))
                    {
                        var dateToFill = _date;
                        // Under this subcategory the ordinal feeds a period quantity instead of
                        // the day of month.
                        if (pattern.Subcategory == "DatePeriodQuantity")
                        {
                            if (dateToFill.DatePeriodQuantityToken != null) { dateToFill = _dateEnd; }
                            int additionalNumber = (int)foundNumber;
                            // The ordinal takes the sign of the existing quantity, so the
                            // magnitude grows in the same direction: -20 plus ordinal 1 gives -21.
                            if (dateToFill.DatePeriodQuantity < 0) { additionalNumber *= -1; }
                            dateToFill.DatePeriodQuantity += additionalNumber;
                            dateToFill.DatePeriodQuantityToken = token;
                            if (mark)
                            {
                                token.NumericValue = foundNumber;
                                token.AddCategories("DatePeriodQuantity", "OrdinalNumber");
                            }
                            rating += 10;
                            continue;
                        }
                        // A preceding cardinal sets CardinalDayOfMonthToken but not
                        // DayOfMonthToken, so an ordinal right after it adds into the same _date
                        // day: cardinal 20 then ordinal 1 gives 21. An earlier ordinal sends this
                        // one to _dateEnd.
                        if (dateToFill.DayOfMonthToken != null) { dateToFill = _dateEnd; }
                        int additionalDay = (int)foundNumber;
                        // A negative day keeps its sign: a day of -20 plus ordinal 1 becomes -21.
                        if (dateToFill.DayOfMonth < 0) { additionalDay *= -1; }
                        dateToFill.DayOfMonth += additionalDay;
                        dateToFill.DayOfMonthToken = token;
                        if (mark)
                        {
                            token.NumericValue = foundNumber;
                            token.AddCategories("DayOfMonth", "OrdinalNumber");
                        }
                        // A day above 12 cannot be a month number, so it earns the stronger score.
                        if (dateToFill.DayOfMonthAbsolute > 12)
                        {
                            rating += 11;
                            continue;
                        }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                // Unlike an ordinal, a cardinal replaces the day or quantity rather than adding to
                // it.
                if (text == "CardinalNumber")
                {
                    long foundNumber;
                    if (MicroDictionaries.TryGetCardinalNumber(this._cardinalNumbers, token.Text, out foundNumber))
                    {
                        var dateToFill = _date;
                        if (pattern.Subcategory == "DatePeriodQuantity")
                        {
                            if (dateToFill.HasDatePeriodQuantity) { dateToFill = _dateEnd; }
                            dateToFill.DatePeriodQuantity = (int)foundNumber;
                            dateToFill.CardinalDayOfMonthToken = token;
                            if (mark)
                            {
                                token.NumericValue = foundNumber;
                                token.AddCategories("DatePeriodQuantity", "CardinalNumber");
                            }
                            rating += 10;
                            continue;
                        }
                        if (dateToFill.HasDayOfMonth) { dateToFill = _dateEnd; }
                        dateToFill.DayOfMonth = (int)foundNumber;
                        dateToFill.CardinalDayOfMonthToken = token;
                        if (mark)
                        {
                            token.NumericValue = foundNumber;
                            token.AddCategories("DayOfMonth", "CardinalNumber");
                        }
                        // A cardinal day scores 11 when it is above 12, or when a quarter-year
                        // word is present and the value is 4 or less.
                        if (dateToFill.DayOfMonthAbsolute > 12 || (this._date.HasQuarterYear && (dateToFill.DayOfMonthAbsolute <= 4)))
                        {
                            rating += 11;
                            continue;
                        }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                if (text == "DatePeriodQuantity")
                {
                    if (token.HasCategory("Integer"))
                    {
                        // A rating of 0 means this is the first element. A later integer quantity
                        // is refused if a tab precedes it.
                        if (rating == 0 || !token.HasTabBefore)
                        {
                            var dateToFill = _date;
                            if (dateToFill.DatePeriodQuantityToken != null) { dateToFill = _dateEnd; }
                            dateToFill.DatePeriodQuantity = token.NumericValueAsInt;
                            dateToFill.DatePeriodQuantityToken = token;
                            if (mark)
                            {
                                token.AddCategories("DatePeriodQuantity");
                            }
                            rating += 10;
                            continue;
                        }
                    }
                    return 0;
                }
                // One element can consume a whole run of consecutive modifier words. token is left
                // on the last one, so the next element starts after the run.
                if (text == "DatePeriodModifier")
                {
                    var tokenForPassLoops = token;
                    int count = 0;
                    while (tokenForPassLoops != null && _datePeriodModifiers.ContainsKey(tokenForPassLoops.Text))
                    {
                        token = tokenForPassLoops;
                        // Modifiers always accumulate in _date, never in _dateEnd.
                        _date.AddDatePeriodModifier(token);
                        if (mark)
                        {
                            token.AddCategories("DatePeriodModifier");
                        }
                        rating += 10;
                        tokenForPassLoops = this._tokens.NextRestrictive(tokenForPassLoops);
                        count++;
                    }
                    // At least one modifier word is required for this element to match.
                    if (count == 0) { return 0; }
                    continue;
                }
                if (text == "DayOfMonth")
                {
                    int day = token.NumericValueAsInt;
                    if (token.HasCategory("Integer"))
                    {
                        // Two-character text is accepted regardless of value, so "00" passes with
                        // day 0. It then fails IsValidDayOfMonth and scores 8, as does a value
                        // such as 45.
                        if (token.Text.Length == 2 || (day > 0 && day <= 99)) //99/xx/xx tolerable up to 99.
                        {
                            var dateToFill = _date;
                            if (dateToFill.HasDayOfMonth) { dateToFill = _dateEnd; } else { integerCount++; }
                            dateToFill.DayOfMonth = day;
                            dateToFill.DayOfMonthToken = token;
                            if (mark) { token.AddCategories("DayOfMonth"); }
                            if (!DateBuilder.IsValidDayOfMonth(day)) //really don't want this to ever happen
                            {
                                rating += 8;
                                continue;
                            }
                            // A valid day above 12 cannot be a month, which resolves day/month
                            // order and scores 11.
                            if (dateToFill.DayOfMonthAbsolute > 12)
                            {
                                rating += 11;
                                continue;
                            }
                            rating += 10;
                            continue;
                        }
                    }
                    return 0;
                }
                if (text == "DayOfWeek")
                {
                    long dayOfWeek;
                    if (this._daysOfWeek.TryGetValue(token.Text, out dayOfWeek))
                    {
                        // A pattern made of a weekday alone needs at least three characters and
                        // enough context, as with written months.
                        if (pattern.TokenTexts.Count == 1 && this.CouldBeADateEvenIfStandalone(token, 3) == false) { return 0; }
                        var dateToFill = _date;
                        if (dateToFill.HasDayOfWeek) { dateToFill = _dateEnd; }
                        dateToFill.DayOfWeek = (int)dayOfWeek;
                        dateToFill.DayOfWeekToken = token;
                        if (mark)
                        {
                            token.NumericValue = dayOfWeek;
                            token.AddCategories("DayOfWeek");
                        }
                        rating += 11;
                        continue;
                    }
                    return 0;
                }
                if (text == "QuarterYear")
                {
                    long quarterYear;
                    // This element accepts only quarter-year words whose dictionary value is 0,
                    // and QuarterYearWithValue accepts only non-zero ones. The two are mutually
                    // exclusive for any one word.
                    if (this._quarterYears.TryGetValue(token.Text, out quarterYear) && quarterYear == 0)
                    {
                        var dateToFill = _date;
                        if (dateToFill.HasQuarterYear) { dateToFill = _dateEnd; }
                        dateToFill.QuarterYearToken = token;
                        if (mark) { token.AddCategories("QuarterYear"); }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                if (text == "QuarterYearWithValue") //-V3139
                {
                    long quarterYear;
                    if (this._quarterYears.TryGetValue(token.Text, out quarterYear) && quarterYear != 0)
                    {
                        var dateToFill = _date;
                        if (dateToFill.HasQuarterYear) { dateToFill = _dateEnd; }
                        dateToFill.QuarterYear = (int)quarterYear;
                        dateToFill.QuarterYearToken = token;
                        if (mark)
                        {
                            token.NumericValue = ((int)quarterYear);
                            token.AddCategories("QuarterYear", "QuarterYearWithValue");
                        }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                if (text == "Year")
                {
                    int year = token.NumericValueAsInt;
                    // The token needs a non-negative value, the MathNumber category and at least
                    // two characters, so one-digit years are refused.
                    if (year >= 0 && token.HasCategory("MathNumber") && token.Text.Length > 1) //this excludes 1 digit years
                    {
                        // A year above MaximimValidYear (2500) survives only after a written month
                        // with no day, and then scores 8 unless it looks like a year.
                        if (year > MaximimValidYear && (!this._date.HasTextMonth || this._date.HasDayOfMonth)) { return 0; }
                        if (token.Text.Length < 3 && this._date.HasMonth)
                        {
                            var nexttoken = _tokens.NextSkipPunctuation(token, 1, false);
                            List<TokenDatePattern> patterns;
                            if (nexttoken != null && !nexttoken.HasTabBefore && nexttoken.LineNumber == token.LineNumber && DatePatternsByWordTryGet(nexttoken.Text, out patterns))
                            {
                                //Nov 3 3 things - the second 3 identifies as a 2 digit year because the third 3 is in the next line
                                return 0;
                            }
                        }
                        // A four-digit value written with commas, such as "2,000", is not read as
                        // a lone year when a plural word follows it.
                        if (token.NumericValueAsInt.ToString().Length == 4 && token.HasCategory("IntegerWithCommas") && !this._date.HasDayOfMonth && !this._date.HasMonth)
                        {
                            ISequentialToken followingToken = _tokens.Next(token);
                            if (followingToken != null && followingToken.HasCategory("Word") && StringPluralization.IsPlural(followingToken.Text))
                            {
                                return 0;
                            }
                        }
                        var dateToFill = _date;
                        if (dateToFill.HasYear) { dateToFill = _dateEnd; } else { integerCount++; }
                        dateToFill.Year = year;
                        dateToFill.YearToken = token;
                        // A year value of 19 or 20 directly followed on the same line by a Field
                        // token is flagged, and that token is appended to the date's tokens when
                        // marking.
                        if (dateToFill.Year == 19 || dateToFill.Year == 20)
                        {
                            var nextToken = _tokens.Next(token);
                            if (nextToken != null && nextToken.LineNumber == token.LineNumber && nextToken.HasCategory("Field"))
                            {
                                dateToFill.IsYearAField = true;
                                extraToken = nextToken;
                            }
                        }
                        if (mark) { token.AddCategories("Year"); }
                        // Context judged by IsLikelyAYear raises the score to 11, and out-of-range
                        // years drop to 8.
                        if (TokenDatePatterns.IsLikelyAYear(this._tokens, token))
                        {
                            rating += 11;
                            continue;
                        }
                        if (year > MaximimValidYear)
                        {
                            rating += 8;
                            continue;
                        }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                if (text == "DatePeriodUnit")
                {
                    long datePeriodMult;
                    if (this._datePeriods.TryGetValue(token.Text, out datePeriodMult))
                    {
                        var dateToFill = _date;
                        if (dateToFill.HasDatePeriodUnit) { dateToFill = _dateEnd; }
                        // Stores the dictionary value for the unit word as DatePeriodUnitInDays.
                        dateToFill.DatePeriodUnitInDays = (int)datePeriodMult;
                        dateToFill.DatePeriodUnitToken = token;
                        if (mark)
                        {
                            token.AddCategories("DatePeriodUnit");
                        }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                // Relative period words are only tagged and scored; nothing is stored in the
                // builders.
                if (text == "DatePeriodRelative")
                {
                    long datePeriodMult;
                    if (this._datePeriodsRelative.TryGetValue(token.Text, out datePeriodMult))
                    {
                        if (mark)
                        {
                            token.AddCategories("DatePeriodRelative");
                        }
                        rating += 10;
                        continue;
                    }
                    return 0;
                }
                // Any other element is a literal. It matches case-insensitively, or as any hyphen
                // variant for "-", by category for "Field" and "Symbol", and as "[" or "]" for "("
                // or ")".
                if (string.Equals(token.Text, text, StringComparison.CurrentCultureIgnoreCase) 
                    || (text == "-" && StringHelper.HyphenStrings.Contains(token.Text))
                    || (text == "Field" && token.HasCategory("Field"))
                    || (text == "Symbol" && token.HasCategory("Symbol"))
                    || (text == "(" && token.Text == "[" || text == ")" && token.Text == "]")
                    )
                {
                    // A "." element sets the decimal flag, and a "-" or "/" element sets the dash
                    // flag; both drive the rejections below.
                    if (text == ".") { containsADecimal = true; }
                    else
                    {
                        if (text == "-" || text == "/")
                        {
                            containsADash = true;
                        }
                    }
                    rating += 10;
                    sumOfPatternTokenCounts++;
                    continue;
                }
                // Token text that does not fit the element rejects the whole pattern.
                return 0;
            }
            // endingToken becomes the last consumed token; after a modifier run this is the last
            // modifier.
            endingToken = token;

            if (containsADash && integerCount >= 2)
            {
                //too ambiguous for a math expression - we should just leave it alone - and it'll can be labeled by other categorizers if necessary - like a symbol - i.e. 3-4
                if (this.RejectMathDate(endingToken, integerCount))
                {
                    return 0;
                }
            }

            // A range's end inherits the start's month and year when it has none. For example,
            // _date with month 5 and year 2020 plus _dateEnd holding only day 7 gives _dateEnd
            // month 5 and year 2020.
            if(this._dateEnd.HasAnything)
            {
                if (this._date.HasMonth && !this._dateEnd.HasMonth) { this._dateEnd.Month = this._date.Month; this._dateEnd.MonthToken = this._date.MonthToken; }
                if (this._date.HasYear && !this._dateEnd.HasYear) { this._dateEnd.Year = this._date.Year; this._dateEnd.YearToken = this._date.YearToken; }
            }
            if (endingToken != null)
            {
                // The single word "annual" is rejected when a neighbouring token is uppercase,
                // capitalized or mixed case.
                if (this._startingToken == endingToken && endingToken.Text.Equals("annual", StringComparison.OrdinalIgnoreCase))
                {
                    if (IsUppercaseCapitalizedOrMixedCase(this._tokens.PreviousRestrictive(this._startingToken))
                    || IsUppercaseCapitalizedOrMixedCase(this._tokens.NextRestrictive(endingToken)))
                    {
                        return 0;
                    }
                }

                long quarterYear;
                // A match ending on a zero-valued quarter-year word is rejected when the next
                // token is a math period.
                if (this._quarterYears.TryGetValue(endingToken.Text, out quarterYear) && quarterYear == 0)
                {
                    var nexttoken = this._tokens.NextRestrictive(endingToken);
                    if (nexttoken != null && TokenDatePatterns.IsOfMathPeriod(this._tokens, nexttoken, true))
                    {
                        return 0;
                    }
                }
            }
            if (this._date.MonthToken != null) 
            {
                if (this._date.MonthToken.HasCategory("Integer")) 
                {
                    // Three counted integers guarantee a year token here. A numeric date
                    // containing a decimal whose year has fewer than four characters, such as
                    // 3/5.18, is rejected.
                    if (containsADecimal && integerCount == 3 && _date.YearToken.Text.Length < 4) //3/5.2018
                    {
                        return 0;
                    }
                }
                else
                {
                    // The comparison is case-sensitive, so only lowercase "may" and "march" are
                    // rejected when there is no weekday and no year of 100 or more.
                    if (this._date.MonthToken.Text == "may" || this._date.MonthToken.Text == "march")
                    {
                        if (this._date.HasDayOfWeek == false) //as in thurs may sun
                        {
                            if (this._date.HasYear == false || this._date.YearAbsolute < 100)
                            {
                                return 0;
                            }
                        }
                    }
                }
                // A decimal-containing match that starts on a number and ends on a questionable
                // month word with something after it, no weekday and no year of at least 100, is
                // rejected if it opens the list or the month has whitespace before it.
                if (containsADecimal && QuestionableDates.Contains(this._date.MonthToken.Text) && _startingToken != null && _startingToken.HasCategory("MathNumber") && endingToken == this._date.MonthToken && this._tokens.NextRestrictive(endingToken) != null && this._date.HasDayOfWeek == false)
                {
                    if (this._date.HasYear == false || this._date.YearAbsolute < 100)
                    {
                        if (this._tokens.PreviousRestrictive(_startingToken) == null || this._date.MonthToken.HasWhiteSpaceBefore)
                        {
                            return 0;
                        }
                    }
                }
            }
            if (this._date.HasYear)
            {
                if (this._date.TokenCount == 1) //we don't like a rating of 10 for a year-only pattern
                {
                    if (rating < 11 || (TokenDatePatterns.IsPreviousMathSymbolOrMathText(this._tokens, this._startingToken, true, false) || TokenDatePatterns.IsNextMathSymbolOrMathText(this._tokens, endingToken, true, false)))
                    {
                        return 0;
                    }
                }
                // A year from 100 to 999 combined with a numeric month is rejected.
                if (this._date.YearAbsolute >= 100 && this._date.YearAbsolute <= 999 && this._date.MonthToken != null && this._date.MonthToken.HasCategory("Integer")) { return 0; }
                // A year up to 999 in a two-element pattern with modifiers is rejected.
                if (this._date.YearAbsolute <= 999 && pattern.TokenTexts.Count == 2 && this._date.DatePeriodModifiers != null && this._date.DatePeriodModifiers.Count > 0) { return 0; }
            }

            if (mark)
            {
                // The date covers every token from the start to the end, including any tokens that
                // were not tied to a pattern element.
                var dateinfo = TokenLinkedList.ToITokenList(this._startingToken, endingToken);
                // The Field token found after a 19 or 20 year extends the date and becomes its
                // end.
                if (extraToken != null && !dateinfo.Contains(extraToken))
                {
                    endingToken = extraToken;
                    dateinfo.Add(extraToken);
                }
                // The flag passed is true when the span's token count differs from the number of
                // literal elements matched.
                Token.AddCategoriesToTokens(dateinfo, "DateStart", "DateEnd", "Date", null, dateinfo.Count != sumOfPatternTokenCounts, true);
                if (this._results != null)
                {
                    var theseResults = new List<DateTokenResult>();
                    // The end builder is checked against _date. Any issues found replace the plain
                    // result, which is added only when there are none.
                    this._date.GetIssues(theseResults, dateinfo, pattern);
                    if (this._dateEnd.HasAnything) { this._dateEnd.GetIssues(theseResults, dateinfo, pattern, this._date); }
                    if (theseResults.Count > 0)
                    {
                        this.Add(theseResults);
                    }
                    else
                    {
                        var result = new DateTokenResult(dateinfo, this._date, this._dateEnd, pattern);
                        this.Add(result);
                    }
                }
                this._date = new DateBuilder(); //so the issues above don't reference the address of where we're about to clear
                this._dateEnd = new DateBuilder();
            }
            return rating;
        }
        /// <summary>
        /// Returns true when a dash or slash match with at least two integers looks like arithmetic
        /// or a number range. It checks neighbouring math symbols, spelled-out ordinals or
        /// cardinals, an "of" phrase, and the length of year, month and day text.
        /// </summary>
        private bool RejectMathDate(ISequentialToken endingToken, int quantityOfIntegers)
        {
            var nextToken = this._tokens.NextRestrictive(this._startingToken);
            // Records whether the token right after the start is a slash or backslash.
            bool wasSlash = nextToken != null && (nextToken.Text == "\\" || nextToken.Text == "/");
            int yearTextLength = 0;
            if (this._date.YearToken != null) { yearTextLength = this._date.YearToken.Text.Length; }
            // Math neighbours are checked unless the match has three integers and a slash after
            // its first token.
            if (quantityOfIntegers < 3 || !wasSlash)
            {
                bool become1954Rejected = false;
                // become1954Rejected is set when the start has no whitespace after it and the year
                // has four characters or a slash follows. It is then passed to the neighbour
                // check.
                if (this._startingToken != null && !this._startingToken.HasWhiteSpaceAfter)
                {
                    become1954Rejected = yearTextLength == 4 || wasSlash;
                }
                if (TokenDatePatterns.IsPreviousMathSymbolOrMathText(this._tokens, this._startingToken, true, become1954Rejected)) { return true; }
                become1954Rejected = false;
                if (endingToken != null && !endingToken.HasWhiteSpaceBefore)
                {
                    become1954Rejected = yearTextLength == 4 || wasSlash;
                }
                if (TokenDatePatterns.IsNextMathSymbolOrMathText(this._tokens, endingToken, true, become1954Rejected)) { return true; }
            }
            // A two-integer match next to an ordinal word, a cardinal word after it, or "of"
            // followed by a number or article is rejected.
            if (quantityOfIntegers == 2)
            {
                if (this.IsPreviousSpelledOutOrdinal(this._startingToken)) { return true; }
                if (this.IsNextSpelledOutOrdinal(endingToken)) { return true; }
                if (this.IsNextOfArticleOrNumber(endingToken)) { return true; }
            }
            // A two-token date whose year text is neither two nor four characters long is
            // rejected.
            if (this._date.TokenCount == 2 && this._date.YearToken != null && yearTextLength != 2 && yearTextLength != 4)
            {
                return true; //like 1 - 8
            }
            if (this._date.YearToken != null && yearTextLength != 2 && yearTextLength != 4 && this._date.YearToken.HasCategory("MathNumber"))
            {
                return true;
            }
            // Month or day text longer than two characters on a MathNumber token marks the match
            // as arithmetic.
            if (this._date.MonthToken != null && this._date.MonthToken.Text.Length > 2 && this._date.MonthToken.HasCategory("MathNumber"))
            {
                return true;
            }
            if (this._date.DayOfMonthToken != null && this._date.DayOfMonthToken.Text.Length > 2 && this._date.DayOfMonthToken.HasCategory("MathNumber"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A null token counts as false.
        /// </summary>
        private static bool IsUppercaseCapitalizedOrMixedCase(ISequentialToken token)
        {
            return token != null && token.HasCategory("Uppercase", "MixedCase", "Capitalized");
        }
        /// <summary>
        /// Non-questionable words of at least minimumLength are accepted outright. A questionable
        /// one must be capitalized and either follow a SuggestsADate word, or have a previous and a
        /// next neighbour that are each absent, not capitalized, or a month or weekday name. "in
        /// March" passes, while "May" between two capitalized ordinary words fails.
        /// </summary>
        private bool CouldBeADateEvenIfStandalone(ISequentialToken token, int minimumLength)
        {
            if (token != null && token.Text.Length >= minimumLength)
            {
                if (!QuestionableDates.Contains(token.Text))
                {
                    return true;
                }
                else
                {
                    if (token.HasCategory("Capitalized"))
                    {
                        var prevToken = _tokens.PreviousSkipPunctuation(token, 1, true);
                        if (prevToken != null)
                        {
                            if (SuggestsADate.Contains(prevToken.Text))
                            {
                                return true;
                            }
                        }
                        if (prevToken == null || !prevToken.HasCategory("Capitalized") || _monthsWritten.ContainsKey(prevToken.Text) || _daysOfWeek.ContainsKey(prevToken.Text))
                        {
                            var nextToken = _tokens.NextSkipPunctuation(token, 1, true);
                            if (nextToken == null || !nextToken.HasCategory("Capitalized") || _monthsWritten.ContainsKey(nextToken.Text) || _daysOfWeek.ContainsKey(nextToken.Text))
                            {
                                return true;
                            }
                        }
                    }
                }

            }
            return false;
        }
        /// <summary>
        /// Skips at most one skippable punctuation token before testing for a spelled-out ordinal.
        /// </summary>
        private bool IsPreviousSpelledOutOrdinal(ISequentialToken token)
        {
            var PreviousToken = this._tokens.Previous(token);
            if (PreviousToken != null)
            {
                if (TokenDatePatterns.SkippablePunctuation.Contains(PreviousToken.Text))
                {
                    PreviousToken = this._tokens.Previous(PreviousToken);
                }
                return IsSpelledOutOrdinalSameSentence(token, PreviousToken);
            }
            return false;
        }
        /// <summary>
        /// Same as the previous-token check but forward, and it also accepts cardinal words.
        /// </summary>
        private bool IsNextSpelledOutOrdinal(ISequentialToken token)
        {
            var nextToken = this._tokens.Next(token);
            if (nextToken != null)
            {
                if (TokenDatePatterns.SkippablePunctuation.Contains(nextToken.Text))
                {
                    nextToken = this._tokens.Next(nextToken);
                }
                return IsSpelledOutOrdinalSameSentence(token, nextToken, true);
            }
            return false;
        }
        /// <summary>
        /// The ordinal must be on the same line and in the same sentence, and be a Word without
        /// mixed letters and digits.
        /// </summary>
        private bool IsSpelledOutOrdinalSameSentence(ISequentialToken token, ISequentialToken ordinalToken, bool alsoCheckCardinals = false)
        {
            if (token != null)
            {
                if (ordinalToken != null)
                {
                    if (token.LineNumber == ordinalToken.LineNumber && token.SentenceNumber == ordinalToken.SentenceNumber)
                    {
                        if (ordinalToken.HasCategory("Word") && !ordinalToken.HasCategory("MixedLettersAndDigits"))
                        {
                            if (this._ordinalNumbers.ContainsKey(ordinalToken.Text) || TokenDatePatterns.SpecialOrdinal.Contains(ordinalToken.Text) || (alsoCheckCardinals && this._cardinalNumbers.ContainsKey(ordinalToken.Text)))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when the next token is "of", compared case-insensitively, followed by a number, a
        /// cardinal or ordinal word, or an article.
        /// </summary>
        private bool IsNextOfArticleOrNumber(ISequentialToken token)
        {
            var nextToken = this._tokens.Next(token);
            if (nextToken != null)
            {
                if (string.Equals(nextToken.Text, "of", StringComparison.InvariantCultureIgnoreCase))
                {
                    nextToken = this._tokens.Next(nextToken);
                    if (nextToken != null)
                    {
                        if(nextToken.HasCategory("MathNumber"))
                        {
                            return true;
                        }
                        if (this._cardinalNumbers.ContainsKey(nextToken.Text) || this._ordinalNumbers.ContainsKey(nextToken.Text))
                        {
                            return true;
                        }
                        if (TokenDatePatterns.Articles.Contains(nextToken.Text))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// A TokenResult in the "Dates" category that carries the builders and the pattern behind a
    /// match. Typo warnings carry null for all three.
    /// </summary>
    public class DateTokenResult : TokenResult
    {
        public DateBuilder Date;
        public DateBuilder EndDate;
        public TokenDatePattern Pattern;

        public DateTokenResult(List<IToken> tokens, DateBuilder date, DateBuilder endDate, TokenDatePattern pattern, DateMessageCategory messageCategory = DateMessageCategory.None, string message = null, TokenResultSeverity severity = TokenResultSeverity.None) 
            : base(tokens, "Dates", DateMessageCategoryToString(messageCategory), message, severity) 
        { 
            this.Date = date;
            this.EndDate = endDate;
            this.Pattern = pattern;
            // The sort order is computed once here, after the builders are assigned; later edits
            // to Date or EndDate do not update it.
            this.CustomSortOrder = CalculateOrder();
        }
        /// <summary>
        /// OutOfRange gets a spaced label, None gives an empty string, the other listed categories
        /// use their enum names, and any other value gives "Unknown".
        /// </summary>
        public static string DateMessageCategoryToString(DateMessageCategory messageCategory)
        {
            switch (messageCategory)
            {
                case DateMessageCategory.None:
                    return string.Empty;
                case DateMessageCategory.Typo:
                case DateMessageCategory.Case:
                case DateMessageCategory.Ambiguous:
                case DateMessageCategory.Obsolete:
                case DateMessageCategory.Conflicting:
                case DateMessageCategory.Invalid:
                case DateMessageCategory.Redundant:
                case DateMessageCategory.Questionable:
                    return messageCategory.ToString();
                case DateMessageCategory.OutOfRange:
                    return "Out of Range";
                default:
                    return "Unknown";
            }
        }
        /// <summary>
        /// Sorts by the start first and then by the end. The end order fills the low digits, so
        /// this holds while it stays below 10,000,000,000. A start order of 5 and an end order of 7
        /// give 50000000007.
        /// </summary>
        public long CalculateOrder()
        {
            long order = 0;
            if(this.Date != null && this.Date.HasAnything)
            {
                order = this.Date.GetSortableOrder() * 1000000000 * 10;
            }
            if(this.EndDate != null && this.EndDate.HasAnything)
            {
                order += this.EndDate.GetSortableOrder(); 
            }

            return order;
        }
    }
}
