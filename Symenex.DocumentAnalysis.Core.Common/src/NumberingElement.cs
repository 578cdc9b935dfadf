using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common
{
    #region NumberingElement definition
    /// <summary>
    /// Only Text carries DataMember, so among all the state here it is the only member a
    /// DataContract serializer writes and reads; the parsed lists are not part of the contract.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class NumberingElement
    {
        public FontAttributesWithOffState FontAttributesWithOffState { get; set; }

        #region Class members
        /// <summary>
        /// Font name read on every parse; a case-insensitive match with "Symbol" keeps single
        /// punctuation parts and types every part as Symbol, while an empty value counts like any
        /// other non-Symbol font.
        /// </summary>
        private string _font = string.Empty;
        /// <summary>
        /// Every piece returned by the punctuation-exploding split, spaces and punctuation
        /// included, minus trailing whitespace-only pieces; e.g. "1.2 " becomes "1", ".", "2".
        /// </summary>
        private List<string> _patternArrayRaw = new List<string>();
        /// <summary>
        /// One type per raw part, index-aligned with _patternArrayRaw; whitespace-only parts and
        /// dropped single punctuation parts get Unknown.
        /// </summary>
        private List<ENumberingPatternType> _patternArrayRawTypes = new List<ENumberingPatternType>();
        /// <summary>
        /// Raw parts without the whitespace-only and single punctuation or separator parts;
        /// keywords stay in, so "Section IV." gives "Section", "IV".
        /// </summary>
        private List<string> _patternArrayRawNoPunctuation = new List<string>();
        /// <summary>
        /// Types for _patternArrayRawNoPunctuation, at the same indexes.
        /// </summary>
        private List<ENumberingPatternType> _patternArrayRawNoPunctuationTypes = new List<ENumberingPatternType>();
        /// <summary>
        /// The no-punctuation parts minus keywords other than "ss"; subtracting its count from the
        /// no-punctuation count gives the number of leading keyword parts that NumberingKeyWord and
        /// NumberingPattern assume.
        /// </summary>
        private List<string> _patternArray = new List<string>();
        /// <summary>
        /// Types for _patternArray at the same indexes; GenerateReferenceKey reads them to decide
        /// which parts are normalised as numbers.
        /// </summary>
        private List<ENumberingPatternType> _patternArrayTypes = new List<ENumberingPatternType>();
        /// <summary>
        /// Cache behind Pattern; an empty string means not yet built, so a label whose pattern is
        /// empty is rebuilt on every read.
        /// </summary>
        private string _stringPattern = string.Empty;
        /// <summary>
        /// Cache behind PatternNumberingElement, with the same empty-means-unbuilt rule; only
        /// AddPattern empties both caches.
        /// </summary>
        private string _stringPatternNumberingElement = string.Empty;
        #endregion

        #region constructor and properities

        /// <summary>
        /// -1 and empty strings mark values not yet known. ElementLength, Indent, Parent, Field,
        /// FontAttributesWithOffState and NumberingKeyWordSeparator are not assigned here and keep
        /// their defaults of 0 or null. The part lists start empty, so every key and pattern is
        /// empty until AddPattern runs.
        /// </summary>
        public NumberingElement(ENumberingObjectType type, int id = -1)
        {
            this.Text = string.Empty;
            this.PStyle = string.Empty;
            this.NumId = string.Empty;
            this.IndexOnIlvl = -1;
            this.IlvlGui = -1;
            this.Ilvl = -1;
            this.ElementStart = -1;
            this.ListNumListName = string.Empty;
            this.ListNumStartAt = string.Empty;
            this.ListNumLevel = string.Empty;

            // Type has a private setter, so the value given here stays fixed for the life of the
            // object.
            this.Type = type;

            this.AbstractNumId = string.Empty;
            this.RefSwitch = ERefSwitch.None;
            this.RefBookmark = string.Empty;

            // Id also has a private setter; -1 is used when the caller passes no id.
            this.Id = id;
        }

        public string ListNumLevel { get; set; }

        public string ListNumStartAt { get; set; }

        public string ListNumListName { get; set; }

        /// <summary>
        /// ElementStart starts at -1, while ElementLength has no initial assignment and stays 0
        /// until set.
        /// </summary>
        public int ElementStart { get; set; }

        public int ElementLength { get; set; }

        public ENumberingObjectType Type { get; private set; }

        public float Indent { get; set; }

        public int Id { get; private set; }

        /// <summary>
        /// The setter swaps in the caller's list without touching PatternArrayRawTypes or the
        /// cached pattern strings. A caller assigning here must therefore keep the types list
        /// index-aligned, which PatternNumberingElement and the neighbour lookup in
        /// ParseNumberingPattern rely on.
        /// </summary>
        public List<string> PatternArrayRaw
        {
            get
            {
                return _patternArrayRaw;
            }
            set
            {
                _patternArrayRaw = value;
            }
        }

        /// <summary>
        /// There is no setter, but the list is changed in place: a parse clears and refills it, and
        /// parsing the following label may overwrite entries through the previous-label write-back.
        /// </summary>
        public List<ENumberingPatternType> PatternArrayRawTypes
        {
            get
            {
                return _patternArrayRawTypes;
            }
        }
        /// <summary>
        /// Concatenates the text of each raw part's type with no separator, so "1.2" yields the
        /// texts of Numeric, Unknown and Numeric run together; an empty list gives an empty string.
        /// </summary>
        public string PatternArrayRawTypesString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (ENumberingPatternType obj in this.PatternArrayRawTypes)
                {
                    sb.Append(obj);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Unlike the pattern-array types, this list can be replaced; a replacement must stay
        /// index-aligned with PatternArrayRawNoPunctuation.
        /// </summary>
        public List<ENumberingPatternType> PatternArrayRawNoPunctuationTypes
        {
            get
            {
                return _patternArrayRawNoPunctuationTypes;
            }
            set
            {
                _patternArrayRawNoPunctuationTypes = value;
            }
        }


        /// <summary>
        /// Replacing this list changes what NumberingKeyWord, NumberingPattern and the raw
        /// no-punctuation keys return, without a reparse.
        /// </summary>
        public List<string> PatternArrayRawNoPunctuation
        {
            get
            {
                return _patternArrayRawNoPunctuation;
            }
            set
            {
                _patternArrayRawNoPunctuation = value;
            }
        }

        /// <summary>
        /// Only a parse changes this list, clearing and refilling it in place, so a reference taken
        /// earlier sees the new parts.
        /// </summary>
        public List<string> PatternArray
        {
            get
            {
                return _patternArray;
            }
        }

        /// <summary>
        /// GenerateReferenceKey indexes this list in step with PatternArray, so it needs an entry
        /// at every index PatternArray has.
        /// </summary>
        public List<ENumberingPatternType> PatternArrayTypes
        {
            get
            {
                return _patternArrayTypes;
            }
        }

        /// <summary>
        /// Keyword parts are the leading no-punctuation parts not in PatternArray, e.g. "Section
        /// IV" gives 2 - 1 = 1 part, "Section".
        /// </summary>
        public string NumberingKeyWord
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Only the count decides, not the content: the first N no-punctuation parts are
                // returned whatever they hold, and a zero or negative difference gives an empty
                // string.
                int intNumberOfMainParts = _patternArrayRawNoPunctuation.Count - _patternArray.Count;
                if (intNumberOfMainParts > 0)
                {
                    for (int intMainPart = 0; intMainPart < intNumberOfMainParts; intMainPart++)
                    {
                        if (sb.Length > 0)
                        {
                            // Parts are joined with single spaces, so the spacing and punctuation
                            // that stood between them in Text are lost.
                            sb.Append(Characters.Space);
                        }
                        sb.Append(_patternArrayRawNoPunctuation[intMainPart]);
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Not assigned in the constructor, so it reads null until set from outside.
        /// </summary>
        public string NumberingKeyWordSeparator { get; set; }

        public string NumberingPattern
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Starts where the keyword parts end: for "Section IV" this yields "IV".
                for (int intIndex = _patternArrayRawNoPunctuation.Count - this._patternArray.Count; intIndex < _patternArrayRawNoPunctuation.Count; intIndex++)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(Characters.Space);
                    }
                    sb.Append(_patternArrayRawNoPunctuation[intIndex]);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Assigning Text directly does not reparse; the part lists and cached patterns keep
        /// describing the earlier text until AddPattern is called.
        /// </summary>
        [DataMember]
        public string Text { get; set; }
        public string Font
        {
            get
            {
                return _font;
            }
            // Setting the font reparses Text, since the Symbol font changes how parts are
            // classified.
            set
            {
                _font = value;
                // With no text yet, only the name is stored and the next AddPattern picks it up.
                // The reparse passes no neighbour labels, so types that RerunPatternRecognition
                // had settled are recomputed without them.
                if (!string.IsNullOrEmpty(this.Text))
                {
                    this.AddPattern(Text, NumberingFactory.HashSetNumberingKeyWords);
                }
            }
        }
        public int Ilvl { get; set; }
        public int IlvlGui { get; set; }
        public int IndexOnIlvl { get; set; }
        public string NumId { get; set; }
        public string AbstractNumId { get; set; }
        /// <summary>
        /// Links a label to the label one level up; every full-path key below walks this chain
        /// until it reaches null, so the chain must not contain a cycle.
        /// </summary>
        public NumberingElement Parent { get; set; }
        /// <summary>
        /// Builds the key from this label up its Parent chain by prefixing each ancestor's text; a
        /// null Text ends the walk.
        /// </summary>
        public string KeyBasedOnTextFullPathStopNumberingKeyWords
        {
            get
            {
                StringBuilder sbKey = new StringBuilder();

                // Each level's text is inserted at the front, so the root ends up first. Example:
                // "(a)" under "1." starts the key as "(a)", then "1." loses its dot because the
                // key starts with "(", giving "1(a)".
                for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                {
                    // A null Text ends the walk at once, so neither that label nor any label above
                    // it contributes.
                    if (numberingElement.Text == null)
                    {
                        break;
                    }
                    string numberingElementText = numberingElement.Text;
                    if (sbKey.Length > 0)
                    {
                        // For a root label of exactly "word space word", only the last word is
                        // used as prefix, e.g. "Article 5" contributes "5".
                        if (numberingElement.Parent == null
                            && numberingElement.PatternArrayRaw.Count == 3
                            && numberingElement.PatternArrayRawNoPunctuation.Count == 2
                            && numberingElement.PatternArrayRaw[1] == Characters.Space.ToString())
                        {
                            // This shortening applies only to ancestors, never to the label the
                            // walk starts from, because the key is still empty then; a root
                            // "Article 5" above "(a)" gives "5(a)".
                            numberingElementText = numberingElement.PatternArrayRawNoPunctuation[numberingElement.PatternArrayRawNoPunctuation.Count - 1];
                        }
                        else if (numberingElementText.EndsWith("."))
                        {
                            // Only a key that starts with a bracket makes the dot go, so "1."
                            // above "2" gives "1.2", while above "(a)" it gives "1(a)".
                            if (sbKey[0] == '(' || sbKey[0] == '[')
                            {
                                //strip the "." at the end of this element  - this element might be stripped again on the next level
                                numberingElementText = numberingElementText.Substring(0, numberingElementText.Length - 1);
                            }
                        }
                    }
                    // A parent whose text already begins the key is not added again.
                    if (!sbKey.ToString().StartsWith(numberingElementText))
                    {
                        // StartsWith with an empty string is always true, so a label with empty
                        // Text adds nothing but does not end the walk either.
                        sbKey.Insert(0, numberingElementText);
                    }

                    // The walk up stops after a label that starts with a keyword, so ancestors
                    // above a heading or paragraph label are not part of the key.
                    if (numberingElement.PatternArrayRaw.Count > 1
                        && NumberingFactory.HashSetNumberingKeyWords.Contains(numberingElement.PatternArrayRaw[0]))
                    {
                        //stop if the element starts with a numbering keyword like heading or paragraph 
                        break;
                    }

                } // for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                return sbKey.ToString();
            }
        }

        /// <summary>
        /// Same as the previous key, but it never stops at keywords and never shortens a root
        /// label.
        /// </summary>
        public string KeyBasedOnTextFullPath
        {
            get
            {
                StringBuilder sbKey = new StringBuilder();

                // Same front-insertion walk. Example: "1." above "2" above "(a)" builds "(a)",
                // then "2(a)", then "1.2(a)", because the dot is dropped only when the key starts
                // with a bracket.
                for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                {
                    if (numberingElement.Text == null)
                    {
                        break;
                    }
                    string numberingElementText = numberingElement.Text;

                    if (sbKey.Length > 0)
                    { 
                        if (numberingElementText.EndsWith("."))
                        {
                            if (sbKey[0] == '(' || sbKey[0] == '[')
                            {
                                //strip the "." at the end of this element  - this element might be stripped again on the next level
                                numberingElementText = numberingElementText.Substring(0, numberingElementText.Length - 1);
                            }
                        }
                    }

                    if (!sbKey.ToString().StartsWith(numberingElementText))
                    {
                        sbKey.Insert(0, numberingElementText);
                    }

                } // for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                return sbKey.ToString();
            }
        }

        public string KeyBasedOnPatternFullPath
        {
            get
            {
                StringBuilder sbKey = new StringBuilder();

                // Each level contributes its GenerateReferenceKey output, joined with '-', root
                // first; e.g. "01)" under "3." gives "3-1", since ")" and "." are dropped and "01"
                // parses to 1. A level with an empty pattern array still adds its '-' join, so it
                // shows up as a doubled dash.
                for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                {
                    if (numberingElement.PatternArray != null)
                    {
                        if (sbKey.Length > 0)
                        {
                            sbKey.Insert(0, '-');
                        }
                        sbKey.Insert(0, numberingElement.KeyBasedOnPattern);
                    }
                }
                return sbKey.ToString();
            }
        }

        /// <summary>
        /// An ancestor whose pattern key already starts the key is skipped, so "1" under "1" gives
        /// "1", not "1-1".
        /// </summary>
        public string KeyBasedOnPatternFullPathNoParentDuplication
        {
            get
            {
                StringBuilder sbKey = new StringBuilder();
                for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                {
                    // StartsWith compares text, not levels: "12" under "1" also gives just "12",
                    // because "12" begins with "1".
                    if (numberingElement.PatternArray != null && !sbKey.ToString().StartsWith(numberingElement.KeyBasedOnPattern))
                    {
                        if (sbKey.Length > 0)
                        {
                            sbKey.Insert(0, '-');
                        }
                        sbKey.Insert(0, numberingElement.KeyBasedOnPattern);
                    }
                }
                return sbKey.ToString();
            }
        }

        /// <summary>
        /// Uses '!' between levels instead of '-', so keyword parts stay distinguishable from the
        /// joins between levels.
        /// </summary>
        public string KeyBasedOnPatternRawNoPunctuationFullPathWithMainParts
        {
            get
            {
                StringBuilder sbKey = new StringBuilder();
                // Each level contributes its no-punctuation parts, leading keywords included,
                // through GenerateReferenceKey, which lowercases parts whose lowercase form is a
                // keyword.
                for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                {
                    if (numberingElement.PatternArray != null)
                    {
                        if (sbKey.Length > 0)
                        {
                            sbKey.Insert(0, '!');
                        }
                        sbKey.Insert(0, numberingElement.KeyBasedOnPatternRawNoPunctuation);
                    }
                }
                return sbKey.ToString();
            }
        }

        public string KeyBasedOnPatternRawNoPunctuationFullPath
        {
            get
            {
                StringBuilder sbKey = new StringBuilder();
                // Same as the previous key but with '-' between levels, so the joins inside a
                // level can no longer be told apart from the joins between levels.
                for (NumberingElement numberingElement = this; numberingElement != null; numberingElement = numberingElement.Parent)
                {
                    if (numberingElement.PatternArray != null)
                    {
                        if (sbKey.Length > 0)
                        {
                            sbKey.Insert(0, '-');
                        }
                        sbKey.Insert(0, numberingElement.KeyBasedOnPatternRawNoPunctuation);
                    }
                }
                return sbKey.ToString();
            }
        }

        public string KeyBasedOnPattern
        {
            get
            {
                // Keyword parts other than "ss" are left out, because PatternArray never receives
                // them.
                return GenerateReferenceKey(this.PatternArray, this.PatternArrayTypes);
            }
        }

        public string KeyBasedOnPatternRawNoPunctuation
        {
            get
            {
                // Includes leading keyword parts such as "Section", so two labels with the same
                // number under different keywords get different keys.
                return GenerateReferenceKey(this.PatternArrayRawNoPunctuation, this.PatternArrayRawNoPunctuationTypes);
            }
        }


        public Field Field { get; set; }
        #endregion
        /// <summary>
        /// A null list gives an empty key; an empty list gives indexTo = -1, so the range loop
        /// never runs and the key is empty as well.
        /// </summary>
        public static string GenerateReferenceKey(List<string> patternArray, List<ENumberingPatternType> patternArrayTypes)
        {
            if (patternArray != null)
            {
                int indexFrom = 0;
                int indexTo = patternArray.Count - 1;
                return GenerateReferenceKey(patternArray, patternArrayTypes, indexFrom, indexTo);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Joins parts indexFrom..indexTo with '-'; patternArrayTypes must have an entry at every
        /// index in that range.
        /// </summary>
        public static string GenerateReferenceKey(List<string> patternArray, List<ENumberingPatternType> patternArrayTypes,
            int indexFrom, int indexTo)
        {
            StringBuilder sb = new StringBuilder();
            if (patternArray != null)
            {
                // indexTo is inclusive. Example: parts "Section", "04" typed Alpha and Numeric
                // give "section-4" when "section" is in the keyword set, and "Section-4"
                // otherwise.
                for (int index = indexFrom; index <= indexTo; index++)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('-');
                    }

                    // Numeric parts are normalised through int parsing, so "01" and "1" give the
                    // same key; values that don't parse, such as overflowing ones, are kept as
                    // text.
                    if ((patternArrayTypes[index] & ENumberingPatternType.Numeric) == ENumberingPatternType.Numeric)
                    {
                        int num;
                        // Int32.TryParse with default integer style accepts a leading sign and
                        // surrounding whitespace, so " 7" gives "7" as well.
                        if (Int32.TryParse(patternArray[index], out num))
                        {
                            sb.Append(num);
                        }
                        else
                        {
                            sb.Append(patternArray[index]);
                        }
                    }
                    else if (NumberingFactory.HashSetNumberingKeyWords.Contains(patternArray[index].ToLower()))
                    {
                        // A non-numeric part is lowercased only when its lowercase form is a
                        // keyword, so "Section" and "SECTION" give the same key while "IV" keeps
                        // its case.
                        sb.Append(patternArray[index].ToLower());
                    }
                    else
                    {
                        sb.Append(patternArray[index]);
                    }
                }
            }
            return sb.ToString();
        }

        #region
        /// <summary>
        /// Paragraph style of the numbered element
        /// </summary>
        public string PStyle { get; set; }

        /// <summary>
        /// string that represents the numbering pattern: letters become "A" or "a", digits become "N"
        /// </summary>
        public string Pattern
        {
            get
            {
                // The result is cached in _stringPattern; PatternNumberingElement keeps its own
                // cache, and a parse resets both.
                if (_stringPattern == string.Empty)
                {
                    // Every raw part counts here, spaces and punctuation included, and those are
                    // copied unchanged; e.g. "Section IV." gives "Aaaaaaa AA." and "12)" gives
                    // "NN)".
                    if (this.PatternArrayRaw != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < this.PatternArrayRaw.Count; i++)
                        {
                            string stringPatternStart = this.PatternArrayRaw[i];
                            for (int j = 0; j < stringPatternStart.Length; j++)
                            {
                                if (Char.IsLetter(stringPatternStart[j]))
                                {
                                    if (Char.IsUpper(stringPatternStart[j]))
                                    {
                                        sb.Append("A");
                                    }
                                    else
                                    {
                                        sb.Append("a");
                                    }
                                }
                                else if (Char.IsDigit(stringPatternStart[j]))
                                {
                                    sb.Append("N");
                                }
                                else
                                {
                                    sb.Append(stringPatternStart[j]);
                                }
                            } //for (int j = 0; j < stringPatternStart.Length; j++)
                        } // for (int i = 0; i < this.PatternArrayRaw.Count; i++)
                        _stringPattern = sb.ToString();
                    } // if (this.PatternArrayRaw != null)
                } // if (_stringPattern == string.Empty)
                return _stringPattern;
            } // get
        } // string Pattern
        /// <summary>
        /// string that represents the numbering pattern of the element;
        /// Roman parts are replaced with R or r
        /// </summary>
        public string PatternNumberingElement
        {
            get
            {
                // Unlike Pattern, each part is converted on its own and then collapsed. Examples:
                // "12" gives "N", "IV" typed Roman gives "R", "iv" typed Alpha gives "a", and "Ab"
                // stays "Aa" because its characters differ.
                if (_stringPatternNumberingElement == string.Empty)
                {
                    StringBuilder sbPattern = new StringBuilder();
                    for (int i = 0; i < this.PatternArrayRaw.Count; i++)
                    {
                        string patternArrayRaw = this.PatternArrayRaw[i];
                        StringBuilder sbPatternPart = new StringBuilder();
                        for (int j = 0; j < patternArrayRaw.Length; j++)
                        {
                            if (Char.IsLetter(patternArrayRaw[j]))
                            {
                                if (Char.IsUpper(patternArrayRaw[j]))
                                {
                                    sbPatternPart.Append("A");
                                }
                                else
                                {
                                    sbPatternPart.Append("a");
                                }
                            }
                            else if (Char.IsDigit(patternArrayRaw[j]))
                            {
                                sbPatternPart.Append("N");
                            }
                            else
                            {
                                sbPatternPart.Append(patternArrayRaw[j]);
                            }
                        } //for (int j = 0; j < patternArrayRaw.Length; j++)

                        // A part whose characters are all equal collapses to its first
                        // character, e.g. "NN" → "N".
                        bool boolSame = true;
                        string s = sbPatternPart.ToString();
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (j > 0 && s[j] != s[j-1])
                            {
                                boolSame = false;
                                break;
                            }
                        }
                        if (boolSame)
                        {
                            // The index read below needs a raw type for every raw part, which a
                            // parse always provides since it adds one type per part.
                            if (this.PatternArrayRawTypes == null)
                            {
                                sbPattern.Append(string.Empty);
                            }
                            else
                            {
                                // A collapsed Roman part is written as 'R' or 'r', so "iv" and
                                // "ii" give the same pattern.
                                if ((this._patternArrayRawTypes[i] & ENumberingPatternType.Roman) == ENumberingPatternType.Roman)
                                {
                                    if (Char.IsUpper(s[0]))
                                    {
                                        sbPattern.Append('R');
                                    }
                                    else
                                    {
                                        sbPattern.Append('r');
                                    }
                                }
                                else
                                {
                                    sbPattern.Append(s[0]);
                                }
                            }
                        }
                        else
                        {

                            sbPattern.Append(sbPatternPart);
                        }
                    } // for (int i = 0; i < this.PatternArrayRaw.Count; i++)
                    _stringPatternNumberingElement = sbPattern.ToString();
                } // if (_stringPatternNumberingElement == string.Empty)
                return _stringPatternNumberingElement;
            } // get
        } // string PatternNumberingElement

        /// <summary>
        /// Starts empty, with RefSwitch None; ToString shows the pair only when both Text and
        /// Pattern are empty.
        /// </summary>
        public string RefBookmark { get; set; }

        public ERefSwitch RefSwitch { get; set; }

        /// <summary>
        /// Reparses Text with its neighbouring labels so ambiguous parts such as "i" or "v" can be
        /// settled as Roman or letter.
        /// </summary>
        public void RerunPatternRecognition(NumberingElement numberinElementPrevious, NumberingElement numberingElementNext)
        {
            // Both neighbours must already be parsed, because the parse reads their
            // PatternArrayRaw and PatternArrayRawTypes at the same index. Only the previous
            // label's stored types can be rewritten, never the next label's. Text must not be
            // null, since the split begins by calling Replace on it.
            this.AddPattern(
                    this.Text,
                    numberinElementPrevious,
                    numberingElementNext,
                    NumberingFactory.HashSetNumberingKeyWords);
        }
        /// <summary>
        /// Parses without neighbour context, so a lone "v" or "x" is typed Alpha, and only parts
        /// starting with 'i' can stay Roman.
        /// </summary>
        public void AddPattern(string stringPattern, HashSet<string> hashsetNumberingKeyWords)
        {
            this.AddPattern(stringPattern, null, null, hashsetNumberingKeyWords);
        }
        /// <summary>
        /// Reparsing resets the cached pattern string so Pattern and PatternNumberingElement are
        /// rebuilt from the new parts.
        /// </summary>
        private void AddPattern(string stringPattern, NumberingElement numberinElementPrevious,
            NumberingElement numberingElementNext, HashSet<string> hashsetNumberingKeyWords)
        {
            // Text is stored before parsing, so the text keys and ToString reflect the new text
            // even when the parse yields no parts.
            this.Text = stringPattern;
            // Both caches are emptied before the parse, so the next read of Pattern or
            // PatternNumberingElement rebuilds from the new parts.
            this._stringPattern = string.Empty;
            this._stringPatternNumberingElement = string.Empty;
            // The fields are passed by ref: step 0 clears five of them in place, while the raw
            // parts list is replaced by the new list the split returns.
            NumberingElement.ParseNumberingPattern(this.Text,
                numberinElementPrevious,
                numberingElementNext,
                hashsetNumberingKeyWords,
                ref _patternArrayRaw,
                ref _patternArrayRawTypes,
                ref _patternArrayRawNoPunctuation,
                ref _patternArrayRawNoPunctuationTypes,
                ref _patternArray,
                ref _patternArrayTypes,
                this._font);
        }
        /// <summary>
        /// Parses without neighbour labels into caller-owned lists: null lists are created,
        /// non-null lists are cleared and refilled, and patternArrayRaw is replaced by the split's
        /// new list.
        /// </summary>
        public static void ParseNumberingPattern(string stringPattern, ENumberingObjectType numberingElementType,
            HashSet<string> hashsetNumberingKeyWords, ref List<string> patternArrayRaw,
            ref List<ENumberingPatternType> patternArrayRawTypes, ref List<string> patternArrayRawNoPunctuation,
            ref List<ENumberingPatternType> patternArrayRawNoPunctuationTypes,
            ref List<string> patternArray, ref List<ENumberingPatternType> patternArrayTypes,
            string stringFont)
        {
            NumberingElement.ParseNumberingPattern(stringPattern, null, null, hashsetNumberingKeyWords,
                ref patternArrayRaw, ref patternArrayRawTypes,
                ref patternArrayRawNoPunctuation, ref patternArrayRawNoPunctuationTypes,
                ref patternArray, ref patternArrayTypes, stringFont);
        }
        /// <summary>
        /// Same parse for callers that don't need the raw parts; those go into a local list that is
        /// dropped when the call returns.
        /// </summary>
        static void ParseNumberingPattern(string stringPattern,
            NumberingElement numberingElementPrevious, NumberingElement numberingElementNext,
            HashSet<string> hashsetNumberingKeyWords, ref List<ENumberingPatternType> patternArrayRawTypes,
            ref List<string> patternArrayRawNoPunctuation, ref List<ENumberingPatternType> patternArrayRawNoPunctuationTypes,
            ref List<string> patternArray, ref List<ENumberingPatternType> patternArrayTypes,
            string stringFont)
        {
            List<string> patternArrayRaw = null;

            NumberingElement.ParseNumberingPattern(
                stringPattern,
                numberingElementPrevious,
                numberingElementNext,
                hashsetNumberingKeyWords,
                ref patternArrayRaw,
                ref patternArrayRawTypes,
                ref patternArrayRawNoPunctuation,
                ref patternArrayRawNoPunctuationTypes,
                ref patternArray,
                ref patternArrayTypes,
                stringFont);
        }

        /// <summary>
        /// Splits a label into three aligned views: raw parts with punctuation, parts without
        /// punctuation, and the pattern array without punctuation or keywords. Each string list has
        /// a parallel types list at the same indexes.
        /// </summary>
        static void ParseNumberingPattern(string stringPattern,
            NumberingElement numberingElementPrevious, NumberingElement numberingElementNext,
            HashSet<string> hashsetNumberingKeyWords, ref List<string> patternArrayRaw,
            ref List<ENumberingPatternType> patternArrayRawTypes,
            ref List<string> patternArrayRawNoPunctuation, ref List<ENumberingPatternType> patternArrayRawNoPunctuationTypes,
            ref List<string> patternArray, ref List<ENumberingPatternType> patternArrayTypes,
            string stringFont)
        {
            #region step 0
            // Lists given by the caller are cleared in place rather than replaced, so references
            // held elsewhere see the new parse.
            if (patternArrayRawNoPunctuation == null)
            {
                patternArrayRawNoPunctuation = new List<string>();
            }
            else
            {
                patternArrayRawNoPunctuation.Clear();
            }
            if (patternArrayRawNoPunctuationTypes == null)
            {
                patternArrayRawNoPunctuationTypes = new List<ENumberingPatternType>();
            }
            else
            {
                patternArrayRawNoPunctuationTypes.Clear();
            }
            if (patternArray == null)
            {
                patternArray = new List<string>();
            }
            else
            {
                patternArray.Clear();
            }
            if (patternArrayTypes == null)
            {
                patternArrayTypes = new List<ENumberingPatternType>();
            }
            else
            {
                patternArrayTypes.Clear();
            }
            if (patternArrayRawTypes == null)
            {
                patternArrayRawTypes = new List<ENumberingPatternType>();
            }
            else
            {
                patternArrayRawTypes.Clear();
            }
            #endregion
            #region step 1
            // Punctuation is split out even inside words here, so "1.2" becomes "1", ".", "2"
            // rather than the single "1.2" that the non-exploding split keeps.
            patternArrayRaw = ParseStringIntoWordStrings(stringPattern, true);

            // When every part is whitespace the list ends up empty, the typing loop adds nothing,
            // and all output lists stay empty.
            if (patternArrayRaw != null && patternArrayRaw.Count > 0)
            {
                // Trailing whitespace-only parts are dropped so that the part count matches
                // neighbouring labels, e.g. "1.2 " and "1.3".
                for (int intIndex = patternArrayRaw.Count - 1; intIndex >= 0; intIndex--)
                {
                    if (!String.IsNullOrEmpty(patternArrayRaw[intIndex])
                        && !String.IsNullOrEmpty(patternArrayRaw[intIndex].Trim()))
                    {
                        break;
                    }
                    else
                    {
                        patternArrayRaw.RemoveAt(intIndex);
                    }
                }
            }

            // Neighbours are used for Roman detection only when they split into the same number of
            // parts, so index i refers to the matching position.
            bool boolHasPreviousList = numberingElementPrevious != null
                && numberingElementPrevious.PatternArrayRaw != null
                && numberingElementPrevious.PatternArrayRaw.Count == patternArrayRaw.Count;

            // Reading a neighbour's types at index i also relies on that neighbour's raw types
            // being index-aligned with its raw parts, which holds once the neighbour has been
            // parsed.
            bool boolHasNextList = numberingElementNext != null
                && numberingElementNext.PatternArrayRaw != null
                && numberingElementNext.PatternArrayRaw.Count == patternArrayRaw.Count;
            #endregion
            #region step 2
            for (int i = 0; i < patternArrayRaw.Count; i++)
            {
                // trimmed only chooses the branch; the untrimmed part is what gets stored and
                // typed.
                string trimmed = patternArrayRaw[i].Trim();

                string stringPatternStart = patternArrayRaw[i];
                string stringPatternPartPrevious = string.Empty;
                ENumberingPatternType typePatternPartPrevious = ENumberingPatternType.Unknown;

                string stringPatternPartNext = string.Empty;
                // typePatternPartPrevious starts as the previous label's stored type at this index
                // and goes to GetPatternType by ref, which may rewrite it. Without an aligned
                // previous label it stays Unknown, and nothing is written back.
                if (boolHasPreviousList)
                {
                    stringPatternPartPrevious = numberingElementPrevious.PatternArrayRaw[i];
                    typePatternPartPrevious = numberingElementPrevious.PatternArrayRawTypes[i];
                }
                if (boolHasNextList)
                {
                    stringPatternPartNext = numberingElementNext.PatternArrayRaw[i];
                }

                // Whitespace-only parts keep a type slot so the raw types list stays index-aligned
                // with patternArrayRaw.
                if (trimmed.Length == 0)
                {
                    patternArrayRawTypes.Add(ENumberingPatternType.Unknown);
                }
                else
                {
                    // A single punctuation or separator character is dropped from every list
                    // except the raw types list, unless the font is Symbol, where such a character
                    // can be the numbering symbol itself.
                    if (trimmed.Length == 1
                        && string.Compare(stringFont, "Symbol", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Example: in "1.2" the "." gets an Unknown raw type and appears in no
                        // other list, so the no-punctuation and pattern lists hold "1", "2".
                        if (Char.IsPunctuation(trimmed[0]) || Char.IsSeparator(trimmed[0]))
                        {
                            patternArrayRawTypes.Add(ENumberingPatternType.Unknown);
                            continue;
                        }
                    }
                    if (hashsetNumberingKeyWords.Contains(trimmed))
                    {
                        patternArrayRawNoPunctuation.Add(patternArrayRaw[i]);
                        ENumberingPatternType thisPatternPartType = NumberingElement.GetPatternType(stringPatternStart, stringPatternPartPrevious, stringPatternPartNext, ref typePatternPartPrevious, stringFont);
                        patternArrayRawNoPunctuationTypes.Add(thisPatternPartType);
                        patternArrayRawTypes.Add(thisPatternPartType);
                        // Keywords go only into the raw and no-punctuation lists, so they are
                        // excluded from PatternArray; "ss" is the one keyword also kept there.
                        if (trimmed == "ss")
                        {
                            patternArray.Add(patternArrayRaw[i]);
                            patternArrayTypes.Add(thisPatternPartType);
                        }
                        // The neighbour rules may reclassify the previous element's part; write
                        // that type back into the previous element at the same position in each
                        // list, when that list is long enough.
                        if (numberingElementPrevious != null && typePatternPartPrevious != ENumberingPatternType.Unknown)
                        {
                            // The index is this label's latest position in each list; it matches
                            // the previous label's position only if both labels dropped the same
                            // parts before it, and the Count check keeps the write in range.
                            if (numberingElementPrevious.PatternArrayRawTypes.Count >= patternArrayRawTypes.Count)
                            {
                                numberingElementPrevious.PatternArrayRawTypes[patternArrayRawTypes.Count - 1] = typePatternPartPrevious;
                            }
                            if (numberingElementPrevious.PatternArrayRawNoPunctuationTypes.Count >= patternArrayRawNoPunctuationTypes.Count)
                            {
                                numberingElementPrevious.PatternArrayRawNoPunctuationTypes[patternArrayRawNoPunctuationTypes.Count - 1] = typePatternPartPrevious;
                            }
                            if (trimmed == "ss" && numberingElementPrevious.PatternArrayTypes.Count >= patternArrayTypes.Count)
                            {
                                numberingElementPrevious.PatternArrayTypes[patternArrayTypes.Count - 1] = typePatternPartPrevious;
                            }

                        }
                    } // if (hashsetNumberingKeyWords.Contains(trimmed))
                    else
                    {
                        // Example: "2.1" after "1.1" splits into three raw parts just like its
                        // neighbour, so "2" is typed against "1" at index 0 and "1" against "1" at
                        // index 2, and the previous label's types at those indexes are overwritten
                        // with what GetPatternType leaves in typePatternPartPrevious.
                        patternArrayRawNoPunctuation.Add(patternArrayRaw[i]);
                        ENumberingPatternType thisPatternPartType = NumberingElement.GetPatternType(stringPatternStart, stringPatternPartPrevious, stringPatternPartNext, ref typePatternPartPrevious, stringFont);
                        patternArrayRawNoPunctuationTypes.Add(thisPatternPartType);
                        patternArray.Add(patternArrayRaw[i]);
                        patternArrayTypes.Add(thisPatternPartType);
                        patternArrayRawTypes.Add(thisPatternPartType);
                        // Same write-back as for keywords, also into PatternArrayTypes since this
                        // part belongs to the pattern array.
                        if (numberingElementPrevious != null && typePatternPartPrevious != ENumberingPatternType.Unknown)
                        {
                            if (numberingElementPrevious.PatternArrayTypes.Count >= patternArrayTypes.Count)
                            {
                                numberingElementPrevious.PatternArrayTypes[patternArrayTypes.Count - 1] = typePatternPartPrevious;
                            }
                            if (numberingElementPrevious.PatternArrayRawTypes.Count >= patternArrayRawTypes.Count)
                            {
                                numberingElementPrevious.PatternArrayRawTypes[patternArrayRawTypes.Count - 1] = typePatternPartPrevious;
                            }
                            if (numberingElementPrevious.PatternArrayRawNoPunctuationTypes.Count >= patternArrayRawNoPunctuationTypes.Count)
                            {
                                numberingElementPrevious.PatternArrayRawNoPunctuationTypes[patternArrayRawNoPunctuationTypes.Count - 1] = typePatternPartPrevious;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns the number of characters in the label up to the first non-separator part after
        /// the keyword, plus that part's leading separators. With no keyword given, a keyword first
        /// part is used.
        /// </summary>
        public static int GetKeywordOffset(string keyWord, List<string> patternArrayRaw)
        {
            // patternArrayRaw must not be null. With no keyword given and a first part that is not
            // a keyword, the result is 0.
            int intOffset = 0;
            if (String.IsNullOrEmpty(keyWord) && patternArrayRaw.Count > 0
                && NumberingFactory.HashSetNumberingKeyWords.Contains(patternArrayRaw[0]))
            {
                keyWord = patternArrayRaw[0];
            }
            if (!String.IsNullOrEmpty(keyWord) && patternArrayRaw.Count > 0)
            {
                // The first part is counted whole, on the assumption that the text starts with the
                // keyword.
                intOffset += patternArrayRaw[0].Length;
                if (patternArrayRaw.Count > 1)
                {
                    for (int i = 1; i < patternArrayRaw.Count; i++)
                    {
                        // Only a part found after the whole keyword length has been passed ends
                        // the count.
                        if (patternArrayRaw[i].Trim(Characters.HashsetKeywordSeparators.ToArray()).Length > 0 && intOffset >= keyWord.Length)
                        {
                            // Example: keyWord "Article" with parts "Article", " ", "5": if space
                            // is one of the keyword separators, " " adds 1 and "5" adds 0, giving
                            // 8; otherwise " " already ends the count at 7.
                            int strippedLength = patternArrayRaw[i].Length
                                    - patternArrayRaw[i].TrimStart(Characters.HashsetKeywordSeparators.ToArray()).Length;
                            intOffset += strippedLength;
                            break;
                        }
                        // Parts still inside the keyword, or made only of separators, are counted
                        // whole; if no part ends the count, the total length of all parts is
                        // returned.
                        intOffset += patternArrayRaw[i].Length;
                    }
                }
            }
            return intOffset;
        }

        public static string GetKeywordSeparator(string rangeToAssignFullText, string keyWord)
        {
            string keywordSeaparator = string.Empty;
            // Only the keyword's length is used, so the text is assumed to start with the keyword;
            // e.g. keyword "Article" with text "Article-5" looks at '-'. The text must not be null
            // when a keyword is given.
            if (!String.IsNullOrEmpty(keyWord)
                && rangeToAssignFullText.Length > keyWord.Length)
            {
                // The separator is the single character right after the keyword, and only when it
                // belongs to HashsetKeywordSeparators; otherwise empty.
                keywordSeaparator = rangeToAssignFullText[keyWord.Length].ToString();
                if (!Characters.HashsetKeywordSeparators.Contains(keywordSeaparator[0]))
                {
                    keywordSeaparator = string.Empty;
                }
            }
            return keywordSeaparator;
        }

        /// <summary>
        /// Without exploding, punctuation between a non-space run and a following letter or digit
        /// stays inside the word, so "1.2" and "men's" each stay one entry.
        /// </summary>
        public static List<string> ParseStringIntoWordStrings(string stringToParse)
        {
            return ParseStringIntoWordStrings(stringToParse, false);
        }

        /// <summary>
        /// Splits text into runs of word characters, runs of spaces and single punctuation marks.
        /// Quote characters are never split out on their own.
        /// </summary>
        public static List<string> ParseStringIntoWordStrings(string stringToParse, bool boolExplodePunctuation)
        {
            // stringToParse must not be null. Left-to-right marks become spaces before
            // normalisation, so they split words like ordinary spaces.
            stringToParse = stringToParse.Replace(Characters.LeftToRightMark, Characters.Space);
            stringToParse = Shared.GetNormalizedText(stringToParse);

            List<string> list = new List<string>();
            StringBuilder sb = new StringBuilder();
            // Tracks whether the run in sb is made of spaces; it is updated only for
            // non-punctuation characters.
            bool boolIsPreviousCharacterSpace = false;
            for (int i = 0; i < stringToParse.Length; i++)
            {
                char c = stringToParse[i];
                // At the first character, any punctuation, a quote included, is emitted as its own
                // entry straight away.
                if (i == 0)
                {
                    sb.Append(c);
                    if (c == Characters.Space)
                    {
                        boolIsPreviousCharacterSpace = true;
                    }
                    else
                    {
                        boolIsPreviousCharacterSpace = false;
                        if (Char.IsPunctuation(c))
                        {
                            list.Add(sb.ToString());
                            sb.Length = 0;
                        }
                    }
                }
                else
                {
                    // From the second character on, quote characters fall through to the word
                    // logic and stay in the current run.
                    if (Char.IsPunctuation(c) && c != Characters.Quote && c != Characters.QuoteH)
                    {
                        if (sb.Length > 0)
                        {
                            //punctuation inside a word (such as "'" in "men's") is not split into a separate entry
                            //unless boolExplodePunctuation is set
                            if (!boolIsPreviousCharacterSpace && i + 1 < stringToParse.Length &&
                                    Char.IsLetterOrDigit(stringToParse[i + 1])
                                    && !boolExplodePunctuation)
                            {
                                sb.Append(c);
                                continue;
                            }

                            list.Add(sb.ToString());
                            sb.Length = 0;
                        }
                        // The mark itself is always its own entry, so "1.)" gives "1", ".", ")"
                        // even without exploding.
                        list.Add(stringToParse[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        // A leading run of section characters, e.g. "§§", stays one entry and is
                        // split from what follows.
                        if (c == Characters.SectionChar
                            && list.Count == 0
                            && sb.Length == i
                            && sb[i - 1] == Characters.SectionChar)
                        {
                            sb.Append(c);
                            continue;
                        }
                        else if (list.Count == 0 && sb[i - 1] == Characters.SectionChar)
                        {
                            // Reached at the first character after the leading section run; list
                            // is still empty, so sb holds every character read so far and sb[i -
                            // 1] is the one just before c.
                            list.Add(sb.ToString());
                            sb.Length = 0;
                        }

                        // A new entry starts wherever the input switches between space and
                        // non-space, and at every line break.
                        if ((c != Characters.Space
                            && boolIsPreviousCharacterSpace)
                            || !boolIsPreviousCharacterSpace && c == Characters.Space
                            || c == Characters.LineBrake)
                        {
                            // Example: "1  a" gives "1", "  ", "a". A line-break character starts
                            // a new entry, but the characters after it join that entry, so x,
                            // break, y gives "x" and the break followed by "y".
                            if (sb.Length > 0)
                            {
                                list.Add(sb.ToString());
                                sb.Length = 0;
                            }
                        }

                        sb.Append(c);
                        if (c == Characters.Space)
                        { 
                            boolIsPreviousCharacterSpace = true;
                        }
                        else
                        {
                            boolIsPreviousCharacterSpace = false;
                        }
                    }
                }
            }
            if (sb.Length > 0)
            {
                list.Add(sb.ToString());
            }
            return list;
        }

        /// <summary>
        /// Classifies one label part as Numeric, Alpha, AlphaNumeric, Roman or Symbol, with case
        /// flags; the part in the same position of the previous and next label settles Roman vs
        /// letter. The previous part's type may be changed through patternPreviousType.
        /// </summary>
        public static ENumberingPatternType GetPatternType(string stringPattern, string stringPatternPrevious, string stringPatternNext, 
            ref ENumberingPatternType patternPreviousType, string stringFont)
        {
            // Only the first character sets the base type; later characters can only move it to
            // AlphaNumeric or Mixedcase. So "Ab" ends as Alpha with Mixedcase, "A1" and "1a" as
            // AlphaNumeric, and a first character that is neither letter nor number leaves the
            // base type unset.
            ENumberingPatternType type = ENumberingPatternType.Unknown;
            for (int i = 0; i < stringPattern.Length; i++)
            {
                char c = stringPattern[i];
                if (i == 0)
                {
                    // With the Symbol font every part is typed Symbol, whatever its characters.
                    if (String.Compare(stringFont, "symbol", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        type = ENumberingPatternType.Symbol;
                    }
                    else
                    {
                        // Char.IsNumber also accepts characters such as superscript digits and
                        // fractions, which Pattern's Char.IsDigit test copies unchanged instead of
                        // writing "N".
                        if (Char.IsNumber(c))
                        {
                            type = ENumberingPatternType.Numeric;
                        }
                        else if (Char.IsLetter(c))
                        {
                            type = ENumberingPatternType.Alpha;
                        }
                    }
                    // The case flag comes only from the first letter; later letters can only turn
                    // it into Mixedcase.
                    if ((type & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha)
                    {
                        if (Char.IsLower(c))
                        {
                            type |= ENumberingPatternType.Lowercase;
                        }
                        else if (Char.IsUpper(c))
                        {
                            type |= ENumberingPatternType.Uppercase;
                        }
                    }
                }
                else
                {
                    // A digit after a letter, or a letter after a digit, turns the part into
                    // AlphaNumeric; a case change inside letters turns it into Mixedcase.
                    if (Char.IsNumber(c))
                    {
                        if ((type & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha)
                        {
                            type &= ~ENumberingPatternType.Alpha;
                            type |= ENumberingPatternType.AlphaNumeric;
                        }
                    }
                    else if (Char.IsLetter(c))
                    {
                        if ((type & ENumberingPatternType.Numeric) == ENumberingPatternType.Numeric)
                        {
                            type &= ~ENumberingPatternType.Numeric;
                            type |= ENumberingPatternType.AlphaNumeric;
                        }
                        else if ((type & ENumberingPatternType.Uppercase) == ENumberingPatternType.Uppercase
                            && Char.IsLower(c))
                        {
                            type &= ~ENumberingPatternType.Uppercase;
                            type |= ENumberingPatternType.Mixedcase;
                        }
                        else if ((type & ENumberingPatternType.Lowercase) == ENumberingPatternType.Lowercase
                            && Char.IsUpper(c))
                        {
                            type &= ~ENumberingPatternType.Lowercase;
                            type |= ENumberingPatternType.Mixedcase;
                        }
                    }
                }
            }


            // A pure-case alphabetic part that is a key of the Roman dictionary starts as Roman;
            // the neighbour rules below may turn it back into Alpha.
            if ((type & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha
                && (type & ENumberingPatternType.Mixedcase) != ENumberingPatternType.Mixedcase
                && NumberingFactory.DictionaryRomanNumbers.ContainsKey(stringPattern.ToLower()))
            {
                type |= ENumberingPatternType.Roman;
                type &= ~ENumberingPatternType.Alpha;
            }
            // Everything below runs only for parts now typed Roman; each rule either returns this
            // part to Alpha or retypes the previous part through patternPreviousType.
            if ((type & ENumberingPatternType.Roman) == ENumberingPatternType.Roman)
            {
                if (!String.IsNullOrEmpty(stringPatternPrevious))
                {
                    // Two same-length parts whose first letters run b→c, c→d, k→l, l→m, u→v or w→x
                    // are read as consecutive letters, so "c" after "b" is Alpha, not Roman.
                    if (stringPattern.Length == stringPatternPrevious.Length
                        && ((stringPatternPrevious.ToLower()[0] == 'b' && stringPattern.ToLower()[0] == 'c')
                            || (stringPatternPrevious.ToLower()[0] == 'c' && stringPattern.ToLower()[0] == 'd')
                            || (stringPatternPrevious.ToLower()[0] == 'k' && stringPattern.ToLower()[0] == 'l')
                            || (stringPatternPrevious.ToLower()[0] == 'l' && stringPattern.ToLower()[0] == 'm')
                            || (stringPatternPrevious.ToLower()[0] == 'u' && stringPattern.ToLower()[0] == 'v')
                            || (stringPatternPrevious.ToLower()[0] == 'w' && stringPattern.ToLower()[0] == 'x')))
                    {
                        type |= ENumberingPatternType.Alpha;
                        type &= ~ENumberingPatternType.Roman;
                    }
                    else if ((stringPatternPrevious.Length == 1 &&
                        ((stringPatternPrevious.ToLower() == "b" && stringPattern.ToLower() == "c")
                        || (stringPatternPrevious.ToLower() == "c" && stringPattern.ToLower() == "d")
                        || (stringPatternPrevious.ToLower() == "k" && stringPattern.ToLower() == "l")
                        || (stringPatternPrevious.ToLower() == "l" && stringPattern.ToLower() == "m")
                        || (stringPatternPrevious.ToLower() == "u" && stringPattern.ToLower() == "v")
                        || (stringPatternPrevious.ToLower() == "w" && stringPattern.ToLower() == "x")))
                        ||
                        (stringPattern.Length == 1 &&
                        (stringPatternPrevious.ToLower()[0] == 'h' && stringPattern.ToLower()[0] == 'i'
                        || (stringPatternPrevious.ToLower() != "xcix" && stringPattern.ToLower()[0] == 'c')
                        || (stringPatternPrevious.ToLower() != "cdxcix" && stringPattern.ToLower()[0] == 'd')
                        || (stringPatternPrevious.ToLower() != "xlix" && stringPattern.ToLower()[0] == 'l')
                        || (stringPatternPrevious.ToLower() != "cmxcix" && stringPattern.ToLower()[0] == 'm')
                        || (stringPatternPrevious.ToLower() == "u" && stringPattern.ToLower()[0] == 'v')
                        || (stringPatternPrevious.ToLower() == "w" && stringPattern.ToLower()[0] == 'x')))
                        ||
                        (stringPattern.Length > 1 &&
                        (stringPatternPrevious.ToLower() == "hh" && stringPattern.ToLower() == "ii"
                        || stringPatternPrevious.ToLower() == "hhh" && stringPattern.ToLower() == "iii"
                        || (!String.IsNullOrEmpty(stringPatternPrevious) && !NumberingFactory.DictionaryRomanNumbers.ContainsKey(stringPattern.ToLower())))))
                    {
                        // Besides the single-letter pairs, a lone "c", "d", "l" or "m" becomes
                        // Alpha unless the previous part is the Roman numeral just below it (xcix,
                        // cdxcix, xlix, cmxcix, i.e. 99, 499, 49, 999). A lone "i" after "h", and
                        // "ii" or "iii" after "hh" or "hhh", also become Alpha.
                        type |= ENumberingPatternType.Alpha;
                        type &= ~ENumberingPatternType.Roman;
                    }
                    else if ((stringPattern.ToLower() == "vi" && stringPatternPrevious.ToLower() == "v"
                        && (patternPreviousType & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha)
                        || (stringPattern.ToLower() == "xi" && stringPatternPrevious == "x"
                        && (patternPreviousType & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha)
                        || (stringPattern.ToLower() == "iii" && stringPatternPrevious == "ii"
                        && (patternPreviousType & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha)
                        || (stringPattern.ToLower() == "ii" && stringPatternPrevious == "i"
                        && (patternPreviousType & ENumberingPatternType.Alpha) == ENumberingPatternType.Alpha))
                    {
                        // This part stays Roman and the previous Alpha part is retyped Roman, e.g.
                        // "v" typed Alpha followed by "vi". The previous part is lowercased only
                        // in the "v" case; "x", "ii" and "i" must match exactly, so "X" before
                        // "XI" does not trigger this rule.
                        patternPreviousType |= ENumberingPatternType.Roman;
                        patternPreviousType &= ~ENumberingPatternType.Alpha;
                    }
                    else if (!String.IsNullOrEmpty(stringPatternNext) && stringPattern.ToLower()[0] == 'x'
                        && stringPatternNext.ToLower()[0] == 'y')
                    {
                        // A part starting with 'x' whose part in the next label starts with 'y' is
                        // read as a letter sequence, in either case.
                        type |= ENumberingPatternType.Alpha;
                        type &= ~ENumberingPatternType.Roman;
                    }  else if (stringPatternPrevious.Length == 1 && stringPattern.Length == 1 && stringPatternPrevious.ToLower() == "x" && stringPattern.ToLower()[0] == 'x')
                    {
                        // Two single "x" parts in a row: the previous one is retyped Roman and
                        // this one stays Roman.
                        patternPreviousType |= ENumberingPatternType.Roman;
                        patternPreviousType &= ~ENumberingPatternType.Alpha;
                    }
                }
                else
                {
                    // With no previous part, only a part starting with 'i' stays Roman; "c", "d",
                    // "l", "m", "v", "x" alone default to Alpha.
                    if (stringPattern.Length > 0 && stringPattern.ToLower()[0] != 'i')
                    {
                        type |= ENumberingPatternType.Alpha;
                        type &= ~ENumberingPatternType.Roman;
                    }
                }
            }
            // patternPreviousType has been changed only by the two previous-retyping rules;
            // ParseNumberingPattern writes it back into the previous label's lists.
            return type;
        }

        /// <summary>
        /// Shows Text with its numbering ids, falling back to the pattern and then to the bookmark.
        /// </summary>
        public override string ToString()
        {
            // The ids are appended even while they still hold their -1 or empty defaults.
            if (!String.IsNullOrEmpty(this.Text))
            {
                StringBuilder sb = new StringBuilder(Text);
                sb.Append(string.Format("   numId=[{0}] ilLvl=[{1}] abstNumId=[{2}] ", this.NumId, this.Ilvl, this.AbstractNumId));
                if (this.Field != null)
                {
                    // The InstrText of the attached Field is added only when a Field is set.
                    sb.Append(string.Format(" *** [{0}]", this.Field.InstrText));
                }
                return sb.ToString();
            }
            else if (!String.IsNullOrEmpty(this.Pattern))
            {
                // Reading Pattern here fills its cache. It can be non-empty with empty Text when
                // raw parts were assigned through the PatternArrayRaw setter, or when Text was
                // changed after a parse.
                return this.Pattern;
            }
            else if (!String.IsNullOrEmpty(this.RefBookmark))
            {
                // Last fallback for a label with neither text nor pattern; e.g. bookmark "bm" with
                // no switch shows "bm [None]".
                return string.Format("{0} [{1}]", RefBookmark, RefSwitch);
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    }//public class NumberingElement
    #endregion
} // namespace Symenex.DocumentAnalysis.Core.Common
