/*
 * Manages abbreviations in one open Word document. It inserts an abbreviation, its description or
 * a combined definition at the selection, with the case matched to the text around the cursor, and
 * it reads the abbreviation the user has selected. It also keeps the document's custom
 * abbreviation list in a custom XML part, finds or inserts a list-of-abbreviations (LOA) table,
 * and works out table-footer formatting defaults from existing captioned tables. Every insert path
 * first checks CursorIsValid and then ends in InsertRunsAtCursor, which passes a run string to
 * Insertion. The LOA table, the custom list, the title-case word set and the footer format are
 * cached in fields, and ClearCaches resets the LOA search flag and the footer format.
 */
using Microsoft.Office.Interop.Word;
using Symenex.Common;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;
using Cell = Microsoft.Office.Interop.Word.Cell;
using Row = Microsoft.Office.Interop.Word.Row;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
    /// <summary>
    /// Bound to the one Document given to the constructor; every cache below belongs to that
    /// document, so a manager should not be reused for another document.
    /// </summary>
    public class AbbreviationManager
    {
        /// <summary>
        /// Passed to AbbreviationExtractor as its length limit when reading the selected
        /// abbreviation.
        /// </summary>
        public const int MaxLengthOfAbbreviation = 20;
        /// <summary>
        /// Resolved through PathHelper.ResolveFilePath the first time TitleCaseWords is read.
        /// </summary>
        private const string TitleCaseWordsDictionaryFileName = @"TitleCaseWords.tsv";
        /// <summary>
        /// Null until TitleCaseWords is first read; after that it is loaded once for the life of
        /// this manager.
        /// </summary>
        private HashSet<string> _titleCaseWords;
        private readonly WordCursor _wordCursor;
        /// <summary>
        /// Null until DocumentCustomAbbreviations is first read, and set back to null if loading
        /// throws.
        /// </summary>
        private CustomAbbreviationList _documentCustomAbbreviations;
        /// <summary>
        /// Null either because no search has run or because the search found nothing;
        /// _searchedForLoa tells the two apart.
        /// </summary>
        private WordLoaTable _wordLoaTable;
        /// <summary>
        /// Set after a search even when it found nothing, so a document with no LOA is not scanned
        /// again on every read of WordLoaTable.
        /// </summary>
        private bool _searchedForLoa;

        private readonly Document _document;
        /// <summary>
        /// Optional and may be null; it is only passed on to each Insertion.
        /// </summary>
        private readonly ILiveLinkService _liveLinkService;

        public AbbreviationManager(Document document, ILiveLinkService liveLinkService = null)
        {
            _document = document;
            _liveLinkService = liveLinkService;
            // The application is given both to the constructor and to the WordApplication
            // property.
            _wordCursor = new WordCursor(document.Application) {WordApplication = document.Application};
        }

        /// <summary>
        /// Call this when we think the document may have changed significantly.
        /// </summary>
        public void ClearCaches()
        {
            // Only the LOA search flag and the footer format are reset; the custom abbreviation
            // list and the title-case words stay cached.
            ResetLoaSearch();
            ResetCachedTableFormat();
        }

        /// <summary>
        /// Clear cached table footer format info.
        /// </summary>
        private void ResetCachedTableFormat()
        {
            // Set these to null so we'll be sure to re-look at a table again
            _tfPrefix = null;
            // A null _tfPrefix is what makes GetTableFooterDefaults scan the tables again;
            // _tfSeparator is not reset because it is only read while _tfPrefix is non-null.
            _tfDelimiter = null;
            _tfSpacesBefore = null;
            _tfspacesAfter = null;
            _tfLocation = TableFooterLocations.Unknown;
            _tfAbbreviationsLocation = AbbreviationsLocations.Unknown;
            _tfParagraphProperties = null;
            _tfHaveSourceRelativeLocation = false;
            _tfHaveNotesRelativeLocation = false;
        }

        /// <summary>
        /// Used because a call to the word interop API can throw an exception 
        /// if a false positive was found by us in the document. We want to 
        /// redo the search and return correct results in this case
        /// </summary>
        public void ResetLoaSearch()
        {
            // Only the flag is cleared, so a new search runs on the next read of WordLoaTable only
            // when no table is cached, for example after a search that found nothing.
            _searchedForLoa = false;
        }

        /// <summary>
        /// Convenience overload that discards the inserted range.
        /// </summary>
        public InsertResult InsertAbbreviationAtCursor(Abbreviation abbreviation, AbbreviationForm form,
                                                       bool formatForInsertContext = true, bool insertSurroundingSpacing = true)
        {
            Range insertedRange;
            return InsertAbbreviationAtCursor(abbreviation, form, out insertedRange, formatForInsertContext, insertSurroundingSpacing);
        }

        /// <summary>
        /// BadLocation is returned before anything changes; DescriptionEmpty is returned only for
        /// the Description form with no characters; any exception raised while building or
        /// inserting the text becomes DescriptionUnknown.
        /// </summary>
        public InsertResult InsertAbbreviationAtCursor(Abbreviation abbreviation, AbbreviationForm form, out Range insertedRange, 
                                                       bool formatForInsertContext = true, bool insertSurroundingSpacing = true)
        {
            insertedRange = null;
            if (!CursorIsValid())
            {
                return InsertResult.BadLocation;
            }

            InsertResult wordInsertResult;
            try
            {
                string insertion;
                switch (form)
                {
                    case AbbreviationForm.Abbreviation:
                        // The abbreviation itself is inserted as stored, without case adjustment.
                        insertion = abbreviation.AbbreviationForm.AsRuns;
                        break;
                    case AbbreviationForm.Description:
                        if (abbreviation.DescriptionForm.AsCharacters.Count == 0)
                        {
                            return InsertResult.DescriptionEmpty;
                        }
                        // With formatForInsertContext the description takes the case of its
                        // surroundings, e.g. upper case inside a paragraph written in capitals.
                        insertion = (formatForInsertContext ? AdjustCaseForCursorLocation(abbreviation.DescriptionForm) : abbreviation.DescriptionForm).AsRuns;
                        break;
                    case AbbreviationForm.Definition:
                        // The definition is built from a temporary Abbreviation that pairs the
                        // stored abbreviation with the case-adjusted description characters.
                        List<WordCharacter> descriptionCharacters = formatForInsertContext
                                                                        ? AdjustCaseForCursorLocation(
                                                                            abbreviation.DescriptionForm).
                                                                              AsCharacters
                                                                        : abbreviation.DescriptionForm.AsCharacters;

                        // The third argument records whether the cursor is inside parentheses.
                        Abbreviation tempAbbreviation = new Abbreviation(abbreviation.AbbreviationForm,
                                                                    new WordText(descriptionCharacters),
                                                                    _wordCursor.InParens());

                        insertion = tempAbbreviation.DefinitionForm.AsRuns;
                        break;
                    default:
                        // Thrown inside the try, so an unknown form also ends as
                        // DescriptionUnknown instead of reaching the caller.
                        throw new ArgumentOutOfRangeException("form", form.ToString());
                }

                wordInsertResult = InsertRunsAtCursor(insertion, out insertedRange, insertSurroundingSpacing);
            }
            catch (Exception)
            {
                // Every exception maps to the same result, so callers cannot tell a bad
                // abbreviation from a failed Word call.
                wordInsertResult = InsertResult.DescriptionUnknown;
            }

            return wordInsertResult;
        }

        /// <summary>
        /// The cursor is checked before the null test, so a null insertion at an invalid location
        /// reports BadLocation.
        /// </summary>
        public InsertResult InsertWordTextAtCursor(WordText insertion, out Range insertedRange, bool insertSurroundingSpacing = true)
        {
            insertedRange = null;
            if (!CursorIsValid())
            {
                return InsertResult.BadLocation;
            }

            // A null insertion reports DescriptionUnknown.
            if (insertion == null)
            {
                return InsertResult.DescriptionUnknown;
            }

            return InsertRunsAtCursor(insertion.AsRuns, out insertedRange, insertSurroundingSpacing);
        }

        /// <summary>
        /// Takes text already encoded as runs (the AsRuns form) and is the single point where every
        /// insert overload reaches Word.
        /// </summary>
        public InsertResult InsertRunsAtCursor(string runs, out Range insertedRange, bool insertSurroundingSpacing = true)
        {
            insertedRange = null;
            if (!CursorIsValid())
            {
                return InsertResult.BadLocation;
            }

            bool insertWorked;
            try
            {
                // The live selection is read on each call, so the text goes wherever the user's
                // cursor is now.
                Range range = _document.Application.Selection.Range;
                // A non-empty selection is cleared and the collapsed range reselected, so the new
                // text replaces what was selected; e.g. if "XYZ" is selected, it is deleted and
                // the insertion takes its place.
                if (range.Start != range.End)
                {
                    // if its not a simple up-arrow, delete the range
                    range.Text = "";
                    range.Select();
                }

                // A new Insertion is created for each call.
                Insertion insertion = new Insertion(_document.Application, _liveLinkService);
                // insertSurroundingSpacing is passed through; insertedRange is whatever Insertion
                // reports.
                insertWorked = insertion.InsertText(runs, null, null, out insertedRange, null, insertSurroundingSpacing);
            }
            catch (Exception)
            {
                insertWorked = false;
            }

            if (!insertWorked)
            {
                // A false result from Insertion and an exception are reported the same way.
                return InsertResult.DescriptionUnknown;
            }

            return InsertResult.Success;
        }

        /// <summary>
        /// Reads the abbreviation around the selection, treating the text before the opening
        /// parenthesis as the abbreviation and the text inside as the description.
        /// </summary>
        public Abbreviation AbbreviationCurrentlySelectedInDocument()
        {
            AbbreviationExtractor abbreviationExtractor = new AbbreviationExtractor(_document.Application,
                                                                                    Characters.OpenParenthesis,
                                                                                    Characters.CloseParenthesis,
                                                                                    MaxLengthOfAbbreviation);

            // The code expects at least two entries in the result; index 0 is the abbreviation and
            // index 1 the description.
            string[] parenthesesCorrectedResults = abbreviationExtractor.Extract();
            // We expect a starting abbreviation to preceed a parentheses. That's the way it will have gotten here.
            WordText abb = CleanRuns(parenthesesCorrectedResults[0]);
            // And a defintion to be inside the parentheses
            WordText desc = CleanRuns(parenthesesCorrectedResults[1]);
            // Both parts go through CleanRuns, so a null part becomes an empty WordText and only
            // italics, subscript and superscript formatting remain.
            return new Abbreviation(abb, desc, false);
        }
        /// <summary>
        /// Lazy: the first read loads the first custom XML part in the list's namespace, or gives
        /// an empty list when there is none; later reads return the same instance.
        /// </summary>
        public CustomAbbreviationList DocumentCustomAbbreviations
        {
            get {
                if (_documentCustomAbbreviations == null)
                {
                    try
                    {
                        // Selects parts by the list's XML namespace, so other custom XML parts in
                        // the document are ignored.
                        Microsoft.Office.Core.CustomXMLParts customXmls = _document.CustomXMLParts.SelectByNamespace(CustomAbbreviationList.Namespace.NamespaceName);
                        // If loading throws, the list is dropped and the error is passed on,
                        // so a partly loaded list is never returned or written back.
                        _documentCustomAbbreviations = new CustomAbbreviationList();
                        if (customXmls.Count > 0)
                        {
                            // Office collections are 1-based, so [1] is the first matching part;
                            // any further matching parts are not read.
                            _documentCustomAbbreviations.Load(customXmls[1].XML);
                        }
                    }
                    catch (Exception)
                    {
                        _documentCustomAbbreviations = null;
                        throw;
                }
                }
                return _documentCustomAbbreviations;
            }
        }
        /// <summary>
        /// Removing by abbreviation form before adding means a stored entry for the same
        /// abbreviation is replaced rather than doubled, as far as Remove matches it; the whole
        /// list is then written back.
        /// </summary>
        public void AddCustomAbbreviationToDocument(AbbreviationDefinition abbreviationDefinition)
        {
            CustomAbbreviationList customList = DocumentCustomAbbreviations;
            customList.Remove(abbreviationDefinition.Abbreviation.AbbreviationForm);
            customList.Add(abbreviationDefinition);
            UpdateDocumentCustomAbbreviations(customList);
        }

        /// <summary>
        /// Performs the same remove, add and write-back sequence as
        /// AddCustomAbbreviationToDocument.
        /// </summary>
        public void UpdateCustomAbbreviation(AbbreviationDefinition abbreviationDefinition)
        {
            CustomAbbreviationList customList = DocumentCustomAbbreviations;
            customList.Remove(abbreviationDefinition.Abbreviation.AbbreviationForm);
            customList.Add(abbreviationDefinition);
            UpdateDocumentCustomAbbreviations(customList);
        }

        /// <summary>
        /// Writes the list by deleting every custom XML part in the list's namespace and adding one
        /// new part holding the whole list.
        /// </summary>
        public void UpdateDocumentCustomAbbreviations(CustomAbbreviationList customList)
        {
            Microsoft.Office.Core.CustomXMLParts customXmls =
            _document.CustomXMLParts.SelectByNamespace(CustomAbbreviationList.Namespace.NamespaceName);
            // remove all the current abbreviations
            for (int ctr = customXmls.Count; ctr > 0; ctr--)
            {
                // The count is taken once at the start and item [1] is deleted that many times;
                // the counter is never used as an index.
                customXmls[1].Delete();
            }

            // add all of the new abbreviations
            _document.CustomXMLParts.Add(customList.ToXml());
        }

        /// <summary>
        /// Builds an Abbreviations/Abbreviation XML document with one Abbr and one Description
        /// element per item, and inserts it as a table through TableInserter inside a single undo
        /// record.
        /// </summary>
        public void InsertLoa(bool shouldReplaceExisting, List<Abbreviation> loaItems, WordLoaTable existingWordLoa)
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode root = xmlDocument.CreateElement("Abbreviations");
            xmlDocument.AppendChild(root);
            // Items are written in the order given, so the caller's list order becomes the row
            // order passed to the transform.
            foreach (Abbreviation abbreviation in loaItems)
            {
                XmlNode abbrNode = xmlDocument.CreateElement("Abbreviation");
                root.AppendChild(abbrNode);

                XmlNode abbrAbbrNode = xmlDocument.CreateElement("Abbr");
                // Runs are passed through ProcessInvalidXmlCharacters before they become element
                // text.
                abbrAbbrNode.InnerText = XmlHelper.ProcessInvalidXmlCharacters(abbreviation.AbbreviationForm.AsRuns);
                abbrNode.AppendChild(abbrAbbrNode);

                XmlNode abbrDescNode = xmlDocument.CreateElement("Description");
                abbrDescNode.InnerText = XmlHelper.ProcessInvalidXmlCharacters(abbreviation.DescriptionForm.AsRuns);
                abbrNode.AppendChild(abbrDescNode);
            }

            string loaFormatContents = null;
            // When replacing, existingWordLoa must be non-null, because its XmlContent supplies
            // the format.
            if (shouldReplaceExisting)
            {
                loaFormatContents = existingWordLoa.XmlContent;
            }
            else
            {
                // The CodeBase URI is converted to a local path so the default format file is read
                // from the add-in assembly's folder.
                string assemblyCodeBaseDirectory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                if (assemblyCodeBaseDirectory != null)
                {
                    string loaFormatPath = Path.Combine(assemblyCodeBaseDirectory, "DefaultLoaFormat.xml");
                    // A missing DefaultLoaFormat.xml throws from File.ReadAllText, and the
                    // exception is not caught here.
                    loaFormatContents = File.ReadAllText(loaFormatPath);
                }
            }

            // With no format text, nothing is inserted and no error is reported.
            if (!string.IsNullOrEmpty(loaFormatContents))
            {
                // The using block closes the undo record even if the insert throws, so the user
                // can undo the insert in one step.
                using (new CustomUndoRecord(_document, "Insert LOA"))
                {
                    // The XSLT path is built by appending a backslash path to the same assembly
                    // directory.
                    string transformFilepath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\Transforms\\AbbrTransform.xslt";
                    TableInserter tableInserter = new TableInserter(
                            _document,
                            xmlDocument,
                            loaFormatContents,
                            transformFilepath,
                            LoaTableTitle);
                    if (shouldReplaceExisting)
                    {
                        tableInserter.ReplaceExistingTable(existingWordLoa);
                    }
                    else
                    {
                        tableInserter.InsertTableAtCursor();
                    }
                }
            }
        }

        /// <summary>
        /// A row counts as a header when Word marks it as a repeating heading row, or when its
        /// first cell contains the singular or abbreviated resource word in any case.
        /// </summary>
        private static bool IsLoaHeaderRow(Row row)
        {
            // If the row.HeadingFormat is set to true, it's a header.
            bool isHeader = false;
            // Word's COM booleans use -1 for true.
            if (row.HeadingFormat == -1)
            {
                isHeader = true;
            }
            if (!isHeader)
            {
                // Otherwise check to see if the word abbreviation or abbreviations is in the first cell.
                string rowContents = row.Cells[1].Range.Text.ToUpper();
                // Both sides are upper-cased, so the match ignores case; e.g. a first cell
                // "Abbreviations" matches the singular word if that word is contained in it.
                if (rowContents.Contains(Resources.AbbreviationSingular.ToUpper()) || rowContents.Contains(Resources.AbbreviationAbbreviated.ToUpper()))
                {
                    isHeader = true;
                }
            }
            return isHeader;
        }

        /// <summary>
        /// Inserting is allowed only in the main text, footnotes, endnotes, headers or footers, and
        /// never inside a field code; a cursor where none of the four checks holds is rejected.
        /// </summary>
        private bool CursorIsValid()
        {
            return (_wordCursor.InMainStory() ||
                    _wordCursor.InFootNote() ||
                    _wordCursor.InEndNote() ||
                    _wordCursor.InHeaderOrFooter()) &&
                   !_wordCursor.InFieldcode();
        }

        /// <summary>
        /// Loaded from the tab-delimited file on first read and then kept for the life of this
        /// manager.
        /// </summary>
        private HashSet<string> TitleCaseWords
        {
            get
            {
                if (_titleCaseWords == null)
                {
                    string tcFilePath = PathHelper.ResolveFilePath(TitleCaseWordsDictionaryFileName);
                    
                    _titleCaseWords = new HashSet<string>();
                    StringReaderMicro.ReadTabDelimitedFile(_titleCaseWords, tcFilePath, true, true, 1);
                }

                return _titleCaseWords;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins: an empty paragraph in a table
        /// header gives title case, then a paragraph in capitals gives upper case, then title-case
        /// text gives title case, then the start of a sentence or paragraph capitalizes the text;
        /// otherwise the text is returned unchanged.
        /// </summary>
        private WordText AdjustCaseForCursorLocation(WordText text)
        {
            WordText ret = text;
            // This comes first, so an empty header cell gets title case even when the header row
            // is written in capitals.
            if (_wordCursor.InTableHeader() && _wordCursor.InAnEmptyParagraph())
            {
                ret = text.ToTitleCase(TitleCaseWords);
            }
            else if (_wordCursor.InUpperCaseParagraph())
            {
                ret = text.ToUpperCase();
            }
            else if (_wordCursor.InTitleCaseText(TitleCaseWords))
            {
                ret = text.ToTitleCase(TitleCaseWords);
            }
            else if (_wordCursor.AtStartOfASentence() || _wordCursor.AtBeginningOfaParagraph())
            {
                ret = text.ToCapitalized();
            }

            return ret;
        }

        /// <summary>
        /// Never returns null: a null string gives an empty WordText, and any other string has its
        /// formatting reduced.
        /// </summary>
        private static WordText CleanRuns(string docWithAbbreviation)
        {
            WordText retButReallyUsefulText;
            if (docWithAbbreviation != null)
            {
                retButReallyUsefulText = new WordText(docWithAbbreviation);
                retButReallyUsefulText = RemoveExtraFormatting(retButReallyUsefulText);
            }
            else
            {
                retButReallyUsefulText = new WordText();
            }
            return retButReallyUsefulText;
        }

        /// <summary>
        /// Symbol characters are copied as they are; every other character is rebuilt keeping only
        /// subscript, superscript and italics, with underline set to none.
        /// </summary>
        private static WordText RemoveExtraFormatting(WordText wordText)
        {
            List<WordCharacter> orig = wordText.AsCharacters;
            List<WordCharacter> formatted = new List<WordCharacter>();
            foreach (WordCharacter wordCharacter in orig)
            {
                if (wordCharacter.Symbol)
                {
                    formatted.Add(wordCharacter.Copy);
                }
                else
                {
                    // The masks drop every other effect; e.g. an effect of SubScript combined with
                    // another flag keeps only SubScript.
                    EFontEffect effect = (wordCharacter.FontEffect & EFontEffect.SubScript) |
                                         (wordCharacter.FontEffect & EFontEffect.SuperScript);

                    // Only italics survives the mask, so bold and any other style are removed.
                    EFontStyle style = (wordCharacter.FontStyle & EFontStyle.Italic);

                    char character;
                    // The raw character is preferred unless it is the null character, in which
                    // case Character is used.
                    if (wordCharacter.CharacterRaw != Characters.CharacterNull)
                    {
                        character = wordCharacter.CharacterRaw;
                    }
                    else
                    {
                        character = wordCharacter.Character;
                    }
                    formatted.Add(new WordCharacter(character, wordCharacter.SymbolCodeHex, string.Empty, string.Empty, effect, style, EFontUnderlineStyle.None));
                }
            }

            return new WordText(formatted);
        }

        /// <summary>
        /// Returns the cached LOA table after checking that it still resolves; otherwise it
        /// searches at most once until the next reset, and a failed search also counts as done.
        /// </summary>
        public WordLoaTable WordLoaTable
        {
            get
            {
                // In some cases, we might've accidentally found the wrong LOA (e.g. if the document
                // was converted from PDF). Also, some MS exceptions might've been thrown
                // because it was a false-positive. We want to go back and redo the search and return
                // correct result.
                if (!ReferenceEquals(_wordLoaTable, null))
                {
                    try // Explicitly test the table in the cache (e.g., check if it's still valid)
                    {
                        // The value is discarded; only whether reading the range throws matters.
                        int ignore = _wordLoaTable.Range.Start; 
                    }
                    catch (Exception)
                    {
                        // Clearing both fields forces a new search just below, in the same call.
                        _wordLoaTable = null; // Table was bad, reset it
                        _searchedForLoa = false;
                    }
                }

                // A null result is cached too, through _searchedForLoa, so later reads return null
                // without scanning.
                if (ReferenceEquals(_wordLoaTable, null) && !_searchedForLoa)
                {
                    _wordLoaTable = FindListOfAbbreviations();
                    _searchedForLoa = true;
                }

                return _wordLoaTable;
            }

        }

        /// <summary>
        /// Uses two passes and returns the first table that qualifies, or null. Pass one matches a
        /// table's Title to LoaTableTitle. Pass two looks for a hand-made LOA: a table with two
        /// columns, at least three rows, the word abbreviation in the first non-blank paragraph
        /// among the three above it, and at least three body rows whose first cell looks like an
        /// abbreviation.
        /// </summary>
        private WordLoaTable FindListOfAbbreviations()
        {
            WordLoaTable wordLoaTableRet = null;
            try
            {
                // First see if we can find our special table that has our XML in the metadata.
                foreach (Table currTable in _document.Tables)
                {
                    // Title is read late-bound through InvokeMember; any exception in this pass is
                    // swallowed, and the search falls through to the heuristic pass.
                    if (string.Equals((string)currTable.GetType().InvokeMember("Title", BindingFlags.GetProperty, null, currTable, null), LoaTableTitle))
                        {
                        wordLoaTableRet = new WordLoaTable(currTable, this, _document); 
                        break;
                    }
                }
            }
            catch (Exception)
            {
                //couldnt find document title.
            }
            // If we couldn't find the special table with metadata...
            if (ReferenceEquals(wordLoaTableRet, null))
            {
                // ...search for a table that might be the user's own hand made version of an LOA.
                foreach (Table currTable in _document.Tables)
                {
                    // Get some simple stats about the table that might let us rule it out as an LOA easily.
                    if (currTable.Columns.Count == 2 && currTable.Rows.Count >= NumQualifyingAbbreviations)
                    {
                        // Look above the table for hints that it might be an LOA, i.e. the word "Abbreviation" in some form.
                        // Check the paragraph(s) immediately above the table (up to a limit, to be nice) looking for the word
                        // abbreviation. If we're blessed with finding a non-space Paragraph before the get the word, we'll
                        // consider this to be a foregone conclusion and stop searching.
                        bool quickDeterminationConfirmed = false;
                        // Paragraphs[1] is the table's first paragraph; Previous() then steps
                        // upward out of the table.
                        if (currTable.Range.Paragraphs.Count > 0)
                        {
                            Paragraph previousParagraph = currTable.Range.Paragraphs[1];
                            // Makes at most three steps upward. Blank paragraphs are skipped, and
                            // the first non-blank one decides: e.g. two empty paragraphs and then
                            // "List of Abbreviations" confirms on the third step, while a
                            // non-blank caption without the word stops the search unconfirmed.
                            for (int ctr = 0; ctr < NumQualifyingAbbreviations; ctr++)
                            {
                                Paragraph currPara = previousParagraph;
                                Paragraph previous = currPara.Previous();
                                if (previous == null)
                                {
                                    break;
                                }
                                string paraText = previous.Range.Text;
                                if (!string.IsNullOrEmpty(paraText.Trim()))
                                {
                                    // Compares in lower case against the singular word only, so a
                                    // plural that contains the singular also matches.
                                    if (paraText.ToLower().Contains(Resources.AbbreviationSingular.ToLower()))
                                    {
                                        quickDeterminationConfirmed = true;
                                    }
                                    break;
                                }
                                previousParagraph = previous;
                            }
                        }

                        if (quickDeterminationConfirmed )
                        {
                            // Make sure the abbreviations conform to the rules about them. 
                            int countOfGoodRows = 0;
                            // Only the first row can be skipped as a header; if it is not a header
                            // it is counted like any other row.
                            bool looksForHeaderRows = true;
                            foreach (Row cRow in currTable.Rows)
                            {
                                // We want to check the header in case it's formatted as a header,
                                // but only check the first row for the word "abbreviation"
                                // or its abbreviated form.
                                if (looksForHeaderRows && IsLoaHeaderRow(cRow))
                                {
                                    looksForHeaderRows = false;
                                    continue;
                                }
                                // We know we are past the header if we are here, so we don't need to
                                // look for it a second time.
                                looksForHeaderRows = false;

                                // Only the first column is checked; the description column is not
                                // examined.
                                Cell firstCell = cRow.Cells[1];
                                // The word limit is the same constant, three, so a first cell with
                                // no words or more than three words does not count.
                                int wordCount = firstCell.Range.Words.Count;
                                if (wordCount > NumQualifyingAbbreviations || wordCount <= 0)
                                {
                                    continue;
                                }

                                string cellText = firstCell.Range.Text;
                                // The trailing in-table paragraph mark is removed before measuring
                                // the cell.
                                if (StringHelper.EndsWith(cellText, Characters.ParagraphInsideTable))
                                {
                                    cellText = cellText.Substring(0, cellText.Length - 1);
                                }
                        
                                // The trimmed length must be 2 to 9 inclusive; e.g. "WHO" (3)
                                // counts, while "A" (1) and a 10-character entry do not.
                                int meaningfulLength = cellText.Trim().Length;
                                if (meaningfulLength >= MinQualifyingLength && meaningfulLength <= MaxQualifyingLength)
                                {
                                    countOfGoodRows++;
                                    // The row scan stops as soon as three good rows are found.
                                    if (countOfGoodRows >= NumQualifyingAbbreviations)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (countOfGoodRows >= NumQualifyingAbbreviations)
                            {
                                // The first qualifying table is used, and later tables are not
                                // checked.
                                wordLoaTableRet = new WordLoaTable(currTable, this, _document);
                                break;
                            }
                        }
                    }
                }
            }

            return wordLoaTableRet;
        }

        /// <summary>
        /// Gives the formatting for an abbreviations line in a table footer, taken from existing
        /// captioned tables when possible. The tables are scanned only when no prefix is cached or
        /// a required relative location is still unknown. The scan merges what each footer reveals
        /// into the _tf fields and stops once the requested flags are satisfied. When no footer
        /// gave a prefix, fixed defaults are returned.
        /// </summary>
        public void GetTableFooterDefaults(bool needSourceRelativeLocation, bool needNotesRelativeLocation,
                                           out List<WordCharacter> prefix, out char separator,
                                           out WordCharacter delimiter, out List<WordCharacter> spacesBefore,
                                           out List<WordCharacter> spacesAfter, out string paragraphProperties,
                                           out TableFooterLocations location,
                                           out AbbreviationsLocations abbreviationsLocation)
        {
            // This logic try's to get a "preferred" table footer example if there are more than one.
            // It relies on a certain AbbreviationsLocation relationship to the Source, etc.,
            // which would be the way in which we would create a footer example--but it
            // could all be wrong if the user created their footer example differently.

            if (_tfPrefix == null || (needSourceRelativeLocation && !_tfHaveSourceRelativeLocation) ||
                (needNotesRelativeLocation && !_tfHaveNotesRelativeLocation))
            {
                foreach (Table currTable in _document.Tables)
                {
                    // The wait cursor is shown per table and removed when each iteration ends,
                    // including when the loop breaks.
                    using (new WaitCursor())
                    {
                        if (IsTableValidAsAFooterExample(currTable))
                        {
                            // FromTable can return null; such tables are skipped.
                            TableFooter currentTableFooter = TableFooter.FromTable(currTable);
                            if (currentTableFooter != null)
                            {
                                // The footer location is set only once, from the first footer that
                                // has an abbreviations or source paragraph.
                                if (_tfLocation == TableFooterLocations.Unknown)
                                {
                                    if (currentTableFooter.AbbreviationsParagraph != null ||
                                        currentTableFooter.FirstSourceParagraph != null)
                                    {
                                        _tfLocation = currentTableFooter.Location;
                                    }
                                }

                                if (currentTableFooter.AbbreviationsParagraph != null)
                                {
                                    // Prefix, separator, spacing and paragraph properties all come
                                    // together from the first footer with an abbreviations
                                    // paragraph.
                                    if (_tfPrefix == null)
                                {
                                    _tfPrefix = currentTableFooter.AbbreviationsPrefix;
                                    _tfSeparator = currentTableFooter.AbbreviationsSeparator;
                                    _tfSpacesBefore = currentTableFooter.AbbreviationsSpacesBefore;
                                    _tfspacesAfter = currentTableFooter.AbbreviationsSpacesAfter;
                                        _tfParagraphProperties =
                                            ParagraphHelper.GetPropertiesXml(
                                                currentTableFooter.AbbreviationsParagraph);
                                }
                                // The delimiter is filled separately, so it can come from a later
                                // footer when the first one had none.
                                if (_tfDelimiter == null)
                                {
                                    _tfDelimiter = currentTableFooter.AbbreviationsDelimiter;
                                }
                                
                                    // If we don't have an abbrevationsLocation yet or the one for location is fixed/known,
                                    // take the one we have for this example and see if it fixes either of the unknown relative things.
                                if (_tfAbbreviationsLocation == AbbreviationsLocations.Unknown || IsAbbreviationsLocationKnown(currentTableFooter.AbbreviationsLocation))
                                {
                                    // Taken when nothing is stored yet or this footer's location
                                    // is fully known; a known location from a later footer
                                    // replaces an earlier one, and both relative flags are reset
                                    // from this footer's paragraphs.
                                    _tfAbbreviationsLocation = currentTableFooter.AbbreviationsLocation;
                                        _tfHaveNotesRelativeLocation =
                                            currentTableFooter.FirstNotesParagraph != null;
                                        _tfHaveSourceRelativeLocation =
                                            currentTableFooter.FirstSourceParagraph != null;
                                }
                                    else if (_tfAbbreviationsLocation == AbbreviationsLocations.UnknownFirst &&
                                             _tfHaveNotesRelativeLocation)
                                {
                                        // We haven't seen enough of the relativeness of our abbreviations (unknown, first)
                                        // and we have an example with notes-relativity. Since the current example
                                        // has more info, let's try and borrow that from it.

                                        if (currentTableFooter.FirstSourceParagraph != null)
                                        {
                                            // Reached only when this footer's location is not
                                            // fully known. Example: stored UnknownFirst with notes
                                            // known, and this footer has a source paragraph; if
                                            // this footer is also UnknownFirst the result is
                                            // First, otherwise AfterSourceBeforeNotes.
                                            _tfAbbreviationsLocation =
                                                currentTableFooter.AbbreviationsLocation ==
                                                AbbreviationsLocations.UnknownFirst
                                                    ? AbbreviationsLocations.First
                                                    : AbbreviationsLocations.AfterSourceBeforeNotes;

                                        _tfHaveSourceRelativeLocation = true;
                                        }
                                    }
                                    else if (_tfAbbreviationsLocation == AbbreviationsLocations.UnknownLast &&
                                             _tfHaveNotesRelativeLocation)
                                {
                                        // We haven't seen enough of the relativeness of our abbreviations (unknown, last)
                                        // and we have an example with notes-relativity. Since the current example
                                        // has more info, let's try and borrow that from it.
                                        if (currentTableFooter.FirstSourceParagraph != null)
                                        {
                                            // Stored UnknownLast with notes known: this footer
                                            // being UnknownFirst gives AfterNotesBeforeSource,
                                            // otherwise Last.
                                            _tfAbbreviationsLocation =
                                                currentTableFooter.AbbreviationsLocation ==
                                                AbbreviationsLocations.UnknownFirst
                                                    ? AbbreviationsLocations.AfterNotesBeforeSource
                                                    : AbbreviationsLocations.Last;

                                        _tfHaveSourceRelativeLocation = true;
                                        }
                                    }
                                    else if (_tfAbbreviationsLocation == AbbreviationsLocations.UnknownFirst &&
                                             _tfHaveSourceRelativeLocation)
                                {
                                        // We haven't seen enough of the relativeness of our abbreviations (unknown, first)
                                        // and we have an example with source-relativity. Since the current example
                                        // has more info, let's try and borrow that from it.

                                        if (currentTableFooter.FirstNotesParagraph != null)
                                        {
                                            // Stored UnknownFirst with source known: this footer
                                            // being UnknownFirst gives First, otherwise
                                            // AfterNotesBeforeSource.
                                            _tfAbbreviationsLocation = currentTableFooter.AbbreviationsLocation ==
                                                                           AbbreviationsLocations.UnknownFirst
                                                                               ? AbbreviationsLocations.
                                                                                     First
                                                                               : AbbreviationsLocations.
                                                                                     AfterNotesBeforeSource;

                                        _tfHaveNotesRelativeLocation = true;
                                        }
                                    }
                                    else if (_tfAbbreviationsLocation == AbbreviationsLocations.UnknownLast &&
                                             _tfHaveSourceRelativeLocation)
                                {
                                        // We haven't seen enough of the relativeness of our abbreviations (unknown, last)
                                        // and we have an example with source-relativity. Since the current example
                                        // has more info, let's try and borrow that from it.

                                        if (currentTableFooter.FirstNotesParagraph != null)
                                        {
                                            // Stored UnknownLast with source known: this footer
                                            // being UnknownFirst gives AfterSourceBeforeNotes,
                                            // otherwise Last.
                                            _tfAbbreviationsLocation = currentTableFooter.AbbreviationsLocation ==
                                                                       AbbreviationsLocations.UnknownFirst
                                                                           ? AbbreviationsLocations.
                                                                                 AfterSourceBeforeNotes
                                                                           : AbbreviationsLocations.
                                                                                 Last;

                                        _tfHaveNotesRelativeLocation = true;
                                    }
                                }

                                    // Checked only after a footer with an abbreviations paragraph;
                                    // the scan ends once every requested relative location is
                                    // known.
                                    if ((!needSourceRelativeLocation || _tfHaveSourceRelativeLocation) &&
                                        (!needNotesRelativeLocation || _tfHaveNotesRelativeLocation))
                                {
                                     break;
                                }
                            }
                        }
                    }
                }
                }
            }

            // Defaults apply when no captioned table had a usable abbreviations line: an empty
            // prefix, '=' as separator, no delimiter, one space on each side and no paragraph
            // properties.
            if (_tfPrefix == null)
            {
                // Provide defaults if there were no table footer examples that we liked.
                prefix = new List<WordCharacter>();
                separator = '=';
                delimiter = null;
                spacesBefore = new List<WordCharacter> { new WordCharacter(Characters.Space, "") };
                spacesAfter = new List<WordCharacter> { new WordCharacter(Characters.Space, "") };
                paragraphProperties = null;
                abbreviationsLocation = AbbreviationsLocations.UnknownFirst; // no preference
                // A footer location found during the scan is still used even when no prefix was
                // found.
                location = (_tfLocation != TableFooterLocations.Unknown) ? _tfLocation : TableFooterLocations.AfterTable; // TA and Docs convention default
            }
            else
            {
                prefix = _tfPrefix;
                separator = _tfSeparator;
                delimiter = _tfDelimiter;
                spacesBefore = _tfSpacesBefore;
                spacesAfter = _tfspacesAfter;
                paragraphProperties = _tfParagraphProperties;
                location = _tfLocation;
                abbreviationsLocation = _tfAbbreviationsLocation;
            }
        }

        /// <summary>
        /// A table is an example when its caption prefix (ignoring case and leading whitespace)
        /// opens either its first cell, if that cell has a row to itself, or the paragraph just
        /// before the table.
        /// </summary>
        private bool IsTableValidAsAFooterExample(Table table)
        {
             // Make sure there's a table title
            bool isValid = false;

            Cell cell = table.Range.Cells[1];
            // The first cell has a row to itself when it is the only cell or when the second cell
            // is on a different row, as with a merged title row.
            if (table.Range.Cells.Count == 1 || cell.RowIndex != table.Range.Cells[2].RowIndex)
            {
                // See if the caption header is in the cell
                if (cell.Range.Text.TrimStart().StartsWith(Resources.TableHeaderPrefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    isValid = true;
                }
            }

            if (!isValid)
            {
                // See if the caption header is in the paragraph before the table
                Paragraph paraBeforeTable = table.Range.Paragraphs.First.Previous();
                if (paraBeforeTable != null)
                {
                    isValid = paraBeforeTable.Range.Text.TrimStart().StartsWith(Resources.TableHeaderPrefix, StringComparison.CurrentCultureIgnoreCase);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Only the four fully positioned values count as known; Unknown, UnknownFirst, UnknownLast
        /// and any other value do not.
        /// </summary>
        private bool IsAbbreviationsLocationKnown(AbbreviationsLocations location)
        {
            return location == AbbreviationsLocations.AfterNotesBeforeSource || location == AbbreviationsLocations.AfterSourceBeforeNotes ||
                location == AbbreviationsLocations.First || location == AbbreviationsLocations.Last;
        }

        /// <summary>
        /// Footer format cache, filled by GetTableFooterDefaults and cleared by
        /// ResetCachedTableFormat; a null _tfPrefix means no example has supplied one yet.
        /// </summary>
        private List<WordCharacter> _tfPrefix;
        private WordCharacter _tfDelimiter;
        private List<WordCharacter> _tfSpacesBefore;
        private char _tfSeparator;
        private List<WordCharacter> _tfspacesAfter;
        private string _tfParagraphProperties;
        private TableFooterLocations _tfLocation;
        private AbbreviationsLocations _tfAbbreviationsLocation;
        private bool _tfHaveSourceRelativeLocation;
        private bool _tfHaveNotesRelativeLocation;
        /// <summary>
        /// Table title used to recognize an LOA inserted by this code before any heuristic search.
        /// </summary>
        public const string LoaTableTitle = @"Symenex_LOA";
        /// <summary>
        /// Used as the minimum row count, the number of paragraphs searched above a table, the
        /// maximum words in a first cell and the number of good rows needed.
        /// </summary>
        private const int NumQualifyingAbbreviations = 3;
        /// <summary>
        /// Inclusive bounds on the trimmed length of a first cell that counts as an abbreviation.
        /// </summary>
        private const int MinQualifyingLength = 2;
        private const int MaxQualifyingLength = 9;
    }
}
