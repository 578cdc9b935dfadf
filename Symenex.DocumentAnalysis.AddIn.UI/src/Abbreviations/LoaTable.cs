/*
 * Wraps a Word table that lists abbreviations, reading its rows and inserting new entries in
 * sorted order. Rows are read by parsing the table range's WordprocessingML and pairing each row
 * element with the Word Row at the same position. Add finds the first row that sorts after the new
 * abbreviation, inserts a row there inside one undo record, and fills both cells through the
 * manager. WordLoaRow reads the first cell's runs from the XML, both for comparison and to detect
 * header rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.Common;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Row = Microsoft.Office.Interop.Word.Row;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
	public class WordLoaTable : LoaTable<WordLoaRow>
	{
		private readonly Table table;
		private readonly AbbreviationManager manager;
		private readonly Document document;

		/// <summary>
		/// Fetched from Word on every access, so it reflects the table's current content.
		/// </summary>
		public string XmlContent => table.Range.WordOpenXML;

		public Microsoft.Office.Interop.Word.Range Range => table.Range;

		private static readonly XNamespace W =
			(XNamespace)"http://schemas.openxmlformats.org/wordprocessingml/2006/main";

		private static readonly XName WTr = W + "tr";

		private Rows Rows => table.Rows;

		public WordLoaTable(Table table, AbbreviationManager manager, Document document)
		{
			this.table = table;
			this.manager = manager;
			this.document = document;
		}

		protected override IEnumerable<WordLoaRow> GetLoaRows()
		{
			var loaRows = XDocument.Parse(XmlContent).Descendants(WTr).ToList();
			// Word's Rows collection is 1-based, so the XML row at index 0 pairs with Rows[1].
			// Select is lazy, so each Row is fetched only when it is enumerated.
			return loaRows.Select((x, index) => new WordLoaRow(x, Rows[index + 1]));
		}

		public void Delete()
		{
			table.Delete();
		}

		public bool Add(Abbreviation abbreviation, out Range rangeOfLoaEntry)
		{
			rangeOfLoaEntry = null;
			if (abbreviation == null || table == null)
				return false;

			// Uses culture-sensitive string.Compare. Example: inserting "DB" among "API", "CPU"
			// and "XML" selects the "XML" row. A null AbbreviationText compares as smaller, so the
			// new row is never placed before such a row. When no row matches, the new row is
			// appended.
			var rowToInsertBefore = GetAbbreviationRows()
				.FirstOrDefault(row => string.Compare(abbreviation.AbbreviationForm.GetTextToCompare(), row.AbbreviationText) < 0);

			// Groups the row insertion and both cell writes into a single undo step.
			using (new CustomUndoRecord(document, Resources.UndoFixAddToLoa))
			{
				var newRow = (rowToInsertBefore?.Row == null)
					? Rows.Add(Type.Missing)
					: Rows.Add(rowToInsertBefore.Row);
				// The cell is selected first because InsertAbbreviationAtCursor writes at the
				// current selection. Cell 1 gets the abbreviation and cell 2 the description.
				newRow.Cells[1].Select();
				manager.InsertAbbreviationAtCursor(abbreviation, AbbreviationForm.Abbreviation, false, false);
				newRow.Cells[2].Select();
				manager.InsertAbbreviationAtCursor(abbreviation, AbbreviationForm.Description, false, false);
				rangeOfLoaEntry = newRow.Range.Duplicate;
			}

			return true;
		}
	}

	public class WordLoaRow : ILoaRow
	{
		private static readonly XNamespace W =
			(XNamespace)"http://schemas.openxmlformats.org/wordprocessingml/2006/main";

		private static readonly XName WTblHeader = W + "tblHeader";
		private static readonly XName WTc = W + "tc";
		private static readonly XName Wr = W + "r";
		private readonly XElement xElement;

		public WordLoaRow(XElement xElement, Row row)
		{
			this.xElement = xElement;
			this.Row = row;
		}

		public Row Row { get; }
		public int Index => Row.Index;

		public string AbbreviationText
		{
			get
			{
				var tc = xElement.Elements(WTc).FirstOrDefault();
				if (tc == null)
					return null;
				// Returns null when the row XML has no cell.
				return ExtractRunsFromTableColumn(tc).GetTextToCompare();
			}
		}

		public bool HasHeaderRowKeywords
		{
			get
			{
				var tc = xElement.Element(WTc);
				if (tc == null)
					return false;
				// Both sides are upper-cased, so matching the resource strings ignores case.
				var text = ExtractRunsFromTableColumn(tc).Text.ToUpper();
				return text.Contains(Resources.AbbreviationSingular.ToUpper()) ||
					   text.Contains(Resources.AbbreviationAbbreviated.ToUpper());
			}
		}

		public bool HasHeaderRowProperty => xElement.Descendant(WTblHeader) != null;

		private static WordText ExtractRunsFromTableColumn(XContainer column)
		{
			var runs = column.Descendants(Wr);
			var initialText = string.Empty;
			// Adding an XElement to a string uses its ToString, so WordText receives the runs'
			// concatenated markup, not plain text. With no runs, it receives an empty string.
			return new WordText(runs.Aggregate(initialText, (current, run) => current + run));
		}
	}
}
