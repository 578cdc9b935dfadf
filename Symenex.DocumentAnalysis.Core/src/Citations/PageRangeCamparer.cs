/*
 * Matches a hyphenated page range such as "12-15" through HyphenatedPartsComparer, with both sides
 * restricted to the "Integer" category.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
	internal class PageRangeCamparer : HyphenatedPartsComparer
	{
		private static readonly HashSet<string> FirstPartCategories = new HashSet<string> { "Integer" };
		private static readonly HashSet<string> SecondPartCategories = new HashSet<string> { "Integer" };

		internal PageRangeCamparer(bool optional) : base(FirstPartCategories, SecondPartCategories, false)
		{
			Optional = optional;
		}
	}
}
