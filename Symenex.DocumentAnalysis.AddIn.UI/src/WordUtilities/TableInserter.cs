/*
 * Builds a Word table from the abbreviations XML by running an XSLT stylesheet over it, writes the
 * result to a temporary XML file, and inserts that file at the Word selection. Both public entry
 * points go through CreateTable, which passes the table-properties XML to the stylesheet as a
 * parameter and returns the output path, or an empty string on failure. Inserting at the cursor
 * first checks placement through a WordCursor bound to the document's application and may add a
 * paragraph. It then inserts the file, sets the table's Title by late binding and puts the caret
 * in the first cell. Replacing a table deletes the old one and runs the same insertion at its
 * former start.
 */
using System;
using System.Net;
using System.Xml;
using System.Xml.Xsl;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.Core.Common;
using Microsoft.Office.Interop.Word;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public class TableInserter
    {
        /// <summary>
        /// Gets its WordApplication in the constructor, so every placement query reads the same
        /// live Selection that the insertion changes.
        /// </summary>
        private readonly WordCursor _cursor = new WordCursor();
        private readonly string _tableTitle;

        /// <summary>
        /// The document must be non-null because its Application is read here. A null abbreviations
        /// document or empty properties XML is not rejected here; the public methods throw
        /// ArgumentNullException for them later.
        /// </summary>
        public TableInserter(Document document, XmlDocument abbreviationsAsXmlDoc,
                             string tablePropertiesToUseForNewTableAsXml, string transformFilePath,
                             string tableTitle)
        {
            AbbreviationsAsXmlDoc = abbreviationsAsXmlDoc;
            TablePropertiesToUseForNewTableAsXml = tablePropertiesToUseForNewTableAsXml;
            Document = document;
            TransformFilePath = transformFilePath;
            _cursor.WordApplication = Document.Application;
            _tableTitle = tableTitle;
        }

        private Document Document { get; }

        private XmlDocument AbbreviationsAsXmlDoc { get; }

        private string TablePropertiesToUseForNewTableAsXml { get; }

        private string TransformFilePath { get; }

        public bool InsertTableAtCursor()
        {
            if (AbbreviationsAsXmlDoc != null && !string.IsNullOrEmpty(TablePropertiesToUseForNewTableAsXml))
            {
                if (CursorIsValid())
                {
                    // The option is read here and written back after the insertion, so
                    // InsertFile's own setting does not leave the user's preference changed.
                    var confirmConversions = Document.Application.Options.ConfirmConversions;

                    // A malformed properties XML throws out of this call, because CreateTable
                    // loads it outside any try block. A failed transform instead gives an empty
                    // path, and the document is left untouched.
                    string xmlFile = CreateTable();
                    if (string.IsNullOrEmpty(xmlFile))
                    {
                        return false;
                    }

                    // Runs before the table is inserted so the table lands in its own empty paragraph
                    // rather than splitting the text that follows.
                    InsertParagraphIfNecessary();

                    bool result = InsertTableAtCursor(xmlFile);

                    Document.Application.Options.ConfirmConversions = confirmConversions;

                    return result;
                }

                // An unsuitable caret position gives false rather than an exception; the exception
                // is only for missing configuration.
                return false;
            }

            throw new ArgumentNullException("TablePropertiesToUseForNewTableAsXml or AbbreviationsAsXmlDoc not set.");
        }

        private bool CursorIsValid()
        {
            return CursorIsValid(_cursor);
        }

        /// <summary>
        ///  Is the cursor in a place where the table can be inserted
        /// </summary>
        public static bool CursorIsValid(WordCursor cursor)
        {
            // All four conditions must hold: a collapsed selection, in the main text story, at a
            // paragraph start or end, and outside any table. For example, a caret in the middle of
            // a sentence returns false.
            if (cursor.ASingleSelection() && cursor.InMainStory() && cursor.AtBeginningOrEndOfaParagraph() && !cursor.InTable())
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The range is captured before InsertFile so that it can be used afterwards to find the
        /// inserted table. Any exception during insertion, titling or caret placement is reported
        /// as false.
        /// </summary>
        private bool InsertTableAtCursor(string xmlFile)
        {
            try
            {
                var currentRange = Document.Application.Selection.Range;
                InsertTable(xmlFile);

                var replaceString = Document.Application.Selection.Range;
                replaceString.Delete();

                // If the captured range holds no table after the insertion, its end is pushed two
                // characters forward so that Tables can reach the new table.
                if (currentRange.Tables.Count == 0)
                {
                    currentRange.MoveEnd(WdUnits.wdCharacter, 2);
                }

                // The title is set before the caret moves, and both steps do nothing when the
                // range holds no table.
                AddTitlePropertyToInsertedTable(currentRange);

                SetCursorInsideTheFirstCellOfTheTable(currentRange);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Word collections are 1-based, so [1] is the first table and the first cell of the first
        /// row. The cell range is duplicated before it is collapsed to its start, so the cell's own
        /// range is not changed.
        /// </summary>
        private void SetCursorInsideTheFirstCellOfTheTable(Range currentRange)
        {
            if (currentRange.Tables.Count > 0)
            {
                var table = currentRange.Tables[1];

                if (table.Rows.Count > 0 && table.Rows[1].Cells.Count > 0)
                {
                    var cellDefaultRange = table.Rows[1].Cells[1].Range.Duplicate;
                    cellDefaultRange.SetRange(cellDefaultRange.Start, cellDefaultRange.Start);
                    cellDefaultRange.Select();
                }
            }
        }

        /// <summary>
        /// A paragraph is added only at the start of a non-empty paragraph that looks like the
        /// start of a sentence. At a paragraph end, or in an empty paragraph, nothing is inserted.
        /// </summary>
        private void InsertParagraphIfNecessary()
        {
            // If the cursor is in a text paragraph, insert a paragraph before the cursor position
            if (_cursor.AtBeginningOfaParagraph() && _cursor.AtStartOfASentence() && !_cursor.InAnEmptyParagraph())
            {
                _cursor.InsertParagraphAndMoveToParagraph();
            }
        }

        /// <summary>
        ///  Inserts a Microsoft Word XML file as a table
        /// </summary>
        private void InsertTable(string xmlFile)
        {
            // The interop signature needs ConfirmConversions as a ref object; false stops Word
            // from prompting about the file format.
            object confirmConversions = false;
            Document.Application.Selection.InsertFile(xmlFile, Type.Missing, ref confirmConversions, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Title is read and written through InvokeMember on the COM object rather than through the
        /// typed interface. An existing non-empty title is kept. Any exception is swallowed, so a
        /// missing title never fails the insertion.
        /// </summary>
        private void AddTitlePropertyToInsertedTable(Range currentRange)
        {
            if (currentRange.Tables.Count > 0)
            {
                try
                {
                    Table table = currentRange.Tables[1];
                    var tableTitle = (string) table.GetType().InvokeMember("Title", System.Reflection.BindingFlags.GetProperty,
                        null, table, null);

                    if (string.IsNullOrEmpty(tableTitle))
                    {
                        // As of Word 2013, the object model doesn't support setting a table title, so
                        // this is how we're getting around that issue.
                        table.GetType().InvokeMember("Title", System.Reflection.BindingFlags.SetProperty,
                                                     null, table, new object[] { _tableTitle });

                        var newTableTitle = (string) table.GetType().InvokeMember("Title", System.Reflection.BindingFlags.GetProperty,
                            null, table, null);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private string CreateTable()
        {
            var tablePropertiesAsXmlDoc = new XmlDocument();
            tablePropertiesAsXmlDoc.LoadXml(TablePropertiesToUseForNewTableAsXml);

            var xsltArgumentList = new XsltArgumentList();
            // The stylesheet receives the properties document as a parameter named Table in no
            // namespace.
            xsltArgumentList.AddParam("Table", "", tablePropertiesAsXmlDoc);

            return GetTransformedXmlFilePath(xsltArgumentList);
        }

        /// <summary>
        /// The stylesheet is compiled in debug mode with scripts enabled, and its imports are
        /// resolved with the default network credentials. The output file is named after the
        /// stylesheet in the temp folder; for example, Abbrev.xslt becomes Abbrev.xml. Any existing
        /// file of that name is deleted first, so each call overwrites the same path.
        /// </summary>
        private string GetTransformedXmlFilePath(XsltArgumentList xsltArgumentList)
        {
            var xsltSettings = new XsltSettings {EnableScript = true};

            try
            {
                var transform = new XslCompiledTransform(true);

                var resolver = new XmlUrlResolver {Credentials = CredentialCache.DefaultCredentials};
                transform.Load(TransformFilePath,
                               xsltSettings,
                               resolver);

                var outputFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(),System.IO.Path.GetFileNameWithoutExtension(TransformFilePath) + ".xml" );
                if (System.IO.File.Exists(outputFilePath))
                {
                    System.IO.File.Delete(outputFilePath);
                }
                
                var tempXmlWriter = XmlWriter.Create(outputFilePath);
                
                transform.Transform(AbbreviationsAsXmlDoc, xsltArgumentList, tempXmlWriter);
                // The writer is flushed and closed before the path is returned, so Word reads a
                // complete file.
                tempXmlWriter.Flush();
                tempXmlWriter.Close();

                return outputFilePath;
            }
            catch (Exception)
            {
            }

            // On any failure an empty path is returned; callers check for it before changing
            // the document.
            return "";
        }

        /// <summary>
        /// Uses the same configuration check as insertion but skips the caret-position check,
        /// because the position comes from the table being replaced.
        /// </summary>
        public bool ReplaceExistingTable(WordLoaTable tableToReplace)
        {
            if (AbbreviationsAsXmlDoc == null || string.IsNullOrEmpty(TablePropertiesToUseForNewTableAsXml))
            {
                throw new ArgumentNullException("TablePropertiesAsXml or AbbreviationsAsXmlDoc not set.");
            }

            string xmlFile = CreateTable();

            return ReplaceExistingTable(tableToReplace, xmlFile);
        }

        private bool ReplaceExistingTable(WordLoaTable tableToReplace, string xmlFile)
        {
            if (string.IsNullOrEmpty(xmlFile))
            {
                return false;
            }

            try
            {
                // The caret goes just past the table, and a paragraph is added there unless it is
                // already empty. This leaves a paragraph to receive the new table once the old one
                // is deleted.
                Document.Range(tableToReplace.Range.End, tableToReplace.Range.End).Select();

                if (!_cursor.InAnEmptyParagraph())
                {
                    _cursor.InsertParagraphAndStayAtCursorBeforeInsertion();
                }
               
                // The start is captured before the delete because the table's range no longer
                // points at the table afterwards.
                int start = tableToReplace.Range.Start;
                
                tableToReplace.Delete();

                Document.Range(start, start).Select();

                // The inner result is passed back so a failed insertion is reported.
                return InsertTableAtCursor(xmlFile);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
