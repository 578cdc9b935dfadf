using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// The minimum number of rows needed to make a table.
    /// The minimum number of  (abbreviation) descriptions for a table to be considered valid.
    /// The minimum number of definitions that must be found for the table to be considered LOAs. 
    /// The default values are in the constructor.
    /// </summary>
    public class LoaTableSelectorImpl : ILoaTableSelector
    {
        /// <summary>
        /// Gets the default table caption of an LOA (List of Abbreviations) table.
        /// </summary>
        private const string DefaultTableCaption = "Symenex_LOA";

        /// <summary>
        /// Gets the minimum number of rows for a table to be considered valid.
        /// </summary>
        internal ushort MinRowCount { get; private set; }

        /// <summary>
        /// Gets the number of exact columns required for a table to be considered valid.
        /// </summary>
        internal ushort ExactColumnCount { get; private set; }

        /// <summary>
        /// Gets the index to the table column containing abbreviations.
        /// </summary>
        public ushort AbbreviationColumnIndex { get; private set; }

        /// <summary>
        /// Gets the index to the table column containing abbreviation descriptive phrases.
        /// </summary>
        public ushort DescriptionColumnIndex { get; private set; }

        /// <summary>
        /// Gets the minimal number of abbreviation and description table rows for a table 
        /// to be considered valid by default, or by a custom selector.
        /// </summary>
        internal ushort MinAbbreviationDefinitionsCount { get; private set; }

        /// <summary>
        /// Gets the maximum number of lines between word doc tables of abbreviation defintions 
        /// and their table heading tokens, such as "Abbreviations".
        /// </summary>
        internal ushort MaxHeadingTableLineGap { get; private set; }

        /// <summary>
        /// Gets the table heading keywords.
        /// </summary>
        internal string[] TableHeadingKeywords { get; private set; }

        /// <summary>
        /// Gets a hash set of table captions identifying tables that are treated as LOA tables.
        /// </summary>
        internal HashSet<string> LoaTableCaptions { get; private set; }

        /// <summary>
        /// Initializes new instance of LoaTableSelectorImpl.
        /// </summary>
        /// <param name="minRowCount">
        /// The minimum number of rows for a table to be considered valid.
        /// </param>
        /// <param name="exactColumnCount">
        /// The number of columns required for a table to be considered valid.
        /// </param>
        /// <param name="minAbbreviationDefinitionsCount">
        /// The minimial number of abbreviation-definition pairs for a table to be considered valid.
        /// </param>
        /// <param name="abbreviationColumnIndex">
        /// The index to the table column containing abbreviations.
        /// </param>
        /// <param name="descriptionColumnIndex">
        /// The table column index for abbreviation description column.
        /// </param>
        /// <param name="maxHeadingTableLineGap">
        /// The maximum number of lines between word doc tables of abbreviation defintions 
        /// and their table heading tokens, such as "Abbreviations".
        /// </param>
        /// <param name="headingKeywords">
        /// Table heading keywords.
        /// </param>
        /// <param name="wordMarkupLanguageTableCaptions">
        /// The table captions that are used to identify tables whose content is the abbreviation definitions.
        /// </param>
        public LoaTableSelectorImpl(
            ushort minRowCount = 3,
            ushort exactColumnCount = 2,
            ushort minAbbreviationDefinitionsCount = 3,
            ushort abbreviationColumnIndex = 0,
            ushort descriptionColumnIndex = 1,
            ushort maxHeadingTableLineGap = 4,
            string[] headingKeywords = null,
            string[] wordMarkupLanguageTableCaptions = null)
        {
            this.MinRowCount = minRowCount;
            this.ExactColumnCount = exactColumnCount;
            this.MinAbbreviationDefinitionsCount = minAbbreviationDefinitionsCount;
            this.AbbreviationColumnIndex = abbreviationColumnIndex;
            this.DescriptionColumnIndex = descriptionColumnIndex;
            this.MaxHeadingTableLineGap = maxHeadingTableLineGap;

            if (headingKeywords != null && headingKeywords.Where(keyword => !String.IsNullOrEmpty(keyword)).Count() > 0)
            {
                TableHeadingKeywords = headingKeywords;
            }
            else
            {
                // With no usable keywords supplied, a whole array of nulls or empty strings
                // included, the shared dictionary headings are copied in.
                TableHeadingKeywords = new string[Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AbbreviationsTableHeadings.Count];
                int i = 0;
                foreach (string headingKeyword in Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AbbreviationsTableHeadings)
                {
                    TableHeadingKeywords[i] = headingKeyword;
                    i++;
                }
            }
            // Unlike the keywords, caption entries are not checked for null or empty values.
            if (wordMarkupLanguageTableCaptions != null && wordMarkupLanguageTableCaptions.Count() > 0)
            {
                LoaTableCaptions = new HashSet<string>(wordMarkupLanguageTableCaptions);
            }
            else
            {
                // The default caption set holds one value, so with no captions given only tables
                // carrying that caption skip the row and heading checks.
                LoaTableCaptions = new HashSet<string> { DefaultTableCaption };
            }
        }

        /// <summary>
        /// Gets a value indicating whether the table meets the format criteria of containing LOAs.
        /// </summary>
        /// <param name="candidate">
        /// Gets the table to be analyzed for containing LOAs.
        /// </param>
        /// <returns>
        /// True if the table has the exact column count and either enough rows or an LOA caption.
        /// </returns>
        bool ILoaTableSelector.MeetsTableFormatCriteria(Table candidate)
        {
            // Both branches need the exact column count; a known caption stands in only for the
            // minimum row count.
            return candidate != null &&
                    candidate.ColumnCount == ExactColumnCount &&
                    (candidate.RowCount >= MinRowCount || LoaTableCaptions.Contains(candidate.TableCaption));
        }

        /// <summary>
        /// Gets a value indicating whether the table is preceded by a table heading token, such as "Abbreviations".
        /// </summary>
        /// <param name="table">
        /// The table to be analyzed for having a proper table heading for table of abbreviations.
        /// </param>
        /// <returns>
        /// True if the table has an LOA caption or a heading keyword is found on the line preceding the table.
        /// </returns>
        bool ILoaTableSelector.MeetsTableHeadingCriteria(Table table)
        {
            if (table != null)
            {
                if (LoaTableCaptions.Contains(table.TableCaption)) return true;

                var firstTableToken = table.FirstTableToken;
                if (firstTableToken != null)
                {
                    var lastParagraphToken = firstTableToken.Previous as ISequentialTokenPlus;
                    if (lastParagraphToken != null)
                    {
                        int lastParagraphLineNumber = lastParagraphToken.LineNumber;
                        // Gap = lines strictly between the token before the table and the table's
                        // first token. With previous token on line 10 and table on line 15: 15 -
                        // 11 = 4, which passes with the default of 4.
                        if (firstTableToken.LineNumber - (lastParagraphLineNumber + 1) <= MaxHeadingTableLineGap)
                        {
                            // Only the single line directly before the table is searched, from its
                            // last token backwards, one token text at a time against the keyword
                            // list.
                            do
                            {
                                if (TableHeadingKeywords.Contains(lastParagraphToken.Text, StringComparer.OrdinalIgnoreCase))
                                {
                                    return true;
                                }
                                lastParagraphToken = lastParagraphToken.Previous as ISequentialTokenPlus;
                            } while (lastParagraphToken != null
                                && lastParagraphToken.LineNumber == lastParagraphLineNumber);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the table meets selector criteria for abbreviation definitions,
        /// that is, whether enough rows hold a valid abbreviation and description.
        /// </summary>
        /// <param name="candidate">The table to be analyzed.</param>
        /// <returns>True if the table meets the abbreviation definitions criteria.</returns>
        bool ILoaTableSelector.MeetsAbbreviationDefinitionsCriteria(Table candidate)
        {
            // Tables with caption don't need to meet abbreviation definition criteria
            if (candidate != null)
            {
                // A known caption or a threshold of zero passes without looking at rows.
                if (LoaTableCaptions.Contains(candidate.TableCaption) ||
                    MinAbbreviationDefinitionsCount == 0) return true;
                var abbreviationDefinitionCount = 0;
                foreach (Row tableRow in candidate.Rows.Values)
                {
                    var abbreviationCell = tableRow[AbbreviationColumnIndex];
                    var descriptionCell = tableRow[DescriptionColumnIndex];
                    // A row counts when both cells exist and the description parser does not
                    // return -1; the scan stops as soon as the threshold is met.
                    if (abbreviationCell != null && descriptionCell != null &&
                        DescriptionParser<ISequentialTokenPlus>.Validate(descriptionCell.Tokens, abbreviationCell.Tokens) != -1)
                    {
                        abbreviationDefinitionCount++;
                        if (abbreviationDefinitionCount >= MinAbbreviationDefinitionsCount) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether a table meets final table criteria for containing LOAs.
        /// </summary>
        /// <param name="table">
        /// Gets the table to be analyzed. 
        /// It contains tokens in columns that could be abbreviations with descriptive phrases.
        /// </param>
        /// <returns>
        /// True if the table is not null.
        /// </returns>
        bool ILoaTableSelector.MeetsFinalSelectionCriteria(Table table)
        {
            if (table != null)
            {
                // Any table that is not null passes this final check.
                return true;
            }
            return false;
        }
    }
}
