/*
 * Part of the US sequence matchers. It allows prepositions alongside capitalized words, maps a
 * hyphenated number to a ZIP type category, and defines the comparer that checks the length of
 * each ZIP part.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations;
using Symenex.NaturalLanguageProcessor.Locations.US;
using Category = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Locations.US
{
	partial class UsAddressesSequenceMatchers
	{
		protected override bool AllowPrepositionsWithCapitalized
		{
			get { return true; }
		}

		/// <summary>
		/// Returns empty unless the token has HyphenatedNumber. Otherwise the text before the first
		/// hyphen is looked up, so "90210-1234" looks up "90210". The result is also empty when
		/// that code is missing or its type is none of the four listed.
		/// </summary>
		public static string GetZipCategory(Dictionary<string, UsPostalCode> postalCodes, IToken token)
		{
			if (token.HasCategory(Category.HyphenatedNumber) == false)
			{
				return string.Empty;
			}

			string category1 = string.Empty;
			int hyph = token.Text.IndexOf(Characters.Hyphen);
			string left = token.Text.Substring(0, hyph);

			if (postalCodes.ContainsKey(left))
			{
				switch (postalCodes[left].CodeType)
				{
					case PostalCode.Type.Military:
						category1 = Category.UsZipMilitary;
						break;
					case PostalCode.Type.Unique:
						category1 = Category.UsZipUnique;
						break;
					case PostalCode.Type.PoBox:
						category1 = Category.UsZipPoBox;
						break;
					case PostalCode.Type.Standard:
						category1 = Category.UsZipStandard;
						break;
					default:
						break;
				}
			}

			return category1;
		}
		
		/// <summary>
		/// The main part may be UsZipCode or Integer, while the extension may only be Integer; the
		/// constructor argument sets Optional.
		/// </summary>
		public class ZipCodeComparer : HyphenatedPartsComparer
		{
			public const int ZipCodeLength = 5;
			public const int ZipCodeExtensionLength = 4;

			public ZipCodeComparer( bool optional )
				: base( UsAddressZipCodePossibleCategories, UsAddressZipCodeExtensionCategories, true )
			{
				Optional = optional;
			}

			/// <summary>
			/// Can only turn a match into NoMatch and never the other way round. GetResultsCount
			/// decides which part is being checked. At 0, the token must have 5 characters. At 2,
			/// it must have 4, and a failure also sets every earlier result to NoMatch. So
			/// "12345-6789" passes, and "12345-678" fails at the extension and rejects "12345" too.
			/// </summary>
			protected override CompareResult PartsAdditionalProcessing( SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult )
			{

				CompareResult result = initialResult;

				if ( ( initialResult != CompareResult.NoMatch ) && ( token != null ) )
				{
					switch ( GetResultsCount( searchContext ) )
					{
						case 0:
							// if the count->0 then we need a zip regardless here
							if ( token.Text.Length != ZipCodeLength )
							{
								result = CompareResult.NoMatch;
							}

							break;
						case 2:
							// if the count-> 2, the extension must be 4 digits long
							if ( token.Text.Length != ZipCodeExtensionLength )
							{
								result = CompareResult.NoMatch;
								ChangeAllResults( searchContext, CompareResult.NoMatch );
							}
							break;
						default:
							break;
					}
				}

				return result;

			}

			public static readonly HashSet<string> UsAddressZipCodePossibleCategories = new HashSet<string>() { Category.UsZipCode, Category.Integer };
			public static readonly HashSet<string> UsAddressZipCodeExtensionCategories = new HashSet<string>() { Category.Integer };
		}
	}
}
