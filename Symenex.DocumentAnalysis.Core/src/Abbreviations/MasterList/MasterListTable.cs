/*
 * Wraps a Table that was accepted as an abbreviation master list and reads its rows by column
 * role. The four column indices default to 0–3 for abbreviation, description, LOA rule and expand
 * rule, and each can be overridden per instance. Each accessor looks up the row by key, takes the
 * cell at that role's index and returns the cell's tokens.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
	public class MasterListTable : IMasterListTable
	{
		public const int DefaultAbbreviationColumnIndex = 0;
		public const int DefaultDescriptionColumnIndex = 1;
		public const int DefaultLoaRuleColumnIndex = 2;
		public const int DefaultExpandRuleColumnIndex = 3;

		/// <summary>
		/// Rows are keyed by index, so a missing key reads as null instead of throwing; the setter
		/// replaces any row already at that key or adds a new one.
		/// </summary>
		public Row this[int i]
		{
			get { return Table.Rows.ContainsKey(i) ? Table.Rows[i] : null; }
			set { if (Table.Rows.ContainsKey(i)) Table.Rows.Remove(i); Table.Rows.Add(i, value); }
		}
		public int RowCount => Table.RowCount;
		public IEnumerable<Row> Rows => Table.Rows.Values;

		internal ushort AbbreviationColumnIndex { get; set; }

		internal ushort DescriptionColumnIndex { get; set; }

		internal ushort LoaRuleColumnIndex { get; set; }

		internal ushort ExpandRuleColumnIndex { get; set; }

		internal Table Table { get; set; }

		public MasterListTable(
			Table table,
			ushort abbreviationColumnIndex = DefaultAbbreviationColumnIndex,
			ushort descriptionColumnIndex = DefaultDescriptionColumnIndex,
			ushort loaRuleColumnIndex = DefaultLoaRuleColumnIndex,
			ushort expandRuleColumnIndex = DefaultExpandRuleColumnIndex)
		{
			// A table with zero rows is rejected with the same ArgumentNullException as a null
			// table.
			if (table == null || table.RowCount == 0)
			{
				throw new System.ArgumentNullException(nameof(table));
			}
			Table = table;
			AbbreviationColumnIndex = abbreviationColumnIndex;
			DescriptionColumnIndex = descriptionColumnIndex;
			LoaRuleColumnIndex = loaRuleColumnIndex;
			ExpandRuleColumnIndex = expandRuleColumnIndex;
		}

		/// <summary>
		/// Returns null when the row or the cell at AbbreviationColumnIndex is missing, so callers
		/// must handle sparse rows.
		/// </summary>
		public List<ISequentialTokenPlus> AbbreviationAt(int rowIndex)
		{
			if (this[rowIndex] == null || this[rowIndex][AbbreviationColumnIndex] == null)
			{
				return null; 
			}
			return this[rowIndex][AbbreviationColumnIndex].Tokens;
		}

		/// <summary>
		/// Same lookup as AbbreviationAt, using DescriptionColumnIndex.
		/// </summary>
		public List<ISequentialTokenPlus> DescriptionAt(int rowIndex)
		{
			if (this[rowIndex] == null || this[rowIndex][DescriptionColumnIndex] == null)
			{
				return null; 
			}
			return this[rowIndex][DescriptionColumnIndex].Tokens;
		}

		/// <summary>
		/// Same lookup, using LoaRuleColumnIndex.
		/// </summary>
		public List<ISequentialTokenPlus> LoaRuleAt(int rowIndex)
		{
			if (this[rowIndex] == null || this[rowIndex][LoaRuleColumnIndex] == null)
			{
				return null; 
			}
			return this[rowIndex][LoaRuleColumnIndex].Tokens;
		}

		/// <summary>
		/// Same lookup, using ExpandRuleColumnIndex.
		/// </summary>
		public List<ISequentialTokenPlus> ExpandRuleAt(int rowIndex)
		{
			if (this[rowIndex] == null || this[rowIndex][ExpandRuleColumnIndex] == null)
			{
				return null; 
			}
			return this[rowIndex][ExpandRuleColumnIndex].Tokens;
		}
	}
}
