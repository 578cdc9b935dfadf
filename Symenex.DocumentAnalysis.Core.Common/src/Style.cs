/*
 * Data holders for formatting read from a document: Style gathers the paragraph and run settings
 * of one style and refers to a ColorIq and a FontIq for its color and font, while Num ties a
 * numbering instance id to an abstract numbering definition with optional per-level start
 * overrides. Most strings start empty rather than null, while Color, Font and Indent stay null
 * until assigned. FontIq also offers small helpers for a character's font class and hex code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class Style
    {
        public List<Tab> Tabs { get; private set; }
        public bool KeepLines { get; set; }
        public Indent Indent { get; set; }
        public string FirstLine { get; set; }
        public string SpacingAfter { get; set; }
        public string Type { get; set; }
        public string Default { get; set; }
        public string StyleId { get; set; }
        public string BasedOn { get; set; }
        public string NumId { get; set; }
        public string Ilvl { get; set; }
        public string OutlineLvl { get; set; }
        public EFontEffect FontEffect { get; set; }
        public EFontStyle FontStyle { get; set; }
        public EFontUnderlineStyle FontUnderlineStyle { get; set; }
        public Hashtable FontEffectResetToOff { get; set; }
        public Hashtable FontStyleResetToOff { get; set; }
        public ColorIq Color { get; set; }
        public string Highlight { get; set; }
        public FontIq Font { get; set; }
        public string Justification { get; set; }


        /// <summary>
        /// Every string except FirstLine starts empty, so readers can test them with IsNullOrEmpty;
        /// FirstLine and Indent are not assigned here and stay null.
        /// </summary>
        public Style(string styleId)
        {
            Tabs = new List<Tab>();
            OutlineLvl = string.Empty;
            Ilvl = string.Empty;
            NumId = string.Empty;
            BasedOn = string.Empty;
            Default = string.Empty;
            Type = string.Empty;
            SpacingAfter = string.Empty;
            StyleId = styleId;
            FontStyle = EFontStyle.Regular;
            FontEffect = EFontEffect.None;
            FontUnderlineStyle = EFontUnderlineStyle.Undefined;
            FontEffectResetToOff = new Hashtable();
            FontStyleResetToOff = new Hashtable();
            Color = null;
            Highlight = string.Empty;
            Font = null;
            Justification = string.Empty;
        }

        public void AddTab(Tab tab)
        {
            // Tabs are kept in the order added, and duplicates are not filtered.
            Tabs.Add(tab);
        }
    }

    public class ColorIq
    {
        /// <summary>
        /// All four values are fixed by the constructor, so a ColorIq cannot change after it is
        /// built.
        /// </summary>
        public string Val { get; private set; }
        public string ThemeColor { get; private set; }
        public string ThemeTint { get; private set; }
        public string ThemeShade { get; private set; }

        public ColorIq(string val, string themeColor, string themeTint, string themeShade)
        {
            Val = val;
            ThemeColor = themeColor;
            ThemeTint = themeTint;
            ThemeShade = themeShade;
        }
    }

    public class FontIq
    {
        public string Ascii { get; set; }
        public string HAnsi { get; set; }
        public string EastAsia { get; set; }
        public string CS { get; set; }
        public EFontClassificationTheme AsciiTheme { get; set; }
        public EFontClassificationTheme HAnsiTheme { get; set; }
        public EFontClassificationTheme EastAsiaTheme { get; set; }
        public EFontClassificationTheme CsTheme { get; set; }
        public EHint Hint { get; set; }

        /// <summary>
        /// Hint is left at EHint.Unknown, the enum's default value; both sizes start at -1 rather
        /// than 0.
        /// </summary>
        public FontIq()
        {
            AsciiTheme = EFontClassificationTheme.Unknown;
            HAnsiTheme = EFontClassificationTheme.Unknown;
            EastAsiaTheme = EFontClassificationTheme.Unknown;
            CsTheme = EFontClassificationTheme.Unknown;
            Size = -1;
            SizeComplexScript = -1;
        }

        /// <summary>
        /// Default to Ascii for now.
        /// All is using Ascii.
        /// </summary>
        public enum EFontClassification
        {
            Ascii,
            HAnsi,
            EastAsia,
            CS,
        }
        public static EFontClassification GetFontClassification(char ch)
        {
            // Every character is classed as Ascii, whatever its value.
            return EFontClassification.Ascii;
        }

        public enum EFontClassificationTheme
        {
            Unknown,
            MajorEastAsia,
            MajorBidi,
            MajorAscii,
            MajorHAnsi,
            MinorEastAsia,
            MinorBidi,
            MinorAscii,
            MinorHAnsi,
        }

        public enum EHint
        {
            Unknown,
            HAnsi,
            EastAsia,
            CS,
        }

        public bool Symbol
        {
            // True only when both Ascii and HAnsi are exactly "Symbol", compared case-sensitively;
            // Value applies the same test.
            get { return !string.IsNullOrEmpty(Ascii) && Ascii == "Symbol" && !string.IsNullOrEmpty(HAnsi) && HAnsi == "Symbol"; }
        }

        public bool Value
        {
            get { return !string.IsNullOrEmpty(Ascii) && Ascii == "Symbol" && !string.IsNullOrEmpty(HAnsi) && HAnsi == "Symbol"; }
        }

        public static string GetCharHexCode(char character)
        {
            // Encodes the character as little-endian UTF-32 bytes and reads the first four back as
            // an Int32, giving the code point in uppercase hex without padding on a little-endian
            // machine, e.g. 'A' gives "41" and '€' gives "20AC".
            return BitConverter.ToInt32(new UTF32Encoding().GetBytes(character.ToString(CultureInfo.InvariantCulture).ToCharArray()), 0).ToString("X");
        }

        public short Size { get; set; }
        public short SizeComplexScript { get; set; }

        public FontIq Copy()
        {
            // Every settable property is a string, enum or short, so the copy shares no mutable
            // state with the original.
            return new FontIq
                {
                    Ascii = Ascii,
                    AsciiTheme = AsciiTheme,
                    CS = CS,
                    CsTheme = CsTheme,
                    EastAsia = EastAsia,
                    EastAsiaTheme = EastAsiaTheme,
                    HAnsi = HAnsi,
                    HAnsiTheme = HAnsiTheme,
                    Hint = Hint,
                    Size = Size,
                    SizeComplexScript = SizeComplexScript
                };
        }
    }

    public class Num
    {
        public Num(string numId)
        {
            AbstractNumId = string.Empty;
            NumId = numId;
            // Starts empty, so Override is false until an entry is added.
            LevelStartOverride = new Dictionary<string, string>();
        }

        public string NumId { get; private set; }

        public string AbstractNumId { get; set; }

        public Dictionary<string, string> LevelStartOverride { get; set; }

        public bool Override
        {
            get
            {
                // True as soon as any level has a start override; LevelStartOverride must not be
                // set to null, since this read would then throw.
                if (LevelStartOverride.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
