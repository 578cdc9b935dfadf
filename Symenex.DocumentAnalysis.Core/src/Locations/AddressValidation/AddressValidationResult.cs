using System;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    /// <summary>
    /// Validation result relating to two address items (mainly used in address validation)
    /// EG: 157 Main Road (item to validate)
    /// EG: Oak Place (item to validate against) - validation message that 'Oak Place does not contain Number 157.'
    /// </summary>
    public class AddressValidationResult
    {
        public AddressItem ItemToValidate
        {
            get; 
            private set;
        }

        public AddressItem ItemToValidateAgainst
        {
            get;
            private set;
        }

        public Results Result
        {
            get; 
            set;
        }

        /// <summary>
        /// You can use the item to validate and item to validate against logically to get at results, 
        /// but in geo you'll just be getting an ID out from a state location tokens - in this case
        /// the state location id.  You already have the state, state code and state category natlang output
        /// but you'll want the location id for the qualifying location only available as a qualified context
        /// in the location resource unfortunately (with IDs as tags).  So search the item to validate against for
        /// the state code (postcode) or state location name (city) token, and from the resultant parent token (resampled state location)
        /// you'll get the ID.  For isn't handled because it returns a state code id, but countries set it with a location
        /// provider state code location ID.
        /// </summary>
        public ISequentialToken ItemToValidateAgainstFirstToken
        {
            get
            {
                // The first token is what callers search for the state code or state location
                // name.
                return ItemToValidateAgainst?.GetTokenAtIndex(0);
            }
        }

        /// <summary>
        /// Both items are required; the result defaults to Valid, and Result can be changed later
        /// because it has a public setter.
        /// </summary>
        public AddressValidationResult(AddressItem itemToValidate, AddressItem itemToValidateAgainst, Results result = Results.Valid)
        {
            if (itemToValidate == null)
            {
                throw new ArgumentNullException("itemToValidate");
            }
            ItemToValidate = itemToValidate;

            if (itemToValidateAgainst == null)
            {
                throw new ArgumentNullException("itemToValidateAgainst");
            }
            ItemToValidateAgainst = itemToValidateAgainst;
            Result = result;
        }

        public string GetPostCodeText(string notAvailableText)
        {
            // Returns the same text as GetItemToValidateAgainstText; it is named for callers where
            // the compared item is the post code.
            return ItemToValidateAgainst != null ? ItemToValidateAgainst.Text : notAvailableText;
        }

        public string GetItemToValidateText(string notAvailableText)
        {
            return ItemToValidate != null ? ItemToValidate.Text : notAvailableText;
        }

        public string GetItemToValidateAgainstText(string notAvailableText)
        {
            return ItemToValidateAgainst != null ? ItemToValidateAgainst.Text : notAvailableText;
        }

        /// <summary>
        /// Valid is the only kind kept in ValidResults; every other value is used as a key in
        /// InvalidResults.
        /// </summary>
        public enum Results
        {
            Valid,
            InvalidPostCode,
            InvalidPostCodePoBox,
            InvalidPostCodePoBoxNot,
            InvalidCityForPostCode,             // City/State
            InvalidCityForState,                // City/State
            InvalidStateForPostCode// PostCode/State/City
        }
    }
}
