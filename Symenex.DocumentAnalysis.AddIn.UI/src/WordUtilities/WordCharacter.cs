/*
 * Models one document character with its font formatting. The constructor classifies it by
 * ECharacterType and replaces variant spaces and hyphens with a plain space or hyphen, keeping the
 * original in CharacterRaw. A non-empty symbol hex code overrides the passed character entirely.
 * Copy and ToUpper build new instances through the same constructor, so normalisation and
 * classification run again on the raw character.
 */
using System.Diagnostics;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    [DebuggerDisplay("WordCharacter({Character} FS = {FontStyle} FUS = {FontUnderlineStyle} FE = {FontEffect})")]
    public class WordCharacter
    {
        /// <summary>
        /// The getter replaces a null or empty value with "NoHighlight", so callers never see an
        /// empty highlight.
        /// </summary>
        private string _fontHighlight;

        public WordCharacter(char character, 
                             string stringSymbolCodeHex = "", 
                             string font = "", 
                             string fontHighlight = "",
                             EFontEffect fontEffect = EFontEffect.NoEffect,
                             EFontStyle fontStyle = EFontStyle.Normal,
                             EFontUnderlineStyle fontUnderlineStyle = EFontUnderlineStyle.None
                            )
        {
            // CharacterRaw is not assigned here; only the normalising branches below set it, so it
            // stays at the char default for every other character.
            SymbolCodeHex = string.Empty;
            SymbolCode = 0;
            Symbol = false;
            FontUnderlineStyle = EFontUnderlineStyle.None;
            FontStyle = EFontStyle.Normal;

            // The branch order matters: a symbol code wins over everything, then spaces, hyphen
            // variants, the two special hyphens, control, punctuation, and finally content.
            if (!string.IsNullOrEmpty(stringSymbolCodeHex))
            {
                // Symbol (e.g. from Symbol font)
                CharacterType = ECharacterType.Symbol;
                Symbol = true;
                // For example, "a9" becomes "00A9", SymbolCode 169, and the passed character is
                // replaced by (char)169. A string that is not hex makes int.Parse throw.
                SymbolCodeHex = stringSymbolCodeHex.PadLeft(4, '0').ToUpper();
                SymbolCode = int.Parse(SymbolCodeHex, System.Globalization.NumberStyles.HexNumber); 
                character = (char) SymbolCode;
            }
            else if (character == Characters.Space ||
                     character == Characters.SpaceNonbreaking ||
                     character == Characters.SpaceM ||
                     character == Characters.SpaceN ||
                     character == Characters.Space14M)
            {
                CharacterType = ECharacterType.Space;
                // A plain space leaves CharacterRaw unset; only the other space variants record
                // their original.
                if (character != Characters.Space)
                {
                    CharacterRaw = character;
                    character = Characters.Space;
                }
            }
            else if (character == Characters.Hyphen ||
                     character == Characters.HyphenH ||
                     character == Characters.HyphenM ||
                     character == Characters.HyphenN)
            {
                CharacterType = ECharacterType.Punctuation;
                if (character != Characters.Hyphen)
                {
                    CharacterRaw = character;
                    character = Characters.Hyphen;
                }
            }
            else if (character == Characters.HyphenHh)
            {
                CharacterType = ECharacterType.Punctuation;
                // The raw value recorded here is HyphenH, not the input character, so Copy
                // rebuilds this character as HyphenH.
                CharacterRaw = Characters.HyphenH;
                character = Characters.Hyphen;
            }
            else if (character == Characters.HyphenSoft)
            {
                // The soft hyphen is classed as Control even though its visible Character becomes
                // a hyphen.
                CharacterType = ECharacterType.Control;
                CharacterRaw = character;
                character = Characters.Hyphen;
            }
            else if (char.IsControl(character))
            {
                CharacterType = ECharacterType.Control;
            }
            else if (char.IsPunctuation(character))
            {
                CharacterType = ECharacterType.Punctuation;
            }
            else
            {
                CharacterType = ECharacterType.Content;
            }

            Character = character;
            Font = font;
            FontHighlight = fontHighlight;
            FontEffect = fontEffect;
            FontStyle = fontStyle;
            // WordNotUnderlined is stored as None, so both mean "no underline" to consumers.
            FontUnderlineStyle = fontUnderlineStyle != EFontUnderlineStyle.WordNotUnderlined ? fontUnderlineStyle : EFontUnderlineStyle.None;
        }

        public EFontEffect FontEffect { get; set; }

        public EFontStyle FontStyle { get; set; }

        public EFontUnderlineStyle FontUnderlineStyle { get; private set; }

        /// <summary>
        ///  Does the character come from the Symbol font?
        /// </summary>
        public bool Symbol { get; private set; }

        public int SymbolCode { get; private set; }

        public string SymbolCodeHex { get; private set; }

        public string Font { get; private set; }

        public string FontHighlight
        {
            get
            {
                if (!string.IsNullOrEmpty(_fontHighlight))
                {
                    return _fontHighlight;
                }

                return "NoHighlight";
            }
            set
            {
                _fontHighlight = value;
            }
        }

        public char Character { get; set; }

        public char CharacterRaw { get; private set; }

        public ECharacterType CharacterType { get; private set; }

        public WordCharacter Copy
        {
            get
            {
                // The raw character is used when one was recorded, so the copy goes through the
                // same normalisation. FontHighlight is read through its getter, so an empty
                // highlight reaches the copy as "NoHighlight".
                if (CharacterRaw != Characters.CharacterNull)
                {
                    return new WordCharacter(CharacterRaw, SymbolCodeHex,
                                             Font, FontHighlight, FontEffect, FontStyle, FontUnderlineStyle
                                             );
                }
                return new WordCharacter(Character, SymbolCodeHex, Font, FontHighlight, FontEffect, FontStyle,
                                         FontUnderlineStyle
                                         );
            }
        }

        public string SymbolKey
        {
            get
            {
                // Joins the code and font with a pipe; for example, 169 with font "Symbol" gives
                // "169|Symbol". Non-symbol characters all use code 0.
                return string.Format("{0}|{1}", SymbolCode, Font);
            }
        }

        public static bool IsSpace(char charCandidate)
        {
            return charCandidate == Characters.SpaceNonbreaking ||
                   charCandidate == Characters.Space ||
                   charCandidate == Characters.Space14M ||
                   charCandidate == Characters.SpaceM ||
                   charCandidate == Characters.SpaceN;
        }

        /// <summary>
        /// Unlike the constructor's plain hyphen branch, this set also includes HyphenHh and the
        /// soft hyphen.
        /// </summary>
        public static bool IsHyphen(char charCandidate)
        {
            return charCandidate == Characters.Hyphen ||
                   charCandidate == Characters.HyphenH ||
                   charCandidate == Characters.HyphenHh ||
                   charCandidate == Characters.HyphenM ||
                   charCandidate == Characters.HyphenN ||
                   charCandidate == Characters.HyphenSoft;
        }

        public WordCharacter ToUpper()
        {
            // Symbols keep their character, since the symbol hex code rebuilds it anyway. Other
            // characters are upper-cased with invariant culture, from the raw character when one
            // exists, and then normalised again by the constructor.
            return new WordCharacter(Symbol
                ? (CharacterRaw == Characters.CharacterNull ? Character : CharacterRaw)
                : char.ToUpperInvariant(CharacterRaw == Characters.CharacterNull
                    ? Character
                    : CharacterRaw),
                SymbolCodeHex, Font, FontHighlight, FontEffect, FontStyle, FontUnderlineStyle
                );
        }
    }
}
