using System;

namespace Symenex.NaturalLanguageProcessor.Locations
{
    /// <summary>
    /// Base for country postcodes; Code is only set by subclasses and can't be null or empty when
    /// one of the checking constructors is used.
    /// </summary>
    public abstract class PostalCode
    {
        public string Code { get; protected set; }
        public Type CodeType { get; set; }

        public enum Type
        {
            Unknown,
            Standard,       // 5 or 9 numeric digits
            NonStandard,    // those with letters and/or numbers
            PoBox,          // Designates sorting, and not exact location
            Military,       // Designates the location is for a military base
            Unique,         // Designates that the zip code is for a specific address
            State,          // An Australian postcode of a state delivery area
            USA,            // A postcode of the national system of the country named
            UK,
            CANADA
        }

        protected PostalCode() { }

        protected PostalCode(string postalCode)
        {
            if (string.IsNullOrEmpty(postalCode))
            {
                // Empty input throws as well as null input.
                throw new NullReferenceException("postalCode");
            }
            this.Code = postalCode;
        }

        protected PostalCode(string postalCode, string postalCodeType)
        {
            if (string.IsNullOrEmpty(postalCode))
            {
                throw new NullReferenceException("postalCode");
            }
            this.Code = postalCode;
            this.CodeType = GetCodeType(postalCodeType);
        }

        /// <summary>
        /// Unrecognised, empty or null text gives Unknown. Enum.TryParse also accepts numeric
        /// strings, so "2" parses as NonStandard.
        /// </summary>
        public static Type GetCodeType(string typeToParse, bool ignoreCase = true)
        {
            Type returnValue;
            if (!string.IsNullOrEmpty(typeToParse))
            {
                if (Enum.TryParse(typeToParse, ignoreCase, out returnValue))
                {
                    return returnValue;
                }
            }
            return Type.Unknown;
        }
    }
}
