/*
 * Holds the acceptance rules for phrase tables. It uses the same heading, format and count tests
 * as the abbreviation selector, applied to a single phrase column. With the defaults, the table
 * must have a "Phrase" or "Phrases" heading at most one line above it, at least one row and
 * exactly one column. The phrase check then needs at least MinPhraseValuesCount rows, two by
 * default.
 */
using System.Linq;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Abbreviations.Phrases;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Phrases
{
	public class PhraseTableSelectorImpl : IPhraseTableSelector
	{

		internal ushort MinRowCount { get; private set; }

		internal ushort ExactColumnCount { get; private set; }

		public ushort PhraseColumnIndex { get; private set; }
		
		internal ushort MinPhrasesCount { get; private set; }

		internal ushort MinPhraseValuesCount { get; private set; }
		
		internal ushort MaxHeadingTableLineGap { get; private set; }

		/// <summary>
		/// Used unless the constructor receives an array with at least one non-empty entry, which
		/// then replaces these wholesale.
		/// </summary>
		internal string[] TableHeadingKeywords { get; private set; } = { "Phrase", "Phrases" };


		public PhraseTableSelectorImpl(ushort minRowCount = 1, ushort exactColumnCount = 1, ushort minPhraseValuesCount=2, ushort phraseColumnIndex = 0, ushort maxHeadingTableLineGap = 1, string[] headingKeywords = null)
		{
			MinRowCount = minRowCount;
			ExactColumnCount = exactColumnCount;
			MinPhraseValuesCount = minPhraseValuesCount;
			PhraseColumnIndex = phraseColumnIndex;
			MaxHeadingTableLineGap = maxHeadingTableLineGap;
			if (headingKeywords != null)
			{
				if (headingKeywords.Where(keyword => !string.IsNullOrEmpty(keyword)).Count() > 0)
				{
					TableHeadingKeywords = headingKeywords;
				}
			}
		}

		bool IPhraseTableSelector.MeetsTableFormatCriteria(Table candidate)
		{
			return candidate != null && candidate.RowCount >= MinRowCount && candidate.ColumnCount == ExactColumnCount;
		}

		bool IPhraseTableSelector.MeetsTableHeadingCriteria(Table table)
		{
			var firstTableToken = table?.FirstTableToken;
			if (firstTableToken != null)
			{
				var tokenBeforeTable = firstTableToken.Previous as Common.Plus.ISequentialTokenPlus;
				if (tokenBeforeTable != null)
				{
					var lineNumber = tokenBeforeTable.LineNumber;
					if (firstTableToken.LineNumber - (lineNumber + 1) <= MaxHeadingTableLineGap)
					{
						do
						{
							if (TableHeadingKeywords.Contains(tokenBeforeTable.Text, System.StringComparer.OrdinalIgnoreCase))
							{
								return true;
							}
							tokenBeforeTable = tokenBeforeTable.Previous as Common.Plus.ISequentialTokenPlus;
						} while (tokenBeforeTable != null && tokenBeforeTable.LineNumber == lineNumber);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A row counts when it has a cell at PhraseColumnIndex; a missing cell makes the
		/// null-conditional result null, and the comparison is then false. A minimum of zero
		/// accepts any non-null table.
		/// </summary>
		bool IPhraseTableSelector.MeetsPhrasesCriteria(Table candidate)
		{
			if (candidate != null)
			{
				if (MinPhraseValuesCount == 0)
				{
					return true;
				}
				var count = 0;
				foreach (var row in candidate.Rows.Values)
				{
					if (row[PhraseColumnIndex]?.Lines.Count >= 0)
					{
						count++;
						if (count >= MinPhraseValuesCount)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Any non-null table passes this final check.
		/// </summary>
		bool IPhraseTableSelector.MeetsFinalSelectionCriteria(Table table)
		{
			if (table != null)
			{
				return true;
			}
			return false;
		}
	}
}
