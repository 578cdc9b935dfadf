using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Builds apostrophe-s forms of words in both apostrophe styles. Text that already ends with an
    /// apostrophe or an apostrophe-s suffix gets no further form, so repeated calls never stack
    /// suffixes.
    /// </summary>
    public static class StringPossesive
    {
        // Private fields.
        private static string _Qs;
        /// <summary>
        /// Suffix forms are built once in the static constructor from Characters.Quote and
        /// Characters.QuoteH, in lower and upper case, so each check compares against a fixed
        /// string.
        /// </summary>
        private static string _QHs;
        private static string _QS;
        private static string _QHS;

        // Methods.
        /// <summary>
        /// Determines if a string is meant to be possessive i.e. ends with 's or ’S or 'S or 's etc.
        /// </summary>
        /// <param name="apostrophe">Apostrophe: ' or ’.</param>
        /// <param name="stringText">String to test if it is possessive.</param>
        public static bool IsPossessive(char apostrophe, string stringText)
        {
            // This is true when CreatePossesive returns empty. That happens for text that already
            // ends with an apostrophe or an apostrophe-s, and also for null or empty input.
            return string.IsNullOrEmpty(CreatePossesive(apostrophe, stringText));
        }
        
        /// <summary>
        /// Creates a possessive string from stringText.
        /// </summary>
        /// <param name="apostrophe">Apostrophe: ' or ’.</param>
        /// <param name="stringText">String to make possessive.</param>
        public static string CreatePossesive(char apostrophe,  string stringText)
        {
            // The default always uses a lowercase suffix and a fresh builder. For example, "Smith"
            // gives "Smith's".
            return CreatePossesive(apostrophe, stringText, true, null);
        }

        /// <summary>
        /// A caller-supplied builder is cleared and reused, so its earlier contents are lost.
        /// </summary>
        public static string CreatePossesive(char apostrophe, string stringText, StringBuilder sb)
        {
            return CreatePossesive(apostrophe, stringText, true, sb);
        }

        /// <summary>
        /// Creates a possessive string from stringText.
        /// </summary>
        /// <param name="apostrophe">Apostrophe: ' or ’.</param>
        /// <param name="stringText">String to make possessive.</param>
        /// <param name="boolForceLowercase">Makes the 's lower or uppercase.</param>
        private static string CreatePossesive(char apostrophe, string stringText, bool boolForceLowercase, StringBuilder sb = null)
        {
            // Clear before any early return, so a reused builder never carries text from an
            // earlier call.
            if (sb != null)
            {
                sb.Clear();
            }

            if (!string.IsNullOrEmpty(stringText))
            {
                // Text that is already possessive returns empty rather than null. Callers use the
                // empty result to mean "no new form".
                if (stringText.EndsWith(Characters.Quote.ToString(CultureInfo.InvariantCulture))
                || stringText.EndsWith(Characters.QuoteH.ToString(CultureInfo.InvariantCulture))
                || stringText.EndsWith(_Qs) || stringText.EndsWith(_QHs) || stringText.EndsWith(_QS) || stringText.EndsWith(_QHS))
                {
                    return string.Empty;
                }
                if (sb == null)
                {
                    sb = new StringBuilder();
                }
                sb.Append(stringText);
                // A trailing s alone does not decide the form. Only words that StringPluralization
                // reports as plural take a bare apostrophe ("Parties" gives "Parties'"). Other
                // words ending in s fall through to apostrophe-s ("Ross" gives "Ross's").
                if (stringText.EndsWith("s") || stringText.EndsWith("S"))
                {
                    if (StringPluralization.IsPlural(stringText))
                    {
                        return sb.Append(apostrophe).ToString();
                    }
                }
                sb.Append(apostrophe);
                // When lowercase is not forced, the suffix case follows the last character, so
                // "ACME" gives "ACME'S".
                return boolForceLowercase ? sb.Append("s").ToString() : ( char.IsLower(stringText[stringText.Length-1]) ? sb.Append("s").ToString() : sb.Append("S").ToString() ) ;
            }

            // Null or empty input comes back unchanged.
            return stringText;
        }

        /// <summary>
        /// This produces the apostrophe-s form for words ending in s, whether or not they are
        /// plural. For example, "Parties" gives "Parties's". It sits alongside the bare-apostrophe
        /// form from CreatePossesive.
        /// </summary>
        public static string CreatePossesiveWhenEndsWithS(char apostrophe, string stringText)
        {
            return CreatePossesiveWhenEndsWithS(apostrophe, stringText, true, new StringBuilder());
        }

        public static string CreatePossesiveWhenEndsWithS(char apostrophe, string stringText, StringBuilder sb)
        {
            return CreatePossesiveWhenEndsWithS(apostrophe, stringText, true, sb);
        }

        /// <summary>
        /// Create a possessive version of the input string.
        /// </summary>
        /// <param name="apostrophe">Apostrophe: ' or ’.</param>
        /// <param name="stringText">String to return.</param>
        /// <param name="boolForceLowercase">true if the 's should be lowercase else false if the 's should be uppercase.</param>
        /// <param name="sb">Reusable StringBuilder.</param>
        /// <returns>Possessive string, or empty if the string does not end with s or already ends with an apostrophe or a possessive suffix.</returns>
        private static string CreatePossesiveWhenEndsWithS(char apostrophe, string stringText, bool boolForceLowercase, StringBuilder sb)
        {
            // Unlike CreatePossesive, a builder is created up front. This is because only the
            // s-ending branch writes to it.
            if (sb == null)
            {
                sb = new StringBuilder();
            }
            else
            {
                sb.Clear();
            }

            if (!string.IsNullOrEmpty(stringText))
            {
                if (stringText.EndsWith(Characters.Quote.ToString(CultureInfo.InvariantCulture))
                || stringText.EndsWith(Characters.QuoteH.ToString(CultureInfo.InvariantCulture))
                || stringText.EndsWith(_Qs) || stringText.EndsWith(_QHs) || stringText.EndsWith(_QS) || stringText.EndsWith(_QHS))
                {
                    return string.Empty;
                }
                if (stringText.EndsWith("s") || stringText.EndsWith("S"))
                {
                    sb.Append(stringText);
                    sb.Append(apostrophe);
                    if (boolForceLowercase)
                    {
                        sb.Append("s");
                    }
                    else
                    {
                        if (char.IsLower(stringText[stringText.Length-1]))
                            sb.Append("s");
                        else
                            sb.Append("S");
                    }
                    return sb.ToString();
                }
                // Text that does not end in s or S gives empty. The caller treats that as "no
                // extra form".
                return string.Empty;
            }

            return stringText;
        }

        /// <summary>
        /// Adds to the set, in place, the possessive forms of every entry, in both apostrophe
        /// styles. The original entries stay in the set.
        /// </summary>
        public static void AddPossessiveForms(this HashSet<string> textToMakePossessive)
        {
            // Loop over a snapshot, because adding to a HashSet while enumerating it would throw.
            // New forms are not themselves expanded.
            foreach (string text in textToMakePossessive.ToList())
            {
                string possesiveWithQuote = CreatePossesive(Characters.Quote, text);
                if (String.IsNullOrEmpty(possesiveWithQuote) == false)
                {
                    textToMakePossessive.Add(possesiveWithQuote);
                    // The check on the Quote form also covers the QuoteH form. Both depend only on
                    // the text, apart from which apostrophe is used.
                    textToMakePossessive.Add(CreatePossesive(Characters.QuoteH, text));
                    // For words ending in s, the apostrophe-s variant is added as well as the
                    // bare-apostrophe one. This means both spellings are recognised.
                    string possesiveWhenEndsWithSWithQuote = CreatePossesiveWhenEndsWithS(Characters.Quote, text);
                    if (String.IsNullOrEmpty(possesiveWhenEndsWithSWithQuote) == false)
                    {
                        textToMakePossessive.Add(possesiveWhenEndsWithSWithQuote);
                        textToMakePossessive.Add(CreatePossesiveWhenEndsWithS(Characters.QuoteH, text));
                    }
                }
            }
        }
        
        // Constructors
        static StringPossesive()
        {
            // Initialize private fields.
            _Qs = string.Concat(Characters.Quote.ToString(), "s");
            // These must be set before any method runs, because the EndsWith checks rely on them.
            // The static constructor guarantees that order.
            _QHs = string.Concat(Characters.QuoteH.ToString(), "s");
            _QS = string.Concat(Characters.Quote.ToString(), "S");
            _QHS = string.Concat(Characters.QuoteH.ToString(), "S");
        }
    }
}
