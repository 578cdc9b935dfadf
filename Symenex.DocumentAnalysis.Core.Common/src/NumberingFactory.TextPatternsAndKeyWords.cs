/*
 * Resolves numbering and formatting facts for a document's lists and styles, and renders
 * list-number text from level templates. Lookups chain a style id to a num id through BasedOn
 * parents, a num id to an abstract definition through _lists, and an abstract definition to
 * per-level Lvl records through _listsDef. GetTextPattern is the shared renderer behind the
 * GetTextPatternBy... entry points. It expands each "%n" placeholder in a level's LvlText with
 * text made by GetPattern, or with integers from the lookup tables for legal numbering, and writes
 * per-level results back into the caller's levelsRequested arrays. The static properties build
 * keyword and punctuation tables lazily under _tablesLock, and each getter returns the instance
 * stored in its field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// This class contains methods that configure the numbering formatting and pattern data for using the lists for formatting and assigning values to targets.
    /// </summary>
    public partial class NumberingFactory
    {
        /// <summary>
        /// Gets the justification.
        /// </summary>
        /// <param name="stringStyleId">The string style id.</param>
        /// <param name="styleType">Type of the style.</param>
        /// <returns>EJustfication.</returns>
        public EJustfication GetJustification(string stringStyleId, EStyleType styleType)
        {
            // Unknown doubles as "not found yet": the default-style step runs only while it still
            // holds this value, and it becomes Left at the end.
            EJustfication eJustification = EJustfication.Unknown;
            // A null or unknown id skips the style and its parents and goes straight to the
            // default style for styleType.
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style oStyle = _styles[stringStyleId];
                if (!string.IsNullOrEmpty(oStyle.Justification))
                {
                    try
                    {
                        // Enum.Parse is case-insensitive here, so "center" and "Center" map to the
                        // same member. Text that is neither a member name nor a number throws, and
                        // the catch returns Unknown at once, skipping both the default-style step
                        // and the Left fallback.
                        eJustification = (EJustfication)Enum.Parse(typeof(EJustfication), oStyle.Justification, true);
                    }
                    catch
                    {
                        return EJustfication.Unknown;
                    }
                }
                else
                {
                    // Walks the BasedOn chain until a style sets a justification. Each pass moves
                    // to the parent before checking it. A cycle in BasedOn would loop forever.
                    while (!string.IsNullOrEmpty(oStyle.BasedOn) && _styles.ContainsKey(oStyle.BasedOn))
                    {
                        oStyle = _styles[oStyle.BasedOn];
                        if (!string.IsNullOrEmpty(oStyle.Justification))
                        {
                            try
                            {
                                eJustification = (EJustfication)Enum.Parse(typeof(EJustfication), oStyle.Justification, true);
                            }
                            catch
                            {
                                return EJustfication.Unknown;
                            }

                            // Stops at the nearest ancestor that sets a justification, so a closer
                            // parent wins. Example: style A based on B based on C, with A unset
                            // and both B and C set, takes B's value.
                            break;
                        }
                    }
                }
            }

            if (eJustification == EJustfication.Unknown)
            {
                // Reached when the id was null or unknown or no style in the chain set a value.
                // The default style for styleType is the last source tried.
                Style oDefaultStyle = GetDefaultStyle(_styles, styleType);
                if(!string.IsNullOrEmpty(oDefaultStyle.Justification))
                {
                    try
                    {
                        eJustification = (EJustfication)Enum.Parse(typeof(EJustfication), oDefaultStyle.Justification, true);
                    }
                    catch
                    {
                        return EJustfication.Unknown;
                    }
                }
            }

            if (eJustification == EJustfication.Unknown)
            {
                // Left is returned when no source supplies a value, but a parse failure above
                // still returns Unknown rather than Left.
                return EJustfication.Left;
            }

            return eJustification;
        }

        /// <summary>
        /// Get a restart configuration from the definition.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> GetAllLevelRestart()
        {
            // Produces one entry per num id in _lists, keyed by num id, each holding
            // GetLevelRestart's map of level key to zero-based restart value. A num whose abstract
            // definition is missing gets an empty map.
            Dictionary<string, Dictionary<string, string>> restartConfiguration = new Dictionary<string, Dictionary<string, string>>();

            foreach (KeyValuePair<string, Num> pair in _lists)
            {
                restartConfiguration[pair.Key] = GetLevelRestart(pair.Key);
            }

            return restartConfiguration;
        }

        /// <summary>
        /// Get a level override configuration from the definition.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> GetAllLevelOverwrite()
        {
            // Every num id in _lists gets an entry: the map from GetLevelOverwrite when it returns
            // one, otherwise an empty dictionary, so indexing the result by any key of _lists
            // finds a dictionary.
            Dictionary<string, Dictionary<string, string>> levelOverwrite = new Dictionary<string, Dictionary<string, string>>();

            foreach (KeyValuePair<string, Num> pair in _lists)
            {
                Num numList = pair.Value;
                string numId = pair.Key;

                Dictionary<string, string> numOverwriteDefinition = GetLevelOverwrite(numList, numId);
                if (numOverwriteDefinition != null)
                {
                    levelOverwrite[numId] = numOverwriteDefinition;
                }

                // Covers a null return from GetLevelOverwrite; the ContainsKey test leaves a
                // non-null result from the step above untouched.
                if (!levelOverwrite.ContainsKey(numId))
                {
                    levelOverwrite[numId] = new Dictionary<string, string>();
                }
            }

            return levelOverwrite;
        }

        /// <summary>
        /// Gets the level overwrite for a given list.
        /// </summary>
        /// <param name="numList">The document list.</param>
        /// <param name="numId">The num id.</param>
        /// <returns>
        /// A dictionary of list level overrides.
        /// </returns>
        private Dictionary<string, string> GetLevelOverwrite(Num numList, string numId)
        {
            // Stays null when neither the num itself nor a style-linked sibling num supplies
            // overrides; GetAllLevelOverwrite replaces null with an empty map.
            Dictionary<string, string> levelOverwrite = null;
            // A num flagged Override supplies its own LevelStartOverride, and the abstract
            // definition is not consulted.
            if (numList.Override)
            {
                levelOverwrite = numList.LevelStartOverride;
            }
            else
            {
                // GetAbstractNumIdByNumId also accepts an abstract id, and returns an empty string
                // when numId is in neither table.
                string numDataId = GetAbstractNumIdByNumId(numId);
                AbstractNum abstractNum;
                if (ListsDef.TryGetValue(numDataId, out abstractNum))
                {
                    foreach (var item in abstractNum.Levels.Values)
                    {
                        // Looks for a level whose paragraph style resolves, through its own num
                        // id, back to this same abstract definition. That style's num is another
                        // num sharing the definition, and its overrides are borrowed. A style with
                        // no num id resolves to an empty abstract id, which fails this test unless
                        // numDataId is empty as well.
                        if (!string.IsNullOrEmpty(item.PStyle) && GetAbstractNumIdByNumId(GetNumIdByStyleId(item.PStyle)) == numDataId)
                        {
                            string numIdByAbstractNumId = GetNumIdByStyleId(item.PStyle);
                            // An empty num id ends the whole search instead of moving on to the
                            // next level.
                            if (string.IsNullOrEmpty(numIdByAbstractNumId))
                                break;

                            Num overrideList;
                            if (_lists.TryGetValue(numIdByAbstractNumId, out overrideList))
                            {
                                // The first matching level in Levels enumeration order wins; later
                                // levels are not examined.
                                levelOverwrite = overrideList.LevelStartOverride;
                                break;
                            }
                        }
                    }
                }
            }

            return levelOverwrite;
        }

        /// <summary>
        /// Gets the level restart.
        /// </summary>
        /// <param name="numId">The number id.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetLevelRestart(string numId)
        {
            // Keys are level indexes as invariant strings; values are LvlRestart minus one, also
            // as strings. Levels without LvlRestart are left out.
            Dictionary<string, string> result = new Dictionary<string, string>();

            if (_lists.ContainsKey(numId))
            {
                Num num = _lists[numId];
                // An unknown num id and a num whose abstract definition is missing both yield an
                // empty map.
                if (!_listsDef.ContainsKey(num.AbstractNumId))
                {
                    return result;
                }

                AbstractNum abNum = _listsDef[num.AbstractNumId];
                // Only the keys "0" through "8" are probed; a level stored under any other key is
                // never reported.
                for (int i = 0; i < 9; i++)
                {
                    string ilvl = i.ToString(CultureInfo.InvariantCulture);
                    if (abNum.Levels.ContainsKey(ilvl))
                    {
                        Lvl level = abNum.Levels[i.ToString(CultureInfo.InvariantCulture)];
                        if (!string.IsNullOrEmpty(level.LvlRestart))
                        {
                            // Converts the one-based LvlRestart to zero-based: level "2" with
                            // LvlRestart "1" yields the pair ("2", "0"). Convert.ToInt32 throws
                            // FormatException on non-numeric text, and nothing here catches it.
                            result.Add(i.ToString(CultureInfo.InvariantCulture), (Convert.ToInt32(level.LvlRestart) - 1).ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the abstract num item.
        /// </summary>
        /// <param name="abstractNumId">The abstract num id.</param>
        /// <param name="levelsRequested">The levels requested.</param>
        /// <returns></returns>
        public string GetTextPatternByAbstractNumId(string abstractNumId, SortedList<string, string[]> levelsRequested)
        {
            // Stays empty when the abstract id is unknown.
            string textPattern = string.Empty;

            if (_listsDef.ContainsKey(abstractNumId))
            {
                AbstractNum abNum = _listsDef[abstractNumId];

                // A definition with no levels is treated as a link to a numbering style.
                // NumStyleLink is resolved from style to num id to abstract id, and the levels of
                // that definition are used instead.
                if (abNum.Levels == null || abNum.Levels.Count == 0)
                {
                    if(!string.IsNullOrEmpty(abNum.NumStyleLink))
                    {
                        string numId = GetNumIdByStyleId(abNum.NumStyleLink);
                        abstractNumId = GetAbstractNumIdByNumId(numId);
                        // If the link does not reach a known definition, abNum keeps the original
                        // level-less definition and rendering proceeds with it.
                        if(_listsDef.ContainsKey(abstractNumId))
                        {
                            abNum = _listsDef[abstractNumId];
                        }
                    }
                }

                // GetTextPattern fills levelsRequested in place, so the caller gets per-level
                // results in the arrays as well as the returned text.
                textPattern = GetTextPattern(this, abNum, levelsRequested);
            }

            return textPattern;
        }
        /// <summary>
        /// Gets the abstract num item.
        /// </summary>
        /// <param name="numId">The num id.</param>
        /// <param name="levelsRequested">The levels requested.</param>
        /// <returns></returns>
        public string GetTextPatternByNumId(string numId, SortedList<string, string[]> levelsRequested)
        {
            // Stays empty when the num id is unknown or its abstract definition is missing. Unlike
            // GetTextPatternByAbstractNumId, a level-less definition is not redirected through
            // NumStyleLink.
            string textPattern = string.Empty;

            if (_lists.ContainsKey(numId))
            {
                Num num = _lists[numId];
                if (_listsDef.ContainsKey(num.AbstractNumId))
                {
                    AbstractNum abNum = _listsDef[num.AbstractNumId];

                    textPattern = GetTextPattern(this, abNum, levelsRequested);
                }
            }

            return textPattern;
        }

        /// <summary>
        /// Gets the abstract num item.
        /// </summary>
        /// <param name="name">The List name or style Id.</param>
        /// <param name="levelsRequested">The levels requested.</param>
        /// <returns></returns>
        public string GetTextPatternByListName(string name, SortedList<string, string[]> levelsRequested)
        {
            // Tries name first as a definition Name, then as a style id.
            string textPattern = string.Empty;

            foreach (var item in _listsDef)
            {
                // The comparison is ordinal and case-sensitive. The first definition in _listsDef
                // enumeration order with a matching Name is used.
                if (string.CompareOrdinal(item.Value.Name, name) == 0)
                {
                    textPattern = GetTextPattern(this, item.Value, levelsRequested);
                    break;
                }
            }

            // An empty result, whether from no match or from a match that rendered nothing, falls
            // through to the style-id lookup.
            if (!string.IsNullOrEmpty(textPattern))
            {
                return textPattern;
            }

            // An unknown style gives an empty num id, which GetTextPatternByNumId turns into an
            // empty result.
            string numId = GetNumIdByStyleId(name);

            textPattern = GetTextPatternByNumId(numId, levelsRequested);

            return textPattern;
        }

        /// <summary>
        /// Gets the abstract num item.
        /// </summary>
        /// <param name="styleId">The style id.</param>
        /// <param name="levelsRequested">The levels requested.</param>
        /// <returns></returns>
        public string GetTextPatternByStyleId(string styleId, SortedList<string, string[]> levelsRequested)
        {
            // Stays empty when the style is unknown or no style in its BasedOn chain carries a
            // NumId.
            string textPattern = string.Empty;

            if (_styles.ContainsKey(styleId))
            {
                string numId;
                Style style = _styles[styleId];

                numId = style.NumId;
                // Uses the nearest NumId in the BasedOn chain. GetNumIdByStyleId and
                // GetListIdByStyleId repeat the same walk.
                while (string.IsNullOrEmpty(numId))
                {
                    if (string.IsNullOrEmpty(style.BasedOn) || !_styles.ContainsKey(style.BasedOn))
                    {
                        break;
                    }

                    style = _styles[style.BasedOn];
                    numId = style.NumId;
                }

                if (!string.IsNullOrEmpty(numId))
                {
                    textPattern = GetTextPatternByNumId(numId, levelsRequested);
                }
            }

            return textPattern;
        }

        /// <summary>
        /// Gets the level by style id.
        /// </summary>
        /// <param name="styleId">The style id.</param>
        /// <returns></returns>
        public string GetLevelByStyleId(string styleId)
        {
            // Returns the level key as a string, or "0" when nothing better is found. Side effect:
            // it may add NumberingIssues.CrossLinked to Issues.
            string level = string.Empty;

            if (_styles.ContainsKey(styleId))
            {
                Style style = _styles[styleId];

                string numId = style.NumId;
                level = style.Ilvl;
                // numId and level are resolved independently, each from the nearest style in the
                // chain that sets it, so they can come from different ancestors. Example: style X
                // sets Ilvl "2" but no NumId and its parent sets NumId "5", giving numId "5" with
                // level "2".
                while (string.IsNullOrEmpty(numId) || string.IsNullOrEmpty(level))
                {
                    if (string.IsNullOrEmpty(style.BasedOn) || !_styles.ContainsKey(style.BasedOn))
                    {
                        break;
                    }

                    style = _styles[style.BasedOn];
                    if (string.IsNullOrEmpty(numId))
                    {
                        numId = style.NumId;
                    }

                    if (string.IsNullOrEmpty(level))
                    {
                        level = style.Ilvl;
                    }
                }

                // A style tied to a list without an explicit level is treated as level "0".
                if (string.IsNullOrEmpty(level) && !string.IsNullOrEmpty(numId))
                {
                    level = "0";
                }

                // Cross-check: the list's abstract definition should name this exact style id as
                // the PStyle of the level just resolved.
                if (!string.IsNullOrEmpty(numId))
                {
                    string expectedLevel = string.Empty;
                    if (_lists.ContainsKey(numId))
                    {
                        string abstractNumId = _lists[numId].AbstractNumId;
                        if (_listsDef.ContainsKey(abstractNumId))
                        {
                            foreach (var pair in _listsDef[abstractNumId].Levels)
                            {
                                // Matches only the requested style id, ordinally. The ancestor
                                // that supplied numId or level is not considered.
                                if (string.CompareOrdinal(pair.Value.PStyle, styleId) == 0)
                                {
                                    expectedLevel = pair.Key;
                                    break;
                                }
                            }
                        }
                    }

                    // Records CrossLinked when no level names styleId, which includes a num or
                    // definition that is missing. It also records it when the named level differs
                    // from the resolved one, compared case-insensitively. Example: resolved level
                    // "1" with PStyle found on level "2" records the issue. The resolved level is
                    // still returned.
                    if (string.IsNullOrEmpty(expectedLevel) || string.Compare(level, expectedLevel, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        Issues.Add(NumberingIssues.CrossLinked);
                    }
                }
            }

            // An unknown style id also ends up returning "0".
            if (!string.IsNullOrEmpty(level))
            {
                return level;
            }

            return "0";
        }

        /// <summary>
        /// Gets the abstract num item.
        /// </summary>
        /// <param name="styleId">The style id.</param>
        /// <returns></returns>
        public string GetNumIdByStyleId(string styleId)
        {
            // Empty when the style is unknown or nothing in its BasedOn chain sets NumId. The
            // result is not checked against _lists.
            string numId = string.Empty;

            if (_styles.ContainsKey(styleId))
            {
                Style style = _styles[styleId];

                numId = style.NumId;
                while (string.IsNullOrEmpty(numId))
                {
                    if (string.IsNullOrEmpty(style.BasedOn) || !_styles.ContainsKey(style.BasedOn))
                    {
                        break;
                    }

                    style = _styles[style.BasedOn];
                    numId = style.NumId;
                }
            }

            return numId;
        }

        /// <summary>
        /// Gets the ListId From StyleId
        /// </summary>
        /// <param name="styleId">The style id.</param>
        /// <returns></returns>
        public string GetListIdByStyleId(string styleId)
        {
            // Same BasedOn walk as GetNumIdByStyleId, followed by one hop from num id to its
            // AbstractNumId. The result is the abstract definition id, or empty when either step
            // fails.
            string numId = string.Empty;
            string abstractNumId = string.Empty;
            if (_styles.ContainsKey(styleId))
            {
                Style style = _styles[styleId];
                numId = style.NumId;
                while (string.IsNullOrEmpty(numId))
                {
                    if (string.IsNullOrEmpty(style.BasedOn) || !_styles.ContainsKey(style.BasedOn))
                    {
                        break;
                    }

                    style = _styles[style.BasedOn];
                    numId = style.NumId;
                }
            }

            // Unlike GetNumIdByStyleId, a num id that is absent from _lists yields empty here.
            if (!string.IsNullOrEmpty(numId) && _lists.ContainsKey(numId))
            {
                abstractNumId = _lists[numId].AbstractNumId;
            }
            return abstractNumId;
        }

        /// <summary>
        /// Gets the left indent by numId and ilvl.
        /// </summary>
        /// <param name="numId">The numId.</param>
        /// <param name="ilvl">The ilvl.</param>
        /// <returns>
        /// A string with the amount of the left indentation.
        /// </returns>
        public Indent GetLeftIndentByNumIdAndIlvl(string numId, string ilvl)
        {
            // Each link of the chain, from num id to abstract id to level to Indent, is checked,
            // and a break at any point returns null. ilvl is matched as a string key such as "0".
            if (string.IsNullOrEmpty(numId))
            {
                return null;
            }

            if (!_lists.ContainsKey(numId))
            {
                return null;
            }

            string abstractNumId = _lists[numId].AbstractNumId;
            if (string.IsNullOrEmpty(abstractNumId))
            {
                return null;
            }

            if (!_listsDef.ContainsKey(abstractNumId))
            {
                return null;
            }

            if (!_listsDef[abstractNumId].Levels.ContainsKey(ilvl))
            {
                return null;
            }

            Lvl lvl = _listsDef[abstractNumId].Levels[ilvl];
            if (lvl.Indent == null)
            {
                return null;
            }

            return lvl.Indent;
        }

        /// <summary>
        /// Get the abstract num id.
        /// </summary>
        /// <param name="numId">The num Id or Abstract Num Id.</param>
        /// <returns></returns>
        public string GetAbstractNumIdByNumId(string numId)
        {
            // Accepts either kind of id: a num id maps to its AbstractNumId, and an abstract id
            // comes back unchanged. The num table is checked first, so an id in both resolves
            // through its num. Example: if "3" is a num pointing at abstract "7" and is also an
            // abstract id, the result is "7".
            if (_lists.ContainsKey(numId))
            {
                return _lists[numId].AbstractNumId;
            }

            if (_listsDef.ContainsKey(numId))
            {
                return numId;
            }

            // Empty when neither table holds the id.
            return string.Empty;
        }

        /// <summary>
        /// Get the put num Id by number.
        /// </summary>
        /// <param name="numName">The num name.</param>
        /// <returns></returns>
        public string GetAbstractNumIdByNumName(string numName)
        {
            // Returns the key of the first definition in enumeration order whose Name equals
            // numName by ordinal comparison, or empty when none matches.
            foreach (var pair in _listsDef)
            {
                if(pair.Value.Name == numName)
                {
                    return pair.Key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the num id.
        /// </summary>
        /// <param name="abstractNumId">The abstract num id.</param>
        /// <returns></returns>
        public string GetNumIdByAbstractNumId(string abstractNumId)
        {
            // Several nums may point at one abstract definition. Only the first in _lists
            // enumeration order is returned, or empty when none points at it.
            foreach (var pair in _lists)
            {
                if (pair.Value.AbstractNumId == abstractNumId)
                {
                    return pair.Key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the text pattern.
        /// </summary>
        /// <param name="numberingData">The numbering data.</param>
        /// <param name="listDef">The list definition.</param>
        /// <param name="levelsRequested">The levels requested.</param>
        /// <returns></returns>
        private static string GetTextPattern(NumberingFactory numberingData, AbstractNum listDef, SortedList<string, string[]> levelsRequested)
        {
            // Holds the text of the level rendered last. It ends as the template of the last key
            // in levelsRequested order that has a definition and a non-negative value.
            string textPatternResult = string.Empty;

            // levelsRequested maps a level key to a string array used as in/out slots. [0] is the
            // zero-based value to render, [1] receives that level's own formatted value, and [2]
            // receives the fully expanded template, so each array needs at least three elements.
            // levelDefinitions runs parallel to the keys by index, and a slot stays null for a
            // skipped or undefined level.
            Tuple<ENumberingPatternType, Lvl, int>[] levelDefinitions = new Tuple<ENumberingPatternType, Lvl, int>[levelsRequested.Count];

            for (int i = 0; i < levelsRequested.Count; i++)
            {
                string ilvl = levelsRequested.Keys[i];
                // int.Parse uses the current culture and throws on non-numeric text. This is the
                // index GetPattern consumes, so 0 renders as the first item.
                int startOrRequestedValue = int.Parse(levelsRequested.Values[i][0]);

                //skip negative numbers
                if (startOrRequestedValue < 0)
                {
                    // A negative value leaves the slot null and the level's arrays untouched, so
                    // levels that reference it fall back to whatever text its [1] already holds.
                    continue;
                }

                if (listDef.Levels.ContainsKey(ilvl))
                {
                    Lvl item = listDef.Levels[ilvl];

                    ENumberingPatternType numPatternType = item.NumberStyle;

                    // Item3 keeps the value as it was before GetPattern, which takes the value by
                    // ref and may increment it.
                    levelDefinitions[i] = new Tuple<ENumberingPatternType, Lvl, int>(numPatternType, item, startOrRequestedValue);

                    string lvlText = item.LvlText;

                    // Each "%n" placeholder in the template becomes an entry [n, "%n",
                    // replacement]; the replacement stays empty until filled below.
                    List<string[]> requestedTextDrivenLevels = GetTextDrivenRequestedLevels(lvlText);
                    for (int j = 0; j < requestedTextDrivenLevels.Count; j++)
                    {
                        string textDrivenLevelIndex;
                        // Placeholder digits are one-based and keys are zero-based, so "%1" refers
                        // to key "0".
                        textDrivenLevelIndex = (Convert.ToInt32(requestedTextDrivenLevels[j][0]) - 1).ToString(CultureInfo.InvariantCulture);
                        // A placeholder that names another level is filled from that level's
                        // request, and one that names the current level is computed in the else
                        // branch. A placeholder for a level that is not requested keeps an empty
                        // replacement and vanishes from the text. Example: "%1.%2" rendered for
                        // key "1" alone becomes "." followed by level 1's value.
                        if (ilvl != textDrivenLevelIndex)
                        {
                            if (levelsRequested.ContainsKey(textDrivenLevelIndex))
                            {
                                // The slot is read by key position; a level with no slot reuses
                                // the pattern held in the requested list.
                                Tuple<ENumberingPatternType, Lvl, int> referencedDefinition = levelDefinitions[levelsRequested.IndexOfKey(textDrivenLevelIndex)];
                                // Reuses the referenced level's stored [1] text unless that level
                                // is Roman and its type differs from the current one. In that case
                                // the referenced value is re-rendered with the current level's
                                // type. Example: a Numeric level whose parent is Roman at value 1
                                // shows the parent as "2". A level later in key order has no slot
                                // yet, so its existing [1] text is used.
                                if (referencedDefinition == null || (referencedDefinition.Item1 == numPatternType) || ((referencedDefinition.Item1 & ENumberingPatternType.Roman) != ENumberingPatternType.Roman))
                                {
                                    requestedTextDrivenLevels[j][2] = levelsRequested[textDrivenLevelIndex][1];
                                }
                                else
                                {
                                    // get the template text pattern for this level
                                    int tempElementIndex = referencedDefinition.Item3;
                                    // A copy is passed because GetPattern may increment its ref
                                    // argument, and the stored Item3 has to stay as it is.
                                    requestedTextDrivenLevels[j][2] = GetPattern(numPatternType, referencedDefinition.Item2, ref tempElementIndex);
                                }
                            }
                        }
                        else
                        {
                            // startOrRequestedValue itself goes in by ref, so for Ordinal and
                            // Numeric types it is one higher after this call.
                            string levelPattern = GetPattern(numPatternType, item, ref startOrRequestedValue);
                            requestedTextDrivenLevels[j][2] = levelPattern;
                            // Stores the level's own value in [1], where later levels that
                            // reference this one pick it up.
                            levelsRequested.Values[i][1] = levelPattern;
                        }
                    }

                    for (int j = 0; j < requestedTextDrivenLevels.Count; j++)
                    {
                        string requestedTextDriveLevelOriginalLevelTextPattern = requestedTextDrivenLevels[j][1];
                        string requestedTextDriveLevelReplacementLevelTextPattern = requestedTextDrivenLevels[j][2];
                        // For leading-zero types, only the first placeholder loses one leading
                        // zero, and only from text longer than one character: "05" becomes "5"
                        // while "0" stays. Later placeholders keep their padding.
                        if (j == 0 && (numPatternType & ENumberingPatternType.LeadingZeros) == ENumberingPatternType.LeadingZeros && requestedTextDriveLevelReplacementLevelTextPattern.Length > 1 && requestedTextDriveLevelReplacementLevelTextPattern[0] == '0')
                        {
                            // remove zero
                            requestedTextDriveLevelReplacementLevelTextPattern = requestedTextDriveLevelReplacementLevelTextPattern.Substring(1, requestedTextDriveLevelReplacementLevelTextPattern.Length - 1);
                        }

                        // Legal numbering turns each replacement back into an integer. The
                        // lowercased text is tried against the cardinal, ordinal, dashed-cardinal
                        // and numeric-cardinal tables. The Roman table is tried only when the
                        // current level is Roman, and the repeated-letter rule comes last. The
                        // first hit replaces the placeholder with that integer.
                        if (levelDefinitions[i].Item2.IsLgl)
                        {
                            string lvlTextReplacement = requestedTextDriveLevelReplacementLevelTextPattern.ToLower();
                            int lvlTextLegal;

                            if (DictionaryCardinal.TryGetValue(lvlTextReplacement, out lvlTextLegal))
                            {
                                lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, lvlTextLegal.ToString());
                                continue;
                            }
                            else if (DictionaryOrdinal.TryGetValue(lvlTextReplacement, out lvlTextLegal))
                            {
                                lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, lvlTextLegal.ToString());
                                continue;
                            }
                            else if (DictionaryCardinalDashed.TryGetValue(lvlTextReplacement, out lvlTextLegal))
                            {
                                lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, lvlTextLegal.ToString());
                                continue;
                            }
                            else if (DictionaryCardinalNumeric.TryGetValue(lvlTextReplacement, out lvlTextLegal))
                            {
                                lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, lvlTextLegal.ToString());
                                continue;
                            }
                            else if ((numPatternType & ENumberingPatternType.Roman) == ENumberingPatternType.Roman && DictionaryRomanNumbers.TryGetValue(lvlTextReplacement, out lvlTextLegal))
                            {
                                lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, lvlTextLegal.ToString());
                                continue;
                            }
                            else if (GetLegalRepresentationFromAlphaCharacters(lvlTextReplacement, out lvlTextLegal))
                            {
                                lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, lvlTextLegal.ToString());
                                continue;
                            }
                        }

                        //default
                        lvlText = lvlText.Replace(requestedTextDriveLevelOriginalLevelTextPattern, requestedTextDriveLevelReplacementLevelTextPattern);
                    }

                    // [2] receives the fully expanded template for this level.
                    levelsRequested.Values[i][2] = lvlText;

                    textPatternResult = lvlText;
                }
            }

            return textPatternResult;
        }

        /// <summary>
        /// Gets the legal representation value for alpha characters.
        /// </summary>
        /// <param name="alphaCharacters">The alpha characters.</param>
        /// <param name="lvlTextLegal">The LVL text legal.</param>
        /// <returns></returns>
        private static bool GetLegalRepresentationFromAlphaCharacters(string alphaCharacters, out int lvlTextLegal)
        {
            // Turns a run of one repeated letter into an integer. Null, empty, mixed letters, or a
            // letter missing from DictionaryAlphaCharacters return false with the out value 0.
            if (string.IsNullOrEmpty(alphaCharacters))
            {
                lvlTextLegal = 0;
                return false;
            }

            char firstCharacter = alphaCharacters[0];
            for (int i = 0; i < alphaCharacters.Length; i++)
            {
                if (firstCharacter != alphaCharacters[i])
                {
                    lvlTextLegal = 0;
                    return false;
                }
            }

            if (!DictionaryAlphaCharacters.TryGetValue(firstCharacter, out lvlTextLegal))
            {
                lvlTextLegal = 0;
                return false;
            }

            // Each extra repetition adds one full table length. A letter with table value v
            // repeated three times gives v + 2 * Count; with v = 2 and Count = 26 that is 54.
            if (alphaCharacters.Length > 1)
            {
                lvlTextLegal += ((alphaCharacters.Length - 1) * DictionaryAlphaCharacters.Count);
            }

            return true;
        }
        
        /// <summary>
        /// Gets the text pattern.
        /// </summary>
        /// <param name="patternType">Type of the pattern.</param>
        /// <param name="listLevel">The list level.</param>
        /// <param name="intRequestedLevelElementIndex">The int requested level element index.</param>
        /// <returns></returns>
        private static string GetPattern(ENumberingPatternType patternType, Lvl listLevel, ref int intRequestedLevelElementIndex)
        {
            // Flags are tested in a fixed order: Ordinal, Cardinal, Alpha, Numeric, Roman. Only
            // the first flag present is used, and a type carrying none of them yields an empty
            // string.
            string resultTextPatternString = string.Empty;

            //Ordinal
            if ((patternType & ENumberingPatternType.Ordinal) == ENumberingPatternType.Ordinal)
            {
                // Ordinal reads one past the given index and writes the shifted value back through
                // ref: index 0 reads ListOrdinal[1] and leaves the caller's value at 1.
                intRequestedLevelElementIndex = (intRequestedLevelElementIndex + 1);
                resultTextPatternString = GetListValue(ListOrdinal, intRequestedLevelElementIndex);

                // Mixedcase is tested before Uppercase, so a type with both flags gets title case,
                // not full capitals.
                if ((patternType & ENumberingPatternType.Mixedcase) == ENumberingPatternType.Mixedcase)
                {
                    resultTextPatternString = CapitalizeString(resultTextPatternString);
                }
                else if ((patternType & ENumberingPatternType.Uppercase) == ENumberingPatternType.Uppercase)
                {
                    resultTextPatternString = resultTextPatternString.ToUpper();
                }
            }
            //Cardinal
            else if ((patternType & ENumberingPatternType.Cardinal) == ENumberingPatternType.Cardinal)
            {
                // Cardinal reads the index unshifted and leaves the ref value alone. It reads
                // ListCardinalNumeric when Numeric is also set and ListCardinal otherwise.
                resultTextPatternString = (patternType & ENumberingPatternType.Numeric) == ENumberingPatternType.Numeric
                    ? GetListValue(ListCardinalNumeric, intRequestedLevelElementIndex)
                    : GetListValue(ListCardinal, intRequestedLevelElementIndex);

                if ((patternType & ENumberingPatternType.Mixedcase) == ENumberingPatternType.Mixedcase)
                {
                    resultTextPatternString = CapitalizeString(resultTextPatternString);
                }
                else if ((patternType & ENumberingPatternType.Uppercase) == ENumberingPatternType.Uppercase)
                {
                    resultTextPatternString = resultTextPatternString.ToUpper();
                }
            }
            //Alpha
            else if ((patternType & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha)
            {
                // Alpha has no Mixedcase branch; only Uppercase changes its case.
                resultTextPatternString = GetListValue(ListAlphaCharacters, intRequestedLevelElementIndex);

                if ((patternType & ENumberingPatternType.Uppercase) == ENumberingPatternType.Uppercase)
                {
                    resultTextPatternString = resultTextPatternString.ToUpper();
                }
            }
            //Numeric
            else if ((patternType & ENumberingPatternType.Numeric) == ENumberingPatternType.Numeric)
            {
                // Numeric shows the one-based value and writes it back through ref. Index 0 gives
                // "1", or "01" with LeadingZeros. Padding stops at two digits, so index 9 gives
                // "10" either way.
                intRequestedLevelElementIndex = (intRequestedLevelElementIndex + 1);
                resultTextPatternString = (patternType & ENumberingPatternType.LeadingZeros) == ENumberingPatternType.LeadingZeros
                    ? intRequestedLevelElementIndex.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')
                    : intRequestedLevelElementIndex.ToString(CultureInfo.InvariantCulture);
            }
            //Roman
            else if ((patternType & ENumberingPatternType.Roman) == ENumberingPatternType.Roman)
            {
                // Roman reads the list at the unshifted index, so index 0 is the first entry.
                resultTextPatternString = GetListValue(ListRomanNumbers, intRequestedLevelElementIndex);
                if ((patternType & ENumberingPatternType.Uppercase) == ENumberingPatternType.Uppercase)
                {
                    resultTextPatternString = resultTextPatternString.ToUpper();
                }
            }

            return resultTextPatternString;
        }

        /// <summary>
        /// Gets the requested level from text pattern.
        /// </summary>
        /// <param name="lvlText">The LVL text.</param>
        /// <returns></returns>
        private static List<string[]> GetTextDrivenRequestedLevels(string lvlText)
        {
            //string[3] iLvl, originalRequestedText, replacementText    
            List<string[]> result = new List<string[]>();

            int startIndex = 0;
            while (startIndex < lvlText.Length)
            {
                // find next ascii code 37("%") index
                int currentRequestedLevelPatternStartIndex = lvlText.IndexOf('%', startIndex);

                //no more requests, return result
                if (currentRequestedLevelPatternStartIndex < 0)
                    break;

                string[] requestedTextDrivenLevel = new string[3];
                requestedTextDrivenLevel[0] = (lvlText)[currentRequestedLevelPatternStartIndex + 1].ToString(CultureInfo.InvariantCulture);
                requestedTextDrivenLevel[1] = lvlText.Substring(currentRequestedLevelPatternStartIndex, 2);
                requestedTextDrivenLevel[2] = string.Empty;
                result.Add(requestedTextDrivenLevel);

                startIndex = currentRequestedLevelPatternStartIndex + 1;
            }

            return result;
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private static string GetListValue(List<string> list, int index)
        {
            // There is no wrap-around: an index at or past the end throws
            // ArgumentOutOfRangeException.
            return list[index];
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private static string GetListValue(List<char> list, int index)
        {
            // Past the end of the list, the sequence restarts with each letter repeated once more
            // per pass. With 26 entries, index 0 gives list[0] once, and index 27 reduces to 1
            // over two passes, giving list[1] twice.
            int biteMark = list.Count;
            int outterLoopIterations = 1;
            while (index >= biteMark)
            {
                index -= biteMark;
                outterLoopIterations++;
            }

            StringBuilder builder = new StringBuilder();
            // Appends the same letter until the pass count is reached, so the result is always one
            // letter repeated, never a mix.
            while (builder.Length < outterLoopIterations)
            {
                builder.Append(list[index]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Capitalizes the string.
        /// </summary>
        /// <param name="stringToCapitalize">The string to capitalize.</param>
        /// <returns></returns>
        private static string CapitalizeString(string stringToCapitalize)
        {
            // Title-cases the text: it lowercases everything, then uppercases the first non-space
            // character and each character that follows a Characters.Space. Only that character
            // starts a new word, so "twenty-first" becomes "Twenty-first". Null, empty or
            // whitespace-only input gives an empty string.
            StringBuilder capatializedString = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(stringToCapitalize))
            {
                stringToCapitalize = stringToCapitalize.ToLower();
                bool capNext = true;
                for (int i = 0; i < stringToCapitalize.Length; i++)
                {
                    char ch = stringToCapitalize[i];
                    // Repeated spaces each set capNext again, so the next non-space character is
                    // still the one capitalised.
                    if (capNext && ch != Characters.Space)
                    {
                        capatializedString.Append(Char.ToUpper(ch));
                        capNext = false;
                    }
                    else
                    {
                        if (ch == Characters.Space)
                        {
                            capNext = true;
                        }
                        capatializedString.Append(ch);
                    }
                }                
            }

            return capatializedString.ToString();
        }

        /// <summary>
        /// Gets the list numbering key words.
        /// </summary>
        /// <value>
        /// The list numbering key words.
        /// </value>
        public static List<string> ListNumberingKeyWords
        {
            get
            {
                // The lock covers only the if-statement that builds the list; the return reads the
                // field after the lock is released. The list is copied once from the full keyword
                // set in its enumeration order, so changes made later to the set are not
                // reflected.
                lock (_tablesLock)
                if (_listNumberingKeyWords == null)
                {
                    _listNumberingKeyWords = new List<string>();
                    // HashSetNumberingKeyWords takes _tablesLock again on this thread. Monitor
                    // locks are reentrant, so the nested acquisition does not block.
                    foreach (string normalizedKeyword in HashSetNumberingKeyWords)
                    {
                        _listNumberingKeyWords.Add(normalizedKeyword);
                    }
                }

                return _listNumberingKeyWords;
            }
        }

        /// <summary>
        /// Gets the hashset numbering key words singular.
        /// </summary>
        /// <value>
        /// The hashset numbering key words singular.
        /// </value>
        public static HashSet<string> HashSetNumberingKeyWordsSingular
        {
            get
            {
                lock (_tablesLock)
                if (_hashsetNumberingKeyWordsSingular == null)
                {
                    // A case-insensitive ordinal set of nouns and abbreviations, many also listed
                    // with "sub-" and "sub" prefixes, plus the section sign. Lookups ignore case,
                    // so "Section" and "SECTION" both match.
                    _hashsetNumberingKeyWordsSingular = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                    {
                      "addendum"
                    , "annex"
                    , "annexure"
                    , "appendix"
                    , "article"
                    , "attachment"
                    , "book"
                    , "ch"
                    , "chapter"
                    , "clause"
                    , "equation"
                    , "exhibit"
                    , "item"
                    , "figure"
                    , "para"
                    , "paragraph"
                    , "part"
                    , "pt"
                    , "sch"
                    , "schedule"
                    , "section"
                    , "ss"
                    , "table"
                    , "title"
                    , "sub-addendum"
                    , "sub-annex"
                    , "sub-annexure"
                    , "sub-appendix"
                    , "sub-article"
                    , "sub-attachment"
                    , "sub-book"
                    , "sub-ch"
                    , "sub-chapter"
                    , "sub-clause"
                    , "sub-equation"
                    , "sub-exhibit"
                    , "sub-figure"
                    , "sub-para"
                    , "sub-paragraph"
                    , "sub-part"
                    , "sub-pt"
                    , "sub-sch"
                    , "sub-schedule"
                    , "sub-section"
                    , "sub-table"
                    , "sub-title"
                    , "sub"
                    , "subaddendum"
                    , "subannex"
                    , "subannexure"
                    , "subappendix"
                    , "subarticle"
                    , "subattachment"
                    , "subbook"
                    , "subchapter"
                    , "subclause"
                    , "subequation"
                    , "subexhibit"
                    , "subfigure"
                    , "subpara"
                    , "subparagraph"
                    , "subpart"
                    , "subschedule"
                    , "subsection"
                    , "subtable"
                    , "subtitle"
                    , Characters.SectionChar.ToString(CultureInfo.InvariantCulture)
                    };
                }

                return _hashsetNumberingKeyWordsSingular;
            }
        }

        /// <summary>
        /// Gets the hashset numbering key words plural.
        /// </summary>
        /// <value>
        /// The hashset numbering key words plural.
        /// </value>
        public static HashSet<string> HashSetNumberingKeyWordsPlural
        {
            get
            {
                lock (_tablesLock)
                if (_hashsetNumberingKeyWordsPlural == null)
                {
                    // Built in a local and assigned to the field only after the doubled section
                    // sign is added, so the field never holds a set without that entry.
                    HashSet<string> hashsetNumberingKeyWordsPlural = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                    {
                      "addendums"
                    , "annexes"
                    , "annexures"
                    , "appendices"
                    , "appendixes"
                    , "articles"
                    , "attachments"
                    , "books"
                    , "chapters"
                    , "clauses"
                    , "equations"
                    , "exhibits"
                    , "items"
                    , "figures"
                    , "paras"
                    , "paragraphs"
                    , "parts"
                    , "schedules"
                    , "sections"
                    , "tables"
                    , "titles"
                    , "sub-addendums"
                    , "sub-annexes"
                    , "sub-annexures"
                    , "sub-appendices"
                    , "sub-appendixes"
                    , "sub-articles"
                    , "sub-attachments"
                    , "sub-books"
                    , "sub-chapters"
                    , "sub-clauses"
                    , "sub-equations"
                    , "sub-exhibits"
                    , "sub-figures"
                    , "sub-paras"
                    , "sub-paragraphs"
                    , "sub-parts"
                    , "sub-schedules"
                    , "sub-sections"
                    , "sub-tables"
                    , "sub-titles"
                    , "subaddendums"
                    , "subannexes"
                    , "subannexures"
                    , "subappendices"
                    , "subappendixes"
                    , "subarticles"
                    , "subattachments"
                    , "subbooks"
                    , "subchapters"
                    , "subclauses"
                    , "subequations"
                    , "subexhibits"
                    , "subfigures"
                    , "subparas"
                    , "subparagraphs"
                    , "subparts"
                    , "subschedules"
                    , "subsections"
                    , "subtables"
                    , "subtitles"
                    };

                    hashsetNumberingKeyWordsPlural.Add(Characters.SectionChar.ToString(CultureInfo.InvariantCulture) + Characters.SectionChar.ToString(CultureInfo.InvariantCulture));
                    _hashsetNumberingKeyWordsPlural = hashsetNumberingKeyWordsPlural;
                }

                return _hashsetNumberingKeyWordsPlural;
            }
        }

        /// <summary>
        /// Gets the hashtables numbering key words.
        /// </summary>
        /// <value>
        /// The hashtables numbering key words.
        /// </value>
        public static HashSet<string> HashSetNumberingKeyWords
        {
            get
            {
                lock (_tablesLock)
                if (_hashsetNumberingKeyWords == null)
                {
                    // Built in stages, each adding variants of what came before: the singular and
                    // plural words, then hyphen and space substitutions, then possessive forms,
                    // then quote substitutions. Comparison ignores case throughout.
                    _hashsetNumberingKeyWords = new HashSet<string>(HashSetNumberingKeyWordsSingular, StringComparer.OrdinalIgnoreCase);
                    _hashsetNumberingKeyWords.UnionWith(HashSetNumberingKeyWordsPlural);

                    //loop through the keywords and add keywords for each possible hyphen
                    foreach (var hyphen in Characters.HashsetHyphens)
                    {
                        // Substitutions are applied only to the base singular and plural sets,
                        // never to the growing set. A word therefore gets a hyphen variant or a
                        // space variant but never both combined. Words without Characters.Hyphen
                        // come through unchanged and merge as duplicates.
                        foreach (var noun in HashSetNumberingKeyWordsSingular)
                        {
                            string keywordToAdd = noun.Replace(Characters.Hyphen, hyphen);
                            _hashsetNumberingKeyWords.Add(keywordToAdd);
                        }

                        foreach (var noPlurals in HashSetNumberingKeyWordsPlural)
                        {
                            string keywordToAdd = noPlurals.Replace(Characters.Hyphen, hyphen);
                            _hashsetNumberingKeyWords.Add(keywordToAdd);
                        }
                    }

                    //loop through the keywords an add keywords for each space character
                    foreach (char space in Characters.HashsetSpaces)
                    {
                        foreach (var noun in HashSetNumberingKeyWordsSingular)
                        {
                            // Every occurrence of Characters.Space is swapped; keywords without it
                            // add nothing new.
                            string keywordToAdd = noun.Replace(Characters.Space, space);
                            _hashsetNumberingKeyWords.Add(keywordToAdd);
                        }

                        foreach (var noPlurals in HashSetNumberingKeyWordsPlural)
                        {
                            string keywordToAdd = noPlurals.Replace(Characters.Space, space);
                            _hashsetNumberingKeyWords.Add(keywordToAdd);
                        }
                    }

                    //Create the posessive version of each keyword
                    HashSet<string> hashsetNumberingKeyWordsPosessives = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    // Possessives go into a separate set because adding to
                    // _hashsetNumberingKeyWords while enumerating it would throw
                    // InvalidOperationException. They include the hyphen and space variants, which
                    // were added first.
                    foreach (var item in _hashsetNumberingKeyWords)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            var trimKeyword = item.TrimEnd();
                            if (trimKeyword.Length > 0)
                            {
                                // The last character after trailing whitespace is trimmed decides
                                // the form: "sections" becomes "sections'" and "section" becomes
                                // "section's".
                                if (char.ToLower(trimKeyword[trimKeyword.Length - 1]) == 's')
                                {
                                    hashsetNumberingKeyWordsPosessives.Add(trimKeyword + "'"); //add the posessive version
                                }
                                else
                                {
                                    hashsetNumberingKeyWordsPosessives.Add(trimKeyword + "'s"); //add the posessive version
                                }
                            }
                        }
                    }

                    _hashsetNumberingKeyWords.UnionWith(hashsetNumberingKeyWordsPosessives);

                    //start a new hashset to populate with reversed quote values.
                    HashSet<string> quoteKeyWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    
                    //loop through quote characters.
                    foreach (var quoteCharacter in Characters.HashsetSingleQuotes)
                    {
                        //loop through all the existing keyword version and replace the single quote character with the quote character defined        
                        foreach (var singleQuoteKeyWord in _hashsetNumberingKeyWords)
                        {
                            // This stage runs last, so it varies the apostrophe in the possessives
                            // just added: each Characters.Quote is replaced by every character in
                            // HashsetSingleQuotes. Entries without Characters.Quote produce copies
                            // already in the set.
                            string newQuotekeyword = singleQuoteKeyWord.Replace(Characters.Quote, quoteCharacter); //replace the single quote with the new quotecharacter
                            quoteKeyWords.Add(newQuotekeyword);
                        }
                    }

                    _hashsetNumberingKeyWords.UnionWith(quoteKeyWords);
                }

                return _hashsetNumberingKeyWords;
            }
        }

        //============================================================================================
        //
        //ReferenceTrigger
        //
        //============================================================================================

        /// <summary>
        /// Gets the sentence ending or breaking characters.
        /// </summary>
        /// <value>
        /// The sentence ending or breaking characters.
        /// </value>
        private static Hashtable HashtableSentenceEndingOrBreakingCharacters
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableSentenceEndingOrBreakingCharacters == null)
                {
                    // Keys are boxed char values, so a lookup has to pass a char; a one-character
                    // string such as "." does not equal the char key. Every value is true.
                    _hashtableSentenceEndingOrBreakingCharacters = new Hashtable
                    {
                          { '.', true }
                        , { ',', true }
                        , { ':', true }
                        , { '!', true }
                        , { '?', true }
                        , { ';', true }
                    };
                }

                return _hashtableSentenceEndingOrBreakingCharacters;
            }
        }

        /// <summary>
        /// Gets the reference key words.
        /// </summary>
        /// <value>
        /// The reference key words.
        /// </value>
        public static Hashtable HashtableReferenceKeyWords
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableReferenceKeyWords == null)
                {
                    // Uses the default Hashtable comparer, so lookups are case-sensitive and must
                    // match the lower-case entries. Values are null, so membership needs
                    // ContainsKey or Contains, because the indexer returns null for both present
                    // and missing keys. Add throws ArgumentException on a duplicate key, so
                    // listing a word twice makes the getter throw.
                    _hashtableReferenceKeyWords = new Hashtable();
                    _hashtableReferenceKeyWords.Add("order", null);
                    _hashtableReferenceKeyWords.Add("orders", null);
                    _hashtableReferenceKeyWords.Add("code", null);
                    _hashtableReferenceKeyWords.Add("codes", null);
                    _hashtableReferenceKeyWords.Add("form", null);
                    _hashtableReferenceKeyWords.Add("forms", null);
                    _hashtableReferenceKeyWords.Add("class", null);
                    _hashtableReferenceKeyWords.Add("classes", null);
                    _hashtableReferenceKeyWords.Add("rule", null);
                    _hashtableReferenceKeyWords.Add("rules", null);
                    _hashtableReferenceKeyWords.Add("directive", null);
                    _hashtableReferenceKeyWords.Add("directives", null);
                    _hashtableReferenceKeyWords.Add("treas", null);
                    _hashtableReferenceKeyWords.Add("reg", null);
                    _hashtableReferenceKeyWords.Add("regulation", null);
                    _hashtableReferenceKeyWords.Add("regulations", null);
                    _hashtableReferenceKeyWords.Add("draft", null);
                    _hashtableReferenceKeyWords.Add("drafts", null);
                    _hashtableReferenceKeyWords.Add("ss", null);
                    _hashtableReferenceKeyWords.Add("s", null);
                    _hashtableReferenceKeyWords.Add(Characters.SectionChar.ToString(CultureInfo.InvariantCulture), null);
                }

                return _hashtableReferenceKeyWords;
            }
        }

        /// <summary>
        /// Gets the reference trigger locator above.
        /// </summary>
        /// <value>
        /// The reference trigger locator above.
        /// </value>
        public static Hashtable HashtableReferenceTriggerLocatorAbove
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableReferenceTriggerLocatorAbove == null)
                {
                    // A single-entry table with a null value; test it with ContainsKey,
                    // case-sensitively.
                    _hashtableReferenceTriggerLocatorAbove = new Hashtable();
                    _hashtableReferenceTriggerLocatorAbove.Add("above", null);
                }

                return _hashtableReferenceTriggerLocatorAbove;
            }
        }

        /// <summary>
        /// Gets the hashtable below trigger words.
        /// </summary>
        /// <value>
        /// The reference trigger locator below.
        /// </value>
        public static Hashtable HashtableReferenceTriggerLocatorBelow
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableReferenceTriggerLocatorBelow == null)
                {
                    // The counterpart of HashtableReferenceTriggerLocatorAbove; the same
                    // case-sensitive ContainsKey test applies.
                    _hashtableReferenceTriggerLocatorBelow = new Hashtable();
                    _hashtableReferenceTriggerLocatorBelow.Add("below", null);
                }

                return _hashtableReferenceTriggerLocatorBelow;
            }
        }

        //============================================================================================
        //
        //Numbering
        //
        //============================================================================================

        /// <summary>
        /// Gets the hashtable numbering double punctuation.
        /// </summary>
        /// <value>
        /// The hashtable numbering double punctuation.
        /// </value>
        public static Hashtable HashtableNumberingDoublePunctuation
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableNumberingDoublePunctuation == null)
                {
                    // Keys are opening bracket strings and values their closing partners, so the
                    // closer is found by indexing with the opener. Both keys and values are
                    // strings, not chars.
                    _hashtableNumberingDoublePunctuation = new Hashtable();
                    _hashtableNumberingDoublePunctuation.Add("<", ">");
                    _hashtableNumberingDoublePunctuation.Add("\u0028", "\u0029");
                    _hashtableNumberingDoublePunctuation.Add("[", "]");
                    _hashtableNumberingDoublePunctuation.Add("\u007b", "\u007d");
                }

                return _hashtableNumberingDoublePunctuation;
            }
        }

        /// <summary>
        /// Gets the hashtable numbering double space required.
        /// </summary>
        /// <value>
        /// The hashtable numbering double space required.
        /// </value>
        public static Hashtable HashtableNumberingDoubleSpaceRequired
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableNumberingDoubleSpaceRequired == null)
                {
                    // Only a comma is listed. The value is null, so membership is tested with
                    // ContainsKey on a string key.
                    _hashtableNumberingDoubleSpaceRequired = new Hashtable();
                    _hashtableNumberingDoubleSpaceRequired.Add(",", null);

                }

                return _hashtableNumberingDoubleSpaceRequired;
            }
        }

        /// <summary>
        /// Named list typed
        /// </summary>
        public static string NameListTypedCentered = "MsEE_CENTERED_";

        /// <summary>
        /// Gets the font attributes.
        /// </summary>
        /// <param name="abstractNumId">The abstract num id.</param>
        /// <param name="ilvl">The ilvl.</param>
        /// <returns></returns>
        public FontAttributesWithOffState GetPatternFontAttributes(string abstractNumId, int ilvl)
        {
            // Returns null at each missing link: an empty id, an unknown abstract id, or no level
            // stored under the invariant string form of ilvl, so 2 looks up key "2".
            if (string.IsNullOrEmpty(abstractNumId))
            {
                return null;
            }

            if (!_listsDef.ContainsKey(abstractNumId))
            {
                return null;
            }

            if (!_listsDef[abstractNumId].Levels.ContainsKey(ilvl.ToString(CultureInfo.InvariantCulture)))
            {
                return null;
            }

            Lvl level = _listsDef[abstractNumId].Levels[ilvl.ToString(CultureInfo.InvariantCulture)];

            // Covers a null entry stored in the Levels dictionary under an existing key.
            if (level != null)
            {
                return level.Attributes;
            }

            return null;
        }
    }
}
