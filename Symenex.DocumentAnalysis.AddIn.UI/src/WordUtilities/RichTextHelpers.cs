/*
 * Font name constants and lookups for rich text: they sort font names into symbol ("special
 * character") fonts and ordinary ones, and create the default and non-breaking-symbol FontFamily
 * objects. IsSpecCharFont first asks FontGatherer for the system's fonts and caches the list in a
 * static field only when loading succeeds. When loading fails it answers from a fixed list, and it
 * tries loading again on the next call. Times New Roman is the font used for non-breaking symbols.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    /// <summary>
    /// Contains constant helper methods and variables that help
    /// with rich text handling
    /// </summary>
    public static class RichTextHelpers
    {
        internal static class Constants
        {
            /// <summary>
            /// Contains the space character - ' '
            /// </summary>
            public const char Space = ' ';

            /// <summary>
            /// Contains the non-breaking space character - '&#160;'
            /// </summary>
            public const string NonBreakingSpace = "\u00A0";

            /// <summary>
            /// Contains the non-breaking hyphen character - '&#8209;'
            /// </summary>
            public const string NonBreakingHyphen = "\u2011";

            /// <summary>
            /// Contains the mapping between the symbols that occupy the same space as font spaces
            /// </summary>
            public static readonly Dictionary<char, char> NonBreakingSymbols = new Dictionary<char, char>
            {
                { Convert.ToChar(NonBreakingSpace), Convert.ToChar(176) },
                { Convert.ToChar(NonBreakingHyphen), Convert.ToChar(8209) }
            };

            /// <summary>
            /// Font family names; the symbol-font names here match the fixed fallback list below.
            /// </summary>
            public static class FontFamily
            {
                public const string Calibri = "Calibri";
                public const string TimesNewRoman = "Times New Roman";
                public const string Symbol = "Symbol";
                public const string Webdings = "Webdings";
                public const string Wingdings = "Wingdings";
                public const string Wingdings2 = "Wingdings 2";
                public const string Wingdings3 = "Wingdings 3";
                public const string Marlett = "Marlett";
                public const string MtExtra = "MT Extra";
                public const string MsOutlook = "MS Outlook";
                public const string BookshelfSymbol7 = "Bookshelf Symbol 7";
                public const string MsReferenceSpeciality = "MS Reference Specialty";
            }

        }

        /// <summary>
        /// Null until a FontGatherer load succeeds; it is static, so one list serves every call.
        /// </summary>
        private static List<string> _specFontsFromSystem;

        /// <summary>
        /// Used only while loading the system's symbol fonts fails.
        /// </summary>
        private static readonly List<string> SpecCharFonts = new List<string>
        {
            "Symbol",
            "Webdings",
            "Wingdings",
            "Wingdings 2",
            "Wingdings 3",
            "Marlett",
            "MT Extra",
            "MS Outlook",
            "Bookshelf Symbol 7",
            "MS Reference Specialty"
        };

        /// <summary>
        /// Times New Roman comes in through NonBreakingSymbolsFont. Its getter returns a constant,
        /// so the value is ready during static field initialization.
        /// </summary>
        private static readonly List<string> NonSpecCharFonts = new List<string> { "Calibri", NonBreakingSymbolsFont };

        internal static string NonBreakingSymbolsFont
        {
            get { return Constants.FontFamily.TimesNewRoman; }
        }

        /// <summary>
        /// Once the cache is set, it alone decides the answer, and the fallback list is no longer
        /// consulted.
        /// </summary>
        internal static bool IsSpecCharFont(string font)
        {
            if (_specFontsFromSystem != null)
            {
                return _specFontsFromSystem.Contains(font);
            }

            List<string> specFonts = new List<string>();
            FontGatherer gatherer = new FontGatherer();

            // TryLoadFonts fills specFonts; the list is cached only when it reports success.
            if (gatherer.TryLoadFonts(specFonts))
            {
                _specFontsFromSystem = specFonts;
                return _specFontsFromSystem.Contains(font);
            }

            //Return with a hardcoded list if retrieving fonts from the system fails
            return SpecCharFonts.Contains(font);
        }

        /// <summary>
        /// Exact, case-sensitive match: "Calibri" and "Times New Roman" return true, but "calibri"
        /// returns false.
        /// </summary>
        internal static bool IsNonSpecCharFont(string font)
        {
            return NonSpecCharFonts.Contains(font);
        }

        /// <summary>
        /// A new FontFamily is created on each call.
        /// </summary>
        internal static FontFamily GetDefaultFontFamily()
        {
            return new FontFamily(Constants.FontFamily.Calibri);
        }

        internal static FontFamily GetNonBreakingSymbolsFontFamily()
        {
            return new FontFamily(NonBreakingSymbolsFont);
        }
    }
}
