/*
 * Turns REF field instructions into a bookmark name, switch flags and a separator string. Records
 * per-character formatting, hyperlink and anchor positions in maps keyed by paragraph and then by
 * character index, and numbers list elements. Numbering runs through ProcessListnum, which
 * resolves the element's list ids, then its level, then its pattern; the pattern step calls
 * GetLevelsRequested to advance counters and asks NumberingFactory for the text. Counters persist
 * in listCounters across calls, keyed by the abstract id cut at its first pipe, and the previous
 * NumId and level are threaded through ref strings. All methods here are static and keep state
 * only in the collections and ref strings passed to them.
 */
namespace Symenex.XmlParser
{
    using Symenex.DocumentAnalysis.Core.Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    public partial class XmlParserData : IDisposable
    {
        /// <summary>
        /// decodes the reference definition results.
        /// </summary>
        /// <param name="stringRef">The string reference.</param>
        /// <returns>decodes the reference definition results.</returns>
        public static DecodeReferenceDefinitionResult DecodeReferenceDefinition(string stringRef)
        {
            DecodeReferenceDefinitionResult result = new DecodeReferenceDefinitionResult();

            // Trims the input, drops as many leading characters as "ref" has, then trims again, so
            // " REF Intro \h " becomes "Intro \h". The trimmed input must be at least three
            // characters long, or Remove throws ArgumentOutOfRangeException.
            stringRef = stringRef.Trim().Remove(0, "ref".Length).Trim();

            // Quotes are removed before any splitting, so a separator written as \d "-" reaches
            // the switch loop as the plain word -.
            stringRef = ReplaceAllQuotesBySpaces(stringRef);
            // A star switch written directly against its keyword, as in \*MERGEFORMAT, then splits
            // into the two words * and MERGEFORMAT.
            stringRef = ReplaceAllBackslashStarByBackslashStarSpace(stringRef);

            // split string by backslashes and iterate over the string
            foreach (string segment in stringRef.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // split by empty spaces
                string[] words = segment.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Both flags live for one backslash segment only. boolRefSwitchUsed records that *
                // was seen, so the next long word is matched as a format keyword instead of
                // becoming the bookmark. boolRefDSwitch records that d was seen, so a later
                // unmatched word becomes the separator.
                bool boolRefSwitchUsed = false;
                bool boolRefDSwitch = false;
                for (int index = 0; index < words.Length; index++)
                {
                    string word = words[index].Trim();
                    // Words longer than one character are either the bookmark or a format keyword.
                    // Single characters are switch letters, matched case-sensitively, or a
                    // one-character separator.
                    if (word.Length > 1)
                    {
                        // comparison should not be case sensitive
                        if (!boolRefSwitchUsed && string.IsNullOrEmpty(result.RefBookmark))
                        {
                            // Only the first long word that is not preceded by * in its segment
                            // becomes the bookmark. Once RefBookmark is non-empty, no later word
                            // can replace it.
                            result.RefBookmark = word;
                        }
                        else
                        {

                            // Format keywords are matched ignoring case and OR-ed into RefSwitch,
                            // so several can accumulate. An unknown long word is dropped unless a
                            // d switch appeared earlier in the same segment.
                            if (string.Compare(word, "mergeformat", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Mergeformat;
                            }
                            else if (string.Compare(word, "charformat", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Charformat;
                            }
                            else if (string.Compare(word, "caps", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Caps;
                            }
                            else if (string.Compare(word, "FirstCap", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.FirstCap;
                            }
                            else if (string.Compare(word, "Upper", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Upper;
                            }
                            else if (string.Compare(word, "Lower", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Lower;
                            }
                            else if (string.Compare(word, "alphabetic", StringComparison.OrdinalIgnoreCase) == 0 && !string.Equals(word, "ALPHABETIC", StringComparison.Ordinal))
                            {
                                // Mixed or lower case spellings such as Alphabetic select this
                                // flag. Only the exact all-capitals ALPHABETIC skips this branch
                                // and selects the ALPHABETIC flag below.
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.alphabetic;
                            }
                            else if (string.Compare(word, "ALPHABETIC", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.ALPHABETIC;
                            }
                            else if (string.Compare(word, "Arabic", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Arabic;
                            }
                            else if (string.Compare(word, "CardText", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.CardText;
                            }
                            else if (string.Compare(word, "DollarText", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.DollarText;
                            }
                            else if (string.Compare(word, "Hex", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Hex;
                            }
                            else if (string.Compare(word, "OrdText", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.OrdText;
                            }
                            else if (string.Compare(word, "Ordinal", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Ordinal;
                            }
                            else if (string.Compare(word, "Roman", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Roman;
                            }
                            else if (boolRefDSwitch)
                            {
                                result.RefDString = word;
                            }
                            // Clears the star marker after the first long word that follows *, so
                            // only that word is forced into keyword matching.
                            boolRefSwitchUsed = false;
                        }
                    }
                    else
                    {
                        // Single-character words set switch flags, and * and d also arm the
                        // per-segment flags. Any other character, such as -, is kept as the
                        // separator only after d. For example, REF Intro \d "-" yields RefBookmark
                        // Intro, flag D and RefDString -.
                        switch (word)
                        {
                            case "f":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.F;
                                break;

                            case "h":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.H;
                                break;

                            case "n":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.N;
                                break;

                            case "p":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.P;
                                break;

                            case "r":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.R;
                                break;

                            case "t":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.T;
                                break;

                            case "w":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.W;
                                break;

                            case "*":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.Star;
                                boolRefSwitchUsed = true;
                                break;

                            case "d":
                                result.RefSwitch |= DocumentAnalysis.Core.Common.ERefSwitch.D;
                                boolRefDSwitch = true;
                                break;

                            default:
                                if (boolRefDSwitch)
                                {
                                    result.RefDString = word;
                                }
                                break;
                        }
                    }
                }
            }
            /// specific cases
            if ((result.RefSwitch & DocumentAnalysis.Core.Common.ERefSwitch.D) == DocumentAnalysis.Core.Common.ERefSwitch.D && string.IsNullOrEmpty(result.RefDString))
            {
                // A d switch whose quoted separator was only blank leaves no word behind, because
                // the quote split and the space split both discard it. RefDString then falls back
                // to Characters.Space as a string.
                result.RefDString = Characters.Space.ToString();
            }
            return result;
        }

        /// <summary>
        /// Replaces the quotes by spaces.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The string with all quotes replaced by spaces</returns>
        private static string ReplaceAllQuotesBySpaces(string input)
        {
            // Covers the straight double quote and both typographic double quotes.
            char[] chrQuotesAndSpaces = { '\"', '“', '”' };
            // Empty pieces are removed before joining. A pair of adjacent quotes therefore
            // vanishes, and any other quote becomes one space: a "b" c splits into "a ", "b" and "
            // c", which join as "a  b  c" with double spaces that the later space split absorbs.
            return string.Join(" ", input.Split(chrQuotesAndSpaces, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Replaces all backslash star by backslash star space.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The string with backslash star replaced by backslash space star. </returns>
        private static string ReplaceAllBackslashStarByBackslashStarSpace(string input)
        {
            // For example, \*MERGEFORMAT becomes \* MERGEFORMAT. An already spaced \* MERGEFORMAT
            // gains one extra space, which RemoveEmptyEntries later discards.
            return input.Replace("\\*", "\\* ");
        }

        /// <summary>
        /// Method used to store formatting information for a character.
        /// </summary>
        /// <param name="mapFontEffect">The mapping Font effect</param>
        /// <param name="mapFontStyle">The mapping Font Style</param>
        /// <param name="mapFontUnderlineStyle">mapping FontUnderlineStyle</param>
        /// <param name="trackChanges">The track changes</param>
        /// <param name="attributesFollower">The attributes of Follower</param>
        /// <param name="intParagraphCount">the intParagraphCount</param>
        /// <param name="intCharacterIndex">the intCharacterIndex</param>
        /// <param name="fontColor">the fontColor</param>
        /// <param name="fontHighlight">the fontHighlight</param>
        /// <param name="fontSize">the fontSize</param>
        /// <param name="fontSizeComplexScript">the fontSizeComplexScript</param>
        /// <param name="trackChangesFollower">the trackChangesFollower</param>
        /// <param name="boolHyperlink">the boolHyperlink</param>
        /// <param name="mapHyperlink">the mapHyperlink</param>
        /// <param name="mapColor">the mapColor</param>
        /// <param name="mapHighlight">the mapHighlight</param>
        /// <param name="mapFontSize">the mapFontSize</param>
        /// <param name="mapFontSizeComplexScript">the mapFontSizeComplexScript</param>
        private static void StoreFormattingForCharacter(
            Dictionary<int, Dictionary<int, EFontEffect>> mapFontEffect,
            Dictionary<int, Dictionary<int, EFontStyle>> mapFontStyle,
            Dictionary<int, Dictionary<int, EFontUnderlineStyle>> mapFontUnderlineStyle,
            Dictionary<int, Dictionary<int, ETrackChanges>> trackChanges,
            FontAttributesFollower attributesFollower,
            int intParagraphCount,
            int intCharacterIndex,
            string fontColor,
            string fontHighlight,
            short fontSize,
            short fontSizeComplexScript,
            TrackChangesFollower trackChangesFollower,
            bool boolHyperlink,
            Dictionary<int, HashSet<int>> mapHyperlink,
            Dictionary<int, Dictionary<int, string>> mapColor,
            Dictionary<int, Dictionary<int, string>> mapHighlight,
            Dictionary<int, Dictionary<int, short>> mapFontSize,
            Dictionary<int, Dictionary<int, short>> mapFontSizeComplexScript)
        {
            // Every map is keyed by paragraph and then by character index, and its inner
            // dictionaries are created on first use. Style, underline and effect are stored only
            // when attributes exist and differ from their default, so a missing entry means
            // Regular, None or None respectively.
            if (attributesFollower.Attributes != null && attributesFollower.Attributes.FontStyle != EFontStyle.Regular)
            {
                if (!mapFontStyle.ContainsKey(intParagraphCount))
                {
                    mapFontStyle.Add(intParagraphCount, new Dictionary<int, EFontStyle>());
                }

                // Each character index may be stored only once per paragraph here, because Add
                // throws ArgumentException on a repeat. The other maps assign through the indexer
                // and keep the last value.
                mapFontStyle[intParagraphCount].Add(intCharacterIndex, attributesFollower.Attributes.FontStyle);
            }

            if (attributesFollower.Attributes != null && attributesFollower.Attributes.FontUnderlineStyle != EFontUnderlineStyle.None)
            {
                // font underline.
                if (!mapFontUnderlineStyle.ContainsKey(intParagraphCount))
                {
                    mapFontUnderlineStyle.Add(intParagraphCount, new Dictionary<int, EFontUnderlineStyle>());
                }

                mapFontUnderlineStyle[intParagraphCount][intCharacterIndex] = attributesFollower.Attributes.FontUnderlineStyle;
            }

            // font Color
            if (!mapColor.ContainsKey(intParagraphCount))
            {
                mapColor.Add(intParagraphCount, new Dictionary<int, string>());
            }

            // Color, highlight and both sizes are written for every call whatever their value,
            // including null strings or zero sizes. These four maps therefore hold an entry for
            // each stored index.
            mapColor[intParagraphCount][intCharacterIndex] = fontColor;

            // font highlight
            if (!mapHighlight.ContainsKey(intParagraphCount))
            {
                mapHighlight.Add(intParagraphCount, new Dictionary<int, string>());
            }

            mapHighlight[intParagraphCount][intCharacterIndex] = fontHighlight;

            // Store font size
            if (!mapFontSize.ContainsKey(intParagraphCount))
            {
                mapFontSize.Add(intParagraphCount, new Dictionary<int, short>());
            }

            mapFontSize[intParagraphCount][intCharacterIndex] = fontSize;

            // Store font size complex script.
            if (!mapFontSizeComplexScript.ContainsKey(intParagraphCount))
            {
                mapFontSizeComplexScript.Add(intParagraphCount, new Dictionary<int, short>());
            }

            mapFontSizeComplexScript[intParagraphCount][intCharacterIndex] = fontSizeComplexScript;

            if (attributesFollower.Attributes != null && attributesFollower.Attributes.FontEffect != EFontEffect.None)
            {
                // font effect
                if (!mapFontEffect.ContainsKey(intParagraphCount))
                {
                    mapFontEffect.Add(intParagraphCount, new Dictionary<int, EFontEffect>());
                }

                mapFontEffect[intParagraphCount][intCharacterIndex] = attributesFollower.Attributes.FontEffect;
            }

            // track changes.
            if (trackChangesFollower.Attributes != null && trackChangesFollower.Attributes.TrackChange != ETrackChanges.None)
            {
                if (!trackChanges.ContainsKey(intParagraphCount))
                {
                    trackChanges.Add(intParagraphCount, new Dictionary<int, ETrackChanges>());
                }

                // The stored value comes from GetETrackChangeBasedOnStack. Attributes.TrackChange
                // only decides whether an entry is written at all.
                trackChanges[intParagraphCount][intCharacterIndex] = trackChangesFollower.GetETrackChangeBasedOnStack();
            }

            // hyperlink.
            if (boolHyperlink)
            {
                if (!mapHyperlink.ContainsKey(intParagraphCount))
                {
                    mapHyperlink.Add(intParagraphCount, new HashSet<int>());
                }

                // Hyperlink membership is a set of character indexes per paragraph, so HashSet.Add
                // ignores a repeated index.
                mapHyperlink[intParagraphCount].Add(intCharacterIndex);
            }
        }

        /// <summary>
        /// Returns true only when numId is in Lists, its AbstractNumId is in ListsDef, and that
        /// definition has the level, keyed by its invariant string such as "2", with a NumFmt other
        /// than none. A level formatted as none sets emptyLevel to true and returns false. Every
        /// other outcome leaves emptyLevel unchanged.
        /// </summary>
        private static bool NumberingElementIsAnAutoList(string numId, int level, NumberingFactory numberingData, ref bool emptyLevel)
        {

            if (numberingData.Lists.ContainsKey(numId)
                && numberingData.ListsDef.ContainsKey(numberingData.Lists[numId].AbstractNumId))
            {
                if (numberingData.ListsDef[numberingData.Lists[numId].AbstractNumId].Levels.ContainsKey(level.ToString(CultureInfo.InvariantCulture)))
                {
                    if (string.Compare(numberingData.ListsDef[numberingData.Lists[numId].AbstractNumId].Levels[level.ToString(CultureInfo.InvariantCulture)].NumFmt, "none", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        emptyLevel = true;
                        return false;
                    }

                    // the list is auto;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs three steps in a fixed order. Ids come first because the pattern step needs NumId
        /// and AbstractNumId. The level comes next because the pattern step parses ListNumLevel for
        /// ListNumFromAnotherDocument elements. stringLastNumId and stringLastNumIllvl carry the
        /// previous element's list and level into the next call.
        /// </summary>
        private static void ProcessListnum(Symenex.DocumentAnalysis.Core.Common.NumberingElement listnumElement,
                                           Dictionary<string, Dictionary<string, int>> listCounters,
                                           Dictionary<string, Dictionary<string, string>> levelRestartByNumId,
                                           Dictionary<string, Dictionary<string, string>> levelOverriteByNumId,
                                           Dictionary<int, DocumentAnalysis.Core.Common.NumberingElement> listNums,
                                           int intParagraphsCharPosition,
                                           int intLastNumParagraphIndex,
                                           int intParagraphCount,
                                           ref string stringLastNumId,
                                           ref string stringLastNumIllvl,
                                           HashSet<string> hashsetNumberingKeyWords,
                                           NumberingFactory numberingData)
        {
            if (listnumElement == null)
            {
                return;
            }
            PopulateListnumIds(listnumElement, ref stringLastNumId, numberingData);
            PopulateListnumLevel(listnumElement, listNums, intParagraphsCharPosition, intLastNumParagraphIndex, intParagraphCount, ref stringLastNumIllvl);
            PopulateNumberingElementPattern(listnumElement, listCounters, levelRestartByNumId, levelOverriteByNumId, intParagraphsCharPosition, hashsetNumberingKeyWords, numberingData);
        }

        /// <summary>
        /// Renders the element's number text from the list counters and records where it sits. An
        /// element without a NumId is given "0" and gets no pattern, and the counters stay
        /// untouched. Otherwise AbstractNumId must not be null, because GetAbstractNumIdAdjusted
        /// calls IndexOf on it, and both the restart and overwrite maps must hold an entry for
        /// NumId.
        /// </summary>
        private static void PopulateNumberingElementPattern(DocumentAnalysis.Core.Common.NumberingElement numberingElement,
                                                           Dictionary<string, Dictionary<string, int>> listCounters,
                                                           Dictionary<string, Dictionary<string, string>> levelRestartByNumId,
                                                           Dictionary<string, Dictionary<string, string>> levelOverwriteByNumId,
                                                           int intParagraphsCharPosition,
                                                           HashSet<string> hashsetNumberingKeyWords,
                                                           NumberingFactory numberingData)
        {
            if (string.IsNullOrEmpty(numberingElement.NumId))
            {
                // assign the default Numbering
                numberingElement.NumId = "0";
                return;
            }

            int iLevel;
            if (numberingElement.Type == ENumberingObjectType.ListNumFromAnotherDocument)
            {
                // A ListNumLevel that does not parse leaves iLevel at 0.
                int.TryParse(numberingElement.ListNumLevel, out iLevel);
            }
            else
            {
                iLevel = numberingElement.Ilvl;
            }

            AbstractNum definition = null;
            string auxAbstractNumId = numberingElement.AbstractNumId;
            if (!string.IsNullOrEmpty(auxAbstractNumId))
            {
                // A missing or unknown AbstractNumId leaves definition null. GetLevelsRequested
                // then counts from 0 instead of from the level's Start.
                numberingData.ListsDef.TryGetValue(auxAbstractNumId, out definition);
            }

            SortedList<string, string[]> localPatternAux = GetLevelsRequested(listCounters, //// mapNumNumAbstractNum
                                                       numberingElement,
                                                       iLevel,
                                                       levelRestartByNumId,
                                                       levelOverwriteByNumId,
                                                       definition);

            //// assigns start at value. 
            int startAt;
            if (!string.IsNullOrEmpty(numberingElement.ListNumStartAt))
            {
                if (int.TryParse(numberingElement.ListNumStartAt, out startAt))
                {
                    // Stores the start value minus one to match the counters of
                    // GetLevelsRequested, where a level whose Start is 1 gives 0 for its first
                    // item. For example, a start-at of 5 becomes 4 in both the pattern and the
                    // counter, and the next item at this level increments it to 5.
                    var subtractedValue = startAt - 1;
                    localPatternAux[iLevel.ToString(CultureInfo.InvariantCulture)][0] = subtractedValue.ToString(CultureInfo.InvariantCulture);

                    var abstractNumIdAdjusted = GetAbstractNumIdAdjusted(numberingElement);
                    // Writing the counter as well as the pattern makes the new start carry over to
                    // later elements that share the same adjusted abstract id.
                    listCounters[abstractNumIdAdjusted][iLevel.ToString(CultureInfo.InvariantCulture)] = subtractedValue;
                }
            }

            var text = numberingData.GetTextPatternByAbstractNumId(numberingElement.AbstractNumId, localPatternAux);
            numberingElement.AddPattern(text, hashsetNumberingKeyWords);

            numberingElement.ElementStart = intParagraphsCharPosition;
            // ElementStart takes the character position passed in, and ElementLength the length of
            // the rendered text.
            numberingElement.ElementLength = text.Length;
        }

        /// <summary>
        /// Re-renders an element in place by passing the element's own ElementStart as the
        /// position. The start is kept, while the pattern, ElementLength and the counters are
        /// updated.
        /// </summary>
        public static void PopulateNumberingElementPattern(DocumentAnalysis.Core.Common.NumberingElement listnumElement,
                                                           Dictionary<string, Dictionary<string, int>> listCounters,
                                                           Dictionary<string, Dictionary<string, string>> levelRestartByNumId,
                                                           Dictionary<string, Dictionary<string, string>> levelOverriteByNumId,
                                                           HashSet<string> hashsetNumberingKeyWords,
                                                           NumberingFactory numberingData)
        {
            PopulateNumberingElementPattern(listnumElement,
                                            listCounters,
                                            levelRestartByNumId,
                                            levelOverriteByNumId,
                                            listnumElement.ElementStart,
                                            hashsetNumberingKeyWords,
                                            numberingData);
        }

        /// <summary>
        /// Fills a missing ListNumLevel from the previous listnum's level, either one deeper or the
        /// same. Every path leaves stringLastNumIllvl equal to the level this element ends up with.
        /// Raising the level relies on Convert.ToInt32, so the previous level must be numeric text
        /// or null.
        /// </summary>
        private static void PopulateListnumLevel(DocumentAnalysis.Core.Common.NumberingElement listnumElement, Dictionary<int, DocumentAnalysis.Core.Common.NumberingElement> listNums, int intParagraphsCharPosition, int intLastNumParagraphIndex, int intParagraphCount, ref string stringLastNumIllvl)
        {
            if (string.IsNullOrEmpty(listnumElement.ListNumLevel))
            {
                // if there is no Ilvl and it begins in the first position -> first line.
                if (intParagraphsCharPosition == 0)
                {
                    // if the numbering is the last element of the paragraph assume that the level will be a level deeper.
                    if (intLastNumParagraphIndex == intParagraphCount)
                    {
                        // Taken at position 0 when the last numbered paragraph index equals the
                        // current paragraph count. A previous level of "1" makes this element "2",
                        // and a null previous level converts to 0 and gives "1".
                        listnumElement.ListNumLevel = (Convert.ToInt32(stringLastNumIllvl) + 1).ToString(CultureInfo.InvariantCulture);
                        stringLastNumIllvl = listnumElement.ListNumLevel;
                    }
                    else
                    {
                        // In the other position-0 case, the element continues at the previous
                        // level.
                        listnumElement.ListNumLevel = stringLastNumIllvl;
                    }
                    return;
                }

                // Past position 0, one level deeper is chosen when listNums holds exactly one
                // element starting at position 0 and a previous level exists. For example, a
                // previous level "0" gives "1".
                if (listNums != null
                    && listNums.Count == 1
                    && listNums.Values.ToList()[0].ElementStart == 0
                    && !string.IsNullOrEmpty(stringLastNumIllvl))
                {
                    listnumElement.ListNumLevel = (Convert.ToInt32(stringLastNumIllvl) + 1).ToString(CultureInfo.InvariantCulture);
                    stringLastNumIllvl = listnumElement.ListNumLevel;
                    return;
                }

                //// else
                if (listNums == null
                    || listNums.Count == 0)
                {
                    // With no listNums at all, a known previous level also leads one level deeper.
                    if (!string.IsNullOrEmpty(stringLastNumIllvl))
                    {
                        listnumElement.ListNumLevel = (Convert.ToInt32(stringLastNumIllvl) + 1).ToString(CultureInfo.InvariantCulture);
                        stringLastNumIllvl = listnumElement.ListNumLevel;
                        return;
                    }
                }

                // Any remaining case copies the previous level, which may itself be null or empty.
                listnumElement.ListNumLevel = stringLastNumIllvl;
                return;
            }

            // An explicit level is kept unchanged and becomes the reference for the following
            // listnums.
            stringLastNumIllvl = listnumElement.ListNumLevel;
            return;
        }

        private static void PopulateListnumIds(DocumentAnalysis.Core.Common.NumberingElement listnumElement, ref string stringLastNumId, NumberingFactory numberingData)
        {
            if (listnumElement == null)
            {
                return;
            }
            // A named list resolves its abstract id by name and then its NumId from that abstract
            // id. An unnamed one continues the previous NumId, or NumberDefault when there is
            // none, and resolves its abstract id from that NumId.
            if (!string.IsNullOrEmpty(listnumElement.ListNumListName))
            {
                listnumElement.AbstractNumId = numberingData.GetAbstractNumIdByNumName(listnumElement.ListNumListName);
                if (string.IsNullOrEmpty(listnumElement.AbstractNumId))
                {
                    // An unknown list name falls back to the NumberDefault abstract id before the
                    // NumId lookup.
                    listnumElement.AbstractNumId = "NumberDefault";
                    for (int i = 10000; numberingData.Lists.ContainsKey(i.ToString(CultureInfo.InvariantCulture)); i++)
                    {
                        // loop until you find a free number.
                    }
                }
                listnumElement.NumId = numberingData.GetNumIdByAbstractNumId(listnumElement.AbstractNumId);
            }
            else
            {
                listnumElement.NumId = !string.IsNullOrEmpty(stringLastNumId) ? stringLastNumId : "NumberDefault";
                listnumElement.AbstractNumId = numberingData.GetAbstractNumIdByNumId(listnumElement.NumId);
            }

            // Remembering the NumId lets the next unnamed listnum continue this same list.
            stringLastNumId = listnumElement.NumId;
        }

        /* The counters by default are the following are the following ones.

            "0": -1,
            "1": -1,
            "2": -1,
            "3": -1,
            "4": -1,
            "5": -1,
            "6": -1,
            "7": -1,
            "8": -1

            The first element is the new one, the rest are the firsts.

            when we have a lvlReset the value from the lvl restart to 8 has to be set to -1, so when we call the first numbering element of that lvl requested
            -> all the elements in that level are zero.

            The values are formed from the level requested.
         *
         * 
         * People: this means that when you have a protocol, level restart is used when a new article in a section begins.
         * Levels overrite is used when you want to force your list to start at (1).(9).
         */
        public static SortedList<string, string[]> GetLevelsRequested(Dictionary<string, Dictionary<string, int>> listCounters, DocumentAnalysis.Core.Common.NumberingElement numberingElement, int intNumIllvl, Dictionary<string, Dictionary<string, string>> levelRestartByNumId, Dictionary<string, Dictionary<string, string>> levelOverrideByNumId, AbstractNum definition)
        {
            // Counters are keyed by the abstract id with any pipe suffix removed. Every NumId
            // whose abstract id shares that prefix therefore advances the same counters.
            var abstractNumIdAdjusted = GetAbstractNumIdAdjusted(numberingElement);

            // if the dictionary levelCounters does not contain the key -> create it.
            if (!listCounters.ContainsKey(abstractNumIdAdjusted))
            {
                // Levels 0 to 8 start at -1, which marks a level not yet used. The loop below
                // walks the counter keys by count, from "0" upward.
                listCounters[abstractNumIdAdjusted] = new Dictionary<string, int>
                {
                    { "0", -1 },
                    { "1", -1 },
                    { "2", -1 },
                    { "3", -1 },
                    { "4", -1 },
                    { "5", -1 },
                    { "6", -1 },
                    { "7", -1 },
                    { "8", -1 }
                };
            }

            // levelRestartByNumId, read next, and levelOverrideByNumId, read in the loop, both use
            // the indexer. Both must already hold an entry for NumId, or KeyNotFoundException is
            // thrown.
            var levelCounters = listCounters[abstractNumIdAdjusted];
            //// the key will be the numId
            var levelRestart = levelRestartByNumId[numberingElement.NumId];

            // Gets one entry per level from 0 up to the requested level, and deeper levels get no
            // entry. Each entry is a three-item array: the counter as text, then two empty
            // strings.
            SortedList<string, string[]> numberingPattern = new SortedList<string, string[]>(9);

            // Becomes true once the requested level is handled, switching the loop from reading
            // shallower levels to resetting deeper ones.
            bool boolResetItemsAssignedBefore = false;

            // Example with fresh counters and no definition: requesting level 1 gives 0 for levels
            // 0 and 1 and resets levels 2 to 8. Requesting level 1 again gives 0 and 1. Requesting
            // level 0 gives 1 and resets level 1, so the next level-1 request yields 0 again.
            for (int i = 0; i < levelCounters.Count; i++)
            {
                // the index is the key of the current level.
                var index = i.ToString(CultureInfo.InvariantCulture);
                if (i == intNumIllvl)
                {
                    // here the level that was requested is asked.
                    // we need to verify if the level for this numbering is overwritted
                    if (levelOverrideByNumId[numberingElement.NumId].ContainsKey(index))
                    {
                        // we have to search the override and assert to counters in the level requested.
                        int val = Convert.ToInt32(string.IsNullOrEmpty(levelOverrideByNumId[numberingElement.NumId][index]) ? "0" : levelOverrideByNumId[numberingElement.NumId][index]);
                        // An override such as "3" sets the counter to 3 with no increment, and an
                        // empty override counts as 0. The NumId's whole override map is then
                        // replaced, so overrides stored for other levels are dropped as well.
                        levelCounters[index] = val;
                        // This is done, because at the end the override is deleted.
                        levelOverrideByNumId[numberingElement.NumId] = new Dictionary<string, string>();
                    }
                    // if the counter is -1 it means that from the level reset, a new element was requestred with the numId and the ilvl;
                    else if (levelCounters[index] == -1)
                    {
                        Lvl lvl;
                        //// if there is start element ise it. Otherwise start with no element -> then increment by one.
                        if (definition != null && definition.Levels.TryGetValue(index, out lvl))
                        {
                            // Start is used minus one and is not incremented, so Start 1 gives 0,
                            // the same first value an undefined level reaches by incrementing -1.
                            // Start must parse as an integer, or int.Parse throws FormatException.
                            var starAt = int.Parse(lvl.Start) - 1;
                            levelCounters[index] = starAt;
                        }
                        else
                        {
                            levelCounters[index]++;
                        }
                    }
                    else
                    {
                        levelCounters[index]++;
                    }
                    numberingPattern[index] = new[] { levelCounters[index].ToString(CultureInfo.InvariantCulture), string.Empty, string.Empty }; // Start at
                    boolResetItemsAssignedBefore = true;
                }
                else if (boolResetItemsAssignedBefore)
                {
                    // A restart entry for a deeper level resets it only when its value names the
                    // requested level. With {"2": "0"}, requesting level 1 keeps level 2's
                    // counter, while requesting level 0 resets it. A deeper level with no restart
                    // entry is always reset.
                    if (levelRestart.ContainsKey(index))
                    {
                        // If I recieve a ListNumLevel 4 with a restart in lvl (3) -> reset level 4 to start again.
                        if (intNumIllvl.ToString(CultureInfo.InvariantCulture) == levelRestart[index])
                        {
                            levelCounters[index] = -1;
                        }
                    }
                    else
                    {
                        levelCounters[index] = -1;
                    }
                }
                else
                {
                    // Shallower levels are shown with their current value and are not advanced. A
                    // level never used before is first set to its Start minus one, or to 0 without
                    // a definition, so requesting level 2 first on a fresh list fills levels 0 and
                    // 1 with 0.
                    var counter = levelCounters[index];
                    if (counter < 0)
                    {
                        Lvl lvl;
                        //// if there is start element ise it. Otherwise start with no element -> then increment by one.
                        if (definition != null && definition.Levels.TryGetValue(index, out lvl))
                        {
                            counter = int.Parse(lvl.Start) - 1;
                        }
                        else
                        {
                            counter = 0;
                        }
                        levelCounters[index] = counter;
                    }

                    numberingPattern[index] = new[] { counter.ToString(CultureInfo.InvariantCulture), string.Empty, string.Empty };
                }
            }
            return numberingPattern;
        }

        /// <summary>
        /// Passes only the element's AbstractNumId, so the result is always the id cut at its pipe,
        /// with no style prefix.
        /// </summary>
        private static string GetAbstractNumIdAdjusted(DocumentAnalysis.Core.Common.NumberingElement numberingElement)
        {
            return GetAbstractNumIdAdjusted(numberingElement.AbstractNumId);
        }

        /// <summary>
        /// Cuts abstractNumId at its first pipe, so "7|a" becomes "7"; a pipe at index 0 is kept
        /// because only a positive index cuts. With a non-empty pStyle the result is
        /// pStyle|numId|abstractNumId, so Heading1, 3 and "7|a" give "Heading1|3|7". A null numId
        /// leaves the middle part empty. abstractNumId must not be null.
        /// </summary>
        private static string GetAbstractNumIdAdjusted(string abstractNumId, string pStyle = null, string numId = null)
        {
            var pipeIndex = abstractNumId.IndexOf('|');
            if (pipeIndex > 0)
            {
                // strip the suffix
                abstractNumId = abstractNumId.Substring(0, pipeIndex);
            }

            if (string.IsNullOrEmpty(pStyle))
            {
                //// if pStyle is not used, use default abstractNumId.
                return abstractNumId;
            }


            StringBuilder builder = new StringBuilder(pStyle);
            builder.Append('|');
            builder.Append(numId);
            builder.Append('|');
            builder.Append(abstractNumId);

            return builder.ToString();
        }

        /// <summary>
        /// Assigns the anchor to character.
        /// </summary>
        /// <param name="anchor">The anchor.</param>
        /// <param name="mapParagraphStoryTypeElementIndexes">The map paragraph story type element indexes.</param>
        /// <param name="mapAnchors">The map anchors.</param>
        private static void AssignAnchorToCharacter(Anchor anchor,
                                                    Dictionary<int, Dictionary<int, Anchor>> mapParagraphStoryTypeElementIndexes,
                                                    Dictionary<EStoryType, Dictionary<string, Dictionary<int, HashSet<int>>>> mapAnchors)
        {
            // Anchors are matched only through FootnoteEndnoteId within the anchor's story type,
            // so an anchor without that id, or whose id was never recorded, changes nothing.
            // mapAnchors goes from story type to id to paragraph index, ending in the character
            // indexes, and the anchor is written at each of those indexes.
            if (!string.IsNullOrEmpty(anchor.FootnoteEndnoteId) && mapAnchors.ContainsKey(anchor.StoryType) && mapAnchors[anchor.StoryType].ContainsKey(anchor.FootnoteEndnoteId))
            {
                // now we need to visit all the positions that have this element in order to assign an anchor.
                foreach (var positionKeyValuePair in mapAnchors[anchor.StoryType][anchor.FootnoteEndnoteId])
                {
                    var index = positionKeyValuePair.Key;
                    // if the hashsetPositions is empty, then add it to this hash. Otherwise check if there is a duplicity, and add it if we have to.
                    foreach (var storyTypeElementIndex in positionKeyValuePair.Value)
                    {
                        // Because AddAnchor overwrites, a position reached by several anchors ends
                        // up holding the last one assigned.
                        AddAnchor(mapParagraphStoryTypeElementIndexes, index, storyTypeElementIndex, anchor);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the anchor.
        /// </summary>
        /// <param name="mapParagraphStoryTypeElementIndexes">The map paragraph story type element indexes.</param>
        /// <param name="paragraphIndex">Index of the paragraph.</param>
        /// <param name="characterIndex">Index of the story type element.</param>
        /// <param name="characterIndexEnd">The character End Index</param>
        /// <param name="anchor">The anchor.</param>
        private static void AddAnchor(Dictionary<int, Dictionary<int, Anchor>> mapParagraphStoryTypeElementIndexes, int paragraphIndex, int characterIndex, int characterIndexEnd, Anchor anchor)
        {
            // if the field is complex, we have to iterate from the index begin to the index end.
            for (int i = characterIndex; i < characterIndexEnd; i++)
            {
                // The end index is exclusive: characterIndex 3 with characterIndexEnd 6 covers 3,
                // 4 and 5. An end that is not above the start adds nothing.
                AddAnchor(mapParagraphStoryTypeElementIndexes, paragraphIndex, i, anchor);
            }
        }

        /// <summary>
        /// Adds the anchor.
        /// </summary>
        /// <param name="mapParagraphStoryTypeElementIndexes">The map paragraph story type element indexes.</param>
        /// <param name="paragraphIndex">Index of the paragraph.</param>
        /// <param name="characterIndex">Index of the story type element.</param>
        /// <param name="anchor">The anchor.</param>
        private static void AddAnchor(Dictionary<int, Dictionary<int, Anchor>> mapParagraphStoryTypeElementIndexes, int paragraphIndex, int characterIndex, Anchor anchor)
        {
            // Creates the paragraph's inner map the first time that paragraph gets an anchor.
            if (!mapParagraphStoryTypeElementIndexes.ContainsKey(paragraphIndex))
            {
                mapParagraphStoryTypeElementIndexes.Add(paragraphIndex, new Dictionary<int, Anchor>());
            }

            // Both branches leave the given anchor stored at the position, so the last call for a
            // position wins.
            if (!mapParagraphStoryTypeElementIndexes[paragraphIndex].ContainsKey(characterIndex))
            {
                mapParagraphStoryTypeElementIndexes[paragraphIndex].Add(characterIndex, anchor);
            }
            else
            {
                mapParagraphStoryTypeElementIndexes[paragraphIndex][characterIndex] = anchor;
            }
        }
    }
}
