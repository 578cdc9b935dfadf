/*
 * Central table of character constants and lookup sets shared by the search engines: named single
 * characters for whitespace, hyphens, quotes, control codes and special symbols, then sets and
 * maps built from them. Char sets serve per-character tests, while string sets built with the
 * invariant culture serve lookups of one-character strings. Two properties, TermDelimiters and
 * MatchedCharacters, are built on first read and cached in private fields. Bullet maps turn
 * font-specific glyphs into a normalized bullet string, and BulletsByFont picks the map by font
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    ///     List of Characters in Unicode format used in our various search engines
    /// </summary>
    public static class Characters
    {
        /// <summary>
        /// Only these five are const, so they alone can serve as switch case labels or attribute
        /// arguments; the static readonly fields below are read at run time.
        /// </summary>
        public const char Tab = '\t';
        public const char LineFeed = '\n';
        public const char CarriageReturn = '\r';
        public const char SoftLineBreak = '\x000B';
        public const char PageBreak = '\x000C';

        public static readonly char CharacterNull = '\0';

        /// <summary>
        /// ParagraphEnd has the same value as CarriageReturn, and LineBrake the same as
        /// SoftLineBreak, so a test against one also matches the other.
        /// </summary>
        public static readonly char ParagraphEnd = '\x000D';
        public static readonly char ParagraphInsideTable = '\x0007';
        /// <summary>
        /// Two characters in order, ParagraphEnd then ParagraphInsideTable; a text must hold both
        /// adjacent to match it as a substring.
        /// </summary>
        public static readonly string TableObjectEnd = "\x000D\x0007";
        public static readonly char LineBrake = '\x000B';
        public static readonly char Coma = ',';
        public static readonly char Euro = Convert.ToChar(8364);
        public static readonly char Cent = Convert.ToChar(162);
        public static readonly char Pund = Convert.ToChar(163);
        public static readonly char Yen = Convert.ToChar(165);
        public static readonly char UsDollar = '$';
        public static readonly char Space = Convert.ToChar(32);
        public static readonly char SpaceM = Convert.ToChar(8195);
        public static readonly char SpaceN = Convert.ToChar(8194);
        public static readonly char Space14M = Convert.ToChar(8197);
        public static readonly char SpaceNonbreaking = Convert.ToChar(160);
        /// <summary>
        /// SpaceH and SpaceNonbreaking share the value 160, so sets that list both keep a single
        /// entry for it.
        /// </summary>
        public static readonly char SpaceH = Convert.ToChar(160);
        public static readonly char Hyphen = '-'; // Hyphen-Minus
        public static readonly char HyphenH = Convert.ToChar(30); // Required hyphen (don't change into non breaking hyphen)
        public static readonly char HyphenHh = Convert.ToChar(8209);
        public static readonly char HyphenSoft = Convert.ToChar(31); // Optional hyphen, will appear when needed but only if needed
        public static readonly char HyphenNonBreaking = Convert.ToChar(8208);
        public static readonly char HyphenM = Convert.ToChar(8722); // Hyphen-Minus or Minus Sign
        public static readonly char HyphenN = Convert.ToChar(8212); // Em Dash
        public static readonly char HyphenEn = Convert.ToChar(8211); // En Dash
        public static readonly char Quote = '\x0027'; // Apostrophe
        public static readonly char QuoteH = '\u2019';
        public static readonly char QuoteQOpen = Convert.ToChar(8216);
        public static readonly char QuoteQClose = Convert.ToChar(8217);
        /// <summary>
        /// QuoteDblOpen and QuoteDblClose are the same straight double quote, so it belongs to both
        /// the open and the close delimiter sets below.
        /// </summary>
        public static readonly char QuoteDblOpen = '\x0022';
        public static readonly char QuoteDblClose = '\x0022';
        public static readonly char QuoteCurlyOpen = '\u201C';
        public static readonly char QuoteCurlyClose = '\u201D';
        public static readonly char QuoteDblQOpen = Convert.ToChar(8220);
        public static readonly char QuoteDblQClose = Convert.ToChar(8221);
        public static readonly char FieldCodeStart = Convert.ToChar(19);
        public static readonly char FieldCodeEnd = Convert.ToChar(21);
        /// <summary>
        /// SectionBrake has the same value as PageBreak, so a character test cannot tell them
        /// apart.
        /// </summary>
        public static readonly char SectionBrake = Convert.ToChar(12);
        public static readonly char OpenParenthesis = '(';
        public static readonly char CloseParenthesis = ')';
        public static readonly char OpenBracket = '[';
        public static readonly char CloseBracket = ']';

        //*** Special Invisible Chars Inside Strings ***
        public static readonly char Footnote = Convert.ToChar(2);
        /// <summary>
        /// Nak, FieldCodeEnd and ListNum all hold the value 21.
        /// </summary>
        public static readonly char Nak = Convert.ToChar(21);
        public static readonly char LeftToRightMark = Convert.ToChar(8206);
        public static readonly char NoWidthOptionalBreak = Convert.ToChar(8204);
        public static readonly char NoWidthNonBreak = Convert.ToChar(8205);
        public static readonly char RSpecial = Convert.ToChar(174);
        public static readonly char RSymbol1 = Convert.ToChar(61650);
        public static readonly char RSymbol2 = Convert.ToChar(61666);
        public static readonly char CSpecial = Convert.ToChar(169);
        public static readonly char CSymbol1 = Convert.ToChar(61651);
        public static readonly char CSymbol2 = Convert.ToChar(61667);
        public static readonly char TmSpecial = Convert.ToChar(8482);
        public static readonly char TmSymbol1 = Convert.ToChar(61652);
        public static readonly char TmSymbol2 = Convert.ToChar(61668);
        public static readonly char SmSpecial = Convert.ToChar(8480);
        public static readonly char SectionChar = Convert.ToChar(167);
        public static readonly char ParagraphSign = Convert.ToChar(182);
        public static readonly char ChevronOpen = Convert.ToChar(171);
        public static readonly char ChevronClose = Convert.ToChar(187);
        public static readonly char Dot = '.';
        public static readonly char Colon = ':';
        public static readonly char SemiColon = ';';
        public static readonly char ListNum = '\x0015';

        /// <summary>
        /// Lookups here need one-character strings, not chars; the set holds the comma, the dot and
        /// the eight hyphen characters.
        /// </summary>
        public static HashSet<string> PunctuationToSkeep = new HashSet<string>
        {
            Coma.ToString(CultureInfo.InvariantCulture),
            Dot.ToString(CultureInfo.InvariantCulture),
            Hyphen.ToString(CultureInfo.InvariantCulture),
            HyphenH.ToString(CultureInfo.InvariantCulture),
            HyphenHh.ToString(CultureInfo.InvariantCulture),
            HyphenSoft.ToString(CultureInfo.InvariantCulture),
            HyphenNonBreaking.ToString(CultureInfo.InvariantCulture),
            HyphenM.ToString(CultureInfo.InvariantCulture),
            HyphenN.ToString(CultureInfo.InvariantCulture),
            HyphenEn.ToString(CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// String sets of the quote and bracket characters that can surround a term; opening and
        /// closing double quotes have separate sets.
        /// </summary>
        public static HashSet<string> TermDelimitersSingleQuote = new HashSet<string>
        {
            Quote.ToString(CultureInfo.InvariantCulture),
            QuoteH.ToString(CultureInfo.InvariantCulture),
            QuoteQClose.ToString(CultureInfo.InvariantCulture),
            QuoteQOpen.ToString(CultureInfo.InvariantCulture)
        };

        public static HashSet<string> TermDelimitersDoubleQuoteOpen = new HashSet<string>
        {
            QuoteDblOpen.ToString(CultureInfo.InvariantCulture),
            QuoteDblQOpen.ToString(CultureInfo.InvariantCulture)
        };

        public static HashSet<string> TermDelimitersDoubleQuoteClose = new HashSet<string>
        {
            QuoteDblClose.ToString(CultureInfo.InvariantCulture),
            QuoteDblQClose.ToString(CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// Includes the curly braces, which have no named constant above, and the two chevrons.
        /// </summary>
        public static HashSet<string> TermDelimitersBrackets = new HashSet<string>
        {
            "(",
            ")",
            "[",
            "]",
            "{",
            "}",
            ChevronOpen.ToString(CultureInfo.InvariantCulture),
            ChevronClose.ToString(CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// Built on first read as the union of the single-quote, bracket and both double-quote
        /// sets, then cached; later changes to those four sets do not reach the cached copy, and
        /// changes made through this property persist for every caller.
        /// </summary>
        public static HashSet<string> TermDelimiters
        {
            get
            {
                if (_termDelimiters != null) return _termDelimiters;

                _termDelimiters = new HashSet<string>();
                _termDelimiters.UnionWith(TermDelimitersSingleQuote);
                _termDelimiters.UnionWith(TermDelimitersBrackets);
                _termDelimiters.UnionWith(TermDelimitersDoubleQuoteClose);
                _termDelimiters.UnionWith(TermDelimitersDoubleQuoteOpen);
                return _termDelimiters;
            }
        }

        private static HashSet<string> _termDelimiters;

        /// <summary>
        /// String form of the same eight hyphens as HashsetHyphens; HyphensAndComa below adds the
        /// comma.
        /// </summary>
        public static HashSet<string> Hyphens = new HashSet<string>
        {
            Hyphen.ToString(),
            HyphenH.ToString(),
            HyphenHh.ToString(),
            HyphenSoft.ToString(),
            HyphenNonBreaking.ToString(),
            HyphenM.ToString(),
            HyphenN.ToString(),
            HyphenEn.ToString()
        };

        public static HashSet<string> HyphensAndComa = new HashSet<string>
        {
            Hyphen.ToString(),
            HyphenH.ToString(),
            HyphenHh.ToString(),
            HyphenSoft.ToString(),
            HyphenNonBreaking.ToString(),
            HyphenM.ToString(),
            HyphenN.ToString(),
            HyphenEn.ToString(),
            Coma.ToString()
        };

        /// <summary>
        /// Char and string forms of the same nine R, C and Tm characters, so either a char or a
        /// one-character string can be tested.
        /// </summary>
        public static HashSet<char> TrademarkCopyRightEtcCharacters = new HashSet<char>
        {
            RSpecial,
            RSymbol1,
            RSymbol2,
            CSpecial,
            CSymbol1,
            CSymbol2,
            TmSpecial,
            TmSymbol1,
            TmSymbol2
        };

        public static HashSet<string> TrademarkCopyRightEtcStrings = new HashSet<string>
        {
            RSpecial.ToString(CultureInfo.InvariantCulture),
            RSymbol1.ToString(CultureInfo.InvariantCulture),
            RSymbol2.ToString(CultureInfo.InvariantCulture),
            CSpecial.ToString(CultureInfo.InvariantCulture),
            CSymbol1.ToString(CultureInfo.InvariantCulture),
            CSymbol2.ToString(CultureInfo.InvariantCulture),
            TmSpecial.ToString(CultureInfo.InvariantCulture),
            TmSymbol1.ToString(CultureInfo.InvariantCulture),
            TmSymbol2.ToString(CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// Maps bullet-like characters to the plain bullet string; the first entry maps the bullet
        /// to itself, so normalizing an already plain bullet leaves it unchanged. Dictionary
        /// initializers call Add, so a repeated key would throw when the class is first used.
        /// </summary>
        public static readonly Dictionary<string, string> Bullets = new Dictionary<string, string>
        {
            {"•", "•"},
            {"●", "•"}, // filled circle
            {"･", "•"}, // HALFWIDTH_KATAKANA_MIDDLE_DOT,  circle
            {"᛫", "•"}, // Runic Single Punctuation
            {"·", "•"}
        };

        /// <summary>
        /// Per-font maps from a glyph as stored in that font to a normalized string, mostly the
        /// plain bullet; these inner dictionaries use the default case-sensitive comparer.
        /// </summary>
        public static readonly Dictionary<string, string> SymbolBullets = new Dictionary<string, string>
        {
            {"·", "•"},
            {"\xF0B7", "•"},
            {"\xF0A8", "\xF074"}
        };

        /// <summary>
        /// Keys include both plain letters such as "l" and code points from the private-use range;
        /// several map to "\xF074" instead of the bullet.
        /// </summary>
        public static readonly Dictionary<string, string> WingdingsBullets = new Dictionary<string, string>
        {
            {"l", "•"},
            {"n", "•"},
            {"\x009E", "•"},
            {"\x009F", "•"},
            {"\x00A0", "•"},
            {"\xF06C", "•"},
            {"\xF06E", "•"},
            {"\xF09E", "•"},
            {"\xF09F", "•"},
            {"\xF0A0", "•"},
            {"\xF073", "\xF074"},
            {"\xF074", "\xF074"},
            {"\xF075", "\xF074"},
            {"\xF077", "\xF074"}
        };

        /// <summary>
        /// Each low key also appears offset by F000 into the private-use range, and all map to the
        /// plain bullet.
        /// </summary>
        public static readonly Dictionary<string, string> Wingdings2Bullets = new Dictionary<string, string>
        {
            {"\x0095", "•"},
            {"\x0096", "•"},
            {"\x0097", "•"},
            {"\x0098", "•"},
            {"\x0099", "•"},
            {"\xF095", "•"},
            {"\xF096", "•"},
            {"\xF097", "•"},
            {"\xF098", "•"},
            {"\xF099", "•"}
        };

        public static readonly Dictionary<string, string> WebdingsBullets = new Dictionary<string, string>
        {
            {"=", "•"},
            {"n", "•"},
            {"\xF03D", "•"},
            {"\xF06E", "•"}
        };

        public static readonly Dictionary<string, string> MarlettBullets = new Dictionary<string, string>
        {
            {"h", "•"},
            {"i", "•"},
            {"n", "•"},
            {"\xF068", "•"},
            {"\xF069", "•"},
            {"\xF06E", "•"}
        };

        /// <summary>
        /// Chooses a glyph map by font name, ignoring case: "WINGDINGS" finds WingdingsBullets,
        /// where "l" maps to the bullet but "L" finds nothing, since only the font lookup ignores
        /// case. Both spellings of Wingdings 2 point to the same map instance.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, string>> BulletsByFont = new Dictionary
            <string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            {"Symbol", SymbolBullets},
            {"Wingdings", WingdingsBullets},
            {"Wingdings2", Wingdings2Bullets},
            {"Wingdings 2", Wingdings2Bullets},
            {"Webdings", WebdingsBullets},
            {"Marlett", MarlettBullets}
        };

        /// <summary>
        /// Characters that split keywords: the six spaces, the eight hyphens and LineBrake; fifteen
        /// are listed, but the set holds fourteen because SpaceH and SpaceNonbreaking are equal.
        /// </summary>
        public static readonly HashSet<char> HashsetKeywordSeparators = new HashSet<char>
        {
            Space,
            SpaceM,
            SpaceN,
            Space14M,
            SpaceNonbreaking,
            SpaceH,
            Hyphen,
            HyphenH,
            HyphenHh,
            HyphenSoft,
            HyphenNonBreaking,
            HyphenM,
            HyphenN,
            HyphenEn,
            LineBrake
        };

        /// <summary>
        /// Six names but five distinct characters, for the same reason.
        /// </summary>
        public static readonly HashSet<char> HashsetSpaces = new HashSet<char>
        {
            Space,
            SpaceM,
            SpaceN,
            Space14M,
            SpaceNonbreaking,
            SpaceH
        };

        public static HashSet<char> HashsetHyphens = new HashSet<char>
        {
            Hyphen,
            HyphenH,
            HyphenHh,
            HyphenSoft,
            HyphenNonBreaking,
            HyphenM,
            HyphenN,
            HyphenEn
        };

        /// <summary>
        /// QuoteH and QuoteQClose share a value, so Contains(QuoteH) is true even though QuoteH is
        /// not listed.
        /// </summary>
        public static HashSet<char> HashsetSingleQuotes = new HashSet<char>
        {
            Quote,
            Quote,
            QuoteQOpen,
            QuoteQClose
        };

        /// <summary>
        /// Built on first read and cached; maps a quote character to other quote characters it can
        /// be matched with, for example Quote to QuoteH, QuoteQOpen and QuoteQClose. Every caller
        /// shares the cached dictionary and its lists, so changes through this property persist.
        /// </summary>
        public static Dictionary<char, List<char>> MatchedCharacters
        {
            get
            {
                if (_matchedCharacters == null)
                {
                    _matchedCharacters = new Dictionary<char, List<char>>();
                    _matchedCharacters[Quote] = new List<char> { QuoteH, QuoteQOpen, QuoteQClose };
                    _matchedCharacters[QuoteH] = new List<char> { Quote, QuoteQOpen, QuoteQClose };
                    _matchedCharacters[QuoteQOpen] = new List<char> { QuoteH, Quote };
                    _matchedCharacters[QuoteQClose] = new List<char> { QuoteH, Quote };
                    _matchedCharacters[QuoteDblOpen] = new List<char> { QuoteDblQOpen };
                    _matchedCharacters[QuoteDblClose] = new List<char> { QuoteDblQClose };
                    _matchedCharacters[QuoteDblQOpen] = new List<char> { QuoteDblOpen };
                    _matchedCharacters[QuoteDblQClose] = new List<char> { QuoteDblClose };
                }
                return _matchedCharacters;
            }
        }

        private static Dictionary<char, List<char>> _matchedCharacters;
    }
}
