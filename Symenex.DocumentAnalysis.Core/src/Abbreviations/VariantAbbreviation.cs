using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
	/// <summary>
	/// Implementation for a custom <see cref="VariantAbbreviation"/> object that implements a different <see cref="GetHashCode"/> method
	/// </summary>
	internal class VariantAbbreviation : Abbreviation
	{
		/// <summary>
		/// Variants of the same tokens get different hashes; equality still ignores the variation.
		/// </summary>
		private readonly int _variation;
		internal VariantAbbreviation(IEnumerable<IToken> abbreviationTokens, string categoryToApply = "Abbreviation", int variation = 0)
			: base(abbreviationTokens, categoryToApply)
		{
			_variation = variation;
		}

		public override int GetHashCode()
		{
			return new { SubjectTokens, _variation }.GetHashCode();
		}
	}

	/// <summary>
	/// Factory class used to create <see cref="VariantAbbreviation"/> objects as necessary in the case of matching master list collisions with existing <see cref="Abbreviation"/> objects
	/// </summary>
	internal class VariantAbbreviationFactory
	{
		private readonly IDictionary<IAbbreviation, int> _abbreviationVariations;
		public VariantAbbreviationFactory()
		{
			_abbreviationVariations = new Dictionary<IAbbreviation, int>();
		}

		/// <summary>
		/// The first request for an abbreviation gives variation 0, and later requests give 1, 2
		/// and so on. The count is per factory instance.
		/// </summary>
		public IAbbreviation GetNextAbbreviationVariant(IAbbreviation abbreviation)
		{
			int count;
			if (_abbreviationVariations.TryGetValue(abbreviation, out count))
			{
				_abbreviationVariations[abbreviation] = ++count;
			}
			else
			{
				count = 0;
				_abbreviationVariations.Add(abbreviation, 0);
			}

			return new VariantAbbreviation(abbreviation.Tokens, "MasterListCollision", count);
		}
	}
}
