/*
 * Holds a US postal code plus its city, acceptable and unacceptable cities, expected addressees
 * and state code, all set after construction.
 */
using Symenex.Common;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor.Locations.US
{
    public class UsPostalCode : PostalCode
    {
        public string City { get; set; }
        public Dictionary<string, string> AcceptableCities { get; set; }
        public Dictionary<string, string> UnacceptableCities { get; set; }
        public HashSet<string> ExpectedAddressee { get; set; }

        public string StateCode { get; set; }

        /// <summary>
        /// The base constructor throws for a null or empty code.
        /// </summary>
        public UsPostalCode(string postalCode)
            : base(postalCode)
        { }
    }
}
