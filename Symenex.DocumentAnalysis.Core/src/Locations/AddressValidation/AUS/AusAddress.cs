/*
 * Models an Australian address found in document tokens and checks its parts against the shared
 * AusAddressMapping dictionaries. Postcodes are found by token category, with a fallback that
 * accepts an untagged Integer or HyphenatedNumber token of four characters. AusAddressValidation
 * calls HasValidAddressForPostcode and HasValidAddressForState, which walk this address's items
 * and return AddressValidationResult entries for the states and cities checked. Postcode lookup
 * resolves the token text to an AusPostalCode through the mapping's PostalCodes dictionary, so a
 * tagged token with no dictionary entry still yields null.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations;
using Symenex.NaturalLanguageProcessor.Locations.AUS;
using EntityTypes = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation.AUS
{
    public class AusAddress : Address
    {
        /// <summary>
        /// Shared by IsPotentialPostalCode, IsAusPostalCode and
        /// AusAddressValidation.IsResultPostalCodeItemType, so adding a category here widens all
        /// three checks at once.
        /// </summary>
        public static readonly HashSet<string> AusAddressPostCodeCategories = new HashSet<string>
            {
                EntityTypes.AusAddressPostCode
            };

        /// <summary>
        /// Length a numeric token must have to count as a possible postcode when it lacks the
        /// postcode category; for example "2000" qualifies and "200" does not.
        /// </summary>
        public const int PostCodeStandardLength = 4;

        /// <summary>
        /// Position of the postcode token inside a postcode AddressItem; AusAddressValidation reads
        /// the token at this index to resolve and mark the postcode.
        /// </summary>
        public const int PostCodeIndex = 0;

        HashSet<string> _addressRelevantCategories;
        /// <summary>
        /// Static, so the set built on first access is shared by every instance and can be handed
        /// to the base constructor through AddressCategories.
        /// </summary>
        static HashSet<string> _addressCategories = null;

        private SortedList<string, List<AddressValidationResult>> _validItems;

        protected override HashSet<string> AddressRelevantCategories
        {
            get
            {
                // Built on first read and cached per instance; it holds the same four categories
                // as AddressCategories.
                return _addressRelevantCategories ?? ( _addressRelevantCategories = new HashSet<string>
                    {
                        EntityTypes.AusAddressPoBox,
                        EntityTypes.AusAddressCity,
                        EntityTypes.AusAddressState,
                        EntityTypes.AusAddressPostCode
                    } );
            }
        }

        /// <summary>
        /// Static because C# lets arguments to base(...) use only static members, and the first
        /// constructor passes this set to the base.
        /// </summary>
        protected static HashSet<string> AddressCategories
        {
            get
            {
                if ( _addressCategories == null )
                {
                    _addressCategories = new HashSet<string>
                        {
                            EntityTypes.AusAddressPoBox,
                            EntityTypes.AusAddressCity,
                            EntityTypes.AusAddressState,
                            EntityTypes.AusAddressPostCode
                        };
                }
                return _addressCategories;
            }
        }

        /// <summary>
        /// Created on first read with an empty list for postcode, state and city; SortedList orders
        /// the entries by their category key strings, not in the order written here.
        /// </summary>
        public override SortedList<string, List<AddressValidationResult>> ValidResults
        {
            get
            {
                if ( _validItems == null )
                {
                    _validItems = new SortedList<string, List<AddressValidationResult>>
                        {
                            { EntityTypes.AusAddressPostCode, new List<AddressValidationResult>() },
                            { EntityTypes.AusAddressState, new List<AddressValidationResult>() },
                            { EntityTypes.AusAddressCity, new List<AddressValidationResult>() }
                        };
                }
                return _validItems;
            }
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="AusAddress"/> class.
		/// </summary> 
		public AusAddress( List<ITokenComparerPlus> comparers, HashSet<string> allowedPunctuation = null )
			: base( comparers, AddressCategories, allowedPunctuation )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AusAddress"/> class.
		/// </summary>
        public AusAddress(
            ItemIndexes<ITokenComparerPlus> itemCategoryIndexes,
            HashSet<string> allowedPunctuation = null )
            : base(
            itemCategoryIndexes,
            allowedPunctuation )
        {
		}

		/// <summary>
		/// Determines whether the given token is a potential postal code. Assumes the token has been processed.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <returns>true if the token is a potential postal code, false otherwise.</returns>
		protected override bool IsPotentialPostalCode( ISequentialToken token )
		{
			// A null token gives false. A token already tagged as a postcode passes at once;
			// otherwise it must be tagged Integer or HyphenatedNumber and be exactly
			// PostCodeStandardLength characters, so "3000" passes and "30000" does not.
			bool isPotentialPostCode = false;
			if ( token != null )
			{
				isPotentialPostCode = token.HasCategory( AusAddressPostCodeCategories );
				if ( !isPotentialPostCode && token.HasCategory( "Integer",
					"HyphenatedNumber" ) && token.Text.Length == PostCodeStandardLength )
				{
					isPotentialPostCode = true;
				}
			}
			return isPotentialPostCode;
		}

        public bool IsPoBoxAddress()
        {
            bool isPoBoxAddress = false;

            // A single PO box item is enough to treat the whole address as a PO box address; a
            // null or empty index list means none.
            List<int> indexes = GetItemIndexes( EntityTypes.AusAddressPoBox );

            if ( indexes != null && indexes.Count > 0 )
            {
                isPoBoxAddress = true;
            }

            return isPoBoxAddress;
        }

	    /// <summary>
	    /// Returns null if either argument is null. Otherwise the result pairs the postcode item
	    /// with itself and starts as InvalidPostCodePoBox, turning Valid only when the address
	    /// holds a PO box item; addressItem is used only in the null check.
	    /// </summary>
	    public AddressValidationResult HasValidAddressForPoBoxPostcode( AddressItem zipCodeItem, AddressItem addressItem )
        {
            AddressValidationResult returnResult = null;
            if ( zipCodeItem != null && addressItem != null )
            {
                returnResult = new AddressValidationResult(
                    zipCodeItem,
                    zipCodeItem,
                    AddressValidationResult.Results.InvalidPostCodePoBox );

                if ( IsPoBoxAddress() )
                {
                    returnResult.Result = AddressValidationResult.Results.Valid;
                }
            }
            return returnResult;
        }

		/// <summary>
		/// Checks one item list against a postcode: state items through IsValidStateForPostCode and
		/// city items through IsValidCityForPostCode, while other categories add nothing. The loop
		/// stops after the first Valid result, so the list holds the failures before it plus that
		/// success; cities [A invalid, B valid, C] give two results and C is never checked. Any
		/// null argument returns null.
		/// </summary>
		private static List<AddressValidationResult> ProcessAddressItems(
		    List<AddressItem> addressItems,
		    AddressItem zipCodeItem,
			AusPostalCode ausPostalCode )
		{
			List<AddressValidationResult> returnResults = null;
			if ( addressItems != null && zipCodeItem != null && ausPostalCode != null )
			{
				returnResults = new List<AddressValidationResult>();
				AddressValidationResult result = null;
				foreach ( AddressItem addressItem in addressItems )
				{
					if ( addressItem != null )
					{
						result = null;
						switch ( addressItem.Item )
						{
							case EntityTypes.AusAddressState:
								result = new AddressValidationResult(
                                    addressItem,
									zipCodeItem,
									AddressValidationResult.Results.Valid );
                                if ( !MicroDictionaries.Shared.AusAddressMapping.IsValidStateForPostCode(
                                    ausPostalCode.Code,
                                    addressItem.Text ) )
                                {
                                    result.Result = AddressValidationResult.Results.InvalidStateForPostCode;
                                }
								break;

							case EntityTypes.AusAddressCity:
								result = new AddressValidationResult(
                                    addressItem,
									zipCodeItem,
									AddressValidationResult.Results.Valid );
                                if ( !MicroDictionaries.Shared.AusAddressMapping.IsValidCityForPostCode(
                                    ausPostalCode.Code,
                                    addressItem.Text ) )
								{
									result.Result = AddressValidationResult.Results.InvalidCityForPostCode;
								}
								break;
						}
						if ( result != null )
						{
							returnResults.Add( result );
						}
					}
					// This test sits outside the null-item check, so for a null item it sees the
					// previous item's result; that result cannot be Valid, because the loop would
					// already have stopped.
					if ( result != null && result.Result == AddressValidationResult.Results.Valid )
					{
						break;
					}
				}
			}
			return returnResults;
		}

		/// <summary>
		/// Uses the same stop-at-first-valid pattern as ProcessAddressItems, but checks only city
		/// items against the state item's text with IsValidCityForState; items of any other
		/// category are skipped.
		/// </summary>
		private static List<AddressValidationResult> ProcessAddressCityItems( List<AddressItem> cityItems, AddressItem stateItem )
		{
			List<AddressValidationResult> returnResults = null;
			if ( cityItems != null && stateItem != null )
			{
				returnResults = new List<AddressValidationResult>();
				AddressValidationResult result = null;
				foreach ( AddressItem addressItem in cityItems )
				{
					if ( addressItem != null )
					{
						result = null;
						switch ( addressItem.Item )
						{
							case EntityTypes.AusAddressCity:
								result = new AddressValidationResult(
                                    addressItem,
									stateItem,
									AddressValidationResult.Results.Valid );
                                if ( !MicroDictionaries.Shared.AusAddressMapping.IsValidCityForState(
                                    stateItem.Text,
                                    addressItem.Text ) )
								{
									result.Result = AddressValidationResult.Results.InvalidCityForState;
								}
								break;
						}
						if ( result != null )
						{
							returnResults.Add( result );
						}
					}
					if ( result != null && result.Result == AddressValidationResult.Results.Valid )
					{
						break;
					}
				}
			}
			return returnResults;
		}

		public List<AddressValidationResult> HasValidAddressForPostcode(
		    AddressItem zipCodeItem,
			AusPostalCode ausPostalCode )
		{
			List<AddressValidationResult> returnResults = null;
			if ( zipCodeItem != null && ausPostalCode != null )
			{
				returnResults = new List<AddressValidationResult>();
				// Each list in Items is processed separately, so the early stop applies per list
				// and every list adds its results. An address with no state or city items gives an
				// empty list; a null argument gives null.
				foreach ( List<AddressItem> addressItems in this.Items.Values )
				{
					if ( addressItems != null )
					{
						List<AddressValidationResult> results = ProcessAddressItems(
							addressItems,
							zipCodeItem,
							ausPostalCode );
						if ( results != null )
						{
							returnResults.AddRange( results );
						}
					}
				}
			}
			return returnResults;
		}

		/// <summary>
		/// Null when either argument is null, otherwise a new list holding whatever
		/// ProcessAddressCityItems produced.
		/// </summary>
		public List<AddressValidationResult> HasValidAddressForState( List<AddressItem> cityItems, AddressItem stateItem )
		{
			List<AddressValidationResult> returnResults = null;
			if ( cityItems != null && stateItem != null )
			{
				returnResults = new List<AddressValidationResult>();
				List<AddressValidationResult> results = ProcessAddressCityItems( cityItems, stateItem );
				if ( results != null )
				{
					returnResults.AddRange( results );
				}
			}
			return returnResults;
		}

        /// <summary>
        /// Checks the category only; unlike IsPotentialPostalCode there is no length fallback, so
        /// an untagged "2000" returns false.
        /// </summary>
        public static bool IsAusPostalCode( ISequentialToken token )
        {
            bool returnValue = false;
            if ( token != null )
            {
                returnValue = token.HasCategory( AusAddressPostCodeCategories );
            }

            return returnValue;
        }

        /// <summary>
        /// Needs both the postcode category and an entry in PostalCodes under the exact token text;
        /// if either is missing the result is null.
        /// </summary>
        protected override PostalCode GetPostalCodeFromToken( ISequentialToken postalCodeToken )
        {
            if ( postalCodeToken != null && IsAusPostalCode( postalCodeToken ) )
            {
                string value = postalCodeToken.Text;
                AusPostalCode addressPostCode;
                if ( MicroDictionaries.Shared.AusAddressMapping.PostalCodes.TryGetValue( value, out addressPostCode ) )
                {
                    return addressPostCode;
                }
            }
            return null;
        }

        protected override void AddPostalCodeCategoriesIfNeeded( ISequentialToken postalCodeToken )
        {
            //Do nothing for this case
        }
	}
}
