/*
 * Builds shared lookup tables for number-word recognition on first use, keeps per-instance
 * registries of list definitions, lists and styles keyed by id, and resolves a style id to font,
 * color, size and indent values. Each resolver starts at the named style and walks its BasedOn
 * chain, using a visited set so that a cyclic chain ends. It then falls back to the default style
 * of the requested type and, for sizes, to the style stored under DocumentDefaultsStyleId. Font
 * effects, font styles and underline styles are cached per id on first lookup.
 * CreateBuildInListDefs fills the same registries that AddListDef and AddList update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// ReSharper disable once CheckNamespace
namespace Symenex.DocumentAnalysis.Core.Common
{
    public partial class NumberingFactory
    {
        // Latin alphabet dictionary
        public static Dictionary<char, int> DictionaryAlphaCharacters
        {
            get
            {
                // The lazy setup here and in the other static tables runs under _tablesLock, so two
                // threads making the first call at once cannot build the table twice or see it half
                // filled.
                lock (_tablesLock)
                if (_dictionaryAlphaCharacters == null)
                {
                    // Keys are lowercase only, and the default char comparer is exact, so 'C' is
                    // not found while 'c' maps to 3. Values are 1-based alphabet positions, from
                    // 'a' at 1 through 'z' at 26.
                    _dictionaryAlphaCharacters = new Dictionary<char, int>();

                    _dictionaryAlphaCharacters.Add('a', 1);
                    _dictionaryAlphaCharacters.Add('b', 2);
                    _dictionaryAlphaCharacters.Add('c', 3);
                    _dictionaryAlphaCharacters.Add('d', 4);
                    _dictionaryAlphaCharacters.Add('e', 5);
                    _dictionaryAlphaCharacters.Add('f', 6);
                    _dictionaryAlphaCharacters.Add('g', 7);
                    _dictionaryAlphaCharacters.Add('h', 8);
                    _dictionaryAlphaCharacters.Add('i', 9);
                    _dictionaryAlphaCharacters.Add('j', 10);
                    _dictionaryAlphaCharacters.Add('k', 11);
                    _dictionaryAlphaCharacters.Add('l', 12);
                    _dictionaryAlphaCharacters.Add('m', 13);
                    _dictionaryAlphaCharacters.Add('n', 14);
                    _dictionaryAlphaCharacters.Add('o', 15);
                    _dictionaryAlphaCharacters.Add('p', 16);
                    _dictionaryAlphaCharacters.Add('q', 17);
                    _dictionaryAlphaCharacters.Add('r', 18);
                    _dictionaryAlphaCharacters.Add('s', 19);
                    _dictionaryAlphaCharacters.Add('t', 20);
                    _dictionaryAlphaCharacters.Add('u', 21);
                    _dictionaryAlphaCharacters.Add('v', 22);
                    _dictionaryAlphaCharacters.Add('w', 23);
                    _dictionaryAlphaCharacters.Add('x', 24);
                    _dictionaryAlphaCharacters.Add('y', 25);
                    _dictionaryAlphaCharacters.Add('z', 26);
                }
                return _dictionaryAlphaCharacters;
            }
        }

        public static List<string> ListRomanNumbers
        {
            get
            {
                lock (_tablesLock)
                if (_listRomanNumbers == null)
                {
                    // Holds the keys of DictionaryRomanNumbers in that dictionary's enumeration
                    // order; the values are dropped, so callers get only the written forms to
                    // match against.
                    _listRomanNumbers = new List<string>();
                    foreach (var value in DictionaryRomanNumbers)
                    {
                        _listRomanNumbers.Add(value.Key);
                    }
                }
                return _listRomanNumbers;
            }
        }

        public static List<string> ListCardinalNumeric
        {
            get
            {
                lock (_tablesLock)
                if (_listOrdinalNumeric == null)
                {
                    // Filled from the keys of DictionaryCardinalNumeric and stored in
                    // _listOrdinalNumeric, which is the field this property returns, so the
                    // property and that field name one table.
                    _listOrdinalNumeric = new List<string>();
                    foreach (var value in DictionaryCardinalNumeric)
                    {
                        _listOrdinalNumeric.Add(value.Key);
                    }
                }

                return _listOrdinalNumeric;
            }
        }

        public static List<string> ListCardinal
        {
            get
            {
                lock (_tablesLock)
                if (_listOrdinal == null)
                {
                    // ListCardinal fills and returns _listOrdinal from the keys of
                    // DictionaryCardinal; CardinalAtoms reads this list to build its atom table.
                    _listOrdinal = new List<string>();
                    foreach (var value in DictionaryCardinal)
                    {
                        _listOrdinal.Add(value.Key);
                    }
                }

                return _listOrdinal;
            }
        }

        public static List<string> ListOrdinal
        {
            get
            {
                lock (_tablesLock)
                if (_listCardinal == null)
                {
                    // ListOrdinal fills and returns _listCardinal from the keys of
                    // DictionaryOrdinal; OrdinalAtoms reads this list to build its atom table.
                    _listCardinal = new List<string>();
                    foreach (var value in DictionaryOrdinal)
                    {
                        _listCardinal.Add(value.Key);
                    }
                }

                return _listCardinal;
            }
        }

        public static List<char> ListAlphaCharacters
        {
            get
            {
                lock (_tablesLock)
                if (_listAlphaCharacters == null)
                {
                    // Reading DictionaryAlphaCharacters here takes _tablesLock a second time on
                    // the same thread. C# lock allows this because monitors are re-entrant, so
                    // building this list cannot deadlock on its own source table.
                    _listAlphaCharacters = new List<char>();
                    foreach (var value in DictionaryAlphaCharacters)
                    {
                        _listAlphaCharacters.Add(value.Key);
                    }
                }

                return _listAlphaCharacters;
            }
        }

        public static Hashtable CharactersExcluded
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableCharactersExcluded == null)
                {
                    // Only the keys matter: each value is null and callers test membership.
                    // Hashtable.Add throws ArgumentException on a repeated key, so each constant
                    // from Characters added here must differ from every other entry in this table.
                    _hashtableCharactersExcluded = new Hashtable();
                    _hashtableCharactersExcluded.Add(Characters.Quote, null);
                    _hashtableCharactersExcluded.Add(Characters.QuoteDblQOpen, null);
                    _hashtableCharactersExcluded.Add(Characters.QuoteDblQClose, null);
                    _hashtableCharactersExcluded.Add(Characters.QuoteDblOpen, null);
                    _hashtableCharactersExcluded.Add('@', null);
                    _hashtableCharactersExcluded.Add('&', null);
                    _hashtableCharactersExcluded.Add('%', null);
                    _hashtableCharactersExcluded.Add(Characters.Pund, null);
                    _hashtableCharactersExcluded.Add(Characters.Euro, null);
                    _hashtableCharactersExcluded.Add(Characters.Yen, null);
                    _hashtableCharactersExcluded.Add(Characters.UsDollar, null);
                    _hashtableCharactersExcluded.Add(Characters.Coma, null);
                    _hashtableCharactersExcluded.Add('=', null);
                    _hashtableCharactersExcluded.Add('+', null);
                    _hashtableCharactersExcluded.Add(';', null);
                    _hashtableCharactersExcluded.Add('<', null);
                    _hashtableCharactersExcluded.Add('>', null);
                    _hashtableCharactersExcluded.Add(':', null);
                    _hashtableCharactersExcluded.Add('/', null);
                }

                return _hashtableCharactersExcluded;
            }
        }

        private static void LoadAtoms(Hashtable hashtableAtoms, List<string> listWrittenNumbers)
        {
            // Fills hashtableAtoms with every distinct word atom of every written number in
            // listWrittenNumbers. Space atoms are skipped, and ContainsKey guards each Add, so
            // atoms repeated across entries do no harm. For entries at list positions 21 through
            // 99, the atoms are also joined with hyphens in place of spaces and added as one key:
            // atoms x, space, y give the keys x, y and x-y. The range is by index into the list,
            // so the result depends on the list holding its entries in a fixed order.
            for (int i = 0; i < listWrittenNumbers.Count; i++)
            {
                List<string> atoms = NumberingElement.ParseStringIntoWordStrings(listWrittenNumbers[i]);
                for (int index = 0; index < atoms.Count; index++)
                {
                    string atomItem = atoms[index];
                    // Characters.Space is turned into a one-character string so it can be compared
                    // with the string atoms; the invariant culture keeps that conversion
                    // independent of the current culture.
                    if (atomItem != Characters.Space.ToString(CultureInfo.InvariantCulture) && !hashtableAtoms.ContainsKey(atomItem))
                    {
                        hashtableAtoms.Add(atomItem, null);
                    }
                }
                if (i >= 21 && i <= 99)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int k = 0; k < atoms.Count; k++)
                    {
                        if (atoms[k] == Characters.Space.ToString(CultureInfo.InvariantCulture))
                        {
                            sb.Append(Characters.Hyphen);
                        }
                        else
                        {
                            sb.Append(atoms[k]);
                        }
                    }
                    // An entry whose only atom is x yields x again here, and the ContainsKey check
                    // then skips it; only entries with space atoms add a new hyphenated key.
                    string hyphenatedAtom = sb.ToString();
                    if (!hashtableAtoms.ContainsKey(hyphenatedAtom))
                    {
                        hashtableAtoms.Add(hyphenatedAtom, null);
                    }
                }
            }
        }

        public static Hashtable CardinalAtoms
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableOrdinalAtoms == null)
                {
                    // Built from ListCardinal, then millionth and billionth are added when the
                    // list did not produce them. Contains on a Hashtable tests keys, the same as
                    // ContainsKey.
                    _hashtableOrdinalAtoms = new Hashtable();
                    LoadAtoms(_hashtableOrdinalAtoms, ListCardinal);
                    if (!_hashtableOrdinalAtoms.Contains("millionth"))
                    {
                        _hashtableOrdinalAtoms.Add("millionth", null);
                    }
                    if (!_hashtableOrdinalAtoms.Contains("billionth"))
                    {
                        _hashtableOrdinalAtoms.Add("billionth", null);
                    }
                }
                return _hashtableOrdinalAtoms;
            }
        }

        public static Hashtable CardinalNumericAtoms
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableOrdinalNumericAtoms == null)
                {
                    // Built from ListCardinalNumeric with no extra words, unlike CardinalAtoms and
                    // OrdinalAtoms.
                    _hashtableOrdinalNumericAtoms = new Hashtable();
                    LoadAtoms(_hashtableOrdinalNumericAtoms, ListCardinalNumeric);
                }
                return _hashtableOrdinalNumericAtoms;
            }
        }

        public static Hashtable OrdinalAtoms
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableCardinalAtoms == null)
                {
                    // Built from ListOrdinal, then million and billion are added if the list did
                    // not already produce them.
                    _hashtableCardinalAtoms = new Hashtable();
                    LoadAtoms(_hashtableCardinalAtoms, ListOrdinal);
                    if (!_hashtableCardinalAtoms.Contains("million"))
                    {
                        _hashtableCardinalAtoms.Add("million", null);
                    }
                    if (!_hashtableCardinalAtoms.Contains("billion"))
                    {
                        _hashtableCardinalAtoms.Add("billion", null);
                    }
                }
                return _hashtableCardinalAtoms;
            }
        }

        public static Hashtable WordsExcluded
        {
            get
            {
                lock (_tablesLock)
                if (_hashtableWordsExcluded == null)
                {
                    // Every entry is lowercase, and a Hashtable created without a comparer matches
                    // string keys by exact, case-sensitive equality, so a lookup for May finds
                    // nothing unless the caller lowercases it first. Dotted and undotted forms of
                    // am and pm are listed separately because no normalisation is applied to keys
                    // here.
                    _hashtableWordsExcluded = new Hashtable();
                    _hashtableWordsExcluded.Add("business", null);
                    _hashtableWordsExcluded.Add("weeks", null);
                    _hashtableWordsExcluded.Add("days", null);
                    _hashtableWordsExcluded.Add("minutes", null);
                    _hashtableWordsExcluded.Add("hours", null);
                    _hashtableWordsExcluded.Add("mg", null);
                    _hashtableWordsExcluded.Add("jan", null);
                    _hashtableWordsExcluded.Add("feb", null);
                    _hashtableWordsExcluded.Add("march", null);
                    _hashtableWordsExcluded.Add("april", null);
                    _hashtableWordsExcluded.Add("may", null);
                    _hashtableWordsExcluded.Add("june", null);
                    _hashtableWordsExcluded.Add("july", null);
                    _hashtableWordsExcluded.Add("aug", null);
                    _hashtableWordsExcluded.Add("sept", null);
                    _hashtableWordsExcluded.Add("oct", null);
                    _hashtableWordsExcluded.Add("nov", null);
                    _hashtableWordsExcluded.Add("dec", null);
                    _hashtableWordsExcluded.Add("calendar", null);
                    _hashtableWordsExcluded.Add("months", null);
                    _hashtableWordsExcluded.Add("years", null);
                    _hashtableWordsExcluded.Add("percent", null);
                    _hashtableWordsExcluded.Add("per", null);
                    _hashtableWordsExcluded.Add("cents", null);
                    _hashtableWordsExcluded.Add("aud", null);
                    _hashtableWordsExcluded.Add("cad", null);
                    _hashtableWordsExcluded.Add("chf", null);
                    _hashtableWordsExcluded.Add("dublin", null);
                    _hashtableWordsExcluded.Add("eur", null);
                    _hashtableWordsExcluded.Add("gbp", null);
                    _hashtableWordsExcluded.Add("inr", null);
                    _hashtableWordsExcluded.Add("jpy", null);
                    _hashtableWordsExcluded.Add("nzd", null);
                    _hashtableWordsExcluded.Add("usd", null);
                    _hashtableWordsExcluded.Add("zar", null);
                    _hashtableWordsExcluded.Add("am", null);
                    _hashtableWordsExcluded.Add("a.m.", null);
                    _hashtableWordsExcluded.Add("pm", null);
                    _hashtableWordsExcluded.Add("p.m.", null);
                    _hashtableWordsExcluded.Add("e-mail", null);
                    _hashtableWordsExcluded.Add("p.m", null);
                    _hashtableWordsExcluded.Add("a.m", null);
                }

                return _hashtableWordsExcluded;
            }
        }

        /// <summary>
        /// Registers a list definition under its AbstractNumId. A second definition with the same
        /// id replaces the first, so the last one added wins, including over a built-in definition
        /// of that id.
        /// </summary>
        public void AddListDef(AbstractNum listDef)
        {
            if (_listsDef.ContainsKey(listDef.AbstractNumId))
            {
                _listsDef[listDef.AbstractNumId] = listDef;
            }
            else
            {
                _listsDef.Add(listDef.AbstractNumId, listDef);
            }
        }

        /// <summary>
        /// Follows the same last-one-wins rule for list instances keyed by NumId.
        /// CreateBuildInListDefs adds its three lists with Add rather than through this method, so
        /// it throws if any of those ids is already present when it runs.
        /// </summary>
        public void AddList(Num list)
        {
            if (_lists.ContainsKey(list.NumId))
            {
                _lists[list.NumId] = list;
            }
            else
            {
                _lists.Add(list.NumId, list);
            }
        }

        /// <summary>
        /// Styles are keyed by StyleId, and a repeated id replaces the earlier style. Every
        /// resolver below reads _styles, but this method does not clear the per-id caches filled by
        /// GetFontEffect, GetFontStyle and GetFontUnderlineStyle, so an id already resolved keeps
        /// its cached value.
        /// </summary>
        public void AddStyle(Style style)
        {
            if (_styles.ContainsKey(style.StyleId))
            {
                _styles[style.StyleId] = style;
            }
            else
            {
                _styles.Add(style.StyleId, style);
            }
        }

        // this first implementation is driven by fallback formatting
        // where Microsoft Word assumes inherent formatting
        private void CreateBuildInListDefs()
        {
            // default numbering
            AddListListDefLevel("NumberDefault", "0", "decimal", "%1)");
            // Each lvlText follows the WordprocessingML convention in which %n stands for the
            // current number of level n-1, and the format name gives how that number is written.
            // At level 1 with counter 2, %2) shows as b).
            AddListListDefLevel("NumberDefault", "1", "lowerLetter", "%2)");
            AddListListDefLevel("NumberDefault", "2", "lowerRoman", "%3)");
            AddListListDefLevel("NumberDefault", "3", "decimal", "(%4)");
            AddListListDefLevel("NumberDefault", "4", "lowerLetter", "(%5)");
            AddListListDefLevel("NumberDefault", "5", "lowerRoman", "(%6)");
            AddListListDefLevel("NumberDefault", "6", "decimal", "%7.");
            AddListListDefLevel("NumberDefault", "7", "lowerLetter", "%8.");
            AddListListDefLevel("NumberDefault", "8", "lowerRoman", "%9.");
            // The list instance shares its id with the abstract definition, and setting
            // AbstractNumId links the two ids.
            Num listDefault = new Num("NumberDefault");
            listDefault.AbstractNumId = "NumberDefault";
            _lists.Add(listDefault.NumId, listDefault);

            // default outline (fall back formatting - Word 2013)
            AddListListDefLevel("OutlineDefault", "0", "upperRoman", "%1.");
            // Each outline level text holds only its own placeholder, so a third-level item with
            // counter 4 shows 4. with no parent numbers in front.
            AddListListDefLevel("OutlineDefault", "1", "upperLetter", "%2.");
            AddListListDefLevel("OutlineDefault", "2", "decimal", "%3.");
            AddListListDefLevel("OutlineDefault", "3", "lowerLetter", "%4)");
            AddListListDefLevel("OutlineDefault", "4", "decimal", "(%5)");
            AddListListDefLevel("OutlineDefault", "5", "lowerLetter", "(%6)");
            AddListListDefLevel("OutlineDefault", "6", "lowerRoman", "(%7)");
            AddListListDefLevel("OutlineDefault", "7", "lowerLetter", "(%8)");
            AddListListDefLevel("OutlineDefault", "8", "lowerRoman", "(%9)");

            Num listDefaultOutline = new Num("OutlineDefault");
            listDefaultOutline.AbstractNumId = "OutlineDefault";
            _lists.Add(listDefaultOutline.NumId, listDefaultOutline);

            // default legal
            AddListListDefLevel("LegalDefault", "0", "decimal", "%1.");
            // Legal levels repeat every parent placeholder: at level 2 with counters 3, 1 and 2,
            // the text %1.%2.%3. shows 3.1.2.
            AddListListDefLevel("LegalDefault", "1", "decimal", "%1.%2.");
            AddListListDefLevel("LegalDefault", "2", "decimal", "%1.%2.%3.");
            AddListListDefLevel("LegalDefault", "3", "decimal", "%1.%2.%3.%4.");
            AddListListDefLevel("LegalDefault", "4", "decimal", "%1.%2.%3.%4.%5.");
            AddListListDefLevel("LegalDefault", "5", "decimal", "%1.%2.%3.%4.%5.%6.");
            AddListListDefLevel("LegalDefault", "6", "decimal", "%1.%2.%3.%4.%5.%6.%7.");
            AddListListDefLevel("LegalDefault", "7", "decimal", "%1.%2.%3.%4.%5.%6.%7.%8.");
            AddListListDefLevel("LegalDefault", "8", "decimal", "%1.%2.%3.%4.%5.%6.%7.%8.%9.");

            Num listDefaultLegal = new Num("LegalDefault");
            listDefaultLegal.AbstractNumId = "LegalDefault";
            _lists.Add(listDefaultLegal.NumId, listDefaultLegal);
        }

        /// <summary>
        /// Creates the abstract definition on the first use of an id, then adds or replaces the
        /// level ilvl, so calling this twice for the same id and level keeps only the second
        /// format. Name is set to the id on every call, overwriting any name that a definition
        /// registered earlier through AddListDef carried.
        /// </summary>
        private void AddListListDefLevel(string abstractNumId, string ilvl, string nfc, string lvlText)
        {
            if (!_listsDef.ContainsKey(abstractNumId))
            {
                _listsDef.Add(abstractNumId, CreateListDef(abstractNumId));
            }
            var abstractNum = _listsDef[abstractNumId];
            abstractNum.Name = abstractNumId;
            if (!abstractNum.Levels.ContainsKey(ilvl))
            {
                abstractNum.AddLevel(CreateListLevel(ilvl, nfc, lvlText));
            }
            else
            {
                abstractNum.Levels[ilvl] = CreateListLevel(ilvl, nfc, lvlText);
            }
        }

        private static AbstractNum CreateListDef(string abstractNumId)
        {
            return new AbstractNum(abstractNumId);
        }

        /// <summary>
        /// Level ids are kept as strings, such as 0 through 8 for the built-in definitions,
        /// matching the keys looked up in Levels.
        /// </summary>
        private static Lvl CreateListLevel(string ilvl, string nfc, string lvlText)
        {
            var lvl = new Lvl(ilvl);
            lvl.NumFmt = nfc;
            lvl.LvlText = lvlText;
            return lvl;
        }

        /// <summary>
        /// Resolves the combined font effect flags for a style id and caches the result in
        /// _fontEffects under that id. A null id is treated as empty, and the empty id takes the
        /// effects of the default style of styleType, or None if there is none. The cache key does
        /// not include styleType, so once the empty id has been resolved, later calls with any
        /// styleType get that first value.
        /// </summary>
        public EFontEffect GetFontEffect(string stringStyleId, EStyleType styleType)
        {
            if (stringStyleId == null)
            {
                stringStyleId = string.Empty;
            }

            if (_fontEffects.ContainsKey(stringStyleId))
            {
                return _fontEffects[stringStyleId];
            }
            else
            {
                if (stringStyleId == string.Empty)
                {
                    var style = GetDefaultStyle(_styles, styleType);
                    if (style != null)
                    {
                        // The default style's own effects are taken directly, without walking its
                        // BasedOn chain or applying its resets.
                        _fontEffects[stringStyleId] = style.FontEffect;
                    }
                    else
                    {
                        _fontEffects[stringStyleId] = Symenex.DocumentAnalysis.Core.Common.EFontEffect.None;
                    }
                }
                else
                {
                    EFontEffect fontEffect = Symenex.DocumentAnalysis.Core.Common.EFontEffect.None;
                    // An id that is not in _styles resolves to None and is cached as such.
                    if (_styles.ContainsKey(stringStyleId))
                    {
                        // dictionaryForceValue records, per flag, the first decision met while
                        // walking from the named style toward its bases: false when a style resets
                        // the flag off, true when the flag is already set. The derived style is
                        // visited first, so its decisions override anything a base style sets or
                        // resets later in the walk.
                        Dictionary<EFontEffect, bool> dictionaryForceValue = new Dictionary<EFontEffect, bool>();
                        var style = _styles[stringStyleId];

                        fontEffect |= style.FontEffect;
                        fontEffect = EFontEffect(style, dictionaryForceValue, fontEffect);

                        var visitedStyleIds = new HashSet<string> { stringStyleId };
                        // The visited set stops the walk on a cycle. With A based on B and B based
                        // on A, the walk moves to B, then Add(A) returns false and the loop ends.
                        // A BasedOn id missing from _styles also ends the walk.
                        while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                        {
                            style = _styles[style.BasedOn];
                            fontEffect |= style.FontEffect;
                            fontEffect = EFontEffect(style, dictionaryForceValue, fontEffect);
                        }
                    }
                    _fontEffects[stringStyleId] = fontEffect;
                }
                return _fontEffects[stringStyleId];
            }
        }

        /// <summary>
        /// Applies one style's resets and then reasserts every recorded decision. Trace with flag
        /// F: if the named style has F set, the third loop records F as true, and when a base style
        /// later lists F in FontEffectResetToOff, the first loop skips it because F is already
        /// recorded, so F stays on. If instead the named style resets F, F is recorded false, and a
        /// base style that sets F has it ORed in by the caller and then cleared again by the second
        /// loop.
        /// </summary>
        private static EFontEffect EFontEffect(Style style, Dictionary<EFontEffect, bool> dictionaryForceValue,
            EFontEffect fontEffect)
        {
            foreach (var o in style.FontEffectResetToOff.Keys)
            {
                var fontEffectValue = (EFontEffect)o;
                if (!dictionaryForceValue.ContainsKey(fontEffectValue))
                {
                    dictionaryForceValue[fontEffectValue] = false;
                }
            }

            foreach (var fontEffectValue in dictionaryForceValue.Keys)
            {
                if (!dictionaryForceValue[fontEffectValue])
                {
                    fontEffect &= ~fontEffectValue;
                }
                else
                {
                    fontEffect |= fontEffectValue;
                }
            }

            // Enum.GetValues yields every declared member, and a member counts as set only when
            // all of its bits are present in fontEffect.
            foreach (var o in Enum.GetValues(typeof(EFontEffect)))
            {
                var fontEffectValue = (EFontEffect)o;
                if (!dictionaryForceValue.ContainsKey(fontEffectValue) && (fontEffect & fontEffectValue) == fontEffectValue)
                {
                    dictionaryForceValue[fontEffectValue] = true;
                }
            }
            return fontEffect;
        }

        /// <summary>
        /// Uses the same resolution and caching as GetFontEffect, applied to EFontStyle flags in
        /// _fontStyles and starting from Regular instead of None.
        /// </summary>
        public EFontStyle GetFontStyle(string stringStyleId, EStyleType styleType)
        {
            if (stringStyleId == null)
            {
                stringStyleId = string.Empty;
            }

            if (_fontStyles.ContainsKey(stringStyleId))
            {
                return _fontStyles[stringStyleId];
            }
            else
            {
                if (stringStyleId == string.Empty)
                {
                    var style = GetDefaultStyle(_styles, styleType);
                    if (style != null)
                    {
                        // As with font effects, the default style's FontStyle is taken as is, with
                        // no base walk.
                        _fontStyles[stringStyleId] = style.FontStyle;
                    }
                    else
                    {
                        _fontStyles[stringStyleId] = Symenex.DocumentAnalysis.Core.Common.EFontStyle.Regular;
                    }
                }
                else
                {
                    EFontStyle fontStyle = Symenex.DocumentAnalysis.Core.Common.EFontStyle.Regular;
                    if (_styles.ContainsKey(stringStyleId))
                    {
                        Dictionary<EFontStyle, bool> dictionaryForceValue = new Dictionary<EFontStyle, bool>();
                        var style = _styles[stringStyleId];

                        fontStyle |= style.FontStyle;
                        fontStyle = EFontStyle(style, dictionaryForceValue, fontStyle);

                        var visitedStyleIds = new HashSet<string> { stringStyleId };
                        while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                        {
                            style = _styles[style.BasedOn];
                            fontStyle |= style.FontStyle;
                            fontStyle = EFontStyle(style, dictionaryForceValue, fontStyle);
                        }
                    }
                    _fontStyles[stringStyleId] = fontStyle;
                }
                return _fontStyles[stringStyleId];
            }
        }

        /// <summary>
        /// Runs the same three passes as the EFontEffect helper over FontStyleResetToOff; the
        /// parameter named fontEffect carries EFontStyle flags here.
        /// </summary>
        private static EFontStyle EFontStyle(Style style, Dictionary<EFontStyle, bool> dictionaryForceValue,
            EFontStyle fontEffect)
        {
            foreach (var o in style.FontStyleResetToOff.Keys)
            {
                var fontStyleValue = (EFontStyle)o;
                if (!dictionaryForceValue.ContainsKey(fontStyleValue))
                {
                    dictionaryForceValue[fontStyleValue] = false;
                }
            }

            foreach (var fontStyleValue in dictionaryForceValue.Keys)
            {
                if (!dictionaryForceValue[fontStyleValue])
                {
                    fontEffect &= ~fontStyleValue;
                }
                else
                {
                    fontEffect |= fontStyleValue;
                }
            }

            foreach (var o in Enum.GetValues(typeof(EFontStyle)))
            {
                var fontStyleValue = (EFontStyle)o;
                if (!dictionaryForceValue.ContainsKey(fontStyleValue) && (fontEffect & fontStyleValue) == fontStyleValue)
                {
                    dictionaryForceValue[fontStyleValue] = true;
                }
            }
            return fontEffect;
        }

        /// <summary>
        /// Unlike the flag resolvers, underline is a single value: the first style on the BasedOn
        /// chain whose value is not Undefined decides it, and no later base can change it. An id
        /// not in _styles, or a chain that is Undefined throughout, gives None, so Undefined is
        /// never cached for a non-empty id.
        /// </summary>
        public EFontUnderlineStyle GetFontUnderlineStyle(string stringStyleId, EStyleType styleType)
        {
            if (stringStyleId == null)
            {
                stringStyleId = string.Empty;
            }

            if (_fontUnderlineStyles.ContainsKey(stringStyleId))
            {
                return _fontUnderlineStyles[stringStyleId];
            }
            else
            {
                if (stringStyleId == string.Empty)
                {
                    var style = GetDefaultStyle(_styles, styleType);
                    if (style != null)
                    {
                        // For the empty id, the default style's value is cached even when it is
                        // Undefined.
                        _fontUnderlineStyles[stringStyleId] = style.FontUnderlineStyle;
                    }
                    else
                    {
                        _fontUnderlineStyles[stringStyleId] = EFontUnderlineStyle.None;
                    }
                }
                else
                {
                    EFontUnderlineStyle fontStyle = EFontUnderlineStyle.None;
                    if (_styles.ContainsKey(stringStyleId))
                    {
                        var style = _styles[stringStyleId];
                        if (style.FontUnderlineStyle != EFontUnderlineStyle.Undefined)
                        {
                            fontStyle = style.FontUnderlineStyle;
                        }
                        else
                        {
                            var visitedStyleIds = new HashSet<string> { stringStyleId };
                            while (style.FontUnderlineStyle == EFontUnderlineStyle.Undefined && !string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                            {
                                style = _styles[style.BasedOn];
                                if (style.FontUnderlineStyle != EFontUnderlineStyle.Undefined)
                                {
                                    fontStyle = style.FontUnderlineStyle;
                                    break;
                                }
                            }
                        }
                    }

                    _fontUnderlineStyles[stringStyleId] = fontStyle;
                }
                return _fontUnderlineStyles[stringStyleId];
            }
        }

        /// <summary>
        /// Returns the first style, in dictionary enumeration order, whose Default is 1 and whose
        /// Type equals the name of styleType ignoring case, so EStyleType.Paragraph matches a Type
        /// of paragraph. Returns null when none qualifies. If several styles of one type are marked
        /// default, the winner depends on that enumeration order.
        /// </summary>
        private static Style GetDefaultStyle(Dictionary<string, Style> stylesByName, EStyleType styleType)
        {
            foreach (var styleName in stylesByName.Keys)
            {
                var style = stylesByName[styleName];
                if (!string.IsNullOrEmpty(style.Default) && string.Compare(style.Default, "1", StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(style.Type, styleType.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return style;
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to the default style of styleType and then to a new empty FontIq, so the
        /// result is never null. The Font found is not merged with base styles, so a style whose
        /// Font sets only a size hides a base style's Ascii name.
        /// </summary>
        public FontIq GetFont(string stringStyleId, EStyleType styleType)
        {
            FontIq font = null;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style style = _styles[stringStyleId];
                // A font set on the style, or on the nearest base style that has one, is
                // returned as it is.
                if (style.Font != null)
                {
                    font = style.Font;
                }
                else
                {
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                    {
                        style = _styles[style.BasedOn];
                        
                        if (style.Font != null)
                        {
                            font = style.Font;
                            break;
                        }
                    }
                }
            }

            if (font == null)
            {
                // styleType affects the result only at this fallback step.
                var style = GetDefaultStyle(_styles, styleType);
                if (style != null && style.Font != null)
                {
                    font = style.Font;
                }
            }

            if (font == null)
            {
                font = GetFontFromDocDefaults();
            }

            return font;
        }

        private static FontIq GetFont()
        {
            return new FontIq();
        }

        /// <summary>
        /// Returns a new, empty FontIq on every call, so callers that change the result do not
        /// affect one another.
        /// </summary>
        private FontIq GetFontFromDocDefaults()
        {
            return new FontIq();
        }

        /// <summary>
        /// Returns the Ascii font name, or an empty string. charToProcess does not affect the
        /// result, and fontIq must not be null because Ascii is read from it directly.
        /// </summary>
        public static string GetFontName(FontIq fontIq, char charToProcess)
        {
            if (!string.IsNullOrEmpty(fontIq.Ascii))
            {
                return fontIq.Ascii;
            }
            return string.Empty;
        }

        private string GetFontNameFromTheme(FontIq font)
        {
            return string.Empty;
        }

        /// <summary>
        /// Takes Val from the Color of the named style, or of its nearest base that has a Color.
        /// The walk stops at the first non-null Color even if its Val is empty, so an empty Val
        /// there is not replaced by a base style's value. An empty result falls to GetDefaultColor,
        /// which gives an empty string. styleType is not used.
        /// </summary>
        public string GetFontColor(string stringStyleId, EStyleType styleType)
        {
            string strColor = string.Empty;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style style = _styles[stringStyleId];
                if (style.Color != null)
                {
                    strColor = GetFontColor(style.Color);
                }
                else
                {
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                    {
                        style = _styles[style.BasedOn];
                        if (style.Color != null)
                        {
                            strColor = GetFontColor(style.Color);
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(strColor))
            {
                strColor = GetDefaultColor();
            }
            return strColor;
        }

        /// <summary>
        /// Walks the chain the same way as GetFontColor but reads ThemeColor from the Color found,
        /// so a Color whose ThemeColor is empty gives an empty string here even if its Val is set.
        /// </summary>
        public string GetThemeColor(string stringStyleId, EStyleType styleType)
        {
            string strColor = string.Empty;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style style = _styles[stringStyleId];
                if (style.Color != null)
                {
                    strColor = GetThemeColor(style.Color);
                }
                else
                {
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                    {
                        style = _styles[style.BasedOn];
                        if (style.Color != null)
                        {
                            strColor = GetThemeColor(style.Color);
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(strColor))
            {
                strColor = GetDefaultColor();
            }
            return strColor;
        }

        private string GetDefaultColor()
        {
            return string.Empty;
        }

        private static string GetFontColor(ColorIq colorIq)
        {
            if (colorIq != null)
            {
                return colorIq.Val;
            }
            return string.Empty;
        }

        private static string GetThemeColor(ColorIq colorIq)
        {
            if (colorIq != null)
            {
                return colorIq.ThemeColor;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike the color lookups, the walk skips styles whose Highlight is empty and stops at
        /// the first non-empty one. When nothing is found on the chain, the default style of
        /// styleType supplies its Highlight as is, which may be null or empty; with no default
        /// style, the empty string is returned.
        /// </summary>
        public string GetFontHighlight(string stringStyleId, EStyleType styleType)
        {
            string highlight = string.Empty;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                var tmpStyle = _styles[stringStyleId];
                if (!string.IsNullOrEmpty(tmpStyle.Highlight))
                {
                    highlight = tmpStyle.Highlight;
                }
                else
                {
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(tmpStyle.BasedOn) && _styles.ContainsKey(tmpStyle.BasedOn) && visitedStyleIds.Add(tmpStyle.BasedOn))
                    {
                        tmpStyle = _styles[tmpStyle.BasedOn];
                        if (!string.IsNullOrEmpty(tmpStyle.Highlight))
                        {
                            highlight = tmpStyle.Highlight;
                            break;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(highlight))
            {
                return highlight;
            }
            var style = GetDefaultStyle(_styles, styleType);
            return style != null ? style.Highlight : highlight;
        }

        /// <summary>
        /// Zero from GetFontSize means no style on the chain set a positive size. The fallbacks are
        /// the default paragraph style, whatever the style's own type, then the style stored under
        /// DocumentDefaultsStyleId. The second is tried whenever the first yields no positive size,
        /// and 0 comes back when neither does.
        /// </summary>
        public short GetFontSizeWithDefaults(string stringStyleId)
        {
            short fontSize = GetFontSize(stringStyleId);
            if (fontSize != 0)
            {
                return fontSize;
            }
            var styleNormal = GetDefaultStyle(_styles, EStyleType.Paragraph);
            if (styleNormal != null && styleNormal.Font != null && styleNormal.Font.Size > 0)
            {
                fontSize = styleNormal.Font.Size;
            }
            else
            {
                if (_styles.ContainsKey(DocumentDefaultsStyleId))
                {
                    var styleDocDefault = _styles[DocumentDefaultsStyleId];
                    if (styleDocDefault.Font != null && styleDocDefault.Font.Size > 0)
                    {
                        fontSize = styleDocDefault.Font.Size;
                    }
                }
            }
            return fontSize;
        }

        /// <summary>
        /// Returns the first positive Font.Size found from the named style up its BasedOn chain, so
        /// a size of 0 or less counts as unset and lets a base style's size through. Returns 0 for
        /// a null or unknown id.
        /// </summary>
        public short GetFontSize(string stringStyleId)
        {
            short fontSize = 0;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style style = _styles[stringStyleId];
                if (style.Font != null && style.Font.Size > 0)
                {
                    fontSize = style.Font.Size;
                }
                else
                {
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                    {
                        style = _styles[style.BasedOn];
                        if (style.Font != null && style.Font.Size > 0)
                        {
                            fontSize = style.Font.Size;
                            break;
                        }
                    }
                }
            }
            return fontSize;
        }

        /// <summary>
        /// Mirrors GetFontSizeWithDefaults for SizeComplexScript, in the same order: chain, default
        /// paragraph style, then DocumentDefaultsStyleId.
        /// </summary>
        public short GetFontSizeComplexScriptWithDefaults(string stringStyleId)
        {
            short fontSizeComplexScript = GetFontSizeComplexScript(stringStyleId);
            if (fontSizeComplexScript != 0)
            {
                return fontSizeComplexScript;
            }
            var styleNormal = GetDefaultStyle(_styles, EStyleType.Paragraph);
            if (styleNormal != null && styleNormal.Font != null && styleNormal.Font.SizeComplexScript > 0)
            {
                fontSizeComplexScript = styleNormal.Font.SizeComplexScript;
            }
            else if (_styles.ContainsKey(DocumentDefaultsStyleId))
            {
                Style styleDocDefault = _styles[DocumentDefaultsStyleId];
                if (styleDocDefault.Font != null && styleDocDefault.Font.SizeComplexScript > 0)
                {
                    fontSizeComplexScript = styleDocDefault.Font.SizeComplexScript;
                }
            }
            return fontSizeComplexScript;
        }

        /// <summary>
        /// Walks the same chain as GetFontSize but over SizeComplexScript. The two sizes are
        /// resolved separately, so a style that sets only Size does not stop this walk.
        /// </summary>
        public short GetFontSizeComplexScript(string stringStyleId)
        {
            short fontSize = 0;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style style = _styles[stringStyleId];
                if (style.Font != null && style.Font.SizeComplexScript > 0)
                {
                    fontSize = style.Font.SizeComplexScript;
                }
                else
                {
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(style.BasedOn) && _styles.ContainsKey(style.BasedOn) && visitedStyleIds.Add(style.BasedOn))
                    {
                        style = _styles[style.BasedOn];
                        if (style.Font != null && style.Font.SizeComplexScript > 0)
                        {
                            fontSize = style.Font.SizeComplexScript;
                            break;
                        }
                    }
                }
            }
            return fontSize;
        }

        /// <summary>
        /// Finds the Indent of the named style or of its nearest base that has one. Then, when the
        /// named style itself has a NumId, the indent from GetLeftIndentByNumIdAndIlvl for that
        /// list and level replaces it whenever that call returns non-null. Only the named style's
        /// own NumId is checked, not a base style's.
        /// </summary>
        public Indent GetIndent(string stringStyleId, EStyleType styleType)
        {
            Indent indent = null;
            if (stringStyleId != null && _styles.ContainsKey(stringStyleId))
            {
                Style style = _styles[stringStyleId];
                if (style.Indent != null)
                {
                    indent = style.Indent;
                }
                else
                {
                    // The walk uses a separate variable so that style still refers to the named
                    // style when NumId and Ilvl are read below.
                    Style baseStyle = style;
                    var visitedStyleIds = new HashSet<string> { stringStyleId };
                    while (!string.IsNullOrEmpty(baseStyle.BasedOn) && _styles.ContainsKey(baseStyle.BasedOn) && visitedStyleIds.Add(baseStyle.BasedOn))
                    {
                        baseStyle = _styles[baseStyle.BasedOn];
                        if (baseStyle.Indent != null)
                        {
                            indent = baseStyle.Indent;
                            break;
                        }
                    }
                }

                Indent indentByNumIdAndIlvl = null;
                if (!string.IsNullOrEmpty(style.NumId))
                {
                    // A missing Ilvl is read as level 0.
                    indentByNumIdAndIlvl = GetLeftIndentByNumIdAndIlvl(style.NumId, string.IsNullOrEmpty(style.Ilvl) ? "0" : style.Ilvl);
                }

                if (indentByNumIdAndIlvl != null)
                {
                    indent = indentByNumIdAndIlvl;
                }
            }

            // The default style of styleType is consulted only when neither the chain nor the
            // numbering gave an indent, which includes a null or unknown id.
            if (indent == null)
            {
                var style = GetDefaultStyle(_styles, styleType);
                if (style != null)
                {
                    indent = style.Indent;
                }
            }

            if (indent == null)
            {
                return null;
            }
            // A new Indent is built from the four values of the one found, rather than returning
            // the stored instance.
            return new Indent(indent.Left, indent.FirstLine, indent.Hanging, indent.Right);
        }
    }
}
