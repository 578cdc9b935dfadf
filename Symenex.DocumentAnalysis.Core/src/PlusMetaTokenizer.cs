/*
 * Turns a parsed document chunk into rich tokens. Begin places a cursor before the chunk's first
 * character, Peek looks ahead without moving it, Create consumes a given number of visible
 * characters into one SequentialTokenPlus, Add places each token into a collection, and End runs a
 * whitespace marking pass over the collection. Whether a character is shown or skipped depends on
 * the chunk's track-changes view, and skipped characters still move the story line and paragraph
 * offset counters that Create stamps on each token. Add folds discarded whitespace tokens into
 * spacing, tab, bookmark and indent facts on neighbouring tokens, and inserts a separate token for
 * paragraph numbering. Cursor, counters and remembered whitespace live in fields, so each call
 * continues from the state the previous one left.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Keeps one read cursor over the chunk's paragraph texts (_lineNumber, _lineCharacterIndex)
    /// and moves it only in Create; Peek works on its own index, so lookahead never moves the
    /// cursor. An instance carries state from call to call and is tied to the single chunk given at
    /// construction.
    /// </summary>
    public class PlusMetaTokenizer : IMetaTokenize
    {
        /// <summary>
        /// Start of a token in story coordinates, taken from the counters at the first character
        /// Create keeps, or at the end of the text if none is kept.
        /// </summary>
        private class Position
        {
            public Position(int storyLineNumber, int paragraphCharacterOffset)
            {
                this.StoryLineNumber = storyLineNumber;
                this.ParagraphCharacterOffset = paragraphCharacterOffset;
            }

            public int StoryLineNumber { get; private set; }
            public int ParagraphCharacterOffset { get; private set; }
        }

        /// <summary>
        /// Output holder that GetCharacter writes into instead of returning a value; the tokenizer
        /// keeps a single instance in _faster, so each call overwrites what the previous call left.
        /// </summary>
        private class GetCharacterResult
        {
            public char Character { get; set; }

            public int LineNumber { get; set; }

            public int LineCharacterIndex { get; set; }

            /// <summary>
            /// Index of the chunk's last paragraph line; GetCharacter reports '\0' once a request
            /// runs past it.
            /// </summary>
            public int MaxLineNumber { get; set; }

            /// <summary>
            /// Last valid index in the line of the character found; it is updated only when a
            /// character is found, not when '\0' is reported.
            /// </summary>
            public int MaxLineCharacterIndex { get; set; }

            public XmlParserChunk XmlParserChunk { get; set; }

            public GetCharacterResult(char character, int lineNumber, int lineCharacterIndex, int maxLineParagraphIndex)
            {
                Character = character;
                LineNumber = lineNumber;
                this.LineCharacterIndex = lineCharacterIndex;
                MaxLineNumber = maxLineParagraphIndex;
            }

            public GetCharacterResult(XmlParserChunk xmlParserChunk, int maxLineParagraphIndex)
            {
                this.XmlParserChunk = xmlParserChunk;
                this.MaxLineNumber = maxLineParagraphIndex;
            }

            public GetCharacterResult()
            {

            }
        }

        #region Class Members

        /// <summary>
        /// Copied from the chunk at construction; it decides in Peek and Create which characters
        /// are shown and which are skipped.
        /// </summary>
        private ETrackChangesView TrackChangesView { get; set; }

        private readonly XmlParserChunk _xmlParserDataChunk;
        private int _lineNumber = -1;
        private int _lineCharacterIndex = -1;
        /// <summary>
        /// Bounds of the chunk and of the current line. They stay -1 for an empty chunk, which
        /// makes the first GetCharacter call report '\0' at once.
        /// </summary>
        private int _maxLineNumber = -1;
        private int _maxLineCharacterIndex = -1;
        /// <summary>
        /// _characterIndex and _tokenId both start at the chunk's CharacterCorrection + 1 in Begin
        /// and grow by each token's length in Create; _tokenId also grows by one for each numbering
        /// token Add inserts.
        /// </summary>
        private int _characterIndex = -1;
        private int _tokenId = -1;
        /// <summary>
        /// Facts remembered when Add absorbs a discarded whitespace token; they reach the next kept
        /// token only if its LineNumber matches _lastWhiteSpaceLineNumber.
        /// </summary>
        private bool _enforceLineBreak;
        private Indent _lastWhiteSpaceIndent;
        private List<Tab> _lastWhiteSpaceListTabs;
        private int _lastWhiteSpaceLineNumber;
        private TableCell _lastWhiteSpaceTableCell;
        /// <summary>
        /// Number of hidden paragraph ends passed in the current story; it is subtracted from the
        /// chunk's story line number, so positions count only the paragraphs the view keeps.
        /// </summary>
        private int _trackChangesSkippedParagraphCorrection;
        /// <summary>
        /// Running character offset inside the current paragraph. It resets to 0 at a kept
        /// paragraph end and on a story type change, and a value of 0 tells Create that a paragraph
        /// is starting, so paragraph attributes are read again.
        /// </summary>
        private int _trackChangesSkippedCharacterCorrection;
        /// <summary>
        /// Story type of the last character read; when it changes, both counters restart from 0 so
        /// each story counts from its own start.
        /// </summary>
        private EStoryType _currentStoryType = EStoryType.Unknown;
        /// <summary>
        /// Reference element of the token that started the current reference run in Add; later
        /// tokens with the same Id append their text to it.
        /// </summary>
        private NumberingElement _previousReferenceElement;
        /// <summary>
        /// Shared GetCharacter result reused by every Peek and Create call instead of allocating
        /// one per character.
        /// </summary>
        private readonly GetCharacterResult _faster = new GetCharacterResult();
        /// <summary>
        /// Text buffer for the token being built; Create clears it on entry, so it holds one
        /// token's text at a time.
        /// </summary>
        private readonly StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// When true, Create records quote characters and adds text versions that use alternative
        /// quote characters.
        /// </summary>
        public bool SimpleMatchersOnly { get; internal set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the chunk and its view; Begin must still run before Peek or Create to set
        /// the bounds.
        /// </summary>
        public PlusMetaTokenizer(XmlParserChunk xmlParserDataChunk)
        {
            _xmlParserDataChunk = xmlParserDataChunk;
            TrackChangesView = _xmlParserDataChunk.TrackChangesView;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts the paragraph line back to 0 and sets the index counters; it does not reset
        /// _lineCharacterIndex, so the first read lands on character 0 only through the field's
        /// initial -1. Example: CharacterCorrection 9 gives _characterIndex and _tokenId 10. Bounds
        /// are set only for a non-empty chunk.
        /// </summary>
        public void Begin(ISequentialTokenCollection collection)
        {
            _lineNumber = 0;
            _characterIndex = _xmlParserDataChunk.CharacterCorrection + 1;
            _tokenId = _characterIndex;
            if (_xmlParserDataChunk.GetChunkSize() > 0)
            {
                this._maxLineNumber = _xmlParserDataChunk.GetChunkSize() - 1;
                _maxLineCharacterIndex = _xmlParserDataChunk.GetMapText(_lineNumber).Length - 1;
            }
            // _faster must carry the chunk and the last line index because the static GetCharacter
            // reads both from it.
            _faster.XmlParserChunk = _xmlParserDataChunk;
            _faster.MaxLineNumber = _maxLineNumber;

        }

        /// <summary>
        /// Runs after the tokens were added, marking whitespace before and after across the whole
        /// collection.
        /// </summary>
        public void End(ISequentialTokenCollection collection)
        {
            Tokenizer.MarkWhiteSpaceBeforeAndAfter(collection);
        }

        /// <summary>
        /// Last character Peek read; a paragraph end recorded here makes the next positive-offset
        /// Peek return '\0' at once and clears it.
        /// </summary>
        private char _previousPeekCharacter;
        /// <summary>
        /// Peek's own position. A zero offset reloads it from the cursor, and each hidden character
        /// moves it on by one, so later positive offsets already step past hidden characters seen
        /// earlier.
        /// </summary>
        private int _peekLineCharacterIndex;

        /// <summary>
        /// Returns the visible character relativeOffset places past the cursor without moving the
        /// cursor, or '\0' at the end of the chunk. A positive offset also returns '\0' at a new
        /// word, paragraph end, line break or symbol-font character, so lookahead stops at those
        /// boundaries. Offset 0 may attach a Symbol to the chunk for a symbol-font character. Each
        /// read moves the chunk's paragraph and character index.
        /// </summary>
        public char Peek(int relativeOffset = 0)
        {
            if (relativeOffset == 0)
            {
                _peekLineCharacterIndex = _lineCharacterIndex;
            }

            while (true)
            {
                // Reads at _peekLineCharacterIndex + relativeOffset + 1; with the peek index at 4
                // and offset 2 it reads index 7, carried into later lines by GetCharacter if that
                // is past the end of the line.
                GetCharacter(_faster, this._lineNumber, this._maxLineCharacterIndex, this._peekLineCharacterIndex + relativeOffset + 1);

                if (_faster.Character == '\0')
                {
                    return _faster.Character;
                }

                // The chunk's TrackChanges, Font, NewWord and Symbol values refer to the character
                // at this index, so it has to be set before they are read.
                _xmlParserDataChunk.SetParagraphIndex(_faster.LineNumber);
                _xmlParserDataChunk.SetParagraphCharIndex(_faster.LineCharacterIndex);

                // Same visibility rule as the switch in Create: NoChanges and Original hide
                // characters with the Insert flag, Simple shows only characters whose TrackChanges
                // is exactly None or exactly Insert, and Final, None and PreviewChanges show
                // everything.
                if (TrackChangesView == ETrackChangesView.NoChanges && !_xmlParserDataChunk.TrackChanges.HasFlag(ETrackChanges.Insert) ||
                    TrackChangesView == ETrackChangesView.Original && !_xmlParserDataChunk.TrackChanges.HasFlag(ETrackChanges.Insert) ||
                    TrackChangesView == ETrackChangesView.Final || TrackChangesView == ETrackChangesView.None || TrackChangesView == ETrackChangesView.PreviewChanges ||
                    (TrackChangesView == ETrackChangesView.Simple &&
                    (_xmlParserDataChunk.TrackChanges == ETrackChanges.None || _xmlParserDataChunk.TrackChanges == ETrackChanges.Insert)))
                {
                    break;
                }

                // Hidden character: step the peek index by one and read again at the same offset.
                _peekLineCharacterIndex++;
            }

            if (relativeOffset > 0)
            {
                // The previous lookahead reached a paragraph end, so nothing further belongs to
                // the same run.
                if (_previousPeekCharacter == Characters.ParagraphEnd)
                {
                    _previousPeekCharacter = '\0';
                    return '\0';
                }

                _previousPeekCharacter = _faster.Character;

                if (_xmlParserDataChunk.NewWord)
                {
                    return '\0';
                }

                if (_faster.Character == Characters.ParagraphEnd)
                {
                    return '\0';
                }

                if (_faster.Character == Characters.LineBrake)
                {
                    return '\0';
                }

                // A character in a symbol font ends the lookahead, so a symbol glyph is not joined
                // to the neighbouring text.
                var font = _xmlParserDataChunk.Font;
                if (!string.IsNullOrEmpty(font) && SymbolFonts.Contains(font))
                {
                    return '\0';
                }
            }
            else
            {
                // At offset 0 the character is never refused; a Symbol is created once for a
                // symbol-font character from the font and the character's hex code, and Create
                // later copies it to the token and substitutes the character.
                _previousPeekCharacter = _faster.Character;
                var font = _xmlParserDataChunk.Font;
                if (!string.IsNullOrEmpty(font) && SymbolFonts.Contains(font) && _xmlParserDataChunk.Symbol == null)
                {
                    _xmlParserDataChunk.Symbol = new Symbol(font, FontIq.GetCharHexCode(_faster.Character), true);
                }
            }

            return _faster.Character;
        }

        /// <summary>
        /// Font names compared without regard to case; both spellings of the second Wingdings name
        /// are listed.
        /// </summary>
        private static readonly HashSet<string> SymbolFonts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Symbol", "Wingdings", "Wingdings2", "Wingdings 2", "Webdings", "Marlett"
        };

        private static void GetCharacter(
            GetCharacterResult getCharacterResult,
            int lineNumber,
            int maxLineCharacterIndex,
            int lineCharacterIndex)
        {
            while (lineCharacterIndex > maxLineCharacterIndex)
            {
                lineNumber++;
                if (lineNumber > getCharacterResult.MaxLineNumber)
                {
                    getCharacterResult.Character = '\0';
                    return;
                }
                lineCharacterIndex -= (maxLineCharacterIndex + 1);
                // The new line's bound is kept in the result, and callers copy it back into
                // _maxLineCharacterIndex.
                maxLineCharacterIndex = getCharacterResult.XmlParserChunk.GetMapText(lineNumber).Length - 1;
            }

            getCharacterResult.Character = getCharacterResult.XmlParserChunk.GetMapText(lineNumber)[lineCharacterIndex];
            getCharacterResult.LineCharacterIndex = lineCharacterIndex;
            getCharacterResult.LineNumber = lineNumber;
            getCharacterResult.MaxLineCharacterIndex = maxLineCharacterIndex;
        }

        /// <summary>
        /// Categories added to tokens whose symbol character was substituted from the Symbol,
        /// Wingdings or Marlett font.
        /// </summary>
        private static readonly HashSet<string> ListSymbolTypes = new HashSet<string>()
        {
            "Uppercase", "Lowercase", "SingleLetter"
        };

        /// <summary>
        /// Applied only when a token is a single character: each listed space variant becomes a
        /// plain space and each hyphen or dash variant a plain hyphen, with some of them keeping
        /// their kind as a category.
        /// </summary>
        private static readonly Dictionary<string, string> SpecialCharactersCorrectionDictionary = new Dictionary<string, string>()
        {
            {Characters.SpaceNonbreaking.ToString(), " "},
            {Characters.SpaceM.ToString(), " "},
            {Characters.SpaceN.ToString(), " "},
            {Characters.Space14M.ToString(), " "},
            {Characters.HyphenH.ToString(), "-"},
            {Characters.HyphenM.ToString(), "-"},
            {Characters.HyphenN.ToString(),  "-"},
            {Characters.HyphenEn.ToString(), "-"},
            {Characters.HyphenSoft.ToString(), "-"}
        };

        /// <summary>
        /// Builds one token from the next length visible characters after the cursor and leaves the
        /// cursor on the last character read. Hidden characters do not count toward length but
        /// still move the position counters. The first kept character sets font, story and
        /// track-changes values; later characters add track-changes flags, bookmarks, underline,
        /// list and reference elements. It then sets index, Id, start and end positions, indent and
        /// quote versions.
        /// </summary>
        public ISequentialToken Create(int length)
        {
            _stringBuilder.Clear();

            // The read base is fixed at the cursor when Create starts; each kept character is read
            // at base + i and each hidden one bumps the base, so base + i always lands on the next
            // unread character.
            int faster_LineCharacterIndex = _lineCharacterIndex;
            int faster_LineNumber = _lineNumber;
            int faster_MaxLineCharacterIndex = _maxLineCharacterIndex;

            Indent indent = null;
            int indenTab = 0;
            int indenText = 0;
            var sequentialToken = new SequentialTokenPlus();
            // Defaults for a token that reads no character; they are replaced from the first
            // character read.
            sequentialToken.StoryType = EStoryType.Unknown;
            sequentialToken.DocumentId = _xmlParserDataChunk.DocumentId;
            sequentialToken.FontSize = -1;
            sequentialToken.Justification = EJustfication.Unknown;

            // Builder length after the latest append; it becomes the amount _characterIndex and
            // _tokenId advance by, and a value of 1 selects the single-character replacement.
            var backupI = 0;

            // Bookmark names already copied to this token, so a bookmark reported on several
            // characters is added once.
            var calculatedBookmarks = new HashSet<string>();

            Position position = null;

            // Quote characters met while SimpleMatchersOnly is set, in text order; each occurrence
            // is listed, so a repeated quote appears more than once.
            List<char> listQuotes = new List<char>();

            for (int i = 1; i <= length; i++)
            {
                var pass = false;
                // Reads until a character the view keeps (pass) or the end of the text; hidden
                // characters loop back with a bumped base.
                while (true)
                {
                    GetCharacter(_faster, faster_LineNumber, faster_MaxLineCharacterIndex, faster_LineCharacterIndex + i);

                    if (_faster.Character == '\0')
                    {
                        // At the end of the text with no kept character yet, the start position
                        // comes from the current counters, so a token cut short this way still has
                        // a start.
                        if (position == null)
                        {
                            position = new Position(_xmlParserDataChunk.ParagraphStoryLineNumber - _trackChangesSkippedParagraphCorrection, _trackChangesSkippedCharacterCorrection);
                        }
                        break;
                    }

                    _xmlParserDataChunk.SetParagraphIndex(_faster.LineNumber);
                    _xmlParserDataChunk.SetParagraphCharIndex(_faster.LineCharacterIndex);

                    // The cursor follows every character read, hidden ones included, so the next
                    // Create or Peek starts after it.
                    _lineNumber = _faster.LineNumber;
                    _lineCharacterIndex = _faster.LineCharacterIndex;

                    if (_currentStoryType != _xmlParserDataChunk.ParagraphStoryType)
                    {
                        _trackChangesSkippedParagraphCorrection = 0;
                        _trackChangesSkippedCharacterCorrection = 0;
                        _currentStoryType = _xmlParserDataChunk.ParagraphStoryType;
                    }

                    // A counter of 0 means the character opens a paragraph or story, so its table
                    // cell, numbering, tabs, justification and indent are read now; a token
                    // starting mid-paragraph gets no table cell, numbering, tabs or indent unless
                    // it runs into a new paragraph. The remembered whitespace cell is dropped so
                    // Add does not copy a cell across a paragraph start.
                    if (_trackChangesSkippedCharacterCorrection == 0)
                    {
                        _lastWhiteSpaceTableCell = null;
                        sequentialToken.TableCell = _xmlParserDataChunk.ParagraphTableCell;
                        if (sequentialToken.TableCell != null)
                        {
                            sequentialToken.AddCategories("InTable");
                        }
                        else
                        {
                            sequentialToken.RemoveCategories("InTable");
                        }

                        sequentialToken.NumberingElement = _xmlParserDataChunk.ParagraphNumbering;
                        sequentialToken.Tabs = _xmlParserDataChunk.ParagraphTabs;
                        sequentialToken.Justification = _xmlParserDataChunk.ParagraphJustification;
                        indent = _xmlParserDataChunk.ParagraphIndent;
                    }

                    // From the second character on, each character's flags are OR-ed in, including
                    // characters the view then skips; the first kept character's value is assigned
                    // further down.
                    if (_stringBuilder.Length > 0)
                    {
                        sequentialToken.TrackChanges |= _xmlParserDataChunk.TrackChanges;
                    }

                    switch (TrackChangesView)
                    {
                        // NoChanges hides inserted text. A kept character takes the counter as its
                        // offset before the counter advances, and a kept paragraph end sets it
                        // back to 0.
                        case ETrackChangesView.NoChanges:
                            if (!_xmlParserDataChunk.TrackChanges.HasFlag(ETrackChanges.Insert))
                            {
                                if (position == null)
                                {
                                    position = new Position(_xmlParserDataChunk.ParagraphStoryLineNumber - _trackChangesSkippedParagraphCorrection, _trackChangesSkippedCharacterCorrection);
                                }

                                if (_faster.Character == Characters.ParagraphEnd)
                                {
                                    _trackChangesSkippedCharacterCorrection = 0;
                                }
                                else
                                {
                                    _trackChangesSkippedCharacterCorrection++;
                                }
                                pass = true;
                            }
                            else
                            {
                                // Hidden inserted character: outside virtual paragraphs it still
                                // advances the offset, and a hidden paragraph end counts as a
                                // skipped paragraph reported to the chunk limits, so the following
                                // text gets the previous paragraph's story line with its offsets
                                // continuing.
                                faster_LineCharacterIndex++;
                                if (!_xmlParserDataChunk.CurrentParagraphIsVirtual)
                                {
                                    _trackChangesSkippedCharacterCorrection++;

                                    if (_faster.Character == Characters.ParagraphEnd)
                                    {
                                        _trackChangesSkippedParagraphCorrection++;
                                        _xmlParserDataChunk.ChunkLimits.StoryTypeParagraphDelta = _trackChangesSkippedParagraphCorrection;
                                    }
                                }
                            }
                            break;

                        // Simple keeps only characters with no change or a plain insertion.
                        case ETrackChangesView.Simple:
                            if (_xmlParserDataChunk.TrackChanges == ETrackChanges.None || _xmlParserDataChunk.TrackChanges == ETrackChanges.Insert)
                            {
                                if (position == null)
                                {
                                    position = new Position(_xmlParserDataChunk.ParagraphStoryLineNumber - _trackChangesSkippedParagraphCorrection, _trackChangesSkippedCharacterCorrection);
                                }

                                if (_faster.Character == Characters.ParagraphEnd)
                                {
                                    _trackChangesSkippedCharacterCorrection = 0;
                                }
                                else
                                {
                                    _trackChangesSkippedCharacterCorrection++;
                                }
                                pass = true;
                            }
                            else
                            {
                                // Hidden character: the offset advances and a paragraph end counts
                                // as skipped. The reset to 0 happens only when the flags are None
                                // or include Insert, which here means Insert combined with other
                                // flags, because exactly None and exactly Insert never reach this
                                // branch.
                                faster_LineCharacterIndex++;

                                _trackChangesSkippedCharacterCorrection++;

                                if (_faster.Character == Characters.ParagraphEnd)
                                {
                                    _trackChangesSkippedParagraphCorrection++;
                                    _xmlParserDataChunk.ChunkLimits.StoryTypeParagraphDelta = _trackChangesSkippedParagraphCorrection;

                                    if ((_xmlParserDataChunk.TrackChanges == ETrackChanges.None || _xmlParserDataChunk.TrackChanges.HasFlag(ETrackChanges.Insert)))
                                    {
                                        _trackChangesSkippedCharacterCorrection = 0;
                                    }
                                }
                                continue;
                            }

                            break;

                        // Original hides inserted text like NoChanges, but a hidden paragraph end
                        // resets the offset and is not counted as a skipped paragraph.
                        case ETrackChangesView.Original:
                            if (!_xmlParserDataChunk.TrackChanges.HasFlag(ETrackChanges.Insert))
                            {
                                if (position == null)
                                {
                                    position = new Position(_xmlParserDataChunk.ParagraphStoryLineNumber - _trackChangesSkippedParagraphCorrection, _trackChangesSkippedCharacterCorrection);
                                }

                                if (_faster.Character == Characters.ParagraphEnd)
                                {
                                    _trackChangesSkippedCharacterCorrection = 0;
                                }
                                else
                                {
                                    _trackChangesSkippedCharacterCorrection++;
                                }
                                pass = true;
                            }
                            else
                            {
                                faster_LineCharacterIndex++;
                                if (_faster.Character == Characters.ParagraphEnd)
                                {
                                    _trackChangesSkippedCharacterCorrection = 0;
                                }
                                else
                                {
                                    _trackChangesSkippedCharacterCorrection++;
                                }
                            }
                            break;

                        // Final (and None, PreviewChanges) shows everything, so no character is skipped or subtracted.
                        case ETrackChangesView.None:
                        case ETrackChangesView.PreviewChanges:
                        case ETrackChangesView.Final:
                            if (position == null)
                            {
                                position = new Position(_xmlParserDataChunk.ParagraphStoryLineNumber - _trackChangesSkippedParagraphCorrection, _trackChangesSkippedCharacterCorrection);
                            }

                            if (_faster.Character == Characters.ParagraphEnd)
                            {
                                _trackChangesSkippedCharacterCorrection = 0;
                            }
                            else
                            {
                                _trackChangesSkippedCharacterCorrection++;
                            }
                            pass = true;

                            break;
                    }

                    if (pass) break;
                }

                // The end of the text stops the token early, so it may hold fewer than length
                // characters.
                var charTmp = _faster.Character;
                if (charTmp == '\0')
                {
                    break;
                }

                // Font, story, section, anchor, symbol, field codes and hyperlink come from the
                // first kept character only.
                if (i == 1)
                {
                    sequentialToken.FontStyle = _xmlParserDataChunk.FontStyle;
                    MarkWithFontStyleCategories(sequentialToken);

                    sequentialToken.TrackChanges = _xmlParserDataChunk.TrackChanges;

                    sequentialToken.StoryType = _xmlParserDataChunk.ParagraphStoryType;
                    sequentialToken.SectionIndex = _xmlParserDataChunk.ParagraphsSection;
                    sequentialToken.FontColor = _xmlParserDataChunk.FontColor;
                    sequentialToken.FontHighlight = _xmlParserDataChunk.FontHiglight;
                    sequentialToken.FontSize = (int)_xmlParserDataChunk.FontSize;
                    // An anchor records this token as its host for the token's story type,
                    // replacing an earlier host of the same story type.
                    sequentialToken.Anchor = _xmlParserDataChunk.ParagraphCharacterAnchor;
                    if (sequentialToken.Anchor != null)
                    {
                        if (sequentialToken.Anchor.HostingTokens == null)
                        {
                            sequentialToken.Anchor.HostingTokens =
                                new Dictionary<EStoryType, ISequentialTokenPlus>();
                        }

                        sequentialToken.Anchor.HostingTokens[sequentialToken.StoryType] = sequentialToken;
                    }
                    sequentialToken.Justification = _xmlParserDataChunk.ParagraphJustification;

                    sequentialToken.FontEffect = _xmlParserDataChunk.FontEffect;

                    sequentialToken.Symbol = _xmlParserDataChunk.Symbol;
                    if (sequentialToken.Symbol != null)
                    {
                        sequentialToken.AddCategories("Symbol");
                    }

                    sequentialToken.FieldCodes = _xmlParserDataChunk.FieldCode;
                    sequentialToken.IsHyperlink = _xmlParserDataChunk.Hyperlink;

                    if (sequentialToken.Anchor != null)
                    {
                        sequentialToken.AddCategories("FootnoteEndnote");
                    }

                    // The character is substituted after the Symbol was copied, and charTmp is
                    // what gets appended below.
                    if (sequentialToken.Symbol != null)
                    {
                        charTmp = GetCharacterSubstitution(sequentialToken, charTmp);
                    }
                }

                // None means not yet set: the first character with another underline style fixes
                // it for the whole token.
                if (sequentialToken.FontUnderlineStyle == EFontUnderlineStyle.None)
                {
                    sequentialToken.FontUnderlineStyle = _xmlParserDataChunk.FontUnderlineStyle;
                }

                if (sequentialToken.FontUnderlineStyle != EFontUnderlineStyle.None &&
                    sequentialToken.FontUnderlineStyle != EFontUnderlineStyle.Undefined)
                {
                    sequentialToken.AddCategories("Underlined");
                }

                _stringBuilder.Append(charTmp);

                #region Bookmarks

                // Bookmarks of every kept character are merged by name; the first value seen for a
                // name stays.
                if (_xmlParserDataChunk.Bookmarks != null)
                {
                    if (sequentialToken.Bookmarks == null && _xmlParserDataChunk.Bookmarks != null)
                    {
                        sequentialToken.Bookmarks = new Dictionary<string, Bookmark>();
                    }

                    foreach (var bookmark in _xmlParserDataChunk.Bookmarks)
                    {
                        if (!calculatedBookmarks.Contains(bookmark.Key))
                        {
                            calculatedBookmarks.Add(bookmark.Key);
                            sequentialToken.Bookmarks.Add(bookmark.Key, bookmark.Value);
                        }
                    }
                }

                #endregion

                if (charTmp == '\v')
                {
                    sequentialToken.AddCategories("ContainsNewLineCharacter");
                }
                else if (charTmp == '\f')
                {
                    sequentialToken.AddCategories("ContainsNewPageCharacter");
                }

                // Whitespace is counted toward the indent only when a paragraph indent was read
                // for this token, that is, when it begins a paragraph.
                if (indent != null && char.IsWhiteSpace(charTmp))
                {
                    if (charTmp == '\t')
                    {
                        indenTab++;
                    }
                    else
                    {
                        indenText++;
                    }
                }

                // Taken before the listnum replacement below. Example: a 3-character token whose
                // first character carries a listnum with text "1." gives backupI 1, then 3, then
                // 4.
                backupI = _stringBuilder.Length;

                // The first character carrying a listnum sets the element; if that is the token's
                // first character, the character is replaced by the listnum text.
                if (sequentialToken.ListNumElement == null)
                {
                    sequentialToken.ListNumElement = _xmlParserDataChunk.ListNum;
                    if (sequentialToken.ListNumElement != null && _stringBuilder.Length == 1)
                    {
                        _stringBuilder.Clear();
                        _stringBuilder.Append(sequentialToken.ListNumElement.Text);
                    }
                }

                if (sequentialToken.ListNumElement != null)
                {
#pragma warning disable S109 // Magic numbers should not be used
                    sequentialToken.AddCategories("ListnumList");
#pragma warning restore S109 // Magic numbers should not be used
                }

                // Likewise the first reference element met stays on the token.
                if (sequentialToken.ReferenceElement == null)
                {
                    sequentialToken.ReferenceElement = _xmlParserDataChunk.Reference;
                }

                if (sequentialToken.ReferenceElement != null)
                {
#pragma warning disable S109 // Magic numbers should not be used
                    sequentialToken.AddCategories("ReferenceList");
#pragma warning restore S109 // Magic numbers should not be used
                }

                // Each recognized quote is listed, and any quote marks the token as having
                // multiple versions, which are built after the loop.
                if (this.SimpleMatchersOnly)
                {
                    if (charTmp == Characters.Quote)
                    {
                        listQuotes.Add(Characters.Quote);
                    }
                    else
                    if (charTmp == Characters.QuoteH)
                    {
                        listQuotes.Add(Characters.QuoteH);
                    }
                    else
                    if (charTmp == Characters.QuoteQOpen)
                    {
                        listQuotes.Add(Characters.QuoteQOpen);
                    }
                    else
                    if (charTmp == Characters.QuoteQClose)
                    {
                        listQuotes.Add(Characters.QuoteQClose);
                    }
                    else
                    if (charTmp == Characters.QuoteDblOpen)
                    {
                        listQuotes.Add(Characters.QuoteDblOpen);
                    }
                    else
                    if (charTmp == Characters.QuoteDblClose)
                    {
                        listQuotes.Add(Characters.QuoteDblClose);
                    }
                    else
                    if (charTmp == Characters.QuoteDblQOpen)
                    {
                        listQuotes.Add(Characters.QuoteDblQOpen);
                    }
                    else
                    if (charTmp == Characters.QuoteDblQClose)
                    {
                        listQuotes.Add(Characters.QuoteDblQClose);
                    }

                    if (!sequentialToken.WithMultipleVersion)
                    {
                        if (listQuotes.Count > 0)
                        {
                            sequentialToken.WithMultipleVersion = true;
                        }
                    }
                }

                // Copy the bound of the line last read back into the field, so the next Create or
                // Peek passes a bound that matches _lineNumber.
                _maxLineCharacterIndex = _faster.MaxLineCharacterIndex;
            }

            string line = _stringBuilder.ToString();

            // Only a token of exactly one appended character is normalized; a lone non-breaking
            // space becomes " " with the NonBreakingSpace category, which Add later uses to flag
            // the previous token.
            if (backupI == 1 && SpecialCharactersCorrectionDictionary.TryGetValue(line, out string replacement))
            {
                if (line[0] == Characters.HyphenH)
                {
                    sequentialToken.AddCategories("NonBreakingHyphen");
                }
                else if (line[0] == Characters.HyphenN)
                {
                    sequentialToken.AddCategories("EmDash");
                }
                else if (line[0] == Characters.HyphenEn)
                {
                    sequentialToken.AddCategories("EnDash");
                }
                else if (line[0] == Characters.SpaceNonbreaking)
                {
                    sequentialToken.AddCategories("NonBreakingSpace");
                }

                line = replacement;
            }

            // Example: after Begin with CharacterCorrection 0 both counters are 1; a 3-character
            // token gets TextIndex 1 and Id 2, then both become 4, so the next token has TextIndex
            // 4 and Id 5.
            sequentialToken.TextIndex = _characterIndex;
            sequentialToken.Id = _tokenId + 1;

            sequentialToken.Text = line;
            // The line number is that of the last character read, mapped through the chunk.
            sequentialToken.LineNumber = _xmlParserDataChunk.GetLineNumber(this._lineNumber);

            _characterIndex += backupI;
            _tokenId += backupI;

            // The start comes from the first kept character. A one-character token ends one offset
            // later on the same story line; a longer one ends at the counters as they stand after
            // its last character, which can be a later story line if it crossed a paragraph end.
            sequentialToken.StoryLineNumber = position.StoryLineNumber;
            sequentialToken.ParagraphCharacterOffset = position.ParagraphCharacterOffset;
            if (length == 1)
            {
                sequentialToken.StoryLineNumberEnd = sequentialToken.StoryLineNumber;
                sequentialToken.ParagraphCharacterOffsetEnd = sequentialToken.ParagraphCharacterOffset + 1;
            }
            else
            {
                sequentialToken.StoryLineNumberEnd = _xmlParserDataChunk.ParagraphStoryLineNumber - _trackChangesSkippedParagraphCorrection;
                sequentialToken.ParagraphCharacterOffsetEnd = _trackChangesSkippedCharacterCorrection;
            }

            // The left indent grows by the whitespace the token holds. Each tab moves to the
            // paragraph's next tab stop; past the listed stops it rounds up to a multiple of 720
            // after the last stop used, or adds 720 per tab when there are no stops; each other
            // whitespace character adds 52. Example: Left 0, no stops and text "\t\t " give 2 *
            // 720 + 52 = 1492.
            if (indent != null)
            {
                if (indenTab > 0 || indenText > 0)
                {
                    var increaseTabs = 0;
                    if (sequentialToken.Tabs != null && sequentialToken.Tabs.Count > 0)
                    {
                        var lastTabStopPosition = false;
                        var lastPosition = 0;
                        for (int i = 0; i < indenTab; i++)
                        {
                            if (i < sequentialToken.Tabs.Count)
                            {
                                // A stop applies only if its Pos parses as an integer and lies
                                // past the current Left; stops are matched to tabs by order in the
                                // list.
                                if (int.TryParse(sequentialToken.Tabs[i].Pos, out lastPosition) && lastPosition > indent.Left)
                                {
                                    indent.Left = lastPosition;
                                    lastTabStopPosition = true;
                                }
                            }
                            else
                            {
                                // every tab position after applied positions, represents 0.5' = 720
                                if (lastTabStopPosition)
                                {
                                    lastTabStopPosition = false;
                                    // Example: lastPosition 1000 gives defaultValue 1440, the
                                    // first multiple of 720 above it, so Left grows by 440 from
                                    // 1000 to 1440.
                                    var defaultValue = 0;
                                    while (lastPosition - defaultValue >= 0) defaultValue += 720;

                                    var defaultValueLess = defaultValue - lastPosition;

                                    indent.Left = indent.Left + defaultValueLess;
                                }
                                else
                                {
                                    // Any later tab past the stops adds a flat 720.
                                    indent.Left = indent.Left + 720;
                                }
                            }
                        }
                    }
                    else
                    {
                        indent.Left = indent.Left + (indenTab * 720);
                    }

                    increaseTabs = indenText * 52;

                    indent.Left = indent.Left + increaseTabs;
                }

                // A default indent is not attached to the token.
                if (!indent.Default)
                {
                    sequentialToken.Indent = indent;
                }
            }

            // Header, footer and note separator stories share one category.
            switch (sequentialToken.StoryType)
            {
                case EStoryType.HeaderPrimary:
                case EStoryType.FooterPrimary:
                case EStoryType.FootnoteSeparator:
                case EStoryType.FootnoteContinuationSeparator:
                case EStoryType.EndnoteSeparator:
                case EStoryType.EndnoteContinuationSeparator:
                    sequentialToken.AddCategories("HeaderFooter");
                    break;
            }

            // Each listed quote yields one text version per matching character from
            // Characters.MatchedCharacters; each version replaces every occurrence of that one
            // quote in the token text and leaves other quotes unchanged.
            if (sequentialToken.WithMultipleVersion && listQuotes.Count > 0)
            {
                for (var i = 0; i < listQuotes.Count; i++)
                {
                    if (Characters.MatchedCharacters.TryGetValue(listQuotes[i], out var listCharacters))
                    {
                        for (var k = 0; k < listCharacters.Count; k++)
                        {
                            var newText = sequentialToken.Text.Replace(listQuotes[i], listCharacters[k]);

                            if (sequentialToken.TextMatchedVersions == null)
                            {
                                sequentialToken.TextMatchedVersions = new List<string>();
                            }
                            sequentialToken.TextMatchedVersions.Add(newText);
                        }
                    }
                }
            }

            return (sequentialToken);
        }

        /// <summary>
        /// Adds Bold and Italic categories from the token's font style flags; other flags add
        /// nothing.
        /// </summary>
        private void MarkWithFontStyleCategories(SequentialTokenPlus tokenSequentialPlus)
        {
            if (tokenSequentialPlus != null)
            {
                if ((tokenSequentialPlus.FontStyle & EFontStyle.Bold) == EFontStyle.Bold)
                {
                    tokenSequentialPlus.AddCategories("Bold");
                }
                if ((tokenSequentialPlus.FontStyle & EFontStyle.Italic) == EFontStyle.Italic)
                {
                    tokenSequentialPlus.AddCategories("Italic");
                }
            }
        }

        /// <summary>
        /// Substitutes a symbol-font character through the font's table and tags the token with
        /// ListSymbolTypes. Only Symbol, Wingdings and Marlett are handled, so other fonts in
        /// SymbolFonts keep the character and get none of those categories.
        /// </summary>
        private static char GetCharacterSubstitution(SequentialTokenPlus tokenSequentialPlus, char charTmp)
        {
            if (String.Compare(tokenSequentialPlus.Symbol.Font, "symbol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                charTmp = MicroDictionaries.GetFontCharacterSubstitution(charTmp, false, '?', null);
                tokenSequentialPlus.AddCategories(ListSymbolTypes);
            }
            else if (String.Compare(tokenSequentialPlus.Symbol.Font, "wingdings", StringComparison.OrdinalIgnoreCase) == 0)
            {
                charTmp = MicroDictionaries.GetFontCharacterSubstitution(charTmp, false, '?', MicroDictionaries.Shared.FontWingdingsSubstitution);
                tokenSequentialPlus.AddCategories(ListSymbolTypes);
            }
            else if (String.Compare(tokenSequentialPlus.Symbol.Font, "marlett", StringComparison.OrdinalIgnoreCase) == 0)
            {
                charTmp = MicroDictionaries.GetFontCharacterSubstitution(charTmp, false, '?', MicroDictionaries.Shared.FontMarlettSubstitution);
                tokenSequentialPlus.AddCategories(ListSymbolTypes);
            }

            return charTmp;
        }

        /// <summary>
        /// Places a created token into the collection; null and non-plus tokens are ignored. A
        /// token with paragraph numbering is preceded by a separate numbering token. Kept tokens
        /// take spacing from the last token and from remembered whitespace and may extend a
        /// reference run; discarded tokens are not added, but whitespace among them is folded into
        /// the last token and remembered for the next one.
        /// </summary>
        public void Add(ISequentialTokenCollection collection, ISequentialToken token, bool isDiscardRecommended)
        {
            if (collection == null || token == null) return;

            if (!(token is ISequentialTokenPlus tokenPlus)) return;

            // Last token before this call, taken before any numbering token is inserted; it
            // supplies spacing and the separator for reference runs.
            var lastToken = collection.Last;

            if (tokenPlus.NumberingElement != null)
            {
                // The numbering token is inserted even when this token is then discarded or
                // dropped as a control character.
                AddNumberingToken(collection, tokenPlus, ref this._tokenId, ref bookmarksFromThePreviousParagraphMark);
            }

            if (!isDiscardRecommended)
            {
                switch (tokenPlus.Text.Length)
                {
                    case 1:
                        // removing control chars

                        char ch = tokenPlus.Text[0];
                        // Only one-character tokens are checked; the three listed marks are
                        // dropped without changing any state.
                        if (ch == Characters.LeftToRightMark
                            || ch == Characters.NoWidthOptionalBreak
                            || ch == Characters.NoWidthNonBreak)
                        {
                            return;
                        }
                        break;
                }

                var tokenSequentialPlus = lastToken as SequentialTokenPlus;
                // Equal listnum elements, including both null, let the token take the tab and
                // space counts the last token recorded after itself.
                if (tokenSequentialPlus != null && tokenPlus.ListNumElement == tokenSequentialPlus.ListNumElement)
                {
                    tokenPlus.HasTabBefore = tokenSequentialPlus.HasTabAfter;
                    tokenPlus.TabBeforeCount = tokenSequentialPlus.TabAfterCount;
                    tokenPlus.WhiteSpaceBeforeCount = tokenSequentialPlus.WhiteSpaceAfterCount;
                }

                // Whitespace absorbed on the same line passes its indent, tabs and table cell to
                // this token, replacing what Create set; otherwise the remembered indent and tabs
                // are cleared.
                if (this._lastWhiteSpaceLineNumber == tokenPlus.LineNumber)
                {
                    if (this._lastWhiteSpaceIndent != null)
                    {
                        tokenPlus.Indent = this._lastWhiteSpaceIndent;
                    }

                    if (this._lastWhiteSpaceListTabs != null)
                    {
                        tokenPlus.Tabs = this._lastWhiteSpaceListTabs;
                    }

                    if (this._lastWhiteSpaceTableCell != null)
                    {
                        tokenPlus.TableCell = this._lastWhiteSpaceTableCell;
                    }

                    tokenPlus.LineBreakBefore = _enforceLineBreak;
                }
                else
                {
                    this._lastWhiteSpaceIndent = null;
                    this._lastWhiteSpaceListTabs = null;
                }

                // The remembered whitespace is used by one kept token only.
                this._lastWhiteSpaceLineNumber = 0;
                _enforceLineBreak = false;

                // Pending paragraph-mark bookmarks go to this token and are cleared, so only one
                // token gets them; when a numbering token was inserted it has already taken them.
                tokenPlus.BookmarksFromPreviousParagraphMark = bookmarksFromThePreviousParagraphMark;
                bookmarksFromThePreviousParagraphMark = null;
                collection.Add(tokenPlus);

                // Field codes are read from the chunk's current position, not from the token. With
                // none, the method returns here, so Toc and Toa categories and reference runs are
                // handled only when field codes are present.
                var listFieldCodes = this._xmlParserDataChunk.FieldCode;
                if (listFieldCodes.Count == 0)
                {
                    return;
                }

                // MasterTableOfContents is checked before TOA and TOA before TOC, so at most one
                // of Toc or Toa is added.
                if (listFieldCodes.Contains(EFieldCode.MasterTableOfContents))
                {
                    tokenPlus.AddCategories("Toc");
                }
                else if (listFieldCodes.Contains(EFieldCode.TOA))
                {
                    tokenPlus.AddCategories("Toa");
                }
                else if (listFieldCodes.Contains(EFieldCode.TOC))
                {
                    tokenPlus.AddCategories("Toc");
                }

                var referenceElement = tokenPlus.ReferenceElement;
                if (referenceElement != null)
                {
                    var replaceText = tokenPlus.Text;

                    if (tokenPlus.ListNumElement != null)
                    {
                        replaceText = tokenPlus.ListNumElement.Text;
                    }

                    // A new reference Id starts a run, and the element's text is replaced by this
                    // token's text or its listnum text.
                    if (this._previousReferenceElement == null || this._previousReferenceElement.Id != referenceElement.Id)
                    {
                        this._previousReferenceElement = referenceElement;

                        this._previousReferenceElement.Text = replaceText;
                    }
                    else
                    {
                        // Same Id as the run: append the previous token's trailing tabs, then
                        // spaces, then this token's text, and clear the token's element so only
                        // the run's first token holds it. Example: previous token "1." with
                        // HasWhiteSpaceAfter and count 0 gets one space, so the element text
                        // becomes "1. 2".
                        var stringBuilder = new StringBuilder();
                        if (tokenSequentialPlus != null)
                        {
                            if (tokenSequentialPlus.HasTabAfter)
                            {
                                PadRight(stringBuilder, tokenSequentialPlus.TabAfterCount, '\t');
                            }

                            if (tokenSequentialPlus.HasWhiteSpaceAfter)
                            {
                                PadRight(stringBuilder, tokenSequentialPlus.WhiteSpaceAfterCount, Characters.Space);
                            }
                        }

                        this._previousReferenceElement.Text += stringBuilder.ToString() + replaceText;
                        tokenPlus.ReferenceElement = null;
                    }
                }
            }
            else
            {
                // Only discarded tokens with the WhiteSpace category are used; other discarded
                // tokens leave all state unchanged.
                if (tokenPlus.HasCategory("WhiteSpace"))
                {
                    if (lastToken != null)
                    {
                        if (token.Text.Length > 0)
                        {
                            var countWhiteSpace = 0;
                            var countTab = 0;
                            var hasNonBreaking = false;

                            // Plain spaces and the listed special spaces count as whitespace; a
                            // plain space in a token tagged NonBreakingSpace, which Create makes
                            // from a lone non-breaking space, sets hasNonBreaking. A tab under an
                            // underline tags the last token.
                            for (int i = 0; i < token.Text.Length; i++)
                            {
                                var ch = token.Text[i];

                                if (ch == Characters.Space)
                                {
                                    countWhiteSpace++;
                                    if (token.HasCategory("NonBreakingSpace"))
                                    {
                                        hasNonBreaking = true;
                                    }
                                }
                                else if (ch == '\t')
                                {
                                    countTab++;
                                    if (tokenPlus.FontUnderlineStyle != EFontUnderlineStyle.None &&
                                        tokenPlus.FontUnderlineStyle != EFontUnderlineStyle.Undefined)
                                    {
                                        lastToken.AddCategories("TabUnderlineAfter");
                                    }
                                }
                                else if (ch == Characters.SpaceNonbreaking
                                    || ch == Characters.Space14M
                                    || ch == Characters.SpaceH
                                    || ch == Characters.SpaceM
                                    || ch == Characters.SpaceN)
                                {
                                    countWhiteSpace++;
                                }
                            }

                            // A single plain space only sets HasWhiteSpaceAfter; counts are
                            // recorded for two or more spaces, any tab or a non-breaking space.
                            // Example: "\t\t" sets TabAfterCount 2 and leaves WhiteSpaceAfterCount
                            // as it was.
                            if (countWhiteSpace > 1 || countTab > 0 || hasNonBreaking)
                            {
                                var sequentialTokenPlusLast = lastToken as SequentialTokenPlus;
                                if (sequentialTokenPlusLast != null)
                                {
                                    if (countTab > 0)
                                    {
                                        sequentialTokenPlusLast.HasTabAfter = true;
                                        sequentialTokenPlusLast.TabAfterCount = countTab;
                                    }

                                    if (countWhiteSpace > 1)
                                    {
                                        sequentialTokenPlusLast.WhiteSpaceAfterCount = countWhiteSpace;
                                    }

                                    if (hasNonBreaking)
                                    {
                                        sequentialTokenPlusLast.AddCategories("HasNonBreakingSpaceAfter");
                                    }
                                }
                            }
                        }

                        lastToken.HasWhiteSpaceAfter = true;

                        // Bookmarks on whitespace on the last token's line are merged into it; the
                        // first assignment hands over the whitespace token's own dictionary, so
                        // later merges change that shared object. If the whitespace holds a
                        // paragraph end, the bookmarks are also kept pending for the next kept or
                        // numbering token.
                        if (tokenPlus.Bookmarks != null)
                        {
                            var qLast = lastToken as ISequentialTokenPlus;
                            if (qLast != null && lastToken.LineNumber == tokenPlus.LineNumber)
                            {
                                if (tokenPlus.Text.Contains(Characters.ParagraphEnd.ToString()))
                                {
                                    if (bookmarksFromThePreviousParagraphMark == null)
                                    {
                                        bookmarksFromThePreviousParagraphMark = tokenPlus.Bookmarks;
                                    }
                                    else
                                    {
                                        foreach (var bookmark in tokenPlus.Bookmarks)
                                        {
                                            if (!bookmarksFromThePreviousParagraphMark.ContainsKey(bookmark.Key))
                                            {
                                                bookmarksFromThePreviousParagraphMark.Add(bookmark.Key, bookmark.Value);
                                            }
                                        }
                                    }
                                }

                                if (qLast.Bookmarks == null)
                                {
                                    qLast.Bookmarks = tokenPlus.Bookmarks;
                                }
                                else
                                {
                                    foreach (var bookmark in tokenPlus.Bookmarks)
                                    {
                                        if (!qLast.Bookmarks.ContainsKey(bookmark.Key))
                                        {
                                            qLast.Bookmarks.Add(bookmark.Key, bookmark.Value);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Whitespace without bookmarks drops any pending paragraph-mark
                            // bookmarks.
                            bookmarksFromThePreviousParagraphMark = null;
                        }
                    }

                    // Remember this whitespace for the next kept token; a vertical tab or form
                    // feed in it makes that token start with a line break.
                    _enforceLineBreak = tokenPlus.HasCategory("ContainsNewLineCharacter") | tokenPlus.HasCategory("ContainsNewPageCharacter");
                    this._lastWhiteSpaceIndent = tokenPlus.Indent;
                    this._lastWhiteSpaceListTabs = tokenPlus.Tabs;
                    this._lastWhiteSpaceLineNumber = tokenPlus.LineNumber;
                    this._lastWhiteSpaceTableCell = tokenPlus.TableCell;

                    // Whitespace inside a table cell is also registered with the chunk under the
                    // token's Id.
                    if (tokenPlus.TableCell != null)
                    {
                        _xmlParserDataChunk.AddGuiEmptyTableCellToken(tokenPlus.Id, tokenPlus);
                    }
                }
            }
        }

        /// <summary>
        /// Appends afterCount copies of the character, but at least one, so a flag set with count 0
        /// still yields one separator. Example: count 3 with '\t' appends three tabs.
        /// </summary>
        private static void PadRight(StringBuilder textBefore, int afterCount, char characterToAdd)
        {
            if (afterCount == 0)
            {
                afterCount = 1;
            }

            string s = string.Empty;
            s = s.PadRight(afterCount, characterToAdd);
            textBefore.Append(s);
        }

        /// <summary>
        /// Bookmarks taken from whitespace holding a paragraph end, waiting in Add for the next
        /// kept or numbering token.
        /// </summary>
        private Dictionary<string, Bookmark> bookmarksFromThePreviousParagraphMark;

        /// <summary>
        /// Inserts a token holding the paragraph's numbering text before tokenPlus. The new token
        /// takes tokenPlus's Id, and tokenPlus and the tokenizer's next Id each move up one, so Ids
        /// stay consecutive. Indent, line break, pending bookmarks and the numbering element move
        /// to the new token, which also copies font and layout values and then applies the
        /// numbering's own font overrides.
        /// </summary>
        private static void AddNumberingToken(
            ISequentialTokenCollection collection,
            ISequentialTokenPlus tokenPlus,
            ref int nextTokenId,
            ref Dictionary<string, Bookmark> bookmarksFromThePreviousParagraphMark)
        {
            if (tokenPlus.NumberingElement == null) return;

            // A page-break character in the token becomes a line break before the numbering token
            // instead of a category on the token.
            tokenPlus.LineBreakBefore = tokenPlus.HasCategory("ContainsNewPageCharacter");
            if (tokenPlus.LineBreakBefore)
            {
                tokenPlus.RemoveCategories("ContainsNewPageCharacter");
            }

            var sequentialTokenPlus = new SequentialTokenPlus();
            sequentialTokenPlus.TextIndex = -1;
            sequentialTokenPlus.ParagraphCharacterOffset = -1;
            sequentialTokenPlus.Id = tokenPlus.Id;
            tokenPlus.Id++;
            nextTokenId++;
            sequentialTokenPlus.Text = tokenPlus.NumberingElement.Text;
            sequentialTokenPlus.LineNumber = tokenPlus.LineNumber;
            sequentialTokenPlus.NumberingElement = tokenPlus.NumberingElement;
            sequentialTokenPlus.Bookmarks = tokenPlus.Bookmarks;
            sequentialTokenPlus.StoryType = tokenPlus.StoryType;
            sequentialTokenPlus.StoryLineNumberEnd = tokenPlus.StoryLineNumberEnd;
            sequentialTokenPlus.StoryLineNumber = tokenPlus.StoryLineNumberEnd;
            sequentialTokenPlus.TableCell = tokenPlus.TableCell;
            sequentialTokenPlus.TrackChanges = tokenPlus.TrackChanges;
            sequentialTokenPlus.Tabs = tokenPlus.Tabs;
            sequentialTokenPlus.Indent = tokenPlus.Indent;
            tokenPlus.Indent = null;
            sequentialTokenPlus.Justification = tokenPlus.Justification;
            sequentialTokenPlus.FontEffect = tokenPlus.FontEffect;
            sequentialTokenPlus.FontStyle = tokenPlus.FontStyle;
            sequentialTokenPlus.FontUnderlineStyle = tokenPlus.FontUnderlineStyle;
            sequentialTokenPlus.FontColor = tokenPlus.FontColor;
            sequentialTokenPlus.FontHighlight = tokenPlus.FontHighlight;
            sequentialTokenPlus.FontSize = tokenPlus.FontSize;
            sequentialTokenPlus.LineBreakBefore = tokenPlus.LineBreakBefore;
            tokenPlus.LineBreakBefore = false;

            sequentialTokenPlus.BookmarksFromPreviousParagraphMark = bookmarksFromThePreviousParagraphMark;
            bookmarksFromThePreviousParagraphMark = null;

            // Each listed effect or style flag present in the overrides is cleared or set on the
            // new token depending on whether it is marked off; underline, color, highlight and
            // size replace the copied values only when given.
            if (sequentialTokenPlus.NumberingElement.FontAttributesWithOffState != null)
            {
                var attributes = sequentialTokenPlus.NumberingElement.FontAttributesWithOffState;

                if (attributes.FontEffect != EFontEffect.None)
                {
                    UpdateFontEffect(attributes, EFontEffect.Emboss, sequentialTokenPlus);
                    UpdateFontEffect(attributes, EFontEffect.Outline, sequentialTokenPlus);
                    UpdateFontEffect(attributes, EFontEffect.Shadow, sequentialTokenPlus);
                    UpdateFontEffect(attributes, EFontEffect.Imprint, sequentialTokenPlus);
                    UpdateFontEffect(attributes, EFontEffect.Strikethrough, sequentialTokenPlus);
                    UpdateFontEffect(attributes, EFontEffect.DoubleStrikethrough, sequentialTokenPlus);
                    UpdateFontEffect(attributes, EFontEffect.Subscript, sequentialTokenPlus);
                }

                if (attributes.FontStyle != EFontStyle.None)
                {
                    UpdateFontStyle(attributes, EFontStyle.Bold, sequentialTokenPlus);
                    UpdateFontStyle(attributes, EFontStyle.Italic, sequentialTokenPlus);
                    UpdateFontStyle(attributes, EFontStyle.Dotted, sequentialTokenPlus);
                }

                if (attributes.FontUnderlineStyle != EFontUnderlineStyle.None)
                {
                    sequentialTokenPlus.FontUnderlineStyle = attributes.FontUnderlineStyle;
                }

                if (!string.IsNullOrEmpty(attributes.FontColor))
                {
                    sequentialTokenPlus.FontColor = attributes.FontColor;
                }

                if (!string.IsNullOrEmpty(attributes.FontHighlight))
                {
                    sequentialTokenPlus.FontHighlight = attributes.FontHighlight;
                }

                if (attributes.FontSize > 0)
                {
                    sequentialTokenPlus.FontSize = (int)attributes.FontSize;
                }
            }

            // Numbering and text are marked as separated by whitespace on both sides.
            sequentialTokenPlus.HasWhiteSpaceAfter = true;

            sequentialTokenPlus.AddCategories("NumberingList");

            collection.Add(sequentialTokenPlus);

            tokenPlus.HasWhiteSpaceBefore = true;

            // Clearing the element leaves the numbering only on the inserted token.
            tokenPlus.NumberingElement = null;
        }

        /// <summary>
        /// For one flag present in the attributes: if marked off it is removed from the token,
        /// otherwise added; a flag absent from the attributes leaves the token unchanged. Example:
        /// Shadow present and off, token Shadow|Outline becomes Outline.
        /// </summary>
        private static void UpdateFontEffect(FontAttributesWithOffState attributes, EFontEffect fontEffect, SequentialTokenPlus tokenSequentialPlus)
        {
            if ((attributes.FontEffect & fontEffect) == fontEffect)
            {
                if (attributes.IsFontEffectOff(fontEffect))
                {
                    if ((tokenSequentialPlus.FontEffect & fontEffect) == fontEffect)
                    {
                        tokenSequentialPlus.FontEffect = tokenSequentialPlus.FontEffect & ~fontEffect;
                    }
                }
                else
                {
                    tokenSequentialPlus.FontEffect = tokenSequentialPlus.FontEffect | fontEffect;
                }
            }
        }

        /// <summary>
        /// Same rule as UpdateFontEffect for font style flags; Bold present and not off adds Bold
        /// to the token.
        /// </summary>
        private static void UpdateFontStyle(FontAttributesWithOffState attributes, EFontStyle fontStyle, SequentialTokenPlus tokenSequentialPlus)
        {
            if ((attributes.FontStyle & fontStyle) == fontStyle)
            {
                if (attributes.IsFontStyleOff(fontStyle))
                {
                    if ((tokenSequentialPlus.FontStyle & fontStyle) == fontStyle)
                    {
                        tokenSequentialPlus.FontStyle = tokenSequentialPlus.FontStyle & ~fontStyle;
                    }
                }
                else
                {
                    tokenSequentialPlus.FontStyle = tokenSequentialPlus.FontStyle | fontStyle;
                }
            }
        }

        public static void MarkLineSentenceIndex(TokenLinkedList collection)
        {
            if (collection == null) return;

            var sentenceNumber = 0;
            ISequentialTokenPlus token = null;
            for (var node = collection.First as ISequentialTokenPlus; node != null; node = node.Next as ISequentialTokenPlus)
            {
                if (token != null)
                {
                    if (token.LineNumber != node.LineNumber)
                    {
                        sentenceNumber = 0;
                    }
                    else
                    if (token.SentenceNumber < node.SentenceNumber)
                    {
                        sentenceNumber++;
                    }
                }

                node.LineSentenceIndex = sentenceNumber;
                token = node;
            }
        }

        #endregion
    }
}
