/*
 * Finds abbreviation master-list tables among the document's table-cell paragraphs.
 * FindAllMasterListTables takes the first tokens of paragraphs in the "InTable" category and
 * groups consecutive tokens by table Id into Table objects. A table is kept only if the selector
 * accepts its heading and format, and then its abbreviation definitions and final check. Before
 * the definitions check runs, each kept table is rebuilt so that its cells hold every token of
 * their paragraphs. Tables that pass are wrapped as MasterListTable with the selector's column
 * indices.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
	public class MasterListTableFinderImpl : IMasterListTableFinder
	{
		/// <summary>
		/// Shared by all instances and used whenever no selector is set, including when the
		/// constructor receives null.
		/// </summary>
		private static IMasterListTableSelector _defaultSelector = new MasterListTableSelectorImpl();

		private IMasterListTableSelector _selector;
		/// <summary>
		/// The getter stores the fallback in _selector, so once defaulted the instance keeps the
		/// shared selector.
		/// </summary>
		public IMasterListTableSelector MasterListTableSelector { get { return _selector = _selector ?? _defaultSelector; } set { _selector = value; } }

		public MasterListTableFinderImpl(IMasterListTableSelector selector)
		{
			MasterListTableSelector = selector;
		}

		/// <summary>
		/// Returns null when the input is null, has no "InTable" entry, or that entry is empty;
		/// otherwise it returns a list, which may be empty.
		/// </summary>
		public List<MasterListTable> FindAllMasterListTables(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> tokensByCategory)
		{
			if (tokensByCategory == null)
			{
				return null;
			}
			List<ISequentialTokenPlus> tableCellParagraphFirstTokens;
			if (tokensByCategory.TryGetValue("InTable", out tableCellParagraphFirstTokens))
			{
				var tablesMeetingFormatCriteria = CreateTablesMeetingFormatCriteria(tableCellParagraphFirstTokens);
				if (tablesMeetingFormatCriteria != null)
				{
					var abbreviationDefinitionTables = new List<MasterListTable>();
					foreach (var table in tablesMeetingFormatCriteria)
					{
						var createTable = MasterListTableSelector.MeetsAbbreviationDefinitionsCriteria(table);
						if (createTable && MasterListTableSelector.MeetsFinalSelectionCriteria(table))
						{
							abbreviationDefinitionTables.Add(new MasterListTable(table,
								MasterListTableSelector.AbbreviationColumnIndex,
								MasterListTableSelector.DescriptionColumnIndex,
								MasterListTableSelector.LoaRuleColumnIndex,
								MasterListTableSelector.ExpandRuleColumnIndex
								));
						}
					}
					return abbreviationDefinitionTables;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the tokens in order and relies on tokens of one table arriving together.
		/// currentTable is the table being collected, and currentTableId remembers the last table
		/// whose heading failed, so its later tokens are skipped. Example: tokens A, A, B, B, where
		/// A has no heading and B has one. The first A token creates and rejects A and records its
		/// Id, the second A is skipped, and then B is started and collected.
		/// </summary>
		private List<Table> CreateTablesMeetingFormatCriteria(IEnumerable<ISequentialTokenPlus> tableCellParagraphFirstTokens)
		{
			if (tableCellParagraphFirstTokens == null || tableCellParagraphFirstTokens.Count() == 0)
			{
				return null;
			}

			var tablesMeetingFormatCriteria = new List<Table>();

			Table currentTable = null;
			var currentTableId = string.Empty;

			foreach (var firstTableToken in tableCellParagraphFirstTokens)
			{
				if (firstTableToken != null && firstTableToken.TableCell != null)
				{
					var tableCell = firstTableToken.TableCell;

					// A change of table Id closes the current table; it is kept only if it meets
					// the format criteria, and its cells are then expanded to full paragraphs.
					if (currentTable != null && currentTable.Id != tableCell.TableId)
					{
						if (MasterListTableSelector.MeetsTableFormatCriteria(currentTable))
						{
							AddAllTableCellParagraphTokens(currentTable);
							tablesMeetingFormatCriteria.Add(currentTable);
						}
						currentTable = null;
					}

					if (currentTable == null)
					{
						if (tableCell.TableId == currentTableId)
						{
							continue;
						}

						currentTable = new Table(tableCell.TableId);
						currentTable.AddToken(tableCell, firstTableToken);

						// The heading test sees only the table's first token, which is enough
						// because it looks at the text before the table.
						if (!MasterListTableSelector.MeetsTableHeadingCriteria(currentTable))
						{
							currentTable = null;
							currentTableId = tableCell.TableId;
						}
					}
					else if (tableCell.TableId == currentTable.Id)
					{
						currentTable.AddToken(tableCell, firstTableToken);
					}
				}
			}

			// The last table is closed here, because no later change of Id closes it.
			if (currentTable != null && MasterListTableSelector.MeetsTableFormatCriteria(currentTable))
			{
				if (MasterListTableSelector.MeetsTableHeadingCriteria(currentTable))
				{
					AddAllTableCellParagraphTokens(currentTable);
					tablesMeetingFormatCriteria.Add(currentTable);
				}
			}
			return tablesMeetingFormatCriteria;
		}

		/// <summary>
		/// Replaces each cell's list of first tokens with the full token runs of those paragraphs.
		/// Tokens are first kept in an array at their original positions, because the cell's list
		/// is cleared before they are re-added through AddToken. A cell is rebuilt only if at least
		/// one of its tokens belongs to this table.
		/// </summary>
		private void AddAllTableCellParagraphTokens(Table table)
		{
			if (table == null || table.Rows == null || table.Rows.Values == null)
			{
				return;
			}
			foreach (var currentRow in table.Rows.Values)
			{
				if (currentRow == null || currentRow.Cells == null || currentRow.Cells.Values == null)
				{
					continue;
				}
				foreach (var cell in currentRow.Cells.Values)
				{
					if (cell.Tokens == null || cell.Tokens.Count == 0)
					{
						continue;
					}
					ISequentialTokenPlus[] tempTokenList = new ISequentialTokenPlus[cell.Tokens.Count];
					bool doNotOverwrite = false;
					for (int i = 0; i < cell.Tokens.Count; i++)
					{
						var token = cell.Tokens[i];
						if (token?.TableCell != null)
						{
							if (token?.TableCell?.TableId == table.Id)
							{
								tempTokenList[i] = token;
								if (!doNotOverwrite)
								{
									doNotOverwrite = true;
								}
							}
						}
					}
					if (doNotOverwrite)
					{
						cell.Tokens.Clear();
						foreach (var tokenPlus in tempTokenList)
						{
							if (tokenPlus != null)
							{
								AddTableCellParagraphTokens(table, tokenPlus);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds tokens from the paragraph's first token onward, following Next, until a token is on
		/// another line number or the chain ends; the first token is always added.
		/// </summary>
		private void AddTableCellParagraphTokens(Table table, ISequentialTokenPlus paragraphFirstToken)
		{
			if (table != null && paragraphFirstToken != null && paragraphFirstToken.TableCell != null)
			{
				if (table.Id == paragraphFirstToken.TableCell.TableId)
				{
					var tableCell = paragraphFirstToken.TableCell;
					var lineNumber = paragraphFirstToken.LineNumber;
					var token = paragraphFirstToken;
					do
					{
						table.AddToken(tableCell, token);
						token = token.Next as ISequentialTokenPlus;
					}
					while (token != null && token.LineNumber == lineNumber);
				}
			}
		}

	}
}
