using System;
using System.Collections.Generic;

namespace Minerex.Common.Data
{
    /// <summary>Constants of the citation (TOA) tools.</summary>
    public static class CitrusConstants
    {
        /// <summary>How the add-in was installed.</summary>
        public enum InstallType
        {
            /// <summary>
            /// Unknown comes first, so it has the value 0 and is what a default InstallType holds.
            /// PerUser is 1 and PerMachine is 2. Reordering the members would change these numbers
            /// for anything that stores or compares them.
            /// </summary>
            Unknown,
            PerUser,
            PerMachine
        }

        /// <summary>US state (and DC) names to their two-letter postal abbreviations.</summary>
        public static readonly Dictionary<string, string> StateTwoLetterAbbr = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Alabama", "AL" }, { "Alaska", "AK" }, { "Arizona", "AZ" }, { "Arkansas", "AR" }, { "California", "CA" },
            { "Colorado", "CO" }, { "Connecticut", "CT" }, { "Delaware", "DE" }, { "District of Columbia", "DC" }, { "Florida", "FL" },
            { "Georgia", "GA" }, { "Hawaii", "HI" }, { "Idaho", "ID" }, { "Illinois", "IL" }, { "Indiana", "IN" },
            { "Iowa", "IA" }, { "Kansas", "KS" }, { "Kentucky", "KY" }, { "Louisiana", "LA" }, { "Maine", "ME" },
            { "Maryland", "MD" }, { "Massachusetts", "MA" }, { "Michigan", "MI" }, { "Minnesota", "MN" }, { "Mississippi", "MS" },
            { "Missouri", "MO" }, { "Montana", "MT" }, { "Nebraska", "NE" }, { "Nevada", "NV" }, { "New Hampshire", "NH" },
            { "New Jersey", "NJ" }, { "New Mexico", "NM" }, { "New York", "NY" }, { "North Carolina", "NC" }, { "North Dakota", "ND" },
            { "Ohio", "OH" }, { "Oklahoma", "OK" }, { "Oregon", "OR" }, { "Pennsylvania", "PA" }, { "Rhode Island", "RI" },
            { "South Carolina", "SC" }, { "South Dakota", "SD" }, { "Tennessee", "TN" }, { "Texas", "TX" }, { "Utah", "UT" },
            { "Vermont", "VT" }, { "Virginia", "VA" }, { "Washington", "WA" }, { "West Virginia", "WV" }, { "Wisconsin", "WI" },
            { "Wyoming", "WY" }
        };
    }
}
