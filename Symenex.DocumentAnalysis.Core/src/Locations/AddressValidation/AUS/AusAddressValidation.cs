/*
 * Validates Australian addresses for the base AddressValidation workflow. It supplies the
 * Australian category sets and punctuation, creates AusAddress objects, and checks postcodes,
 * states and cities against the shared AusAddressMapping. ValidateAddressByPostalCode and
 * ValidateAddressByState record per-item results on each address. ProcessAddressValidationResults
 * reads those results back by kind and turns the first kind that yields a report into a single
 * TokenResult, trying postcode errors before city or state errors. Warning text comes from
 * resource strings, and helpers look up a correct state or city to suggest and append closing
 * punctuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations;
using Symenex.NaturalLanguageProcessor.Locations.AUS;
using Symenex.DocumentAnalysis.Core.Properties;
using System.Text;
using EntityTypes = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation.AUS
{
    public class AusAddressValidation : AddressValidation
    {
        /// <summary>
        /// Fallback text passed to the result text getters for when an item has no text to show.
        /// </summary>
        private const string PostCodeNotAvailableText = "Postcode Not Available";

        /// <summary>
        /// The five static sets are built once and shared by all instances; the three instance sets
        /// below are built separately for each object.
        /// </summary>
        static HashSet<string> _addressPostCodeCategories;
        static HashSet<string> _addressPostCodeValidationCategories;
        static HashSet<string> _addressStateValidationCategories;
        static HashSet<string> _addressStateCategories;
        static HashSet<string> _addressCityCategories;
        HashSet<string> _addressRelevantCategories;
        HashSet<string> _addressPunctuationAllowed;
        HashSet<string> _addressPunctuationFollowingAllowed;

        protected override HashSet<string> AddressPostCodeCategories
        {
            get
            {
                return _addressPostCodeCategories ?? ( _addressPostCodeCategories = new HashSet<string>
                    {
                        EntityTypes.AusAddressPostCode
                    } );
            }
        }

        protected override HashSet<string> AddressPostCodeValidationCategories
        {
            get
            {
                // Copies AddressPostCodeCategories and adds city and state, giving three
                // categories; reading it also builds the postcode set if that set does not exist
                // yet.
                return _addressPostCodeValidationCategories ??
                    ( _addressPostCodeValidationCategories = new HashSet<string>( AddressPostCodeCategories )
                        {
                            EntityTypes.AusAddressCity,
                            EntityTypes.AusAddressState
                        } );
            }
        }

        protected override HashSet<string> AddressStateValidationCategories
        {
            get
            {
                return _addressStateValidationCategories ??
                    ( _addressStateValidationCategories = new HashSet<string>
                        {
                            EntityTypes.AusAddressCity,
                            EntityTypes.AusAddressState
                        } );
            }
        }

        protected override HashSet<string> AddressStateCategories
        {
            get
            {
                return _addressStateCategories ?? ( _addressStateCategories = new HashSet<string>
                    {
                        EntityTypes.AusAddressState
                    } );
            }
        }

        protected override HashSet<string> AddressCityCategories
        {
            get
            {
                return _addressCityCategories ?? ( _addressCityCategories = new HashSet<string>
                    {
                        EntityTypes.AusAddressCity
                    } );
            }
        }

        protected override HashSet<string> AddressRelevantCategories
        {
            get
            {
                return _addressRelevantCategories ?? ( _addressRelevantCategories = new HashSet<string>
                    {
                        EntityTypes.AusAddressPoBox,
                        EntityTypes.AusAddressCity,
                        EntityTypes.AusAddressState,
                        EntityTypes.AusAddressPostCode
                    } );
            }
        }

        protected override HashSet<string> AddressPunctuationAllowed
        {
            get
            {
                // Starts from every string in StringHelper.HyphenStrings and adds a period.
                return _addressPunctuationAllowed ?? ( _addressPunctuationAllowed = new HashSet<string>( StringHelper.HyphenStrings )
                    {
                        "."
                    } );
            }
        }

        protected override HashSet<string> AddressPunctuationFollowingAllowed
        {
            get
            {
                // Only a period may follow; hyphens are not in this set.
                return _addressPunctuationFollowingAllowed ?? ( _addressPunctuationFollowingAllowed = new HashSet<string>
                    {
                        "."
                    } );
            }
        }

        /// <summary>
        /// Every address built by the base flow is therefore an AusAddress, which the casts in
        /// ValidateAddressByPostalCode and ValidateAddressByState depend on; with any other type
        /// those methods return false.
        /// </summary>
        protected override Address CreateAddress(
            ItemIndexes<ITokenComparerPlus> itemCategoryIndexes,
            HashSet<string> allowedPunctuation = null )
        {
            //Use the AusAddress class
            return new AusAddress( itemCategoryIndexes, allowedPunctuation );
        }

        protected override bool IsInvalidPostCodePoBoxResult( AddressBook addressBook )
        {
            // True whenever the address book carries the PO box category anywhere.
            return addressBook.HasCategory( EntityTypes.AusAddressPoBox );
        }

        protected override bool IsResultPostalCodeItemType( string itemType )
        {
            //Since we have established categories that relate to db entity types, we only need to check by category value
            if ( !String.IsNullOrEmpty( itemType ) &&
                AusAddress.AusAddressPostCodeCategories.Contains( itemType ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the resource name for the kind of state error and sets stateText to the state to
        /// suggest. Without a postal code, the suggestion is the incorrect state echoed back and
        /// the type-name sub-error is kept. With a postal code, the suggestion is the state mapped
        /// to the code. If the document used an abbreviation but the mapped state is not one, the
        /// mapping's alternate name replaces it and the sub-error becomes the type-code resource,
        /// so the suggestion has the same form as the input.
        /// </summary>
        private string GetStateText(
            AusPostalCode ausPostalCode,
            string incorrectState,
            out string stateText )
        {
            stateText = incorrectState;
            string invalidStateSubError = Resources.AddressAusInvalidStateTypeName;
            if ( ausPostalCode != null )
            {   
                //Get the state for the postal code
                stateText = MicroDictionaries.Shared.AusAddressMapping.GetStateForPostCode( ausPostalCode.Code );

                //It's also possible that the state is an abbreviation.
                if ( MicroDictionaries.Shared.AusAddressMapping.IsStateAbbreviation( incorrectState ) &&
                    !MicroDictionaries.Shared.AusAddressMapping.IsStateAbbreviation( stateText ) )
                {
                    //get the alternate name
                    stateText = MicroDictionaries.Shared.AusAddressMapping.GetStateAlternateName( stateText );
                    invalidStateSubError = Resources.AddressAusInvalidStateTypeCode;
                }
            }
            return invalidStateSubError;
        }

        /// <summary>
        /// Suggests a city only when the postcode maps to exactly one valid city; a null set, an
        /// empty set or several cities give null, which makes the caller use the general message.
        /// </summary>
        private string GetCorrectCityForPostCode( AusPostalCode ausPostalCode )
        {
            HashSet<string> validCities;
            if ( ausPostalCode != null )
            {
                validCities = MicroDictionaries.Shared.AusAddressMapping.GetValidCitiesForPostcode( ausPostalCode.Code );

                //If there is only one city, then assume the incorrect city is the expected city
                if ( ( validCities != null ) && ( validCities.Count == 1 ) )
                {
                    return validCities.FirstOrDefault();
                }
            }
            return null;
        }

        protected override void SetSpecificWarningForInvalidItemResult(
            StringBuilder warningString,
            AddressValidationResult addressValidationResult,
            AddressValidationResult.Results resultType )
        {
            AusPostalCode ausPostalCode;
            // Holds the text of the item being validated; in the InvalidStateForPostCode case that
            // text is the state from the document.
            string incorrectCity = addressValidationResult.ItemToValidate.Text;

            //So far the validation routines in Aus don't extend the result for additional result types
            bool validationSucceeded = false;
            switch ( resultType )
            {
                case AddressValidationResult.Results.InvalidCityForPostCode:
                    // The postcode comes from the first token of the item validated against; if it
                    // no longer resolves through the mapping, nothing is written and no
                    // punctuation follows.
                    ausPostalCode = GetPostalCodeFromToken( addressValidationResult.ItemToValidateAgainstFirstToken ) as
                        AusPostalCode;
                    if ( ausPostalCode != null )
                    {
                        string correctCity = GetCorrectCityForPostCode( ausPostalCode );
                        if ( String.IsNullOrEmpty( correctCity ) )
                        {
                            // With no single correct city, the message names only the wrong city
                            // and the code.
                            warningString.AppendFormat(
                                Resources.AddressAusInvalidCityForPostCodeGeneral,
                                incorrectCity,
                                ausPostalCode.Code );
                        }
                        else
                        {
                            warningString.AppendFormat(
                                Resources.AddressAusInvalidCityForPostCode,
                                ausPostalCode.Code,
                                correctCity,
                                incorrectCity );
                        }
                        validationSucceeded = true;
                    }
                    break;

                case AddressValidationResult.Results.InvalidCityForState:
                    // Uses the result's own text getters with the fallback text and needs no
                    // postcode lookup, so this case always writes a message.
                    warningString.AppendFormat(
                        Resources.AddressAusInvalidCityForState,
                        addressValidationResult.GetItemToValidateText( PostCodeNotAvailableText ),
                        addressValidationResult.GetItemToValidateAgainstText( PostCodeNotAvailableText ),
                        incorrectCity );
                    validationSucceeded = true;
                    break;

                case AddressValidationResult.Results.InvalidStateForPostCode:
                    ausPostalCode = GetPostalCodeFromToken( addressValidationResult.ItemToValidateAgainstFirstToken ) as
                        AusPostalCode;
                    if ( ausPostalCode != null )
                    {
                        string correctState;
                        // The document's state text goes in as the incorrect state, and
                        // GetStateText checks it for abbreviation form.
                        string invalidStateSubError = GetStateText( ausPostalCode, incorrectCity, out correctState );

                        warningString.AppendFormat(
                            Resources.AddressAusInvalidStateForPostCode,
                            invalidStateSubError,
                            addressValidationResult.GetItemToValidateAgainstText( PostCodeNotAvailableText ),
                            correctState,
                            incorrectCity );
                        validationSucceeded = true;
                    }
                    break;
            }

            //Add punctuation on incorrect city if needed
            if ( validationSucceeded )
            {
                // Punctuation is added only after a message was written, and only when the item
                // text does not already end with a period.
                if ( !incorrectCity.EndsWith( "." ) )
                {
                    warningString.Append( Resources.AddressAusWarningPunctuation );
                }
            }
        }

        /// <summary>
        /// Same test as AusAddress.GetPostalCodeFromToken: the token needs the postcode category
        /// and an entry in PostalCodes for its exact text.
        /// </summary>
        protected override PostalCode GetPostalCodeFromToken( ISequentialToken postCodeToken )
        {
            if ( postCodeToken != null )
            {
                string value = postCodeToken.Text;
                AusPostalCode ausPostCode;
                if ( AusAddress.IsAusPostalCode( postCodeToken ) &&
                    MicroDictionaries.Shared.AusAddressMapping.PostalCodes.TryGetValue( value, out ausPostCode ) )
                {
                    return ausPostCode;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a postal code only when the results point to exactly one distinct postcode
        /// item, grouped with PostalCode.Type.State; that item's token at PostCodeIndex is then
        /// looked up. Several distinct items, none, or an unknown code give null.
        /// </summary>
        private AusPostalCode GetUniquePostalCode( List<AddressValidationResult> invalidValidationResults )
        {
            HashSet<AddressItem> uniqueAddressItems = GetUniquePostCodeItems(
                invalidValidationResults, PostalCode.Type.State );
            if ( uniqueAddressItems.Count == 1 )
            {
                AddressItem postCodeItem = uniqueAddressItems.First();
                if ( postCodeItem != null )
                {
                    ISequentialToken invalidPostCode = postCodeItem.GetTokenAtIndex( AusAddress.PostCodeIndex );
                    return GetPostalCodeFromToken( invalidPostCode ) as AusPostalCode;
                }
            }
            return null;
        }

        protected override void SetGenericWarningForInvalidItemResult(
            StringBuilder warningString,
            List<AddressValidationResult> invalidValidationResults,
            AddressValidationResult invalidValidationResult,
            AddressValidationResult.Results resultType )
        {
            AusPostalCode ausPostalCode;
            switch ( resultType )
            {
                case AddressValidationResult.Results.InvalidCityForState:
                    // A null single result falls back to the general message, which names no city
                    // or state.
                    if ( invalidValidationResult == null )
                    {
                        warningString.Append( Resources.AddressAusInvalidCityForStateGeneral );
                    }
                    else
                    {
                        //Get text of city or substitute generic text if none
                        string incorrectCity = invalidValidationResult.GetItemToValidateText( PostCodeNotAvailableText );

                        //Get text of state or substitute generic text if none
                        string incorrectState = invalidValidationResult.GetItemToValidateAgainstText(
                            PostCodeNotAvailableText );

                        warningString.AppendFormat(
                            Resources.AddressAusInvalidCityForState,
                            incorrectCity,
                            incorrectState );
                    }
                    break;

                case AddressValidationResult.Results.InvalidStateForPostCode:
                    // The specific message needs one postcode to work out the correct state;
                    // otherwise the general message is used.
                    ausPostalCode = GetUniquePostalCode( invalidValidationResults );
                    if ( ausPostalCode == null )
                    {
                        warningString.Append( Resources.AddressAusInvalidStatesForPostCodesGeneral );
                    }
                    else
                    {
                        //Get unique states
                        Dictionary<string, AddressItem> uniqueAddressText = GetUniqueAddressText( invalidValidationResults );

                        //Substitute generic text if there isn't state
                        string incorrectStateToValidate = String.Empty;
                        // A state is named only when the results share one distinct state text;
                        // otherwise an empty string is passed on in its place.
                        if ( ( uniqueAddressText != null ) && ( uniqueAddressText.Count == 1 ) )
                        {
                            incorrectStateToValidate = uniqueAddressText.Keys.First();
                        }

                        string correctState;
                        string invalidStateSubError = GetStateText( ausPostalCode, incorrectStateToValidate,
                            out correctState );

                        //Add details
                        warningString.AppendFormat(
                            Resources.AddressAusInvalidStateForPostCodeGeneral,
                            invalidStateSubError,
                            invalidValidationResult.ItemToValidateAgainst.Text,
                            correctState );

                        //Add punctuation if needed. Don't add punctuation to the actual text, just to the message
                        if ( !correctState.EndsWith( "." ) )
                        {
                            warningString.Append( Resources.AddressAusWarningPunctuation );
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reports postcode errors for one result kind. It returns true whenever tokenResult is
        /// non-null and the list is non-empty, even for a kind outside the three postcode kinds
        /// where no message is set, and the caller uses that to skip later checks. A null or empty
        /// list returns false so the next kind is tried.
        /// </summary>
        protected override bool ProcessPostCodeErrors(
            TokenResult tokenResult,
            List<AddressValidationResult> invalidPostCodes,
            AddressValidationResult.Results errors )
        {
            bool tokenResultSet = false;
            if ( tokenResult != null && invalidPostCodes != null && invalidPostCodes.Count > 0 )
            {
                //Get unique invalid post codes
                HashSet<AddressItem> uniqueAddressItems = GetUniquePostCodeItems( invalidPostCodes, PostalCode.Type.State );
                // With zero or several distinct postcodes, a count message is set and no token is
                // marked; the result still counts as set.
                if ( uniqueAddressItems.Count != 1 )
                {
                    if ( errors == AddressValidationResult.Results.InvalidPostCode ||
                        errors == AddressValidationResult.Results.InvalidPostCodePoBox ||
                        errors == AddressValidationResult.Results.InvalidPostCodePoBoxNot )
                    {
                        //Invalid Postal Codes
                        tokenResult.Severity = TokenResultSeverity.Error;
                        // The count is the number of distinct postcode items, not the number of
                        // results; two results for the same bad item count once.
                        tokenResult.Message =
                            string.Format( Resources.AddressAusInvalidPostCodes, uniqueAddressItems.Count );
                    }
                }
                else
                {
                    // Exactly one distinct postcode item. A null entry skips both the message and
                    // the marking, although the result still counts as set.
                    AddressItem postalCodeItem = uniqueAddressItems.First();
                    if ( postalCodeItem != null )
                    {
                        if ( errors == AddressValidationResult.Results.InvalidPostCode ||
                            errors == AddressValidationResult.Results.InvalidPostCodePoBox ||
                            errors == AddressValidationResult.Results.InvalidPostCodePoBoxNot )
                        {
                            //Invalid Postal Code
                            tokenResult.Severity = TokenResultSeverity.Error;
                            tokenResult.Message = string.Format(
                                Resources.AddressAusInvalidPostCode,
                                postalCodeItem.Text );
                        }

                        // The mark and tag are set even when the message branch above did not run;
                        // the tag then takes whatever message tokenResult already holds.
                        ISequentialToken invalidPostCode = postalCodeItem.GetTokenAtIndex( AusAddress.PostCodeIndex );
                        if ( invalidPostCode != null )
                        {
                            //Associate the marked token with the result, thi is for code in example file tab
                            tokenResult.TextSources[ 0 ].Mark = invalidPostCode;

                            //Set the tag to be the message, this used to display the warning on the text of the doc
                            invalidPostCode.Tag = tokenResult.Message;
                        }
                    }
                }
                tokenResultSet = true;
            }
            return tokenResultSet;
        }

        //CityPostCodeState(s)
        protected override bool ValidateAddressByPostalCode(
            Address address,
            AddressItem postCodeItem,
            List<ISequentialToken> tokens )
        {
            bool validateAddressByPostalCode = false;
            // Returns false and records nothing unless the address is an AusAddress and a postcode
            // item is given.
            AusAddress ausAddress = address as AusAddress;
            if ( ausAddress != null && postCodeItem != null )
            {
                //Should only have one token for post code item
                ISequentialToken zipCodeToken = postCodeItem.Tokens[ 0 ];

                //Check post code
                AusPostalCode ausPostalCode = ausAddress.GetPostalCodeForToken( zipCodeToken ) as AusPostalCode;

                // A postcode result, Valid or InvalidPostCode, is recorded every time before any
                // city or state check, so later reporting finds invalid postcodes even when
                // nothing else was checked.
                AddressValidationResult result = new AddressValidationResult(
                    postCodeItem,
                    postCodeItem,
                    AddressValidationResult.Results.Valid );

                if ( ausPostalCode == null )
                {
                    result.Result = AddressValidationResult.Results.InvalidPostCode;
                }

                address.AddItemValidationResult( result );

                if ( ausPostalCode != null )
                {
                    //If valid, then check state and city in relation to the post code
                    switch ( ausPostalCode.CodeType )
                    {
                        case PostalCode.Type.State:
                        case PostalCode.Type.PoBox:
                            List<AddressValidationResult> results = ausAddress.HasValidAddressForPostcode(
                                postCodeItem,
                                ausPostalCode );

                            address.AddItemValidationResults( results );
                            break;
                    }
                }
                validateAddressByPostalCode = true;
            }
            return validateAddressByPostalCode;
        }

        protected override bool ValidateAddressByState( Address address, AddressItem stateItem )
        {
            AusAddress ausAddress = address as AusAddress;
            if ( ausAddress != null && stateItem != null )
            {
                // The city items found in the address are checked against this one state. The
                // method returns true once the check has run, whether or not any city failed.
                List<AddressItem> cityItems = address.GetItems( AddressCityCategories, false );
                List<AddressValidationResult> results = ausAddress.HasValidAddressForState( cityItems, stateItem );

                address.AddItemValidationResults( results );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from a Success result. When no valid address was found, it works through error
        /// kinds in a fixed order: invalid postcode, PO box postcode, PO box not allowed, city or
        /// state against postcode, then city against state. Each stage runs only if no earlier
        /// stage set the result, so the first kind with matching results decides the report; one
        /// invalid postcode plus one wrong city reports only the postcode.
        /// </summary>
        protected override TokenResult ProcessAddressValidationResults(
            SearchResults searchResults,
            AddressBook addressBook,
            List<Address> addresses,
            string resultGroup,
            bool validAddressFound )
        {
            //Create token result
            TokenResult returnResult = new TokenResult(
                new List<IToken>(),
                resultGroup,
                null,
                null,
                TokenResultSeverity.Success ) { Severity = TokenResultSeverity.Success };
            if ( !validAddressFound )
            {
                bool tokenResultSet = false;

                //Get invalid results
                List<AddressValidationResult> invalidPostCodes = GetItemResults(
                    addressBook,
                    addresses,
                    AddressValidationResult.Results.InvalidPostCode,
                    null );

                //If there are any invalid post codes, no need to check any other things
                if ( ( invalidPostCodes != null ) && ( invalidPostCodes.Count > 0 ) )
                {
                    tokenResultSet = ProcessPostCodeErrors(
                        returnResult,
                        invalidPostCodes,
                        AddressValidationResult.Results.InvalidPostCode );
                }

                //Check invalid post codes for PO Box
                if ( !tokenResultSet )
                {
                    // Reached only when there were no plain invalid postcodes, because
                    // ProcessPostCodeErrors returns true for any non-empty list.
                    invalidPostCodes = GetItemResults(
                        addressBook,
                        addresses,
                        AddressValidationResult.Results.InvalidPostCodePoBox,
                        null );
                    tokenResultSet =
                        ProcessPostCodeErrors( returnResult, invalidPostCodes,
                            AddressValidationResult.Results.InvalidPostCodePoBox );

                }

                //Check invalid post codes for PO Box Not
                if ( !tokenResultSet )
                {
                    invalidPostCodes = GetItemResults(
                        addressBook,
                        addresses,
                        AddressValidationResult.Results.InvalidPostCodePoBoxNot,
                        null );
                    tokenResultSet = ProcessPostCodeErrors(
                        returnResult,
                        invalidPostCodes,
                        AddressValidationResult.Results.InvalidPostCodePoBoxNot );
                }

                //If no invalid postal codes, then check to see if there are any results that questionable valid 
                //addresses. Check city for post code first.
                //If that didn't end up setting an error condition, check state for post code as well.
                if ( !tokenResultSet )
                {
                    //Get just tokens from the valid addresses
                    HashSet<ISequentialToken> validTokens = GetValidTokens( addresses );

                    //If a post code was valid, there is now a set of valid tokens that accompany the false results
                    List<AddressValidationResult> invalidCities = GetItemResults(
                        addressBook,
                        addresses,
                        AddressValidationResult.Results.InvalidCityForPostCode,
                        validTokens );

                    // City and state results, filtered by the same valid tokens, are handed over
                    // together so one call can choose which to report.
                    List<AddressValidationResult> invalidStates = GetItemResults(
                        addressBook,
                        addresses,
                        AddressValidationResult.Results.InvalidStateForPostCode,
                        validTokens );


                    //Process Post Code Items
                    tokenResultSet = ProcessPostCodeCityAndStateErrors(
                        returnResult,
                        invalidCities,
                        invalidStates );
                }

                if ( !tokenResultSet )
                {
                    //Check city-state results
                    HashSet<ISequentialToken> validTokens = GetValidTokens( addresses );
                    List<AddressValidationResult> invalidCityStates = GetItemResults(
                        addressBook,
                        addresses,
                        AddressValidationResult.Results.InvalidCityForState,
                        validTokens );

                    //Process City-State Items
                    ProcessStateCityErrors( returnResult, invalidCityStates );
                }

                // Runs after whichever stage reported, so it receives the result with its final
                // message and severity.
                RemovePostCodeItemIfInvalid( searchResults, addresses, returnResult );
            }

            //Safeguard to indicate that the user needs to correct the marked sections of the original document. It also
            //ensures that if a valid address was not found that the marked text gets colored for this result enum.
            if ( searchResults?.Match != null )
            {
                returnResult.TextSources[ 0 ].Tokens.AddRange( searchResults.Match );
            }

            return returnResult;
        }

    }
}
