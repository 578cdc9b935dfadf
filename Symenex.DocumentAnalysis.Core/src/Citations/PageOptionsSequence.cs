/*
 * Describes a list of page numbers for GroupedTypeComparer. Integer tokens form the main comparer,
 * with commas, hyphens and "at" grouped alongside, which fits text such as "12, 15-17".
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class PageOptionsSequence : GroupedTypeComparer
	{
		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", System.StringComparison.OrdinalIgnoreCase, true);
		/// <summary>
		/// CareAboutTabBefore is set only on this integer comparer, not on the separators.
		/// </summary>
		private static readonly TokenComparerPlus ArabicNumberComparer = new TokenComparerPlus(false, "Integer")
		{
			CareAboutTabBefore = true
		};

		private static readonly TokenComparerPlus HyphonComparer = new TokenComparerPlus
		(
		   true, false, false, false,
		   Core.Common.Characters.Hyphens.ToArray()
		);

		private static readonly TokenComparerPlus AtComparer = new TokenComparerPlus("at", System.StringComparison.OrdinalIgnoreCase);

		internal PageOptionsSequence(bool optional) : base(ArabicNumberComparer, new List<ITokenComparerPlus>
		{
			CommaTextComparer, HyphonComparer, AtComparer
		}, optional)
		{
			Optional = optional;
		}
	}
}
