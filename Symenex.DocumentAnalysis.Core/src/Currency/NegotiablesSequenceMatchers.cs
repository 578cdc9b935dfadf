/*
 * Turns the shared negotiables patterns into comparer chains for the pattern matcher. The
 * negotiables keyword pattern token becomes a category comparer. The AndCardinalNumbers token
 * becomes a grouped comparer for cardinal numbers separated by "and". Any other token goes to the
 * base. Every comparer after the first is set to care about a tab before its token.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using Symenex.Common;
using Const = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Currency
{
	public class NegotiablesSequenceMatchers : SequenceMatcherBase
	{
		protected override IEnumerable<string> Patterns
		{
			get { return Shared.NegotiablesPatterns; }
		}

		#region protected methods

		protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
		{
			ITokenComparerPlus comparer;
			// Pattern text is compared ordinally and case-insensitively, so either marker may be
			// written in any case.
			if (String.Compare(patternToken.Text, Const.NegotiablesKeyword, StringComparison.OrdinalIgnoreCase) == 0) comparer = new TokenComparerPlus(Const.NegotiablesKeyword, false);
			else if (String.Compare(patternToken.Text, Const.AndCardinalNumbers, StringComparison.OrdinalIgnoreCase) == 0) comparer = new AndCardinalNumbersComparer(Optional);
			else comparer = base.GetComparer(patternToken, comparerCount);
			return comparer;
		}

		protected override void OnComparerAdd(ITokenComparerPlus comparer, int comparersCount)
		{
			// Count 0 is the first comparer, which keeps its default tab handling. From the second
			// on, CareAboutTabBefore is true with TabBefore false.
			if (comparersCount > 0)
			{
				comparer.CareAboutTabBefore = true;
				comparer.TabBefore = false;
			}
		}
		#endregion

		#region public class AndCardinalNumbersComparer

		/// <summary>
		/// Built from a cardinal number comparer and a case-insensitive "and" separator comparer.
		/// Both are static and shared by every instance.
		/// </summary>
		public class AndCardinalNumbersComparer : GroupedTypeComparer
		{
			#region static readonly fields
			private static readonly List<ITokenComparerPlus> SeparatorComparers = new List<ITokenComparerPlus>() { new TokenComparerPlus("and", StringComparison.OrdinalIgnoreCase, false, false) };
			private static readonly TokenComparerPlus CardinalNumberComparer = new TokenComparerPlus(Const.CardinalNumber, false);
			#endregion

			#region constructors

			public AndCardinalNumbersComparer(bool optional)
				: base(AndCardinalNumbersComparer.CardinalNumberComparer, AndCardinalNumbersComparer.SeparatorComparers, optional)
			{
			}
			#endregion
		}
		#endregion
	}
}
