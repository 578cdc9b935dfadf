/*
 * Tests one token against one piece of a numeric pattern. The constructor classifies the piece
 * from its source text. Any letter calls for the letter check in IsMatch. Digits alone call for a
 * whole number, or for a negative integer when there is a leading '-'. Anything else must match
 * exactly. Every kind also fixes the token's text length. NumericTokenSequence builds these
 * comparers from pattern text and uses IsUnambiguous and GetComparerSequenceKey to group and
 * de-duplicate patterns.
 */
using System;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class NumericTokenComparer
    {
        #region "Variables"

        public string Text;
        public int TextMustBeThisLength;
        public bool TextMustStartWith;
        public bool MustBeAWholeNumber;
        public bool MustBeANegativeNumber;
        public bool MustContainOnlyAlphaNumeric;
        public string Source;

        #endregion
        #region "Initialization"

        // comparer is part of a sequence which could end up being a credit card number...
        // we know what type of info we have when we have been injected with a delimiter or some other non alphanumeric character (just digits, or just letters)
        // - The only reason we don't know is because the source text (given by a director) didn't enter a pause or some other nonAlphanumeric character, so we are guessing...
        public NumericTokenComparer(string source, string startsWith)
        {
            source = source ?? string.Empty;
            Source = source;
            // The length always comes from the whole source, even when a prefix is given. Source
            // '4111' with prefix '4' matches only four-character whole-number tokens that start
            // with '4'.
            TextMustBeThisLength = source.Length;

            MustContainOnlyAlphaNumeric = source.ContainsAny(char.IsLetter);
            if( !MustContainOnlyAlphaNumeric )
            {
                if( source.ContainsAny(char.IsDigit))
                {
                    if (source.StartsWith("-"))
                    {
                        MustBeANegativeNumber = true;
                    }
                    else
                    {
                        MustBeAWholeNumber = true;
                    }
                }
                else
                {
                    Text = source;
                }
            }
            if( !string.IsNullOrEmpty(startsWith) )
            {
                Text = startsWith;
                TextMustStartWith = true;
            }
        }

        #endregion

        #region "Routines"

        /// <summary>
        /// True when the comparer needs a fixed text that starts with a non-alphanumeric character,
        /// such as '(' or '-'. That text becomes the pattern's starting key.
        /// </summary>
        public bool IsUnambiguous()
        {
            if (!string.IsNullOrEmpty(Text) && !char.IsLetterOrDigit(Text[0]))
            {
                return true;
            }
            return false;
        }

        public bool IsMatch(IToken token)
        {
            if( token == null || token.Text.Length != TextMustBeThisLength) 
            {
                return false;
            }

            if( !string.IsNullOrEmpty(Text) )
            {
                if( TextMustStartWith )
                {
                    if (!token.Text.StartsWith(Text, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else if(!string.Equals( token.Text, Text, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            if( MustBeAWholeNumber )
            {
                if( !token.HasCategory("WholeNumber") )
                {
                    return false;
                }
            }

            if( MustBeANegativeNumber )
            {
                if( !token.HasCategory("Integer") || token.NumericValue >= 0 )
                {
                    return false;
                }
            }

            if( MustContainOnlyAlphaNumeric )
            {
                // A token that fails this category test goes through the character loop, where
                // every character must be an uppercase letter.
                if( !token.HasCategory("Integer", "Uppercase") ) // handles ints and uppercase!
                {
                    string text = token.Text;
                    for( int i = 0; i < text.Length; i++ )
                    {
                        var c = text[i];
                        if( !char.IsLetterOrDigit(c) || ! char.IsUpper(c) )
                        {
                            return false;
                        }
                        
                    }
                }
            }

            // Numbers written with thousands separators never match, whatever the other rules say.
            if( token.HasCategory("IntegerWithCommas") )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Source is left out, so pieces of the same kind and length share a key. '4111' and '5555'
        /// both give an empty quoted Text followed by 4 False True False False.
        /// </summary>
        public string GetComparerSequenceKey()
        {
            return string.Format("\"{0}\" {1} {2} {3} {4} {5}", Text, TextMustBeThisLength, TextMustStartWith, MustBeAWholeNumber, MustBeANegativeNumber, MustContainOnlyAlphaNumeric);
        }

        #endregion
    }
}
