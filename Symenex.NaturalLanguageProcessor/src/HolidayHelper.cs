/*
 * Classifies a DateTime as a United States holiday using month, day and weekday rules, and returns
 * an enum value. GetHolidayName first checks fixed-date holidays, including their weekend
 * observance shifts, and the holidays counted by weekday. If none matches, it falls back to three
 * Easter checks. Each Easter check recomputes Good Friday for the date's year through
 * CalculateGoodFri and compares the date with an offset from it. GetHolidayNameWithoutYear applies
 * only fixed month-and-day rules, with no weekday or Easter logic.
 */
using System;

namespace Symenex.NaturalLanguageProcessor
{
    public static class HolidayHelper
    {
        /// <summary>
        /// None means no rule matched. InaugurationDayAndMlkDay exists because the method returns a
        /// single value, so a day that is both needs its own member.
        /// </summary>
        public enum HolidaysUnitedStates
        {
            None,
            NewYearsDay,
            NewYearsDayObserved,
            InaugurationDay,
            InaugurationDayAndMlkDay,
            MlkDay,
            PresidentsDay,
            MemorialDay,
            IndependenceDay,
            IndependenceDayObserved,
            LaborDay,
            ColumbusDay,
            VeteransDay,
            VeteransDayObserved,
            ThanksgivingDay,
            ChristmasEve,
            ChristmasDay,
            ChristmasDayObserved,
            NewYearsEve,
            GoodFriday,
            EasterSunday,
            EasterMonday
        }

        /// <summary>
        /// A date that matches a month rule returns there and never reaches the Easter checks.
        /// Every other date runs all three Easter checks, including dates in months that have no
        /// case here.
        /// </summary>
        public static HolidaysUnitedStates GetHolidayName(this DateTime when)
        {
            switch (when.Month)
            {
                case 1:
                    // A New Year's Day on a weekend yields nothing here. Its observance is Monday
                    // the 2nd when the 1st is a Sunday, or Monday the 3rd when the 1st is a
                    // Saturday.
                    if (when.Day == 1 && when.DayOfWeek != DayOfWeek.Saturday && when.DayOfWeek != DayOfWeek.Sunday) return HolidaysUnitedStates.NewYearsDay;
                    if (when.Day == 2 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.NewYearsDayObserved;
                    if (when.Day == 3 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.NewYearsDayObserved;
                    // Days 15 to 21 hold exactly one Monday, which is the third Monday of January.
                    if (when.Day >= 15 && when.Day <= 21)
                    {
                        // The 20th counts as inauguration only in years where Year % 4 == 1; for
                        // example 2025 % 4 is 1 but 2024 % 4 is 0. If that 20th is also the third
                        // Monday, the combined value is returned. Any other third Monday is
                        // MlkDay.
                        if (when.Day == 20 && (when.Year % 4) == 1)
                        {
                            if (when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.InaugurationDayAndMlkDay; 
                            else return HolidaysUnitedStates.InaugurationDay;
                        }
                        else if (when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.MlkDay;
                    }
                    break;
                case 2:
                    // The third Monday of February.
                    if (when.Day >= 15 && when.Day <= 21 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.PresidentsDay;
                    break;
                case 5:
                    // May has 31 days, so days 25 to 31 always hold its last Monday.
                    if (when.Day >= 25 && when.Day <= 31 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.MemorialDay;
                    break;
                case 7:
                    if (when.Day == 4 && when.DayOfWeek != DayOfWeek.Saturday && when.DayOfWeek != DayOfWeek.Sunday) return HolidaysUnitedStates.IndependenceDay;
                    // Friday the 3rd means the 4th falls on a Saturday, and Monday the 5th means
                    // the 4th falls on a Sunday.
                    if (when.Day == 3 && when.DayOfWeek == DayOfWeek.Friday) return HolidaysUnitedStates.IndependenceDayObserved;
                    if (when.Day == 5 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.IndependenceDayObserved;
                    break;
                case 9:
                    // Days 1 to 7 give the first Monday of September.
                    if (when.Day >= 1 && when.Day <= 7 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.LaborDay;
                    break;
                case 10:
                    // Days 8 to 14 give the second Monday of October.
                    if (when.Day >= 8 && when.Day <= 14 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.ColumbusDay;
                    break;
                case 11:
                    if (when.Day == 11 && when.DayOfWeek != DayOfWeek.Saturday && when.DayOfWeek != DayOfWeek.Sunday) return HolidaysUnitedStates.VeteransDay;
                    // Same shift as July: Friday the 10th covers a Saturday 11th, and Monday the
                    // 12th covers a Sunday 11th.
                    if (when.Day == 10 && when.DayOfWeek == DayOfWeek.Friday) return HolidaysUnitedStates.VeteransDayObserved;
                    if (when.Day == 12 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.VeteransDayObserved;
                    // Days 22 to 28 give the fourth Thursday of November.
                    if (when.Day >= 22 && when.Day <= 28 && when.DayOfWeek == DayOfWeek.Thursday) return HolidaysUnitedStates.ThanksgivingDay;
                    break;
                case 12:
                    // Christmas Eve and New Year's Eve match on any weekday and have no observance
                    // shift.
                    if (when.Day == 24) return HolidaysUnitedStates.ChristmasEve;
                    if (when.Day == 25 && when.DayOfWeek != DayOfWeek.Saturday && when.DayOfWeek != DayOfWeek.Sunday) return HolidaysUnitedStates.ChristmasDay;
                    // Monday the 26th follows a Sunday Christmas, and Monday the 27th follows a
                    // Saturday one.
                    if (when.Day == 26 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.ChristmasDayObserved;
                    if (when.Day == 27 && when.DayOfWeek == DayOfWeek.Monday) return HolidaysUnitedStates.ChristmasDayObserved;
                    if (when.Day == 31) return HolidaysUnitedStates.NewYearsEve;
                    break;
            }

            // Good Friday falls in March or April, which are outside every case above, so the
            // checks reach here for those months.
            if (IsGoodFriday(when)) return HolidaysUnitedStates.GoodFriday;
            if (IsEasterSunday(when)) return HolidaysUnitedStates.EasterSunday;
            if (IsEasterMonday(when)) return HolidaysUnitedStates.EasterMonday;

            return HolidaysUnitedStates.None;
        }

        /// <summary>
        /// Computes Good Friday using integer arithmetic only. g is year % 19, c is the century and
        /// h is the year within that century. month and day are decoded from the offset n, whose
        /// trailing - 2 puts the result two days before Easter Sunday. That is why callers add 2
        /// and 3 days. Traced for year 2000: g 5, c 20, h 0, i 5, f 6, p 29, qq 3, r 0, n 30, month
        /// 120 / 25 = 4, day 181 % 32 = 21.
        /// </summary>
        public static DateTime CalculateGoodFri(int year)
        {
            int g = (year % 19);
            int c = (year / 100);
            int h = (year - (c * 100));
            int i = (c / 4);
            int k = (c % 4);
            int l = (h / 4);
            int m = (h % 4);
            int f = ((8 * c) + 13) / 25;
            int p = ((19 * g) + c - i - f + 15) % 30;
            int qq = ((2 * k) + (2 * l) - m + 32 - p) % 7;
            int r = (g + (11 * p) + (19 * qq)) / 433;
            int n = (p + qq) - (7 * r) - 2;
            int month = (n + 90) / 25;
            int day = ((n + 33 * month + 19) % 32);

            return new DateTime(year, month, day);
        }

        public static bool IsGoodFriday(DateTime when)
        {
            DateTime d = CalculateGoodFri(when.Year);
            // This is full DateTime equality, so only a value whose time of day is midnight
            // matches. The same holds for both Easter checks below.
            if (when == d) return true;
            return false;
        }

        public static bool IsEasterSunday(DateTime when)
        {
            DateTime d = CalculateGoodFri(when.Year);
            // Easter Sunday is two days after Good Friday.
            DateTime r = d.AddDays(2);
            if (when == r) return true;
            return false;
        }

        public static bool IsEasterMonday(DateTime when)
        {
            DateTime d = CalculateGoodFri(when.Year);
            // Easter Monday is three days after Good Friday.
            DateTime r = d.AddDays(3);
            if (when == r) return true;
            return false;
        }

        /// <summary>
        /// Matches only fixed month-and-day holidays and never reads the year or DayOfWeek. It
        /// therefore never returns an observed, weekday-counted or Easter value.
        /// </summary>
        public static HolidaysUnitedStates GetHolidayNameWithoutYear(this DateTime when)
        {
            switch (when.Month)
            {
                case 1:
                    if (when.Day == 1) return HolidaysUnitedStates.NewYearsDay;
                    break;
                case 7:
                    if (when.Day == 4) return HolidaysUnitedStates.IndependenceDay;
                    break;
                case 11:
                    if (when.Day == 11) return HolidaysUnitedStates.VeteransDay;
                    break;
                case 12:
                    if (when.Day == 24) return HolidaysUnitedStates.ChristmasEve;
                    if (when.Day == 25) return HolidaysUnitedStates.ChristmasDay;
                    if (when.Day == 31) return HolidaysUnitedStates.NewYearsEve;
                    break;
            }

            return HolidaysUnitedStates.None;
        }
    }
}
