/*
 * Parses the styles and numbering parts of a WordprocessingML document with forward-only XmlReader
 * loops, filling a NumberingFactory with Style objects, AbstractNum definitions made of Lvl
 * levels, and Num instances that point at those definitions. Each loop reads until the end tag
 * named after the element it entered. Nested loops signal that they are done through a boolBreak
 * flag, which they clear before handing control back, so a nested loop returns with the reader on
 * the end tag of the element it handled. Font attributes from rFonts go through GetFont and its
 * per-script helpers, and on/off and underline properties go through the UpdateFont helpers. A
 * separate helper splits a package XML string into part texts by pkg:name, and two predicates
 * decide whether an element is skipped while track-changes or content-control state says to ignore
 * content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.XmlParser
{
    public partial class XmlParserData : IDisposable
    {
        // 17.7.4.17
        private static void ProcessStyles(XmlReader xmlReader, NumberingFactory numberingData)
        {
            // An empty styles element has no children and no end tag, so returning here keeps the
            // loop below from reading past it into whatever follows in the stream.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            // 17.7.5.2
            while (xmlReader.Read())
            {
                // Only the w:styles case sets this flag; when it is true the outer loop stops
                // right after the switch.
                var boolBreak = false;

                // Switching on Name alone matches both start and end tags, so the cases check
                // NodeType or IsEmptyElement wherever the difference matters.
                switch (xmlReader.Name)
                {
                    // 17.7.5.7
                    case "w:styles":
                        // The end tag of w:styles, or an empty one, ends the whole styles pass;
                        // its start tag only falls through so reading continues.
                        if (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)
                        {
                            boolBreak = true;
                        }

                        break;

                    // 17.7.5.24
                    case "w:style":
                    case "w:docDefaults":
                        // An empty w:style has no properties and no end tag the inner loop could
                        // stop at, so it is skipped and never added.
                        if (xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        // docDefaults carries no w:styleId, so GetAttribute gives null here, and
                        // the style is stored under the fixed key w:docDefault when it is added.
                        var readerstyle = new Style(xmlReader.GetAttribute("w:styleId"))
                                          {
                                              Default = xmlReader.GetAttribute("w:default"),
                                              Type = xmlReader.GetAttribute("w:type")
                                          };

                        // The outer loop has already consumed the start tag, so the next w:style
                        // or w:docDefaults node the inner loop meets is the closing tag of the
                        // current element; this flag marks that the style was stored there and the
                        // inner loop must stop.
                        var boolStyleAdded = false;
                        while (xmlReader.Read())
                        {
                            // Only the listed property elements do anything; containers such as
                            // rPr and pPr and any unlisted element are read past without effect,
                            // so their children are matched here directly, whatever their nesting.
                            switch (xmlReader.Name)
                            {
                                // 17.3.2.43 rPr -> 17.3.1.26 pPr
                                case "w:style":
                                // Reached on the closing tag. Storing the style only now means all
                                // its properties are set before AddStyle, and later styles can
                                // find it through BasedOn when the w:sz case resolves a font.
                                case "w:docDefaults":
                                    if (string.IsNullOrEmpty(readerstyle.StyleId))
                                    {
                                        readerstyle.StyleId = "w:docDefault";
                                    }

                                    numberingData.AddStyle(readerstyle);
                                    boolStyleAdded = true;
                                    break;

                                // CT_OnOff 17.17.4.14
                                case "w:strike":
                                    // Passing "0" makes an explicit w:val of "0" record the effect
                                    // as reset to off while the flag is still ORed in; any other
                                    // value, or none, only turns the flag on.
                                    UpdateFontEffect(xmlReader, readerstyle, EFontEffect.Strikethrough, "0");
                                    break;

                                // CT_OnOff 17.17.4.16
                                case "w:dstrike":
                                    UpdateFontEffect(xmlReader, readerstyle, EFontEffect.DoubleStrikethrough, "0");
                                    break;

                                // 17.17.10.5
                                case "w:vertAlign":
                                    // The value is compared ignoring case; anything other than
                                    // superscript, subscript or baseline changes nothing.
                                    var valueOfElement = xmlReader.GetAttribute("w:val");
                                    if (string.Compare(valueOfElement, ValueSuperscript, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        readerstyle.FontEffect |= EFontEffect.Superscript;
                                        break;
                                    }

                                    if (string.Compare(valueOfElement, ValueSubscript, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        readerstyle.FontEffect |= EFontEffect.Subscript;
                                        break;
                                    }

                                    if (string.Compare(valueOfElement, ValueBaseline, StringComparison.OrdinalIgnoreCase) != 0)
                                    {
                                        break;
                                    }

                                    // Baseline does not clear the bits here; it records both
                                    // effects in FontEffectResetToOff with false, the same form an
                                    // explicit off takes for the other effects.
                                    readerstyle.FontEffectResetToOff.Add(EFontEffect.Superscript, false);
                                    readerstyle.FontEffectResetToOff.Add(EFontEffect.Subscript, false);
                                    break;

                                // 17.17.4.5
                                case "w:smallCaps":
                                    UpdateFontEffect(xmlReader, readerstyle, EFontEffect.SmallCaps, "0");
                                    break;

                                // 17.17.4.3
                                case "w:caps":
                                    UpdateFontEffect(xmlReader, readerstyle, EFontEffect.AllCaps, "0");
                                    break;

                                // 17.2.3.42
                                case "w:vanish":
                                    UpdateFontEffect(xmlReader, readerstyle, EFontEffect.Hidden, "0");
                                    break;

                                // 17.17.2.1
                                case "w:i":
                                    // Bold and italic go through UpdateFontStyle, which records an
                                    // off state with AddFontStyleOff instead of
                                    // FontEffectResetToOff.
                                    UpdateFontStyle(xmlReader, readerstyle, EFontStyle.Italic, "0");
                                    break;

                                // 17.17.2.2
                                case "w:b":
                                    UpdateFontStyle(xmlReader, readerstyle, EFontStyle.Bold, "0");
                                    break;

                                // 17.17.4.6 - 17.17.4.13
                                case "w:u":
                                    // Underline has no on/off form here: w:val is parsed into an
                                    // underline style, and an absent w:val leaves the current one
                                    // unchanged.
                                    UpdateFontUnderlineStyle(xmlReader, readerstyle);
                                    break;

                                // CT_String 17.4.10
                                case "w:basedOn":
                                    var value = xmlReader.GetAttribute("w:val");

                                    // Only the id is stored; the w:sz case follows this link
                                    // through styles that have already been added.
                                    readerstyle.BasedOn = value;
                                    break;

                                // CT_DecimalNumber 17.9.16
                                case "w:numId":
                                    // NumId, Ilvl and OutlineLvl are kept as raw w:val strings,
                                    // null when the attribute is absent; nothing here checks that
                                    // the referenced numbering exists.
                                    readerstyle.NumId = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_DecimalNumber 17.3.1.19
                                case "w:ilvl":
                                    readerstyle.Ilvl = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_DecimalNumber 17.3.1.20
                                case "w:outlineLvl":
                                    readerstyle.OutlineLvl = xmlReader.GetAttribute("w:val");
                                    break;

                                // 17.3.1.37 - may occur repeatedly in pPr (§2.13.2.15)
                                case "w:tab":
                                    // Each w:tab adds another entry, so a style can collect
                                    // several tab stops; all three attributes stay raw strings and
                                    // may be null.
                                    readerstyle.AddTab(new Tab
                                                       {
                                                           Adjustment = xmlReader.GetAttribute("w:val"),
                                                           Leader = xmlReader.GetAttribute("w:leader"),
                                                           Pos = xmlReader.GetAttribute("w:pos")
                                                       });
                                    break;

                                // CT_Spacing - Spacing Between Paragraphs 17.3.1.33
                                case "w:spacing":
                                    // Only the after-spacing is kept; the other attributes of
                                    // w:spacing are not read.
                                    readerstyle.SpacingAfter = xmlReader.GetAttribute("w:after");
                                    break;

                                // 17.3.1.12
                                case "w:ind":
                                    // A missing attribute counts as 0 through the ?? fallback,
                                    // while a present but non-numeric value makes Convert.ToInt32
                                    // throw a FormatException.
                                    var indentLeft = Convert.ToInt32(xmlReader.GetAttribute("w:left") ?? "0");
                                    var indentRight = Convert.ToInt32(xmlReader.GetAttribute("w:right") ?? "0");
                                    var indentHanging = Convert.ToInt32(xmlReader.GetAttribute("w:hanging") ?? "0");
                                    var indentFirstLine = Convert.ToInt32(xmlReader.GetAttribute("w:firstLine") ?? "0");
                                    // When every value is zero or absent, Indent keeps its earlier
                                    // value. For example, left 720 with hanging 360 gives new
                                    // Indent(720, 0, 360, 0), because the constructor takes left,
                                    // firstLine, hanging, right in that order.
                                    if (indentLeft + indentRight + indentHanging + indentFirstLine == 0)
                                    {
                                        break;
                                    }

                                    readerstyle.Indent = new Indent(indentLeft, indentFirstLine, indentHanging, indentRight);
                                    break;

                                // 17.3.1.15
                                case "w:keepLines":
                                    // Presence alone sets KeepLines to true; the element's w:val
                                    // is not read.
                                    readerstyle.KeepLines = true;
                                    break;

                                // 17.3.2.26
                                case "w:rFonts":
                                    // This replaces the whole FontIq, including any size already
                                    // on it, so w:sz depends on rFonts being read first when both
                                    // are present. GetFont always returns an object, so Font is
                                    // set even when rFonts has no usable attribute.
                                    readerstyle.Font = GetFont(xmlReader);
                                    break;

                                // 17.3.2.6
                                case "w:color":
                                    // The literal color and the theme color, tint and shade are
                                    // kept together as strings, and any of them may be null.
                                    readerstyle.Color = new ColorIq(
                                                            xmlReader.GetAttribute("w:val"),
                                                            xmlReader.GetAttribute("w:themeColor"),
                                                            xmlReader.GetAttribute("w:themeTint"),
                                                            xmlReader.GetAttribute("w:themeShade"));
                                    break;

                                // 17.3.2.38
                                case "w:sz":
                                    // FontSize (Size in Half-Points) - When not specified, runs are rendered using a size of 20
                                    short fontSize;
                                    // A missing or unparsable w:val leaves fontSize at 0. The
                                    // value is in half-points, so 24 means 12 points.
                                    short.TryParse(xmlReader.GetAttribute("w:val"), out fontSize);
                                    if (readerstyle == null)
                                    {
                                        break;
                                    }

                                    // A style that already has its own font from rFonts just takes
                                    // the size.
                                    if (readerstyle.Font != null)
                                    {
                                        readerstyle.Font.Size = fontSize;
                                        break;
                                    }

                                    // A style without a font walks its BasedOn chain, starting
                                    // with itself. It takes the result of Copy() on the first font
                                    // found and sets the size on that result, not on the base
                                    // style's font. Only styles already added to numberingData can
                                    // be reached, and if no font turns up the size is dropped.
                                    var baseStyle = readerstyle;
                                    while (true)
                                    {
                                        // A style marked w:default "1" ends the walk: it takes the
                                        // w:docDefault font if that entry has one, and otherwise
                                        // no font is set. Example: Heading1 based on Normal, where
                                        // Normal has w:default "1" and no font, with sz 32 gets a
                                        // copy of the docDefault font with Size 32.
                                        if (baseStyle.Default == "1")
                                        {
                                            if (numberingData.Styles.ContainsKey("w:docDefault") && numberingData.Styles["w:docDefault"].Font != null)
                                            {
                                                readerstyle.Font = numberingData.Styles["w:docDefault"].Font.Copy();
                                                readerstyle.Font.Size = fontSize;
                                            }

                                            break;
                                        }

                                        // The walk stops when a style has no BasedOn or when its
                                        // base has not been added yet.
                                        if (string.IsNullOrEmpty(baseStyle.BasedOn) || !numberingData.Styles.ContainsKey(baseStyle.BasedOn))
                                        {
                                            break;
                                        }

                                        // Moves one step up the chain; a base that has a font ends
                                        // the walk with a copy of it, sized from this element.
                                        baseStyle = numberingData.Styles[baseStyle.BasedOn];
                                        if (baseStyle.Font != null)
                                        {
                                            readerstyle.Font = baseStyle.Font.Copy();
                                            readerstyle.Font.Size = fontSize;
                                            break;
                                        }
                                    }

                                    break;

                                // The complex-script size is kept only when the style already has
                                // a font, from rFonts or from the w:sz case; a missing or
                                // unparsable value gives 0.
                                case "w:szCs":
                                    if (readerstyle != null && readerstyle.Font != null)
                                    {
                                        // FontSizeComplexScript (Complex Script Font Size in Half- Points) - When not specified, runs are rendered using a size of 20
                                        short fontSizeCs;
                                        short.TryParse(xmlReader.GetAttribute("w:val"), out fontSizeCs);
                                        readerstyle.Font.SizeComplexScript = fontSizeCs;
                                    }

                                    break;

                                case "w:highlight":
                                    // The value stored is ColorsHelper's conversion of the
                                    // highlight name, not the raw w:val.
                                    readerstyle.Highlight = ColorsHelper.ConvertST_HighlightColorToSimilarWdColorIndex(xmlReader.GetAttribute("w:val"));
                                    break;

                                case "w:jc":
                                    // Justification stays as the raw w:val string.
                                    readerstyle.Justification = xmlReader.GetAttribute("w:val");
                                    break;
                            }

                            // Only the closing tag sets boolStyleAdded, so property elements never
                            // end the inner loop.
                            if (boolStyleAdded)
                            {
                                break;
                            }
                        }

                        // Leaves the outer switch; the outer loop then moves on to the next style
                        // or the end of w:styles.
                        break;
                }

                if (boolBreak)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a FontIq from a w:rFonts element by passing a single value through one helper per
        /// script slot (ASCII, high ANSI, East Asian, complex script) and then the hint helper.
        /// Each slot helper creates the FontIq only when it has something to store, so the value
        /// can still be null after all four; the hint helper always supplies one, so GetFont never
        /// returns null.
        /// </summary>
        private static FontIq GetFont(XmlReader xmlReader)
        {
            // 17.3.2.26
            // CT_Font ->
            //   Ascii Font - Ascii Font Mapping - (Information Classification) Informative (§17.17.3.1)
            //   HighAnsi Font - High ANSI Font Mapping - (Information Classification) Informative (§17.17.3.1)
            //   EastAsian Font - East Asian Font Mapping - (Information Classification) Informative (§17.17.3.1)
            //   ComplexScript Font - Complex Script Font Mapping - (Information Classification) Informative (§17.17.3.1)
            //   Hint - Hint (additional information to resolve script determination) (§17.17.2.5)

            // 17.18.90 ST_Theme
            //  STRING simple type (§2.7.4.9) that specifies a specific theme to use in the current context. The following is the list of supported themes.
            //    Simple Type Value         Description
            //    "majorEastAsia"           Specifies that the current east asian font should be from the major (header or heading) theme font portion
            //    "majorHAnsi"              Specifies that the current ANSI font should be from the major (header or heading) theme font portion
            //    "majorBidi"               Specifies that the current complex script font should be from the major (header or heading) theme font portion
            //    "majorAscii"              Specifies that the current ASCII font should be from the major (header or heading) theme font portion
            //    "minorEastAsia"           Specifies that the current east asian font should be from the minor (body) theme font portion
            //    "minorHAnsi"              Specifies that the current ANSI font should be from the minor (body) theme font portion
            //    "minorAscii"              Specifies that the current ASCII font should be from the minor (body) theme font portion
            //    "minorBidi"               Specifies that the current complex script font should be from the minor (body) theme font portion

            // 17.18.82 ST_Hint
            //  Specifies which set of code points the ascii and high ansi characters (Unicode) should be associated with, to ensure that the correct xml value is chosen when a code point is used
            //  to reference more than one font in one of the document locales.
            //  0x0000 - 0x007F (Basic Latin)
            //  0x0080 - 0x00FF (Latin-1 Supplement)
            //  0x0100 - 0x017F (Latin Extended-A)
            //  0x0180 - 0x024F (Latin Extended-B)
            //  0x0250 - 0x02AF (IPA Extensions)
            //  0x02B0 - 0x02FF (Spacing Modifier Letters)
            //  0x0300 - 0x036F (Combining Diacritical Marks)
            //  0x0370 - 0x03FF (Greek and Coptic)
            //  0x0400 - 0x04FF (Cyrillic)
            //  0x0530 - 0x058F (Armenian)
            //  0x05D0 - 0x05FF (Hebrew)
            //  0x0600 - 0x06FF (Arabic)
            //  0x0750 - 0x077F (Arabic Supplement)
            //  0x0E00 - 0x0E7F (Thai)
            //  0x1E00 - 0x1EFF (Latin Extended Additional)
            //  0x1F00 - 0x1FFF (Greek Extended)
            //  0x2000 - 0x206F (General Punctuation)
            //  0x2070 - 0x209F (Superscripts and Subscripts)
            //  0x20A0 - 0x20CF (Currency Symbols)
            //  0x20D0 - 0x20FF (Combining Diacritical Marks for Symbols)
            //  0x2100 - 0x214F (Letterlike Symbols)
            //  0x2150 - 0x218F (Number Forms)
            //  0x2190 - 0x21FF (Arrows)
            //  0x2200 - 0x22FF (MathematicalOperators)
            //  0x2300 - 0x23FF (Miscellaneous Technical)
            //  0x2460 - 0x24FF (Enclosed Alphanumerics)
            //  0x2500 - 0x257F (Box Drawing)
            //  0x25A0 - 0x25FF (Geometric Shapes)
            //  0x2600 - 0x26FF (Miscellaneous Symbols)
            //  0x2700 - 0x27BF (Dingbats)
            //  0x3000 - 0x30FF (CJK Symbols and Punctuation, Hiragana, Katakana)
            //  0x3100 - 0x31BF (Bopomofo, Hangul Compatibility Jamo, CJK Miscellaneous)
            //  0xF900 - 0xFAFF (CJK Compatibility Ideographs)
            //  0xFB00 - 0xFB4F (Alphabetic Presentation Forms)
            //  0xFB50 - 0xFDFF (Arabic Presentation Forms-A)
            //  0xFE20 - 0xFE2F (Combining Half Marks)
            //  0xFE30 - 0xFE4F (CJK Compatibility Forms)
            //  0xFE50 - 0xFE6F (Small Form Variants)
            //  0xFE70 - 0xFEFF (Arabic Presentation Forms-B)
            //  0xFF00 - 0xFFEF (Halfwidth and Fullwidth Forms)
            //  0xFFF0 - 0xFFFF (Specials)
            string ttAscii = xmlReader.GetAttribute("w:ascii"), ttAsciiTheme = xmlReader.GetAttribute("w:asciiTheme");
            // Starting from null lets the helpers decide whether a FontIq is needed at all.
            FontIq returnValue = GetFontValueAscii(null, ttAscii, ttAsciiTheme);

            string ttHAnsi = xmlReader.GetAttribute("w:hAnsi"), ttHAnsiTheme = xmlReader.GetAttribute("w:hAnsiTheme");
            returnValue = GetFontValueHAnsi(returnValue, ttHAnsi, ttHAnsiTheme);

            string ttEastAsia = xmlReader.GetAttribute("w:eastAsia"), ttEastAsiaTheme = xmlReader.GetAttribute("w:eastAsiaTheme");
            returnValue = GetFontValueEastAsia(returnValue, ttEastAsia, ttEastAsiaTheme);

            string ttv = xmlReader.GetAttribute("w:cs"), ttvTheme = xmlReader.GetAttribute("w:cstheme");
            returnValue = GetFontValueCs(returnValue, ttv, ttvTheme);

            string ttHint = xmlReader.GetAttribute("w:hint");
            // The hint is applied last and creates the FontIq if no slot did, for example for an
            // rFonts element that carries only w:hint.
            return GetFontValueHint(returnValue, ttHint);
        }
        /// <summary>
        /// Sets Hint on the given FontIq and creates one when it is null, so the result is never
        /// null.
        /// </summary>
        private static FontIq GetFontValueHint(FontIq returnValue, string hint)
        {
            if (returnValue == null)
            {
                returnValue = new FontIq();
            }

            // An absent hint maps to EHint.Unknown.
            if (string.IsNullOrEmpty(hint))
            {
                returnValue.Hint = FontIq.EHint.Unknown;
            }
            else if (string.CompareOrdinal(hint, "default") == 0)
            {
                // The default hint is the High ANSI font (ST_Hint).
                returnValue.Hint = FontIq.EHint.HAnsi;
            }
            else
            {
                FontIq.EHint hintParse;
                // Matching ignores case. A string that names no EHint member leaves hintParse at
                // the enum's zero value, which is stored as it is because the return value of
                // TryParse is not checked.
                Enum.TryParse(hint, true, out hintParse);
                returnValue.Hint = hintParse;
            }

            return returnValue;
        }

        /// <summary>
        /// Fills the ASCII slot. An explicit font name wins, and the theme attribute is read only
        /// when the name is missing or empty, so one call sets at most one of Ascii and AsciiTheme.
        /// A FontIq is created only when one of the two has a value; otherwise returnValue comes
        /// back unchanged, possibly null.
        /// </summary>
        private static FontIq GetFontValueAscii(FontIq returnValue, string ascii, string asciiTheme)
        {
            if (!string.IsNullOrEmpty(ascii))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                returnValue.Ascii = ascii;
            }
            else if (!string.IsNullOrEmpty(asciiTheme))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                FontIq.EFontClassificationTheme themeParse;
                // Theme names are matched against EFontClassificationTheme ignoring case; an
                // unknown name leaves the enum's zero value.
                Enum.TryParse(asciiTheme, true, out themeParse);
                returnValue.AsciiTheme = themeParse;
            }

            return returnValue;
        }

        /// <summary>
        /// Same precedence for the high ANSI slot: the HAnsi name first, HAnsiTheme only as a
        /// fallback, and no FontIq is created when both are empty.
        /// </summary>
        private static FontIq GetFontValueHAnsi(FontIq returnValue, string hAnsi, string hAnsiTheme)
        {
            if (!string.IsNullOrEmpty(hAnsi))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                returnValue.HAnsi = hAnsi;
            }
            else if (!string.IsNullOrEmpty(hAnsiTheme))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                FontIq.EFontClassificationTheme themeParse;
                Enum.TryParse(hAnsiTheme, true, out themeParse);
                returnValue.HAnsiTheme = themeParse;
            }

            return returnValue;
        }

        /// <summary>
        /// Same pattern for the East Asian slot, filling EastAsia or, failing that, EastAsiaTheme.
        /// </summary>
        private static FontIq GetFontValueEastAsia(FontIq returnValue, string eastAsia, string eastAsiaTheme)
        {
            if (!string.IsNullOrEmpty(eastAsia))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                returnValue.EastAsia = eastAsia;
            }
            else if (!string.IsNullOrEmpty(eastAsiaTheme))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                FontIq.EFontClassificationTheme themeParse;
                Enum.TryParse(eastAsiaTheme, true, out themeParse);
                returnValue.EastAsiaTheme = themeParse;
            }

            return returnValue;
        }

        /// <summary>
        /// Same pattern for the complex script slot, filling CS or, failing that, CsTheme from the
        /// w:cstheme attribute.
        /// </summary>
        private static FontIq GetFontValueCs(FontIq returnValue, string cs, string cstheme)
        {
            if (!string.IsNullOrEmpty(cs))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                returnValue.CS = cs;
            }
            else if (!string.IsNullOrEmpty(cstheme))
            {
                if (returnValue == null)
                {
                    returnValue = new FontIq();
                }

                FontIq.EFontClassificationTheme themeParse;
                Enum.TryParse(cstheme, true, out themeParse);
                returnValue.CsTheme = themeParse;
            }

            return returnValue;
        }

        // 17.9.17
        private static void ProcessNumbering(XmlReader xmlReader, NumberingFactory numberingData)
        {
            // Works in two phases. First the loop fills numberingData with AbstractNum definitions
            // through AddListDef and Num instances through AddList. Then a pass over every
            // ListsDef entry, including the per-instance copies made for level overrides, edits
            // the level texts. An empty element returns before either phase.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            while (xmlReader.Read())
            {
                // The top-level w:numbering case sets this flag, and the nested loops also use it
                // as their stop signal. Each nested loop clears it before leaving, so only the end
                // of w:numbering stops this loop.
                var boolBreak = false;

                switch (xmlReader.Name)
                {
                    // 17.9.8
                    case "w:numbering":
                        // Only the end tag, or an empty w:numbering, stops the pass.
                        if (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)
                        {
                            boolBreak = true;
                        }

                        break;
                    // 17.9.1
                    case "w:abstractNum":
                        AbstractNum abstractNum = null;

                        // 17.9.2
                        abstractNum = new AbstractNum(xmlReader.GetAttribute("w:abstractNumId"));

                        // Reads the definition's children up to its end tag. The AbstractNum is
                        // stored only at that end tag, so a definition cut off by the end of input
                        // is never added.
                        while (xmlReader.Read())
                        {
                            boolBreak = false;

                            switch (xmlReader.Name)
                            {
                                // 17.9.1
                                case "w:abstractNum":
                                    // The outer loop has consumed the start tag, so only the end
                                    // tag can appear here, and it also ends this loop.
                                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                                    {
                                        break;
                                    }

                                    numberingData.AddListDef(abstractNum);
                                    boolBreak = true;
                                    break;

                                // CT_LongHexNumber 17.15.1.58
                                case "w:name":
                                    // Name, Plt, Tmpl and the three link ids are stored as raw
                                    // w:val strings, null when w:val is absent.
                                    abstractNum.Name = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_LongHexNumber 17.9.14
                                case "w:nsid":
                                    // The w:nsid value is stored under the name Lsid as a raw
                                    // string.
                                    abstractNum.Lsid = xmlReader.GetAttribute("w:val");
                                    break;

                                // ST_OnOff 17.9.15
                                case "w:plt":
                                    abstractNum.Plt = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_LongHexNumber 17.9.21
                                case "w:tmpl":
                                    abstractNum.Tmpl = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_String 17.9.26
                                case "w:styleLink":
                                    abstractNum.StyleLink = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_String 17.9.13
                                case "w:listStyleLink":
                                    abstractNum.ListStyleLink = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_String 17.9.22
                                case "w:numStyleLink":
                                    abstractNum.NumStyleLink = xmlReader.GetAttribute("w:val");
                                    break;

                                // 17.9.6
                                case "w:lvl":
                                    // The level's w:ilvl is read before GetLvlData moves the
                                    // reader on. GetLvlData consumes everything up to the level's
                                    // end tag, so the level is complete when AddLevel receives it.
                                    Lvl listlevel = new Lvl(xmlReader.GetAttribute("w:ilvl"));
                                    GetLvlData(xmlReader, listlevel, ref boolBreak);
                                    abstractNum.AddLevel(listlevel);
                                    break;
                            }

                            if (boolBreak)
                            {
                                // Clearing the flag keeps the check at the bottom of the main loop
                                // from ending the whole numbering pass after the first definition.
                                boolBreak = false;
                                break;
                            }
                        }

                        break;

                    // 17.9.16
                    case "w:num":
                        // Each w:num links an instance id to a definition and may override levels.
                        // specifyingAbstractNum holds the per-instance definition, which the first
                        // level override creates, at most once per w:num.
                        var numId = xmlReader.GetAttribute("w:numId");
                        var num = new Num(numId);
                        AbstractNum specifyingAbstractNum = null;
                        // Reads the instance's children up to its own end tag.
                        while (xmlReader.Read())
                        {
                            boolBreak = false;

                            switch (xmlReader.Name)
                            {
                                case "w:num":
                                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                                    {
                                        break;
                                    }

                                    // Stored at its end tag, after AbstractNumId may have been
                                    // redirected to the definition made for a level override.
                                    numberingData.AddList(num);
                                    boolBreak = true;
                                    break;

                                // CT_DecimalNumber 17.9.1
                                case "w:abstractNumId":
                                    // This must come before any w:lvlOverride, because the w:lvl
                                    // branch below looks up ListsDef by this id.
                                    num.AbstractNumId = xmlReader.GetAttribute("w:val");
                                    break;

                                // CT_NumLvl 17.9.8
                                case "w:lvlOverride":
                                    // The override's level index, as a raw string, keys both
                                    // LevelStartOverride and the Levels of the instance's
                                    // definition.
                                    var iLvl = xmlReader.GetAttribute("w:ilvl");
                                    var startOverride = string.Empty;
                                    if (xmlReader.IsEmptyElement)
                                    {
                                        // An empty override still records an entry for its level,
                                        // with an empty start value.
                                        num.LevelStartOverride[iLvl] = startOverride;
                                        break;
                                    }

                                    // Reads the override's children; its end tag stores the result
                                    // and ends this loop.
                                    while (xmlReader.Read())
                                    {
                                        switch (xmlReader.Name)
                                        {
                                            case "w:lvlOverride":
                                                // At the end tag the start value is stored only when
                                                // a w:startOverride was read and the level index is
                                                // known; a non-empty override without
                                                // w:startOverride records nothing.
                                                if (iLvl != null && !string.IsNullOrEmpty(startOverride))
                                                {
                                                    num.LevelStartOverride[iLvl] = startOverride;
                                                }

                                                boolBreak = true;
                                                break;

                                            // CT_DecimalNumber 17.9.29
                                            case "w:startOverride":
                                                // The stored string is one less than w:val: w:val
                                                // "5" becomes "4" and "1" becomes "0". A missing
                                                // w:val converts to 0 and yields "-1", and a
                                                // non-numeric one throws.
                                                startOverride = (Convert.ToInt32(xmlReader.GetAttribute("w:val")) - 1).ToString(CultureInfo.InvariantCulture);
                                                break;

                                            // 17.9.6
                                            case "w:lvl":
                                                // The first level override of this w:num stores the
                                                // result of GetCopy under a combined id;
                                                // abstractNumId "3" with numId "7" gives "3|7". The
                                                // Num is repointed to it, so the level data read
                                                // below goes to the object under the combined id,
                                                // not the one under the original id. The ListsDef
                                                // indexer needs the referenced AbstractNum to have
                                                // been read earlier in the part.
                                                if (specifyingAbstractNum == null)
                                                {
                                                    var id = string.Format("{0}|{1}", num.AbstractNumId, numId);
                                                    specifyingAbstractNum = numberingData.ListsDef[num.AbstractNumId].GetCopy(id, numberingData);
                                                    numberingData.ListsDef[id] = specifyingAbstractNum;
                                                    num.AbstractNumId = id;
                                                }

                                                // Only levels that already exist in the instance's
                                                // definition are changed. An override for a missing
                                                // index is read past without effect, and its
                                                // children are ignored by this loop.
                                                if (specifyingAbstractNum.Levels != null && specifyingAbstractNum.Levels.Count > 0)
                                                {
                                                    Lvl level = null;
                                                    if (specifyingAbstractNum.Levels.TryGetValue(iLvl, out level))
                                                    {
                                                        var boolLvlBreak = false;
                                                        // The override's level properties overwrite the
                                                        // existing level in place. The flag is local, so
                                                        // GetLvlData cannot end the w:lvlOverride loop
                                                        // early; it returns with the reader on the w:lvl end
                                                        // tag.
                                                        GetLvlData(xmlReader, level, ref boolLvlBreak);
                                                    }
                                                }

                                                break;
                                        }

                                        if (boolBreak)
                                        {
                                            // Clearing the flag lets the w:num loop go on to
                                            // further overrides or to its end tag.
                                            boolBreak = false;
                                            break;
                                        }
                                    }

                                    break;
                            }

                            if (boolBreak)
                            {
                                // Cleared so that the main loop does not stop after the first
                                // w:num.
                                boolBreak = false;
                                break;
                            }
                        }

                        break;
                }

                if (boolBreak)
                {
                    break;
                }
            }

            // remove the representations of levels without number format from the level texts
            foreach (var listsDef in numberingData.ListsDef)
            {
                // Runs after every definition and instance copy is in ListsDef. Representations
                // are gathered per definition first and removed afterwards, and only from that
                // definition's level texts. Example: if level 1 has NumFmt "none", its
                // LvlRepresentation string is deleted from the LvlText of every level in the same
                // definition, level 1 included.
                var lvlRepresentationsToBeRemoved = new List<string>();
                foreach (var level in listsDef.Value.Levels)
                {
                    // The comparison uses the invariant culture and ignores case, so "None" counts
                    // as well.
                    if (string.Compare(level.Value.NumFmt, "none", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        lvlRepresentationsToBeRemoved.Add(level.Value.LvlRepresentation);
                    }
                }

                for (var index = 0; index < lvlRepresentationsToBeRemoved.Count; index++)
                {
                    foreach (var level in listsDef.Value.Levels)
                    {
                        level.Value.LvlText = level.Value.LvlText.Replace(lvlRepresentationsToBeRemoved[index], string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the children of a w:lvl element into listlevel up to the w:lvl end tag, then
        /// returns with boolBreak cleared. It serves both level definitions and overrides. For an
        /// override, only the properties present overwrite existing values, except w:rPr, which
        /// replaces the level's whole Attributes object.
        /// </summary>
        private static void GetLvlData(XmlReader xmlReader, Lvl listlevel, ref bool boolBreak)
        {
            while (xmlReader.Read())
            {
                // The flag is shared with the caller through ref and reset on every node; it is
                // true only between a w:lvl end tag and the return below.
                boolBreak = false;
                switch (xmlReader.Name)
                {
                    // 17.9.6
                    case "w:lvl":
                        // Only the end tag ends the level, since the caller has already consumed
                        // the start tag.
                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            boolBreak = true;
                        }

                        break;

                    // CT_DecimalNumber 17.9.25
                    case "w:start":
                        // Start, NumFmt, LvlText, LvlJc, PStyle and LvlRestart are stored as raw
                        // strings, and a missing w:val stores null.
                        listlevel.Start = xmlReader.GetAttribute("w:val");
                        break;

                    // CT_NumFmt 17.9.18
                    case "w:numFmt":
                        listlevel.NumFmt = xmlReader.GetAttribute("w:val");
                        break;

                    // CT_LevelText 17.9.11
                    case "w:lvlText":
                        listlevel.LvlText = xmlReader.GetAttribute("w:val");
                        break;

                    // CT_Jc 17.9.7
                    case "w:lvlJc":
                        listlevel.LvlJc = xmlReader.GetAttribute("w:val");
                        break;

                    // CT_String 17.3.1.27
                    case "w:pStyle":
                        listlevel.PStyle = xmlReader.GetAttribute("w:val");
                        break;

                    // 17.3.1.12
                    case "w:ind":
                        var indentLeft = Convert.ToInt32(xmlReader.GetAttribute("w:left") ?? "0");
                        var indentRight = Convert.ToInt32(xmlReader.GetAttribute("w:right") ?? "0");
                        var indentHanging = Convert.ToInt32(xmlReader.GetAttribute("w:hanging") ?? "0");
                        var indentFirstLine = Convert.ToInt32(xmlReader.GetAttribute("w:firstLine") ?? "0");
                        // Same rule as for styles: all-zero or missing indents keep the level's
                        // existing Indent, which for an override is the value already on that
                        // level.
                        if (indentLeft + indentRight + indentHanging + indentFirstLine == 0)
                        {
                            break;
                        }

                        listlevel.Indent = new Indent(indentLeft, indentFirstLine, indentHanging, indentRight);
                        break;

                    // CT_DecimalNumber 17.9.10
                    case "w:lvlRestart":
                        listlevel.LvlRestart = xmlReader.GetAttribute("w:val");
                        break;

                    // 17.9.4 - 17.3.2.40 - 17.3.2.43
                    case "w:isLgl":
                        // Presence alone sets IsLgl; w:val is not read.
                        listlevel.IsLgl = true;
                        break;
                    case "w:rPr":
                        // Only a non-empty start tag enters the nested reader; an empty w:rPr has
                        // nothing to read and no end tag to stop at.
                        if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        // Counts open w:rPr elements so that only the matching end tag stops the
                        // loop.
                        var rPrDepthCounter = 1;
                        // A fresh object replaces any earlier Attributes, so on an override, any
                        // run property not repeated in this w:rPr is gone from the level.
                        listlevel.Attributes = new FontAttributesWithOffState();

                        while (xmlReader.Read())
                        {
                            boolBreak = false;
                            switch (xmlReader.Name)
                            {
                                case "w:rPr":
                                    if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                                    {
                                        // A nested non-empty w:rPr start tag raises the count;
                                        // empty ones neither open nor close anything.
                                        ++rPrDepthCounter;
                                        break;
                                    }

                                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                                    {
                                        break;
                                    }

                                    // Each end tag closes one level of nesting, and only reaching
                                    // zero ends the run properties.
                                    --rPrDepthCounter;
                                    if (rPrDepthCounter != 0)
                                    {
                                        break;
                                    }

                                    // Ending here leaves the reader on the outermost w:rPr end
                                    // tag.
                                    boolBreak = true;
                                    break;

                                // CT_OnOff 17.17.4.14
                                case "w:strike":
                                    UpdateFontEffect(xmlReader, listlevel.Attributes, EFontEffect.Strikethrough, "0");
                                    break;

                                // CT_OnOff 17.17.4.16
                                case "w:dstrike":
                                    UpdateFontEffect(xmlReader, listlevel.Attributes, EFontEffect.DoubleStrikethrough, "0");
                                    break;

                                // 17.17.10.5
                                case "w:vertAlign":
                                    // This switch compares exact strings with the constants, so
                                    // case matters here. Baseline clears both bits directly
                                    // instead of recording a reset, as the style parser does.
                                    switch (xmlReader.GetAttribute("w:val"))
                                    {
                                        case ValueSuperscript:
                                            listlevel.Attributes.FontEffect |= EFontEffect.Superscript;
                                            break;
                                        case ValueSubscript:
                                            listlevel.Attributes.FontEffect |= EFontEffect.Subscript;
                                            break;
                                        case ValueBaseline:
                                            listlevel.Attributes.FontEffect &= ~EFontEffect.Superscript;
                                            listlevel.Attributes.FontEffect &= ~EFontEffect.Subscript;
                                            break;
                                    }

                                    break;

                                // 17.17.4.5
                                case "w:smallCaps":
                                    UpdateFontEffect(xmlReader, listlevel.Attributes, EFontEffect.SmallCaps, "0");
                                    break;

                                // 17.17.4.3
                                case "w:caps":
                                    UpdateFontEffect(xmlReader, listlevel.Attributes, EFontEffect.AllCaps, "0");
                                    break;

                                // 17.2.3.42
                                case "w:vanish":
                                    UpdateFontEffect(xmlReader, listlevel.Attributes, EFontEffect.Hidden, "0");
                                    break;

                                // 17.17.2.1
                                case "w:i":
                                    UpdateFontStyle(xmlReader, listlevel.Attributes, EFontStyle.Italic, "0");
                                    break;

                                // 17.17.2.2
                                case "w:b":
                                    UpdateFontStyle(xmlReader, listlevel.Attributes, EFontStyle.Bold, "0");
                                    break;

                                // 17.17.4.6 - 17.17.4.13
                                case "w:u":
                                    UpdateFontUnderlineStyle(xmlReader, listlevel.Attributes);
                                    break;

                                // 17.3.2.26
                                case "w:rFonts":
                                    // Replaces the whole FontIq of the attributes; GetFont always
                                    // returns an object.
                                    listlevel.Attributes.FontIq = GetFont(xmlReader);
                                    break;

                                // 17.3.2.6
                                case "w:color":
                                    // Only the literal w:val color is kept; theme color attributes
                                    // are not read for list levels.
                                    listlevel.Attributes.FontColor = xmlReader.GetAttribute("w:val");
                                    break;

                                // 17.3.2.15
                                case "w:highlight":
                                    // Stored in converted form, like the style highlight.
                                    listlevel.Attributes.FontHighlight = ColorsHelper.ConvertST_HighlightColorToSimilarWdColorIndex(xmlReader.GetAttribute("w:val"));
                                    break;

                                // 17.3.2.38
                                case "w:sz":
                                    short fontSize;
                                    short.TryParse(xmlReader.GetAttribute("w:val"), out fontSize);
                                    // The size is in half-points, as for styles, and a missing or
                                    // invalid value stores 0.
                                    listlevel.Attributes.FontSize = fontSize;
                                    break;

                                // CT_HpsMeasure 17.3.2.39
                                case "w:szCs":
                                    short fontSizeCs;
                                    short.TryParse(xmlReader.GetAttribute("w:val"), out fontSizeCs);
                                    listlevel.Attributes.FontSizeComplexScript = fontSizeCs;
                                    break;
                            }

                            if (boolBreak)
                            {
                                break;
                            }
                        }

                        // Cleared so that the check below does not return. The rPr end tag is not
                        // the end of w:lvl, and returning here would leave the caller reading
                        // inside the level.
                        boolBreak = false;
                        break;
                }

                // To break from While loop
                if (boolBreak)
                {
                    boolBreak = false;
                    // Callers therefore never see the flag as true; the return itself tells them
                    // the level is done.
                    return;
                }
            }
        }

        /// <summary>
        /// Splits a package XML string into the text of its pkg:part elements, keyed by pkg:name.
        /// Parts that share a name are appended to the same StringBuilder in document order, and
        /// entries already in dictionaryContent are extended rather than replaced.
        /// </summary>
        private static void SplitDocumentIntoProcessingChunks(string stringXml, Dictionary<string, StringBuilder> dictionaryContent)
        {
            using (var stringReader = new StringReader(stringXml))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                {
                    // Read is called only for nodes that are not parts. For a part, ReadOuterXml
                    // both returns its markup and moves the reader to the next node, so an extra
                    // Read would skip a part that follows directly.
                    var isNodeRead = xmlReader.Read();
                    while (isNodeRead)
                    {
                        if (xmlReader.Name != "pkg:part")
                        {
                            isNodeRead = xmlReader.Read();
                            continue;
                        }

                        var key = xmlReader.GetAttribute("pkg:name");
                        if (key == null)
                        {
                            // A part without pkg:name is consumed whole and discarded, which moves
                            // the loop past it.
                            xmlReader.ReadOuterXml();
                            continue;
                        }

                        if (!dictionaryContent.ContainsKey(key))
                        {
                            dictionaryContent.Add(key, new StringBuilder());
                        }

                        // Once ReadOuterXml reaches the end of input, the reader's Name is empty,
                        // so the next pass calls Read, which returns false and ends the loop.
                        dictionaryContent[key].Append(xmlReader.ReadOuterXml());
                    }
                }
            }
        }

        /// <summary>
        /// True when the track-changes state says to ignore content and the element is not
        /// aml:annotation. This check never skips aml:annotation, and a follower with null
        /// Attributes never causes a skip.
        /// </summary>
        private static bool IsSkipProcessByTrackChanges(string xmlElementName, TrackChangesFollower trackChangesFollower)
        {
            return xmlElementName != "aml:annotation" && trackChangesFollower.Attributes != null && trackChangesFollower.Attributes.IsIgnore;
        }

        /// <summary>
        /// Same shape for content controls: while the follower's Attributes say to ignore, every
        /// element except w:sdtPr and w:sdtEndPr is skipped, and with null Attributes nothing is.
        /// </summary>
        private static bool IsSkipProcessByContentControlProperties(string xmlElementName, ContentControlPartsFollower contentControlPartsFollower)
        {
            return xmlElementName != "w:sdtPr" && xmlElementName != "w:sdtEndPr" && contentControlPartsFollower.Attributes != null && contentControlPartsFollower.Attributes.IsIgnore;
        }

        /// <summary>
        /// Turns the effect on in the style and, when w:val equals valueToCompare ignoring case,
        /// records it in FontEffectResetToOff with false. Example: w:caps with w:val "0" sets
        /// AllCaps and adds AllCaps with false, while w:caps without w:val only sets the flag.
        /// ContainsKey keeps a repeated off element from adding the key twice, and an empty
        /// valueToCompare never records an off.
        /// </summary>
        private static void UpdateFontEffect(XmlReader xmlReader, Style style, EFontEffect fontEffectToUpdate, string valueToCompare)
        {
            style.FontEffect |= fontEffectToUpdate;
            if (string.IsNullOrEmpty(valueToCompare))
            {
                return;
            }

            var valueOfAttribute = xmlReader.GetAttribute("w:val");
            if (string.IsNullOrEmpty(valueOfAttribute))
            {
                return;
            }

            if (string.Compare(valueOfAttribute, valueToCompare, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            if (!style.FontEffectResetToOff.ContainsKey(fontEffectToUpdate))
            {
                style.FontEffectResetToOff.Add(fontEffectToUpdate, false);
            }
        }

        /// <summary>
        /// Same rule for a FontAttributesWithOffState, with the off state going through
        /// AddFontEffectOff. Calls that pass a Style bind to the Style overload above, since it is
        /// the closer match.
        /// </summary>
        private static void UpdateFontEffect(XmlReader xmlReader, FontAttributesWithOffState attributes, EFontEffect fontEffectToUpdate, string valueToCompare)
        {
            attributes.FontEffect |= fontEffectToUpdate;
            if (string.IsNullOrEmpty(valueToCompare))
            {
                return;
            }

            var valueOfAttribute = xmlReader.GetAttribute("w:val");
            if (string.IsNullOrEmpty(valueOfAttribute))
            {
                return;
            }

            if (string.Compare(valueOfAttribute, valueToCompare, StringComparison.OrdinalIgnoreCase) == 0)
            {
                attributes.AddFontEffectOff(fontEffectToUpdate);
            }
        }

        /// <summary>
        /// Counterpart for bold and italic: ORs the bit into FontStyle and, when w:val equals
        /// valueToCompare ignoring case, calls AddFontStyleOff. Style arguments also land here,
        /// because this method has no Style overload.
        /// </summary>
        private static void UpdateFontStyle(XmlReader xmlReader, FontAttributesWithOffState attributes, EFontStyle fontStyleToUpdate, string valueToCompare)
        {
            attributes.FontStyle |= fontStyleToUpdate;
            if (string.IsNullOrEmpty(valueToCompare))
            {
                return;
            }

            var valueOfAttribute = xmlReader.GetAttribute("w:val");
            if (string.IsNullOrEmpty(valueOfAttribute))
            {
                return;
            }

            if (string.Compare(valueOfAttribute, valueToCompare, StringComparison.OrdinalIgnoreCase) == 0)
            {
                attributes.AddFontStyleOff(fontStyleToUpdate);
            }
        }

        // 17.2.3.125
        private static void UpdateFontUnderlineStyle(XmlReader xmlReader, FontAttributesWithOffState attributes)
        {
            // An absent or empty w:val leaves FontUnderlineStyle as it was.
            var valueOfAttribute = xmlReader.GetAttribute("w:val");
            if (string.IsNullOrEmpty(valueOfAttribute))
            {
                return;
            }

            // Every Characters.Hyphen character is removed before the name is matched against
            // EFontUnderlineStyle ignoring case; a value that still matches no member stores the
            // enum's zero value.
            valueOfAttribute = valueOfAttribute.Replace(Characters.Hyphen.ToString(CultureInfo.InvariantCulture), string.Empty);
            EFontUnderlineStyle fontUnderlineStyle;
            Enum.TryParse(valueOfAttribute, true, out fontUnderlineStyle);
            attributes.FontUnderlineStyle = fontUnderlineStyle;
        }
    }
}
