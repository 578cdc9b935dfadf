/*
 * Supplies the comparers for typed TOA entry patterns. Patterns returns the shared
 * ToaEntryPatterns after ReplaceQuotes. GetComparer maps each pattern placeholder name, compared
 * ignoring case, to a comparer: category tests, page numbers, tab leaders, decimals or wildcard
 * authority text. Any other name is handed to the base class.
 */
using System;
using System.Collections.Generic;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
	internal class TypedToaEntrySequenceMatcher : SequenceMatcherBase
	{
		#region SequenceMatcherBase overrides

		protected override IEnumerable<string> Patterns
		{
			get
			{
				return ReplaceQuotes(
					Shared.ToaEntryPatterns);
			}
		}

		#endregion SequenceMatcherBase overrides

		protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
		{
			ITokenComparerPlus rval;
			if (string.Compare(tokenCondition.Text, "Citation", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// Citation and Legislation match by token category and pass the sequence matcher's
				// Optional setting through.
				rval = new TokenComparerPlus(false, "Citation", Optional, true);
			}
			else if (string.Compare(tokenCondition.Text, "Legislation", StringComparison.OrdinalIgnoreCase) == 0)
			{
				rval = new TokenComparerPlus(false, "Legislation", Optional, true);
			}
			else if (string.Compare(tokenCondition.Text, "TOAPageNumbers", StringComparison.OrdinalIgnoreCase) == 0)
			{
				rval = new PageNumbersComparer(false);
			}
			else if (string.Compare(tokenCondition.Text, "TabPreceededTOAPageNumbers", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// Unlike TOAPageNumbers, this variant requires the first page number to follow a
				// tab or at most three whitespace characters.
				rval = new PageNumbersComparer(false, true);
			}
			else if (string.Compare(tokenCondition.Text, "TypedTabLeader", StringComparison.OrdinalIgnoreCase) == 0)
			{
				rval = new TabLeaderComparer(false);
			}
			else if (string.Compare(tokenCondition.Text, "DecimalNumber", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// The pattern name DecimalNumber maps to the "Decimal" category.
				rval = new TokenComparerPlus(false, "Decimal", false);
			}
			else if (string.Compare(tokenCondition.Text, "PossibleAuthority", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// PossibleAuthority uses the wildcard comparer that accepts line-opening words up
				// to a tab leader.
				rval = new PossibleCitationComparer(false);
			}
			else
			{
				rval = base.GetComparer(tokenCondition, comparerCount);
			}
			return rval;
		}
	}
}
