/*
 * US version of the address sequence matcher. Patterns come from the US address pattern
 * dictionary. Each comparer getter returns a new comparer keyed to the US category under which
 * UsAddressesMatcher stores that vocabulary in its triggers.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations.US;
using Symenex.XmlParser;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Category = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Locations.US
{
	internal partial class UsAddressesSequenceMatchers : AddressSequenceMatcherBase
	{
		/// <summary>
		/// Attached only to the state comparer, as the enforced categories for UsAddressState.
		/// </summary>
		private static readonly HashSet<string> StateComparerEnforcedCategories = new HashSet<string>() { "Capitalized", "MixedCase", "Uppercase" };

		protected override IEnumerable<string> Patterns
		{
			get { return MicroDictionaries.Shared.UsAddressPatterns; }
		}

		protected override ITokenComparerPlus GetStateComparer()
		{
			// Only this comparer fills EnforcedCategories; the country, county, city and PO box
			// comparers match on their category alone.
			CategorySequenceComparer komp = new CategorySequenceComparer(Category.UsAddressState);
			komp.EnforcedCategories = new Dictionary<string, HashSet<string>>();
			komp.EnforcedCategories[Category.UsAddressState] = StateComparerEnforcedCategories;
			return komp;
		}

		protected override ITokenComparerPlus GetCountryComparer()
		{
			return new CategorySequenceComparer( Category.UsAddressCountry );
		}

		protected override ITokenComparerPlus GetCountyComparer()
		{
			return new CategorySequenceComparer( Category.UsAddressCounty );
		}

		protected override ITokenComparerPlus GetCityComparer()
		{
			return new CategorySequenceComparer( Category.UsAddressCity );
		}

		protected override ITokenComparerPlus GetPostCodeComparer()
		{
			// Passing false sets Optional to false on the ZIP comparer.
			return new ZipCodeComparer(false);
		}


		protected override ITokenComparerPlus GetPoBoxComparer()
		{
			return new CategorySequenceComparer( Category.UsPoBox );
		}

		protected override ITokenComparerPlus GetStreetTypeComparer()
		{
			// The street type and direction comparers read their categories from the getters
			// below, so changing those getters changes both.
			return new TokenComparerPlus( GetStreetTypeComparerCategory(), false );
		}

		protected override ITokenComparerPlus GetStreetDirectionComparer()
		{
			return new CategorySequenceComparer( GetStreetDirectionComparerCategory() );
		}

		protected override string GetCityComparerCategory()
		{
			return Category.UsAddressCity;
		}

		protected override string GetUnitComparerCategory()
		{
			return Category.UsAddressSecondaryUnit;
		}

		protected override string GetStreetTypeComparerCategory()
		{
			return Category.UsAddressStreetSuffix;
		}

		protected override string GetStreetDirectionComparerCategory()
		{
			return Category.UsAddressStreetPrefix;
		}
	}
}
