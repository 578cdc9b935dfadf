using Symenex.Common;
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     A class that holds unchanging date patterns.
    /// </summary>
    /// <remarks>
    ///     Dates could be confused with #/#/# patterns, so this code plugs that hole.
    /// </remarks>
    public static class TokenDatePatterns
    {
        /// <summary>
        ///     Month written first first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternsStartingWithMonthWritten = new List<TokenDatePattern>();

        /// <summary>
        ///     Weekday first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternsStartingWithDayOfWeek = new List<TokenDatePattern>();

        /// <summary>
        ///     Ordinal number first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithOrdinalNumber = new List<TokenDatePattern>();

        /// <summary>
        ///     Cardinal number first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithCardinalNumber = new List<TokenDatePattern>();

        /// <summary>
        ///     Quarter first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithQuarter = new List<TokenDatePattern>();

        /// <summary>
        ///     Number first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithNumber = new List<TokenDatePattern>();

        /// <summary>
        ///     Date periods first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithDatePeriodUnit = new List<TokenDatePattern>();

        /// <summary>
        ///     Date period modifiers first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithDatePeriodModifier = new List<TokenDatePattern>();

        /// <summary>
        ///     Date period relative terms first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithDatePeriodRelative = new List<TokenDatePattern>();

        /// <summary>
        ///     General word first set of SINGLE-SPACES binary trees.
        /// </summary>
        public static readonly List<TokenDatePattern> DatePatternStartingWithLiteral = new List<TokenDatePattern>();

        /// <summary>
        ///     The word is a "Hyphen"
        /// </summary>
        public const string Hyphen = "-";

        /// <summary>
        ///     The word is a "Field"
        /// </summary>
        public const string Underscore = "_";

        /// <summary>
        ///     The word is a "Symbol"
        /// </summary>
        public const string Symbol = "•";

        /// <summary>
        ///     Date dictionary sorted by the first word of the date. Value returned is the "root node" and all verbatim words
        ///     in the dictionary.
        /// </summary>
        public static readonly Dictionary<string, List<TokenDatePattern>> DatePatternsByWord =
            new Dictionary<string, List<TokenDatePattern>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        ///     Used to ensure there are no duplicate patterns added.
        /// </summary>
        private static readonly HashSet<string> DuplicateCheck = new HashSet<string>();

        /// <summary>
        ///     Words or symbols that mean the number is part of a math statement.
        /// </summary>
        public static readonly HashSet<string> MathSymbols =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                { "+", "-", "*", "/", "^", "%", "\u00d7", "\u2715", "\u00f7", "=", "<", ">" };

        /// <summary>
        ///     Words to treat as skippable because they are part of a math problem text.
        /// </summary>
        public static readonly HashSet<string> Articles =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                { "a", "an", "the", "said", "this", "that", "those", "previous", "previously" };

        /// <summary>
        ///     Words or symbols that mean the number is part of a math statement.
        /// </summary>
        public static readonly HashSet<string> MathText =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                { "percent", "pct", "percents", "pcts", "pc", "times", "plus", "less", "more", "minus", "fewer",
                                             "greater", "equals", "equal", "add", "subtract" };

        /// <summary>
        ///     List of words which are special ordinals and don't have the same typical suffix.
        /// </summary>
        public static readonly HashSet<string> SpecialOrdinal =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                { "half", "halve", "halves", "third", "thirds", "quarter", "quarters", "seconds" };

        /// <summary>
        ///     Words to treat as skippable because they are part of the sentence structure and don't add to a math definition.
        /// </summary>
        public static readonly HashSet<string> SkippablePunctuation =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                { ":", ";", ",", "(", ")", "[", "]", "{", "}" };

        /// <summary>
        ///     List of date periods that are neither math symbols nor math text, but can still precede and period and are treated
        ///     as speed.
        /// </summary>
        private static readonly HashSet<string> OtherMathPeriods = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "second", "seconds", "minute", "minutes", "hour", "hours", "cent", "cents", "period", "periods", "diem", "diems",
            "annum", "annums", "rev", "rotation", "revolution", "revolutions", "share", "price", "value", "cost"
        };

        /// <summary>
        ///     List of date periods that are neither math symbols nor math text, but can still precede and period and are treated
        ///     as speed.
        /// </summary>
        private static readonly HashSet<string> OfPeriods = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "of", "a", "an", "the", "this", "that", "per" };

        /// <summary>
        ///     Static constructor.
        /// </summary>
        static TokenDatePatterns()
        {
            // The lock and the empty check guard against filling the shared dictionary twice; the
            // runtime already runs a static constructor only once.
            lock (DatePatternsByWord)
            {
                if (DatePatternsByWord.Count == 0)
                {
                    // Dates can start with a month written first, weekday, ordinal number, cardinal number, and others.
                    SkippablePunctuation.UnionWith(StringHelper.HyphenStrings);
                    SkippablePunctuation.UnionWith(StringHelper.QuoteStrings);

                    string theText = MicroDictionaries.ReadDictionaryFile("Date patterns.tsv");

                    var theTokens = new List<string>();
                    // The file is split into tokens with newlines kept as separate tokens; each
                    // Environment.NewLine token marks the end of one pattern line, which the loop
                    // below relies on.
                    StringReaderMicro.ReadTokenString(theTokens, theText, 1, true, true, true, true);

                    var theCurrentPatternStrings = new List<string>();
                    var theCurrentPattern = new List<string>();

                    foreach (string thePatternReadFromFile in theTokens)
                    {
                        // A newline closes the current pattern. A blank line gives an empty
                        // pattern, which AddDatePattern ignores.
                        if (thePatternReadFromFile == Environment.NewLine)
                        {
                            AddDatePattern(theCurrentPattern, theCurrentPatternStrings);
                            // The original strings are only read by AddDatePattern while building
                            // a text copy, so this list can be reused.
                            theCurrentPatternStrings.Clear();
                            // A new list is allocated instead of cleared because AddDatePattern
                            // hands this list to a TokenDatePattern, and clearing it would empty
                            // the stored pattern.
                            theCurrentPattern = new List<string>();
                        }
                        else
                        {
                            theCurrentPatternStrings.Add(thePatternReadFromFile);
                            string thePatternNode = DateNodeConverter(thePatternReadFromFile);
                            if (!string.IsNullOrEmpty(thePatternNode))
                            {
                                // Consecutive "Field" nodes are collapsed into one, so "_ _ _" and
                                // "_" give the same pattern and count as duplicates.
                                if (thePatternNode != "Field" || theCurrentPattern.Count == 0 ||
                                    theCurrentPattern[theCurrentPattern.Count - 1] != "Field")
                                {
                                    theCurrentPattern.Add(thePatternNode);
                                }
                            }
                        }
                    }

                    // The last pattern is flushed here because the file may not end with a
                    // newline.
                    AddDatePattern(theCurrentPattern, theCurrentPatternStrings);
                    // The duplicate set is only needed during loading; clearing it frees the keys
                    // once every pattern has been added.
                    DuplicateCheck.Clear();

                    // These loops run after all patterns are loaded, so a word found in a
                    // dictionary below points to its category list even if a literal pattern with
                    // the same first word was registered earlier. Later loops overwrite earlier
                    // ones for words that appear in more than one dictionary, so quarters win over
                    // all others.
                    foreach (string theMonth in MicroDictionaries.Shared.MonthsCaseInsensitive.Keys)
                    {
                        DatePatternsByWord[theMonth] = DatePatternsStartingWithMonthWritten;
                    }

                    foreach (string theDayOfWeek in MicroDictionaries.Shared.DaysOfWeekCaseInsensitive.Keys)
                    {
                        DatePatternsByWord[theDayOfWeek] = DatePatternsStartingWithDayOfWeek;
                    }

                    foreach (string theOrdinal in MicroDictionaries.Shared.OrdinalNumbers.Keys)
                    {
                        DatePatternsByWord[theOrdinal] = DatePatternStartingWithOrdinalNumber;
                    }

                    foreach (string theCardinal in MicroDictionaries.Shared.CardinalNumbers.Keys)
                    {
                        DatePatternsByWord[theCardinal] = DatePatternStartingWithCardinalNumber;
                    }

                    foreach (string theDatePeriod in MicroDictionaries.Shared.DatePeriods.Keys)
                    {
                        DatePatternsByWord[theDatePeriod] = DatePatternStartingWithDatePeriodUnit;
                    }

                    foreach (string theModifier in MicroDictionaries.Shared.DatePeriodModifiers.Keys)
                    {
                        DatePatternsByWord[theModifier] = DatePatternStartingWithDatePeriodModifier;
                    }

                    foreach (string thePeriodRelative in MicroDictionaries.Shared.DatePeriodRelative.Keys)
                    {
                        DatePatternsByWord[thePeriodRelative] = DatePatternStartingWithDatePeriodRelative;
                    }

                    foreach (string theQuarter in MicroDictionaries.Shared.QuarterYears.Keys)
                    {
                        DatePatternsByWord[theQuarter] = DatePatternStartingWithQuarter;
                    }
                }
            }
        }

        /// <summary>
        ///     Adds a single date pattern to the list matching its first node.
        /// </summary>
        private static void AddDatePattern(List<string> singlePattern, List<string> singlePatternOriginal)
        {
            if (singlePattern != null && singlePattern.Count > 0)
            {
                // This runs before the duplicate key is built because it can rewrite nodes in
                // place (DayOfMonth, Month and Year become DatePeriodQuantity). Two patterns that
                // differ only in those nodes therefore become duplicates.
                string theSingleWordType = ReviseForSpecialCases(singlePattern);

                string theCheckDuplicate = string.Empty;
                foreach (string singleKey in singlePattern)
                {
                    // The key is the node names joined with a trailing space, for example
                    // "MonthWritten DayOfMonth Year ". Patterns that differ only in their literal
                    // words, not in node type, count as the same.
                    theCheckDuplicate += singleKey + " ";
                }

                string theOriginalData = string.Empty;
                foreach (string singleKey in singlePatternOriginal)
                {
                    // theOriginalData is built and never read after this.
                    theOriginalData += singleKey + " ";
                }

                // Only the first of duplicate patterns is kept; later ones are dropped without
                // notice.
                if (!DuplicateCheck.Contains(theCheckDuplicate))
                {
                    DuplicateCheck.Add(theCheckDuplicate);
                    var theTokenDatePattern = new TokenDatePattern(singlePattern, theSingleWordType);
                    // The list is chosen by the first node. Numeric, field and symbol starts share
                    // one list because their first token is not a fixed word that can index
                    // DatePatternsByWord.
                    switch (singlePattern[0])
                    {
                        case "MonthWritten":
                            DatePatternsStartingWithMonthWritten.Add(theTokenDatePattern);
                            return;
                        case "DayOfWeek":
                            DatePatternsStartingWithDayOfWeek.Add(theTokenDatePattern);
                            return;
                        case "OrdinalNumber":
                            DatePatternStartingWithOrdinalNumber.Add(theTokenDatePattern);
                            return;
                        case "CardinalNumber":
                            DatePatternStartingWithCardinalNumber.Add(theTokenDatePattern);
                            return;
                        case "QuarterYear":
                        case "QuarterYearWithValue":
                            DatePatternStartingWithQuarter.Add(theTokenDatePattern);
                            return;
                        case "DatePeriodUnit":
                            DatePatternStartingWithDatePeriodUnit.Add(theTokenDatePattern);
                            return;
                        case "DatePeriodModifier":
                            DatePatternStartingWithDatePeriodModifier.Add(theTokenDatePattern);
                            return;
                        case "DatePeriodRelative":
                            DatePatternStartingWithDatePeriodRelative.Add(theTokenDatePattern);
                            return;
                        case "DatePeriodQuantity":
                        case "DayOfMonth":
                        case "Month":
                        case "Year":
                        case "Field":
                        case "Symbol":
                            DatePatternStartingWithNumber.Add(theTokenDatePattern);
                            return;
                        default:
                            DatePatternStartingWithLiteral.Add(theTokenDatePattern);
                            // A pattern starting with a literal word makes that word itself a key
                            // into the literal list. All such words share the same list, so a
                            // lookup returns every literal-first pattern, not only those for that
                            // word.
                            DatePatternsByWord[singlePattern[0]] = DatePatternStartingWithLiteral;
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Revise the pattern for special cases.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>The single word type</returns>
        private static string ReviseForSpecialCases(List<string> singlePattern)
        {
            string theSingleWordType = string.Empty;
            foreach (string singleKey in singlePattern)
            {
                // Any DatePeriodUnit anywhere in the pattern marks it as a quantity of periods,
                // for example "3 weeks".
                if (singleKey == "DatePeriodUnit")
                {
                    theSingleWordType = "DatePeriodQuantity";
                    break;
                }
            }

            // A one-node pattern is always "DateSingleWord", even if that node is a
            // DatePeriodUnit.
            if (singlePattern.Count == 1)
            {
                theSingleWordType = "DateSingleWord";
            }

            if (theSingleWordType == "DatePeriodQuantity")
            {
                for (var i = 0; i < singlePattern.Count; i++)
                {
                    string singleKey = singlePattern[i];
                    // In a period pattern a small number is a count, not a day, month or year. For
                    // example "5 days" is read first as Month DatePeriodUnit and becomes
                    // DatePeriodQuantity DatePeriodUnit.
                    if (singleKey == "DayOfMonth" || singleKey == "Month" || singleKey == "Year")
                    {
                        singlePattern[i] = "DatePeriodQuantity";
                    }
                }
            }

            return theSingleWordType;
        }

        /// <summary>
        ///     Process token date nodes.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="isLeaf">if set to <c>true</c> [is leaf].</param>
        /// <returns>An "interpreted token" to be used in Date Dictionary trees.</returns>
        public static string DateNodeProcessor(string text, out bool isLeaf)
        {
            // A newline ends a branch in the date trees, so it is reported as a leaf with no node
            // text.
            if (text == Environment.NewLine)
            {
                isLeaf = true;
                return string.Empty;
            }

            isLeaf = false;
            return DateNodeConverter(text);
        }

        /// <summary>
        ///     Date node converter.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>An "interpreted token" to be used in Date Dictionary trees.</returns>
        public static string DateNodeConverter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // The order of these checks sets precedence: a word found in more than one dictionary
            // takes the first category that matches.
            if (MicroDictionaries.Shared.MonthsCaseInsensitive.ContainsKey(text))
            {
                return "MonthWritten";
            }

            if (MicroDictionaries.Shared.DaysOfWeekCaseInsensitive.ContainsKey(text))
            {
                return "DayOfWeek";
            }

            if (MicroDictionaries.Shared.OrdinalNumbers.ContainsKey(text))
            {
                return "OrdinalNumber";
            }

            if (MicroDictionaries.Shared.CardinalNumberContains(text))
            {
                return "CardinalNumber";
            }

            if (MicroDictionaries.Shared.QuarterYears.TryGetValue(text, out long longValue))
            {
                // A quarter entry with value 0 has no number of its own, which is why QuarterYear
                // and QuarterYearWithValue are kept apart.
                if (longValue == 0)
                {
                    return "QuarterYear";
                }

                return "QuarterYearWithValue";
            }

            if (MicroDictionaries.Shared.DatePeriods.ContainsKey(text))
            {
                return "DatePeriodUnit";
            }

            if (MicroDictionaries.Shared.DatePeriodModifiers.ContainsKey(text))
            {
                return "DatePeriodModifier";
            }

            if (MicroDictionaries.Shared.DatePeriodRelative.ContainsKey(text))
            {
                return "DatePeriodRelative";
            }

            // Every hyphen variant becomes the plain "-" so patterns match any dash character.
            if (StringHelper.HyphenStrings.Contains(text))
            {
                return Hyphen;
            }

            if (text == Underscore)
            {
                return "Field";
            }

            if (text == Symbol)
            {
                return "Symbol";
            }

            // Only text that starts with a digit and parses fully as an int is ranked. For example
            // "7" gives Month, "25" gives DayOfMonth and "1999" gives Year. Zero and values of 12
            // or less always give Month, and "3rd" falls through as literal text.
            if (char.IsDigit(text[0]))
            {
                if (int.TryParse(text, out int valueInt))
                {
                    if (valueInt <= 12)
                    {
                        return "Month";
                    }

                    if (valueInt <= 31)
                    {
                        return "DayOfMonth";
                    }

                    return "Year";
                }
            }

            // Any other text is kept as is and acts as a literal word in the pattern.
            return text;
        }

        /// <summary>
        /// Skips the parentheses.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <param name="goBackwards">Skip this many additional tokens if goBackwards is true; else forward</param>
        /// <param name="restrictive">if set to <c>true</c> [restrictive].</param>
        /// <returns>ISequentialToken.</returns>
        public static ISequentialToken SkipParentheses(ISequentialTokenCollection tokens,
            ISequentialToken token, bool goBackwards = false, bool restrictive = true)
        {
            if (tokens == null || token == null)
            {
                return null;
            }

            ISequentialToken currentToken = token;

            // The walk always moves at least one token, then keeps going past any "(" or ")" so a
            // number in brackets can still see its neighbour.
            do
            {
                token = goBackwards ? tokens.Previous(token) : tokens.Next(token);

                if (token == null)
                {
                    return null;
                }

                if (restrictive)
                {
                    // In restrictive mode the search stops at a change of line or sentence, or at
                    // a tab between the tokens, and then returns null.
                    if (token.LineNumber != currentToken.LineNumber || token.SentenceNumber != currentToken.SentenceNumber)
                    {
                        return null;
                    }

                    if (goBackwards)
                    {
                        if (token.HasTabAfter)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        if (token.HasTabBefore)
                        {
                            return null;
                        }
                    }
                }
            } while (token.Text == "(" || token.Text == ")");

            return token;
        }

        /// <summary>
        /// Is the hyphen the likely operator, or is it a hyphen (dash) being used to date?
        /// </summary>
        /// <param name="token"></param>
        /// <param name="checkForWord"></param>
        /// <param name="restrictive"></param>
        /// <param name="allowWordsAsWell"></param>
        private static bool IsLikelyAHyphenNotAMinus(ISequentialToken token, ISequentialToken checkForWord, bool restrictive, bool allowWordsAsWell)
        {
            if (token != null && token.Text.IsHyphen())
            {
                // A non-short-circuit & is used here. Both sides are plain values, so the result
                // is the same as &&.
                if (checkForWord != null & restrictive)
                {
                    // A neighbour behind a tab or on another line is ignored, so the dash is then
                    // treated as a minus.
                    if (checkForWord.HasTabAfter || checkForWord.LineNumber != token.LineNumber)
                    {
                        checkForWord = null;
                    }
                }

                // A dash next to another dash, or next to a word when words are allowed, is read
                // as a hyphen and not as subtraction.
                if (checkForWord != null && (checkForWord.Text.IsHyphen() || (allowWordsAsWell && checkForWord.HasCategory("Word"))))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Is the (preceding) token a math symbol or math text?
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <param name="restrictive">Don't skip hyphens, word text if across multiple lines and/or seperated by 2+ spaces.</param>
        /// <param name="allowHyphen">Hyphen is allowed (if previous).</param>
        /// <returns>True if the three math symbols before are math symbols or math text; else false.</returns>
        public static bool IsPreviousMathSymbolOrMathText(ISequentialTokenCollection tokens, ISequentialToken token, bool restrictive = true, bool allowHyphen = false)
        {
            token = TokenDatePatterns.SkipParentheses(tokens, token, true, restrictive);

            if (token != null && allowHyphen)
            {
                var tokenBefore = tokens.Previous(token);
                // Words count as a hyphen neighbour only when there is whitespace after the dash.
                if (IsLikelyAHyphenNotAMinus(token, tokenBefore, restrictive, token.HasWhiteSpaceAfter))
                {
                    // We say it's not a mathematical calculation if the "-" is dating something.
                    return false;
                }
            }

            return IsMathSymbolOrMathText(tokens, token);
        }

        /// <summary>
        ///     Is the (next) token a math symbol or math text?
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <param name="restrictive">Don't skip hyphens, word text if across multiple lines and/or seperated by 2+ spaces.</param>
        /// <param name="allowHyphen">Hyphen is allowed (if previous).</param>
        /// <returns>True if the three math symbols before are math symbols or math text; else false.</returns>
        public static bool IsNextMathSymbolOrMathText(ISequentialTokenCollection tokens, ISequentialToken token, bool restrictive = true, bool allowHyphen = false)
        {
            token = TokenDatePatterns.SkipParentheses(tokens, token, false, restrictive);

            if (token != null & allowHyphen)
            {
                var tokenAfter = tokens.Next(token);
                // This mirrors the backward check: words count only when there is whitespace
                // before the dash.
                if (IsLikelyAHyphenNotAMinus(token, tokenAfter, restrictive, token.HasWhiteSpaceBefore))
                {
                    // We say it's not a mathematical calculation if the "-" is dating something.
                    return false;
                }
            }

            return IsMathSymbolOrMathText(tokens, token);
        }

        /// <summary>
        ///     Is this a math symbol?
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>True if the operator is a math symbol; else false.</returns>
        public static bool IsMathSymbol(IToken token)
        {
            return token != null && MathSymbols.Contains(token.Text);
        }

        /// <summary>
        ///     Is the next number likely a period?
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <param name="mustEndInYearIfAnyOfPeriods">The term, a, an, the, this, that, of and per require that the period end in year.</param>
        /// <returns>True if the operator is a math symbol; else false.</returns>
        public static bool IsOfMathPeriod(TokenLinkedList tokens, ISequentialToken token, bool mustEndInYearIfAnyOfPeriods)
        {
            var tokenOf = GetOfPeriod(tokens, token);

            if (tokenOf != null)
            {
                if (mustEndInYearIfAnyOfPeriods)
                {
                    // If the word is not a date period, TryGetValue leaves longValue at 0, so only
                    // a period worth 365 (a year) ends the check with false.
                    MicroDictionaries.Shared.DatePeriods.TryGetValue(tokenOf.Text, out long longValue);
                    if (longValue == 365)
                    {
                        return false;
                    }

                    // This tests the starting token, not tokenOf. A leading "of", "per", "a" and
                    // similar words count as math when the period is not a year.
                    if (OfPeriods.Contains(token.Text))
                    {
                        return true;
                    }
                }

                if (OtherMathPeriods.Contains(tokenOf.Text) || MicroDictionaries.Shared.CardinalNumberContains(tokenOf.Text))
                {
                    return true;
                }

                var tokenNext = tokens.NextRestrictive(tokenOf);
                // The word after the period is passed too, so two-word units can be recognised.
                if (MicroDictionaries.IsUnit(tokenOf.Text, tokenNext?.Text) > MeasurementTypes.NotFound)
                {
                    return true;
                }
            }

            // When no period word follows, the decision falls back to the plain math symbol and
            // text check on the starting token.
            return IsMathSymbolOrMathText(tokens, token);
        }

        /// <summary>
        ///     Gets the period DetectValidMathStatements next can be expected to have.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns>The period based on the token and the math text/symbols "that", "this", "of the", "an", "a", etc.</returns>
        public static ISequentialToken GetOfPeriod(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens != null)
            {
                while (token != null)
                {
                    // Connecting words, relative terms and modifiers are skipped. For example "per
                    // the next hour" moves on to "hour". The result is null if the line ends
                    // before a period word.
                    if (OfPeriods.Contains(token.Text) || MicroDictionaries.Shared.DatePeriodRelative.ContainsKey(token.Text) ||
                        MicroDictionaries.Shared.DatePeriodModifiers.ContainsKey(token.Text))
                    {
                        token = tokens.NextRestrictive(token);
                        continue;
                    }

                    // break either way.
                    break;
                }
            }

            return token;
        }

        /// <summary>
        ///     Determines whether the specified text is per period.
        /// </summary>
        /// <param name="text">The text.</param>
        public static bool IsPerPeriod(string text)
        {
            return (MicroDictionaries.Shared.DatePeriods.ContainsKey(text) || OtherMathPeriods.Contains(text));
        }

        /// <summary>
        ///     Is the (preceding) token a math symbol or math text?
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns>True if the three math symbols before are math symbols or math text; else false.</returns>
        public static bool IsMathSymbolOrMathText(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            if (token != null)
            {
                if (MathSymbols.Contains(token.Text))
                {
                    return true;
                }

                if (MathText.Contains(token.Text))
                {
                    return true;
                }

                // "per" counts as math only when a period or rate word follows on the same line,
                // for example "per hour".
                if (tokens != null && string.Equals(token.Text, "per", StringComparison.OrdinalIgnoreCase))
                {
                    var theNext = tokens.Next(token);
                    if (theNext != null && theNext.LineNumber == token.LineNumber && TokenDatePatterns.IsPerPeriod(theNext.Text))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified text is skippable punctuation.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if the specified token is punctuation; otherwise, <c>false</c></returns>
        public static bool IsSkippablePunctuation(IToken token)
        {
            return token != null && SkippablePunctuation.Contains(token.Text);
        }

        /// <summary>
        /// Is the token likely a year (e.g. 1127, 1999, 2025).
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if likely a year, <c>false</c> otherwise.</returns>
        public static bool IsLikelyAYear(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                decimal numericValue = token.NumericValue;
                // Only values from 1001 to 2499 are considered. A number followed by a unit, as in
                // "1500 meters", is not a year.
                if (numericValue > 1000 && numericValue < 2500)
                {
                    if (!IsImmediatelyFollowedByMeasurementUnits(tokens, token) && !IsEnclosedAndFollowedByMeasurementUnits(tokens, token))
                    {
                        if (Token.IsLikelyYear(token.NumericValue))
                        {
                            return true;
                        }

                        var tokenPreceding = tokens.PreviousRestrictive(token);
                        if (tokenPreceding != null)
                        {
                            // Certain words before the number, from the YearPrecededBy dictionary,
                            // also mark it as a year.
                            if (MicroDictionaries.Shared.YearPrecededBy.Contains(tokenPreceding.Text))
                            {
                                return true;
                            }

                            // A bracketed number such as "(1999)" or "[1969-70]" counts as a year.
                            // After the hyphen a two- or four-digit whole number is allowed, and
                            // the closing mark must match the opening one.
                            if (tokenPreceding.Text == StringHelper.LeftParenthesisString || tokenPreceding.Text == StringHelper.LeftBracketString)
                            {
                                var tokenPossibleHyphen = tokens.NextRestrictive(token);
                                if (tokenPossibleHyphen != null)
                                {
                                    if (tokenPossibleHyphen.Text == "-")
                                    {
                                        tokenPossibleHyphen = tokens.NextRestrictive(tokenPossibleHyphen);
                                        if (tokenPossibleHyphen?.HasCategory("WholeNumber") == true) // yr 66 or 69-70.
                                        {
                                            if (tokenPossibleHyphen.Text.Length == 2 || tokenPossibleHyphen.Text.Length == 4)
                                            {
                                                tokenPossibleHyphen = tokens.NextRestrictive(tokenPossibleHyphen);
                                            }
                                            else
                                            {
                                                tokenPossibleHyphen = null;
                                            }
                                        }
                                        else
                                        {
                                            tokenPossibleHyphen = null;
                                        }
                                    }

                                    if (tokenPossibleHyphen != null)
                                    {
                                        switch (tokenPossibleHyphen.Text)
                                        {
                                            case StringHelper.RightParenthesisString:
                                                return tokenPreceding.Text == StringHelper.LeftParenthesisString;
                                            case StringHelper.RightBracketString:
                                                return tokenPreceding.Text == StringHelper.LeftBracketString;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is enclosed and followed by measurement units.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if likely followed by measurement id; <c>false</c>, otherwise</returns>
        public static bool IsEnclosedAndFollowedByMeasurementUnits(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens == null || token == null)
            {
                return false;
            }

            // The unit check starts from the closing mark, so "(2000) kg" looks at what follows
            // ")".
            return IsEnclosedInPunctuation(tokens, token) && IsImmediatelyFollowedByMeasurementUnits(tokens, tokens.Next(token));
        }

        /// <summary>
        /// Determines whether this instance is enclosed in punctuation.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if likely followed by measurement id; <c>false</c>, otherwise</returns>
        public static bool IsEnclosedInPunctuation(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                var tokenPreceding = tokens.Previous(token);
                if (tokenPreceding != null && StringHelper.EnclosingPunctuationPairStrings.TryGetValue(tokenPreceding.Text, out string enclosingEnd))
                {
                    var tokenTrailing = tokens.Next(token);
                    if (tokenTrailing != null && tokenTrailing.Text == enclosingEnd)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is immediately followed by measurement units] [the specified tokens].
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if likely followed by measurement id; <c>false</c>, otherwise</returns>
        public static bool IsImmediatelyFollowedByMeasurementUnits(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                var tokenNext = tokens.NextRestrictive(token);
                if (tokenNext != null)
                {
                    var tokenNextPeriod = tokens.NextRestrictive(tokenNext);
                    if (MicroDictionaries.IsUnit(tokenNext.Text, tokenNextPeriod?.Text) > MeasurementTypes.NotFound)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is immediately preceded by measurement units] [the specified tokens].
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if likely followed by measurement id; <c>false</c>, otherwise</returns>
        public static bool IsImmediatelyPrecededByMeasurementUnits(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                var tokenPrecededPeriod = tokens.PreviousRestrictive(token);
                if (tokenPrecededPeriod != null)
                {
                    // A single word before the token that is a unit of any type is enough.
                    if (MicroDictionaries.IsUnit(tokenPrecededPeriod.Text) > MeasurementTypes.NotFound)
                    {
                        return true;
                    }

                    var tokenPreceded = tokens.PreviousRestrictive(tokenPrecededPeriod);
                    // For a two-word unit before the token, only types ranked above Length count.
                    if (tokenPreceded != null && MicroDictionaries.IsUnit(tokenPreceded.Text, tokenPrecededPeriod.Text) > MeasurementTypes.Length)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
