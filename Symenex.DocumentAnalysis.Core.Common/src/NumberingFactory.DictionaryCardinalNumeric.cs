/*
 * Builds one shared lookup table, on first request, that maps the lowercase ordinal strings "1st"
 * through "1000th" to the integers 1 through 1000, and hands the same instance to every later
 * caller. The public static getter takes a private static lock, creates and fills the backing
 * field only while it is still null, and then returns that field, so the table is built once for
 * the type as long as filling completes. Each entry's value is the dictionary's Count plus one at
 * the moment of insertion. That ties every value to the position of its Add call, not to the
 * digits in its key. Lookups are exact and case-sensitive because the dictionary uses the default
 * string comparer.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public partial class NumberingFactory
    {
        /// <summary>
        /// Private static monitor object used only by the getter below. It serializes the null
        /// check and the 1000 insertions, so two threads arriving together cannot both see a null
        /// field and build or fill the table at the same time. Because it is private and readonly,
        /// no outside code can lock on it. Every access to the property acquires and releases it,
        /// even after the table exists.
        /// </summary>
        private static readonly object _dictionaryOrdinalNumericLock = new object();

        #region properties

        /// <summary>
        /// Static, so the table belongs to the NumberingFactory type and not to any instance; all
        /// instances and callers share it. The keys are ordinal strings with a digit prefix and a
        /// two-letter suffix, and the values are their integer positions; for example, the entry
        /// for "42nd" yields 42. A key outside "1st".."1000th", such as "0th", "1001st" or "first",
        /// throws KeyNotFoundException through the indexer and returns false through TryGetValue.
        /// </summary>
        public static Dictionary<string, int> DictionaryCardinalNumeric
        {
            // The getter returns the live Dictionary, not a copy or a read-only wrapper. An Add,
            // Remove or value change made by any caller is therefore seen by every later caller.
            // Dictionary tolerates concurrent readers only while nobody writes to it, so callers
            // reading it from several threads depend on no caller modifying it.
            get
            {
                // The whole check-and-build runs inside the lock. A second thread waiting here
                // resumes only after the first has finished all the Adds, and it then finds the
                // field non-null. The lock is released before the return statement, but this
                // getter does not reassign the field once it is non-null.
                lock (_dictionaryOrdinalNumericLock)
                {
                // Null is the only signal that the table has not been built. A non-null field
                // skips construction entirely, whatever its contents. The first call therefore
                // costs 1000 insertions, and every later call costs only the lock and this
                // comparison.
                if (_dictionaryOrdinalNumeric == null)
                {
                    // The new instance is stored in the field before any entry is added, so the
                    // field is non-null from this point on. Every Add below must succeed, with
                    // each key unique, for later callers to see the full table. No comparer is
                    // passed, so the default ordinal, case-sensitive string equality applies:
                    // "1ST", " 1st" and "1st " are not found.
                    _dictionaryOrdinalNumeric = new Dictionary<string, int>();
                    // Count + 1 is evaluated as the argument before Add inserts anything, so with
                    // an empty dictionary Count is 0 and "1st" gets 1. Every later line works the
                    // same way: the line that adds the nth key sees Count = n - 1 and stores n,
                    // provided each earlier line added exactly one entry. Values come from line
                    // order, not from parsing the key text.
                    _dictionaryOrdinalNumeric.Add("1st", _dictionaryOrdinalNumeric.Count + 1);
                    // Count is 1 here, so "2nd" stores 2. It takes the "nd" suffix because its
                    // last digit is 2 and its tens digit is not 1.
                    _dictionaryOrdinalNumeric.Add("2nd", _dictionaryOrdinalNumeric.Count + 1);
                    // Count is 2 here, so "3rd" stores 3. Keys have no space or separator between
                    // digits and suffix and are all lowercase, so text such as "3 rd" or "3RD"
                    // needs normalizing before lookup.
                    _dictionaryOrdinalNumeric.Add("3rd", _dictionaryOrdinalNumeric.Count + 1);
                    // From here through "20th" every suffix is "th". Throughout the table, a last
                    // digit of 0 or of 4 through 9 always takes "th".
                    _dictionaryOrdinalNumeric.Add("4th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("5th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("6th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("7th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("8th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("9th", _dictionaryOrdinalNumeric.Count + 1);
                    // "10th" is the first four-character key. Key length grows with the digit
                    // count: 3 characters up to "9th", 4 up to "99th", 5 up to "999th" and 6 for
                    // "1000th". This matters to any caller that matches keys by fixed width.
                    _dictionaryOrdinalNumeric.Add("10th", _dictionaryOrdinalNumeric.Count + 1);
                    // "11th", "12th" and "13th" take "th" even though their last digits are 1, 2
                    // and 3, because the tens digit is 1. "11st", "12nd" and "13rd" are therefore
                    // not keys. Trace: Count is 10 before this Add, so "11th" maps to 11.
                    _dictionaryOrdinalNumeric.Add("11th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("12th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("13th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("14th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("15th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("16th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("17th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("18th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("19th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("20th", _dictionaryOrdinalNumeric.Count + 1);
                    // "21st" returns to the last-digit pattern because the tens digit is 2: a last
                    // digit of 1 gives "st", 2 gives "nd" and 3 gives "rd". Count is 20 before
                    // this line, so the value is 21.
                    _dictionaryOrdinalNumeric.Add("21st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("22nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("23rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("24th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("25th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("26th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("27th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("28th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("29th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("30th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("31st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("32nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("33rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("34th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("35th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("36th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("37th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("38th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("39th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("40th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("41st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("42nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("43rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("44th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("45th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("46th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("47th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("48th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("49th", _dictionaryOrdinalNumeric.Count + 1);
                    // Only string-to-number lookup is direct. Turning 50 back into "50th" from
                    // this structure means scanning every entry for the value 50, because the
                    // dictionary is keyed by string only.
                    _dictionaryOrdinalNumeric.Add("50th", _dictionaryOrdinalNumeric.Count + 1);
                    // Converting "51st" to a number takes one hash lookup and gives 51. The text
                    // must match exactly, so trailing punctuation such as "51st." or "51st," is
                    // not found.
                    _dictionaryOrdinalNumeric.Add("51st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("52nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("53rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("54th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("55th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("56th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("57th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("58th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("59th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("60th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("61st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("62nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("63rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("64th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("65th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("66th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("67th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("68th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("69th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("70th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("71st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("72nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("73rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("74th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("75th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("76th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("77th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("78th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("79th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("80th", _dictionaryOrdinalNumeric.Count + 1);
                    // For "81st", 81 % 100 = 81 and the tens digit is 8, so the last digit 1
                    // selects "st". Only a tens digit of 1 overrides the last-digit suffix.
                    _dictionaryOrdinalNumeric.Add("81st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("82nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("83rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("84th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("85th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("86th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("87th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("88th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("89th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("90th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("91st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("92nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("93rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("94th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("95th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("96th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("97th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("98th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("99th", _dictionaryOrdinalNumeric.Count + 1);
                    // "100th" is the first five-character key; Count is 99 here, so it stores 100.
                    // If any one Add above were removed, "100th" would store 99 and every later
                    // key would also drop by one, leaving no key with the value 1000.
                    _dictionaryOrdinalNumeric.Add("100th", _dictionaryOrdinalNumeric.Count + 1);
                    // The hundreds digit never affects the suffix; only the last two digits
                    // decide. Here 101 ends in 01, so the key is "101st".
                    _dictionaryOrdinalNumeric.Add("101st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("102nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("103rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("104th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("105th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("106th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("107th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("108th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("109th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("110th", _dictionaryOrdinalNumeric.Count + 1);
                    // "111th" through "113th" repeat the teen exception one hundred later: 111 %
                    // 100 = 11, which falls in 11..13, so the suffix is "th". The same holds in
                    // every hundred up to "911th"–"913th".
                    _dictionaryOrdinalNumeric.Add("111th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("112th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("113th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("114th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("115th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("116th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("117th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("118th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("119th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("120th", _dictionaryOrdinalNumeric.Count + 1);
                    // 121 % 100 = 21, which is outside 11..13, so the last digit 1 selects "st"
                    // and the key is "121st".
                    _dictionaryOrdinalNumeric.Add("121st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("122nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("123rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("124th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("125th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("126th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("127th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("128th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("129th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("130th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("131st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("132nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("133rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("134th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("135th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("136th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("137th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("138th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("139th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("140th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("141st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("142nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("143rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("144th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("145th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("146th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("147th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("148th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("149th", _dictionaryOrdinalNumeric.Count + 1);
                    // TryGetValue("150th", out v) returns true and sets v to 150.
                    // TryGetValue("150", out v) returns false, because bare digits are not keys.
                    _dictionaryOrdinalNumeric.Add("150th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("151st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("152nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("153rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("154th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("155th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("156th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("157th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("158th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("159th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("160th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("161st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("162nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("163rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("164th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("165th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("166th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("167th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("168th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("169th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("170th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("171st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("172nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("173rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("174th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("175th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("176th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("177th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("178th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("179th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("180th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("181st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("182nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("183rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("184th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("185th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("186th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("187th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("188th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("189th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("190th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("191st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("192nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("193rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("194th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("195th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("196th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("197th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("198th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("199th", _dictionaryOrdinalNumeric.Count + 1);
                    // The 200th Add sees Count 199 and stores 200.
                    _dictionaryOrdinalNumeric.Add("200th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("201st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("202nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("203rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("204th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("205th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("206th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("207th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("208th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("209th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("210th", _dictionaryOrdinalNumeric.Count + 1);
                    // "211th" through "213th" follow the teen exception again, since 211 % 100 =
                    // 11.
                    _dictionaryOrdinalNumeric.Add("211th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("212th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("213th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("214th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("215th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("216th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("217th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("218th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("219th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("220th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("221st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("222nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("223rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("224th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("225th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("226th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("227th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("228th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("229th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("230th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("231st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("232nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("233rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("234th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("235th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("236th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("237th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("238th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("239th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("240th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("241st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("242nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("243rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("244th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("245th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("246th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("247th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("248th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("249th", _dictionaryOrdinalNumeric.Count + 1);
                    // Nothing here checks that a key's digits equal its stored value. They agree
                    // only because the key text and the order of the Add calls agree, as they do
                    // for every entry from "1st" to "1000th".
                    _dictionaryOrdinalNumeric.Add("250th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("251st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("252nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("253rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("254th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("255th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("256th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("257th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("258th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("259th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("260th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("261st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("262nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("263rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("264th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("265th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("266th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("267th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("268th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("269th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("270th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("271st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("272nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("273rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("274th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("275th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("276th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("277th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("278th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("279th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("280th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("281st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("282nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("283rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("284th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("285th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("286th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("287th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("288th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("289th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("290th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("291st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("292nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("293rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("294th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("295th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("296th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("297th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("298th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("299th", _dictionaryOrdinalNumeric.Count + 1);
                    // Before this Add the table holds 299 entries, so "300th" stores 300;
                    // afterwards it holds 300.
                    _dictionaryOrdinalNumeric.Add("300th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("301st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("302nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("303rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("304th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("305th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("306th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("307th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("308th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("309th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("310th", _dictionaryOrdinalNumeric.Count + 1);
                    // Choosing the suffix from the last digit alone would give "311st", which is
                    // not a key, so a lookup with that text fails. "311th" is the form stored.
                    _dictionaryOrdinalNumeric.Add("311th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("312th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("313th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("314th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("315th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("316th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("317th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("318th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("319th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("320th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("321st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("322nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("323rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("324th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("325th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("326th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("327th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("328th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("329th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("330th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("331st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("332nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("333rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("334th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("335th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("336th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("337th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("338th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("339th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("340th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("341st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("342nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("343rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("344th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("345th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("346th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("347th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("348th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("349th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("350th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("351st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("352nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("353rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("354th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("355th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("356th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("357th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("358th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("359th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("360th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("361st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("362nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("363rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("364th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("365th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("366th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("367th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("368th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("369th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("370th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("371st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("372nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("373rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("374th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("375th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("376th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("377th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("378th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("379th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("380th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("381st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("382nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("383rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("384th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("385th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("386th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("387th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("388th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("389th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("390th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("391st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("392nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("393rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("394th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("395th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("396th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("397th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("398th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("399th", _dictionaryOrdinalNumeric.Count + 1);
                    // Callers that enumerate the dictionary should not depend on seeing "400th"
                    // right after "399th". Dictionary makes no promise about enumeration order, so
                    // sort by value when order matters.
                    _dictionaryOrdinalNumeric.Add("400th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("401st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("402nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("403rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("404th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("405th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("406th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("407th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("408th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("409th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("410th", _dictionaryOrdinalNumeric.Count + 1);
                    // 411 % 100 = 11 gives "411th", while "421st" a little further on has 421 %
                    // 100 = 21 and gives "st".
                    _dictionaryOrdinalNumeric.Add("411th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("412th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("413th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("414th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("415th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("416th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("417th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("418th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("419th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("420th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("421st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("422nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("423rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("424th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("425th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("426th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("427th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("428th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("429th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("430th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("431st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("432nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("433rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("434th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("435th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("436th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("437th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("438th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("439th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("440th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("441st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("442nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("443rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("444th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("445th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("446th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("447th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("448th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("449th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("450th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("451st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("452nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("453rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("454th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("455th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("456th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("457th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("458th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("459th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("460th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("461st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("462nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("463rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("464th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("465th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("466th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("467th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("468th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("469th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("470th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("471st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("472nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("473rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("474th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("475th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("476th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("477th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("478th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("479th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("480th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("481st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("482nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("483rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("484th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("485th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("486th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("487th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("488th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("489th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("490th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("491st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("492nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("493rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("494th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("495th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("496th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("497th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("498th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("499th", _dictionaryOrdinalNumeric.Count + 1);
                    // Count is 499 before this Add, so "500th" stores 500. Every value in the
                    // table stays far below int.MaxValue, so Count + 1 cannot overflow.
                    _dictionaryOrdinalNumeric.Add("500th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("501st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("502nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("503rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("504th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("505th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("506th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("507th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("508th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("509th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("510th", _dictionaryOrdinalNumeric.Count + 1);
                    // "511th"–"513th" are another teen band inside a hundred, so all three use
                    // "th".
                    _dictionaryOrdinalNumeric.Add("511th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("512th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("513th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("514th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("515th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("516th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("517th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("518th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("519th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("520th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("521st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("522nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("523rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("524th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("525th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("526th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("527th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("528th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("529th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("530th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("531st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("532nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("533rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("534th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("535th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("536th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("537th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("538th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("539th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("540th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("541st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("542nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("543rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("544th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("545th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("546th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("547th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("548th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("549th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("550th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("551st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("552nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("553rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("554th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("555th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("556th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("557th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("558th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("559th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("560th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("561st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("562nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("563rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("564th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("565th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("566th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("567th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("568th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("569th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("570th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("571st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("572nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("573rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("574th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("575th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("576th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("577th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("578th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("579th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("580th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("581st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("582nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("583rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("584th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("585th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("586th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("587th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("588th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("589th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("590th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("591st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("592nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("593rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("594th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("595th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("596th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("597th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("598th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("599th", _dictionaryOrdinalNumeric.Count + 1);
                    // "600th" stores 600 only because the Add calls for "1st" through "599th" each
                    // inserted exactly one entry, in ascending order.
                    _dictionaryOrdinalNumeric.Add("600th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("601st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("602nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("603rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("604th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("605th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("606th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("607th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("608th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("609th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("610th", _dictionaryOrdinalNumeric.Count + 1);
                    // 611 % 100 = 11, so "611th" uses "th", as do "612th" and "613th".
                    _dictionaryOrdinalNumeric.Add("611th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("612th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("613th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("614th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("615th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("616th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("617th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("618th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("619th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("620th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("621st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("622nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("623rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("624th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("625th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("626th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("627th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("628th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("629th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("630th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("631st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("632nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("633rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("634th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("635th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("636th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("637th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("638th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("639th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("640th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("641st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("642nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("643rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("644th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("645th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("646th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("647th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("648th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("649th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("650th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("651st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("652nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("653rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("654th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("655th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("656th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("657th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("658th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("659th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("660th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("661st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("662nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("663rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("664th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("665th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("666th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("667th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("668th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("669th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("670th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("671st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("672nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("673rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("674th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("675th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("676th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("677th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("678th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("679th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("680th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("681st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("682nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("683rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("684th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("685th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("686th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("687th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("688th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("689th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("690th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("691st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("692nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("693rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("694th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("695th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("696th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("697th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("698th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("699th", _dictionaryOrdinalNumeric.Count + 1);
                    // Count is 699 before this Add, so "700th" stores 700.
                    _dictionaryOrdinalNumeric.Add("700th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("701st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("702nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("703rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("704th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("705th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("706th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("707th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("708th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("709th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("710th", _dictionaryOrdinalNumeric.Count + 1);
                    // "711th" through "713th" take "th" by the teen rule, not by their last digit.
                    _dictionaryOrdinalNumeric.Add("711th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("712th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("713th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("714th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("715th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("716th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("717th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("718th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("719th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("720th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("721st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("722nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("723rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("724th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("725th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("726th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("727th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("728th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("729th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("730th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("731st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("732nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("733rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("734th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("735th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("736th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("737th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("738th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("739th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("740th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("741st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("742nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("743rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("744th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("745th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("746th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("747th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("748th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("749th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("750th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("751st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("752nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("753rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("754th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("755th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("756th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("757th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("758th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("759th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("760th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("761st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("762nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("763rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("764th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("765th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("766th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("767th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("768th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("769th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("770th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("771st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("772nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("773rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("774th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("775th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("776th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("777th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("778th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("779th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("780th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("781st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("782nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("783rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("784th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("785th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("786th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("787th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("788th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("789th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("790th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("791st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("792nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("793rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("794th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("795th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("796th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("797th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("798th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("799th", _dictionaryOrdinalNumeric.Count + 1);
                    // With 799 entries already present, "800th" stores 800.
                    _dictionaryOrdinalNumeric.Add("800th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("801st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("802nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("803rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("804th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("805th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("806th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("807th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("808th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("809th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("810th", _dictionaryOrdinalNumeric.Count + 1);
                    // 811 % 100 = 11, so the key is "811th", not "811st".
                    _dictionaryOrdinalNumeric.Add("811th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("812th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("813th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("814th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("815th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("816th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("817th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("818th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("819th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("820th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("821st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("822nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("823rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("824th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("825th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("826th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("827th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("828th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("829th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("830th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("831st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("832nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("833rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("834th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("835th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("836th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("837th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("838th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("839th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("840th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("841st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("842nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("843rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("844th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("845th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("846th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("847th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("848th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("849th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("850th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("851st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("852nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("853rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("854th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("855th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("856th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("857th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("858th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("859th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("860th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("861st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("862nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("863rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("864th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("865th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("866th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("867th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("868th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("869th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("870th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("871st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("872nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("873rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("874th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("875th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("876th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("877th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("878th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("879th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("880th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("881st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("882nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("883rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("884th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("885th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("886th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("887th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("888th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("889th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("890th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("891st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("892nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("893rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("894th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("895th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("896th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("897th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("898th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("899th", _dictionaryOrdinalNumeric.Count + 1);
                    // Count is 899 here, so "900th" stores 900.
                    _dictionaryOrdinalNumeric.Add("900th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("901st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("902nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("903rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("904th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("905th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("906th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("907th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("908th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("909th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("910th", _dictionaryOrdinalNumeric.Count + 1);
                    // "911th"–"913th" are the last teen-exception keys in the table; the next such
                    // number, 1011, is beyond its range.
                    _dictionaryOrdinalNumeric.Add("911th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("912th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("913th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("914th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("915th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("916th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("917th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("918th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("919th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("920th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("921st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("922nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("923rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("924th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("925th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("926th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("927th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("928th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("929th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("930th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("931st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("932nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("933rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("934th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("935th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("936th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("937th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("938th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("939th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("940th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("941st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("942nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("943rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("944th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("945th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("946th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("947th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("948th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("949th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("950th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("951st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("952nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("953rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("954th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("955th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("956th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("957th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("958th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("959th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("960th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("961st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("962nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("963rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("964th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("965th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("966th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("967th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("968th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("969th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("970th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("971st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("972nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("973rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("974th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("975th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("976th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("977th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("978th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("979th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("980th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("981st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("982nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("983rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("984th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("985th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("986th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("987th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("988th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("989th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("990th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("991st", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("992nd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("993rd", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("994th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("995th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("996th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("997th", _dictionaryOrdinalNumeric.Count + 1);
                    _dictionaryOrdinalNumeric.Add("998th", _dictionaryOrdinalNumeric.Count + 1);
                    // "999th" is the last three-digit key; 999 % 100 = 99, and a last digit of 9
                    // takes "th".
                    _dictionaryOrdinalNumeric.Add("999th", _dictionaryOrdinalNumeric.Count + 1);
                    // "1000th" is the last key and the only one with four digits. Count is 999
                    // before it, so it stores 1000, and the finished table holds exactly 1000
                    // entries with values 1 through 1000 and no gaps. Appending another Add after
                    // this line would store 1001 without touching existing values, but inserting
                    // one anywhere above would shift every value after it by one.
                    _dictionaryOrdinalNumeric.Add("1000th", _dictionaryOrdinalNumeric.Count + 1);
                }
                }
                // The field is non-null on any path that reaches this return, because it was
                // either just filled above or set by an earlier call. If an Add throws, the
                // exception leaves the getter before this line. Every caller receives the same
                // shared reference.
                return _dictionaryOrdinalNumeric;
            }
        }
        #endregion
    }
}
