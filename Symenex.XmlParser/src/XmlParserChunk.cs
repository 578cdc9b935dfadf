/*
 * Gives one worker a movable cursor into the shared XmlParserData for a slice of paragraphs
 * described by an XmlParserChunkData range. The constructor turns the slice start into two
 * offsets. One is a paragraph correction added to every chunk-local line number. The other is a
 * character correction that sums the lengths of all earlier paragraphs and packs the document id
 * above that sum. Callers position the cursor with SetParagraphIndex and SetParagraphCharIndex,
 * then read properties that look up the shared maps by absolute paragraph key and, where relevant,
 * character index, returning a neutral default on a miss. The Symbol setter, the Bookmarks getter
 * and AddGuiEmptyTableCellToken also write into the shared maps.
 */
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.XmlParser.Properties;
using CoreCommon = Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.XmlParser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Describes a contiguous, inclusive range of absolute paragraph keys together with the story
    /// type the range belongs to.
    /// </summary>
    public class XmlParserChunkData
    {
        public int ParagraphStart { get; private set; }
        public int ParagraphEnd { get; private set; }

        public CoreCommon.EStoryType StoryType { get; private set; }

        public XmlParserChunkData(CoreCommon.EStoryType storyType, int start, int end)
        {
            StoryType = storyType;
            ParagraphStart = start;
            ParagraphEnd = end;
        }

        /// <summary>
        /// Counts both ends, so start 10 and end 14 give 5 paragraphs; an end below the start gives
        /// zero or a negative size.
        /// </summary>
        public int ChunkSize =>  ParagraphEnd - ParagraphStart + 1;

        /// <summary>
        /// The only member that stays settable after construction; the range and story type are
        /// fixed by the constructor.
        /// </summary>
        public int StoryTypeParagraphDelta { get; set; }
    }

    /// <summary>
    /// Primitive that works on a chunk of the document or of one story 
    /// </summary>
    public class XmlParserChunk
    {
        /// <summary>
        /// Multiplier for the document id in CharacterCorrection: 2 to the 27th, which places the
        /// id in bit 27 and above.
        /// </summary>
        private const int DocumentOffset = 1 << 27; // 0x08000000 // 134217728

        // Chunk limits.
        private int _chunkIndex;
        /// <summary>
        /// Absolute character offset of the chunk's first paragraph, with the document id packed
        /// into the high bits; the constructor shows how it is built.
        /// </summary>
        public int CharacterCorrection { get; private set; }
        /// <summary>
        /// Equal to the chunk's ParagraphStart, and added to every local line number to form the
        /// absolute map key.
        /// </summary>
        private readonly int _paragraphCorrection; // it offsets the index for both chunk of text and chunk of that story of the text
        private readonly int _chunkSize;

        public XmlParserChunkData ChunkLimits { get; set; }

        public int GetChunkSize()  => _chunkSize;

        /// <summary>
        /// True when the current paragraph ends its table cell before a different column, or when
        /// the next paragraph is a row marker.
        /// </summary>
        public bool CurrentParagraphIsVirtual => FollowedByAdjacentTableCell || FollowedByTableRowMarker;

        public bool FollowedByAdjacentTableCell
        {
            get
            {
                // Both the current and the next paragraph must be table cell entries; a different
                // Column then marks a cell boundary, while two paragraphs in the same cell return
                // false.
                if (_xmlParserData?.MapTableCells.ContainsKey(_indexParagraph) != true)
                    return false;
                if (_xmlParserData?.MapTableCells.ContainsKey(_indexParagraph + 1) != true)
                    return false;
                return _xmlParserData.MapTableCells[_indexParagraph + 1].Column != ParagraphTableCell?.Column;
            }
        }

        public bool FollowedByTableRowMarker
        {
            get
            {
                // Looks only at the next paragraph, which must be a table cell entry flagged as a
                // control character; the current paragraph need not be in a table.
                bool result = (_xmlParserData?.MapTableCells.ContainsKey(_indexParagraph + 1) ?? false) 
                    && _xmlParserData.MapTableCells[_indexParagraph + 1].ControlCharacter;
                return result;
            }
        }

        /// <summary>
        /// Shared empty result for FieldCodeInfo misses; the same instance is returned on every
        /// miss, so adding to it would make later misses non-empty.
        /// </summary>
        private readonly HashSet<CoreCommon.FieldInfo> _noFieldCodes = new HashSet<CoreCommon.FieldInfo>();

        /// <summary>
        /// Per-instance lock, so it orders Bookmarks calls on this chunk only, not calls from other
        /// chunks that share the same map.
        /// </summary>
        private object bookmarkLock = new object();

        private readonly XmlParserData _xmlParserData;

        /// <summary>
        /// Cursor state: the character index within the current paragraph and the absolute
        /// paragraph key, read by the lookup properties below.
        /// </summary>
        private int _indexCharacterParagraph;
        private int _indexParagraph;

        public XmlParserChunk(XmlParserData xmlParserData, XmlParserChunkData chunkLimits)
        {
            _xmlParserData = xmlParserData;
            ChunkLimits = chunkLimits;
            _chunkSize = chunkLimits.ChunkSize;
            // Starts at the absolute first paragraph of the range.
            _chunkIndex = chunkLimits.ParagraphStart;
            _paragraphCorrection = chunkLimits.ParagraphStart;
            // Adds text length plus one for each paragraph before the start, so every key from 0
            // to ParagraphStart - 1 must exist in MapText or the indexer throws. Example: earlier
            // texts of lengths 5 and 3 with start 2 give 6 + 4 = 10.
            for (int pi = 0; pi < _paragraphCorrection; pi++)
                CharacterCorrection += xmlParserData.MapText[pi].Length + 1;
            // Continuing the example with document id 2: 2 * 134217728 | 10 = 268435466. The OR
            // keeps both parts apart only while the character sum stays below 134217728.
            CharacterCorrection = xmlParserData.DocumentId * DocumentOffset | CharacterCorrection;
        }


        public CoreCommon.ETrackChangesView TrackChangesView => _xmlParserData.TrackChangesView;

        /// <summary>
        /// Takes a chunk-local line number, so 0 maps to ParagraphStart; until this is called, the
        /// key is 0, the document's first paragraph.
        /// </summary>
        public void SetParagraphIndex(int intLineNumber)
        {
            _indexParagraph = intLineNumber + _paragraphCorrection;
        }

        /// <summary>
        /// Stored as given, with no correction, because character indexes are relative to the
        /// current paragraph.
        /// </summary>
        public void SetParagraphCharIndex(int indexCharacterParagraph)
        {
            _indexCharacterParagraph = indexCharacterParagraph;
        }

        private Dictionary<int, string> MapText => _xmlParserData.MapText;

        /// <summary>
        /// Uses the local index passed in rather than the cursor, and throws KeyNotFoundException
        /// when the absolute key has no text.
        /// </summary>
        public string GetMapText(int intIndex)
        {
            return _xmlParserData.MapText[intIndex + _paragraphCorrection];
        }

        /// <summary>
        /// Converts a chunk-local index to the absolute paragraph key without reading any map.
        /// </summary>
        public int GetLineNumber(int intIndex)
        {
            return intIndex + _paragraphCorrection;
        }

        public List<CoreCommon.Tab> ParagraphTabs                     {
            get
            {
                List<CoreCommon.Tab> info;

                // A miss returns a fresh empty list, so additions to it are not stored; a found
                // list is the shared instance.
                if (_xmlParserData.MapTabsByParagraph.TryGetValue(_indexParagraph, out info))
                    return info;

                return new List<CoreCommon.Tab>();
            }
        }

        // What is the text of the current token?
        public string ParagraphText
        {
            get
            {
                string info ;

                // Returns an empty string on a miss, unlike GetMapText, which throws.
                if (_xmlParserData.MapText.TryGetValue(_indexParagraph, out info))
                    return info;

                return string.Empty;
            }
        }

        public Dictionary<int, CoreCommon.Symbol> ParagraphMapSymbols
        {
            get
            {
                Dictionary<int, CoreCommon.Symbol> info;

                // A miss returns a new dictionary that is not attached to MapSymbols.
                if (_xmlParserData.MapSymbols.TryGetValue(_indexParagraph, out info))
                    return info;

                return new Dictionary<int, CoreCommon.Symbol>();
            }
        }

        public CoreCommon.NumberingElement ParagraphNumbering
        {
            get
            {
                CoreCommon.NumberingElement info;

                // Returns the stored element even when the paragraph's first character is a
                // tracked deletion, unlike ParagraphNumberingElement.
                if (_xmlParserData.MapNumbering.TryGetValue(_indexParagraph, out info))
                    return info;

                return null;
            }
        }

        public HashSet<int> ParagraphMapNewWords
        {
            get
            {
                HashSet<int> info;

                // A miss returns a new empty set that is not attached to MapNewWords.
                if (_xmlParserData.MapNewWords.TryGetValue(_indexParagraph, out info))
                    return info;

                return new HashSet<int>();
            }
        }

        // Is this token part of a list and at what level?
        public int ListLevel
        {
            get
            {
                // -1 means not numbered, which covers both a missing key and a stored null.
                if (_xmlParserData.MapNumbering.ContainsKey(_indexParagraph) && _xmlParserData.MapNumbering[_indexParagraph] != null)
                    return _xmlParserData.MapNumbering[_indexParagraph].Ilvl;

                return -1;
            }
        }

        // What is the tag for this list?
        public string ListInstance
        {
            get
            {
                // A stored null and a missing key both give an empty string.
                if (_xmlParserData.MapNumbering.ContainsKey(_indexParagraph) && _xmlParserData.MapNumbering[_indexParagraph] != null)
                    return _xmlParserData.MapNumbering[_indexParagraph].NumId;
                return string.Empty;
            }
        }

        public List<string> ListPattern
        {
            get
            {
                CoreCommon.NumberingElement info;

                // The pattern list is returned as stored, not copied by this getter.
                if (_xmlParserData.MapNumbering.TryGetValue(_indexParagraph, out info) && info != null)
                    return info.PatternArrayRawNoPunctuation;

                return new List<string>();
            }
        }

        public CoreCommon.NumberingElement ParagraphNumberingElement
        {
            get
            {
                CoreCommon.NumberingElement info;

                // Hides numbering when the paragraph's character 0 is tracked as Delete, whatever
                // the cursor's character index; a stored null passes through as null.
                if (!_xmlParserData.MapNumbering.TryGetValue(_indexParagraph, out info) || 
                    TrackChangesFirstCharacterInParagraph == CoreCommon.ETrackChanges.Delete)
                    return null;

                return info;
            }
        }

        public Dictionary<int, CoreCommon.NumberingElement>  ListnumData
        {
            get
            {
                Dictionary<int, CoreCommon.NumberingElement> info;

                // Returns null rather than an empty dictionary when the paragraph has no list
                // numbers.
                if (!_xmlParserData.MapListNums.TryGetValue(_indexParagraph, out info))
                    return null;

                return info;
            }
        }

        public CoreCommon.NumberingElement ListNum
        {
            get
            {
                Dictionary<int, CoreCommon.NumberingElement> info;

                // Two-level lookup, first the paragraph and then the cursor's character; a miss at
                // either level gives null.
                if (!_xmlParserData.MapListNums.TryGetValue(_indexParagraph, out info))
                    return null;

                CoreCommon.NumberingElement info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return null;

                return info1;
            }
        }


        public Dictionary<int, CoreCommon.NumberingElement> ReferenceData
        {
            get
            {
                Dictionary<int, CoreCommon.NumberingElement> info;

                if (!_xmlParserData.MapReferences.TryGetValue(_indexParagraph, out info))
                    return null;

                return info;
            }
        }

        public CoreCommon.NumberingElement Reference
        {
            get
            {
                Dictionary<int, CoreCommon.NumberingElement> info;

                // Same two-level lookup as ListNum, against the reference map.
                if (!_xmlParserData.MapReferences.TryGetValue(_indexParagraph, out info))
                    return null;

                CoreCommon.NumberingElement info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return null;

                return info1;
            }
        }

        /// <summary>
        /// The null-conditional checks tolerate a null data object or table cell map here, while
        /// the map lookups below would throw instead.
        /// </summary>
        public CoreCommon.TableCell ParagraphTableCell => _xmlParserData?.MapTableCells?.ContainsKey(_indexParagraph) != true
            ? null
            : _xmlParserData.MapTableCells[_indexParagraph];

        public CoreCommon.EStoryType ParagraphStoryType
        {
            get
            {
                // Falls back to Unknown when the paragraph has no story type entry.
                if (_xmlParserData.MapStoryType.Count > 0 && _xmlParserData.MapStoryType.ContainsKey(_indexParagraph))
                    return _xmlParserData.MapStoryType[_indexParagraph];

                return CoreCommon.EStoryType.Unknown;
            }
        }

        public int ParagraphsSection
        {
            get
            {
                // Section 0 is also the fallback, so a miss cannot be told apart from a paragraph
                // that is actually in section 0.
                if (_xmlParserData.MapParagraphsSections.Count > 0 && _xmlParserData.MapParagraphsSections.ContainsKey(_indexParagraph))
                    return _xmlParserData.MapParagraphsSections[_indexParagraph];

                return 0;
            }
        }

        public int ParagraphStoryLineNumber  
        {
            get
            {
                int index;
                // Converts the absolute key to a line number within its story. It finds the
                // paragraph's section, then that section's correction for the paragraph's story
                // type, and subtracts it. Example: paragraph 120 in section 3, whose dictionary
                // maps that story type to 100, returns 20. Any missing step, including a null
                // dictionary, returns the absolute key unchanged.
                if (!_xmlParserData.MapParagraphsSections.TryGetValue(_indexParagraph, out index))
                    return _indexParagraph;

                Dictionary<CoreCommon.EStoryType, int> storyDictionary;
                if (!_xmlParserData.MapSectionStoryParagraphIndexCorrection
                    .TryGetValue(index, out storyDictionary))
                    return _indexParagraph;

                if (storyDictionary != null)
                {
                    int i;
                    if (storyDictionary.TryGetValue(ParagraphStoryType, out i))
                        return _indexParagraph - i;
                }

                return _indexParagraph;
            }
        }


        public CoreCommon.Anchor ParagraphCharacterAnchor
        {
            get
            {
                Dictionary<int, CoreCommon.Anchor> info;

                    // Null when the paragraph has no anchors, or none at the cursor's character.
                    if (!_xmlParserData.MapParagraphStoryTypeElementIndexes.TryGetValue(_indexParagraph, out info))
                        return null;

                CoreCommon.Anchor info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return null;

                return info1;
            }
        }

        public CoreCommon.EJustfication ParagraphJustification
        {
            get
            {
                // Unknown when the paragraph has no justification entry.
                if (_xmlParserData.MapParagraphJustification.Count > 0 && _xmlParserData.MapParagraphJustification.ContainsKey(_indexParagraph))
                    return _xmlParserData.MapParagraphJustification[_indexParagraph];

                return CoreCommon.EJustfication.Unknown;
            }
        }

        public CoreCommon.Indent ParagraphIndent
        {
            get
            {
                // Creates a new zero indent on a miss and for a stored null, so callers always get
                // a non-null value that is detached from the map.
                if (_xmlParserData.MapParagraphIndent.Count > 0 && _xmlParserData.MapParagraphIndent.ContainsKey(_indexParagraph))
                    return _xmlParserData.MapParagraphIndent[_indexParagraph] ?? new CoreCommon.Indent(0,0,0,0);

                return new CoreCommon.Indent(0, 0, 0, 0);
            }
        }

        public bool NewWord
        {
            get
            {
                HashSet<int> info;

                // True only when the cursor's character index is in the paragraph's new-word set.
                return _xmlParserData.MapNewWords.TryGetValue(_indexParagraph, out info) && info.Contains(_indexCharacterParagraph);
            }
        }

        public HashSet<CoreCommon.FieldInfo> FieldCodeInfo
        {
            get
            {
                Dictionary<int, HashSet<CoreCommon.FieldInfo>> info;

                // A miss at either level returns the shared _noFieldCodes set rather than null.
                if (!_xmlParserData.MapFieldCodeText.TryGetValue(_indexParagraph, out info))
                    return _noFieldCodes;

                HashSet<CoreCommon.FieldInfo> info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return _noFieldCodes;

                return info1;
            }
        }

        public HashSet<CoreCommon.EFieldCode> FieldCode
        {
            get 
            {
                // Builds a new set on every read; identical field codes from several entries
                // collapse into one element.
                HashSet<CoreCommon.EFieldCode> result = new HashSet<CoreCommon.EFieldCode>();
                // if empty - return an empty set
                foreach (var field in FieldCodeInfo)
                    result.Add(field.FieldCode);
                return result;
            }
        }

        // If this is a symbol character, what is the associated data?
        public CoreCommon.Symbol Symbol
        {
            get
            {
                Dictionary<int, CoreCommon.Symbol> info;

                if (!_xmlParserData.MapSymbols.TryGetValue(_indexParagraph, out info))
                    return null;

                CoreCommon.Symbol info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return null;

                return info1;
            }
            set
            {
                Dictionary<int, CoreCommon.Symbol> info;
                CoreCommon.Symbol info1;

                // The lock is on MapSymbols itself, so it only orders writers that lock that same
                // object; the getter reads without it.
                lock (_xmlParserData.MapSymbols) // lock for possible parallel write
                {
                    if (!_xmlParserData.MapSymbols.TryGetValue(_indexParagraph, out info))
                    {
                        info = new Dictionary<int, CoreCommon.Symbol>();
                        _xmlParserData.MapSymbols[_indexParagraph] = info;
                    }

                    // First write wins: an existing symbol at this position is kept, and the new
                    // value is dropped without notice.
                    if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                        info[_indexCharacterParagraph] = value;
                }
            }
        }

        // What font is in use at this character?
        public string Font
        {
            get
            {
                Dictionary<int, string> info;

                if (!_xmlParserData.MapFont.TryGetValue(_indexParagraph, out info))
                    return string.Empty;

                string info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return string.Empty;

                return info1;
            }
        }

        public string LineStyle
        {
            get
            {
                List<string> info;

                if (!_xmlParserData.MapStylesByParagraph.TryGetValue(_indexParagraph, out info))
                    return string.Empty;

                // Only the first style listed for the paragraph is returned; a null or empty list
                // gives an empty string.
                if (info != null && info.Count > 0 )
                    return info[0];

                return string.Empty;
            }
        }

        public string LineOutlineLevel
        {
            get
            {
                string info;

                // Empty string when the paragraph has no outline entry.
                if (!_xmlParserData.MapOutlineByParagraph.TryGetValue(_indexParagraph, out info))
                    return string.Empty;
                
                return info;
            }
        }

        // What formatting flags are used at this character?
        public CoreCommon.EFontEffect FontEffect
        {
            get
            {
                Dictionary<int, CoreCommon.EFontEffect> info;

                // The flag-style properties that follow return None or Undefined when either the
                // paragraph or the character lookup misses.
                if (!_xmlParserData.MapFontEffect.TryGetValue(_indexParagraph, out info))
                    return CoreCommon.EFontEffect.None;

                CoreCommon.EFontEffect info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return CoreCommon.EFontEffect.None;

                return info1;
            }
        }

        // What style flags are used at this character?
        public CoreCommon.EFontStyle FontStyle
        {
            get
            {
                Dictionary<int, CoreCommon.EFontStyle> info;

                if (!_xmlParserData.MapFontStyle.TryGetValue(_indexParagraph, out info))
                    return CoreCommon.EFontStyle.None;

                CoreCommon.EFontStyle info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return CoreCommon.EFontStyle.None;

                return info1;
            }
        }

        // What underline flags are used at this character?
        public CoreCommon.EFontUnderlineStyle FontUnderlineStyle
        {
            get
            {
                Dictionary<int, CoreCommon.EFontUnderlineStyle> info;

                if (!_xmlParserData.MapFontUnderlineStyle.TryGetValue(_indexParagraph, out info))
                    return CoreCommon.EFontUnderlineStyle.Undefined;

                CoreCommon.EFontUnderlineStyle info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return CoreCommon.EFontUnderlineStyle.Undefined;

                return info1;
            }
        }


        public CoreCommon.ETrackChanges TrackChanges
        {
            get
            {
                Dictionary<int, CoreCommon.ETrackChanges> info;

                // None when the cursor's character has no tracked change recorded.
                if (!_xmlParserData.MapTrackChanges.TryGetValue(_indexParagraph, out info))
                    return CoreCommon.ETrackChanges.None;

                CoreCommon.ETrackChanges info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return CoreCommon.ETrackChanges.None;

                return info1;
            }
        }

        public Dictionary<string, CoreCommon.Bookmark> Bookmarks              {
            get
            {
                Dictionary<int, Dictionary<string, CoreCommon.Bookmark>> info;

                // Filters the bookmarks stored at the cursor's character in place. Each entry that
                // is not Decrypted, and whose Name and RawName are both absent from
                // MapBookmarkNamesInUse, is removed from the shared map for good, so later reads
                // from any chunk no longer see it.
                if (!_xmlParserData.MapBookmarks.TryGetValue(_indexParagraph, out info))
                    return null;

                Dictionary<string, CoreCommon.Bookmark> info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return null;

                if (info1 == null || info1.Count == 0)
                    return null;

                lock (bookmarkLock)
                {
                    // Ids are collected first because removing from the dictionary while
                    // enumerating its Values would throw.
                    List<string> nonApplicable = new List<string>();
                    foreach (var bookmarkObject in info1.Values)
                    {
                        // A null RawName is checked as an empty string.
                        if (!bookmarkObject.Decrypted && !_xmlParserData.MapBookmarkNamesInUse.Contains(bookmarkObject.Name) &&
                            !_xmlParserData.MapBookmarkNamesInUse.Contains(bookmarkObject.RawName ?? string.Empty))
                            nonApplicable.Add(bookmarkObject.Id);
                    }

                    foreach (string key in nonApplicable)
                    {
                        // Removes by each bookmark's Id; an Id that is not a key of the dictionary
                        // removes nothing.
                        info1.Remove(key);
                    }

                    // Returns null rather than an empty dictionary when filtering removed every
                    // entry.
                    if (info1.Count == 0)
                        return null;
                }

                return info1;
            }
        }

        private CoreCommon.ETrackChanges TrackChangesFirstCharacterInParagraph
        {
            get
            {
                Dictionary<int, CoreCommon.ETrackChanges> info;

                if (!_xmlParserData.MapTrackChanges.TryGetValue(_indexParagraph, out info))
                    return CoreCommon.ETrackChanges.None;

                CoreCommon.ETrackChanges info1;

                // Always reads character 0, whatever the cursor's character index.
                if (!info.TryGetValue(0, out info1))
                    return CoreCommon.ETrackChanges.None;

                return info1;
            }
        }

        public string FontColor
        {
            get
            {
                Dictionary<int, string> info;

                // Empty string when no color is recorded at the cursor's character; the highlight
                // property below follows the same rule.
                if (!_xmlParserData.MapColor.TryGetValue(_indexParagraph, out info))
                    return string.Empty;

                string info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return string.Empty;

                return info1;
            }
        }

        public string FontHiglight
        {
            get
            {
                Dictionary<int, string> info;

                if (!_xmlParserData.MapHighlight.TryGetValue(_indexParagraph, out info))
                    return string.Empty;

                string info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return string.Empty;

                return info1;
            }
        }

        public short FontSize
        {
            get
            {
                Dictionary<int, short> info;

                // -1 when either the paragraph or the character lookup misses.
                if (!_xmlParserData.MapFontSize.TryGetValue(_indexParagraph, out info))
                    return -1;

                short info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return -1;

                return info1;
            }
        }

        public bool Hyperlink
        {
            get
            {
                HashSet<int> info;

                if (!_xmlParserData.MapHyperlinks.TryGetValue(_indexParagraph, out info))
                    return false;

                // True only when the cursor's character index is in the paragraph's hyperlink set.
                return info.Contains(_indexCharacterParagraph);
            }
        }

        public short FontSizeComplexScript
        {
            get
            {
                Dictionary<int, short> info;

                // Same -1 fallback as FontSize, read from the complex-script size map.
                if (!_xmlParserData.MapFontSizeComplexScript.TryGetValue(_indexParagraph, out info))
                    return -1;

                short info1;

                if (!info.TryGetValue(_indexCharacterParagraph, out info1))
                    return -1;

                return info1;
            }
        }

        public int DocumentId  => _xmlParserData.DocumentId;

        public void AddGuiEmptyTableCellToken(int tokenId, ISequentialTokenPlus tableCellToken)
        {
            // Writes into the shared data by token id; a later call with the same id replaces the
            // earlier token.
            _xmlParserData.GuiEmptyTableCellsTokens[tokenId] = tableCellToken;
        }


    }
}
