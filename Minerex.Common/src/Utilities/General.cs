namespace Minerex.Common.Utilities {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;

    public static class General
    {

        /// <summary>
        /// A ".bin" file is XOR'd char by char with theKey, cycling through it; any other file is
        /// returned as read.
        /// </summary>
        public static String convertFromBin(String filePath)
        {
            String theKey = "BIN_KEY_PLACEHOLDER";

            String theOutput;

            using (System.IO.TextReader theFile = new System.IO.StreamReader(filePath))
            {
                theOutput = theFile.ReadToEnd();
            }

            if (filePath.EndsWith(".bin"))
            {
                StringBuilder retVal = new StringBuilder();

                for (int counterChar = 0; counterChar < theOutput.Length; counterChar++)
                {
                    // XOR is its own inverse, so the same key both encodes and decodes the text.
                    retVal.Append((char)(theOutput[counterChar] ^ theKey[counterChar % theKey.Length]));
                }

                return retVal.ToString();
            }

            return theOutput;
        }

        /// <summary>
        /// take a dictionary of strings->length and turn it into a valid regex with the longest strings first
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static String buildRegexString(Dictionary<String, int> d, int max_len, Boolean optional_dots = false)
        {
            String retVal = "";

            // Keys longer than max_len or of length zero are never emitted.
            for (int i = max_len; i > 0; i--)
            {
                foreach (String base_str in d.Keys)
                {
                    if (d[base_str] == i) //accept multiple keys of the same length
                    {
                        // Alternatives are joined with "|", with no trailing empty alternative.
                        retVal += (retVal.Length > 0 ? "|" : "") + base_str;
                    }
                }
            }

            if (!optional_dots)
            {
                retVal = retVal.Replace(".", "\\."); //since these strings have been "cleaned" already, our only commo
            }
            else
                //we still have to exclude the special meaning of dots being "any" character.
            {    //in most cases, the user wants the "." character to have optional meaning.
                retVal = retVal.Replace(".", "\\.?");
            }

            return retVal;
        }

        /// <summary>
        /// Escapes regex metacharacters, then splits on "|" and rebuilds without duplicates,
        /// longest first.
        /// </summary>
        public static String cleanRegexStr(String str)
        {
            //regex: escape ALL strings
            str = str.Replace("\\", "\\\\");
            str = str.Replace("]", "\\]").Replace("[", "\\[");
            str = str.Replace(")", "\\)").Replace("(", "\\(");
            str = str.Replace("+", "\\+");
            str = str.Replace("*", "\\*");
            str = str.Replace("?", "\\?");

            Dictionary<String, int> d = new Dictionary<string, int>();


            // "|" is not escaped, so it stays the separator between alternatives.
            String[] allStrings = str.Split('|');

            int max_len = 0;

            foreach (String next_str in allStrings)
            {
                //we got a dupe
                if (d.ContainsKey(next_str))
                {
                    continue;
                }

                max_len = Math.Max(max_len, next_str.Length);

                d[next_str] = next_str.Length;//also use the length for our key
            }


            // Dots are escaped as literal dots by buildRegexString, since optional_dots is left
            // false.
            return buildRegexString(d, max_len);
        }

        /// <summary>
        /// Reduces text to word characters only, for loose comparison; null gives "".
        /// </summary>
        public static String compact(String str)
        {
            if (null == str)
            {
                return "";
            }
            //remove the word "and" which is weird anyway
            str = str.Replace(" and ", "");
            //remove all the whitespace
            str = System.Text.RegularExpressions.Regex.Replace(str, @"\s", "");
            //remove all the periods
            str = System.Text.RegularExpressions.Regex.Replace(str, @"\.", "");
            //remove all nonword character
            str = Regex.Replace(str, @"\W", "");
            return str;
        }

        /// <summary>
        /// this method is taken from: https://stackoverflow.com/questions/397250/unicode-regex-invalid-xml-characters/961504#961504
        /// </summary>
        /// <param name="inputxml"></param>
        /// <returns></returns>
        public static string stripInvalidXMLCharacters(string inputxml)
        {
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(inputxml))
            {
                return string.Empty;
            }

            char ch;
            for (int i = 0; i < inputxml.Length; i++)
            {
                ch = inputxml[i];
                // A char is 16-bit, so the 0x10000–0x10FFFF branch can never match; valid surrogate
                // pairs are kept and lone surrogate halves are dropped.
                if (char.IsHighSurrogate(ch) && i + 1 < inputxml.Length && char.IsLowSurrogate(inputxml[i + 1]))
                {
                    sb.Append(ch).Append(inputxml[++i]);
                    continue;
                }
                if ((ch == 0x9)//#x9 | 
                    || (ch == 0xA)   //#xA | 
                    || (ch == 0xD)  // #xD | 
                    || ((ch >= 0x20) && (ch <= 0xD7FF)) //[#x20-#xD7FF] | 
                    || ((ch >= 0xE000) && (ch <= 0xFFFD))  //[#xE000-#xFFFD] | 
                    || ((ch >= 0x10000) && (ch <= 0x10FFFF))) //[#x10000-#x10FFFF] 
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }


    }


}
