/*
 * Feeds the table-of-authorities heading patterns to the shared sequence matcher, comparing
 * literal heading words ignoring case and leaving every other condition to the base comparer.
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
	internal class TypedToaHeaderSequenceMatcher : SequenceMatcherBase
	{
		#region SequenceMatcherBase overrides

		protected override IEnumerable<string> Patterns
		{
			get
			{
				// The header names go through ReplaceQuotes before matching, just as the entry
				// patterns do.
				return ReplaceQuotes(
					Shared.ToaHeaderNames);
			}
		}
		/// <summary>
		/// Literal heading words compare ignoring case, so "TABLE OF AUTHORITIES" and "Table of
		/// Authorities" both match.
		/// </summary>
		protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
		{
			// A new comparer is built for each token, holding that token's own text.
			return new TokenComparerPlus(token.Text, StringComparison.OrdinalIgnoreCase, false, false);
		}

		protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
		{
			return base.GetComparer(tokenCondition, comparerCount);
		}

		#endregion SequenceMatcherBase overrides
	}
}
