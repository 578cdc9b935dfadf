/*
 * Converts between WordprocessingML run markup and a flat list of formatted characters, and
 * transforms that list. Constructors feed run XML to ParseRuns, which wraps it in a namespaced
 * root, strips some characters and walks an XmlReader, appending one WordCharacter per text
 * character, tab, no-break hyphen or symbol with the run's formatting. Transforms such as Trim,
 * ToUpperCase and ToTitleCase work on copies and return a new WordText. In the other direction,
 * GetRuns groups characters into WordRun objects and GetWordMlRuns renders them as w:r elements;
 * AsRuns chains the two and drives Equals and GetHashCode. WordsExpanded splits the list into word
 * and separator groups for the title-case checks and Text, while GetTextToCompare reads a static
 * table filled by the static constructor.
 */
using Symenex.DocumentAnalysis.Core.Common;
using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using System.Collections;
using System.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public class WordText
    {
        #region Constants
        /// <summary>
        /// Template for ParseRuns: the run fragment goes into {0}, so a fragment holding several
        /// sibling w:r elements becomes a single document and the w prefix resolves. Unlike the
        /// other templates it is a static field, not a const.
        /// </summary>
        public static string WordNamespaceWrapper = "<w:wordDocument xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"" +
                                            "   w:macrosPresent=\"no\" w:embeddedObjPresent=\"no\" w:ocxPresent=\"no\" xml:space=\"preserve\">{0}</w:wordDocument>";
        /// <summary>
        /// Templates that GetWordMlRuns fills with string.Format. Because of that, a literal brace
        /// in any of them would have to be doubled.
        /// </summary>
        public const string RunWrapper = @"<w:r>{0}</w:r>";
        public const string RunRprWrapper = @"<w:rPr>{0}</w:rPr>";
        public const string RunPrFontsWrapper = @"<w:rFonts w:cs=""{0}""/>";
        public const string RunRprPropertyVertalignWrapper = @"<w:vertAlign w:val=""{0}""/>";
        public const string RunRprPropertyUnderlineWrapper = @"<w:u w:val=""{0}""/>";
        public const string RunRprPropertyHighlightWrapper = @"<w:highlight w:val=""{0}""/>";
        /// <summary>
        /// Chosen over TextWordXmlWrapper only when the escaped text has leading or trailing
        /// whitespace, so that whitespace survives in the w:t element.
        /// </summary>
        public const string TextWordXmlWrapperPreserveWhitespace = @"<w:t xml:space=""preserve"">{0}</w:t>";
        public const string TextWordXmlWrapper = @"<w:t>{0}</w:t>";
        public const string NoBreakHyphenXmlElement = @"<w:noBreakHyphen/>";
        /// <summary>
        /// This element has the w prefix, like the other elements written here.
        /// </summary>
        public const string TabXmlElement = @"<w:tab/>";
        public const string RunSymbolWrapper = @"<w:sym w:font=""{0}"" w:char=""{1}""/>";
        /// <summary>
        /// Turns a qualified name into an empty element; for example "w:b" becomes &lt;w:b/&gt;.
        /// </summary>
        public const string RunRprPropertyWrapper = @"<{0}/>";
        /// <summary>
        /// Declares the namespace itself, so the string AsWrappedRuns returns parses on its own.
        /// </summary>
        public const string ParagraphWrapper = "<w:p xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">{0}</w:p>";
        #endregion Constants
        /// <summary>
        /// The only store of content. ParseRuns appends to it. The list-taking constructor keeps
        /// the caller's list as given, while AsCharacters always hands out a new list.
        /// </summary>
        private readonly List<WordCharacter> _characterList = new List<WordCharacter>();
        /// <summary>
        /// Set by ParseRuns when it meets a w:sym element, or by the list constructor when any
        /// character has Symbol set.
        /// </summary>
        public bool HasSymbols { get; private set; }

        /// <summary>
        /// Characters that GetWordMlRuns writes as their own empty elements instead of inside w:t.
        /// ParseRuns maps those same elements back to these characters.
        /// </summary>
        private static Dictionary<char, string> CharacterToXmlElement =
            new Dictionary<char, string> { { '\t', TabXmlElement }, { Characters.HyphenH, NoBreakHyphenXmlElement } };

        #region Constructors
        /// <summary>
        /// Fills _characterMap once, before any instance or static member is used, so
        /// GetTextToCompare can read it without a null check.
        /// </summary>
        static WordText()
        {
            InitializeCharacterMap();
        }

        public WordText()
        {
        }

        /// <summary>
        /// Parses a sequence of w:r elements that has no root element of its own.
        /// </summary>
        public WordText(string runs)
        {
            ParseRuns(runs);
        }

        /// <summary>
        /// Joins the fragments in order and parses them as one string. An empty sequence parses an
        /// empty root element and yields no characters.
        /// </summary>
        public WordText(IEnumerable<string> runList)
        {
            string runs = string.Empty;
            runs = runList.Aggregate(runs, (current, run) => current + run);
            ParseRuns(runs);
        }

        /// <summary>
        /// Derives HasSymbols from the given characters because no parsing takes place here.
        /// </summary>
        public WordText(List<WordCharacter> characterList)
        {
            _characterList = characterList;
            if (_characterList.Any(x => x.Symbol))
            {
                HasSymbols = true;
            }
        }
        #endregion
        #region Object overrides
        /// <summary>
        /// Hash cached on first use. The value 0 means "not computed yet".
        /// </summary>
        private int _hashCode;

        /// <summary>
        /// Hashes the same AsRuns string that Equals compares, so equal objects get equal hashes.
        /// The cached value assumes the character list does not change after the first call.
        /// </summary>
        public override int GetHashCode()
        {
            if (_hashCode == default(int))
            {
                var runs = AsRuns;
                _hashCode = runs.GetHashCode();
            }
            return _hashCode;
        }

        /// <summary>
        /// Equality is decided by the generated markup, so two texts with the same characters and
        /// formatting are equal. Because AsRuns stops after 4096 characters, only that prefix takes
        /// part in the comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return AsRuns == ((WordText)obj).AsRuns;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Returns a new list, so callers can add or remove items without affecting this object.
        /// </summary>
        public List<WordCharacter> AsCharacters
        {
            get { return new List<WordCharacter>(_characterList); }
        }

        public string AsRuns
        {
            // Uses the raw characters (NotNormalized) and stops at 4096 characters. For example, a
            // 5000-character text yields markup for its first 4096 characters only.
            get { return (GetWordMlRuns(GetRuns(AsCharacters, 4096, CharacterNormalizeOption.NotNormalized))); }
        }
        
        public string AsWrappedRuns
        {
            get
            {
                // Wraps the runs in a w:p element that carries its own namespace declaration.
                return string.Format(ParagraphWrapper, AsRuns);
            }
        }

        public bool IsEmpty()
        {
            return _characterList.Count == 0;
        }

        public WordText Trim()
        {
            return TrimLeft().TrimRight();
        }

        /// <summary>
        /// inserted stays true until the first non-space character. Spaces before it are dropped
        /// and later ones are kept, so "  a b" becomes "a b".
        /// </summary>
        public WordText TrimLeft()
        {
            var re = new List<WordCharacter>();
            var inserted = true;
            foreach (var c in AsCharacters)
            {
                if (c.CharacterType == ECharacterType.Space)
                {
                    if (!inserted)
                    {
                        re.Add(c);
                    }
                }
                else
                {
                    inserted = false;
                    re.Add(c);
                }
            }
            return new WordText(re);
        }

        /// <summary>
        /// Finds the index i of the last non-space character and removes everything after it. With
        /// 5 characters and the last non-space at index 2, the two items from index 3 are removed.
        /// An all-space text ends with i = -1, so every character is removed.
        /// </summary>
        public WordText TrimRight()
        {
            var re = AsCharacters;

            var i = re.Count - 1;
            for (; i > -1; i--)
            {
                if (re[i].CharacterType != ECharacterType.Space)
                {
                    break;
                }
            }
            re.RemoveRange(i + 1, re.Count - (i + 1));

            return new WordText(re);
        }

        public WordText ToUpperCase()
        {
            var re = new List<WordCharacter>();

            // Each character is upper-cased through its own ToUpper, so its formatting and symbol
            // data are kept.
            foreach (var c in AsCharacters)
            {
                re.Add(c.ToUpper());
            }
            return new WordText(re);
        }

        /// <summary>
        /// Upper-cases only the first Content character. Leading spaces and punctuation, and
        /// everything after that first character, are copied unchanged.
        /// </summary>
        public WordText ToCapitalized()
        {
            var re = new List<WordCharacter>();
            var first = false;

            foreach (var c in AsCharacters)
            {
                if (!first && c.CharacterType == ECharacterType.Content)
                {
                    re.Add(c.ToUpper());
                    first = true;
                }
                else
                {
                    re.Add(c);
                }
            }
            return new WordText(re);
        }

        /// <summary>
        /// Walks the groups from WordsExpanded. isFirstWord is cleared after the first group
        /// whether that group is a word or whitespace. Each group that ShouldTitleCase accepts gets
        /// its first eligible Content character upper-cased; every other group is copied as it is.
        /// </summary>
        public WordText ToTitleCase(HashSet<string> headingPartWordList)
        {
            var re = new List<WordCharacter>();
            // Content characters that are passed over when looking for the character to
            // capitalize, so the next eligible character is upper-cased instead.
            var noCapitalizeChars = new List<char> { Characters.SpaceNonbreaking, Convert.ToChar(176) };

            var words = WordsExpanded;
            var isFirstWord = true;

            foreach (var wordChars in words)
            {
                var shouldTitleCase = ShouldTitleCase(wordChars, isFirstWord, headingPartWordList);
                if (!shouldTitleCase)
                {
                    re.AddRange(wordChars);
                }
                else
                {
                    // first marks that this word's one capital has been placed. The remaining
                    // characters are copied unchanged.
                    var first = false;
                    foreach (var c in wordChars)
                    {
                        if (c.CharacterType == ECharacterType.Content && !noCapitalizeChars.Contains(c.Character) && !first)
                        {
                            re.Add(c.ToUpper());
                            first = true;
                        }
                        else
                        {
                            re.Add(c);
                        }
                    }
                }
                isFirstWord = false;
            }

            return new WordText(re);
        }

        /// <summary>
        /// first stays true only while no group that ShouldTitleCase accepts starts in lower case,
        /// and largeWords counts groups that start upper-case. For example, "Annual Report of the
        /// Board" has three capitalized words, and "of" and "the" are exempt because they are short
        /// and not first, so the result is true.
        /// </summary>
        public bool IsTitleCase(HashSet<string> headingPartWordList)
        {
            var words = WordsExpanded;
            var isFirstWord = true;
            var largeWords = 0;
            var first = true;
            foreach (var wordChars in words)
            {
                // Looks only at the first character of a group. A separator group starts with a
                // space or comma, so it is never counted as upper-case.
                var upper = char.IsUpper(wordChars[0].Character);
                if (upper)
                {
                    largeWords++;
                }
                var shouldTitleCase = ShouldTitleCase(wordChars, isFirstWord, headingPartWordList);
                if (shouldTitleCase && !upper)
                {
                    first = false;
                }

                isFirstWord = false;
            }

            return first && largeWords >= 2;
        }

        /// <summary>
        /// Whitespace-only groups are rejected. Any superscript, subscript or symbol character, or
        /// any character that is not a letter, hyphen, slash or backslash, also rejects the word,
        /// so ", " and "2nd" never qualify. Words of three characters or fewer, and words in the
        /// list, qualify only as the first word. "and" qualifies first and not later, and
        /// "Data-based" qualifies anywhere.
        /// </summary>
        private static bool ShouldTitleCase(List<WordCharacter> word, bool isFirstWord, HashSet<string> headingPartWordList)
        {
            var titleCase = true;
            var wsWord = GetTextFromListCharacters(word);
            wsWord = wsWord.Trim();

            if (string.IsNullOrEmpty(wsWord))
            {
                titleCase = false;
            }
            else
            {
                foreach (var c in word)
                {
                    if (c.FontEffect == EFontEffect.Superscript || c.FontEffect == EFontEffect.Subscript || c.Symbol ||
                        !(Char.IsLetter(c.Character) || Characters.HashsetHyphens.Contains(c.Character) ||
                         c.Character == '\\' || c.Character == '/'))
                    {
                        titleCase = false;
                        break;
                    }
                }

                // The trimmed word is lower-cased before the lookup, so list entries must be
                // lower-case to match.
                if (wsWord.Length <= 3 || headingPartWordList.Contains(wsWord.ToLower()))
                {
                    titleCase = titleCase && isFirstWord;
                }
            }
            return titleCase;
        }

        /// <summary>
        /// Appends to _characterList rather than replacing it. Formatting read from a run's w:rPr
        /// applies to every character that the same run adds afterwards.
        /// </summary>
        private void ParseRuns(string runs)
        {
            runs = string.Format(WordNamespaceWrapper, runs);
            // Runs on the whole wrapped string, markup included, before the reader sees it.
            runs = ProcessInvalidXmlCharacters(runs);
            using (var sr = new StringReader(runs))
            {
                using (var r = XmlReader.Create(sr))
                {
                    while (r.Read())
                    {
                        // Name is the prefixed name as written. Matching therefore depends on the
                        // input using exactly the w, wx prefixes tested below.
                        var nodeName = r.Name;

                        switch (nodeName)
                        {
                            // Formatting state is reset at each run start, so properties never
                            // carry over from one run to the next.
                            case "w:r":
                                var fontEffect = EFontEffect.None;
                                var fontStyle = EFontStyle.Normal;
                                var fontUnderlineStyle = EFontUnderlineStyle.Undefined;
                                var finish = false;
                                var font = string.Empty;
                                var symbol = string.Empty;
                                var highlightColor = string.Empty;

                                // Reads the run's contents until the next node named w:r, normally
                                // this run's end tag; finish then stops this loop.
                                while (r.Read())
                                {
                                    nodeName = r.Name;
                                    switch (nodeName)
                                    {
                                        case "w:r":
                                            finish = true;
                                            break;
                                        case "w:t":
                                            // Acts only on the start tag. Read then moves to the
                                            // text node. The pending symbol goes to the first
                                            // character only, and font is cleared after this w:t,
                                            // so it applies to this one text element.
                                            if (r.NodeType == XmlNodeType.Element)
                                            {
                                                r.Read();
                                                var text = r.Value;
                                                for (var i = 0; i < text.Length; i++)
                                                {
                                                    _characterList.Add(new WordCharacter(text[i], symbol, font, highlightColor, fontEffect, fontStyle, fontUnderlineStyle));
                                                    symbol = string.Empty;
                                                }
                                                font = string.Empty;
                                            }
                                            break;
                                        case "w:noBreakHyphen":
                                            _characterList.Add(new WordCharacter(Characters.HyphenH, symbol, font, highlightColor, fontEffect, fontStyle, fontUnderlineStyle));
                                            break;
                                        case "w:tab":
                                            _characterList.Add(new WordCharacter('\t', symbol, font, highlightColor, fontEffect, fontStyle, fontUnderlineStyle));
                                            break;
                                        // Reads property elements until the next node named w:rPr,
                                        // its end tag. finish is reset there so that the run loop
                                        // continues and reads the run's text.
                                        case "w:rPr":
                                            while (r.Read())
                                            {
                                                nodeName = r.Name;
                                                switch (nodeName)
                                                {
                                                    case "w:rPr":
                                                        finish = true;
                                                        break;
                                                    // Only stores font and symbol. They are attached to
                                                    // the first character of the next w:t in the run.
                                                    case "wx:sym":
                                                        font = r.GetAttribute("wx:font");
                                                        symbol = r.GetAttribute("wx:char");
                                                        break;
                                                    case "w:rFonts":
                                                        font = r.GetAttribute("w:cs");
                                                        break;
                                                    case "w:strike":
                                                        fontEffect |= EFontEffect.Strike;
                                                        break;
                                                    case "w:dstrike":
                                                        fontEffect |= EFontEffect.Dstrike;
                                                        break;
                                                    // Parsed case-insensitively against EFontEffect
                                                    // names. On failure TryParse yields the zero value,
                                                    // and OR-ing that leaves the flags unchanged.
                                                    case "w:vertAlign":
                                                        EFontEffect fontEffect1;
                                                        Enum.TryParse(r.GetAttribute("w:val"), true, out fontEffect1);
                                                        fontEffect |= fontEffect1;
                                                        break;
                                                    case "w:smallCaps":
                                                        fontEffect |= EFontEffect.SmallCaps;
                                                        break;
                                                    case "w:caps":
                                                        fontEffect |= EFontEffect.AllCaps;
                                                        break;
                                                    case "w:vanish":
                                                        fontEffect |= EFontEffect.Hidden;
                                                        break;
                                                    case "w:i":
                                                        fontStyle |= EFontStyle.Italic;
                                                        break;
                                                    case "w:b":
                                                        fontStyle |= EFontStyle.Bold;
                                                        break;
                                                    // Replaces, rather than OR-ing, the underline style.
                                                    // An unparsable value leaves the enum's zero value.
                                                    case "w:u":
                                                        EFontUnderlineStyle fontUnderlineStyle1;
                                                        Enum.TryParse(r.GetAttribute("w:val"), true, out fontUnderlineStyle1);
                                                        fontUnderlineStyle = fontUnderlineStyle1;
                                                        break;
                                                    case "w:highlight":
                                                        highlightColor = ColorsHelper.ConvertST_HighlightColorToSimilarWdColorIndex(r.GetAttribute("w:val"));
                                                        break;
                                                }
                                                if (finish)
                                                {
                                                    finish = false;
                                                    break;
                                                }
                                            }
                                            break;
                                        // Adds a single '(' character that carries the symbol's
                                        // font and char attributes, then clears both fields so
                                        // they do not spill onto later text in the run.
                                        case "w:sym":
                                            font = r.GetAttribute("w:font");
                                            symbol = r.GetAttribute("w:char");
                                            _characterList.Add(new WordCharacter('(', symbol, font, highlightColor, fontEffect, fontStyle, fontUnderlineStyle));
                                            HasSymbols = true;
                                            font = string.Empty;
                                            symbol = string.Empty;
                                            break;
                                    }
                                    // Set only by the w:r case above, since the w:rPr loop clears
                                    // its own finish before leaving.
                                    if (finish) break;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces Characters.HyphenH with Characters.HyphenHh and deletes four other characters
        /// across the whole string before XML parsing.
        /// </summary>
        private static string ProcessInvalidXmlCharacters(string strWordMl)
        {
            strWordMl = strWordMl.Replace(Characters.HyphenH, Characters.HyphenHh);
            strWordMl = strWordMl.Replace(Characters.LineBrake.ToString(CultureInfo.InvariantCulture), string.Empty);
            strWordMl = strWordMl.Replace(Characters.Nak.ToString(CultureInfo.InvariantCulture), string.Empty);
            strWordMl = strWordMl.Replace(Characters.Footnote.ToString(CultureInfo.InvariantCulture), string.Empty);
            strWordMl = strWordMl.Replace(Characters.ParagraphInsideTable.ToString(CultureInfo.InvariantCulture), string.Empty);

            return strWordMl;
        }

        /// <summary>
        /// Builds a comparison string from the character map. A symbol is looked up by its
        /// SymbolCodeHex. Any other character is looked up first by its code as four uppercase hex
        /// digits, then by itself as a string. A hit appends the mapped value plus a space; a miss
        /// appends the character.
        /// </summary>
        public string GetTextToCompare()
        {
            var sb = new System.Text.StringBuilder();
            for (var i = 0; i < _characterList.Count; i++)
            {
                var wordCharacter = _characterList[i];
                if (wordCharacter.Symbol)
                {
                    // An unmapped symbol falls back to Character, which for symbols read by
                    // ParseRuns is '('.
                    if (_characterMap.ContainsKey(wordCharacter.SymbolCodeHex))
                    {
                        sb.Append(_characterMap[wordCharacter.SymbolCodeHex]);
                        sb.Append(' ');
                    }
                    else
                    {
                        sb.Append(wordCharacter.Character);
                    }
                }
                else
                {
                    // "X4" pads to at least four uppercase digits. For example, code 0x41 gives
                    // "0041", which has no entry, so lookup then tries the key "A".
                    string hexValue = ((int)wordCharacter.Character).ToString("X4");
                    if (_characterMap.ContainsKey(hexValue))
                    {
                        sb.Append(_characterMap[hexValue]);
                        sb.Append(' ');
                    }
                    else if (_characterMap.ContainsKey(wordCharacter.Character.ToString()))
                    {
                        sb.Append(_characterMap[wordCharacter.Character.ToString()]);
                        sb.Append(' ');
                    }
                    else
                    {
                        sb.Append(wordCharacter.Character);
                    }
                }
            }
            return sb.ToString();
        }

        #region Word List

        /// <summary>
        /// Splits the characters into alternating word and separator groups, with isSpace tracking
        /// which kind is being built. A comma counts as a separator only when a space follows it.
        /// "a, b" gives [a], [, ], [b], while "1,000" stays one group. Every character lands in
        /// exactly one group, in order. An empty text gives no groups.
        /// </summary>
        public List<List<WordCharacter>> WordsExpanded
        {
            get
            {
                var listStringAux = new List<List<WordCharacter>>();
                var isSpace = false;
                var stringAux = new List<WordCharacter>();
                if (_characterList.Count > 0)
                {
                    for (var i = 0; i < _characterList.Count; i++)
                    {
                        // The i < Count - 1 test comes before the i + 1 access, so a comma in last
                        // position is treated as an ordinary word character.
                        if (_characterList[i].CharacterType == ECharacterType.Punctuation && _characterList[i].Character == Characters.Coma && i < _characterList.Count - 1 &&
                            _characterList[i + 1].CharacterType == ECharacterType.Space)
                        {
                            if (isSpace)
                            {
                                stringAux.Add(_characterList[i]);
                            }
                            else
                            {
                                // Closes the word being built before starting a separator group,
                                // skipping the empty list at the very start.
                                if (stringAux.Count > 0)
                                {
                                    listStringAux.Add(stringAux);
                                    stringAux = new List<WordCharacter>();
                                }
                                stringAux.Add(_characterList[i]);
                                isSpace = true;
                            }
                        }
                        else if (_characterList[i].CharacterType == ECharacterType.Space)
                        {
                            if (isSpace)
                            {
                                stringAux.Add(_characterList[i]);
                            }
                            else
                            {
                                if (stringAux.Count > 0)
                                {
                                    listStringAux.Add(stringAux);
                                    stringAux = new List<WordCharacter>();
                                }
                                stringAux.Add(_characterList[i]);
                                isSpace = true;
                            }
                        }
                        else
                        {
                            if (_characterList[i].CharacterType != ECharacterType.Space)
                            {
                                // Closes a separator group when a word character follows it, then
                                // starts a new word with this character.
                                if (isSpace)
                                {
                                    if (stringAux.Count > 0)
                                    {
                                        listStringAux.Add(stringAux);
                                        stringAux = new List<WordCharacter>();
                                    }
                                    stringAux.Add(_characterList[i]);
                                    isSpace = false;
                                }
                                else
                                {
                                    stringAux.Add(_characterList[i]);
                                }
                            }
                        }
                    }
                    // Flushes the last group, which the loop leaves pending.
                    if (stringAux.Count > 0)
                    {
                        listStringAux.Add(stringAux);
                    }
                }
                return listStringAux;
            }
        }

        /// <summary>
        /// Renders each group of WordsExpanded to a string, keeping the group boundaries.
        /// </summary>
        public List<string> WordsStrings
        {
            get
            {
                var lstCharacters = WordsExpanded;
                var listString = new List<string>();
                foreach (var listCharacters in lstCharacters)
                {
                    var aux = GetTextFromListCharacters(listCharacters);
                    listString.Add(aux);
                }
                return listString;
            }
        }

        /// <summary>
        /// A symbol contributes its SymbolCode as a char rather than its Character, so symbols read
        /// by ParseRuns do not appear as '('.
        /// </summary>
        public static string GetTextFromListCharacters(List<WordCharacter> listCharacters)
        {
            var word = new System.Text.StringBuilder();
            for (var j = 0; j < listCharacters.Count; j++)
            {
                if (!listCharacters[j].Symbol)
                {
                    word.Append(listCharacters[j].Character);
                }
                else
                {
                    word.Append((char)listCharacters[j].SymbolCode);
                }
            }
            return word.ToString();
        }

        /// <summary>
        /// Concatenates all groups. Because the groups cover every character in order, this is the
        /// full text with symbols replaced by their code characters.
        /// </summary>
        public string Text
        {
            get
            {
                var ls = WordsStrings;
                var text = new System.Text.StringBuilder();
                for (var i = 0; i < ls.Count; i++)
                {
                    text.Append(ls[i]);
                }

                return text.ToString();
            }
        }
        #endregion
        #endregion Public properties

        #region Static functions

        /// <summary>
        /// Creates one character per char, with empty symbol, font and highlight, no effects,
        /// Normal style and underline None.
        /// </summary>
        public static WordText FromStringWithNoFormatting(string s)
        {
            return new WordText(s.Select(ch => new WordCharacter(ch, "", "", "", EFontEffect.None, EFontStyle.Normal, EFontUnderlineStyle.None)).ToList());
        }

        /// <summary>
        /// Groups consecutive characters into runs. A new run starts at every symbol and every
        /// Characters.HyphenH, and whenever the effect, style, underline or font differs from the
        /// current run. Processing stops after intMaxLengthText characters, symbols included. For
        /// example, plain "ab" followed by bold "c" gives the two runs "ab" and "c".
        /// </summary>
        public static List<WordRun> GetRuns(IEnumerable<WordCharacter> wordCharacters, int intMaxLengthText, CharacterNormalizeOption compareTypeSpacesHyphens = CharacterNormalizeOption.Normalized)
        {
            var runs = new List<WordRun>();
            var count = 0;
            var sb = new System.Text.StringBuilder();
            var fontEffect = EFontEffect.None;
            var fontStyle = EFontStyle.Normal;
            var fontUnderlineStyle = EFontUnderlineStyle.None;
            var font = string.Empty;

            foreach (var character in wordCharacters)
            {
                if (character.Symbol)
                {
                    // Pending text is flushed first so that it keeps its place before the symbol.
                    // The symbol then becomes a run of its own with its own font.
                    if (sb.Length > 0)
                    {
                        runs.Add(new WordRun(sb, string.Empty,
                            string.IsNullOrEmpty(font)
                                ? new System.Windows.Media.FontFamily()
                                : new System.Windows.Media.FontFamily(font), fontEffect, fontStyle,
                            fontUnderlineStyle));
                    }
                    runs.Add(new WordRun((char)character.SymbolCode, character.SymbolCodeHex, new System.Windows.Media.FontFamily(character.Font),
                        character.FontEffect, character.FontStyle, character.FontUnderlineStyle));
                    fontEffect = character.FontEffect;
                    fontStyle = character.FontStyle;
                    fontUnderlineStyle = character.FontUnderlineStyle;
                    font = string.Empty;
                    sb = new System.Text.StringBuilder();
                }
                else if (character.CharacterRaw == Characters.HyphenH)
                {
                    // A hyphen always starts a new run that begins with it, even when the
                    // formatting is unchanged. With NotNormalized the raw character is written.
                    if (sb.Length > 0)
                    {
                        runs.Add(new WordRun(sb, string.Empty,
                            string.IsNullOrEmpty(font)
                                ? new System.Windows.Media.FontFamily()
                                : new System.Windows.Media.FontFamily(font), fontEffect, fontStyle,
                            fontUnderlineStyle));
                    }
                    fontEffect = character.FontEffect;
                    fontStyle = character.FontStyle;
                    fontUnderlineStyle = character.FontUnderlineStyle;
                    font = string.Empty;
                    sb = new System.Text.StringBuilder();
                    sb.Append(compareTypeSpacesHyphens == CharacterNormalizeOption.NotNormalized
                            ? character.CharacterRaw
                            : character.Character);
                }
                else if (character.FontEffect != fontEffect || character.FontStyle != fontStyle || character.FontUnderlineStyle != fontUnderlineStyle)
                {
                    // The font is reset here. A later character whose Font differs from empty then
                    // goes to the font branch below.
                    if (sb.Length > 0)
                    {
                        runs.Add(new WordRun(sb, string.Empty,
                            string.IsNullOrEmpty(font)
                                ? new System.Windows.Media.FontFamily()
                                : new System.Windows.Media.FontFamily(font), fontEffect, fontStyle,
                            fontUnderlineStyle));
                    }
                    fontEffect = character.FontEffect;
                    fontStyle = character.FontStyle;
                    fontUnderlineStyle = character.FontUnderlineStyle;
                    font = string.Empty;
                    sb = new System.Text.StringBuilder();
                    // Raw characters are used only when NotNormalized is requested and the raw
                    // value is not Characters.CharacterNull; otherwise the normalized Character is
                    // used.
                    sb.Append(compareTypeSpacesHyphens == CharacterNormalizeOption.NotNormalized && character.CharacterRaw != Characters.CharacterNull
                            ? character.CharacterRaw
                            : character.Character);
                }
                else if (character.Font != font)
                {
                    // Same formatting but a different font. The new run records this character's
                    // font for rFonts.
                    if (sb.Length > 0)
                    {
                        runs.Add(new WordRun(sb, string.Empty,
                            string.IsNullOrEmpty(font)
                                ? new System.Windows.Media.FontFamily()
                                : new System.Windows.Media.FontFamily(font), fontEffect, fontStyle,
                            fontUnderlineStyle));
                    }
                    fontEffect = character.FontEffect;
                    fontStyle = character.FontStyle;
                    fontUnderlineStyle = character.FontUnderlineStyle;
                    font = character.Font;
                    sb = new System.Text.StringBuilder();
                    sb.Append(compareTypeSpacesHyphens == CharacterNormalizeOption.NotNormalized && character.CharacterRaw != Characters.CharacterNull
                            ? character.CharacterRaw
                            : character.Character);
                }
                else
                {
                    sb.Append(compareTypeSpacesHyphens == CharacterNormalizeOption.NotNormalized && character.CharacterRaw != Characters.CharacterNull
                            ? character.CharacterRaw
                            : character.Character);
                }
                // Counts after the append, so a limit of 1 keeps only the first character and 4096
                // keeps at most 4096.
                if (++count >= intMaxLengthText)
                {
                    break;
                }
            }
            // Flushes the text that is still pending after the loop.
            if (sb.Length > 0)
            {
                runs.Add(new WordRun(sb, string.Empty,
                    new System.Windows.Media.FontFamily(), fontEffect, fontStyle,
                    fontUnderlineStyle));
            }
            return runs;
        }

        /// <summary>
        /// For each run, builds the w:rPr content: rFonts for non-symbol runs with a font name,
        /// then the formatting nodes when withFormatting is set. w:rPr is omitted when that content
        /// is empty. Text is cut at tabs and hyphens, which become their own elements, while the
        /// rest goes into escaped w:t chunks. "a\tb" becomes
        /// &lt;w:t&gt;a&lt;/w:t&gt;&lt;w:tab/&gt;&lt;w:t&gt;b&lt;/w:t&gt;.
        /// </summary>
        public static string GetWordMlRuns(List<WordRun> runs, bool withFormatting = true)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var run in runs)
            {
                StringBuilder sbRun = new StringBuilder();
                StringBuilder sbProperty = new StringBuilder();
                if (string.IsNullOrEmpty(run.SymbolHex) && !string.IsNullOrEmpty(run.Font.ToString()))
                {
                    sbProperty.Append(string.Format(RunPrFontsWrapper, run.Font));
                }
                if (withFormatting)
                {
                    // The underline overload writes w:u none for None, so with formatting enabled
                    // even plain runs get a w:rPr element.
                    sbProperty.Append(GetWordMlRprNodes(run.FontEffect));
                    sbProperty.Append(GetWordMlRprNodes(run.FontStyle));
                    sbProperty.Append(GetWordMlRprNodes(run.FontUnderlineStyle));
                }
                if (sbProperty.Length > 0)
                {
                    sbRun.Append(string.Format(RunRprWrapper, sbProperty));
                }
                if (string.IsNullOrEmpty(run.SymbolHex))
                {
                    var sbTextAux = new StringBuilder();
                    var text = run.Text.ToString();
                    for (var i = 0; i < text.Length; i++)
                    {
                        char c = text[i];
                        string value;
                        if (CharacterToXmlElement.TryGetValue(c, out value))
                        {
                            // Flushes the text collected before a special character, so that the
                            // special element keeps its position.
                            if (sbTextAux.Length > 0)
                            {
                                // SecurityElement.Escape replaces the XML special characters <, >,
                                // &, " and ', so text cannot break the markup.
                                string aux = SecurityElement.Escape(sbTextAux.ToString());
                                // The check runs on the escaped text. " b" is not equal to its
                                // trimmed form, so it gets the xml:space="preserve" wrapper.
                                if (aux == aux.Trim())
                                {
                                    sbRun.Append(string.Format(TextWordXmlWrapper, aux));
                                }
                                else
                                {
                                    sbRun.Append(string.Format(TextWordXmlWrapperPreserveWhitespace, aux));
                                }
                                sbTextAux.Clear();
                            }
                            sbRun.Append(value);
                        }
                        else
                        {
                            sbTextAux.Append(c);
                        }
                    }
                    if (sbTextAux.Length > 0)
                    {
                        string aux = SecurityElement.Escape(sbTextAux.ToString());
                        if (aux == aux.Trim())
                        {
                            sbRun.Append(string.Format(TextWordXmlWrapper, aux));
                        }
                        else
                        {
                            sbRun.Append(string.Format(TextWordXmlWrapperPreserveWhitespace, aux));
                        }
                    }
                }
                else
                {
                    // A symbol run writes only w:sym with the font and hex code, with no w:t.
                    sbRun.Append(string.Format(RunSymbolWrapper, run.Font, run.SymbolHex));
                }

                sb.Append(string.Format(RunWrapper, sbRun));
                sbRun.Clear();
                sbProperty.Clear();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maps each listed underline style to its w:u value. Styles without a case, such as
        /// Undefined, which ParseRuns starts from, produce an empty string.
        /// </summary>
        private static string GetWordMlRprNodes(EFontUnderlineStyle fontUnderlineStyle)
        {
            var sb = new StringBuilder();
            switch (fontUnderlineStyle)
            {
                case EFontUnderlineStyle.None:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "none"));
                    break;
                case EFontUnderlineStyle.Single:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "single"));
                    break;
                case EFontUnderlineStyle.Words:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "words"));
                    break;
                case EFontUnderlineStyle.Double:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "double"));
                    break;
                case EFontUnderlineStyle.Thick:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "thick"));
                    break;
                case EFontUnderlineStyle.Dotted:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dotted"));
                    break;
                case EFontUnderlineStyle.DottedHeavy:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dottedHeavy"));
                    break;
                case EFontUnderlineStyle.Dash:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dash"));
                    break;
                case EFontUnderlineStyle.DashedHeavy:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dashedHeavy"));
                    break;
                case EFontUnderlineStyle.DashLong:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dashLong"));
                    break;
                case EFontUnderlineStyle.DashLongHeavy:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dashLongHeavy"));
                    break;
                case EFontUnderlineStyle.DotDash:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dotDash"));
                    break;
                case EFontUnderlineStyle.DashDotHeavy:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dashDotHeavy"));
                    break;
                case EFontUnderlineStyle.DotDotDash:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dotDotDash"));
                    break;
                case EFontUnderlineStyle.DashDotDotHeavy:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "dashDotDotHeavy"));
                    break;
                case EFontUnderlineStyle.Wave:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "wave"));
                    break;
                case EFontUnderlineStyle.WavyHeavy:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "wavyHeavy"));
                    break;
                case EFontUnderlineStyle.WavyDouble:
                    sb.Append(string.Format(RunRprPropertyUnderlineWrapper, "wavyDouble"));
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Tests every declared EFontEffect value and emits an element for each whose bits are all
        /// set. Output therefore follows the enum's numeric order. Subscript and Superscript use
        /// their lower-cased names as the vertAlign value, so Superscript writes
        /// w:val="superscript".
        /// </summary>
        private static string GetWordMlRprNodes(EFontEffect fontEffect)
        {
            var sb = new StringBuilder();
            if (fontEffect != EFontEffect.None)
            {
                foreach (EFontEffect test in Enum.GetValues(fontEffect.GetType()))
                {
                    if ((fontEffect & test) == test)
                    {
                        switch (test)
                        {
                            case EFontEffect.AllCaps:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:caps"));
                                break;
                            case EFontEffect.SmallCaps:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:smallCaps"));
                                break;
                            case EFontEffect.Strike:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:strike"));
                                break;
                            case EFontEffect.Dstrike:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:dstrike"));
                                break;
                            case EFontEffect.Subscript:
                            case EFontEffect.Superscript:
                                sb.Append(string.Format(RunRprPropertyVertalignWrapper, test.ToString().ToLower()));
                                break;
                            case EFontEffect.Hidden:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:vanish"));
                                break;
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Italic writes w:i and Bold writes w:b. Normal is skipped up front, so a plain style
        /// produces nothing.
        /// </summary>
        private static string GetWordMlRprNodes(EFontStyle fontStyle)
        {
            var sb = new StringBuilder();
            if (fontStyle != EFontStyle.Normal)
            {
                foreach (EFontStyle test in Enum.GetValues(fontStyle.GetType()))
                {
                    if ((fontStyle & test) == test)
                    {
                        switch (test)
                        {
                            case EFontStyle.Italic:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:i"));
                                break;
                            case EFontStyle.Bold:
                                sb.Append(string.Format(RunRprPropertyWrapper, "w:b"));
                                break;
                        }
                    }
                }
            }

            return sb.ToString();
        }

        #endregion Static functions

        #region character map
        /// <summary>
        /// String-keyed lookup table filled once by the static constructor and read only by
        /// GetTextToCompare.
        /// </summary>
        private static Hashtable _characterMap;

        /// <summary>
        /// Holds two kinds of keys. Four-hex-digit strings are matched against SymbolCodeHex, or
        /// against a character code formatted with "X4". Single-character strings are matched
        /// against the character itself. Several keys share the same value.
        /// </summary>
        private static void InitializeCharacterMap()
        {
            _characterMap = new Hashtable { { "F041", "a" }, { "F042", "b" }, { "F043", "c" }, { "F044", "d" }, { "F045", "e" }, { "F046", "p" }, { "F047", "g" }, { 
                "F048", "e" }, { "F049", "i" }, { "F04A", "t" }, { "F04B", "k" }, { "F04C", "l" }, { "F04D",
                                       "m" }, { "F04E", "n" }, { "F04F", "o" }, { "F050", "p" }, { "F051", "t" }, { "F052", "r" }, { "F053", "s" }, { "F054", 
                                       "t" }, { "F055", "u" }, { "F056", "s" }, { "F057", "o" }, { "F058", "x" }, { "F059", "p" }, { "F05A", "z" }, { "F061", 
                                       "a" }, { "F062", "b" }, { "F063", "c" }, { "F064", "d" }, { "F065", "e" }, { "F066", "p" }, { "F067", "g" }, { "F068", 
                                       "e" }, { "F069", "i" }, { "F06A", "p" }, { "F06B", "k" }, { "F06C", "l" }, { "F06D", "m" }, { "F06E", "n" }, { "F06F", 
                                       "o" }, { "F070", "p" }, { "F071", "t" }, { "F072", "r" }, { "F073", "s" }, { "F074", "t" }, { "F075", "u" }, { "F076", 
                                       "p" }, { "F077", "o" }, { "F078", "x" }, { "F079", "p" }, { "F07A", "z" }, {"F0A1","u"},{"F0B0","0"},{"F0E5","s"},
                { "Α", "a" },   { "Β", "b" },   { "Γ", "g" },   { "Δ", "d" },   { "Ε", "e" },   { "Ζ", "z" },
                { "Η", "e" },   { "Θ", "t" },   { "Ι", "i" },   { "Κ", "k" },   { "Λ", "l" },   { "Μ", "m" },
                { "Ν", "n" },   { "Ξ", "x" },   { "Ο", "o" },   { "Π", "p" },   { "Ρ", "r" },   { "Σ", "s" },
                { "Τ", "t" },   { "Υ", "u" },   { "Φ", "p" },   { "Χ", "c" },   { "Ψ", "p" },   { "Ω", "o" },
                { "α", "a" },   { "β", "b" },   { "γ", "g" },   { "δ", "d" },   { "ε", "e" },   { "ζ", "z" },
                { "η", "e" },   { "θ", "t" },   { "ι", "i" },   { "κ", "k" },   { "λ", "l" },   { "μ", "m" },
                { "ν", "n" },   { "ξ", "x" },   { "ο", "o" },   { "π", "p" },   { "ρ", "r" },   { "ς", "s" },
                { "σ", "s" },   { "τ", "t" },   { "υ", "u" },   { "φ", "p" },   { "χ", "c" },   { "ψ", "p" },
                { "ω", "o" },   { "ϑ", "t" },   { "ϒ", "u" },   { "ϕ", "p" },  {"°","0"} };
        }
        #endregion character map
    }
}
