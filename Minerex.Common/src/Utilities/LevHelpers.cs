/*
 * Character and lexeme tests for dashes, quotes, sentence ends, punctuation and ellipses, each a
 * plain comparison against a fixed set of chars or patterns.
 */
using System;

namespace Minerex.Common.Utilities
{
    public static class LevHelpers
    {
        public static Boolean is_dash(Char ch)
        {
            if (ch == '-' || //45
                ch == (Char)173 || //173 -- optional unicode HYPHEN
                ch == (Char)150 || //150 -- unicode EN DASH
                ch == (Char)151 || //151 -- unicode EM DASH
                ch == (Char)8722 || //8722 -- unicode MINUS SIGN
                ch == (Char)8208 || //8208 -- unicode HYPHEN
                ch == (Char)8209 || //8209 -- unicode NON-BREAKING HYPHEN
                ch == (Char)8210 || //8210 -- unicode FIGURE DASH
                ch == (Char)8211 || //8211 -- unicode EN DASH
                ch == (Char)8212 || //8212 -- unicode EM DASH
                ch == (Char)8213    //8213 -- unicode HORIZONTAL BAR
                )
                return true;

            return false;
        }

        public static Boolean is_opening_double_quote_only(Char ch)
        {
            return ch == '“';
        }

        public static Boolean is_closing_double_quote_only(Char ch)
        {
            return ch == '”';
        }

        public static Boolean is_double_quote(Char ch)
        {
            // Also accepts the raw code points 0x93 and 0x94 as well as the typographic quotes.
            if (ch == '"' || ch == '\x93' || ch == '\x94'
                    || ch == '“' || ch == '”' || ch == '‟')
                return true;

            return false;
        }

        public static Boolean is_punctuation_lexeme(String lexeme_in)
        {
            String lexeme = lexeme_in.Trim();

            if (lexeme.Length == 0)
                return false;

            // A lexeme counts as punctuation unless it starts with a letter or digit, or with "["
            // followed by one. So "[a" is not punctuation, while "[", "-5" and "'tis" are. Text of
            // only whitespace is not punctuation.
            if (Char.IsLetter(lexeme[0]) || Char.IsDigit(lexeme[0]) ||
                (lexeme[0] == '[' && lexeme.Length > 1 && (Char.IsLetter(lexeme[1]) || Char.IsDigit(lexeme[1]))))
                return false;

            return true;
        }

        public static Boolean is_sentence_end(Char ch)
        {
            // Colon and semicolon count as sentence ends here too.
            char[] sentenceendingpunct = { '.', '?', '!', ':', ';' };

            if (Array.IndexOf(sentenceendingpunct, ch) != -1)
                return true;

            return false;
        }

        public static Boolean is_single_quote(Char ch)
        {
            if (ch == '\'' || ch == '`' ||  // 'This Sucks ` '
                ch == '\x91' || ch == '\x92' || // MS Word brace apostrophe seems to show up most often with these two single quote HTML codes
                ch == '‘' || ch == '’' || ch == '´' || ch == '‛')
                return true;

            return false;
        }

        //0 is NOT, 1 is a UC unicode elipsis, 3 is ... normal, 5 is . . . , 6 is . . . . or * * * *, 7 is two separators (subsequent whitespace
        public static  int is_ellipsis(String str, int index)
        {
            if (String.IsNullOrEmpty(str))
            {
                return 0;
            }

            if (str[index] == '…')
            {
                return 1;
            }
            else if (((index + 2) < str.Length) && str.Substring(index, 3) == "...")
                return 3;

            else if (((index + 5) < str.Length) &&
                    Char.IsWhiteSpace(str[index]) &&
                     Char.IsWhiteSpace(str[index + 2]) &&
                      Char.IsWhiteSpace(str[index + 4]) &&
                      ((str[index + 1] == '.' && str[index + 3] == '.' && str[index + 5] == '.') ||
                      (str[index + 1] == '*' && str[index + 3] == '*' && str[index + 5] == '*')))
            {
                if (((index + 6) < str.Length) && Char.IsWhiteSpace(str[index + 6]))
                    return 7;
                else
                    return 6;

            }
            else if ((index + 4) < str.Length &&
                    Char.IsWhiteSpace(str[index + 1]) &&
                    Char.IsWhiteSpace(str[index + 3]) &&
                    ((str[index] == '.' && str[index + 2] == '.' && str[index + 4] == '.') ||
                    (str[index] == '*' && str[index + 2] == '*' && str[index + 4] == '*')))
            {
                if (((index + 5) < str.Length) && Char.IsWhiteSpace(str[index + 5]))
                    return 6;
                else
                    return 5;
            }

            return 0;
        }


    }
}
