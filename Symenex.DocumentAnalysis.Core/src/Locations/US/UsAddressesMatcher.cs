/*
 * Builds one shared trigger tree of US address vocabulary and tags each entry with token
 * categories. The entries are secondary units, street suffixes and prefixes, countries, counties,
 * states, postal codes with their cities and expected addressees, PO box words and number words.
 * The trigger tree, the sequence matchers and the lock sit in static fields, so every instance
 * shares them. The base matcher reaches them through the overridden properties. After a full
 * pattern match, the result is validated as a US address and the matched tokens get the US address
 * categories.
 */
namespace Symenex.DocumentAnalysis.Core.Locations.US
{
	using System.Collections.Generic;
	using System.Linq;
	using Symenex.DocumentAnalysis.Core.Common;
	using Symenex.DocumentAnalysis.Core.Locations.AddressValidation.US;
	using Symenex.NaturalLanguageProcessor;
	using Symenex.NaturalLanguageProcessor.Locations;
	using Symenex.NaturalLanguageProcessor.Locations.US;
	using Category = Symenex.NaturalLanguageProcessor.TokenCategory;

	public class UsAddressesMatcher : AddressMatcherBase
	{
		#region Constructor

		/// <summary>Constructor</summary>
		public UsAddressesMatcher()
		{
		}

		#endregion

		#region Declarations

		/// <summary>
		/// Static, so the tree built once through the TextTriggers setter is seen by every
		/// instance.
		/// </summary>
		private static TextTreeNode _textTriggers;
		/// <summary>
		/// Set on the first read of SequenceMatchers and reused afterwards.
		/// </summary>
		private static UsAddressesSequenceMatchers _matchers;
		/// <summary>
		/// Includes city, state, county, country, PO box, street prefix and secondary unit, but
		/// neither street suffixes nor ZIP categories.
		/// </summary>
		private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>() {
			Category.UsAddressCountry,
			Category.UsAddressCounty,
			Category.UsAddressCity,
			Category.UsAddressState,
			Category.UsPoBox,
			Category.UsAddressStreetPrefix,
			Category.UsAddressSecondaryUnit};
		/// <summary>
		/// One lock object for all instances, handed to the base class through LockingObject.
		/// </summary>
		private static readonly object Lock = new object();
		/// <summary>
		/// The base categories plus UsAddress; OnPatternMatch adds exactly this set to the matched
		/// tokens.
		/// </summary>
		private static readonly HashSet<string> MatchCategories = new HashSet<string>(BaseMatchCategories) { Category.UsAddress };

		#endregion

		#region Properties

		protected override HashSet<string> ApplyGroupSequenceCategories
		{
			get { return UsAddressesMatcher.GroupSequenceCategories; }
		}

		/// <summary>The object used for locking.</summary>
		protected override object LockingObject
		{
			get { return UsAddressesMatcher.Lock; }
		}
		#endregion

		#region Overrides
		
		/// <summary>
		/// Public and static, so any trigger tree can be filled; a null tree leaves everything
		/// untouched. Each code is merged under the category set for its type. Then the cities,
		/// expected addressees, acceptable cities and unacceptable cities of all codes go in as
		/// named lists under the cache version.
		/// </summary>
		public static void MergeUsPostalCodes( TextTreeNode triggers, string cacheVersion )
		{
			// merge with the US zipcodes. 

			// enforced categories
			HashSet<string> stray = new HashSet<string>() { Category.AddressPostCode, Category.UsZipCode, Category.Integer };
			// Each set copies the shared base set and adds one type category, so a standard code
			// is tagged AddressPostCode, UsZipCode, Integer and UsZipStandard.
			HashSet<string> postCodeMilitary = new HashSet<string>(stray) { Category.UsZipMilitary };
			HashSet<string> postCodeUnique = new HashSet<string>(stray) { Category.UsZipUnique };
			HashSet<string> postCodePoBox = new HashSet<string>(stray) { Category.UsZipPoBox };
			HashSet<string> postCodeStd = new HashSet<string>(stray) { Category.UsZipStandard };
			HashSet<string> city = new HashSet<string>() { Category.UsAddressCity };
			HashSet<string> expectedAddressee = new HashSet<string>() { Category.UsExpectedAddressee };


			if (triggers != null)
			{
				foreach (UsPostalCode postalCode in MicroDictionaries.Shared.UsAddressPostalCodes.Values)
				{
					switch (postalCode.CodeType)
					{
						case PostalCode.Type.Military:
							MergeTriggers(triggers, postalCode.Code, postCodeMilitary, false, false, true, true /* accept all */, true, false);
							break;
						case PostalCode.Type.Unique:
							MergeTriggers(triggers, postalCode.Code, postCodeUnique, false, false, true, true /* accept all */, true, false);
							break;
						case PostalCode.Type.PoBox:
							MergeTriggers(triggers, postalCode.Code, postCodePoBox, false, false, true, true /* accept all */, true, false);
							break;
						case PostalCode.Type.Standard:
							MergeTriggers(triggers, postalCode.Code, postCodeStd, false, false, true, true /* accept all */, true, false);
							break;
						// Codes of Unknown type, or of any type not listed, add no trigger.
						case PostalCode.Type.Unknown:
							break;
						default:
							break;
					}
				}

				// Use merge triggers to match cities from all zip codes
				MergeTriggers( cacheVersion, "UsAddress_City", 
					triggers, 
					new List<string>( MicroDictionaries.Shared.UsAddressPostalCodes.Values.Select( x => x.City ) ), 
					city );

				// do the same with for expected addressee and acceptable and unacceptable cities
				List<string> expectedAdresseeList = new List<string>();
				List<string> acceptableCitiesList = new List<string>();
				List<string> unacceptableCitiesList = new List<string>();
				// A second pass over the same codes, in which null collections are skipped; for
				// the two city dictionaries only the values are collected.
				foreach (UsPostalCode postalCode in MicroDictionaries.Shared.UsAddressPostalCodes.Values)
				{
					if (postalCode.ExpectedAddressee != null)
					{
						foreach (string expectedAddresse in postalCode.ExpectedAddressee)
						{
							expectedAdresseeList.Add(expectedAddresse);
						}
					}

					if (postalCode.AcceptableCities != null)
					{
						foreach (string acceptableCity in postalCode.AcceptableCities.Values)
						{
							acceptableCitiesList.Add(acceptableCity);
						}
					}

					if (postalCode.UnacceptableCities != null)
					{
						foreach (string unacceptableCity in postalCode.UnacceptableCities.Values)
						{
							unacceptableCitiesList.Add(unacceptableCity);
						}
					}
				}

				MergeTriggers(cacheVersion, "UsAddress_ExpectedAddressee", triggers, expectedAdresseeList, expectedAddressee);
				// Acceptable and unacceptable cities both receive UsAddressCity, so the trigger
				// category alone does not tell them apart.
				MergeTriggers(cacheVersion, "UsAddress_AcceptableCities", triggers, acceptableCitiesList, city);
				MergeTriggers(cacheVersion, "UsAddress_UnacceptableCities", triggers, unacceptableCitiesList, city);
			}
		}
		
		/// <summary>Builds the triggers.</summary>
		protected override void BuildTriggers()
		{
			// Each vocabulary gets its own new single-category set before it is merged.
			HashSet<string> oneToOne = new HashSet<string>() { Category.UsAddressSecondaryUnit };
			MergeTriggers( CacheVersion, "UsAddressSecondaryUnit", Triggers, MicroDictionaries.Shared.UsAddressSecondaryUnit, oneToOne );

			oneToOne = new HashSet<string>() { Category.UsAddressStreetSuffix };
			MergeTriggers( CacheVersion, "UsAddressStreetSuffixes", Triggers, MicroDictionaries.Shared.UsAddressStreetSuffixes, oneToOne );

			oneToOne = new HashSet<string>() { Category.UsAddressStreetPrefix };
			MergeTriggers( CacheVersion, "UsAddressStreetPrefixes", Triggers, MicroDictionaries.Shared.UsAddressStreetPrefixes, oneToOne );

			oneToOne = new HashSet<string>() { Category.UsAddressCountry };
			MergeTriggers( CacheVersion, "UsAddressCountries", Triggers, MicroDictionaries.Shared.UsAddressCountries, oneToOne );

			oneToOne = new HashSet<string>() { Category.UsAddressCounty };
			MergeTriggers( CacheVersion, "UsAddressCounties", Triggers, MicroDictionaries.Shared.UsAddressCounties, oneToOne );

			oneToOne = new HashSet<string>() { Category.UsAddressState };
			// Each state adds its code, its name and any other forms, all tagged UsAddressState.
			// The code passes false as the second argument, where the name and other forms pass
			// true.
			foreach (UsState state in MicroDictionaries.Shared.UsAddressStates.Values)
			{
				MergeTriggers(Triggers, state.Code, oneToOne, false, false, true, true /* accept all */, true, false);
				MergeTriggers(Triggers, state.Name, oneToOne, true, false, true, true /* accept all */, true, false);
				if (state.OtherForms != null)
				{
					foreach (string otherForm in state.OtherForms)
					{
						MergeTriggers(Triggers, otherForm, oneToOne, true, false, true, true /* accept all */, true, false);
					}
				}
			}

			// use the postal codes from nlp so as to have access to and the expected addressee
			MergeUsPostalCodes(Triggers, CacheVersion);

			// Each PO box phrase is merged on its own and tagged UsPoBox.
			oneToOne = new HashSet<string>() { Category.UsPoBox };
			foreach (string poBox in MicroDictionaries.Shared.AddressPoBox)
			{
				MergeTriggers(Triggers, poBox, oneToOne, true, false, true, true /* accept all */, true, false);
			}

			// These last three lists use general number categories rather than US-specific ones.
			oneToOne = new HashSet<string>() { Category.OrdinalNumber };
			MergeTriggers( CacheVersion, "OrdinalNumbers", Triggers, MicroDictionaries.Shared.OrdinalNumbers, oneToOne );

			oneToOne = new HashSet<string>() { Category.CardinalNumber };
			MergeTriggers( CacheVersion, "CardinalNumbers", Triggers, MicroDictionaries.Shared.CardinalNumbers, oneToOne );

			oneToOne = new HashSet<string>() { Category.NumberLeading };
			MergeTriggers( CacheVersion, "NumberLeading", Triggers, MicroDictionaries.Shared.NumberLeading, oneToOne );
		}

		/// <summary>Gets the sequence matchers.</summary>
		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				// The first read creates the instance, and every later read returns that same
				// static instance.
				if (UsAddressesMatcher._matchers == null)
				{
					UsAddressesMatcher._matchers = new UsAddressesSequenceMatchers();
				}

				return UsAddressesMatcher._matchers;
			}
		}

		/// <summary>Gets the matcher categories.</summary>
		protected override HashSet<string> MatcherCategories
		{
			get { return UsAddressesMatcher.MatchCategories; }
		}

		/// <summary>Gets the text triggers.</summary>
		protected override TextTreeNode TextTriggers
		{
			get { return UsAddressesMatcher._textTriggers; }
			// The setter stores the tree in the static field, so a tree built by one instance
			// serves all of them.
			set { UsAddressesMatcher._textTriggers = value; }
		}

		/// <summary>Gets the search criteria.</summary>
		protected override SearchCriteria SearchCriteria
		{
			get
			{
				// A new criteria object is built on every read.
				return new SearchCriteria(null, false, null, true, null);
			}
		}

		/// <summary>Gets called after a full pattern match.</summary>
		protected override TokenResult OnPatternMatch( SearchResults searchResults, SearchContext searchContext )
		{
			// The validator gets the search results, the search context and the UsAddresses group
			// id, and its TokenResult is returned.
			UsAddressValidation validator = new UsAddressValidation();
			TokenResult result = validator.ValidateAddressMatchResults( searchResults, MicroEngineGroupNames.GroupsByGroup[ EGroupName.UsAddresses ].GroupNameId, searchContext );
			// The match categories are added whatever the validation result is.
			Token.AddCategory( searchResults.Match, MatcherCategories );
			return result;
		}

		#endregion
	}
}
