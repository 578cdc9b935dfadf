/*
 * Supplies the acceptance rules that the table finder applies to candidate abbreviation tables;
 * constructor parameters set each rule's value. A table must have a heading keyword on the line
 * just before it and at least MinRowCount rows. It must also have exactly ExactColumnCount columns
 * and at least MinAbbreviationDefinitionsCount rows whose description validates against the
 * abbreviation. With the defaults, that means at least three rows, four columns and three valid
 * definitions.
 */
using System.Linq;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
	public class MasterListTableSelectorImpl : IMasterListTableSelector
	{
		internal ushort MinRowCount { get; private set; }

		internal ushort ExactColumnCount { get; private set; }

		public ushort AbbreviationColumnIndex { get; private set; }

		public ushort DescriptionColumnIndex { get; private set; }

		public ushort LoaRuleColumnIndex { get; private set; }

		public ushort ExpandRuleColumnIndex { get; private set; }

		internal ushort MinAbbreviationDefinitionsCount { get; private set; }

		internal ushort MaxHeadingTableLineGap { get; private set; }

		/// <summary>
		/// Used unless the constructor receives an array with at least one non-empty entry; such an
		/// array replaces these keywords wholesale, empty entries included.
		/// </summary>
		internal string[] TableHeadingKeywords { get; private set; } = { "Abbreviation", "Abbreviations" };


		public MasterListTableSelectorImpl(
			ushort minRowCount = 3,
			ushort exactColumnCount = 4,
			ushort minAbbreviationDefinitionsCount = 3,
			ushort abbreviationColumnIndex = 0,
			ushort descriptionColumnIndex = 1,
			ushort loaRuleColumnIndex = 2,
			ushort expandRuleColumnIndex = 3,
			ushort maxHeadingTableLineGap = 4,
			string[] headingKeywords = null
		)
		{
			MinRowCount = minRowCount;
			ExactColumnCount = exactColumnCount;
			MinAbbreviationDefinitionsCount = minAbbreviationDefinitionsCount;
			AbbreviationColumnIndex = abbreviationColumnIndex;
			DescriptionColumnIndex = descriptionColumnIndex;
			LoaRuleColumnIndex = loaRuleColumnIndex;
			ExpandRuleColumnIndex = expandRuleColumnIndex;
			MaxHeadingTableLineGap = maxHeadingTableLineGap;
			if (headingKeywords != null)
			{
				if (headingKeywords.Where(keyword => !string.IsNullOrEmpty(keyword)).Count() > 0)
				{
					TableHeadingKeywords = headingKeywords;
				}
			}
		}

		bool IMasterListTableSelector.MeetsTableFormatCriteria(Table candidate)
		{
			return candidate != null && candidate.RowCount >= MinRowCount && candidate.ColumnCount == ExactColumnCount;
		}

		bool IMasterListTableSelector.MeetsTableHeadingCriteria(Table table)
		{
			var firstTableToken = table?.FirstTableToken;
			if (firstTableToken != null)
			{
				var tokenBeforeTable = firstTableToken.Previous as ISequentialTokenPlus;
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
							tokenBeforeTable = tokenBeforeTable.Previous as ISequentialTokenPlus;
						} while (tokenBeforeTable != null && tokenBeforeTable.LineNumber == lineNumber);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Counts rows where both cells exist and DescriptionParser.Validate does not return -1,
		/// and stops once the count reaches the minimum. A minimum of zero accepts any non-null
		/// table.
		/// </summary>
		bool IMasterListTableSelector.MeetsAbbreviationDefinitionsCriteria(Table candidate)
		{
			if (candidate != null)
			{
				if (MinAbbreviationDefinitionsCount == 0)
				{
					return true;
				}
				var count = 0;
				foreach (var row in candidate.Rows.Values)
				{
					var abbreviationCell = row[AbbreviationColumnIndex];
					var descriptionCell = row[DescriptionColumnIndex];
					if (abbreviationCell != null && descriptionCell != null && DescriptionParser<ISequentialTokenPlus>.Validate(descriptionCell.Tokens, abbreviationCell.Tokens) != -1)
					{
						count++;
						if (count >= MinAbbreviationDefinitionsCount)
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
		bool IMasterListTableSelector.MeetsFinalSelectionCriteria(Table table)
		{
			if (table != null)
			{
				return true;
			}
			return false;
		}
	}
}
