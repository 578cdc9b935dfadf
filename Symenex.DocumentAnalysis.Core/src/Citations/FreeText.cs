/*
 * Describes a run of free words for GroupedTypeComparer. WordComparer is the main comparer, and
 * commas and hyphens are grouped alongside it.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class FreeText : GroupedTypeComparer
	{
		private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", System.StringComparison.OrdinalIgnoreCase, true);
		/// <summary>
		/// Word tokens that carry a case-name or case-party category are excluded, so case names
		/// cannot be taken as free text.
		/// </summary>
		private static readonly TokenComparerPlus WordComparer = new TokenComparerPlus(false, "Word")
		{
			NotCategories = new HashSet<string>(new string[] { "NameOfCaseParty", "NameOfCase" })
		};
		/// <summary>
		/// Built from every character in Characters.Hyphens.
		/// </summary>
		private static readonly TokenComparerPlus HyphonComparer = new TokenComparerPlus
		(
		  true, false, false, false,
		  Core.Common.Characters.Hyphens.ToArray()
		);

		internal FreeText(bool optional) : base(WordComparer, new List<ITokenComparerPlus>
		{
			CommaTextComparer, HyphonComparer
		}, optional)
		{
			Optional = optional;
		}
	}
}
