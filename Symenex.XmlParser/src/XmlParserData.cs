/*
 * Holds a document as maps keyed by paragraph index. The maps are filled in one of two ways: by
 * parsing an XML package whose parts are named like /word/document.xml, or by splitting plain text
 * into lines. On the XML path the package is cut into part chunks, then handled package by package
 * in the order of ListPackagesToProcessInOrderOfExecution. Styles, numbering, theme, relationship
 * and custom XML parts feed the shared NumberingFactory and lookups. Document, note, header and
 * footer parts append paragraph text and tag each new paragraph with its section in
 * MapParagraphsSections. Every constructor creates the maps before anything writes to them, and
 * lookups and counters filled by earlier parts carry over into later ones.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.XmlParser.Properties;

#endregion

namespace Symenex.XmlParser
{
    public partial class XmlParserData : IDisposable
    {
        #region Private Fields

        private int _indexParagraph;
        private EStoryType _counterStoryType = EStoryType.AllStoryTypes;
        /// <summary>
        /// Shared by all instances; stays null until PosessiveSuffixes is first read.
        /// </summary>
        private static HashSet<string> _posessiveSuffixes;
        private const string ValueOff = "0";
        private const string ValueSuperscript = "superscript";
        private const string ValueSubscript = "subscript";
        private const string ValueBaseline = "baseline";
        /// <summary>
        /// Cache behind MapBookmarkNamesInUse; null until that property is first read.
        /// </summary>
        private HashSet<string> _mapBookmarkNamesInUse;

        #endregion

        #region Private Properties

        /// <summary>
        /// Splits the POSSESIVE_SUFFIXES resource on the first character of
        /// POSSESIVE_SUFFIXES_DELIMITER on first access and keeps the set for every later call.
        /// Lookups ignore case, so a suffix matches in any capitalisation.
        /// </summary>
        private static HashSet<string> PosessiveSuffixes
        {
            get
            {
                if (_posessiveSuffixes == null)
                {
                    _posessiveSuffixes = new HashSet<string>(Resources.POSSESIVE_SUFFIXES.Split(Resources.POSSESIVE_SUFFIXES_DELIMITER[0]),
                                                      StringComparer.OrdinalIgnoreCase);
                }
                return _posessiveSuffixes;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// InitiateData has to run first, because GetParsedData writes into this object's maps and
        /// reads the NumberingFactory that InitiateData creates. The dictionary GetParsedData
        /// returns then replaces the empty MapText. The other maps keep whatever the part handlers
        /// wrote into them.
        /// </summary>
        public XmlParserData(int docId, string stringXml, bool boolShowFieldCodes, bool boolShowHiddenText, ETrackChangesView trackChangesView, HashSet<string> hashsetNumberingKeyWords, bool isForcedStoryType = false, EStoryType forcedStoryType = EStoryType.AllStoryTypes)
        {
            InitiateData();
            GuiEmptyTableCellsTokens = new Dictionary<int, ISequentialTokenPlus>();

            DocumentId = docId;
            TrackChangesView = trackChangesView;
            MapText = GetParsedData(this, stringXml, boolShowFieldCodes, boolShowHiddenText, isForcedStoryType, forcedStoryType, hashsetNumberingKeyWords, NumberingFactory);
        }

        /// <summary>
        /// Splits plain text into lines that each keep their terminator, and tags every line with
        /// forcedStoryType. A line ends after a lone '\n', after a lone '\r', or after the pair
        /// "\r\n" or "\n\r". Passing initiateNumberingData as false skips creating
        /// NumberingFactory, so that property is left unassigned.
        /// </summary>
        public XmlParserData(int docId, string stringText, bool initiateNumberingData = true, ETrackChangesView trackChangesView = ETrackChangesView.None, EStoryType forcedStoryType = EStoryType.Main)
        {
            DocumentId = docId;
            TrackChangesView = trackChangesView;

            // breakLine and carriageReturn record whether a '\n' or '\r' has been appended to the
            // current token since the last flush; numLine is the MapText key the next line will
            // get.
            var token = new StringBuilder();
            bool breakLine = false;
            bool carriageReturn = false;
            int numLine = 0;

            if (initiateNumberingData)
            {
                InitiateData();
            }
            else
            {
                InitiateDataNoNumbering();
            }

            GuiEmptyTableCellsTokens = new Dictionary<int, ISequentialTokenPlus>();

            for (int i = 0; i < stringText.Length; i++)
            {
                if ((breakLine && carriageReturn) || ((breakLine && stringText[i] != '\r') || (carriageReturn && stringText[i] != '\n')))
                {
                    MapText[numLine] = token.ToString();
                    MapStoryType[numLine] = forcedStoryType;
                    numLine++;
                    token.Clear();
                    breakLine = false;
                    carriageReturn = false;
                }
                // Appending happens before the flags are set, so each terminator stays at the end
                // of the line it closes.
                token.Append(stringText[i]);
                switch (stringText[i])
                {
                    case '\n':
                        breakLine = true;
                        break;
                    case '\r':
                        carriageReturn = true;
                        break;
                }
            }
            // Whatever is left after the loop becomes the last line, with or without a terminator.
            // For "a\n" that is "a\n" itself, and an empty string produces no entries at all.
            if (token.Length > 0)
            {
                MapText[numLine] = token.ToString();
                MapStoryType[numLine] = forcedStoryType;
            }
        }

        /// <summary>
        /// Builds an instance from lines that are already split, one MapText entry per array
        /// element. A null array is treated as one empty line, so MapText then holds only key 0
        /// with an empty string. MapStoryType is not filled on this path.
        /// </summary>
        public XmlParserData(int docId, string[] stringsText, ETrackChangesView trackChangesView = ETrackChangesView.None)
        {
            DocumentId = docId;
            TrackChangesView = trackChangesView;

            if (stringsText == null)
            {
                stringsText = new[] { string.Empty };
            }
            GuiEmptyTableCellsTokens = new Dictionary<int, ISequentialTokenPlus>();

            ParseTextByLine(stringsText);
        }

        /// <summary>
        /// InitiateData must come before the loop, because it replaces MapText with a new empty
        /// dictionary. The keys are the array indices, so Add never meets a duplicate.
        /// </summary>
        private void ParseTextByLine(string[] stringsText)
        {
            InitiateData();
            for (int i = 0; i < stringsText.Length; i++)
            {
                MapText.Add(i, stringsText[i]);
            }
        }

        /// <summary>
        /// Creates a fresh NumberingFactory and then every map, replacing anything this instance
        /// held before.
        /// </summary>
        private void InitiateData()
        {
            NumberingFactory = new NumberingFactory();            
            InitiateDataNoNumbering();
        }

        /// <summary>
        /// Allocates a new empty instance of each map but leaves NumberingFactory untouched. The
        /// constructors call this before writing, because the writers shown index into these maps
        /// directly.
        /// </summary>
        private void InitiateDataNoNumbering()
        {
            MapText = new Dictionary<int, string>();
            MapParagraphStoryTypeElementIndexes = new Dictionary<int, Dictionary<int, Anchor>>();
            MapStoryType = new Dictionary<int, EStoryType>();
            MapSectionStoryParagraphIndexCorrection = new Dictionary<int, Dictionary<EStoryType, int>>();
            MapTableCells = new Dictionary<int, TableCell>();
            MapNewWords = new Dictionary<int, HashSet<int>>();
            MapListNums = new Dictionary<int, Dictionary<int, NumberingElement>>();
            MapNumbering = new Dictionary<int, NumberingElement>();
            MapReferences = new Dictionary<int, Dictionary<int, NumberingElement>>();
            MapFontEffect = new Dictionary<int, Dictionary<int, EFontEffect>>();
            MapFontStyle = new Dictionary<int, Dictionary<int, EFontStyle>>();
            MapFontUnderlineStyle = new Dictionary<int, Dictionary<int, EFontUnderlineStyle>>();
            MapTrackChanges = new Dictionary<int, Dictionary<int, ETrackChanges>>();
            MapSymbols = new Dictionary<int, Dictionary<int, Symenex.DocumentAnalysis.Core.Common.Symbol>>();
            MapFieldCodeText = new Dictionary<int, Dictionary<int, HashSet<FieldInfo>>>();
            RawFields = new List<Field>();
            MapFont = new Dictionary<int, Dictionary<int, string>>();
            MapColor = new Dictionary<int, Dictionary<int, string>>();
            MapHighlight = new Dictionary<int, Dictionary<int, string>>();
            MapFontSize = new Dictionary<int, Dictionary<int, short>>();
            MapFontSizeComplexScript = new Dictionary<int, Dictionary<int, short>>();
            MapParagraphJustification = new Dictionary<int, EJustfication>();
            MapParagraphIndent = new Dictionary<int, Indent>();
            MapTabsByParagraph = new Dictionary<int, List<Tab>>();
            MapStylesByParagraph = new Dictionary<int, List<string>>();
            MapBookmarks = new Dictionary<int, Dictionary<int, Dictionary<string, Bookmark>>>();
            MapParagraphsSections = new Dictionary<int, int>();
            MapHyperlinks = new Dictionary<int, HashSet<int>>();
            MapCustomXml = new Dictionary<string, Dictionary<string, List<string>>>();
        }
        #endregion

        #region Public Properties

        public ETrackChangesView TrackChangesView { get; set; }

        public int DocumentId { get; private set; }

        /// <summary>
        /// Paragraph or line text. Its keys are the same indices used in MapStoryType and
        /// MapParagraphsSections.
        /// </summary>
        public Dictionary<int, string> MapText { get; private set; }
        public Dictionary<int, Dictionary<int, Symenex.DocumentAnalysis.Core.Common.Symbol>> MapSymbols { get; set; }

        internal Dictionary<int, Dictionary<int, EFontEffect>> MapFontEffect { get; set; }
        internal Dictionary<int, Dictionary<int, EFontStyle>> MapFontStyle { get; set; }
        internal Dictionary<int, Dictionary<int, EFontUnderlineStyle>> MapFontUnderlineStyle { get; set; }
        internal Dictionary<int, Dictionary<int, ETrackChanges>> MapTrackChanges { get; set; }

        internal Dictionary<int, NumberingElement> MapNumbering { get; set; }
        internal Dictionary<int, Dictionary<int, NumberingElement>> MapListNums { get; set; }
        internal Dictionary<int, Dictionary<int, NumberingElement>> MapReferences { get; set; }
        internal Dictionary<int, Dictionary<int, Dictionary<string, Bookmark>>> MapBookmarks { get; set; }
        internal Dictionary<int, HashSet<int>> MapNewWords { get; set; }
        
        internal Dictionary<int, TableCell> MapTableCells { get; set; }
        internal Dictionary<int, EStoryType> MapStoryType { get; set; }
        internal Dictionary<int, Dictionary<EStoryType, int>> MapSectionStoryParagraphIndexCorrection { get; set; }
        internal Dictionary<int, Dictionary<int, Anchor>> MapParagraphStoryTypeElementIndexes { get; set; }
        internal Dictionary<int, Dictionary<int, HashSet<FieldInfo>>> MapFieldCodeText { get; set; }
        public List<Field> RawFields { get; set; }
        internal Dictionary<int, Dictionary<int, string>> MapFont { get; set; }
        internal Dictionary<int, Dictionary<int, string>> MapColor { get; set; }
        internal Dictionary<int, Dictionary<int, string>> MapHighlight { get; set; }
        internal Dictionary<int, Dictionary<int, short>> MapFontSize { get; set; }
        internal Dictionary<int, Dictionary<int, short>> MapFontSizeComplexScript { get; set; }
        internal Dictionary<int, HashSet<int>> MapHyperlinks { get; set; }
        internal Dictionary<int, EJustfication> MapParagraphJustification { get; set; }
        internal Dictionary<int, Indent> MapParagraphIndent { get; set; }
        internal NumberingFactory NumberingFactory { get; set; }
        internal Dictionary<int, List<string>> MapStylesByParagraph { get; set; }
        internal Dictionary<int, string> MapOutlineByParagraph { get; set; }
        internal Dictionary<int, List<Tab>> MapTabsByParagraph { get; set; }

        /// <summary>
        /// Section of each paragraph index. Paragraphs from the main document, footnotes and
        /// endnotes get 0; paragraphs from a header or footer part get the section recorded for
        /// that part.
        /// </summary>
        public Dictionary<int, int> MapParagraphsSections { get; set; }

        /// <summary>
        /// Built on first read from the RefBookmark values in MapNumbering, MapReferences and
        /// MapListNums, skipping null maps and null or empty names. The set is then cached, so
        /// names added to those maps later are not picked up. Comparison ignores case, so "Ref1"
        /// and "REF1" count as one name.
        /// </summary>
        internal HashSet<string> MapBookmarkNamesInUse 
        { 
            get 
            {
                if (_mapBookmarkNamesInUse == null)
                {
                    _mapBookmarkNamesInUse = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    if (MapNumbering != null)
                    {
                        foreach (var numberingElement in MapNumbering.Values)
                        {
                            if (!string.IsNullOrEmpty(numberingElement.RefBookmark))
                            {
                                _mapBookmarkNamesInUse.Add(numberingElement.RefBookmark);
                            }
                        }
                    }

                    if (MapReferences != null)
                    {
                        foreach (Dictionary<int, NumberingElement> numberingElement in MapReferences.Values)
                        {
                            foreach (NumberingElement element in numberingElement.Values)
                            {
                                if (!string.IsNullOrEmpty(element.RefBookmark))
                                {
                                    _mapBookmarkNamesInUse.Add(element.RefBookmark);
                                }
                            }
                        }
                    }

                    if (MapListNums != null)
                    {
                        foreach (var numberingElement in MapListNums.Values)
                        {
                            foreach (var element in numberingElement.Values)
                            {
                                if (!string.IsNullOrEmpty(element.RefBookmark))
                                {
                                    _mapBookmarkNamesInUse.Add(element.RefBookmark);
                                }
                            }
                        }
                    }
                }

                return _mapBookmarkNamesInUse;
            } 
        }

        /// <summary>
        /// Custom XML fragments grouped by namespace URI, then by qualified element name, each
        /// holding every outer XML string read under that name in reading order.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<String>>> MapCustomXml { get; private set; }

        /// <summary>
        /// Get-only; each constructor sets it to a new empty dictionary.
        /// </summary>
        public Dictionary<int, ISequentialTokenPlus> GuiEmptyTableCellsTokens { get; }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Runs the part handlers over the chunks from SplitDocumentIntoProcessingChunks, once per
        /// name in ListPackagesToProcessInOrderOfExecution, and returns the text map they fill.
        /// mapAnchors, the relationship and section lookups and tableIdCounter are shared by every
        /// call. Results from an earlier part are therefore visible to later parts, and table ids
        /// keep counting up instead of restarting per part. If no chunks are produced, the result
        /// is empty.
        /// </summary>
        private static Dictionary<int, string> GetParsedData(XmlParserData mapData, string stringXml, bool boolShowFieldCodes,
            bool boolShowHiddenText, bool boolForceStoryType, EStoryType forcedStoryType, HashSet<string> hashsetNumberingKeyWords, NumberingFactory numberingData)
        {
            var returnValue = new Dictionary<int, string>();

            var mapAnchors = new Dictionary<EStoryType, Dictionary<string, Dictionary<int, HashSet<int>>>>();

            int tableIdCounter = 0;

            var dictionaryContent = new Dictionary<string, StringBuilder>();

            SplitDocumentIntoProcessingChunks(stringXml, dictionaryContent);

            if (dictionaryContent.Count > 0)
            {
                Dictionary<string, string> mapHeaderFooterDocument = new Dictionary<string, string>();
                Dictionary<string, Tuple<int, EStoryType>> mapSectionDocument = new Dictionary<string, Tuple<int, EStoryType>>();

                for (int i = 0; i < ListPackagesToProcessInOrderOfExecution.Count; i++)
                {
                    var stringPkgName = ListPackagesToProcessInOrderOfExecution[i];
                    ProcessPackage(mapData, stringPkgName, boolShowFieldCodes, boolShowHiddenText, mapAnchors, boolForceStoryType, forcedStoryType, hashsetNumberingKeyWords, numberingData, returnValue, dictionaryContent, mapHeaderFooterDocument, mapSectionDocument, ref tableIdCounter);
                }

                // The chunk text is no longer needed once every package name has been handled.
                dictionaryContent.Clear();
            }

            return returnValue;
        }

        /// <summary>
        /// Handles every chunk whose key starts with stringPkgName, compared ignoring case. The
        /// outer loop calls a handler for each node it reads. Handlers consume further nodes
        /// themselves, so the next outer read resumes wherever the handler stopped.
        /// </summary>
        private static void ProcessPackage(XmlParserData mapData, string stringPkgName, bool boolShowFieldCodes, bool boolShowHiddenText, Dictionary<EStoryType, Dictionary<string, Dictionary<int, HashSet<int>>>> mapAnchors, bool boolForceStoryType, EStoryType forcedStoryType, HashSet<string> hashsetNumberingKeyWords, NumberingFactory numberingData, Dictionary<int, string> returnValue, Dictionary<string, StringBuilder> dictionaryContent, Dictionary<string, string> mapHeaderFooterDocument, Dictionary<string, Tuple<int, EStoryType>> mapSectionDocument, ref int tableIdCounter)
        {
            foreach (KeyValuePair<string, StringBuilder> item in dictionaryContent)
            {
                if (item.Key.StartsWith(stringPkgName, StringComparison.OrdinalIgnoreCase))
                {
                    using (StringReader reader = new StringReader(dictionaryContent[item.Key].ToString()))
                    {
                        // Whitespace, comment and processing-instruction nodes are dropped, so no
                        // handler has to skip them.
                        var settings = new XmlReaderSettings
                        {
                            IgnoreWhitespace = true,
                            IgnoreComments = true,
                            IgnoreProcessingInstructions = true
                        };

                        using (var xmlReader = XmlReader.Create(reader, settings))
                        {
                            while (xmlReader.Read())
                            {
                                // The branch is chosen by the package name being processed, not by
                                // the chunk key; only the default branch inspects the chunk key.
                                switch (stringPkgName)
                                {
                                    case "/word/document.xml":
                                    case "/word/endnotes.xml":
                                    case "/word/footnotes.xml":
                                    {
                                        EStoryType forcedStoryTypeToUse = EStoryType.AllStoryTypes;
                                        Dictionary<EStoryType, int> mapStoryCorrection;
                                        // Main text, footnotes and endnotes all share the
                                        // correction map of section 0, which is created here on
                                        // first use.
                                        if (!mapData.MapSectionStoryParagraphIndexCorrection.TryGetValue(0, out mapStoryCorrection))
                                        {
                                            mapStoryCorrection = new Dictionary<EStoryType, int>();
                                            mapData.MapSectionStoryParagraphIndexCorrection[0] = mapStoryCorrection;
                                        }

                                        switch (stringPkgName)
                                        {
                                            case "/word/document.xml":
                                                forcedStoryTypeToUse = EStoryType.Main;
                                                break;
                                            case "/word/endnotes.xml":
                                                forcedStoryTypeToUse = EStoryType.Endnote;
                                                break;
                                            case "/word/footnotes.xml":
                                                forcedStoryTypeToUse = EStoryType.Footnote;
                                                break;
                                        }

                                        // The paragraph count before the call marks where this
                                        // part's paragraphs begin. If there are 10 entries before
                                        // and 14 after, keys 10 through 13 are tagged with section
                                        // 0.
                                        var idx = returnValue.Count;
                                        Process_Document_Footnote_Endnote(mapData, xmlReader, returnValue, forcedStoryTypeToUse, boolShowFieldCodes, boolShowHiddenText, mapStoryCorrection, mapAnchors,
                                            boolForceStoryType, forcedStoryType, hashsetNumberingKeyWords, numberingData, mapHeaderFooterDocument, mapSectionDocument, ref tableIdCounter);

                                        while (idx < returnValue.Count)
                                        {
                                            mapData.MapParagraphsSections.Add(idx, 0);
                                            idx++;
                                        }
                                        break;
                                    }

                                    case "/word/styles.xml":
                                        ProcessStyles(xmlReader, numberingData);
                                        break;

                                    case "/word/numbering.xml":
                                        ProcessNumbering(xmlReader, numberingData);
                                        break;

                                    case "/word/theme/theme1.xml":
                                        ProcessTheme(xmlReader, numberingData);
                                        break;

                                    case "/word/_rels/document.xml.rels":
                                        ProcessRelations(xmlReader, mapHeaderFooterDocument);
                                        break;

                                    default:
                                        // A custom XML item is read only when the character right
                                        // after "/customXml/item" is a digit. So
                                        // "/customXml/item1.xml" is processed while
                                        // "/customXml/itemProps1.xml" is not.
                                        if (item.Key.StartsWith("/customXml/item", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (!(item.Key.Length < "/customXml/item".Length || !Char.IsDigit(item.Key["/customXml/item".Length])))
                                            {
                                                ProcessCustomXml(xmlReader, mapData.MapCustomXml);
                                            }
                                        }
                                        else
                                        {
                                            // Any other chunk is read only if mapSectionDocument
                                            // already holds its key, giving its section index and
                                            // story type; other parts are passed over.
                                            if (mapSectionDocument.TryGetValue(item.Key, out var sectionInfo))
                                            {
                                                Dictionary<EStoryType, int> mapStoryCorrection; //MapSectionStoryParagraphIndexCorrection - numeração especial de parágrafos,
                                                                                                //visto que os parágrafos com numeração contínua 
                                                                                                //estão espalhados em seções diferentes (logo, em
                                                                                                //entradas distintas da estrutura de dados).
                                                if (!mapData.MapSectionStoryParagraphIndexCorrection.TryGetValue(sectionInfo.Item1, out mapStoryCorrection))
                                                {
                                                    mapStoryCorrection = new Dictionary<EStoryType, int>();
                                                    mapData.MapSectionStoryParagraphIndexCorrection[sectionInfo.Item1] = mapStoryCorrection;
                                                }

                                                // As for the main document, the paragraphs this part
                                                // adds are tagged, here with the section taken from
                                                // the lookup.
                                                var idx = returnValue.Count;
                                                Process_Document_Footnote_Endnote(mapData, xmlReader, returnValue, sectionInfo.Item2, boolShowFieldCodes, boolShowHiddenText, mapStoryCorrection, mapAnchors,
                                                boolForceStoryType, forcedStoryType, hashsetNumberingKeyWords, numberingData, mapHeaderFooterDocument, mapSectionDocument,
                                                ref tableIdCounter);

                                                while (idx < returnValue.Count)
                                                {
                                                    mapData.MapParagraphsSections.Add(idx, sectionInfo.Item1);
                                                    idx++;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the outer XML of the elements met inside a pkg:xmlData element. It stops at the
        /// closing pkg:xmlData tag or at the end of the reader.
        /// </summary>
        private static void ProcessCustomXml(
            XmlReader xmlReader,
            Dictionary<string, Dictionary<string, List<string>>> mapCustomXml)
        {
            // percorre o XML e pega os outerxml pelo nome das tags
            while (xmlReader.Read())
            {
                var name = xmlReader.Name;
                // The opening pkg:xmlData tag is not recorded; only its closing tag ends the scan.
                if (name == "pkg:xmlData")
                {
                    if (xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        return;
                    }
                    continue;
                }
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var tag = xmlReader.Name;
                    var tagSpace = xmlReader.NamespaceURI;
                    Dictionary<string, List<string>> mapNames;
                    // The namespace bucket and the name bucket are each created the first time
                    // they are needed.
                    if (!mapCustomXml.TryGetValue(tagSpace, out mapNames))
                    {
                        mapNames = new Dictionary<string, List<string>>();
                        mapCustomXml[tagSpace] = mapNames;
                    }
                    List<string> listValues;
                    if (!mapNames.TryGetValue(tag, out listValues))
                    {
                        listValues = new List<string>();
                        mapNames[tag] = listValues;
                    }
                    // ReadOuterXml returns the element with all its descendants and moves the
                    // reader past it. Nested elements are therefore stored inside their parent's
                    // string, not as entries of their own.
                    var content = xmlReader.ReadOuterXml();
                    listValues.Add(content);
                }
            }
        }

        /// <summary>
        /// Maps each relationship Id to its Target placed under /word/; for example, Target
        /// "header1.xml" becomes "/word/header1.xml". An entry missing either attribute is skipped,
        /// and a repeated Id overwrites the earlier one. If the reader sits on a self-closing
        /// element there is nothing inside to read, so the method returns at once.
        /// </summary>
        private static void ProcessRelations(XmlReader xmlReader, Dictionary<string, string> mapRelationsDocument)
        {
            if (xmlReader.IsEmptyElement)
            {
                return;
            }
            var path = "/word/{0}";
            while (xmlReader.Read())
            {
                var tagName = xmlReader.Name;
                switch (tagName)
                {
                    case "Relationship":
                        {
                            var id = xmlReader.GetAttribute("Id");
                            var attribute = xmlReader.GetAttribute("Target");
                            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(attribute))
                            {
                                mapRelationsDocument[id] = string.Format(path, attribute);
                            }
                            break;
                        }
                    case "Relationships":
                        // Only the closing Relationships tag ends the scan; the opening tag is
                        // passed over.
                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the color scheme and font scheme of a theme part into numberingData.Theme. Only
        /// the first theme counts: once Theme is set, later calls return without reading. Otherwise
        /// the loop runs to the end of the reader and ignores elements outside the two schemes.
        /// </summary>
        private static void ProcessTheme(XmlReader xmlReader, NumberingFactory numberingData)
        {
            if (numberingData.Theme == null)
            {
                if (xmlReader.IsEmptyElement)
                {
                    return;
                }

                while (xmlReader.Read())
                {
                    // Set when a scheme's closing tag is read, so the inner loop can stop. It is
                    // reset for every node of the outer loop.
                    var endPath = false;

                    var tagName = xmlReader.Name;
                    EFontRange fontRange;

                    switch (tagName)
                    {
                        case "a:clrScheme":
                        {
                            while (xmlReader.Read())
                            {
                                tagName = xmlReader.Name;
                                if (tagName == "a:clrScheme")//este fim de tag não é necessariamente coincidente com o número de atributos que possa haver
                                {
                                    if (xmlReader.NodeType == XmlNodeType.EndElement)
                                    {
                                        endPath = true;
                                    }
                                }
                                else if (xmlReader.NodeType == XmlNodeType.Element)
                                {
                                    // Each child of a:clrScheme is one scheme slot, keyed by the
                                    // name after the prefix and colon; a:dk1 gives "dk1".
                                    var prefix = xmlReader.Prefix;
                                    var key = xmlReader.Name.Substring(prefix.Length + 1);
                                    // Only the node right after the slot element is inspected. An
                                    // a:sysClr supplies val and lastClr, an a:srgbClr supplies val
                                    // only, and anything else leaves both empty. The break after
                                    // one pass leaves any further content under the slot
                                    // unexamined.
                                    while (xmlReader.Read())
                                    {
                                        var systemValue = string.Empty;
                                        var lastColorValue = string.Empty;
                                        var insideTagName = xmlReader.Name;
                                        if (insideTagName == "a:sysClr" || insideTagName == "a:srgbClr")
                                        {
                                            systemValue = xmlReader.GetAttribute("val");
                                            if (insideTagName == "a:sysClr")
                                            {
                                                lastColorValue = xmlReader.GetAttribute("lastClr");
                                            }
                                        }
                                        // Theme is created on the first color or font entry.
                                        // Because the method only runs while Theme is null, this
                                        // is the instance that persists.
                                        if (numberingData.Theme == null)
                                        {
                                            numberingData.Theme = new ThemeIq();
                                        }
                                        // The first color stored for a key wins and repeats are
                                        // ignored; nothing is stored if Colors is null.
                                        if (numberingData.Theme.Colors != null && !numberingData.Theme.Colors.ContainsKey(key))
                                        {
                                            numberingData.Theme.Colors.Add(key, new ThemeColor(key, systemValue, lastColorValue));
                                        }
                                        // For a self-closing color element, this steps onto the
                                        // slot's closing tag, so the next read of the scheme loop
                                        // lands on the following slot.
                                        xmlReader.Read();
                                        break;
                                    }
                                }
                                if (endPath)
                                {
                                    break;
                                }
                            }
                            break;
                        }
                        // fontRange follows the most recent a:majorFont or a:minorFont tag, so
                        // each font child is filed under the range that encloses it.
                        case "a:fontScheme":
                            fontRange = EFontRange.Unknown;
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType != XmlNodeType.Whitespace)
                                {
                                    tagName = xmlReader.Name;
                                    switch (tagName)
                                    {
                                        case "a:fontScheme":
                                            if (xmlReader.NodeType == XmlNodeType.EndElement)
                                            {
                                                endPath = true;
                                            }
                                            break;
                                        case "a:majorFont":
                                            fontRange = EFontRange.Major;
                                            break;
                                        case "a:minorFont":
                                            fontRange = EFontRange.Minor;
                                            break;
                                        default:
                                        {
                                            if (numberingData.Theme == null)
                                            {
                                                numberingData.Theme = new ThemeIq();
                                            }
                                            // A font child met before any majorFont or minorFont
                                            // tag is filed under EFontRange.Unknown.
                                            if (!numberingData.Theme.Fonts.ContainsKey(fontRange))
                                            {
                                                numberingData.Theme.Fonts.Add(fontRange, new Dictionary<string, ThemeFontIq>());
                                            }
                                            // Font children are keyed by local name plus script.
                                            // <a:font script="Jpan"/> gives "fontJpan", while
                                            // a:latin with no script attribute gives just "latin",
                                            // because concatenating null adds nothing.
                                            var prefix = xmlReader.Prefix;

                                            var childName = xmlReader.Name.Substring(prefix.Length + 1);
                                            var script = xmlReader.GetAttribute("script");
                                            var typeface = xmlReader.GetAttribute("typeface");
                                            numberingData.Theme.Fonts[fontRange].Add(childName + script, new ThemeFontIq(childName, typeface, script));
                                        }
                                            break;
                                    }
                                    // After the closing a:fontScheme tag the inner loop ends, and
                                    // the outer loop keeps reading the rest of the theme.
                                    if (endPath)
                                    {
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
