/*
 * Collects character constants and regular-expression fragments for citation text: quote, dash,
 * hyphen and space variants, section-word patterns, and one alternation of U.S. state names and
 * abbreviations. Several strings are concatenated from the character constants, so changing one
 * character changes every fragment built from it. The fragments are meant to be embedded in larger
 * patterns, often inside square brackets as character classes, which is how ManagedCiteWorker uses
 * DASH_PACKAGE and SINGLE_QUOTES.
 */
using System;
using Minerex.Common.Utilities;

namespace Minerex.Common.Data
{
    /// <summary>
    ///  Psych Constants
    /// </summary>
    public static class PsychConstants
    {
        #region Constants
        // Boolean Constants
        public const bool NO_MATCH = false;

        // Character Constants
        public const char SECTION_SYMBOL = '§';
        public const char PILCRO = '¶';
        public const char RIGHT_DOUBLE_QUOTATION_MARK = '”';
        public const char LEFT_DOUBLE_QUOTATION_MARK = '“';
        public const char DBL_QUOTE_MARK = '"';
        public const char SOFT_HYPHEN = '\u00AD';
        public const char NON_BREAKING_SPACE = (char)160; //160
        public const char FIGURE_DASH = '‒';
        public const char EN_DASH = '–';
        public const char EM_DASH = '—';
        public const char Other_DASH = '‐';
        public const char GRAPHIC_HYPHEN = (char)31; //31
        public const char LEFT_SINGLE_QUOTE = '‘';
        public const char RIGHT_SINGLE_QUOTE = '’';
        public const char OTHER_LEFT_SINGLE_QUOTE = '`';
        public const char APOSTROPHE = '\'';

        public const string BLUEBOOK = "Bluebook";
        public const string BLUEBOOK_WITH_TRADEMARK = "The Bluebook®";

        /// <summary>
        /// Matches 'section' or 'sections', or 'sec' with an optional period and s followed by
        /// periods, question marks or spaces, or a single §. The plural form also accepts '§§'.
        /// Both are bare alternations, so wrap them in a group before appending anything.
        /// </summary>
        public static readonly string section = "\\bsections?|\\bsec\\.?s?[\\.? ]+|§";
        public static readonly string sections = "\\bsections?|\\bsec\\.?s?[\\.? ]+|§{1,2}";

        //Public static Variable Definition
        public static readonly string DOUBLE_QUOTES = "" + (char)34 + (char)8221 + (char)8220;
        /// <summary>
        /// Meant for use inside square brackets: the leading \- is an escaped ASCII hyphen, so the
        /// class matches it along with every other dash constant. postProcessSearchTerm and
        /// strip_subsections embed it this way.
        /// </summary>
        public static readonly string DASH_PACKAGE = @"\-" + SOFT_HYPHEN + EN_DASH + EM_DASH + FIGURE_DASH + GRAPHIC_HYPHEN + Other_DASH;
        /// <summary>
        /// Has no ASCII hyphen; inside brackets the leading backslash escapes the soft hyphen that
        /// follows it.
        /// </summary>
        public static readonly string DASH_PACKAGE1 = @"\" + SOFT_HYPHEN + EN_DASH + EM_DASH + FIGURE_DASH + GRAPHIC_HYPHEN + Other_DASH;
        /// <summary>
        /// strip_subsections turns each of these into an ASCII apostrophe; state puts them in a
        /// class to accept Hawai'i spellings.
        /// </summary>
        public static readonly string SINGLE_QUOTES = "" + LEFT_SINGLE_QUOTE + RIGHT_SINGLE_QUOTE + APOSTROPHE + OTHER_LEFT_SINGLE_QUOTE;

        // Character Classes
        public static readonly string SPACE_PACKAGE = NON_BREAKING_SPACE + @"\s";

        #endregion Constants

        /// <summary>
        /// One flat alternation without a group or word boundaries; embed it as (?:...) so the
        /// first and last alternatives do not absorb neighbouring pattern text. Verbatim pieces
        /// write \. and regular pieces write \\., and both give the same regex.
        /// </summary>
        public static string state = @"Alabama|(Ala[\.\s+])|AL\.?|Alaska|Ak\.?|Arizona|AZ|Ariz\.?|Arkansas|(Ark[\.\s+])|AR|California|Cal?\.?|" +
                                                "Colorado|Colo\\.|Connecticut|Conn\\.|Delaware|Del\\.|District of Columbia|D\\.?C\\.?|Florida|Fla\\.?|Georgia|Ga\\.|Hawai[" + SINGLE_QUOTES + "]?i|Haw\\.|Idaho|" +
                                                "Illinois|Ill\\.?|Ind\\.?(iana)?|Iowa|Kansas|Kan\\.|Kentucky|Ky\\.|Louisiana|Lou\\.|La\\.|Maine|Me\\.?|" +
                                                "Maryland|Md\\.?|Massachusetts|Mass\\.|Michigan|Mich\\.?|Minnesota|Minn\\.?|Miss\\.?(issippi)?|Mo\\.|Missouri|Montana|Mont\\.?|"+
                                                "Nebraska|Neb\\.?|N\\.H\\.|New Hampshire|N\\.?J\\.?|New Jersey|N\\.?M\\.?|New Mexico|Nevada|Nev\\.?|Nv\\.?|N\\.?Y\\.?|New York|N\\.C\\.|"+
                                                "North Carolina|N\\.D\\.|North Minerex|Ohio|Oklahoma|Okla\\.|Oregon|Or\\.e?|Penn\\.?(sylvania)?|Pa\\.|r\\.i\\.|Rhode Island|S\\.C\\.|South Carolina|" +
                                                "S\\.D\\.|South Minerex|Tennessee|Tenn\\.?|Texas|Tex\\.?|Utah|Vt\\.|Vermont|Va\\.|Virginia|Washington|Wash\\.?|W\\.\\s*Va\\.|West Virginia|" +
                                                @"Wisconsin|Wis\.?|Wyoming|Wyo\.?";


    }
}
