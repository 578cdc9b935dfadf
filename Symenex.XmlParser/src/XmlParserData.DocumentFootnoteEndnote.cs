/*
 * Reads one WordprocessingML part, such as the main body or a footnotes or endnotes part, with a
 * forward-only XmlReader and turns it into numbered paragraphs of plain text in returnValue.
 * Alongside the text it fills the maps on mapData, keyed by paragraph index and character offset,
 * with fonts, colours, effects, track changes, symbols, field-code ranges, bookmarks, numbering,
 * tables and note anchors. A single switch on the element name handles each node. Property
 * containers and some fields are consumed by nested read loops that stop when a depth counter
 * returns to zero. State built while reading a paragraph is committed at the bottom of the main
 * loop when boolShowParagraphMarker is set. The reader must already be positioned on an element
 * when the method is called.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Symenex.XmlParser.Properties;

namespace Symenex.XmlParser
{
    public partial class XmlParserData : IDisposable
    {
        /// <summary>
        /// Works on shared state: returnValue, mapData, mapAnchors and
        /// mapStoryParagraphIndexCorrection are filled in place, and tableIdCounter is passed by
        /// ref so table ids keep rising across calls. The story type stored for each paragraph is
        /// forcedStoryType when boolForceStoryType is true, otherwise storyTypeCurrent.
        /// numberingData supplies every style, font, indent and numbering lookup.
        /// boolShowFieldCodes and boolShowHiddenText decide whether field instructions and hidden
        /// text end up in the paragraph text.
        /// </summary>
        private static void Process_Document_Footnote_Endnote(XmlParserData mapData, XmlReader xmlReader, Dictionary<int, string> returnValue, EStoryType storyTypeCurrent, bool boolShowFieldCodes, bool boolShowHiddenText, Dictionary<EStoryType, int> mapStoryParagraphIndexCorrection, Dictionary<EStoryType, Dictionary<string, Dictionary<int, HashSet<int>>>> mapAnchors, bool boolForceStoryType, EStoryType forcedStoryType, HashSet<string> hashsetNumberingKeywords, NumberingFactory numberingData, Dictionary<string, string> mapHeaderFooterDocument, Dictionary<string, Tuple<int, EStoryType>> mapSectionDocument, ref int tableIdCounter)
        {
            // HIDDEN TEXT
            bool boolVanishText = false;

            // LEGACY HIDDEN TEXT
            bool boolVanish = false;
            
            // SPECVANISH
            bool boolVanishSpecial = false;

            // Set when the paragraph mark's own run properties (the w:rPr inside w:pPr) are
            // hidden, either by w:vanish or by a hidden character style; it is cleared whenever a
            // paragraph end is handled.
            bool boolVanishParagraph = false;

            // True between the start and end tags of w:binData; while it is set, text nodes, soft
            // hyphens and non-breaking hyphens add nothing to the paragraph.
            bool boolBinData = false;

            // True between the start and end tags of w:fldData; while it is set, text, tabs,
            // symbols, breaks, hyphens and table structure are ignored, and a paragraph end does
            // not commit the paragraph.
            bool boolBlockingText = false;
            
            // NUMBERING
            bool boolNumberingFromPNumPr = false;
            // Numbering for the current paragraph, built either from w:numPr or from the numbering
            // linked to the paragraph style; it is cleared after each committed paragraph and
            // dropped for a hidden paragraph when hidden text is not shown.
            NumberingElement numberingElementParagraph = null;
            // LISTNUM field numberings of the current paragraph, keyed by each element's
            // ElementStart; it is created on first use and handed to mapData.MapListNums when the
            // paragraph is committed.
            Dictionary<int, NumberingElement> mapParagraphNumberings = null;
            // Maps each character offset of REF field result text to its reference
            // NumberingElement; it is handed to mapData.MapReferences when the paragraph is
            // committed.
            Dictionary<int, NumberingElement> mapParagraphReferenceDefinition = null;
            
            // PARAGRAPH NUMBERING OVERWRITE
            // PARAGRAPH NUMBERING RESTART
            Dictionary<string, Dictionary<string, int>> mapParagraphCounter = new Dictionary<string, Dictionary<string, int>>();

            // AUTO NUMBERING
            string numIdParagraph = string.Empty, ilvlParagraph = string.Empty;
            // Paragraph index at which list numbering was last set from w:numPr or a paragraph
            // style; ProcessListnum receives it together with numIdParagraph and ilvlParagraph.
            int counterParagraph = -1;
            // Set by the w:p handling (or by a cell end) to ask the block at the bottom of the
            // main loop to close the paragraph: append the paragraph end, record paragraph-level
            // data and store the text.
            bool boolShowParagraphMarker = false;
            // Remembers that a hidden paragraph inside a table cell was not committed, so that the
            // end of the cell (w:tc) sets boolShowParagraphMarker and the pending text is still
            // flushed.
            bool boolTableHandled = false;

            // Collects every paragraph index committed from here on. A new list is created at the
            // start and end of each footnote and endnote and passed to the Anchor for that note,
            // so later paragraphs are added to whichever list is current.
            List<int> lstParagraphIndexsInCell = new List<int>();

            // Paragraph keys continue after entries already in returnValue; with 12 stored
            // paragraphs the first paragraph read here gets key 12.
            int lastParagraph = returnValue.Count;

            // Signal used to leave a nested read loop, or the main loop when it is still set after
            // the switch; it is reset at the start of every main-loop iteration.
            bool boolReadPending;
            
            // SYMBOL
            string symbolFont = string.Empty;
            // Together with symbolFont, taken from a w:sym inside run properties; the next text
            // node that is exactly one character long is recorded as that symbol, and both values
            // are cleared after every text node that reaches the formatting code.
            string symbolCharacter = string.Empty;
            
            // TABLE
            Stack<TableCell> stackTableRowCell = new Stack<TableCell>();
            // Rises by one at each w:tbl start and falls by one at each w:tbl end.
            int tableNestLevel = 0;
            // Set by w:tblHeader inside w:trPr; copied into every TableCell created afterwards and
            // cleared once the row-end paragraph is stored.
            bool boolTableHeader = false;
            // Set when w:tblpPr anchors the table to text outside a property change; while set, a
            // deletion mark on a paragraph end is not written to MapTrackChanges. It is cleared at
            // the table end.
            bool boolHandlingTable = false;
            // True inside w:tblPrChange, so a w:tblpPr found among the earlier, changed properties
            // does not set boolHandlingTable.
            bool boolAddingPropertyChange = false;

            // FONT ATTRIBUTES
            FontIq styleFontAttributes = null;
            // These style values are reset from the paragraph style at each paragraph start and
            // run end, overwritten by run properties, and copied to every character a text node
            // adds.
            string styleFontColor = string.Empty;
            string styleFontThemeColor = string.Empty;
            string styleFontHightlight = string.Empty;
            // Indent written to MapParagraphIndent when the paragraph is committed, then set to
            // null; w:ind, numbering levels and the paragraph style can each replace it.
            Indent styleIndent = null;
            // Holds the indent from the last w:ind so note and comment references can put it back
            // into styleIndent; it is cleared whenever a paragraph marker is processed.
            Indent paragraphIndent = null;
            // Justification stored for each committed paragraph; w:jc values that cannot be parsed
            // become EJustfication.Unknown.
            EJustfication styleParagraphJustification = EJustfication.Left;
            // Font sizes stored per character in MapFontSize and MapFontSizeComplexScript; a
            // character style with no size of its own (zero or less) falls back to the paragraph
            // style's size with defaults.
            short styleFontSize = 0, styleFontSizeComplexScript = 0;

            // LEVEL RESTART AND OVERWRITE
            Dictionary<string, Dictionary<string, string>> allLvlRestart = null;
            // Level restart and override tables are loaded from numberingData on first need, then
            // reused for the rest of the call by every numbering and LISTNUM step.
            Dictionary<string, Dictionary<string, string>> allLvlOverwrite = null;

            // BOOKMARKS

            Dictionary<string, Bookmark> mapBookmarkProperties = new Dictionary<string, Bookmark>();

            // Text of the paragraph being built. Its current Length is the character offset used
            // as the key in every per-character map, so formatting must be recorded before the
            // text is appended.
            StringBuilder stringBuilderCurrent = new StringBuilder();

            // Passed by ref to Process_sectPr each time a section properties element is processed.
            int pageNumber = 0;

            // Section data gathered by Process_sectPr; after each call UpdateMapDocumentSection
            // copies it into mapSectionDocument.
            Dictionary<int, Dictionary<EStoryType, string>> mapSections = new Dictionary<int, Dictionary<EStoryType, string>>();

            // TRACK CHANGES
            ETrackChanges trackChangesStyle = ETrackChanges.None;

            // Shared by every ProcessBookmarkStart call in this method, including those made
            // inside the field-code read-ahead loops.
            BookmarksHelper bookmarksHelper = new BookmarksHelper();

            // FIELD CODES
            int referenceOtherId = 0;

            // Running id given to each w:fldSimple field; at the w:fldSimple end tag the open
            // field is closed only if its Id equals this counter minus one.
            int numberingElementReferenceDefinition = 0;

            // Set by note reference elements or by the FootnoteReference and EndnoteReference
            // character styles and cleared at each run end; while set, run text is anchored to the
            // note, and the Characters.Footnote mark before it is dropped.
            bool boolFootnoteReference = false, boolEndnoteReference = false;

            // Paragraph key and character offset of the Characters.Footnote mark written at the
            // start of a footnote; they are passed to AddAnchor for that note.
            int footnoteCommentKeyToUpdate = 0, footnoteCommentIndexToUpdate = 0;

            int endnoteCommentKeyToUpdate = 0, endnoteCommentIndexToUpdate = 0;

            // Null until a w:footnote or w:endnote element starts in this call. Once set,
            // reference text is attached to that Anchor with AddAnchor instead of being mapped by
            // id with MapFootnoteEndnoteId.
            Anchor footnoteCommentAnchor = null, endnoteCommentAnchor = null;

            // True between the start and end tags of w:hyperlink; GetHyperlinkState combines it
            // with localContent and the theme colour to decide whether characters go into
            // MapHyperlinks.
            bool hyperlinkStarted = false;

            // True between a non-empty w:p start tag and its end; ProcessBookmarkEnd receives it.
            bool boolParagraphStarted = false;

            // Any other reader position makes the method return without reading, leaving all
            // output unchanged.
            if (xmlReader.NodeType != XmlNodeType.Element)
            {
                return;
            }

            // Depth of the w:body start tag, so that only the matching w:body end tag flushes the
            // remaining text and stops reading.
            int documentBodyDepth = 0;

            // Keeps a stack of font attributes: paragraph, paragraph properties, run and table
            // starts push a level, and the matching end tags call EndObject to pop it.
            FontAttributesFollower fontAttributesFollower = new FontAttributesFollower(numberingData);

            // Follows nested insert, delete and comment annotations; IsSkipProcessByTrackChanges
            // consults it before each node is handled.
            TrackChangesFollower trackChangesFollower = new TrackChangesFollower();

            // Follows nested content control property elements;
            // IsSkipProcessByContentControlProperties consults it before each node is handled.
            ContentControlPartsFollower contentControlPartsFollower = new ContentControlPartsFollower();

            // Holds the state of open field codes (instruction text, separator passed, lock,
            // numbering element); text handling depends on it throughout.
            FieldCodesFollower fieldCodesFollower = new FieldCodesFollower();

            // Ids of the most recent footnote or endnote, taken from w:id on the note element or
            // on a reference to it.
            string footnoteCommentId = string.Empty, endnoteCommentId = string.Empty;

            // The w:pStyle value of the current paragraph; it is cleared at each paragraph start
            // and used to restore style formatting at each run end.
            string paragraphStyleName = string.Empty;

            // The last w:rStyle value seen; it is cleared at each run start and passed to
            // GetHyperlinkState.
            string localContent = string.Empty;

            // Effect of the previous character group (subscript, superscript or none); a change
            // adds a word-boundary offset to MapNewWords.
            EFontEffect lastFontEffect = EFontEffect.None;

            #region Read Loop
            // Each iteration handles one node. Nested loops inside a case may read many nodes, so
            // the node seen after the switch is not always the one the case started with.
            while (xmlReader.Read())
            {
                #region Whitespace
                // Indentation between elements adds nothing to the text.
                if (xmlReader.NodeType == XmlNodeType.Whitespace)
                {
                    continue;
                }
                #endregion

                #region Necessary Flags Evaluation
                // Cleared here so a flag left by an earlier case cannot end this iteration.
                boolReadPending = false;

                // Nodes suppressed by the track-changes follower skip the switch and the
                // paragraph-marker block.
                if (IsSkipProcessByTrackChanges(xmlReader.Name, trackChangesFollower))
                {
                    continue;
                }

                // Nodes inside content control property elements are skipped in the same way.
                if (IsSkipProcessByContentControlProperties(xmlReader.Name, contentControlPartsFollower))
                {
                    continue;
                }
                #endregion

                // Start tags, empty elements and end tags share one case per name, so each case
                // checks NodeType itself.
                switch (xmlReader.Name)
                {
                    #region w:document
                    // A document root with xml:space="preserve" stops processing with an exception
                    // carrying the resource message.
                    case "w:document":
                    {
                        // Check if document has ambiguous xml:space = "preserve".
                        if (xmlReader.XmlSpace == XmlSpace.Preserve)
                        {
                            throw new Exception(
                                Resources.AMBIGUOUS_WHITE_SPACE);
                        }

                        break;
                    }
                    #endregion

                    #region w:body
                    // Handles the body start (records its depth) and the matching body end
                    // (flushes the last text and ends the read).
                    case "w:body":

                    {
                            #region if EndElement and Depth at the Moment of the w:body
                            // Controls where the body ends in order to count the paragraphs only in the body.
                            if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Depth == documentBodyDepth)
                        {
                            // Text left without a paragraph end is stored as one last paragraph;
                            // an empty builder adds nothing.
                            if (stringBuilderCurrent.Length > 0)
                            {
                                // A trailing section break character is removed so the flushed
                                // paragraph ends with Characters.ParagraphEnd instead.
                                if (stringBuilderCurrent.ToString()[stringBuilderCurrent.Length - 1] ==
                                    Characters.SectionBrake)
                                {
                                    // Replace is limited to the last position (start Length - 1,
                                    // count 1), so section breaks earlier in the text stay.
                                    stringBuilderCurrent.Replace(
                                        Characters.SectionBrake.ToString(CultureInfo.InvariantCulture),
                                        string.Empty, stringBuilderCurrent.Length - 1, 1);
                                }

                                stringBuilderCurrent.Append(Characters.ParagraphEnd);

                                // The same story type rule is used wherever a paragraph is stored.
                                EStoryType eStoryTypeCurrent =
                                    boolForceStoryType == true ? forcedStoryType : storyTypeCurrent;

                                // Dictionary.Add throws if this paragraph index already has a
                                // story type.
                                mapData.MapStoryType.Add(lastParagraph, eStoryTypeCurrent);

                                // Records the first paragraph index seen for each story type;
                                // later paragraphs of the same story do not change it.
                                if (!mapStoryParagraphIndexCorrection.ContainsKey(eStoryTypeCurrent))
                                {
                                    mapStoryParagraphIndexCorrection[eStoryTypeCurrent] = lastParagraph;
                                }

                                // The flushed paragraph joins the current note's paragraph list.
                                lstParagraphIndexsInCell.Add(lastParagraph);

                                // Add throws if returnValue already has this key.
                                returnValue.Add(lastParagraph, stringBuilderCurrent.ToString());

                                stringBuilderCurrent.Clear();

                                lastParagraph++;
                            }

                            // Left set after the switch, so the main loop stops after the body
                            // end.
                            boolReadPending = true;
                        }
                            #endregion

                            #region if element, update the body depth variable
                            if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // The depth of the body start is stored so that only its own end tag
                            // is treated as the body end.
                            documentBodyDepth = xmlReader.Depth;
                        }
                            #endregion

                            break;

                    }
                    #endregion

                    #region w:footnoteRef
                    // Adds a Characters.Footnote mark for a note's own reference mark; only start
                    // tags reach the check below.
                    case "w:footnoteRef":
                    {
                        if (xmlReader.NodeType != XmlNodeType.Element)
                        {
                            break;
                        }

                        // Applies only when storyTypeCurrent is Main and forcedStoryType is
                        // Footnote or Endnote; boolForceStoryType is not checked here.
                        if ((storyTypeCurrent != EStoryType.Main) ||
                            !((forcedStoryType == EStoryType.Footnote) ||
                              (forcedStoryType == EStoryType.Endnote)))
                        {
                            break;
                        }

                        if (stringBuilderCurrent == null)
                        {
                            stringBuilderCurrent = new StringBuilder();
                        }

                        // Marks the position of the note number in the note text.
                        stringBuilderCurrent.Append(Characters.Footnote);

                        break;
                    }
                    #endregion

                    #region w:footnote
                    // The start tag opens a new note paragraph and anchors it; the end tag spreads
                    // the anchor over the note's characters.
                    case "w:footnote":
                    {
                        // End tag: AssignAnchorToCharacter applies footnoteCommentAnchor to the
                        // note's characters, and a new list stops later paragraphs joining this
                        // note.
                        if (xmlReader.NodeType != XmlNodeType.Element)
                        {
                            // Put the anchor on the characters of the footnote.
                            AssignAnchorToCharacter(footnoteCommentAnchor, mapData.MapParagraphStoryTypeElementIndexes, mapAnchors);

                            lstParagraphIndexsInCell = new List<int>();

                            break;
                        }

                        // Each note starts with an empty builder, so text left over from before
                        // the note is not kept.
                        stringBuilderCurrent = new StringBuilder();

                        string footnoteType = xmlReader.GetAttribute("w:type");

                        // Any w:type other than "normal", such as a separator, is skipped by
                        // reading ahead to the next node named w:footnote; a missing type counts
                        // as normal.
                        if (!string.IsNullOrEmpty(footnoteType) && footnoteType != "normal")
                        {
                            // Separators and continuation notices are skipped.
                            while (xmlReader.Read())
                            {
                                if (xmlReader.Name == "w:footnote")
                                {
                                    break;
                                }
                            }

                            break;
                        }

                        // The mark at the start of the note text gives the anchor a character
                        // position.
                        stringBuilderCurrent.Append(Characters.Footnote);

                        // The key is taken before lastParagraph is moved past used keys, and the
                        // offset is 0 because the builder holds only the mark.
                        footnoteCommentKeyToUpdate = lastParagraph;

                        footnoteCommentIndexToUpdate = stringBuilderCurrent.Length - 1;

                        // Moves lastParagraph to the first key not yet in returnValue, so the
                        // note's paragraphs do not overwrite ones stored earlier.
                        while (returnValue.ContainsKey(lastParagraph))
                        {
                            lastParagraph++;
                        }

                        // Fresh list for this note; the paragraphs committed inside it collect
                        // here.
                        lstParagraphIndexsInCell = new List<int>();

                        footnoteCommentId = xmlReader.GetAttribute("w:id");

                        // Lets the first text of the note be anchored like reference text until
                        // the run ends.
                        boolFootnoteReference = true;

                        // Put the anchor in the first paragraph of the footnote.
                        footnoteCommentAnchor = new Anchor(footnoteCommentId, EStoryType.Footnote,
                            lstParagraphIndexsInCell);

                        // The Anchor, holding the note id, story type and this note's paragraph
                        // list, is attached at the Characters.Footnote mark.
                        AddAnchor(mapData.MapParagraphStoryTypeElementIndexes, footnoteCommentKeyToUpdate,
                            footnoteCommentIndexToUpdate,
                            footnoteCommentAnchor);

                        break;
                    }
                    #endregion

                    #region w:endnote
                    // Same steps as w:footnote, applied to endnotes with their own key, offset, id
                    // and anchor.
                    case "w:endnote":
                    {
                        // End tag: applies endnoteCommentAnchor to the endnote's characters and
                        // starts a fresh paragraph list.
                        if (xmlReader.NodeType != XmlNodeType.Element)
                        {
                            // Put the anchor on the characters of the endnote.
                            AssignAnchorToCharacter(endnoteCommentAnchor, mapData.MapParagraphStoryTypeElementIndexes, mapAnchors);

                            lstParagraphIndexsInCell = new List<int>();

                            break;
                        }

                        stringBuilderCurrent = new StringBuilder();

                        string endnoteType = xmlReader.GetAttribute("w:type");

                        // Endnotes whose w:type is not "normal" are skipped by reading to the next
                        // node named w:endnote.
                        if (!string.IsNullOrEmpty(endnoteType) && endnoteType != "normal")
                        {
                            // Separators and continuation notices are skipped.
                            while (xmlReader.Read())
                            {
                                if (xmlReader.Name == "w:endnote")
                                {
                                    break;
                                }
                            }

                            break;
                        }

                        // Endnotes use the same Characters.Footnote mark as footnotes.
                        stringBuilderCurrent.Append(Characters.Footnote);

                        endnoteCommentKeyToUpdate = lastParagraph;

                        endnoteCommentIndexToUpdate = stringBuilderCurrent.Length - 1;

                        // Moves to the first free key, as for footnotes.
                        while (returnValue.ContainsKey(lastParagraph))
                        {
                            lastParagraph++;
                        }

                        lstParagraphIndexsInCell = new List<int>();

                        endnoteCommentId = xmlReader.GetAttribute("w:id");

                        boolEndnoteReference = true;

                        // Put the anchor in the first paragraph of the endnote.
                        endnoteCommentAnchor = new Anchor(endnoteCommentId, EStoryType.Endnote,
                            lstParagraphIndexsInCell);

                        // Anchors the endnote at its mark, with EStoryType.Endnote.
                        AddAnchor(mapData.MapParagraphStoryTypeElementIndexes, endnoteCommentKeyToUpdate,
                            endnoteCommentIndexToUpdate,
                            endnoteCommentAnchor);

                        break;
                    }
                    #endregion

                    #region w:endnoteReference
                    // A reference to an endnote in the text being read; it adds a mark and maps
                    // the endnote id to its offset.
                    case "w:endnoteReference":
                    {
                        // Hidden reference with hidden text not shown: continue skips the rest of
                        // this iteration, paragraph-marker block included.
                        if (boolVanishText && boolShowHiddenText == false) // Means to continue the loop.
                        {
                            continue;
                        }

                        // Puts back the indent from the last w:ind, since a reference element may
                        // occur after styleIndent was used.
                        styleIndent = paragraphIndent;

                        // The mark is appended before the id is mapped, so Length - 1 is its
                        // offset.
                        stringBuilderCurrent.Append(Characters.Footnote); // Ensures a location for the anchor regardless of aggregated link.

                        endnoteCommentId = xmlReader.GetAttribute("w:id");

                        // Maps the endnote id to this paragraph and offset in mapAnchors, with
                        // EStoryType.Endnote.
                        MapFootnoteEndnoteId(mapAnchors, EStoryType.Endnote, endnoteCommentId, lastParagraph, stringBuilderCurrent.Length - 1);

                        // For an element node XmlReader.Value is empty, so the string passed is
                        // just Characters.FieldCodeEnd.
                        AddBookmarkInfo(xmlReader.Value + Characters.FieldCodeEnd, mapData.MapBookmarks,
                            mapBookmarkProperties, lastParagraph, stringBuilderCurrent);

                        // If the run also has text, the default case drops the mark and anchors
                        // the text instead.
                        boolEndnoteReference = true;

                        break;
                    }
                    #endregion

                    #region w:footnoteReference
                    // Footnote counterpart of w:endnoteReference, with the same hidden-text rule,
                    // mark and id mapping.
                    case "w:footnoteReference":
                    {
                        if (boolVanishText && boolShowHiddenText == false) // Means to continue the loop.
                        {
                            continue;
                        }

                        // Restores the indent from the last w:ind, as for endnote references.
                        styleIndent = paragraphIndent;

                        stringBuilderCurrent.Append(Characters.Footnote); // Ensures a location for the anchor regardless of aggregated link.

                        footnoteCommentId = xmlReader.GetAttribute("w:id");

                        // The id is mapped at the mark's offset, Length - 1.
                        MapFootnoteEndnoteId(mapAnchors, EStoryType.Footnote, footnoteCommentId, lastParagraph, stringBuilderCurrent.Length - 1);

                        AddBookmarkInfo(xmlReader.Value + Characters.FieldCodeEnd, mapData.MapBookmarks,
                            mapBookmarkProperties, lastParagraph, stringBuilderCurrent);

                        boolFootnoteReference = true;

                        break;
                    }
                    #endregion

                    #region w:commentReference
                    // A comment reference adds no text; it only restores the last w:ind indent.
                    case "w:commentReference":
                    {
                        styleIndent = paragraphIndent;
                        break;
                    }
                    #endregion
                    
                    #region w:ins, w:del, w:comment, w:moveFrom, w:moveTo
                    // These annotation elements push or pop a level in the track-changes follower;
                    // IsSkipProcessByTrackChanges reads that stack for later nodes.
                    case "w:ins":
                    case "w:del":
                    case "w:comment":
                    case "w:moveFrom":
                    case "w:moveTo":
                    {
                        // Each end tag pops one annotation level, matching a push made at the
                        // start tag.
                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            trackChangesFollower.EndObject();
                            break;
                        }

                        // Empty or non-element nodes push nothing, since no end tag will come to
                        // pop them.
                        if (xmlReader.NodeType != XmlNodeType.Element ||
                            xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        // True when a w:type attribute is present and the name is one of the four
                        // revision elements.
                        bool boolIsTrackChange =
                            !string.IsNullOrEmpty(xmlReader.GetAttribute("w:type")) &&
                            (string.Compare(xmlReader.Name, "w:del",
                                 StringComparison.OrdinalIgnoreCase) ==
                             0 ||
                             string.Compare(xmlReader.Name, "w:ins",
                                 StringComparison.OrdinalIgnoreCase) ==
                             0 ||
                             string.Compare(xmlReader.Name, "w:moveFrom",
                                 StringComparison.OrdinalIgnoreCase) ==
                             0 ||
                             string.Compare(xmlReader.Name, "w:moveTo",
                                 StringComparison.OrdinalIgnoreCase) ==
                             0);
                        
                        // Deletions and move sources are pushed as Delete annotations with false
                        // as the second argument.
                        if (string.Compare(xmlReader.Name, "w:del",
                                StringComparison.OrdinalIgnoreCase) ==
                            0 ||
                            string.Compare(xmlReader.Name, "w:moveFrom",
                                StringComparison.OrdinalIgnoreCase) ==
                            0)
                        {
                            trackChangesFollower.NewAnnotation(ETrackChanges.Delete, false);
                            break;
                        }

                        // Insertions and move targets are pushed as Insert annotations.
                        if (string.Compare(xmlReader.Name, "w:ins",
                                StringComparison.OrdinalIgnoreCase) ==
                            0 ||
                            string.Compare(xmlReader.Name, "w:moveTo",
                                StringComparison.OrdinalIgnoreCase) ==
                            0)
                        {
                            trackChangesFollower.NewAnnotation(ETrackChanges.Insert, false);
                            break;
                        }

                        // Comments are pushed as Comment annotations with true as the second
                        // argument.
                        if (string.Compare(xmlReader.Name, "w:comment",
                                StringComparison.OrdinalIgnoreCase) ==
                            0)
                        {
                            trackChangesFollower.NewAnnotation(ETrackChanges.Comment, true);
                            break;
                        }

                        trackChangesFollower.NewAnnotation(ETrackChanges.None, !boolIsTrackChange);

                        break;
                    }
                    #endregion

                    #region w:p ParagraphEnd, w:p (in particular w:pPr, and the attributes)
                    // The end tag or an empty w:p decides whether the paragraph is committed; a
                    // start tag resets the paragraph-level state.
                    case "w:p":
                    {
                        // HANDLING PARAGRAPH MARKERS (for empty or not paragraphs)

                        if (xmlReader.NodeType == XmlNodeType.EndElement ||
                            (xmlReader.NodeType == XmlNodeType.Element &&
                             xmlReader.IsEmptyElement))
                        {
                            // The paragraph is now closed for ProcessBookmarkEnd.
                            boolParagraphStarted = false;

                            // Only a real end tag pops, because an empty w:p never reached
                            // NewParagraph.
                            if (xmlReader.NodeType == XmlNodeType.EndElement)
                            {
                                fontAttributesFollower.EndObject();
                            }

                            // With a field still open, the paragraph is closed only if its result
                            // is shown while field codes are hidden, or if it is an Advance or
                            // MergeFormat field and hidden text is shown. Otherwise the text runs
                            // on into the next paragraph, and the vanish flags are left as they
                            // are.
                            if (fieldCodesFollower.HasFieldCodes)
                            {
                                if (boolShowFieldCodes == false && fieldCodesFollower.AfterSeparator == true)
                                {
                                    boolShowParagraphMarker = true;
                                }
                                else if (
                                    ((fieldCodesFollower.FieldCode == EFieldCode.Advance ||
                                      fieldCodesFollower.FieldCode == EFieldCode.MergeFormat) &&
                                     boolShowHiddenText) == true)
                                {
                                    boolShowParagraphMarker = true;
                                }

                                break;
                            }

                            // Paragraph ends inside w:fldData are not committed.
                            if (boolBlockingText)
                            {
                                break;
                            }

                            // A hidden paragraph: the choice depends on which vanish flags are set
                            // and on boolShowHiddenText.
                            if (boolVanish || boolVanishParagraph || boolVanishSpecial)
                            {
                                // A hidden paragraph whose hidden text is not shown loses any
                                // numbering recorded for it, along with its LISTNUM and REF maps.
                                if (boolVanish == true && boolShowHiddenText == false)
                                {
                                    if (numberingElementParagraph != null)
                                    {
                                        // Removing an entry that is not present is harmless; the
                                        // ContainsKey check only skips the call.
                                        if (mapData.MapNumbering.ContainsKey(lastParagraph))
                                        {
                                            mapData.MapNumbering.Remove(lastParagraph);
                                        }

                                        numberingElementParagraph = null;
                                    }

                                    mapParagraphNumberings = null;

                                    mapParagraphReferenceDefinition = null;
                                }

                                // With specVanish the paragraph is closed unless the mark is also
                                // hidden; then boolShowHiddenText decides. For example, specVanish
                                // plus a hidden mark with hidden text not shown gives false.
                                if (boolVanishSpecial)
                                {
                                    boolShowParagraphMarker = boolVanishParagraph ? boolShowHiddenText : true;
                                }
                                else if (boolShowHiddenText)
                                {
                                    boolShowParagraphMarker = true;
                                }
                                else
                                {
                                    // Inside a table, the cell end will still close the paragraph
                                    // through boolTableHandled.
                                    if (stackTableRowCell.Count > 0)
                                    {
                                        boolTableHandled = true;
                                    }

                                    // Not closed: the text stays in the builder and is joined to
                                    // the next paragraph.
                                    boolShowParagraphMarker = false;
                                }

                                // The flags are cleared here, so the marker block at the bottom of
                                // the loop sees them as false and commits whenever
                                // boolShowParagraphMarker was set above.
                                boolVanish = false;

                                boolVanishParagraph = false;

                                boolVanishSpecial = false;

                                break;
                            }

                            // Normal paragraph end with no pending field and no hidden mark.
                            boolShowParagraphMarker = true;

                            break;
                        }

                        // NO END ELEMENT

                        boolParagraphStarted = true;

                        // A new paragraph starts with no hidden-cell flag pending.
                        boolTableHandled = false;

                        // Pushes the paragraph level that the w:p end tag pops.
                        fontAttributesFollower.NewParagraph();

                        // A paragraph without w:pStyle keeps the empty name, and the lookups use
                        // the default paragraph style.
                        paragraphStyleName = string.Empty;

                        // Paragraph Mark Run Props
                        styleFontAttributes = numberingData.GetFont(string.Empty, EStyleType.Paragraph);

                        // Colour, theme colour, highlight, sizes, justification and indent all
                        // start from the default paragraph style (empty name) and are replaced if
                        // w:pStyle or run properties follow.
                        styleFontColor = numberingData.GetFontColor(string.Empty, EStyleType.Paragraph);

                        styleFontThemeColor = numberingData.GetThemeColor(string.Empty, EStyleType.Paragraph);

                        styleFontHightlight = numberingData.GetFontHighlight(string.Empty, EStyleType.Paragraph);

                        // The "WithDefaults" lookups fill in a size when the style gives none.
                        styleFontSize = numberingData.GetFontSizeWithDefaults(string.Empty);
                        styleFontSizeComplexScript = numberingData.GetFontSizeComplexScriptWithDefaults(string.Empty);

                        styleParagraphJustification = numberingData.GetJustification(string.Empty, EStyleType.Paragraph);
                        // May be null when the default style has no indent; w:ind then builds one.
                        styleIndent = numberingData.GetIndent(string.Empty, EStyleType.Paragraph);

                        break;
                    }
                    #endregion
                    
                    #region w:bookmarkStart
                    // The bookmark start is recorded at the current offset, where the next
                    // character will go.
                    case "w:bookmarkStart":
                    {
                        XmlParserData.ProcessBookmarkStart(xmlReader, lastParagraph,
                            stringBuilderCurrent.Length, mapBookmarkProperties,
                            bookmarksHelper);
                        break;
                    }
                    #endregion

                    #region w:bookmarkEnd
                    case "w:bookmarkEnd":
                    {
                        // The bookmark is closed at the current offset; ProcessBookmarkEnd also
                        // receives returnValue, whether a paragraph is open and whether a table is
                        // open.
                        XmlParserData.ProcessBookmarkEnd(xmlReader, returnValue, mapData.MapBookmarks,
                            lastParagraph,
                            stringBuilderCurrent.Length, mapBookmarkProperties, boolParagraphStarted,
                            (stackTableRowCell.Count > 0));

                        break;
                    }
                    #endregion

                    #region w:pict, mc:AlternateContent, w:drawing (not relevant in this context)
                    // Drawings, pictures and alternate content are skipped entirely, and their
                    // inner text never reaches the paragraph.
                    case "w:pict":
                    case "mc:AlternateContent": // This node handles <w:object> and <w:control> children, in theory similar to w:pict.
                    case "w:drawing":
                    {
                        IgnoreNode(xmlReader);

                        break;
                    }
                    #endregion

                    #region w:pPr - paragraph property node
                    // Paragraph properties are read in a nested loop that ends at the matching
                    // w:pPr end tag; style, numbering, indent, tabs, justification and
                    // paragraph-mark formatting are taken from it.
                    case "w:pPr":
                    {
                        // An end tag reaching here pops one level; an empty w:pPr has nothing to
                        // read.
                        if (xmlReader.NodeType != XmlNodeType.Element ||
                            xmlReader.IsEmptyElement)
                        {
                            if (xmlReader.NodeType == XmlNodeType.EndElement)
                            {
                                fontAttributesFollower.EndObject();
                            }

                            break;
                        }

                        // Counts open w:pPr elements, such as one nested inside a change record;
                        // the loop ends when it returns to zero.
                        int depthOfpPr = 1;

                        // Set when section properties occur inside this w:pPr; the paragraph
                        // style's numbering is then not applied.
                        bool boolSectionBreakProcessed = false;

                        fontAttributesFollower.NewParagraphProperty();
                        // paragraph properties act like a font attributes stack, we're just preparing here for a new pPr instance

                        while (xmlReader.Read())
                        {
                            // Whitespace between properties does not affect the depth count.
                            if (xmlReader.NodeType == XmlNodeType.Whitespace)
                            {
                                continue;
                            }

                            #region where we find all the relevant tags

                            switch (xmlReader.Name)
                            {
                                // Nested w:pPr start tags deepen the count and push a level; end
                                // tags pop one until the outermost closes.
                                case "w:pPr":

                                    #region Handled the open tag and the closed tags for paragraph section breaks

                                    if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        if (!xmlReader.IsEmptyElement)
                                        {
                                            depthOfpPr++;
                                            // increments the depth of the of pPr when it is not an empty element

                                            fontAttributesFollower.NewParagraphProperty();
                                        }
                                    }
                                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                                        // if we are out of the w:pPr tag
                                    {
                                        // The outermost end tag brings the count to 0 and finishes
                                        // the paragraph properties.
                                        depthOfpPr--;
                                        // decrements the depth

                                        if (depthOfpPr == 0) // If we have equal zero it's time to break the pPr context
                                        {
                                            // Handling Paragraph Marks Changes.

                                            boolReadPending =
                                                true; // We must break the context check the depth for the validation.

                                            // Numbering comes from the paragraph style only when
                                            // no section break was found, w:numPr gave nothing, a
                                            // style is set and the paragraph has no numbering yet.
                                            if (boolSectionBreakProcessed == false &&
                                                numberingElementParagraph == null &&
                                                !string.IsNullOrEmpty(paragraphStyleName) && mapData.MapNumbering.ContainsKey(lastParagraph) == false)
                                            {
                                                // Add Numbering Information, from the paragraph style.

                                                string numIdReference = numberingData.GetNumIdByStyleId(paragraphStyleName);

                                                // A style with no linked numbering gives an empty
                                                // numId and adds nothing.
                                                if (!string.IsNullOrEmpty(numIdReference))
                                                {
                                                    // In WordprocessingML numId "0" removes numbering,
                                                    // so it is not built.
                                                    if (numIdReference != "0")
                                                    {
                                                        // The level comes from the style; Convert.ToInt32
                                                        // turns a null string into 0 and throws on
                                                        // non-numeric text.
                                                        string strIlvlReference =
                                                            numberingData.GetLevelByStyleId(paragraphStyleName);
                                                        numIdParagraph = numIdReference;
                                                        ilvlParagraph = strIlvlReference;
                                                        // Remembers which paragraph set the list context,
                                                        // for LISTNUM processing.
                                                        counterParagraph = lastParagraph;

                                                        numberingElementParagraph = new NumberingElement(ENumberingObjectType.NumberingList, -1)
                                                        {
                                                            Ilvl = Convert.ToInt32(strIlvlReference),
                                                            NumId = numIdReference
                                                        };

                                                        // Links the instance numId to its abstract
                                                        // definition, which holds the level patterns.
                                                        numberingElementParagraph.AbstractNumId = numberingData.GetAbstractNumIdByNumId(numberingElementParagraph.NumId);

                                                        numberingElementParagraph.PStyle = paragraphStyleName;

                                                        // Loaded once, then shared with the w:numPr and
                                                        // LISTNUM paths.
                                                        if (allLvlRestart == null)
                                                        {
                                                            allLvlRestart = numberingData.GetAllLevelRestart();
                                                        }

                                                        if (allLvlOverwrite == null)
                                                        {
                                                            allLvlOverwrite = numberingData.GetAllLevelOverwrite();
                                                        }

                                                        // A second lookup runs only if the first gave
                                                        // nothing.
                                                        if (string.IsNullOrEmpty(numberingElementParagraph.AbstractNumId))
                                                        {
                                                            numberingElementParagraph.AbstractNumId = numberingData.GetAbstractNumIdByNumId(numberingElementParagraph.NumId);
                                                        }

                                                        // Without an abstract definition the numId is set to
                                                        // "0", so the check below does not record it.
                                                        if (string.IsNullOrEmpty(numberingElementParagraph.AbstractNumId))
                                                        {
                                                            numberingElementParagraph.NumId = "0";
                                                        }
                                                        else
                                                        {
                                                            // Builds the number text for this level, using the
                                                            // counters in mapParagraphCounter, the restart and
                                                            // override tables and the current text length.
                                                            PopulateNumberingElementPattern(numberingElementParagraph,
                                                                mapParagraphCounter,
                                                                allLvlRestart,
                                                                allLvlOverwrite,
                                                                stringBuilderCurrent.Length,
                                                                hashsetNumberingKeywords,
                                                                numberingData);

                                                            // A pattern that produces only whitespace is not
                                                            // kept as numbering.
                                                            if (string.IsNullOrEmpty(numberingElementParagraph.Text.Trim()))
                                                            {
                                                                numberingElementParagraph = null;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Stored once per paragraph; a paragraph that
                                                // already has numbering keeps it.
                                                if (numberingElementParagraph != null &&
                                                    numberingElementParagraph.NumId != "0" && !mapData.MapNumbering.ContainsKey(lastParagraph))
                                                {
                                                    bool isNumberingManual = false;

                                                    // A list that is not automatic and is marked manual
                                                    // is not recorded; the break leaves the inner
                                                    // switch, and the pending flag then ends the w:pPr
                                                    // loop.
                                                    if (NumberingElementIsAnAutoList(
                                                            numIdReference, numberingElementParagraph.Ilvl, numberingData,
                                                            ref isNumberingManual) == false &&
                                                        isNumberingManual)
                                                    {
                                                        break;
                                                    }

                                                    // The pattern's font attributes are attached before
                                                    // the element is stored in MapNumbering.
                                                    numberingElementParagraph.FontAttributesWithOffState =
                                                        numberingData.GetPatternFontAttributes(
                                                            numberingElementParagraph.AbstractNumId,
                                                            numberingElementParagraph.Ilvl);

                                                    mapData.MapNumbering.Add(lastParagraph, numberingElementParagraph);
                                                }

                                                // The element stays set until the paragraph is
                                                // committed; the pending flag ends the w:pPr loop.
                                                break;
                                            }

                                            // The style branch did not apply: any element built
                                            // from w:numPr was already stored at the w:numPr end
                                            // tag if it qualified, so only the local reference is
                                            // cleared.
                                            numberingElementParagraph = null;

                                            boolSectionBreakProcessed = false;
                                        }
                                        else
                                        {
                                            // The end of a nested w:pPr pops only the level its
                                            // start tag pushed.
                                            fontAttributesFollower.EndObject();
                                        }
                                    }

                                    #endregion

                                    break;
                                
                                // The paragraph style decides paragraph-mark formatting and may
                                // make the whole paragraph hidden.
                                case "w:pStyle":

                                    #region Applying formatting rules to the Paragraph mark.

                                    // Applying formatting rules to the Paragraph mark. This is only necessary when the paragraph is "empty", so the formatting is NOT only applied to the text but also to the paragraph mark itself.

                                    if (depthOfpPr == 1) // only applies it to the general formatting, not to any sectional text-marks
                                    {
                                        // Only the outermost w:pPr sets the style name;
                                        // MapStylesByParagraph collects every name recorded for
                                        // the paragraph index.
                                        paragraphStyleName = xmlReader.GetAttribute("w:val");

                                        if (!mapData.MapStylesByParagraph.ContainsKey(lastParagraph))
                                        {
                                            mapData.MapStylesByParagraph.Add(lastParagraph, new List<string>());
                                        }

                                        mapData.MapStylesByParagraph[lastParagraph].Add(paragraphStyleName);
                                    }

                                    // A nested w:pPr with no earlier style name stops here;
                                    // otherwise the previously read name is applied again below.
                                    if (string.IsNullOrEmpty(paragraphStyleName))
                                    {
                                        break;
                                    }

                                    // The style's attributes are applied to the follower; a style
                                    // with the Hidden effect hides the paragraph through
                                    // boolVanish.
                                    fontAttributesFollower.StyleOverride(paragraphStyleName, EStyleType.Paragraph);
                                    if ((fontAttributesFollower.Attributes.FontEffect & EFontEffect.Hidden) ==
                                        EFontEffect.Hidden)
                                    {
                                        // performs the hidden paragraph check
                                        boolVanish = true;
                                    }

                                    // get info - paragraph style ID - cannot be handled as the rest is, as we need to determine this per paragraph and not per character.
                                    // Applying formatting rules to the Paragraph mark. This is only necessary when the paragraph is "empty", so the formatting is NOT only applied to the text but also to the paragraph mark itself.
                                    styleFontAttributes = numberingData.GetFont(paragraphStyleName, EStyleType.Paragraph);
                                    // Mark formatting comes from the paragraph style, so an empty
                                    // paragraph is described by its style.
                                    styleFontColor = numberingData.GetFontColor(paragraphStyleName, EStyleType.Paragraph);
                                    styleFontThemeColor = numberingData.GetThemeColor(paragraphStyleName, EStyleType.Paragraph);
                                    styleFontHightlight = numberingData.GetFontHighlight(paragraphStyleName, EStyleType.Paragraph);
                                    
                                    // Sizes use the defaulting lookups, so a style without a size
                                    // still yields a value.
                                    styleFontSize = numberingData.GetFontSizeWithDefaults(paragraphStyleName);
                                    styleFontSizeComplexScript = numberingData.GetFontSizeComplexScriptWithDefaults(paragraphStyleName);

                                    // Justification and indent follow the style until w:jc or
                                    // w:ind override them.
                                    styleParagraphJustification = numberingData.GetJustification(paragraphStyleName, EStyleType.Paragraph);

                                    styleIndent = numberingData.GetIndent(paragraphStyleName, EStyleType.Paragraph);

                                    #endregion

                                    break;

                                // A character style found here formats the paragraph mark, which
                                // matters for a paragraph with no text.
                                case "w:rStyle":

                                    #region Applying paragraph mark formatting from the Character Style
                                    // When the text is empty and has a character style, the paragraph mark is formatted according to the char style.

                                    localContent = xmlReader.GetAttribute("w:val");

                                    // A missing or empty style id changes nothing.
                                    if (string.IsNullOrEmpty(localContent))
                                    {
                                        break;
                                    }

                                    // The comparison is exact equality with EFontEffect.Hidden,
                                    // looked up as a paragraph style type.
                                    if (numberingData.GetFontEffect(localContent, EStyleType.Paragraph) ==
                                        EFontEffect.Hidden)
                                    {
                                        boolVanish = true;
                                    }

                                    // Font, colour, highlight and sizes come from the character
                                    // style; the theme colour is looked up with
                                    // EStyleType.Paragraph.
                                    styleFontAttributes = numberingData.GetFont(localContent, EStyleType.Character);
                                    styleFontColor = numberingData.GetFontColor(localContent, EStyleType.Character);
                                    styleFontThemeColor = numberingData.GetThemeColor(localContent, EStyleType.Paragraph);
                                    styleFontHightlight = numberingData.GetFontHighlight(localContent, EStyleType.Character);

                                    // A character style without a size (0 or less) falls back to
                                    // the paragraph style's size with defaults; for example, 0
                                    // becomes the paragraph style's default.
                                    styleFontSize = numberingData.GetFontSize(localContent);

                                    if (styleFontSize <= 0)
                                    {
                                        styleFontSize = numberingData.GetFontSizeWithDefaults(paragraphStyleName);
                                    }

                                    // The complex-script size uses the same fallback.
                                    styleFontSizeComplexScript = numberingData.GetFontSizeComplexScript(localContent);

                                    if (styleFontSizeComplexScript <= 0)
                                    {
                                        styleFontSizeComplexScript = numberingData.GetFontSizeComplexScriptWithDefaults(paragraphStyleName);
                                    }

                                    // Note that styleParagraphJustification and styleIndent remain unchanged, as character styles don't affect them
                                    #endregion
                                    break;

                                // A start tag opens a numbering element that w:ilvl, w:numId and
                                // w:rFonts fill in; the end tag builds and stores it.
                                case "w:numPr":

                                    #region Parse numPr tags
                                    
                                    if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        // Enables the w:ilvl, w:numId and w:rFonts cases until the
                                        // w:numPr end tag.
                                        boolNumberingFromPNumPr = true;

                                        // This replaces any earlier element, so direct numbering
                                        // takes precedence over a numbering element from the
                                        // style.
                                        numberingElementParagraph = new NumberingElement(ENumberingObjectType.NumberingList, -1);

                                        if (string.IsNullOrEmpty(paragraphStyleName))
                                        {
                                            break;
                                        }

                                        // The paragraph style is kept on the element when one was
                                        // read before w:numPr.
                                        numberingElementParagraph.PStyle = paragraphStyleName;
                                        break;

                                    }

                                    // Ends Element:
                                    boolNumberingFromPNumPr = false;

                                    // End tag: the numId and level collected from the children
                                    // decide whether numbering is built.
                                    string numId = numberingElementParagraph.NumId;

                                    int ilvl = numberingElementParagraph.Ilvl;

                                    // numId "0" switches numbering off, so nothing is built or
                                    // stored.
                                    if (numId != "0")
                                    {
                                        numIdParagraph = numId;

                                        ilvlParagraph = ilvl.ToString(CultureInfo.InvariantCulture);

                                        // Remembers the paragraph that set this list context, for
                                        // later LISTNUM fields.
                                        counterParagraph = lastParagraph;

                                        // The restart and override tables are loaded only once per
                                        // call.
                                        if (allLvlRestart == null)
                                        {
                                            allLvlRestart = numberingData.GetAllLevelRestart();
                                        }

                                        if (allLvlOverwrite == null)
                                        {
                                            allLvlOverwrite = numberingData.GetAllLevelOverwrite();
                                        }

                                        // The abstract id is normally already set by the w:numId
                                        // case; this looks it up again when it is empty.
                                        if (string.IsNullOrEmpty(numberingElementParagraph.AbstractNumId))
                                        {
                                            numberingElementParagraph.AbstractNumId = numberingData.GetAbstractNumIdByNumId(numberingElementParagraph.NumId);
                                        }

                                        // An unknown numId gets NumId "0", which keeps it out of
                                        // MapNumbering.
                                        if (string.IsNullOrEmpty(numberingElementParagraph.AbstractNumId))
                                        {
                                            numberingElementParagraph.NumId = "0";
                                        }
                                        else
                                        {
                                            // Builds the visible number text at the current text
                                            // length using the shared counters.
                                            PopulateNumberingElementPattern(numberingElementParagraph, mapParagraphCounter, allLvlRestart,
                                                allLvlOverwrite, stringBuilderCurrent.Length, hashsetNumberingKeywords,
                                                numberingData);

                                            // Patterns that produce only whitespace are discarded.
                                            if (string.IsNullOrEmpty(numberingElementParagraph.Text.Trim()))
                                            {
                                                numberingElementParagraph = null;
                                            }
                                        }
                                    }

                                    // Stored once per paragraph; MapNumbering keeps the first
                                    // element stored for a paragraph.
                                    if (numberingElementParagraph != null &&
                                        numberingElementParagraph.NumId != "0" && !mapData.MapNumbering.ContainsKey(lastParagraph))
                                    {
                                        numberingElementParagraph.FontAttributesWithOffState =
                                            numberingData.GetPatternFontAttributes(
                                                numberingElementParagraph.AbstractNumId, numberingElementParagraph.Ilvl);

                                        mapData.MapNumbering.Add(lastParagraph, numberingElementParagraph);
                                    }
                                    
                                    #endregion

                                    break;

                                // The level applies only inside w:numPr. A missing or non-numeric
                                // w:val makes Int32.Parse throw.
                                case "w:ilvl":
                                    #region Check if numbering is numbered list or Restart/Recount List
                                    if (!boolNumberingFromPNumPr)
                                    {
                                        break;
                                    }
                                    numberingElementParagraph.Ilvl = Int32.Parse(xmlReader.GetAttribute("w:val"));

                                    // When w:ilvl comes before w:numId, the indent lookup is left
                                    // to the w:numId case.
                                    if (string.IsNullOrEmpty(numberingElementParagraph.NumId))
                                    {
                                        break;
                                    }

                                    // The list level's left indent replaces the paragraph's
                                    // indent.
                                    styleIndent = numberingData.GetLeftIndentByNumIdAndIlvl(numberingElementParagraph.NumId,
                                        numberingElementParagraph.Ilvl.ToString());

                                    #endregion

                                    break;

                                // Sets the numId and resolves its abstract definition at once.
                                case "w:numId":

                                    #region Check if numbering is numbered list or Restart/Recount List
                                    if (!boolNumberingFromPNumPr)
                                    {
                                        break;
                                    }

                                    numberingElementParagraph.NumId = xmlReader.GetAttribute("w:val");

                                    numberingElementParagraph.AbstractNumId =
                                        numberingData.GetAbstractNumIdByNumId(numberingElementParagraph.NumId);

                                    // When the level has not been read yet, the indent lookup is
                                    // left to the w:ilvl case.
                                    if (numberingElementParagraph.Ilvl < 0)
                                    {
                                        break;
                                    }
                                    // Same lookup as in w:ilvl; whichever of the two children
                                    // comes second performs it.
                                    styleIndent = numberingData.GetLeftIndentByNumIdAndIlvl(numberingElementParagraph.NumId,
                                        numberingElementParagraph.Ilvl.ToString());

                                    #endregion

                                    break;
                                // Inside w:numPr the font sets the numbering element's Font;
                                // elsewhere in w:pPr this case does nothing.
                                case "w:rFonts":

                                    #region Applying paragraph mark formatting from the font attributes
                                    // And in this case we actually retrieve the font from the paragraph properties in an RPR.
                                    if (!boolNumberingFromPNumPr)
                                    {
                                        break;
                                    }

                                    // GetFontName picks the name from the parsed font attributes,
                                    // given the character 'a'.
                                    numberingElementParagraph.Font =
                                        NumberingFactory.GetFontName(GetFont(xmlReader), 'a');
                                    #endregion

                                    break;

                                // Every w:tab in the paragraph properties is added to the
                                // paragraph's list with its alignment, leader and position as
                                // strings.
                                case "w:tab":

                                    #region Parse paragraph style tabs

                                    Tab tab = new Tab();

                                    tab.Adjustment = xmlReader.GetAttribute("w:val");
                                    tab.Leader = xmlReader.GetAttribute("w:leader");
                                    tab.Pos = xmlReader.GetAttribute("w:pos");

                                    // The list is created on the first tab of a paragraph and
                                    // appended to for each later one.
                                    if (!mapData.MapTabsByParagraph.ContainsKey(lastParagraph))
                                    {
                                        mapData.MapTabsByParagraph.Add(lastParagraph, new List<Tab>());
                                    }

                                    mapData.MapTabsByParagraph[lastParagraph].Add(tab);
                                    #endregion

                                    break;

                                case "w:jc":

                                    #region Parse justification
                                    
                                    // Enum.Parse ignores case and throws on a missing value or one
                                    // that is not an EJustfication name; the catch turns either
                                    // into Unknown.
                                    try
                                    {
                                        if (xmlReader.NodeType == XmlNodeType.Element)
                                        {
                                            styleParagraphJustification = (EJustfication) Enum.Parse(typeof(EJustfication),
                                               xmlReader.GetAttribute("w:val"), true);
                                        }
                                        else
                                        {
                                            // Non-start nodes named w:jc also set Unknown.
                                            styleParagraphJustification = EJustfication.Unknown;
                                        }
                                    }
                                    catch
                                    {
                                        styleParagraphJustification = EJustfication.Unknown;
                                    }

                                    #endregion

                                    break;

                                // Reads left, right, hanging and firstLine indents; missing
                                // attributes leave existing values as they are.
                                case "w:ind":

                                    #region Parse Indentation

                                    // With an indent already present (from the style or a
                                    // numbering level), that object is updated in place rather
                                    // than replaced.
                                    if (styleIndent != null)
                                    {
                                        string left = xmlReader.GetAttribute("w:left");
                                        string right = xmlReader.GetAttribute("w:right");
                                        string hanging = xmlReader.GetAttribute("w:hanging");
                                        string firstLine = xmlReader.GetAttribute("w:firstLine");

                                        if (!string.IsNullOrEmpty(left))
                                        {
                                            // Convert.ToInt32 throws on non-numeric text.
                                            styleIndent.Left = Convert.ToInt32(left);
                                        }

                                        if (!string.IsNullOrEmpty(right))
                                        {
                                            styleIndent.Right = Convert.ToInt32(right);
                                        }

                                        // Hanging and first-line indents exclude each other:
                                        // setting one zeroes the other. With both present,
                                        // firstLine is applied last and wins; hanging=360 and
                                        // firstLine=720 give FirstLine 720 and Hanging 0.
                                        if (!string.IsNullOrEmpty(hanging))
                                        {
                                            styleIndent.Hanging = Convert.ToInt32(hanging);
                                            styleIndent.FirstLine = 0;
                                        }

                                        if (!string.IsNullOrEmpty(firstLine))
                                        {
                                            styleIndent.FirstLine = Convert.ToInt32(firstLine);
                                            styleIndent.Hanging = 0;
                                        }
                                    }
                                    else
                                    {
                                        // With no existing indent, missing attributes count as 0.
                                        int left = Convert.ToInt32(xmlReader.GetAttribute("w:left") ?? "0");

                                        int right = Convert.ToInt32(xmlReader.GetAttribute("w:right") ?? "0");

                                        int hanging = Convert.ToInt32(xmlReader.GetAttribute("w:hanging") ?? "0");

                                        int firstLine = Convert.ToInt32(xmlReader.GetAttribute("w:firstLine") ?? "0");

                                        // An Indent is created only if the four values do not sum
                                        // to zero; left=-360 with right=360 sums to 0 and creates
                                        // none.
                                        if (left + right + hanging + firstLine != 0)
                                        {
                                            // The constructor takes the values in the order left,
                                            // firstLine, hanging, right.
                                            styleIndent = new Indent(left, firstLine, hanging, right);
                                        }
                                    }

                                    // Saved so note and comment references can restore it after
                                    // styleIndent has been cleared.
                                    paragraphIndent = styleIndent;

                                    #endregion

                                    break;
                                
                                // Inside w:pPr these toggles change the follower's current
                                // attributes, which belong to the paragraph-properties level
                                // pushed above.
                                case "w:strike":

                                    #region Parse w:Strike
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.Strikethrough, "0");

                                    break;

                                #endregion

                                case "w:dstrike":

                                    #region Parse w:dStrike
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.DoubleStrikethrough, "0");

                                    break;

                                #endregion

                                // Superscript and subscript add their flag; baseline clears both;
                                // any other value changes nothing.
                                case "w:vertAlign":

                                    #region Parse vertical alignment
                                    string valVertAlign = xmlReader.GetAttribute("w:val");

                                    switch (valVertAlign)
                                    {
                                        case ValueSuperscript:
                                            fontAttributesFollower.Attributes.FontEffect |= EFontEffect.Superscript;
                                            break;
                                        case ValueSubscript:
                                            fontAttributesFollower.Attributes.FontEffect |= EFontEffect.Subscript;
                                            break;
                                        case ValueBaseline:
                                            fontAttributesFollower.Attributes.FontEffect &= ~EFontEffect.Superscript;
                                            fontAttributesFollower.Attributes.FontEffect &= ~EFontEffect.Subscript;
                                            break;
                                    }
                                    #endregion

                                    break;

                                case "w:smallCaps":

                                    #region  Parse w:smallCaps (smallcaps)
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.SmallCaps, "0");

                                    break;

                                    #endregion

                                case "w:caps":

                                    #region  Parse w:caps (allcaps)
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.AllCaps, "0");

                                    break;

                                    #endregion

                                // A w:vanish directly in w:pPr hides the paragraph: a missing
                                // value or any value other than "0" sets boolVanish.
                                case "w:vanish":

                                    #region Assigning hidden formatting to the Paragraph mark of an empty paragraph

                                    string value_vanish = xmlReader.GetAttribute("w:val");

                                    if (string.IsNullOrEmpty(value_vanish) ||
                                        string.Compare(value_vanish, "0", StringComparison.OrdinalIgnoreCase) !=
                                        0)
                                    {
                                        // there's no font formatting associated with the empty paragraph mark, hence we check on the vanish property for the run properties in the paragraph mark properties.
                                        boolVanish = true;
                                    }

                                    // An explicit "0" turns the hidden state off.
                                    if (string.Compare(value_vanish, "0",
                                            StringComparison.OrdinalIgnoreCase) ==
                                        0)
                                    {
                                        boolVanish = false;
                                    }
                                #endregion

                                    break;

                                // specVanish follows the same value rules but sets
                                // boolVanishSpecial, which the w:p end handling treats separately.
                                case "w:specVanish":

                                    #region Assigning hidden formatting to the Paragraph mark of an empty paragraph

                                    value_vanish = xmlReader.GetAttribute("w:val");

                                    if (string.IsNullOrEmpty(value_vanish) ||
                                        string.Compare(value_vanish, "0", StringComparison.OrdinalIgnoreCase) !=
                                        0)
                                    {
                                        boolVanishSpecial = true;
                                    }

                                    if (string.Compare(value_vanish, "0",
                                            StringComparison.OrdinalIgnoreCase) ==
                                        0)
                                    {
                                        boolVanishSpecial = false;
                                    }
                                    #endregion

                                    break;
                                
                                // Bold, italic and underline here also update the follower's
                                // current attributes.
                                case "w:i":
                                    #region Parse italic (fontStyle)
                                    UpdateFontStyle(xmlReader, fontAttributesFollower.Attributes, EFontStyle.Italic, "0");

                                    #endregion

                                    break;

                                case "w:b":

                                    #region Parse bold (fontStyle)
                                    UpdateFontStyle(xmlReader, fontAttributesFollower.Attributes, EFontStyle.Bold, "0");

                                    #endregion

                                    break;
                                case "w:u":
                                    #region Parse singleline/multiline underline (fontUnderlineStyle)
                                    UpdateFontUnderlineStyle(xmlReader, fontAttributesFollower.Attributes);

                                    #endregion

                                    break;
                                // Section properties inside w:pPr are handed to Process_sectPr;
                                // its result becomes the pending flag, so a true result ends the
                                // w:pPr loop.
                                case "w:sectPr":
                                    boolReadPending = Process_sectPr(xmlReader, boolReadPending,
                                        mapSections, mapHeaderFooterDocument, ref pageNumber);

                                    // Copies the current section data into mapSectionDocument.
                                    UpdateMapDocumentSection(mapSectionDocument, mapSections);

                                    // Keeps the paragraph style's numbering off this section-break
                                    // paragraph.
                                    boolSectionBreakProcessed = true;

                                    break;

                                // Revision elements inside paragraph properties mark the paragraph
                                // mark itself. The value collects in trackChangesStyle and is
                                // written when the paragraph end is added.
                                case "w:ins":
                                case "w:del":
                                case "w:comment":
                                case "w:moveFrom":
                                case "w:moveTo":
                                    #region Track Changes Handling
                                    if (xmlReader.NodeType != XmlNodeType.Element)
                                    {
                                        break;
                                    }
                                    if (string.Compare(xmlReader.Name, "w:del",
                                            StringComparison.OrdinalIgnoreCase) ==
                                        0 ||
                                        string.Compare(xmlReader.Name, "w:moveFrom",
                                            StringComparison.OrdinalIgnoreCase) ==
                                        0)
                                    {
                                        // Delete and Insert are OR-ed, so an inserted then deleted
                                        // mark carries both flags.
                                        trackChangesStyle |= ETrackChanges.Delete;
                                    }
                                    else if (string.Compare(xmlReader.Name, "w:ins",
                                                 StringComparison.OrdinalIgnoreCase) ==
                                             0 ||
                                             string.Compare(xmlReader.Name, "w:moveTo",
                                                 StringComparison.OrdinalIgnoreCase) ==
                                             0)
                                    {
                                        trackChangesStyle |= ETrackChanges.Insert;
                                    }
                                    else if (string.Compare(xmlReader.Name, "w:comment",
                                                 StringComparison.OrdinalIgnoreCase) ==
                                             0)
                                    {
                                        // A comment replaces any flags collected before it rather
                                        // than adding to them.
                                        trackChangesStyle = ETrackChanges.Comment;
                                    }
                                    else
                                    {
                                        trackChangesStyle = ETrackChanges.None;
                                    }
                                    #endregion
                                    break;

                                // The paragraph mark's run properties are read in their own loop;
                                // only direct formatting matters here because style formatting was
                                // applied with w:pStyle.
                                case "w:rPr":

                                    #region Applying formatting rules to the Paragraph mark - overwrite by styles
                                    
                                    // For the styles defined on the Paragraph Mark Run Props it's only valid to capture the direct formatating as the styles are cached, and this is the version that directly affects the Paragraph Mark.

                                    if (xmlReader.NodeType != XmlNodeType.Element)
                                    {
                                        break;
                                    }

                                    if (xmlReader.IsEmptyElement)
                                    {
                                        break;
                                    }

                                    // Counts nested w:rPr; the inner loop ends when it returns to
                                    // zero.
                                    int depthOfParagraphMarkSpa = 1;

                                    while (xmlReader.Read())
                                    {
                                        if (xmlReader.NodeType == XmlNodeType.Whitespace)
                                        {
                                            continue;
                                        }

                                        #region where we find all the relevant tags

                                        switch (xmlReader.Name)
                                        {
                                            case "w:rPr":

                                                #region Handled the paragrapg mark formatting
                                                if (xmlReader.NodeType == XmlNodeType.Element &&
                                                    !xmlReader.IsEmptyElement)
                                                {
                                                    depthOfParagraphMarkSpa++;
                                                }
                                                else if (xmlReader.NodeType == XmlNodeType.EndElement)
                                                {
                                                    depthOfParagraphMarkSpa--;

                                                    // The pending flag ends only this inner loop; it is
                                                    // reset below so the w:pPr loop carries on.
                                                    if (depthOfParagraphMarkSpa == 0)
                                                    {
                                                        boolReadPending = true;

                                                        break;
                                                    }
                                                }
                                                #endregion

                                                break;
                                            // A hidden paragraph mark sets boolVanishParagraph for
                                            // a missing value or any value other than "0"; an
                                            // explicit "0" clears both boolVanish and
                                            // boolVanishParagraph.
                                            case "w:vanish":
                                                #region Assigning hidden formatting to the Paragraph mark of an empty paragraph
                                                value_vanish = xmlReader.GetAttribute("w:val");

                                                if (string.IsNullOrEmpty(value_vanish) ||
                                                    string.Compare(value_vanish, "0",
                                                        StringComparison.OrdinalIgnoreCase) !=
                                                    0)
                                                {
                                                    // would be formatted IF the paragraph was actually empty.
                                                    boolVanishParagraph = true;
                                                }

                                                if (string.Compare(value_vanish, "0",
                                                        StringComparison.OrdinalIgnoreCase) ==
                                                    0)
                                                {
                                                    boolVanish = false;
                                                    boolVanishParagraph = false;
                                                }
                                                #endregion

                                                break;
                                            // Same rule as above, for boolVanishSpecial.
                                            case "w:specVanish":
                                                #region Assigning hidden formatting to the Paragraph mark of an empty paragraph
                                                value_vanish = xmlReader.GetAttribute("w:val");

                                                if (string.IsNullOrEmpty(value_vanish) ||
                                                    string.Compare(value_vanish, "0",
                                                        StringComparison.OrdinalIgnoreCase) !=
                                                    0)
                                                {
                                                    boolVanishSpecial = true;
                                                }

                                                if (string.Compare(value_vanish, "0",
                                                        StringComparison.OrdinalIgnoreCase) ==
                                                    0)
                                                {
                                                    boolVanishSpecial = false;
                                                }
                                                #endregion

                                                break;
                                            // A character style with exactly the Hidden effect
                                            // hides the paragraph mark.
                                            case "w:rStyle":

                                                #region Applying paragraph mark hidden formatting from the Character Style Overwrite

                                                localContent = xmlReader.GetAttribute("w:val");

                                                if (string.IsNullOrEmpty(localContent))
                                                {
                                                    break;
                                                }

                                                if (numberingData.GetFontEffect(localContent, EStyleType.Paragraph) ==
                                                    EFontEffect.Hidden)
                                                {
                                                    boolVanishParagraph = true;
                                                }

                                                #endregion

                                                break;

                                            // Revisions on the paragraph mark's run properties are
                                            // collected into trackChangesStyle in the same way.
                                            case "w:ins":
                                            case "w:del":
                                            case "w:comment":
                                            case "w:moveFrom":
                                            case "w:moveTo":
                                                #region Track Changes Handling
                                                if (xmlReader.NodeType != XmlNodeType.Element)
                                                {
                                                    break;
                                                }

                                                if (string.Compare(xmlReader.Name, "w:del",
                                                        StringComparison.OrdinalIgnoreCase) ==
                                                    0 ||
                                                    string.Compare(xmlReader.Name, "w:moveFrom",
                                                        StringComparison.OrdinalIgnoreCase) ==
                                                    0)
                                                {
                                                    trackChangesStyle |= ETrackChanges.Delete;
                                                }
                                                else if (string.Compare(xmlReader.Name, "w:ins",
                                                             StringComparison.OrdinalIgnoreCase) ==
                                                         0 ||
                                                         string.Compare(xmlReader.Name, "w:moveTo",
                                                             StringComparison.OrdinalIgnoreCase) ==
                                                         0)
                                                {
                                                    trackChangesStyle |= ETrackChanges.Insert;
                                                }
                                                else if (string.Compare(xmlReader.Name, "w:comment",
                                                             StringComparison.OrdinalIgnoreCase) ==
                                                         0)
                                                {
                                                    trackChangesStyle = ETrackChanges.Comment;
                                                }
                                                else
                                                {
                                                    trackChangesStyle = ETrackChanges.None;
                                                }
                                                #endregion
                                                break;
                                        }

                                        // Consumes the flag so the w:pPr loop does not also end.
                                        if (boolReadPending)
                                        {
                                            boolReadPending = false;

                                            break;
                                        }
                                        #endregion
                                    }

                                    break;
                                #endregion
                                // Other paragraph properties are read past without effect.
                                default:
                                    #region default run properties styles
                                    break;
                                    #endregion
                            }

                            // Leaves the w:pPr loop once the outermost end tag or a section result
                            // set the flag.
                            if (boolReadPending)
                                break;

                            #endregion
                        }

                        // Cleared so the main loop does not read the flag set inside w:pPr as a
                        // request to stop.
                        boolReadPending = false;

                        break;
                    }
                    #endregion

                    #region w:r EndElements
                    // Run start pushes a font level and clears localContent; run end pops it,
                    // resets formatting to the paragraph style and clears per-run flags.
                    case "w:r":
                    {
                        // An end tag is never an empty element, so this test depends on NodeType
                        // alone.
                        if (xmlReader.NodeType == XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
                        {
                            fontAttributesFollower.EndObject();

                            // Run properties replaced the style values for this run; the paragraph
                            // style's values are restored for the next run.
                            styleFontAttributes =
                                numberingData.GetFont(paragraphStyleName, EStyleType.Paragraph);

                            styleFontColor =
                                numberingData.GetFontColor(paragraphStyleName, EStyleType.Paragraph);

                            styleFontThemeColor =
                                numberingData.GetThemeColor(paragraphStyleName, EStyleType.Paragraph);

                            styleFontHightlight =
                                numberingData.GetFontHighlight(paragraphStyleName, EStyleType.Paragraph);

                            styleFontSize =
                                numberingData.GetFontSizeWithDefaults(paragraphStyleName);

                            styleFontSizeComplexScript =
                                numberingData.GetFontSizeComplexScriptWithDefaults(paragraphStyleName);

                            // Hidden text and note reference state last only for one run.
                            boolVanishText = false;

                            boolFootnoteReference = false;

                            boolEndnoteReference = false;

                            break;
                        }

                        localContent = string.Empty;

                        // The new run level starts from the attributes in force; an inherited
                        // Hidden effect hides the run at once.
                        fontAttributesFollower.NewRun();

                        if (((fontAttributesFollower.Attributes.FontEffect & EFontEffect.Hidden) ==
                             EFontEffect.Hidden) == true)
                        {
                            boolVanishText = true;
                        }

                        break;
                    }
                    #endregion
                        
                    #region w:rPr for run properties

                    // Run properties are read in a nested loop until the matching end tag;
                    // formatting goes to the follower and to the style variables.
                    case "w:rPr":

                    {
                        if (xmlReader.NodeType != XmlNodeType.Element ||
                            xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        // Counts nested w:rPr, as in a property change record; the loop ends when
                        // it returns to zero.
                        int depthOfRunProperty = 1;

                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Whitespace)
                            {
                                continue;
                            }

                            #region where we find all the relevant tags
                            switch (xmlReader.Name)
                            {
                                case "w:rPr":

                                    #region Handled run properties container, restart for future properties

                                    if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                                    {
                                        depthOfRunProperty++;
                                    }
                                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                                    {
                                        depthOfRunProperty--;

                                        // At zero the pending flag ends this loop; it is reset
                                        // just below, so the main loop continues.
                                        if (depthOfRunProperty == 0)
                                        {
                                            boolReadPending = true;

                                            break;
                                        }
                                    }
                                    #endregion

                                    break;

                                // A character style is applied to the follower; a Hidden effect in
                                // it hides the run's text.
                                case "w:rStyle":
                                    #region Character Style

                                    localContent = xmlReader.GetAttribute("w:val");

                                    if (string.IsNullOrEmpty(localContent))
                                    {
                                        break;
                                    }

                                    fontAttributesFollower.StyleOverride(localContent, EStyleType.Character);

                                    if ((fontAttributesFollower.Attributes.FontEffect & EFontEffect.Hidden) ==
                                        EFontEffect.Hidden)
                                    {
                                        boolVanishText = true;
                                    }

                                    // The style's font and colours replace the paragraph-style
                                    // values; the theme colour is looked up with
                                    // EStyleType.Paragraph.
                                    styleFontAttributes = numberingData.GetFont(localContent, EStyleType.Character);
                                    styleFontColor = numberingData.GetFontColor(localContent, EStyleType.Character);
                                    styleFontThemeColor = numberingData.GetThemeColor(localContent, EStyleType.Paragraph);
                                    styleFontHightlight = numberingData.GetFontHighlight(localContent, EStyleType.Character);

                                    // A size of 0 or less means the style has none, and the
                                    // paragraph style's size is used.
                                    styleFontSize = numberingData.GetFontSize(localContent);
                                    if (styleFontSize <= 0)
                                    {
                                        styleFontSize = numberingData.GetFontSizeWithDefaults(paragraphStyleName);
                                    }

                                    styleFontSizeComplexScript = numberingData.GetFontSizeComplexScript(localContent);
                                    if (styleFontSizeComplexScript <= 0)
                                    {
                                        styleFontSizeComplexScript = numberingData.GetFontSizeComplexScriptWithDefaults(paragraphStyleName);
                                    }

                                    // These two style ids treat the run as a note reference even
                                    // without a reference element, so its text is anchored to the
                                    // note.
                                    switch (localContent)
                                    {
                                        case "FootnoteReference":
                                            boolFootnoteReference = true;
                                            break;
                                        case "EndnoteReference":
                                            boolEndnoteReference = true;
                                            break;
                                    }

                                    #endregion

                                    break;
                                // The symbol's font and hexadecimal code are kept until the next
                                // text node, which applies them if it is one character long.
                                case "w:sym":

                                    symbolFont = xmlReader.GetAttribute("w:font");

                                    symbolCharacter = xmlReader.GetAttribute("w:char");

                                    break;
                                    
                                case "w:strike":
                                    #region Parse w:Strike

                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.Strikethrough, "0");

                                    break;

                                #endregion

                                case "w:dstrike":

                                    #region Parse w:dStrike
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.DoubleStrikethrough, "0");

                                    break;

                                #endregion

                                // Superscript and subscript set their flag, baseline clears both,
                                // and other values are ignored.
                                case "w:vertAlign":

                                    #region Parse vertical alignment
                                    string valVertAlign = xmlReader.GetAttribute("w:val");

                                    switch (valVertAlign)
                                    {
                                        case ValueSuperscript:
                                            fontAttributesFollower.Attributes.FontEffect |= EFontEffect.Superscript;
                                            break;
                                        case ValueSubscript:
                                            fontAttributesFollower.Attributes.FontEffect |= EFontEffect.Subscript;
                                            break;
                                        case ValueBaseline:
                                            fontAttributesFollower.Attributes.FontEffect &= ~EFontEffect.Superscript;
                                            fontAttributesFollower.Attributes.FontEffect &= ~EFontEffect.Subscript;
                                            break;
                                    }
                                    #endregion

                                    break;

                                case "w:smallCaps":

                                    #region  Parse w:smallCaps (smallcaps)
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.SmallCaps, "0");

                                    break;

                                #endregion

                                case "w:caps":

                                    #region  Parse w:caps (allcaps)
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.AllCaps, "0");

                                    break;
                                #endregion

                                // Updates the Hidden effect in the follower and also sets
                                // boolVanishText, which the text, tab, break and hyphen cases
                                // check.
                                case "w:vanish":
                                    
                                    #region Parse legacy hidden text
                                    
                                    UpdateFontEffect(xmlReader, fontAttributesFollower.Attributes, EFontEffect.Hidden, "0");

                                    string value_vanish = xmlReader.GetAttribute("w:val");

                                    if (string.IsNullOrEmpty(value_vanish) ||
                                        string.Compare(value_vanish, "0", StringComparison.OrdinalIgnoreCase) != 0)
                                    {
                                        boolVanishText = true;

                                        // A missing value or anything but "0" hides the run; the
                                        // explicit "0" check below then has nothing left to do.
                                        break;
                                    }

                                    if (string.Compare(value_vanish, "0", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        boolVanishText = false;
                                    }
                                    #endregion
                                    
                                    break;
                                

                                case "w:i":
                                    #region Parse italic style (fontStyle)
                                    UpdateFontStyle(xmlReader, fontAttributesFollower.Attributes, EFontStyle.Italic, "0");
                                    #endregion

                                    break;

                                case "w:b":
                                    #region Parse bold style (fontStyle)
                                    UpdateFontStyle(xmlReader, fontAttributesFollower.Attributes, EFontStyle.Bold, "0");

                                    #endregion

                                    break;
                                case "w:u":
                                    #region Parse singleline/multiline underline style (fontUnderlineStyle)
                                    UpdateFontUnderlineStyle(xmlReader, fontAttributesFollower.Attributes);
                                    
                                    #endregion

                                    break;

                                // The run's fonts replace styleFontAttributes; they pick the font
                                // name and symbol handling of each character.
                                case "w:rFonts":

                                    #region Parse font style

                                    styleFontAttributes = GetFont(xmlReader);
                                    #endregion

                                    break;

                                case "w:color":
                                    #region Parse color style (fontStyle)
                                    
                                    // GetAttribute returns null for absent attributes, so a colour
                                    // given only as a theme colour leaves styleFontColor null.
                                    styleFontColor = xmlReader.GetAttribute("w:val");
                                    styleFontThemeColor = xmlReader.GetAttribute("w:themeColor");

                                    #endregion

                                    break;
                                case "w:highlight":

                                    #region Parse highlight color

                                    // The highlight name is turned into a colour index value with
                                    // ColorsHelper before it is stored per character.
                                    styleFontHightlight = ColorsHelper.ConvertST_HighlightColorToSimilarWdColorIndex(xmlReader.GetAttribute("w:val"));
                                 #endregion

                                    break;
                                case "w:sz":

                                    #region Parse font size

                                    // In OOXML w:sz is given in half-points and is stored as read;
                                    // TryParse sets 0 when the value is missing or invalid.
                                    short.TryParse(xmlReader.GetAttribute("w:val"),
                                        out styleFontSize);

                                    #endregion

                                    break;
                                case "w:szCs":
                                    #region Parse font size complex script

                                    // Complex-script size, stored under the same TryParse rule.
                                    short.TryParse(xmlReader.GetAttribute("w:val"),
                                        out styleFontSizeComplexScript);

                                    #endregion

                                    break;
                                default:
                                    #region default run properties styles
                                    break;
                                    #endregion
                            }

                            if (boolReadPending)
                            {
                                boolReadPending = false;

                                break;
                            }
                            #endregion
                        }

                        // Cleared so the main loop does not stop because of this inner loop.
                        boolReadPending = false;
                        break;
                    }
                    #endregion
                    
                    #region w:tbl, w:tblPr, w:tr, w:tc
                    // Tables are modelled on stackTableRowCell: a table-level entry (Row -1,
                    // Column -1), then one entry for each row and each cell, none of them popped
                    // until the table ends.
                    case "w:tbl":
                    {
                        if (boolBlockingText)
                        {
                            break;
                        }

                        // The table start pushes a font level and a table-level entry with a new
                        // id.
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            fontAttributesFollower.NewTable();

                            tableNestLevel++;

                            // A nested table records the cell on top of the stack as its parent.
                            TableCell parentTableCell = null;

                            if (stackTableRowCell.Count > 0)
                            {
                                parentTableCell = stackTableRowCell.Peek();
                            }

                            // Caption starts empty and Row and Column at -1; the end tag uses
                            // -1/-1 to find this entry.
                            TableCell tableCell = new TableCell(parentTableCell, boolTableHeader, tableIdCounter.ToString(CultureInfo.InvariantCulture), string.Empty,
                                    -1, -1);

                            // Ids are unique across calls because the counter is passed by ref.
                            tableIdCounter = tableIdCounter + 1;

                            stackTableRowCell.Push(tableCell);
                        }
                        else if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            // Correct the widths for the widths of the last row (usually the row width is specified on normal rows).
                            SetLastTableRowWidth(stackTableRowCell);

                            // Pops the font level pushed at the table start.
                            fontAttributesFollower.EndObject();

                            tableNestLevel--;

                            // Pops row and cell entries down to this table's -1/-1 entry, then
                            // pops that entry too. For [table, row 0, cell 0, cell 1] the two
                            // cells and the row go first, then the table entry; an enclosing
                            // table's entries stay.
                            while (stackTableRowCell.Peek().Row != -1 || stackTableRowCell.Peek().Column != -1)
                            {
                                stackTableRowCell.Pop();
                            }

                            stackTableRowCell.Pop();

                            // Any text-anchored floating state ends with the table.
                            boolHandlingTable = false;
                        }

                        break;
                    }
                    #endregion

                    #region w:tblPr
                    // Table properties are read in a nested loop for the caption, property changes
                    // and positioning.
                    case "w:tblPr":
                    {
                        if (xmlReader.NodeType != XmlNodeType.Element ||
                            xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        // Starts at 1 for the w:tblPr just read.
                        int tblPrDepth = 1; // It's the first cycle and nothing else is done regarding depth.

                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Whitespace)
                            {
                                continue;
                            }

                            #region where we find all the relevant tags

                            switch (xmlReader.Name)
                            {
                                // The caption is stored on the entry on top of the stack; rows and
                                // cells created later copy the caption from the entry below them.
                                case "w:tblCaption":

                                    #region Parse table caption
                                    string tableCaption;

                                    if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        tableCaption = xmlReader.GetAttribute("w:val");

                                        if (string.IsNullOrEmpty(tableCaption))
                                        {
                                            break;
                                        }

                                        stackTableRowCell.Peek().TableCaption = tableCaption;
                                     }
                                    #endregion

                                    break;
                                case "w:tblPr":

                                    #region Handle w:tblPr open and closing context
                                    if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                                    {
                                        tblPrDepth++;
                                    }
                                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                                    {
                                        tblPrDepth--;

                                        // At zero the loop ends, and the flag is reset below so
                                        // the main loop continues.
                                        if (tblPrDepth == 0)
                                        {
                                            boolReadPending =
                                                true;

                                            break;
                                        }  
                                    }
                                    #endregion

                                    break;

                                case "w:tblPrChange":

                                    #region Track Change Handling for table properties.
                                    // Between these tags the w:tblpPr describes earlier properties
                                    // and is ignored.
                                    if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        boolAddingPropertyChange = true;
                                    }
                                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                                    {
                                        boolAddingPropertyChange = false;
                                    }
                                    #endregion
                                    break;

                                case "w:tblpPr":

                                    #region Handle Text Wrapping
                                    
                                    // Only a current w:tblpPr with vertAnchor "text" sets
                                    // boolHandlingTable.
                                    if (xmlReader.NodeType == XmlNodeType.Element &&
                                        !(boolAddingPropertyChange) && xmlReader.GetAttribute("w:vertAnchor") == "text")
                                    {
                                        boolHandlingTable = true;
                                    }
                                    #endregion
                                    break;

                                default:
                                    break;
                            }

                            if (boolReadPending)
                            {
                                boolReadPending = false;

                                break;
                            }
                            #endregion
                        }

                        boolReadPending = false;

                        break;
                    }
                    #endregion


                    #region w:tr
                    // The row start pushes a row entry; the row end stores one extra paragraph for
                    // the row with its table cell data.
                    case "w:tr":
                    {
                        if (boolBlockingText)
                        {
                            break;
                        }

                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // SetLastTableRowWidth runs on the stack before the next row is
                            // pushed.
                            SetLastTableRowWidth(stackTableRowCell);
                            // The row entry takes the parent, id and caption from the entry on
                            // top, with Row one higher and Column -1. The first row follows the
                            // table entry (Row -1) and gets Row 0; the next follows a row-0 cell
                            // and gets Row 1.
                            stackTableRowCell.Push(new TableCell(stackTableRowCell.Peek().ParentCell, boolTableHeader,
                                stackTableRowCell.Peek().TableId,
                                stackTableRowCell.Peek().TableCaption, stackTableRowCell.Peek().Row + 1, -1));
                        }
                        else if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            // The row end becomes its own paragraph. If the last cell's paragraphs
                            // were committed, the builder holds only this Characters.ParagraphEnd.
                            stringBuilderCurrent.Append(Characters.ParagraphEnd);

                            EStoryType eStoryTypeCurrent =
                                boolForceStoryType == true ? forcedStoryType : storyTypeCurrent;

                            // Add throws if this index already has a story type.
                            mapData.MapStoryType.Add(lastParagraph, eStoryTypeCurrent);

                            if (!mapStoryParagraphIndexCorrection.ContainsKey(eStoryTypeCurrent))
                            {
                                mapStoryParagraphIndexCorrection[eStoryTypeCurrent] = lastParagraph;
                            }

                            lstParagraphIndexsInCell.Add(lastParagraph);

                            // Add throws if the key is already present; lastParagraph is advanced
                            // by one only, not past used keys.
                            returnValue.Add(lastParagraph, stringBuilderCurrent.ToString());

                            stringBuilderCurrent.Clear();

                            // The row-end paragraph gets a TableCell whose first argument is the
                            // entry on top, with that entry's row and column, and a final true.
                            mapData.MapTableCells.Add(lastParagraph,
                                new TableCell(stackTableRowCell.Peek(), boolTableHeader,
                                    stackTableRowCell.Peek().TableId,
                                    stackTableRowCell.Peek().TableCaption, stackTableRowCell.Peek().Row,
                                    stackTableRowCell.Peek().Column, true));

                            // The header flag covers one row.
                            boolTableHeader = false;

                            lastParagraph++;
                        }

                        break;
                    }
                    #endregion

                    #region w:trPr
                    // Row properties are read only for w:tblHeader; the loop stops at that element
                    // or at the w:trPr end, and any later children go through the main switch.
                    case "w:trPr":

                    {
                        if (xmlReader.NodeType != XmlNodeType.Element ||
                            xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Whitespace)
                            {
                                continue;
                            }

                            #region Where relevant properties may live
                            switch (xmlReader.Name)
                            {
                                case "w:tblHeader":

                                    #region Table Header
                                    // Marks this row, and the cells created after it, as header
                                    // cells.
                                    boolTableHeader = true;

                                    boolReadPending = true;

                                    #endregion
                                    break;

                                case "w:trPr":

                                    #region Breaks the execution of the context
                                    // The end tag, or an empty w:trPr, ends the loop.
                                    if (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)
                                    {
                                        // There's no other relevant tags in this context aside of the table header, break and back.

                                        boolReadPending = true;
                                    }
                                    #endregion

                                    break;
                            }

                            if (boolReadPending)
                            {
                                boolReadPending = false;

                                break;
                            }
                            #endregion
                        }

                        // Cleared so the main loop does not stop here.
                        boolReadPending = false;

                        break;
                    }
                    #endregion

                    #region w:tc
                    // The cell start pushes a cell entry; the cell end clears hidden flags and
                    // closes any paragraph that was suppressed as hidden.
                    case "w:tc":
                    {
                        if (boolBlockingText)
                        {
                            break;
                        }

                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // A w:tc with no open table is ignored.
                            if (stackTableRowCell.Count <= 0)
                            {
                                break;
                            }

                            // Column is one higher than the entry on top: the first cell after a
                            // row entry (Column -1) gets 0, the next cell 1.
                            stackTableRowCell.Push(new TableCell(stackTableRowCell.Peek().ParentCell, boolTableHeader,
                                stackTableRowCell.Peek().TableId,
                                stackTableRowCell.Peek().TableCaption, stackTableRowCell.Peek().Row,
                                stackTableRowCell.Peek().Column + 1));
                        }
                        else if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            // Hidden state does not carry over into the next cell.
                            if (boolVanishText)
                            {
                                boolVanishText = false;
                            }

                            if (boolVanish)
                            {
                                boolVanish = false;
                            }

                            // A hidden paragraph kept back in this cell is closed now, so the
                            // cell's text is not joined to the next cell.
                            if (boolTableHandled)
                            {
                                boolTableHandled = false;

                                boolShowParagraphMarker = true;
                            }
                        }

                        break;
                    }
                    #endregion

                    #region w:sym
                    // Adds the symbol character itself to the text and records its font and code
                    // in MapSymbols.
                    case "w:sym":
                    {
                        // Hidden symbols with hidden text not shown skip the rest of the
                        // iteration.
                        if (boolVanishText == true && boolShowHiddenText == false) // Means to continue the loop.
                        {
                            continue;
                        }

                        if (boolBlockingText)
                        {
                            break;
                        }
                        string symbolKey = xmlReader.GetAttribute("w:font");

                        string symbolCharacterCode = xmlReader.GetAttribute("w:char");

                        // w:char is hexadecimal, so "0041" gives the character with code 0x41;
                        // int.Parse throws if the attribute is missing or not hexadecimal.
                        char symbolTmpValue =
                            (char) int.Parse(symbolCharacterCode, System.Globalization.NumberStyles.AllowHexSpecifier);

                        // Formatting and field-code marks are recorded at this offset before the
                        // character is appended.
                        int characterIndex = stringBuilderCurrent.Length;

                        // StoreFormattingForCharacter writes the current formatting for one
                        // character offset into all the per-character maps.
                        StoreFormattingForCharacter(mapData.MapFontEffect, mapData.MapFontStyle,
                            mapData.MapFontUnderlineStyle,
                            mapData.MapTrackChanges, fontAttributesFollower, lastParagraph,
                            characterIndex, styleFontColor, styleFontHightlight,
                            styleFontSize, styleFontSizeComplexScript, trackChangesFollower,
                            GetHyperlinkState(hyperlinkStarted, localContent, styleFontThemeColor),
                            mapData.MapHyperlinks, mapData.MapColor, mapData.MapHighlight,
                            mapData.MapFontSize, mapData.MapFontSizeComplexScript);

                        // A symbol inside an open field counts as field-code text for one
                        // position.
                        if (fieldCodesFollower.HasFieldCodes)
                        {
                            MarkFieldCodeText(mapData.MapFieldCodeText, fieldCodesFollower.FieldCodes, lastParagraph,
                                characterIndex, characterIndex + 1);
                        }

                        stringBuilderCurrent.Append(symbolTmpValue);

                        if (mapData.MapSymbols.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapSymbols.Add(lastParagraph, new Dictionary<int, Symbol>());
                        }

                        // The symbol's offset is the character just appended.
                        mapData.MapSymbols[lastParagraph].Add(stringBuilderCurrent.Length - 1,
                            new Symbol(symbolKey, symbolCharacterCode, false));

                        break;
                    }
                    #endregion
                    
                    #region w:br
                    // Adds a line or page break character, with rules for field codes and hidden
                    // text.
                    case "w:br":
                    {
                        // Inside a MergeFormat field the break becomes the field's instruction
                        // text and adds no character.
                        if (fieldCodesFollower.HasFieldCodes && fieldCodesFollower.FieldCode == EFieldCode.MergeFormat)
                        {
                            fieldCodesFollower.InstrText = Characters.SoftLineBreak.ToString();

                            continue;
                        }

                        // Hidden breaks with hidden text not shown are skipped.
                        if (boolVanishText == true && boolShowHiddenText == false)
                        {
                            // Means to continue the loop.
                            continue;
                        }

                        // Before the separator a break is part of the instruction and adds
                        // nothing.
                        if (fieldCodesFollower.HasFieldCodes && !fieldCodesFollower.AfterSeparator)
                        {
                            // The line brakes inside a field code are not considered, the instruction is displayed instead.
                            continue;
                        }

                        if (boolBlockingText)
                        {
                            break;
                        }

                        // Formatting is recorded for the offset the break character will take.
                        StoreFormattingForCharacter(mapData.MapFontEffect, mapData.MapFontStyle,
                            mapData.MapFontUnderlineStyle,
                            mapData.MapTrackChanges, fontAttributesFollower, lastParagraph,
                            stringBuilderCurrent.Length, styleFontColor, styleFontHightlight,
                            styleFontSize, styleFontSizeComplexScript, trackChangesFollower,
                            GetHyperlinkState(hyperlinkStarted, localContent, styleFontThemeColor),
                            mapData.MapHyperlinks, mapData.MapColor, mapData.MapHighlight,
                            mapData.MapFontSize, mapData.MapFontSizeComplexScript);

                        // Only w:type "page" (any case) gives a form feed; a missing type and
                        // every other type give Characters.LineBrake.
                        string strType = xmlReader.GetAttribute("w:type");

                        if (string.IsNullOrEmpty(strType) ||
                            string.Compare(strType, "page", StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            stringBuilderCurrent.Append(Characters.LineBrake);

                            break;
                        }

                        stringBuilderCurrent.Append('\f');

                        break;
                    }
                    #endregion

                    #region w:tab
                    // Adds a tab character with its formatting, unless hidden, blocked or inside
                    // most field codes.
                    case "w:tab":
                    {
                        if (boolVanishText == true && boolShowHiddenText == false)
                        {
                            // Means to continue the loop.
                            continue;
                        }

                        // Inside a field a tab is kept only for EQ, MacroButton, AutoNum or
                        // GoToButton fields.
                        if (boolBlockingText || (fieldCodesFollower.HasFieldCodes &&
                                                 !fieldCodesFollower.FieldCodesEnum.Contains(
                                                     EFieldCode.EQ) &&
                                                 !fieldCodesFollower.FieldCodesEnum.Contains(
                                                     EFieldCode.MacroButton) &&
                                                 !fieldCodesFollower.FieldCodesEnum.Contains(
                                                     EFieldCode.AutoNum) &&
                                                 !fieldCodesFollower.FieldCodesEnum.Contains(
                                                     EFieldCode.GoToButton)))
                        {
                            break;
                        }

                        int index = stringBuilderCurrent.Length;

                        StoreFormattingForCharacter(mapData.MapFontEffect, mapData.MapFontStyle,
                            mapData.MapFontUnderlineStyle,
                            mapData.MapTrackChanges, fontAttributesFollower, lastParagraph,
                            index, styleFontColor, styleFontHightlight,
                            styleFontSize, styleFontSizeComplexScript, trackChangesFollower,
                            GetHyperlinkState(hyperlinkStarted, localContent, styleFontThemeColor),
                            mapData.MapHyperlinks, mapData.MapColor, mapData.MapHighlight,
                            mapData.MapFontSize, mapData.MapFontSizeComplexScript);

                        // A tab inside a kept field is marked as field-code text for one position.
                        if (fieldCodesFollower.HasFieldCodes)
                        {
                            MarkFieldCodeText(mapData.MapFieldCodeText, fieldCodesFollower.FieldCodes, lastParagraph,
                                index, index + 1);
                        }

                        stringBuilderCurrent.Append('\t');

                        break;
                    }
                    #endregion

                    #region w:fldChar
                    // Handles complex field boundaries (begin, separate, end) and marks word
                    // boundaries at their offsets.
                    case "w:fldChar":
                    {
                        string stringPayloadW_fldChar = xmlReader.GetAttribute("w:fldCharType");

                        switch (stringPayloadW_fldChar)
                        {
                            // Field start: the current offset is added to MapNewWords so counting
                            // sees a boundary there.
                            case "begin":
                            {
                                int index = stringBuilderCurrent.Length;

                                if (mapData.MapNewWords.ContainsKey(lastParagraph) == false)
                                {
                                    mapData.MapNewWords.Add(lastParagraph, new HashSet<int>());
                                }

                                mapData.MapNewWords[lastParagraph].Add(index);
                                
                                // Marking Field Codes text makes possible to count in different ways, inclusive taking off one or more of them.
                                // fldLock
                                string stringPayloadW_fldLock = xmlReader.GetAttribute("w:fldLock");
                                // The field starts at Length - 1, the last character before it (-1
                                // for an empty paragraph); w:fldLock "1" marks it locked.
                                fieldCodesFollower.StartFieldCode(lastParagraph, stringBuilderCurrent.Length - 1,
                                    !string.IsNullOrEmpty(stringPayloadW_fldLock) &&
                                    stringPayloadW_fldLock == "1");

                                break;
                            }

                            case "separate":
                            {
                                // From here on the field's text is its result, not its
                                // instruction.
                                fieldCodesFollower.AfterSeparator = true;

                                break;
                            }
                            // Field end: a boundary is added at the current offset, a MergeFormat
                            // field goes to RawFields through AddField, and the innermost field is
                            // closed.
                            case "end":
                            {
                                int index = stringBuilderCurrent.Length;

                                if (mapData.MapNewWords.ContainsKey(lastParagraph) == false)
                                {
                                    mapData.MapNewWords.Add(lastParagraph, new HashSet<int>());
                                }

                                mapData.MapNewWords[lastParagraph].Add(index);

                                switch (fieldCodesFollower.FieldCode)
                                {
                                    case EFieldCode.MergeFormat:
                                    {
                                        AddField(mapData.RawFields, fieldCodesFollower);
                                        break;
                                    }
                                }

                                fieldCodesFollower.EndFieldCode();

                                break;
                            }
                        }

                        break;
                    }
                    #endregion

                    #region w:fldData
                    // Field data content blocks text until its end tag.
                    case "w:fldData":
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            boolBlockingText = true;

                            // The follower is told that the field carries field data.
                            fieldCodesFollower.FldData = true;

                            break;
                        }

                        if (xmlReader.NodeType != XmlNodeType.EndElement)
                        {
                            break;
                        }

                        // Only the end tag clears the block; other node types leave it as it is.
                        boolBlockingText = false;

                        break;
                    }
                    #endregion

                    #region w:fldSimple
                    // A simple field is opened at its start tag and closed either at once (DATE)
                    // or at its own end tag.
                    case "w:fldSimple":
                    {
                        // Simple field codes do not expose how they are closed (the exact location), only how they start and some attributes that affect the behavior.
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // The start offset is added to MapNewWords as a boundary.
                            int index = stringBuilderCurrent.Length;

                            // Need to be marked (second time)
                            if (mapData.MapNewWords.ContainsKey(lastParagraph) == false)
                            {
                                mapData.MapNewWords.Add(lastParagraph, new HashSet<int>());
                            }

                            mapData.MapNewWords[lastParagraph].Add(index);

                            // instr
                            string stringPayloadW_instr = xmlReader.GetAttribute("w:instr");

                            // Without w:instr no field is opened, and the Id check at the end tag
                            // leaves other open fields alone.
                            if (string.IsNullOrEmpty(stringPayloadW_instr))
                            {
                                break;
                            }

                            string tmpInstr = stringPayloadW_instr.Trim();

                            // fldLock
                            string stringPayloadW_fldLock = xmlReader.GetAttribute("w:fldLock");

                            fieldCodesFollower.StartFieldCode(lastParagraph, stringBuilderCurrent.Length - 1, !string.IsNullOrEmpty(stringPayloadW_fldLock) && stringPayloadW_fldLock == "1");
                            fieldCodesFollower.InstrText = tmpInstr;
                            // A simple field has no separator; all its text is result text.
                            fieldCodesFollower.AfterSeparator = true;

                            // Stores the id and advances the counter; the end tag closes the field
                            // only if its Id is the counter minus one.
                            fieldCodesFollower.Id = numberingElementReferenceDefinition++;

                            // REF fields get a reference numbering element, starting at the
                            // current length and decoded from the instruction.
                            if (tmpInstr.StartsWith("REF", StringComparison.InvariantCultureIgnoreCase))
                            {
                                fieldCodesFollower.NumberingElement = new NumberingElement(
                                    ENumberingObjectType.ReferenceList,
                                    referenceOtherId++)
                                {
                                    ElementStart = stringBuilderCurrent.Length
                                };

                                DecodeReferenceDefinition(fieldCodesFollower.NumberingElement, fieldCodesFollower.InstrText);

                                break;
                            }

                            // Fields other than DATE stay open until the end tag; a field
                            // containing "DATE" (any case) is closed at once, so its text is not
                            // marked as field result.
                            if (!tmpInstr.ToUpper().Contains("DATE"))
                            {
                                break;
                            }

                            fieldCodesFollower.EndFieldCode();

                            break;
                        }

                        if (xmlReader.NodeType != XmlNodeType.EndElement)
                        {
                            break;
                        }

                        // End tag: a boundary is added at the offset after the result text.
                        int index_ = stringBuilderCurrent.Length;

                        if (mapData.MapNewWords.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapNewWords.Add(lastParagraph, new HashSet<int>());
                        }

                        mapData.MapNewWords[lastParagraph].Add(index_);

                        // Closes the field only if it is the last one opened by w:fldSimple; for
                        // example, with ids 0, 1 and 2 handed out, only Id 2 is closed.
                        if (!fieldCodesFollower.HasFieldCodes || fieldCodesFollower.Id != numberingElementReferenceDefinition - 1)
                        {
                            break;
                        }

                        fieldCodesFollower.EndFieldCode();

                        break;
                    }
                    #endregion

                    #region w:instrText
                    // While this flag is set, text nodes are treated as field instructions.
                    case "w:instrText":
                    case "w:delInstrText":
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            fieldCodesFollower.IsInstrText = true;

                            break;
                        }

                        fieldCodesFollower.IsInstrText = false;

                        break;
                    }
                    #endregion
                    
                    #region w:vanish
                    // A w:vanish reaching the main switch hides the paragraph unless its value is
                    // exactly "0".
                    case "w:vanish":
                    {
                        string valueVanish = xmlReader.GetAttribute("w:val");

                        if (!string.IsNullOrEmpty(valueVanish) &&
                            string.Compare(valueVanish, "0", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            break;
                        }

                        boolVanish = true;

                        break;
                    }
                    #endregion
                    
                    #region w:binData
                    // Binary data content is kept out of the text.
                    case "w:binData":
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            boolBinData = true;

                            break;
                        }

                        boolBinData = false;

                        break;
                    }
                    #endregion
                    
                    #region w:softHyphen
                    // Adds Characters.HyphenSoft with formatting, unless hidden, inside binary or
                    // field data, or not a start tag.
                    case "w:softHyphen":
                    {
                        if (boolVanishText == true && boolShowHiddenText == false) // Means to continue the loop.
                        {
                            continue;
                        }

                        if (boolBinData || boolBlockingText || xmlReader.NodeType != XmlNodeType.Element)
                        {
                            break;
                        }

                        // Formatting is recorded at the offset the hyphen will take.
                        int index = stringBuilderCurrent.Length;

                        StoreFormattingForCharacter(mapData.MapFontEffect, mapData.MapFontStyle,
                            mapData.MapFontUnderlineStyle,
                            mapData.MapTrackChanges, fontAttributesFollower, lastParagraph,
                            index, styleFontColor, styleFontHightlight,
                            styleFontSize, styleFontSizeComplexScript, trackChangesFollower,
                            GetHyperlinkState(hyperlinkStarted, localContent, styleFontThemeColor),
                            mapData.MapHyperlinks, mapData.MapColor, mapData.MapHighlight,
                            mapData.MapFontSize, mapData.MapFontSizeComplexScript);

                        // Inside a field the hyphen is marked as field-code text.
                        if (fieldCodesFollower.HasFieldCodes)
                        {
                            MarkFieldCodeText(mapData.MapFieldCodeText, fieldCodesFollower.FieldCodes, lastParagraph,
                                index, index + 1);
                        }

                        stringBuilderCurrent.Append(Characters.HyphenSoft);

                        break;
                    }
                    #endregion

                    #region w:noBreakHyphen
                    // Adds Characters.HyphenH under the same rules as a soft hyphen.
                    case "w:noBreakHyphen":
                    {
                        if (boolVanishText == true && boolShowHiddenText == false)
                        {
                            // Means to continue the loop.
                            continue;
                        }

                        if (boolBinData || boolBlockingText || xmlReader.NodeType != XmlNodeType.Element)
                        {
                            break;
                        }

                        int index = stringBuilderCurrent.Length;

                        StoreFormattingForCharacter(mapData.MapFontEffect, mapData.MapFontStyle,
                            mapData.MapFontUnderlineStyle,
                            mapData.MapTrackChanges, fontAttributesFollower, lastParagraph,
                            index, styleFontColor, styleFontHightlight,
                            styleFontSize, styleFontSizeComplexScript, trackChangesFollower,
                            GetHyperlinkState(hyperlinkStarted, localContent, styleFontThemeColor),
                            mapData.MapHyperlinks, mapData.MapColor, mapData.MapHighlight,
                            mapData.MapFontSize, mapData.MapFontSizeComplexScript);

                        if (fieldCodesFollower.HasFieldCodes)
                        {
                            MarkFieldCodeText(mapData.MapFieldCodeText, fieldCodesFollower.FieldCodes, lastParagraph,
                                index, index + 1);
                        }

                        stringBuilderCurrent.Append(Characters.HyphenH);

                        break;
                    }
                    #endregion
                    
                    #region w:sdtPr, w:sdtEndPr
                    // Content control information
                    case "w:sdtPr":
                    // Content control properties push a level at the start tag and pop it at the
                    // end tag, so nodes inside them are skipped.
                    case "w:sdtEndPr":
                    {
                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            contentControlPartsFollower.EndObject();
                            break;
                        }

                        // Empty elements push nothing and so need no pop.
                        if (xmlReader.NodeType != XmlNodeType.Element ||
                            xmlReader.IsEmptyElement)
                        {
                            break;
                        }

                        if (string.Compare(xmlReader.Name, "w:sdtPr",
                                StringComparison.OrdinalIgnoreCase) ==
                            0)
                        {
                            contentControlPartsFollower.NewObject(EControlControlParts.SdtPr, true);
                        }
                        else if (string.Compare(xmlReader.Name, "w:sdtEndPr",
                                     StringComparison.OrdinalIgnoreCase) ==
                                 0)
                        {
                            contentControlPartsFollower.NewObject(EControlControlParts.SdtEndPr, true);
                        }

                        break;
                    }

                    #endregion

                    #region w:sectPr
                    case "w:sectPr":
                    {
                        // Section properties outside w:pPr; a true result from Process_sectPr
                        // stays pending after the switch and ends the main loop.
                        boolReadPending = Process_sectPr(xmlReader, boolReadPending, mapSections, mapHeaderFooterDocument, ref pageNumber);

                        UpdateMapDocumentSection(mapSectionDocument, mapSections);
                        break;
                    }
                    #endregion
                    // Text between the start and end tags is hyperlink text, subject to
                    // GetHyperlinkState.
                    case "w:hyperlink":
                    #region w:hyperlink
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            hyperlinkStarted = true;

                            break;
                        }

                        if (xmlReader.NodeType != XmlNodeType.EndElement)
                        {
                            break;
                        }

                        hyperlinkStarted = false;

                        break;
                    }
                    #endregion

                    #region w:hdr, w:ftr, w:sdt, w:sdtContent
                    // These containers add nothing themselves; their children are handled as they
                    // are read.
                    case "w:hdr":                    
                    case "w:ftr":
                    // The w:ins w:del and other content are handled on the root, this is content that uses the content control wrappers.
                    case "w:sdt":
                    case "w:sdtContent":
                    #endregion
                        break;


                    // Text nodes: applies field-code, hidden-text and symbol rules, records
                    // per-character formatting for the offsets the text will take, then appends
                    // it.
                    default:
                    {
                        #region default content Container
                        // Text is dropped inside binary or field data, and when the track-changes
                        // follower marks the current annotation as ignored.
                        if (boolBinData || boolBlockingText ||
                            (trackChangesFollower.Attributes != null && trackChangesFollower.Attributes.IsIgnore))
                        {
                            break;
                        }

                        // Only text and significant whitespace add characters; other unknown nodes
                        // are read past.
                        if (xmlReader.NodeType != XmlNodeType.Text &&
                            xmlReader.NodeType != XmlNodeType.SignificantWhitespace)
                        {
                            break;
                        }

                        // Reference text replaces the Characters.Footnote mark: with "abc" plus
                        // the mark and text "1", the mark is removed and "1" takes its offset.
                        if ((boolFootnoteReference || boolEndnoteReference) &&
                            (stringBuilderCurrent.Length > 0 &&
                             stringBuilderCurrent.ToString()[stringBuilderCurrent.Length - 1] ==
                             Characters.Footnote) &&
                            xmlReader.Value.Trim().Length > 0)
                        {
                            // The reference carries its own text, so the placeholder character is dropped.
                            stringBuilderCurrent.Remove(stringBuilderCurrent.Length - 1, 1);
                        }

                        // Field text is split into instruction and result, depending on
                        // boolShowFieldCodes and the field type.
                        if (fieldCodesFollower.HasFieldCodes)
                        {
                            if (fieldCodesFollower.IsInstrText == true)
                            {
                                // Instruction text is passed to the follower before any decision
                                // below.
                                fieldCodesFollower.InstrText = xmlReader.Value;
                            }

                            // Text inside a field nested in a quote field is skipped.
                            if (fieldCodesFollower.HasParentQuoteFieldCode())
                            {
                                continue;
                            }

                            // Field codes shown: the instruction is wrapped in
                            // Characters.FieldCodeStart and Characters.FieldCodeEnd, and only the
                            // text between them is marked as field code. With length 10 and " PAGE
                            // ", the start mark goes at 10, the text at 11 to 16, and the end mark
                            // at 17.
                            if (boolShowFieldCodes)
                            {
                                if (fieldCodesFollower.IsInstrText == true && fieldCodesFollower.AfterSeparator == false && boolVanishText == false)
                                {
                                    // Track-change and bookmark data are recorded before each of
                                    // the three appends, so each mark and the text get entries at
                                    // their own offsets.
                                    MarkTrackChanges(mapData.MapTrackChanges, trackChangesFollower, lastParagraph,
                                        stringBuilderCurrent);

                                    AddBookmarkInfo(xmlReader, mapData.MapBookmarks, mapBookmarkProperties,
                                        lastParagraph, stringBuilderCurrent);

                                    stringBuilderCurrent.Append(Characters.FieldCodeStart);

                                    int startIndex = stringBuilderCurrent.Length;

                                    MarkTrackChanges(mapData.MapTrackChanges, trackChangesFollower, lastParagraph,
                                        stringBuilderCurrent);

                                    AddBookmarkInfo(xmlReader, mapData.MapBookmarks, mapBookmarkProperties,
                                        lastParagraph, stringBuilderCurrent);

                                    stringBuilderCurrent.Append(xmlReader.Value);

                                    int endIndex = stringBuilderCurrent.Length;

                                    // Marks the instruction span, start inclusive and end
                                    // exclusive.
                                    MarkFieldCodeText(mapData.MapFieldCodeText, fieldCodesFollower.FieldCodes,
                                        lastParagraph, startIndex, endIndex);

                                    MarkTrackChanges(mapData.MapTrackChanges, trackChangesFollower, lastParagraph,
                                        stringBuilderCurrent);

                                    AddBookmarkInfo(xmlReader.Value + Characters.FieldCodeEnd,
                                        mapData.MapBookmarks, mapBookmarkProperties, lastParagraph,
                                        stringBuilderCurrent);

                                    stringBuilderCurrent.Append(Characters.FieldCodeEnd);
                                }
                            }
                            else if (fieldCodesFollower.IsInstrText &&
                                fieldCodesFollower.FieldCode == EFieldCode.ListNum)
                            {
                                // LISTNUM: the instruction is decoded, the rest of the field is
                                // read ahead, and a numbering element is stored and shown as
                                // Characters.FieldCodeEnd.
                                NumberingElement listnumNumberingElement = new NumberingElement(ENumberingObjectType.ListNumList,
                                    -1);

                                DecodeListNumDefinition(listnumNumberingElement,
                                    fieldCodesFollower.InstrText);

                                // Levels above MAX_LIST_LEVEL discard the element, so the field
                                // adds no numbering.
                                int listnumFieldLevel = 0;

                                if (!string.IsNullOrEmpty(listnumNumberingElement.ListNumLevel) &&
                                    int.TryParse(listnumNumberingElement.ListNumLevel, out listnumFieldLevel))
                                {
                                    // Clear any overwrite of a listnum level beyond the 0-8 range
                                    if (listnumFieldLevel > MAX_LIST_LEVEL)
                                    {
                                        listnumNumberingElement = null;
                                    }
                                }

                                // Reads ahead to the field end; result text between separate and
                                // end is read but not appended, because w:t has no case here.
                                while (xmlReader.Read())
                                {
                                    // Check whitespace
                                    if (xmlReader.NodeType == XmlNodeType.Whitespace)
                                    {
                                        continue;
                                    }

                                    switch (xmlReader.Name)
                                    {
                                        case "w:instrText":
                                            // Later instruction pieces before the separator are
                                            // decoded too.
                                            if (fieldCodesFollower.AfterSeparator || xmlReader.NodeType != XmlNodeType.Element)
                                            {
                                                break;
                                            }

                                            // For an element node Value is empty, so the reader
                                            // steps onto its text child before the instruction is
                                            // taken.
                                            if (string.IsNullOrEmpty(xmlReader.Value))
                                            {
                                                xmlReader.Read();
                                            }

                                            fieldCodesFollower.InstrText = xmlReader.Value;

                                            if (listnumNumberingElement == null)
                                            {
                                                break;
                                            }

                                            // Decodes again with the follower's InstrText after
                                            // the assignment, and checks the level limit once
                                            // more.
                                            DecodeListNumDefinition(listnumNumberingElement, fieldCodesFollower.InstrText);

                                            listnumFieldLevel = 0;

                                            if (!string.IsNullOrEmpty(listnumNumberingElement.ListNumLevel) &&
                                                int.TryParse(listnumNumberingElement.ListNumLevel, out listnumFieldLevel) &&
                                                listnumFieldLevel > MAX_LIST_LEVEL)
                                            {
                                                listnumNumberingElement = null;
                                            }

                                            break;
                                        case "w:fldChar":

                                            string stringPayloadW_fldChar = xmlReader.GetAttribute("w:fldCharType");

                                            switch (stringPayloadW_fldChar)
                                            {
                                                case "separate":
                                                    fieldCodesFollower.AfterSeparator = true;
                                                    break;
                                                // Field end: unless hidden, the boundary is marked
                                                // and ProcessListnum computes the number at this
                                                // offset with the shared counters and list context.
                                                case "end":
                                                {
                                                    if (!boolVanishText)
                                                    {
                                                        int index = stringBuilderCurrent.Length;

                                                        if (mapData.MapNewWords.ContainsKey(lastParagraph) == false)
                                                        {
                                                            mapData.MapNewWords.Add(lastParagraph,
                                                                new HashSet<int>());
                                                        }

                                                        mapData.MapNewWords[lastParagraph].Add(index);

                                                        // The restart and override tables are loaded on
                                                        // first need, as elsewhere.
                                                        if (allLvlRestart == null)
                                                        {
                                                            allLvlRestart = numberingData.GetAllLevelRestart();
                                                        }

                                                        if (allLvlOverwrite == null)
                                                        {
                                                            allLvlOverwrite = numberingData.GetAllLevelOverwrite();
                                                        }
                                                        
                                                        ProcessListnum(listnumNumberingElement, mapParagraphCounter, allLvlRestart, allLvlOverwrite, mapParagraphNumberings,
                                                            index, counterParagraph, lastParagraph, ref numIdParagraph, ref ilvlParagraph, hashsetNumberingKeywords,
                                                            numberingData);
                                                    }

                                                    // The field is closed whether or not it was hidden,
                                                    // and the pending flag ends the read-ahead.
                                                    fieldCodesFollower.EndFieldCode();

                                                    boolReadPending = true;
                                                    break;
                                                }
                                            }

                                            break;

                                        // Bookmarks met during the read-ahead are still recorded
                                        // at the current offset.
                                        case "w:bookmarkStart":

                                            XmlParserData.ProcessBookmarkStart(xmlReader, lastParagraph,
                                                stringBuilderCurrent.Length,
                                                mapBookmarkProperties, bookmarksHelper);

                                            break;

                                        case "w:bookmarkEnd":

                                            XmlParserData.ProcessBookmarkEnd(xmlReader, returnValue,
                                                mapData.MapBookmarks, lastParagraph,
                                                stringBuilderCurrent.Length, mapBookmarkProperties, boolParagraphStarted,
                                                (stackTableRowCell.Count > 0));
                                            break;
                                    }

                                    // Consumed here so the main loop does not stop as well.
                                    if (boolReadPending)
                                    {
                                        boolReadPending = false;

                                        break;
                                    }
                                }

                                // A hidden LISTNUM adds no numbering and no character.
                                if (boolVanishText)
                                {
                                    continue;
                                }

                                // Only elements with a pattern are stored, keyed by ElementStart;
                                // Dictionary.Add throws on a repeated start.
                                if (listnumNumberingElement != null && !string.IsNullOrEmpty(listnumNumberingElement.Pattern))
                                {
                                    if (mapParagraphNumberings == null)
                                    {
                                        mapParagraphNumberings = new Dictionary<int, NumberingElement>();
                                    }

                                    mapParagraphNumberings.Add(listnumNumberingElement.ElementStart, listnumNumberingElement);
                                }

                                AddBookmarkInfo(xmlReader.Value + Characters.FieldCodeEnd,
                                    mapData.MapBookmarks, mapBookmarkProperties, lastParagraph,
                                    stringBuilderCurrent);

                                // Characters.FieldCodeEnd marks where the LISTNUM number goes in
                                // the text.
                                stringBuilderCurrent.Append(Characters.FieldCodeEnd);

                                // continue skips the text handling below, since this text node was
                                // the instruction.
                                continue;
                            }
                            else if (fieldCodesFollower.IsInstrText && fieldCodesFollower.FieldCode == EFieldCode.Ref && !fieldCodesFollower.Lock)
                            {
                                // ElementStart is the offset where the field result will begin.
                                fieldCodesFollower.NumberingElement = new NumberingElement(ENumberingObjectType.ReferenceList,
                                    referenceOtherId++)
                                {
                                    ElementStart = stringBuilderCurrent.Length
                                };

                                NumberingElement referenceNumberingElement = fieldCodesFollower.NumberingElement;

                                DecodeReferenceDefinition(referenceNumberingElement, fieldCodesFollower.InstrText);

                                // Reads the rest of the instruction; at the separator the result
                                // runs are left to the main loop.
                                while (xmlReader.Read())
                                {
                                    // Check whitespace
                                    if (xmlReader.NodeType == XmlNodeType.Whitespace)
                                    {
                                        continue;
                                    }

                                    // Get instrText and the result text until the separator or the end
                                    switch (xmlReader.Name)
                                    {
                                        case "w:instrText":
                                            if (fieldCodesFollower.AfterSeparator || xmlReader.NodeType != XmlNodeType.Element)
                                            {
                                                break;
                                            }

                                            // Steps from the w:instrText element onto its text,
                                            // whose Value holds the instruction.
                                            if (string.IsNullOrEmpty(xmlReader.Value))
                                            {
                                                xmlReader.Read();
                                            }

                                            fieldCodesFollower.InstrText = xmlReader.Value;

                                            DecodeReferenceDefinition(referenceNumberingElement, fieldCodesFollower.InstrText);

                                            break;
                                        case "w:fldChar":

                                            string stringPayloadW_fldChar2 =
                                                xmlReader.GetAttribute("w:fldCharType");

                                            switch (stringPayloadW_fldChar2)
                                            {
                                                // After the separator the main loop reads the result
                                                // runs; text handling below maps their offsets to
                                                // this element through the follower's
                                                // NumberingElement.
                                                case "separate":
                                                    fieldCodesFollower.AfterSeparator = true;
                                                    boolReadPending = true;
                                                    break;
                                                // A field that ends with no separator is closed here
                                                // with a boundary at the current offset.
                                                case "end":
                                                {
                                                    int index = stringBuilderCurrent.Length;

                                                    if (mapData.MapNewWords.ContainsKey(lastParagraph) == false)
                                                    {
                                                        mapData.MapNewWords.Add(lastParagraph,
                                                            new HashSet<int>());
                                                    }

                                                    mapData.MapNewWords[lastParagraph].Add(index);

                                                    fieldCodesFollower.EndFieldCode();

                                                    boolReadPending = true;
                                                    break;
                                                }
                                            }

                                            break;

                                        // A w:t met before the separator adds to the element's
                                        // Text rather than to the paragraph text.
                                        case "w:t":
                                            if (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)
                                            {
                                                break;
                                            }

                                            xmlReader.Read();

                                            // Empty text and a lone control character are skipped.
                                            if (xmlReader.Value.Length == 0 ||
                                                (xmlReader.Value.Length == 1 && char.IsControl(xmlReader.Value[0])))
                                            {
                                                break;
                                            }

                                            referenceNumberingElement.Text = referenceNumberingElement.Text + xmlReader.Value;

                                            // ElementLength grows by the length of the whole
                                            // accumulated Text each time; pieces "ab" then "c" add
                                            // 2 and then 3.
                                            referenceNumberingElement.ElementLength = referenceNumberingElement.ElementLength + referenceNumberingElement.Text.Length;

                                            break;

                                        // Note references inside the instruction are mapped at the
                                        // current offset, with no mark appended; hidden ones are
                                        // ignored.
                                        case "w:endnoteReference":
                                            if (boolVanishText)
                                            {
                                                break;
                                            }

                                            endnoteCommentId = xmlReader.GetAttribute("w:id");

                                            MapFootnoteEndnoteId(mapAnchors, EStoryType.Endnote, endnoteCommentId, lastParagraph, stringBuilderCurrent.Length);

                                            break;

                                        case "w:footnoteReference":
                                            if (boolVanishText)
                                            {
                                                break;
                                            }

                                            footnoteCommentId = xmlReader.GetAttribute("w:id");

                                            MapFootnoteEndnoteId(mapAnchors, EStoryType.Footnote, footnoteCommentId, lastParagraph, stringBuilderCurrent.Length);

                                            break;

                                        // Bookmarks inside the REF instruction are recorded at the
                                        // current offset.
                                        case "w:bookmarkStart":

                                            XmlParserData.ProcessBookmarkStart(xmlReader, lastParagraph,
                                                stringBuilderCurrent.Length,
                                                mapBookmarkProperties, bookmarksHelper);

                                            break;

                                        case "w:bookmarkEnd":

                                            XmlParserData.ProcessBookmarkEnd(xmlReader, returnValue,
                                                mapData.MapBookmarks, lastParagraph,
                                                stringBuilderCurrent.Length, mapBookmarkProperties, boolParagraphStarted,
                                                (stackTableRowCell.Count > 0));
                                            break;
                                    }

                                    if (boolReadPending)
                                    {
                                        boolReadPending = false;

                                        break;
                                    }
                                }

                                // The instruction text was consumed, so the text handling below is
                                // skipped.
                                continue;
                            }
                            else if (fieldCodesFollower.AfterSeparator == false || fieldCodesFollower.IsInstrText)
                            {
                                // Other field instructions, and text before a separator, add
                                // nothing to the paragraph.
                                continue;
                            }
                        }

                        // Hidden text is added only when boolShowHiddenText is true.
                        if (boolVanishText)
                        {
                            if (boolShowHiddenText == false)
                            {
                                continue;
                            }
                        }
                        else if (string.IsNullOrEmpty(symbolFont) == false &&
                            string.IsNullOrEmpty(symbolCharacter) == false &&
                            xmlReader.Value.Length == 1)
                        {
                            // A single-character text node after a w:sym in run properties is
                            // recorded as that symbol; the indexer replaces any entry already at
                            // this offset.
                            if (mapData.MapSymbols.ContainsKey(lastParagraph) == false)
                            {
                                mapData.MapSymbols.Add(lastParagraph, new Dictionary<int, Symbol>());
                            }

                            mapData.MapSymbols[lastParagraph][stringBuilderCurrent.Length] =
                                new Symbol(symbolFont, symbolCharacter, false);
                        }

                        // Cleared after every text node that gets this far, so a symbol applies to
                        // one text node at most.
                        symbolFont = string.Empty;

                        symbolCharacter = string.Empty;

                        // Each character the text will occupy gets the change type that
                        // GetETrackChangeBasedOnStack gives for the open annotations.
                        if (trackChangesFollower.Attributes != null &&
                            trackChangesFollower.Attributes.TrackChange != ETrackChanges.None)
                        {
                            if (mapData.MapTrackChanges.ContainsKey(lastParagraph) == false)
                            {
                                mapData.MapTrackChanges.Add(lastParagraph,
                                    new Dictionary<int, ETrackChanges>());
                            }

                            ETrackChanges trackChange = trackChangesFollower.GetETrackChangeBasedOnStack();

                            // Offsets run from Length to Length + text length - 1, since the text
                            // is appended only at the end of this case.
                            for (int index = stringBuilderCurrent.Length;
                                index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                                index++)
                            {
                                mapData.MapTrackChanges[lastParagraph][index] = trackChange;
                            }
                        }

                        // Bold and italic are recorded only for styles other than Regular.
                        if (fontAttributesFollower.Attributes != null &&
                            (fontAttributesFollower.Attributes.FontStyle != EFontStyle.Regular))
                        {
                            if (!mapData.MapFontStyle.ContainsKey(lastParagraph))
                            {
                                mapData.MapFontStyle.Add(lastParagraph, new Dictionary<int, EFontStyle>());
                            }

                            for (int index = stringBuilderCurrent.Length;
                                index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                                index++)
                            {
                                mapData.MapFontStyle[lastParagraph][index] =
                                    fontAttributesFollower.Attributes.FontStyle;
                            }
                        }

                        // Underline is recorded only when there is one.
                        if (fontAttributesFollower.Attributes != null &&
                            fontAttributesFollower.Attributes.FontUnderlineStyle != EFontUnderlineStyle.None)
                        {
                            if (!mapData.MapFontUnderlineStyle.ContainsKey(lastParagraph))
                            {
                                mapData.MapFontUnderlineStyle.Add(lastParagraph,
                                    new Dictionary<int, EFontUnderlineStyle>());
                            }

                            for (int index = stringBuilderCurrent.Length;
                                index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                                index++)
                            {
                                mapData.MapFontUnderlineStyle[lastParagraph][index] =
                                    fontAttributesFollower.Attributes.FontUnderlineStyle;
                            }
                        }

                        // Every character gets a font name, chosen per character from
                        // styleFontAttributes by GetFontName.
                        if (mapData.MapFont.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapFont.Add(lastParagraph, new Dictionary<int, string>());
                        }

                        string value = xmlReader.Value;

                        for (int index = stringBuilderCurrent.Length;
                            index < stringBuilderCurrent.Length + value.Length;
                            index++)
                        {
                            mapData.MapFont[lastParagraph][index] =
                                NumberingFactory.GetFontName(styleFontAttributes, value[index - stringBuilderCurrent.Length]);

                            // With a symbol font, each character is also stored as a Symbol with
                            // the font's Ascii name and the character's hex code.
                            if (styleFontAttributes.Symbol == false)
                            {
                                continue;
                            }

                            if (mapData.MapSymbols.ContainsKey(lastParagraph) == false)
                            {
                                mapData.MapSymbols.Add(lastParagraph, new Dictionary<int, Symbol>());
                            }

                            mapData.MapSymbols[lastParagraph][index] =
                                new Symbol(
                                    styleFontAttributes
                                        .Ascii,
                                    FontIq.GetCharHexCode(
                                        value[
                                            index - stringBuilderCurrent.Length]),
                                    false);
                        }

                        // Colour, highlight and both sizes are recorded for every character, even
                        // when the values are empty or zero.
                        if (mapData.MapColor.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapColor.Add(lastParagraph, new Dictionary<int, string>());
                        }

                        for (int index = stringBuilderCurrent.Length;
                            index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                            index++)
                        {
                            mapData.MapColor[lastParagraph][index] = styleFontColor;
                        }

                        if (mapData.MapHighlight.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapHighlight.Add(lastParagraph, new Dictionary<int, string>());
                        }

                        for (int index = stringBuilderCurrent.Length;
                            index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                            index++)
                        {
                            mapData.MapHighlight[lastParagraph][index] =
                                styleFontHightlight;
                        }

                        if (mapData.MapFontSize.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapFontSize.Add(lastParagraph, new Dictionary<int, short>());
                        }

                        for (int index = stringBuilderCurrent.Length;
                            index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                            index++)
                        {
                            mapData.MapFontSize[lastParagraph][index] =
                                styleFontSize;
                        }

                        if (mapData.MapFontSizeComplexScript.ContainsKey(lastParagraph) == false)
                        {
                            mapData.MapFontSizeComplexScript.Add(lastParagraph, new Dictionary<int, short>());
                        }

                        for (int index = stringBuilderCurrent.Length;
                            index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                            index++)
                        {
                            mapData.MapFontSizeComplexScript[lastParagraph][index] =
                                styleFontSizeComplexScript;
                        }

                        // Bookmarks open at this point are given the text about to be appended.
                        AddBookmarkInfo(xmlReader, mapData.MapBookmarks, mapBookmarkProperties, lastParagraph,
                            stringBuilderCurrent);

                        // Note reference text: with no note element started in this call the id is
                        // mapped over the text's range; inside a note the range is added to that
                        // note's anchor.
                        if (boolFootnoteReference == true)
                        {
                            if (footnoteCommentAnchor == null)
                            {
                                MapFootnoteEndnoteId(mapAnchors, EStoryType.Footnote, footnoteCommentId,
                                    lastParagraph, stringBuilderCurrent.Length,
                                    stringBuilderCurrent.Length + xmlReader.Value.Length);
                            }
                            else
                            {
                                AddAnchor(mapData.MapParagraphStoryTypeElementIndexes, lastParagraph,
                                    stringBuilderCurrent.Length, stringBuilderCurrent.Length + xmlReader.Value.Length,
                                    footnoteCommentAnchor);
                            }
                        }

                        // Same rule for endnote references.
                        if (boolEndnoteReference == true)
                        {
                            if (endnoteCommentAnchor == null)
                            {
                                MapFootnoteEndnoteId(mapAnchors, EStoryType.Endnote, endnoteCommentId, lastParagraph,
                                    stringBuilderCurrent.Length, stringBuilderCurrent.Length + xmlReader.Value.Length);
                            }
                            else
                            {
                                AddAnchor(mapData.MapParagraphStoryTypeElementIndexes, lastParagraph,
                                    stringBuilderCurrent.Length, stringBuilderCurrent.Length + xmlReader.Value.Length,
                                    endnoteCommentAnchor);
                            }
                        }

                        // Text in an open field is marked as field code over its whole range.
                        if (fieldCodesFollower.HasFieldCodes)
                        {
                            MarkFieldCodeText(mapData.MapFieldCodeText, fieldCodesFollower.FieldCodes, lastParagraph,
                                stringBuilderCurrent.Length, stringBuilderCurrent.Length + xmlReader.Value.Length);

                            NumberingElement referenceNumberingElement = fieldCodesFollower.NumberingElement;

                            // With a REF element open, each character offset of this result text
                            // points to it.
                            if (referenceNumberingElement != null)
                            {
                                if (mapParagraphReferenceDefinition == null)
                                {
                                    mapParagraphReferenceDefinition = new Dictionary<int, NumberingElement>();
                                }

                                for (int index = stringBuilderCurrent.Length;
                                    index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                                    index++)
                                {
                                    mapParagraphReferenceDefinition[index] = referenceNumberingElement;
                                }
                            }
                        }

                        // Hyperlink characters are added by offset to MapHyperlinks.
                        if (GetHyperlinkState(hyperlinkStarted, localContent, styleFontThemeColor))
                        {
                            if (mapData.MapHyperlinks.ContainsKey(lastParagraph) == false)
                            {
                                mapData.MapHyperlinks.Add(lastParagraph, new HashSet<int>());
                            }

                            for (int index = stringBuilderCurrent.Length;
                                index <
                                stringBuilderCurrent.Length + xmlReader.Value.Length;
                                index++)
                            {
                                mapData.MapHyperlinks[lastParagraph].Add(index);
                            }
                        }

                        // Text with effects records them per character and adds word-boundary
                        // offsets when subscript or superscript starts or stops.
                        if (fontAttributesFollower.Attributes != null &&
                            (fontAttributesFollower.Attributes.FontEffect != EFontEffect.None))
                        {
                            if (!mapData.MapFontEffect.ContainsKey(lastParagraph))
                            {
                                mapData.MapFontEffect.Add(lastParagraph,
                                    new Dictionary<int, EFontEffect>());
                            }

                            for (int index = stringBuilderCurrent.Length;
                                index < stringBuilderCurrent.Length + xmlReader.Value.Length;
                                index++)
                            {
                                mapData.MapFontEffect[lastParagraph].Add(index,
                                    fontAttributesFollower.Attributes.FontEffect);

                                // The first subscript character after other text starts a new
                                // counted element.
                                if ((fontAttributesFollower.Attributes.FontEffect & EFontEffect.Subscript) ==
                                    EFontEffect.Subscript)
                                {
                                    if (lastFontEffect != EFontEffect.Subscript)
                                    {
                                        // Only needed to start the counting of the new element.
                                        AddElement(mapData.MapNewWords, lastParagraph, index);

                                        lastFontEffect = EFontEffect.Subscript;
                                    }
                                }
                                else if ((fontAttributesFollower.Attributes.FontEffect & EFontEffect.Superscript) ==
                                         EFontEffect.Superscript)
                                {
                                    // The start of superscript starts a new element unless
                                    // IsPossessiveSuffix says it is a possessive ending, which
                                    // stays with its word.
                                    if (lastFontEffect != EFontEffect.Superscript)
                                    {
                                        // Only needed to start the counting of the new element.
                                        // The apostrophe for possessive letters is counted as part of the word. We need to make sure that it does not break the word when counting.
                                        if (IsPossessiveSuffix(stringBuilderCurrent, xmlReader.Value, index) == false)
                                        {
                                            AddElement(mapData.MapNewWords, lastParagraph, index);
                                        }

                                        lastFontEffect = EFontEffect.Superscript;
                                    }
                                }
                                else if (lastFontEffect != EFontEffect.None)
                                {
                                    // Only needed to start the counting of the new element.
                                    AddElement(mapData.MapNewWords, lastParagraph, index);

                                    // Leaving subscript or superscript for another effect also
                                    // starts a new element.
                                    lastFontEffect = EFontEffect.None;
                                }
                            }

                            // A field result with empty instruction text is replaced by spaces of
                            // the same length, keeping offsets aligned: "abc" becomes three
                            // Characters.Space.
                            if (fieldCodesFollower.HasFieldCodes && fieldCodesFollower.AfterSeparator &&
                                string.IsNullOrEmpty(fieldCodesFollower.InstrText))
                            {
                                stringBuilderCurrent.Append(string.Empty.PadRight(xmlReader.Value.Length,
                                    Characters.Space));
                            }
                            else if ((fontAttributesFollower.Attributes.FontEffect & EFontEffect.SmallCaps) ==
                                     EFontEffect.SmallCaps ||
                                     (fontAttributesFollower.Attributes.FontEffect & EFontEffect.AllCaps) ==
                                     EFontEffect.AllCaps)
                            {
                                // Small caps and all caps are stored upper-cased with
                                // string.ToUpper, which uses the current culture.
                                stringBuilderCurrent.Append(xmlReader.Value.ToUpper());
                            }
                            else
                            {
                                stringBuilderCurrent.Append(xmlReader.Value);
                            }
                        }
                        else
                        {
                            // Text with no effect after subscript or superscript starts a new
                            // element at the current offset.
                            if (lastFontEffect != EFontEffect.None)
                            {
                                // Only needed to start the counting of the new element.
                                AddElement(mapData.MapNewWords, lastParagraph, stringBuilderCurrent.Length);

                                lastFontEffect = EFontEffect.None;
                            }

                            // Same space replacement for empty-instruction field results as above.
                            if (fieldCodesFollower.HasFieldCodes && fieldCodesFollower.AfterSeparator &&
                                string.IsNullOrEmpty(fieldCodesFollower.InstrText))
                            {
                                stringBuilderCurrent.Append(string.Empty.PadRight(xmlReader.Value.Length,
                                    Characters.Space));
                            }
                            else
                            {
                                stringBuilderCurrent.Append(xmlReader.Value);
                            }
                        }

                        break;
                        #endregion
                    }
                }

                // Still set only after a body end or a section result from Process_sectPr; this
                // ends the read.
                if (boolReadPending)
                {
                    break;
                }

                #region Paragraph Marker
                // Closes the current paragraph when a paragraph end, a cell end or a row-related
                // step asked for it.
                if (boolShowParagraphMarker)
                {
                    // The indent from w:ind is not carried over into the next paragraph.
                    paragraphIndent = null;

                    // Passes unless the paragraph or its mark is hidden and hidden text is not
                    // shown; in that case the text stays in the builder and joins the next
                    // paragraph.
                    if ((!boolVanish && !boolVanishParagraph) ||
                        ((boolVanish || boolVanishParagraph) && boolShowHiddenText))
                    {
                        // Open bookmarks cover the paragraph end character too.
                        AddBookmarkInfo(Characters.ParagraphEnd.ToString(), mapData.MapBookmarks,
                            mapBookmarkProperties, lastParagraph, stringBuilderCurrent);

                        stringBuilderCurrent.Append(Characters.ParagraphEnd);

                        // A revision on the paragraph mark is written at the paragraph end offset,
                        // except for a deletion inside a text-anchored floating table.
                        if (trackChangesStyle != ETrackChanges.None)
                        {
                            if (!boolHandlingTable || !trackChangesStyle.HasFlag(ETrackChanges.Delete))
                            {
                                if (!mapData.MapTrackChanges.ContainsKey(lastParagraph))
                                {
                                    mapData.MapTrackChanges.Add(lastParagraph,
                                        new Dictionary<int, ETrackChanges>());
                                }

                                mapData.MapTrackChanges[lastParagraph].Add(stringBuilderCurrent.Length - 1,
                                    trackChangesStyle);
                            }

                            // Mark revisions apply to one paragraph.
                            trackChangesStyle = ETrackChanges.None;
                        }

                        // The indexer replaces any justification already stored for this index.
                        mapData.MapParagraphJustification[lastParagraph] = styleParagraphJustification;

                        // The indent is stored for this paragraph and then cleared, so it is not
                        // reused.
                        if (styleIndent != null)
                        {
                            mapData.MapParagraphIndent[lastParagraph] = styleIndent;

                            styleIndent = null;
                        }

                        EStoryType eStoryTypeCurrent =
                            boolForceStoryType == true ? forcedStoryType : storyTypeCurrent;

                        // Add throws if this index already has a story type.
                        mapData.MapStoryType.Add(lastParagraph, eStoryTypeCurrent);

                        if (!mapStoryParagraphIndexCorrection.ContainsKey(eStoryTypeCurrent))
                        {
                            mapStoryParagraphIndexCorrection[eStoryTypeCurrent] = lastParagraph;
                        }

                        // The paragraph joins the current note's paragraph list.
                        lstParagraphIndexsInCell.Add(lastParagraph);

                        // LISTNUM and REF maps built while reading the paragraph are handed over
                        // whole and cleared below.
                        if (mapParagraphNumberings != null)
                        {
                            mapData.MapListNums.Add(lastParagraph, mapParagraphNumberings);
                        }

                        if (mapParagraphReferenceDefinition != null)
                        {
                            mapData.MapReferences.Add(lastParagraph, mapParagraphReferenceDefinition);
                        }

                        // An existing entry for this index is replaced; otherwise a new one is
                        // added.
                        if (returnValue.ContainsKey(lastParagraph))
                        {
                            returnValue[lastParagraph] = stringBuilderCurrent.ToString();
                        }
                        else
                        {
                            returnValue.Add(lastParagraph, stringBuilderCurrent.ToString());
                        }

                        stringBuilderCurrent.Clear();

                        // Inside a table the paragraph is linked to the entry on top of the stack,
                        // the current cell.
                        if (stackTableRowCell.Count > 0)
                        {
                            mapData.MapTableCells.Add(lastParagraph, stackTableRowCell.Peek());
                        }

                        // Moves to the first unused key, so the next paragraph does not reuse one
                        // already in returnValue.
                        while (returnValue.ContainsKey(lastParagraph))
                        {
                            lastParagraph++;
                        }

                        // Numbering state is per paragraph.
                        numberingElementParagraph = null;

                        mapParagraphNumberings = null;

                        mapParagraphReferenceDefinition = null;
                    }

                    // The vanish flags and the marker request are cleared even when the paragraph
                    // was not committed.
                    boolVanishParagraph = false;

                    boolVanish = false;

                    boolVanishSpecial = false;

                    boolShowParagraphMarker = false;
                }
                #endregion
            }
            #endregion
        }
    }
}
