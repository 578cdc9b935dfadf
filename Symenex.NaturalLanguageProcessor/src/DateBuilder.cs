/*
 * Holds the parts of one parsed date or date period: day of week, day of month, month, quarter,
 * year, period unit and quantity, and modifier tokens. A negative number in a part marks a value
 * recognized from a misspelled token, and its absolute value is the intended value. Callers fill
 * values and tokens, then read derived text, a sortable integer key, or call GetIssues. GetIssues
 * checks each part in a fixed order and reports every problem through AddIssue as a
 * DateTokenResult. GetIssues first stores the token list, pattern and start/end pair in fields
 * that AddIssue reads, so AddIssue depends on that setup.
 */
namespace Symenex.NaturalLanguageProcessor
{
    /////////////////////////////////////////////////////////////////////////////////////
    // Namespace: Symenex.NaturalLanguageProcessor
    //
    // Class: DateBuilder
    //
    /// <summary>
    /// DateBuilder is a container, stores temporary values.
    /// </summary>
    /// <remarks>
    /// Natural Language Processing
    /// Shared namespace per framework
    /// Library: Symenex.NaturalLanguageProcessor
    /// </remarks>
    /////////////////////////////////////////////////////////////////////////////////////

    using Common;
    using System;
    using System.Collections.Generic;

    public class DateBuilder
    {
        /// <summary>
        /// Explicit quarter value stored by the QuarterYear setter; the getter uses it only while
        /// QuarterYearToken is set and this value is nonzero.
        /// </summary>
        private int _quarterYear;
        /// <summary>
        /// Created on first use by AddDatePeriodModifier and null until then, so readers such as
        /// Clear and GetIssues check for null first.
        /// </summary>
        public List<ISequentialToken> DatePeriodModifiers;       // day before, before, before, after, day after, past, next
        public const int SortableOrderIsDate = 1000000000;                         // if the date sortable order value is 0 - it is a day, month, or year; otherwise it is 1YYYYMMDDW (W the day of week)

        /// <summary>
        /// Issue context captured at the start of GetIssues; AddIssue hands these four fields to
        /// every DateTokenResult it builds.
        /// </summary>
        private List<IToken> _tokens;
        private TokenDatePattern _pattern;
        private DateBuilder _startDate;
        private DateBuilder _endDate;
        /// <summary>
        /// Reset to zero by GetIssues and raised by AddIssue only when an issue collection was
        /// supplied, so a null collection makes GetIssues return 0.
        /// </summary>
        private int _numberOfIssuesFound;

        /// <summary>
        /// Returns every part to 0, null or false so the instance can be reused; the modifier list
        /// is emptied but kept, and the issue context fields from GetIssues stay as they were.
        /// </summary>
        public void Clear()
        {
            this.DayOfWeek = 0;
            this.DayOfMonth = 0;
            this.Month = 0;
            // Goes through the setter, so this also clears the explicit quarter held in
            // _quarterYear.
            this.QuarterYear = 0;
            this.DatePeriodUnitInDays = 0;
            this.DatePeriodQuantity = 0;
            this.Year = 0;

            this.DayOfWeekToken = null;
            this.DayOfMonthToken = null;
            this.CardinalDayOfMonthToken = null;
            this.MonthToken = null;
            this.QuarterYearToken = null;
            this.DatePeriodUnitToken = null;
            this.DatePeriodQuantityToken = null;
            this.YearToken = null;
            this.IsYearAField = false;
            if (this.DatePeriodModifiers != null)
            {
                this.DatePeriodModifiers.Clear();
            }
        }

        /// <summary>
        /// 1 to 7 with 1 for Sunday, matching the (int)DateTime.DayOfWeek + 1 check in GetIssues; 0
        /// means unset and a negative value marks a typo.
        /// </summary>
        public int DayOfWeek { get; set; }

        /// <summary>
        /// 0 means unset; a negative value marks a misspelled day whose intended value is the
        /// absolute value.
        /// </summary>
        public int DayOfMonth { get; set; }

        /// <summary>
        /// 0 means unset; a negative value marks a typo. Values outside 1 to 12 are kept as given
        /// and are reported by GetIssues.
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Length of one period unit in days; multiplied by DatePeriodQuantity for the sortable
        /// key, e.g. 7 times 2 gives 14.
        /// </summary>
        public int DatePeriodUnitInDays { get; set; }

        public int DatePeriodQuantity { get; set; }

        /// <summary>
        /// May hold a two-digit year, which YearAbsoluteWithCentury widens; whether a year is
        /// present depends on YearToken, not on this value.
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Returns 0 unless QuarterYearToken is set. With the token set, the explicit value wins,
        /// then Month, then DayOfMonth, so a token with no value and Month 3 reads as quarter 3.
        /// </summary>
        public int QuarterYear
        {
            get
            {
                int quarterYear = 0;
                if (this.QuarterYearToken != null)
                {
                    if (_quarterYear != 0)
                    {
                        quarterYear = _quarterYear;
                    }
                    else if (this.Month != 0)
                    {
                        quarterYear = this.Month;
                    }
                    else if (this.DayOfMonth != 0)
                    {
                        quarterYear = this.DayOfMonth;
                    }
                }
                return quarterYear;
            }
            set
            {
                _quarterYear = value;
            }
        }

        /// <summary>
        /// These Absolute properties strip the typo sign so checks and formatting work on the
        /// intended value, e.g. DayOfWeek -3 gives 3.
        /// </summary>
        public int DayOfWeekAbsolute
        {
            get { return Math.Abs(this.DayOfWeek); }
        }

        public int DayOfMonthAbsolute
        {
            get { return Math.Abs(this.DayOfMonth); }
        }

        public int MonthAbsolute
        {
            get { return Math.Abs(this.Month); }
        }

        public int QuarterYearAbsolute
        {
            get { return Math.Abs(this.QuarterYear); }
        }

        /// <summary>
        /// First month of the quarter: 1, 4, 7 or 10. A quarter token whose value is 0 or above 4
        /// maps to 12, and no token gives 0.
        /// </summary>
        public int QuarterYearToMonth
        {
            get
            {
                if (this.HasQuarterYear)
                {
                    switch (this.QuarterYearAbsolute)
                    {
                        case 1:
                            return 1;
                        case 2:
                            return 4;
                        case 3:
                            return 7;
                        case 4:
                            return 10;
                        default:
                            return 12;
                    }
                }
                return 0;
            }
        }

        public int DatePeriodUnitInDaysAbsolute
        {
            get { return Math.Abs(this.DatePeriodUnitInDays); }
        }

        public int DatePeriodQuantityAbsolute
        {
            get { return Math.Abs(this.DatePeriodQuantity); }
        }

        /// <summary>
        /// Null tokens are ignored; duplicates are kept on purpose so GetIssues can report a
        /// repeated modifier.
        /// </summary>
        public void AddDatePeriodModifier(ISequentialToken token)
        {
            if (token != null)
            {
                if (this.DatePeriodModifiers == null)
                {
                    this.DatePeriodModifiers = new List<ISequentialToken>();
                }
                this.DatePeriodModifiers.Add(token);
            }
        }

        public int YearAbsolute
        {
            get { return Math.Abs(this.Year); }
        }

        /// <summary>
        /// Gets an absolute year as a four digit year.
        /// </summary>
        public int YearAbsoluteWithCentury
        {
            get
            {
                int yearAbsolute = this.YearAbsolute;
                // Only two-digit years with a year token are widened, e.g. 29 becomes 2029 and 30
                // becomes 1930; a year token with value 0 becomes 2000.
                if (this.HasYear && yearAbsolute < 100)
                {
                    // produce a four digit year
                    // 30 or greater equals 1930+ in the 20th century
                    // less than 30 equals 2000+ in the 21st century
                    if (yearAbsolute < 30)
                    {
                        yearAbsolute += 2000;
                    }
                    else
                    {
                        yearAbsolute += 1900;
                    }
                }
                return yearAbsolute;
            }
        }

        /// <summary>
        /// DatePeriodQuantity alone does not count, because a quantity means nothing without a
        /// unit.
        /// </summary>
        public bool HasAnything
        {
            get
            {
                return HasDayOfMonth || HasDayOfWeek ||
                    HasMonth || HasQuarterYear || HasYear || HasDatePeriodUnit;
            }
        }

        public bool HasDayOfWeek
        {
            get { return this.DayOfWeek != 0; }
        }

        public bool HasDayOfMonth
        {
            get { return this.DayOfMonth != 0; }
        }

        public bool HasMonth
        {
            get { return this.Month != 0; }
        }

        /// <summary>
        /// The quarter, year and period-unit checks test for a token, while the others test for a
        /// nonzero value, so a year token holding 0 still counts as a year.
        /// </summary>
        public bool HasQuarterYear
        {
            get { return this.QuarterYearToken != null; }
        }

        public bool HasYear
        {
            get { return this.YearToken != null; }
        }

        public bool HasDatePeriodUnit
        {
            get { return this.DatePeriodUnitToken != null; }
        }

        public bool HasDatePeriodQuantity
        {
            get { return this.DatePeriodQuantity != 0; }
        }

        /// <summary>
        /// Cardinal part of a compound day such as the "fourth" in "fourth-first"; DayOfMonthText
        /// joins it with DayOfMonthToken.
        /// </summary>
        public IToken CardinalDayOfMonthToken { get; set; }

        public IToken DayOfWeekToken { get; set; }

        public IToken DayOfMonthToken { get; set; }

        public IToken MonthToken { get; set; }

        public IToken QuarterYearToken { get; set; }

        public IToken DatePeriodUnitToken { get; set; }

        public IToken DatePeriodQuantityToken { get; set; }

        public IToken YearToken { get; set; }

        /// <summary>
        /// When true, a two-digit year is treated as a field: it only gets the check for 19, and
        /// the final full-date checks in GetIssues are skipped.
        /// </summary>
        public bool IsYearAField { get; set; }

        /// <summary>
        /// Counts the parts backed by tokens, from 0 to 7; the month token and the cardinal day
        /// token share one count.
        /// </summary>
        public int TokenCount
        {
            get
            {
                int count = 0;
                if (this.DayOfWeekToken != null)
                {
                    count += 1;
                }

                if (this.DayOfMonthToken != null)
                {
                    count += 1;
                }

                // Both tokens together still add only 1 here.
                if (this.MonthToken != null || this.CardinalDayOfMonthToken != null)
                {
                    count += 1;
                }

                if (this.QuarterYearToken != null)
                {
                    count += 1;
                }

                if (this.YearToken != null)
                {
                    count += 1;
                }

                if (this.DatePeriodUnitToken != null)
                {
                    count += 1;
                }

                if (this.DatePeriodQuantityToken != null)
                {
                    count += 1;
                }
                return count;
            }
        }

        public static bool IsValidMonth(int month)
        {
            return (month > 0 && month <= 12);
        }

        public static bool IsValidQuarterYear(int quarterYear)
        {
            return (quarterYear > 0 && quarterYear <= 4);
        }

        /// <summary>
        /// Gregorian rule: 2024 and 2000 are leap years, 1900 is not.
        /// </summary>
        public static bool IsLeapYear(int year)
        {
            return (year % 4 == 0 && year % 100 != 0) || year % 400 == 0;
        }

        /// <summary>
        /// With the defaults, month 1 allows up to 31 days, so GetIssues calls this with (day, 1,
        /// 1) to test only whether a day could exist in any month.
        /// </summary>
        public static bool IsValidDayOfMonth(int dayOfMonth, int month = 1, int year = 1)
        {
            // determine the maximum number of days this month
            if (dayOfMonth < 1 || !IsValidMonth(month))
            {
                return false;
            }

            // Day 0 and negative days, and invalid months, were already rejected above, so only
            // the upper bound is left to check.
            int maxdays = MaximumValidDayOfMonth(dayOfMonth, month, year);
            return dayOfMonth <= maxdays;
        }

        /// <summary>
        /// The maximum depends only on month and year: 30 for months 4, 6, 9 and 11, 28 or 29 for
        /// February, and 31 for every other value, invalid months included.
        /// </summary>
        public static int MaximumValidDayOfMonth(int dayOfMonth, int month = 1, int year = 1)
        {
            int maxdays = 31;
            switch (month)
            {
                case 4:
                case 6:
                case 9:
                case 11:
                    maxdays = 30;
                    break;
                case 2:
                    if (IsLeapYear(year))
                    {
                        maxdays = 29;
                    }
                    else
                    {
                        maxdays = 28;
                    }
                    break;
            }
            return maxdays;
        }

        /// <summary>
        /// Prefers the month as written in the token; otherwise builds a name from the numeric
        /// month. Returns an empty string when neither exists.
        /// </summary>
        public string MonthText
        {
            get
            {
                // get non-localized string
                if (this.MonthToken != null && !string.IsNullOrEmpty(this.MonthToken.Text))
                {
                    return this.MonthToken.Text;
                }

                if (this.HasMonth)
                {
                    return MicroDictionaries.GetMonthString(this.MonthAbsolute);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Order of preference: cardinal and ordinal tokens joined by a hyphen, the ordinal token
        /// alone, the cardinal token alone, then the number as digits.
        /// </summary>
        public string DayOfMonthText
        {
            get
            {
                // get non-localized string
                string text = string.Empty;
                if (this.DayOfMonthToken != null && !string.IsNullOrEmpty(this.DayOfMonthToken.Text))
                {
                    if (this.CardinalDayOfMonthToken != null)
                    {
                        // fourth-first
                        text = string.Format("{0}-{1}", this.CardinalDayOfMonthToken.Text, this.DayOfMonthToken.Text);
                    }
                    else
                    {
                        // fourteenth
                        text = this.DayOfMonthToken.Text;
                    }
                }
                else if (this.CardinalDayOfMonthToken != null)
                {
                    text = this.CardinalDayOfMonthToken.Text;
                }
                else if (this.HasDayOfMonth)
                {
                    // 14
                    text = this.DayOfMonthAbsolute.ToString();
                }
                return text;
            }
        }

        public string DayOfWeekText
        {
            get
            {
                // get non-localized string
                if (this.DayOfWeekToken != null && !string.IsNullOrEmpty(this.DayOfWeekToken.Text))
                {
                    return this.DayOfWeekToken.Text;
                }

                if (this.HasDayOfWeek)
                {
                    return MicroDictionaries.GetDayOfWeekString(this.DayOfWeekAbsolute);
                }
                return string.Empty;
            }
        }

        public string YearText
        {
            get
            {
                // get non-localized string
                if (this.YearToken != null && !string.IsNullOrEmpty(this.YearToken.Text))
                {
                    return this.YearToken.Text;
                }

                if (this.HasYear)
                {
                    return this.YearAbsolute.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// True for a month written as a word rather than as a number.
        /// </summary>
        public bool HasTextMonth
        {
            get { return this.MonthToken != null && !this.MonthToken.HasCategory("Integer"); }
        }

        /// <summary>
        /// Values above 20 get the abbreviated ordinal form, e.g. 21 is abbreviated and 14 is not.
        /// </summary>
        private static string GetOrdinalString(int value)
        {
            bool useAbbreviation = value > 20;
            return MicroDictionaries.Shared.GetOrdinalString(value, useAbbreviation);
        }

        /// <summary>
        /// Gives a single integer key for sorting. A period gives unit in days times quantity, for
        /// example 7 times 2 is 14. A date gives 1000000000 + year with century * 100000 + month *
        /// 1000 + day * 10 + day of week. For Friday, February 21, 2014 with day of week 6, that
        /// is 1201402216. The result is 0 when nothing is set.
        /// </summary>
        public int GetSortableOrder()
        {
            int orderValue = 0;
            if (this.HasAnything)
            {
                // A period unit wins over any date fields, so a period that also carries a day of
                // week is keyed only by unit times quantity.
                if (this.HasDatePeriodUnit)
                {
                    // given the date period, ie ... tomorrow, yesterday, next week, next month, a year ago, a year ago tomorrow, ch.23487
                    orderValue = this.DatePeriodUnitInDaysAbsolute * this.DatePeriodQuantityAbsolute;
                }
                else
                {
                    orderValue = DateBuilder.SortableOrderIsDate;
                    if (this.HasDayOfWeek)
                    {
                        orderValue += this.DayOfWeekAbsolute;
                    }

                    if (this.HasDayOfMonth)
                    {
                        orderValue += (this.DayOfMonthAbsolute * 10);
                    }

                    if (this.HasMonth)
                    {
                        orderValue += (this.MonthAbsolute * 1000);
                    }
                    else if (this.HasQuarterYear)
                    {
                        // A quarter without a month is keyed by the first month of that quarter,
                        // e.g. quarter 3 adds 7 * 1000 = 7000.
                        orderValue += (this.QuarterYearToMonth * 1000);
                    }

                    if (this.HasYear)
                    {
                        orderValue += (this.YearAbsoluteWithCentury * 100000);
                    }
                }
            }
            return orderValue;
        }

        /// <summary>
        /// Writes the message into the marked token's Tag even when issues is null; only with a
        /// collection does it build a result, set the mark on its first text source and raise the
        /// issue count.
        /// </summary>
        private void AddIssue(ICollection<DateTokenResult> issues, IToken mark, DateMessageCategory messageCategory,
            string message, string replacement = null, TokenResultSeverity severity = TokenResultSeverity.Error)
        {
            if (!string.IsNullOrEmpty(message) && mark != null)
            {
                mark.Tag = message;
            }

            if (issues != null)
            {
                DateTokenResult issue = new DateTokenResult(_tokens, _startDate, _endDate, _pattern, messageCategory, message, severity);

                issue.AddReplacement(replacement);
                // The mark goes on text source 0, so an empty source list gets one phrase first to
                // keep that index valid.
                if (issue.TextSources.Count == 0)
                {
                    issue.TextSources.Add(new TokenResultPhrase());
                }
                issue.TextSources[0].Mark = mark;

                issues.Add(issue);
                _numberOfIssuesFound += 1;
            }
        }

        /// <summary>
        /// Get Token issues
        /// </summary>
        /// <param name="issues"></param>
        /// <param name="tokens"></param>
        /// <param name="pattern"></param>
        /// <returns>the number of issues found</returns>
        public int GetIssues(ICollection<DateTokenResult> issues, List<IToken> tokens, TokenDatePattern pattern, DateBuilder startDate = null)
        {
            // GetIssues can run many times on one instance, so the count and issue context are
            // replaced at each call.
            _numberOfIssuesFound = 0;
            _tokens = tokens;
            _pattern = pattern;
            // Without a start date this builder stands alone as the start; with one, this builder
            // is the end of a range that begins at startDate.
            if (startDate == null)
            {
                _startDate = this;
                _endDate = null;
            }
            else
            {
                _startDate = startDate;
                _endDate = this;
            }

            IToken firstToken = null;
            // firstToken stays null for a null or empty list, and later calls then fall back to a
            // part token with ??.
            if (tokens != null && tokens.Count > 0)
            {
                firstToken = tokens[0];
            }

            string message;
            string replacement = null;
            // isAmbiguousDay is set by the month check and changes the weekend check;
            // isInvalidDate stops the final DateTime-based checks.
            bool isAmbiguousDay = false;
            bool isInvalidDate = false;

            #region Day of Week
            // Checks run in this order: day of week, day of month, modifiers, month, quarter,
            // year, then checks on the whole date. Later checks read flags set by earlier ones.
            if (this.HasDayOfWeek)
            {
                // typo "Somewhat" should be "Somewhere"
                if (this.DayOfWeek < 0)
                {
                    // A negative day of week came from a misspelling, so the replacement is the
                    // full name for the absolute value.
                    replacement = MicroDictionaries.GetDayOfWeekString(this.DayOfWeekAbsolute);
                    message = string.Format("Day of week has a typo \"{0}\" should be \"{1}\".", this.DayOfWeekText, replacement);
                    AddIssue(issues, this.DayOfWeekToken, DateMessageCategory.Typo, message, replacement);
                }
                else if (this.DayOfWeekToken != null && this.DayOfWeekToken.HasCategory("Lowercase"))
                {
                    // A correctly spelled but all-lowercase day gets a Warning with a capitalized
                    // replacement.
                    replacement = NaturalWordHelper.ToCase(this.DayOfWeekToken.Text, "Capitalized");
                    message = "Day of week should not be all lowercase.";
                    AddIssue(issues, this.DayOfWeekToken, DateMessageCategory.Case, message, replacement, TokenResultSeverity.Warning);
                }
            }
            #endregion Day of Week

            #region Day of Month
            // Day-of-month checks are skipped for periods, where a day value is not a calendar
            // day.
            if (this.HasDayOfMonth && !this.HasDatePeriodUnit)
            {
                if (this.DayOfMonth < 0)
                {
                    // typo ch.8963
                    // 1/1/2012  ch.8965 Valid with non English user cultures like en-NZ
                    string text = this.DayOfMonthToken != null ? this.DayOfMonthToken.Text : string.Empty;
                    // A numeric day keeps its written style: text containing "0" gets two digits,
                    // so "05" is replaced by "05" and "5" by "5"; text such as "10" also contains
                    // "0" but two digits leave it unchanged.
                    if (this.DayOfMonthToken != null && this.DayOfMonthToken.HasCategory("Integer"))
                    {
                        if (this.DayOfMonthText.Contains("0"))
                        {
                            replacement = string.Format("{0:00}", this.DayOfMonthAbsolute);
                        }
                        else
                        {
                            replacement = string.Format("{0}", this.DayOfMonthAbsolute);
                        }
                    }
                    else
                    {
                        // A day written as a word gets an ordinal, abbreviated when the original
                        // text holds any digit.
                        replacement = MicroDictionaries.Shared.GetOrdinalString(this.DayOfMonthAbsolute, StringHelper.ContainsAnyDigits(text));
                    }

                    message = string.Format("Day of month has a typo \"{0}\" should be \"{1}\".", this.DayOfMonthText, replacement);
                    AddIssue(issues, this.DayOfMonthToken, DateMessageCategory.Typo, message, replacement);
                }
                else if (!this.HasQuarterYear)
                {
                    // Skipped when a quarter is present, since the quarter getter can fall back to
                    // DayOfMonth.
                    if (this.CardinalDayOfMonthToken != null)
                    {
                        // day of month should be
                        int value = this.CardinalDayOfMonthToken.NumericValueAsInt;
                        if (this.DayOfMonthToken != null)
                        {
                            // Cardinal 20 or 30 before an ordinal forms a valid compound such as
                            // "twenty-first"; any other cardinal value, e.g. 4 in "fourth-first",
                            // is flagged with the ordinal of the whole day.
                            switch (value)
                            {
                                case 20:
                                case 30:
                                    break;
                                default:
                                    replacement = DateBuilder.GetOrdinalString(this.DayOfMonthAbsolute);
                                    message = string.Format("Day of month should be \"{0}\".", replacement);
                                    AddIssue(issues, this.CardinalDayOfMonthToken, DateMessageCategory.Typo, message, replacement);
                                    break;
                            }
                        }
                        else
                        {
                            // A cardinal number alone where an ordinal day is expected is flagged
                            // with the ordinal replacement.
                            replacement = DateBuilder.GetOrdinalString(this.DayOfMonthAbsolute);
                            message = string.Format("Day of month should be \"{0}\".", replacement);
                            AddIssue(issues, this.CardinalDayOfMonthToken, DateMessageCategory.Typo, message, replacement);
                        }
                    }
                    else if (this.DayOfMonthToken != null && this.DayOfMonthToken.Text.Length > 2 && this.DayOfMonthToken.HasCategory("MathNumber"))
                    {
                        // Should not produce a typo
                        //  ch.8066 01-01-2014 kind of date time
                        //  ch.8463 05-01-2014 best luck
                        message = string.Format("Day of month has a typo \"{0}\".", this.DayOfMonthToken.Text);
                        // A numeric day written with more than two characters is flagged as a typo
                        // with no replacement.
                        AddIssue(issues, this.DayOfMonthToken, DateMessageCategory.Typo, message); // no replacement since we don't know the hyphen replacement character
                    }
                }
            }
            #endregion Day of Month

            #region Date Period Modifiers
            // Each modifier is looked up by its text; modifiers not found in the dictionary are
            // skipped without a report.
            if (this.DatePeriodModifiers != null)
            {
                long thisValue;
                bool hasValue;
                HashSet<long> valueSet = new HashSet<long>();
                foreach (ISequentialToken modifier in this.DatePeriodModifiers)
                {
                    if (modifier != null)
                    {
                        hasValue = MicroDictionaries.Shared.DatePeriodModifiers.TryGetValue(modifier.Text, out thisValue);
                        if (hasValue)
                        {
                            if (thisValue < 0)
                            {
                                // A negative dictionary value marks a known misspelling; the
                                // absolute value selects the correct text, and when no text exists
                                // the issue is reported without a replacement.
                                thisValue *= -1;
                                replacement = MicroDictionaries.GetDatePeriodModifier(thisValue);
                                if (string.IsNullOrEmpty(replacement))
                                {
                                    message = string.Format("\"{0}\" is misspelled.", modifier.Text);
                                    AddIssue(issues, modifier, DateMessageCategory.Typo, message);
                                }
                                else
                                {
                                    message = string.Format("\"{0}\" should be \"{1}\".", modifier.Text, replacement);
                                    AddIssue(issues, modifier, DateMessageCategory.Typo, message, replacement);
                                }
                            }

                            // Duplicates are found by the absolute value, so a misspelled modifier
                            // and its correct spelling in one phrase count as a repeat.
                            if (valueSet.Contains(thisValue))
                            {
                                // 21.3 Short-Term Mining Operations
                                message = string.Format("\"{0}\" is repeated.", modifier.Text);
                                AddIssue(issues, modifier, DateMessageCategory.Redundant, message);
                            }
                            else
                            {
                                valueSet.Add(thisValue);
                            }
                        }
                    }
                }
            }
            #endregion Date Period Modifiers

            #region Month
            if (this.HasMonth)
            {
                TokenResultSeverity severity = TokenResultSeverity.Error;
                // An out-of-range month sets isInvalidDate, which keeps the DateTime-based checks
                // at the end from running.
                if (!DateBuilder.IsValidMonth(this.MonthAbsolute))
                {
                    isInvalidDate = true;
                    message = string.Format("Invalid month \"{0}\".", this.MonthAbsolute);
                    // We don't know which field has the issue: month, day of month or year, so mark the pattern.
                    AddIssue(issues, this.MonthToken, DateMessageCategory.OutOfRange, message);
                }
                else if (this.HasDayOfMonth && !DateBuilder.IsValidDayOfMonth(this.DayOfMonthAbsolute, this.MonthAbsolute, this.YearAbsolute))
                {
                    isInvalidDate = true;
                    // Messages are chosen in order: a day above 31 fits no month; February with a
                    // year names the year; February 29 without a year is only a Warning; any other
                    // case names the month, e.g. April 31 or February 30.
                    if (!DateBuilder.IsValidDayOfMonth(this.DayOfMonthAbsolute, 1, 1))
                    {
                        message = "Day is too big (beyond the end of a month).";
                    }
                    else if (this.MonthAbsolute == 2 && this.HasYear)
                    {
                        message = string.Format("Day {0} is too big (beyond the end of the month) for {1}, {2}.", 
                            this.DayOfMonthAbsolute, MicroDictionaries.GetMonthString(this.MonthAbsolute), this.YearAbsoluteWithCentury);
                    }
                    else if (this.MonthAbsolute == 2 && this.DayOfMonthAbsolute == 29)
                    {
                        severity = TokenResultSeverity.Warning;
                        message = string.Format("Day {0} might be too big (beyond the end of the month) for {1}, depending on the year.",
                            this.DayOfMonthAbsolute, MicroDictionaries.GetMonthString(this.MonthAbsolute));
                    }
                    else
                    {
                        message = string.Format("Day {0} is too big (beyond the end of the month) for {1}.", 
                            this.DayOfMonthAbsolute, MicroDictionaries.GetMonthString(this.MonthAbsolute));
                    }
                    // Severity is Error unless the February 29 branch lowered it to Warning.
                    AddIssue(issues, this.DayOfMonthToken, DateMessageCategory.OutOfRange, message, null, severity);
                }

                // A misspelled month gets a replacement in the same style as written: digits keep
                // their zero padding as for the day, and words become the month name.
                if (this.Month < 0)
                {
                    if (this.MonthToken != null && this.MonthToken.HasCategory("Integer"))
                    {
                        if (this.MonthText.Contains("0"))
                        {
                            replacement = string.Format("{0:00}", this.MonthAbsolute);
                        }
                        else
                        {
                            replacement = string.Format("{0}", this.MonthAbsolute);
                        }
                    }
                    else
                    {
                        replacement = MicroDictionaries.GetMonthString(this.MonthAbsolute);
                    }
                    message = string.Format("Month has a typo \"{0}\" should be \"{1}\".", this.MonthText, replacement);
                    AddIssue(issues, this.MonthToken, DateMessageCategory.Typo, message, replacement);
                }
                else if (this.MonthToken != null && this.MonthToken.HasCategory("Lowercase"))
                {
                    // Unlike the day-of-week case check, this issue keeps the default Error
                    // severity.
                    replacement = NaturalWordHelper.ToCase(this.MonthToken.Text, "Capitalized");
                    message = "Month should not be all lowercase.";
                    AddIssue(issues, this.MonthToken, DateMessageCategory.Case, message, replacement);
                }

                if (this.MonthToken != null)
                {
                    // Two numeric fields where the day is 12 or less and differs from the month
                    // could be read either way, e.g. 4-6-2012; 5-5-2012 is not flagged. The Info
                    // issue marks the first token of the phrase.
                    if (this.MonthToken.HasCategory("Integer") && this.DayOfMonthToken != null && this.DayOfMonthToken.HasCategory("Integer") &&
                        this.DayOfMonthAbsolute <= 12 && this.DayOfMonthAbsolute != this.MonthAbsolute)
                    {
                        severity = TokenResultSeverity.Info;
                        // Later read by the weekend check, which then also tries the swapped
                        // reading.
                        isAmbiguousDay = true;
                        // 4-6-2012
                        message = "Use a different date format to avoid confusing the day, month, and/or year.";
                        AddIssue(issues, firstToken ?? this.MonthToken, DateMessageCategory.Ambiguous, message, null, severity);
                    }

                    // A numeric month written with more than two characters is flagged with no
                    // replacement.
                    if (this.MonthToken.Text.Length > 2 && this.MonthToken.HasCategory("MathNumber"))
                    {
                        message = string.Format("Month has a typo \"{0}\".", this.MonthToken.Text);
                        AddIssue(issues, this.MonthToken, DateMessageCategory.Typo, message);
                    }
                }
            }
            #endregion Month

            #region Quarter Year
            if (this.HasQuarterYear)
            {
                if (!DateBuilder.IsValidQuarterYear(this.QuarterYearAbsolute))
                {
                    // A quarter outside 1 to 4 is reported only when it has a nonzero value or its
                    // token carries a value, so a quarter word with no value gives no issue.
                    if (this.QuarterYearAbsolute != 0 || (this.QuarterYearToken != null && this.QuarterYearToken.HasCategory("QuarterYearWithValue")))
                    {
                        message = string.Format("Invalid quarter \"{0}\".", this.QuarterYearAbsolute);
                        AddIssue(issues, this.QuarterYearToken, DateMessageCategory.OutOfRange, message);
                    }
                }
                else if (this.QuarterYear < 0)
                {
                    // A negative quarter that is otherwise in range marks a misspelled quarter
                    // token.
                    message = string.Format("Quarter has a typo \"{0}\"", this.QuarterYearToken.Text);
                    AddIssue(issues, this.QuarterYearToken, DateMessageCategory.Typo, message);
                }
            }
            #endregion Quarter Year

            #region Year
            if (this.HasYear)
            {
                // A negative year, or a numeric year token of 3 characters or more than 4, e.g.
                // "201" or "20145", is a typo; later year checks are skipped.
                if (this.Year < 0 || (this.YearToken != null && (this.YearToken.Text.Length == 3 || this.YearToken.Text.Length > 4) && this.YearToken.HasCategory("MathNumber")))
                {
                    message = string.Format("Year has a typo \"{0}\".", this.YearText);
                    AddIssue(issues, this.YearToken, DateMessageCategory.Typo, message);
                }
                else if (this.Year <= 99)
                {
                    // A two-digit year field is only checked for 19, which gets a Warning with
                    // "20" as the replacement.
                    if (this.IsYearAField)
                    {
                        if (this.Year == 19)
                        {
                            message = "Year field should be updated to start with 20.";
                            AddIssue(issues, this.YearToken, DateMessageCategory.Obsolete, message, "20", TokenResultSeverity.Warning);
                        }
                    }
                    else
                    {
                        // A written two-digit year gets an Info issue suggesting the widened year,
                        // e.g. "14" becomes "2014" and "45" becomes "1945".
                        TokenResultSeverity severity = TokenResultSeverity.Info;
                        replacement = this.YearAbsoluteWithCentury.ToString();
                        message = string.Format("Use a four digit year instead of \"{0}\".", this.YearText);
                        AddIssue(issues, this.YearToken, DateMessageCategory.Ambiguous, message, replacement, severity);
                    }
                }
                else if (this.Year > 2500)
                {
                    // Years from 100 to 2500 pass without an issue; only larger ones are reported
                    // here.
                    message = "Year is too large";
                    AddIssue(issues, this.YearToken, DateMessageCategory.OutOfRange, message);
                }
            }
            #endregion Year

            #region 
            // Needs day, month and year together, not as a field, and no earlier out-of-range
            // issue; the DateTime constructor below still throws for anything it cannot build.
            if (this.HasDayOfMonth && this.HasMonth && this.HasYear && !this.IsYearAField && !isInvalidDate)
            {
                try
                {
                    // Uses the widened year, so 2/29/24 is checked as 2024.
                    DateTime date = new DateTime(this.YearAbsoluteWithCentury, this.MonthAbsolute, this.DayOfMonthAbsolute);
                    if (this.HasDayOfWeek)
                    {
                        // Mon Feb 21, 2014
                        int dowReplacement = ((int)date.DayOfWeek) + 1;
                        // DateTime counts Sunday as 0, so adding 1 matches this class's 1 to 7
                        // scale; Friday, February 21, 2014 gives 5 + 1 = 6. A different stored day
                        // gives a Conflicting issue.
                        if (dowReplacement != this.DayOfWeekAbsolute)
                        {
                            // The replacement copies the style of the written day, full or
                            // abbreviated, with or without a trailing dot.
                            replacement = DateBuilder.GetDayOfWeekReplacement(this.DayOfWeekText, dowReplacement);

                            message = string.Format("The correct day of the week for {0} {1}, {2} is {3}, not {4}.",
                                this.MonthText, MicroDictionaries.Shared.GetOrdinalString(this.DayOfMonth, true), this.YearAbsoluteWithCentury, replacement, this.DayOfWeekText);
                            AddIssue(issues, this.DayOfWeekToken, DateMessageCategory.Conflicting, message, replacement);
                        }
                    }
                    else if (date.DayOfWeek == System.DayOfWeek.Sunday || date.DayOfWeek == System.DayOfWeek.Saturday)
                    {
                        // Only checked when no day of week was written, since a written day was
                        // already compared above.
                        TokenResultSeverity severity = TokenResultSeverity.Warning;
                        bool isValid = true;
                        // For an ambiguous numeric date, the weekend is reported only if the
                        // swapped day and month also fall on a weekend.
                        if (isAmbiguousDay)
                        {
                            isValid = this.IsFlippedDateWeekend();
                        }
                        if (isValid)
                        {
                            message = (date.DayOfWeek == System.DayOfWeek.Sunday) ? "Date is a Sunday (not a weekday)." : "Date is a Saturday (not a weekday).";
                            // A weekend falling on the first or last day of the month is reported
                            // only as Info.
                            if (this.DayOfMonthAbsolute == 1 || this.DayOfMonthAbsolute == DateBuilder.MaximumValidDayOfMonth(this.DayOfMonthAbsolute, this.MonthAbsolute, this.YearAbsoluteWithCentury))
                            {
                                // A weekend on the first or last day of the month is lowered to
                                // Info, e.g. a Saturday on March 1 or March 31; a Saturday on
                                // March 8 stays a Warning.
                                severity = TokenResultSeverity.Info;
                            }
                            AddIssue(issues, firstToken ?? this.YearToken, DateMessageCategory.Questionable, message, severity: severity);
                        }
                    }

                    // Runs after the weekday checks, so February 28 in a leap year such as 2024
                    // can get a second issue asking about the 29th.
                    if (this.MonthAbsolute == 2 && this.DayOfMonthAbsolute == 28 && DateBuilder.IsLeapYear(this.YearAbsoluteWithCentury))
                    {
                        // 23307 Did not produce a hint for Feb 28 for a leap year.
                        message = string.Format("Year {0} is a leap year. Do you mean February 29?", this.YearAbsoluteWithCentury);
                        AddIssue(issues, firstToken ?? this.YearToken, DateMessageCategory.Questionable, message, severity: TokenResultSeverity.Warning);
                    }
                }
                catch (Exception)
                {
                    // Reached when the DateTime constructor throws for a combination that the
                    // earlier checks let through.
                    message = "Invalid date.";
                    AddIssue(issues, firstToken ?? this.YearToken, DateMessageCategory.Invalid, message);
                }
            }
            #endregion

            return _numberOfIssuesFound;
        }

        /// <summary>
        /// With a year, looks up the exact date; without one, looks up by month and day alone and
        /// marks the month token when the phrase has no tokens. The message is set only when a
        /// holiday is found.
        /// </summary>
        private void AddWarningIfHoliday(ICollection<DateTokenResult> issues, IToken firstToken, bool holidayHasYear, DateTime date, ref string message)
        {
            if (holidayHasYear)
            {
                if (HolidayHelper.GetHolidayName(date) != HolidayHelper.HolidaysUnitedStates.None)
                {
                    message = "Date is an observed holiday.";
                    TokenResultSeverity severity = TokenResultSeverity.Warning;
                    AddIssue(issues, firstToken ?? this.YearToken, DateMessageCategory.Questionable, message, severity: severity);
                }
            }
            else
            {
                if (HolidayHelper.GetHolidayNameWithoutYear(date) != HolidayHelper.HolidaysUnitedStates.None)
                {
                    message = "Date is an observed holiday.";
                    TokenResultSeverity severity = TokenResultSeverity.Warning;
                    AddIssue(issues, firstToken ?? this.MonthToken, DateMessageCategory.Questionable, message, severity: severity);
                }
            }
        }

        /// <summary>
        /// Builds the date with day and month swapped; when that date is a weekday it returns
        /// false. If the date cannot be built, the exception is swallowed and the result stays
        /// true.
        /// </summary>
        private bool IsFlippedDateWeekend()
        {
            bool result = true;
            try
            {
                DateTime date = new DateTime(this.YearAbsoluteWithCentury, this.DayOfMonthAbsolute, this.MonthAbsolute);
                if (date.DayOfWeek != System.DayOfWeek.Sunday && date.DayOfWeek != System.DayOfWeek.Saturday)
                {
                    result = false;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Builds the correct day name in the same form as the text it replaces. Empty text or an
        /// unknown form gets the full name.
        /// </summary>
        private static string GetDayOfWeekReplacement(string dayOfWeekToReplace, int dayOfWeekReplacement)
        {
            string dayOfWeek;
            bool hasDot = false;
            if (string.IsNullOrEmpty(dayOfWeekToReplace))
            {
                dayOfWeek = MicroDictionaries.GetDayOfWeekString(dayOfWeekReplacement);
            }
            else
            {
                // A trailing dot is removed before the lookup so "Mon." matches an abbreviation,
                // and it is added back at the end.
                if (dayOfWeekToReplace[dayOfWeekToReplace.Length - 1] == '.')
                {
                    dayOfWeekToReplace = dayOfWeekToReplace.Substring(0, dayOfWeekToReplace.Length - 1);
                    hasDot = true;
                }

                // The forms are tried from full length to shortest, and the first dictionary that
                // holds the written text sets the form of the replacement.
                if (MicroDictionaries.Shared.DaysOfWeekFullLength.ContainsKey(dayOfWeekToReplace))
                {
                    dayOfWeek = MicroDictionaries.GetDayOfWeekString(dayOfWeekReplacement);
                }
                else if (MicroDictionaries.Shared.DaysOfWeekAbbreviated.ContainsKey(dayOfWeekToReplace))
                {
                    dayOfWeek = MicroDictionaries.GetDayOfWeekAbbreviatedString(dayOfWeekReplacement);
                }
                else if (MicroDictionaries.Shared.DaysOfWeekShortAbbreviated.ContainsKey(dayOfWeekToReplace))
                {
                    dayOfWeek = MicroDictionaries.GetDayOfWeekShortAbbreviatedString(dayOfWeekReplacement);
                }
                else
                {
                    dayOfWeek = MicroDictionaries.GetDayOfWeekString(dayOfWeekReplacement);
                }

                if (hasDot)
                {
                    dayOfWeek += ".";
                }
            }
            return dayOfWeek;
        }
    }
}
