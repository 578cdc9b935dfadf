/*
 * Helpers for lists of ColorCodedResult entries, each a lexeme with a colour. Most list methods
 * change the list they are given in place, by building new ColorCodedResult entries at the same
 * index, and then return that same list. The punctuation pass relies on LevHelpers to decide which
 * lexemes count as punctuation or an ellipsis, and then spreads a colour from a punctuation entry
 * to the neighbours it is attached to.
 */
using Minerex.Common.Data;
using System;
using System.Collections.Generic;
using static Minerex.Common.Data.LevStructs;

namespace Minerex.Common.Utilities
{


    public static class CCRHelpers
    {

        /// <summary>
        /// Matches by substring on the lexeme, so any entry holding the char anywhere is
        /// recoloured. Entries without it keep their colour.
        /// </summary>
        public static List<ColorCodedResult> markAllLexemesInCCRListContainingCharAsColor(List<ColorCodedResult> theList, Char charToFind, ColorEnum color)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (theList[i].lexeme.Contains(charToFind.ToString()))
                {
                    theList[i] = markCCRAsColor(theList[i], color);
                }
            }

            return theList;
        }

        /// <summary>
        /// Keeps the lexeme and swaps only the colour.
        /// </summary>
        static ColorCodedResult markCCRAsColor(ColorCodedResult ccr, ColorEnum color)
        {
            return new ColorCodedResult(ccr.lexeme, color);
        }

        /// <summary>
        /// Returns the first index at or after startIndex whose lexeme contains stringToFind, or
        /// RET_NOT_FOUND. Example: lexemes "a","bc","bcd" with "c" from index 0 give 1, and from
        /// index 2 give 2.
        /// </summary>
        public static int indexOfFirstCCR(List<ColorCodedResult> theList, String stringToFind, int startIndex)
        {
            if (startIndex >= theList.Count || startIndex < 0)
                return Constants.RET_NOT_FOUND;

            int cntAll = startIndex;
            for (; cntAll < theList.Count; cntAll++)
            {
                if (theList[cntAll].lexeme.Contains(stringToFind))
                    break;
            }

            // Reached with cntAll equal to Count when the loop ran out without a match.
            if (cntAll >= theList.Count || cntAll < 0)
                return Constants.RET_NOT_FOUND;

            return cntAll;
        }

        public static ColorCodedResult replaceCharInCCRAndMarkGreen(ColorCodedResult ccr, char charToReplace, char newChar) {
            String retString = ccr.lexeme.Replace(charToReplace, newChar);

            // Only a lexeme that actually changed turns green; otherwise the caller gets back the
            // entry unchanged, colour included.
            if (retString != ccr.lexeme) {
                return new ColorCodedResult(retString, ColorEnum.Green);
            }

            return ccr;

        }

        public static List<ColorCodedResult> replaceCharInCCRListAndMarkGreen(List<ColorCodedResult> theList, char charToReplace, char newChar) {
            for (int cntAll = 0; cntAll < theList.Count; cntAll++) {
                theList[cntAll] = replaceCharInCCRAndMarkGreen(theList[cntAll], charToReplace, newChar);
            }

            return theList;
        }

        /// <summary>
        /// Spreads colorToBeApplied from coloured punctuation entries to the lexemes they touch.
        /// Entries coloured Black, and lexemes that are not punctuation, are skipped.
        /// </summary>
        public static List<ColorCodedResult> improvePunctuationVisibilityForCCRList(List<ColorCodedResult> theList, ColorEnum colorToBeApplied)
        {
            for (int cntAll = 0; cntAll < theList.Count; cntAll++)
            {
                if (!LevHelpers.is_punctuation_lexeme(theList[cntAll].lexeme) || (theList[cntAll].colorForWord == ColorEnum.Black))
                    continue;

                // Punctuation that starts with a non-space char, or starts with an ellipsis, is
                // glued to what precedes it. Example: "x","word",",","." at index 3 colours ","
                // and then, walking back, "word"; the walk stops before index 0, and the entry at
                // index 0 is never recoloured by this branch.
                if (cntAll - 1 > 0 && (!Char.IsWhiteSpace(theList[cntAll].lexeme[0]) || LevHelpers.is_ellipsis(theList[cntAll].lexeme, 0) > 0))
                {                    
                    theList[cntAll - 1] = new ColorCodedResult(theList[cntAll - 1].lexeme, colorToBeApplied);
               
                    //if a comma follows a comma and then there's a period, we want to mark them all
                    for (int cntback = cntAll - 1; cntback - 1 > 0; cntback--)
                    {
        
                        if (!LevHelpers.is_punctuation_lexeme(theList[cntback].lexeme)) { break; }

                        theList[cntback - 1] = new ColorCodedResult(theList[cntback - 1].lexeme, colorToBeApplied);
                    }

                }
                else if (cntAll + 1 < theList.Count)
                {
                    // A trimmed punctuation lexeme is never empty, so this last-char read has a
                    // char to index; trailing non-space means it is glued to the next lexeme.
                    if (!Char.IsWhiteSpace(theList[cntAll].lexeme[theList[cntAll].lexeme.Length - 1]))
                    {
                        theList[cntAll + 1] = new ColorCodedResult(theList[cntAll + 1].lexeme, colorToBeApplied);

                        //if a comma follows a comma and then there's a period, we want to mark them all
                        for (int cntfwd = cntAll + 1; cntfwd + 1 < theList.Count; cntfwd++)
                        {
                      
                            if (!LevHelpers.is_punctuation_lexeme(theList[cntfwd].lexeme)) { break; }

                            theList[cntfwd + 1] = new ColorCodedResult(theList[cntfwd + 1].lexeme, colorToBeApplied);
                        }

                    }
                }
            }

            return theList;
        }

        /// <summary>
        /// Wraps the whole string as one red entry.
        /// </summary>
        public static List<ColorCodedResult> createAFullRedListWithString(string p)
        {
            return new List<ColorCodedResult>(new ColorCodedResult[] { new ColorCodedResult(p, ColorEnum.Red) });
        }
    }

}
