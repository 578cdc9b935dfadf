/*
 * Extends a sequential token with where it sits in a document and how it looks there. Position
 * covers section, story and line, paragraph character offsets, table cell, anchor and numbering
 * context. Appearance covers tabs, indent, justification, field codes and font attributes.
 * Bookmarks, group membership and version data are carried as well.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    public interface ISequentialTokenPlus :
        ISequentialToken
    {
        int SectionIndex { get; set; }
        EStoryType StoryType { get; set; }
        int StoryLineNumber { get; set; }
        int StoryLineNumberEnd { get; set; }
        Anchor Anchor { get; set; }
        TableCell TableCell { get; set; }
        NumberingElement NumberingElement { get; set; }
        NumberingElement ListNumElement { get; set; }
        NumberingElement ReferenceElement { get; set; }
        ETrackChanges TrackChanges { get; set; }
        /// <summary>
        /// The start and end offsets come as a pair, as do the story line numbers above.
        /// </summary>
        int ParagraphCharacterOffset { get; set; }
        int ParagraphCharacterOffsetEnd { get; set; }
        List<Tab> Tabs { get; set; }
        /// <summary>
        /// This is the only get-only member here; every other property is settable.
        /// </summary>
        string SymbolUnicodeValue { get; }
        Symbol Symbol { get; set; }
        Indent Indent { get; set; }
        EJustfication Justification { get; set; }
        HashSet<EFieldCode> FieldCodes { get; set; }
        EFontEffect FontEffect { get; set; }
        EFontStyle FontStyle { get; set; }
        EFontUnderlineStyle FontUnderlineStyle { get; set; }
        int FontSize { get; set; }
        string FontColor { get; set; }
        string FontHighlight { get; set; }
        int LineSentenceIndex { get; set; }

        int MultiTokenOverlapLength { get; set; }

        Dictionary<string, HashSet<int>> GroupIds { get; set; }

        Dictionary<int, GroupSequence> GroupPosition { get; set; }

        Dictionary<string, Bookmark> Bookmarks { get; set; }
        /// <summary>
        /// These four counts match same-named properties on ITokenComparerPlus, as do FontStyle and
        /// FontUnderlineStyle.
        /// </summary>
        int WhiteSpaceBeforeCount { get; set; }
        int WhiteSpaceAfterCount { get; set; }
        int TabBeforeCount { get; set; }
        int TabAfterCount { get; set; }
        bool IsHyperlink { get; set; }
        Dictionary<string, Bookmark> BookmarksFromPreviousParagraphMark { get; set; }

        bool WithMultipleVersion { get; set; }

        List<string> TextMatchedVersions { get; set; }
    }
}
