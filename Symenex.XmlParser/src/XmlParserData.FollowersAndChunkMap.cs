/*
 * Keeps nested formatting, track-change, content-control and field-code state in stacks while the
 * package XML is read. The callers push an entry when an element starts and call EndObject when it
 * ends. Static helpers set or clear font flags from the current element's w:val attribute, and
 * others map space and hyphen variants to plain characters. The remaining members find paragraph
 * ranges by story type and split paragraphs into chunks, reading MapText, MapStoryType and
 * MapTrackChanges. Dispose clears and nulls most of the maps, so it has to come after those calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.XmlParser
{
    public partial class XmlParserData : IDisposable
    {
        #region Private Static Fields

        /// <summary>
        /// Static and not readonly, so one value is shared by every instance and can be reassigned
        /// at run time.
        /// </summary>
        private static int MAX_LIST_LEVEL = 8;

        /// <summary>
        /// Package part paths in the order the list names; the last three entries have no file name
        /// or extension, unlike the others.
        /// </summary>
        private static readonly List<string> ListPackagesToProcessInOrderOfExecution =
            new List<string>
            {
                @"/word/theme/theme1.xml",
                @"/word/styles.xml",
                @"/word/numbering.xml",
                @"/word/_rels/document.xml.rels",
                @"/word/document.xml",
                @"/word/endnotes.xml",
                @"/word/footnotes.xml",
                @"/word/header",
                @"/word/footer",
                @"/customXml/item"
            };


        #endregion

        #region Private Subclasses

        /// <summary>
        /// The top of the stack holds the formatting in effect; defaults for each block type are
        /// worked out once, in the constructor.
        /// </summary>
        private class FontAttributesFollower
        {
            private readonly Stack<FontAttributes> _stackAttributes = new Stack<FontAttributes>();

            private NumberingFactory Numbering { get; set; }

            private FontAttributes FlagsParagraphDefault { get; set; }

            private FontAttributes FlagsParagraphPropertyDefault { get; set; }

            private FontAttributes FlagsTableDefault { get; set; }

            public FontAttributes Attributes
            {
                // Returns null on an empty stack instead of throwing, so callers can test for no
                // open object.
                get { return _stackAttributes.Count > 0 ? _stackAttributes.Peek() : null; }
            }

            public FontAttributesFollower(NumberingFactory numbering)
            {
                Numbering = numbering;

                // Each default is looked up with an empty style id, and Numbering must be non-null
                // here or the constructor throws.
                FlagsParagraphDefault =
                    new FontAttributes(Numbering.GetFontEffect(string.Empty, EStyleType.Paragraph),
                                       Numbering.GetFontStyle(string.Empty, EStyleType.Paragraph),
                                       Numbering.GetFontUnderlineStyle(string.Empty, EStyleType.Paragraph),
                                       "NewParagraph",
                                       EStyleType.Paragraph);

                FlagsParagraphPropertyDefault =
                    new FontAttributes(Numbering.GetFontEffect(string.Empty, EStyleType.ParagraphProperty),
                                       Numbering.GetFontStyle(string.Empty, EStyleType.ParagraphProperty),
                                       Numbering.GetFontUnderlineStyle(string.Empty, EStyleType.ParagraphProperty),
                                       "NewParagraphProperty",
                                       EStyleType.ParagraphProperty);

                FlagsTableDefault = new FontAttributes(Numbering.GetFontEffect(string.Empty, EStyleType.Table),
                                                        Numbering.GetFontStyle(string.Empty, EStyleType.Table),
                                                        Numbering.GetFontUnderlineStyle(string.Empty, EStyleType.Table),
                                                        "NewTable",
                                                        EStyleType.Table);
            }

            public void NewTable()
            {
                // Pushes a new object built from the default's values and not the default itself,
                // so later flag changes on the top entry cannot alter the stored default.
                _stackAttributes.Push(new FontAttributes(FlagsTableDefault.FontEffect,
                                                         FlagsTableDefault.FontStyle,
                                                         FlagsTableDefault.FontUnderlineStyle,
                                                         "NewTable",
                                                         EStyleType.Table));
            }

            public void NewParagraph()
            {
                _stackAttributes.Push(new FontAttributes(FlagsParagraphDefault.FontEffect,
                                                         FlagsParagraphDefault.FontStyle,
                                                         FlagsParagraphDefault.FontUnderlineStyle,
                                                         "NewParagraph",
                                                         EStyleType.Paragraph));
            }

            public void NewParagraphProperty()
            {
                _stackAttributes.Push(new FontAttributes(FlagsParagraphPropertyDefault.FontEffect,
                                                         FlagsParagraphPropertyDefault.FontStyle,
                                                         FlagsParagraphPropertyDefault.FontUnderlineStyle,
                                                         "NewParagraphProperty",
                                                         EStyleType.ParagraphProperty));
            }

            /// <summary>
            /// Copies all five values of the current top, style id and type included, so a run
            /// starts with its container's formatting. Stack.Peek throws on an empty stack, so a
            /// table, paragraph or paragraph-property entry must already be open.
            /// </summary>
            public void NewRun()
            {
                _stackAttributes.Push(
                    new FontAttributes(_stackAttributes.Peek().FontEffect,
                                       _stackAttributes.Peek().FontStyle,
                                       _stackAttributes.Peek().FontUnderlineStyle,
                                       _stackAttributes.Peek().StyleId,
                                       _stackAttributes.Peek().StyleType));
            }

            /// <summary>
            /// No count check here, unlike the other followers, so each call must match an earlier
            /// push; an extra call throws InvalidOperationException.
            /// </summary>
            public void EndObject()
            {
                _stackAttributes.Pop();
            }

            /// <summary>
            /// Replaces the top entry with the formatting of the named style; flags on the replaced
            /// entry are not merged into the new one.
            /// </summary>
            public void StyleOverride(String stringStyleId, EStyleType styleType)
            {
                // Requires an open entry; Pop on an empty stack throws.
                FontAttributes artifact = _stackAttributes.Pop();
                FontAttributes fontAttributesStyle = new FontAttributes(Numbering.GetFontEffect(stringStyleId, styleType),
                                                   Numbering.GetFontStyle(stringStyleId, styleType),
                                                   Numbering.GetFontUnderlineStyle(stringStyleId, styleType),
                                                   stringStyleId,
                                                   styleType);

                // When a Character style lands on an entry of another type and both carry
                // BoundingBox, the flag is dropped from the result. For example, a paragraph entry
                // with BoundingBox plus a character style with BoundingBox gives an entry without
                // it.
                if (artifact.StyleType != fontAttributesStyle.StyleType && fontAttributesStyle.StyleType == EStyleType.Character)
                {
                    if ((artifact.FontStyle & EFontStyle.BoundingBox) == EFontStyle.BoundingBox && (fontAttributesStyle.FontStyle & EFontStyle.BoundingBox) == EFontStyle.BoundingBox)
                    {
                        fontAttributesStyle.FontStyle = fontAttributesStyle.FontStyle & ~EFontStyle.BoundingBox;
                    } 
                }
                else if (artifact.StyleId == fontAttributesStyle.StyleId && artifact.FontEffect == fontAttributesStyle.FontEffect && artifact.FontStyle == fontAttributesStyle.FontStyle && artifact.FontUnderlineStyle == fontAttributesStyle.FontUnderlineStyle)
                {
                    // When the id and all three values match, the existing object is pushed back,
                    // so its identity and any state not compared here are kept.
                    fontAttributesStyle = artifact;
                }

                _stackAttributes.Push(fontAttributesStyle);
            }
        }

        /// <summary>
        /// Immutable pair, set only through the constructor.
        /// </summary>
        private class TrackChangeAttributes
        {
            public ETrackChanges TrackChange { get; private set; }
            public bool IsIgnore { get; private set; }

            public TrackChangeAttributes(ETrackChanges trackChange, bool isIgnore)
            {
                TrackChange = trackChange;
                IsIgnore = isIgnore;
            }
        }

        /// <summary>
        /// Stack of open track-change annotations, innermost on top; EndObject on an empty stack
        /// does nothing.
        /// </summary>
        private class TrackChangesFollower
        {
            private readonly Stack<TrackChangeAttributes> _stackAttributes = new Stack<TrackChangeAttributes>();

            public TrackChangeAttributes Attributes
            {
                get { return _stackAttributes.Count > 0 ? _stackAttributes.Peek() : null; }
            }

            private TrackChangeAttributes PreviousAttributes
            {
                // Stack enumeration runs from the top down, so element 1 is the entry directly
                // beneath the top.
                get { return _stackAttributes.Count > 1 ? _stackAttributes.ElementAt(1) : null; }
            }

            public void NewAnnotation(ETrackChanges trackChanges, bool isIgnore)
            {
                _stackAttributes.Push(new TrackChangeAttributes(trackChanges, isIgnore));
            }

            public void EndObject()
            {
                if (_stackAttributes.Count > 0)
                {
                    _stackAttributes.Pop();
                }
            }

            /// <summary>
            /// Returns None with nothing open. When a Delete sits directly inside an entry equal to
            /// Insert, both flags are returned: pushing Insert then Delete gives Delete | Insert.
            /// The test uses equality, so an entry beneath that holds Insert combined with other
            /// flags does not count, and deeper entries are never read.
            /// </summary>
            public ETrackChanges GetETrackChangeBasedOnStack()
            {
                if (Attributes == null)
                {
                    return ETrackChanges.None;
                }
                var result = Attributes.TrackChange;
                if (result.HasFlag(ETrackChanges.Delete) && PreviousAttributes != null && PreviousAttributes.TrackChange == ETrackChanges.Insert)
                {
                    result |= ETrackChanges.Insert;
                }
                return result;
            }
        }
        /// <summary>
        /// Same push and pop pattern as the track-change follower, and EndObject is also tolerant
        /// of an empty stack.
        /// </summary>
        private class ContentControlPartsFollower
        {
            private readonly Stack<ContentControlAttributes> _stackAttributes = new Stack<ContentControlAttributes>();

            public ContentControlAttributes Attributes
            {
                get { return _stackAttributes.Count > 0 ? _stackAttributes.Peek() : null; }
            }

            public void NewObject(EControlControlParts controlControlParts, bool isIgnore)
            {
                _stackAttributes.Push(new ContentControlAttributes(controlControlParts, isIgnore));
            }

            public void EndObject()
            {
                if (_stackAttributes.Count > 0)
                {
                    _stackAttributes.Pop();
                }
            }

        }

        private class ContentControlAttributes
        {
            /// <summary>
            /// Publicly settable, unlike IsIgnore, so the part can be changed after the entry is
            /// pushed.
            /// </summary>
            public EControlControlParts ControlControlParts { get; set; }
            public bool IsIgnore { get; private set; }
            public ContentControlAttributes(EControlControlParts controlControlParts, bool isIgnore)
            {
                ControlControlParts = controlControlParts;
                IsIgnore = isIgnore;
            }
        }

        /// <summary>
        /// Stack of open fields, innermost on top. Setters act only on the top field and do nothing
        /// when none is open. Getters then return None, -1, false, an empty string or null.
        /// </summary>
        private class FieldCodesFollower
        {
            private readonly Stack<Field> _stack = new Stack<Field>();

            /// <summary>
            /// The same empty instance is returned each time no field is open, so callers must not
            /// add to it.
            /// </summary>
            private readonly HashSet<EFieldCode> _noFieldCodes = new HashSet<EFieldCode>();

            private readonly HashSet<FieldInfo> _noFieldCodesInfo = new HashSet<FieldInfo>();

            public void StartFieldCode(int paragraphIndex, int characterIndex, bool fldLock)
            {
                _stack.Push(new Field(paragraphIndex, characterIndex, fldLock));
            }

            public void EndFieldCode()
            {
                if (_stack.Count > 0)
                {
                    _stack.Pop();
                }
            }

            private Field Peek
            {
                get { return _stack != null && _stack.Count > 0 ? _stack.Peek() : null; }
            }

            public HashSet<EFieldCode> FieldCodesEnum
            {
                get
                {
                    // Builds a new set on each call from every open field, and nested fields with
                    // the same code collapse to one entry.
                    return _stack.Count != 0
                        ? new HashSet<EFieldCode>(_stack.ToArray().Select(x => x.FieldCode))
                        : _noFieldCodes;
                }
            }

            public HashSet<FieldInfo> FieldCodes
            {
                get
                {
                    // Also a new set per call, pairing each open field's code with its data flag.
                    return
                        _stack.Count != 0
                            ? new HashSet<FieldInfo>(
                                _stack.ToArray().Select(x => new FieldInfo(x.FieldCode, x.FieldData)))
                            : _noFieldCodesInfo;
                }
            }

            public EFieldCode FieldCode
            {
                get
                {
                    return _stack.Count != 0 ? Peek.FieldCode : EFieldCode.None;
                }
            }

            public int Id
            {
                get
                {
                    return _stack.Count != 0 ? Peek.Id : -1;
                }
                set
                {
                    if (_stack.Count > 0)
                    {
                        Peek.Id = value;
                    }
                }
            }

            public bool AfterSeparator
            {
                get
                {
                    return _stack.Count != 0 && Peek.AfterSeparator;
                }
                // Setting true also clears IsInstrText on the same field; setting false leaves
                // IsInstrText as it was.
                set
                {
                    if (_stack.Count != 0)
                    {
                        Peek.AfterSeparator = value;
                        if (Peek.AfterSeparator)
                        {
                            Peek.IsInstrText = false;
                        }
                    }
                }
            }

            public Boolean Lock
            {
                get
                {
                    return _stack.Count != 0 && Peek.Lock;
                }
                set
                {
                    if (_stack.Count != 0)
                    {
                        Peek.Lock = value;
                    }
                }
            }

            public Boolean FldData
            {
                get
                {
                    return _stack.Count != 0 && Peek.FieldData;
                }
                set
                {
                    if (_stack.Count != 0)
                    {
                        Peek.FieldData = value;
                    }
                }
            }

            public string InstrText
            {
                get
                {
                    return !HasFieldCodes ? string.Empty : Peek.InstrText;
                }
                // Appends instead of replacing, then works the field code out again from the first
                // space-separated token of the accumulated text. For example, pieces " REF" and "
                // bm1" accumulate to " REF bm1", and the token "REF" is looked up in
                // Shared.FieldCodes. An unknown token gives Custom, and text of only spaces leaves
                // the code unchanged.
                set
                {
                    if (_stack.Count == 0)
                    {
                        return;
                    }
                    var field = _stack.Peek();
                    field.InstrText += value;
                    // Splits only on the space character, so a tab after the first word stays part
                    // of the token.
                    var parts = field.InstrText.Split(new[] { Characters.Space }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0)
                    {
                        return;
                    }
                    EFieldCode parsedFieldCode;
                    field.FieldCode = Shared.FieldCodes.TryGetValue(parts[0], out parsedFieldCode)
                                          ? parsedFieldCode
                                          : EFieldCode.Custom;
                }
            }
            
            public bool IsInstrText
            {
                get
                {
                    return _stack.Count != 0 && Peek.IsInstrText;
                }
                set
                {
                    if (_stack.Count != 0)
                    {
                        Peek.IsInstrText = value;
                    }
                }
            }

            public bool HasFieldCodes
            {
                get
                {
                    return _stack.Count != 0;
                }
            }

            public NumberingElement NumberingElement
            {
                get
                {
                    return HasFieldCodes ? Peek.NumberingElement : null;
                }
                // Ignored when no field is open.
                set
                {
                    if (_stack.Count == 0)
                    {
                        return;
                    }
                    var field = _stack.Peek();
                    field.NumberingElement = value;
                    // Reads back through the getter the value just stored on the same top field,
                    // so the element and its field point at each other.
                    NumberingElement.Field = field;
                }
            }

            public Boolean HasParentQuoteFieldCode()
            {
                // False when fewer than two fields are open or the innermost is itself Quote. For
                // example, Quote at the bottom with Ref on top returns true.
                if (_stack.Count < 2 || FieldCode == EFieldCode.Quote)
                {
                    return false;
                }
                // The loop also visits the top entry, but the check above has already ruled it out
                // as Quote.
                foreach (var stackValue in _stack)
                {
                    if (stackValue.FieldCode == EFieldCode.Quote)
                    {
                        return true;
                    }
                }
                return false;
            }

            public Field TopField
            {
                get
                {
                    // Null when no field is open.
                    return Peek;
                }
            }
        }

        #endregion

        public partial class DecodeReferenceDefinitionResult
        {
            private const string referenceCodeTemplate = "{0} {1}";
            private const string dTextTemplate = "\"{0}\" ";

            /// <summary>
            /// RefDString and RefResult are left null.
            /// </summary>
            public DecodeReferenceDefinitionResult()
            {
                RefSwitch = ERefSwitch.None;
                RefBookmark = string.Empty;
            }

            public ERefSwitch RefSwitch { get; set; }

            public String RefBookmark { get; set; }

            public String RefDString { get; set; }

            public String RefResult { get; set; }

            /// <summary>
            /// Joins the bookmark and the decoded switch text with one space, then trims. If the
            /// switch text is empty, the trailing space goes and only the bookmark remains; inner
            /// spacing is kept.
            /// </summary>
            public string GetReferenceCode()
            {
                string referenceCode = DecodeRefSwitch(RefSwitch, RefDString);

                return string.Format(referenceCodeTemplate, RefBookmark, referenceCode).Trim();
            }
        }

        #region Private Undocumented Overrides

        /// <summary>
        /// Sets the flag first, then clears it again when the current element's w:val equals
        /// valueToCompare, ignoring case. With valueToCompare "false" and w:val "FALSE", the flag
        /// ends up off. An empty valueToCompare leaves the flag always set, and the reader must be
        /// positioned on the element whose attribute is wanted.
        /// </summary>
        private static void UpdateFontEffect(XmlReader xmlReader, FontAttributes attributes, EFontEffect fontEffectToUpdate, String valueToCompare)
        {
            attributes.FontEffect |= fontEffectToUpdate;
            if (string.IsNullOrEmpty(valueToCompare))
            {
                return;
            }
            var attributeValw = xmlReader.GetAttribute("w:val");
            if (!string.IsNullOrEmpty(attributeValw) &&
                string.Compare(attributeValw, valueToCompare, StringComparison.OrdinalIgnoreCase) == 0)
            {
                attributes.FontEffect &= ~fontEffectToUpdate;
            }
        }

        /// <summary>
        /// Unlike the FontAttributes overload, a matching w:val does not clear the flag. It is
        /// recorded once in FontStyleResetToOff with the value false, and the flag stays set in
        /// FontStyle.
        /// </summary>
        private static void UpdateFontStyle(XmlReader xmlReader, Style style, EFontStyle fontStyleToUpdate, String valueToCompare)
        {
            style.FontStyle |= fontStyleToUpdate;
            if (string.IsNullOrEmpty(valueToCompare))
            {
                return;
            }
            var attributeValw = xmlReader.GetAttribute("w:val");
            if (!string.IsNullOrEmpty(attributeValw) &&
                string.Compare(attributeValw, valueToCompare, StringComparison.OrdinalIgnoreCase) == 0 &&
                !style.FontStyleResetToOff.ContainsKey(fontStyleToUpdate))
            {
                // The ContainsKey check keeps a second match from throwing on a duplicate key.
                style.FontStyleResetToOff.Add(fontStyleToUpdate, false);
            }
        }

        /// <summary>
        /// Same set-then-clear rule as UpdateFontEffect, applied to the style flags.
        /// </summary>
        private static void UpdateFontStyle(XmlReader xmlReader, FontAttributes attributes, EFontStyle fontStyleToUpdate, String valueToCompare)
        {
            attributes.FontStyle |= fontStyleToUpdate;
            if (string.IsNullOrEmpty(valueToCompare))
            {
                return;
            }
            var attributeValw = xmlReader.GetAttribute("w:val");
            if (!string.IsNullOrEmpty(attributeValw) &&
                string.Compare(attributeValw, valueToCompare, StringComparison.OrdinalIgnoreCase) == 0)
            {
                attributes.FontStyle &= ~fontStyleToUpdate;
            }
        }

        /// <summary>
        /// Hyphens are removed before a case-insensitive parse, so "dot-dash" is parsed as
        /// "dotdash". Enum.TryParse also accepts numeric strings. On failure it yields the enum's
        /// zero value, which is still assigned. A missing or empty w:val leaves the style
        /// unchanged.
        /// </summary>
        private static void UpdateFontUnderlineStyle(XmlReader xmlReader, Style style)
        {
            var attributeValw = xmlReader.GetAttribute("w:val");
            if (!string.IsNullOrEmpty(attributeValw))
            {
                EFontUnderlineStyle parsedFontUnderlineStyle;
                attributeValw = attributeValw.Replace(Characters.Hyphen.ToString(CultureInfo.InvariantCulture), string.Empty);
                Enum.TryParse(attributeValw, true, out parsedFontUnderlineStyle);
                style.FontUnderlineStyle = parsedFontUnderlineStyle;
            }
        }

        /// <summary>
        /// Same parsing as the Style overload, written to the attribute set instead.
        /// </summary>
        private static void UpdateFontUnderlineStyle(XmlReader xmlReader, FontAttributes attributes)
        {
            var attributeValw = xmlReader.GetAttribute("w:val");
            if (!string.IsNullOrEmpty(attributeValw))
            {
                EFontUnderlineStyle parsedFontUnderlineStyle;
                attributeValw = attributeValw.Replace(Characters.Hyphen.ToString(CultureInfo.InvariantCulture), string.Empty);
                Enum.TryParse(attributeValw, true, out parsedFontUnderlineStyle);
                attributes.FontUnderlineStyle = parsedFontUnderlineStyle;
            }
        }
        #endregion

        /// <summary>
        /// Each map is cleared and then set to null. A second call, or a later call to GetChunkMap
        /// or ParagraphIndexEnd, throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            MapText.Clear();
            MapText = null;
            MapSymbols.Clear();
            MapSymbols = null;
            MapNumbering.Clear();
            MapNumbering = null;
            MapNewWords.Clear();
            MapNewWords = null;
            MapTableCells.Clear();
            MapTableCells = null;
            MapFontEffect.Clear();
            MapFontEffect = null;
            MapFontStyle.Clear();
            MapFontStyle = null;
            MapFontUnderlineStyle.Clear();
            MapFontUnderlineStyle = null;
            MapTrackChanges.Clear();
            MapTrackChanges = null;
            MapStylesByParagraph.Clear();
            MapStylesByParagraph = null;
            MapTabsByParagraph.Clear();
            MapTabsByParagraph = null;
            MapFieldCodeText.Clear();
            MapFieldCodeText = null;
            MapCustomXml.Clear();
            MapCustomXml = null;
        }

        #region GetNormalizedText

        public static string GetNormalizedText(string text)
        {
            // http://en.wikipedia.org/wiki/Hyphen
            // http://en.wikipedia.org/wiki/Space_(punctuation)

            text = text.Replace(Characters.SpaceNonbreaking, Characters.Space);
            // Each replacement swaps one character for one character, so the text keeps its length
            // and character indices into it stay valid. A null text throws.
            text = text.Replace(Characters.SpaceM, Characters.Space);
            text = text.Replace(Characters.SpaceN, Characters.Space);
            text = text.Replace(Characters.Space14M, Characters.Space);
            text = text.Replace(Characters.HyphenH, Characters.Hyphen);
            text = text.Replace(Characters.HyphenM, Characters.Hyphen);
            text = text.Replace(Characters.HyphenN, Characters.Hyphen);
            text = text.Replace(Characters.HyphenEn, Characters.Hyphen);
            text = text.Replace(Characters.HyphenSoft, Characters.Hyphen);

            return text;
        }

        /// <summary>
        /// Uses the same mapping as GetNormalizedText, one character at a time; the two lists must
        /// stay in step.
        /// </summary>
        public static char GetNormalizedCharacter(char character)
        {
            // http://en.wikipedia.org/wiki/Hyphen
            // http://en.wikipedia.org/wiki/Space_(punctuation)

            if (character == Characters.SpaceNonbreaking)
            {
                return Characters.Space;
            }
            if (character == Characters.SpaceM)
            {
                return Characters.Space;
            }
            if (character == Characters.SpaceN)
            {
                return Characters.Space;
            }
            if (character == Characters.Space14M)
            {
                return Characters.Space;
            }
            if (character == Characters.HyphenH)
            {
                return Characters.Hyphen;
            }
            if (character == Characters.HyphenM)
            {
                return Characters.Hyphen;
            }
            if (character == Characters.HyphenN)
            {
                return Characters.Hyphen;
            }
            if (character == Characters.HyphenEn)
            {
                return Characters.Hyphen;
            }
            if (character == Characters.HyphenSoft)
            {
                return Characters.Hyphen;
            }

            return character;
        }

        #endregion

        /// <summary>
        /// Sets the index directly and leaves _counterStoryType as it was.
        /// </summary>
        public void SetParagraphIndex(Int32 intLineNumber)
        {
            _indexParagraph = intLineNumber;
        }

        /// <summary>
        /// Finds the overall paragraph index of the n-th paragraph of one story type. With story
        /// types 0 Main, 1 Header, 2 Main, 3 Header, asking for Header number 1 gives paragraph 3.
        /// If none matches, the index falls back to 0.
        /// </summary>
        public void SetParagraphIndex(Int32 intStoryParagraphIndex, EStoryType storyType)
        {
            Int32 indexParagraph = 0;
            Int32 storyParagraphIndex = 0;

            // The bound is the map's entry count, so keys are assumed to run from 0; any missing
            // key is skipped by ContainsKey.
            for (Int32 paragraphIndex = 0; paragraphIndex < MapStoryType.Count; paragraphIndex++)
            {
                if (MapStoryType.ContainsKey(paragraphIndex))
                {
                    if (MapStoryType[paragraphIndex] == storyType)
                    {
                        if (intStoryParagraphIndex == storyParagraphIndex)
                        {
                            indexParagraph = paragraphIndex;
                            break;
                        }
                        storyParagraphIndex++;
                    }
                }
            }
            _indexParagraph = indexParagraph;
            _counterStoryType = storyType;
        }

        public int ParagraphIndexStart
        {
            get
            {
                // The main story always starts at paragraph 0, whatever index was set.
                return _counterStoryType == EStoryType.Main ? 0 : _indexParagraph;
            }
        }

        /// <summary>
        /// For a story other than main, walks forward to the next paragraph of the same story type
        /// and ends just before it. Paragraphs of other types in between are counted in. In the
        /// example above, Header from 1 ends at 2, and the end falls on the last paragraph when no
        /// such paragraph follows. Main ends at the last paragraph of MapText.
        /// </summary>
        public int ParagraphIndexEnd
        {
            get
            {
                Int32 paragraphIndex = _indexParagraph;
                if (_counterStoryType != EStoryType.Main)
                {
                    for (Int32 x = _indexParagraph + 1; x < MapText.Count; x++)
                    {
                        if (MapStoryType.ContainsKey(x) && MapStoryType[x] == _counterStoryType)
                        {
                            break;
                        }
                        paragraphIndex = x;

                    }
                    return paragraphIndex;

                }
                return MapText.Count - 1;
            }
        }

        /// <summary>
        /// Groups up to chunkSize consecutive paragraphs of one story type, then pushes the end
        /// forward while the end paragraph's last character is tracked. For 30 untracked Main
        /// paragraphs with chunkSize 20, this gives chunks 0–19 and 20–29.
        /// </summary>
        public List<XmlParserChunkData> GetChunkMap(int chunkSize = 20)
        {
            List<XmlParserChunkData> listMetadata = new List<XmlParserChunkData>();
            int startIndex = 0;
            int lastIndex = 0;
            EStoryType lastStoryType = EStoryType.Main;
            while (startIndex < MapText.Count)
            {
                for (int i = startIndex; i < startIndex + chunkSize; i++)
                {
                    // The first paragraph of a chunk is always taken and sets its story type; a
                    // change of type ends the chunk just before that paragraph.
                    if (lastStoryType == MapStoryType[i] || i == startIndex)
                    {
                        lastStoryType = MapStoryType[i];
                        lastIndex = i;
                    }
                    else
                    {
                        lastIndex = i - 1;
                        break;
                    }
                    // Stops at the last paragraph, so MapStoryType is never read past the end of
                    // the text.
                    if (i == MapText.Count - 1)
                    {
                        break;
                    }
                }
                int x = lastIndex;
                // Only the last character of each paragraph is checked, and for an empty paragraph
                // the index -1 finds nothing and counts as None. The extension ignores story type,
                // so a chunk can run past a type change while keeping the type of its start.
                while (GetTrackChanges(x, MapText[x].Length - 1) != ETrackChanges.None)
                {
                    x++;
                    if (x >= MapText.Count)
                    {
                        break;
                    }
                }
                // Clamps when the extension ran past the last paragraph.
                lastIndex = Math.Min(x, MapText.Count - 1);
                listMetadata.Add(new XmlParserChunkData(lastStoryType, startIndex, lastIndex));
                startIndex = lastIndex + 1;
            }
            return listMetadata;
        }

        /// <summary>
        /// Returns None when either the paragraph or the character has no entry.
        /// </summary>
        private ETrackChanges GetTrackChanges(int indexParagraph, int indexCharacterParagraph)
        {
            Dictionary<int, ETrackChanges> mapCharacter;
            if (!MapTrackChanges.TryGetValue(indexParagraph, out mapCharacter))
            {
                return ETrackChanges.None;
            }
            ETrackChanges trackChanges;
            if (!mapCharacter.TryGetValue(indexCharacterParagraph, out trackChanges))
            {
                return ETrackChanges.None;
            }
            return trackChanges;
        }

        public HashSet<NumberingIssues> NumberingIssueses
        {
            get
            {
                // Never null: with no factory or no issues set, a new empty set is returned each
                // time, so adding to it has no lasting effect.
                return NumberingFactory != null && NumberingFactory.Issues != null
                           ? NumberingFactory.Issues
                           : new HashSet<NumberingIssues>();
            }
        }

        /// <summary>
        /// Walks the cells from the most recently pushed one downward and gives each the top cell's
        /// column plus one. It stops after the cell in column 0, so earlier rows below are left
        /// alone. For columns 0, 1 and 2 pushed in that order, all three get 3; an empty stack is a
        /// no-op, and nothing is popped.
        /// </summary>
        private static void SetLastTableRowWidth(Stack<TableCell> tableCells)
        {
            if (tableCells.Count > 0)
            {
                var topMost = tableCells.Peek();
                foreach (var tableCell in tableCells)
                {
                    tableCell.RowColumnCount = topMost.Column + 1;
                    if (tableCell.Column == 0)
                    {
                        break;
                    }
                }
            }
        }
    }
}
