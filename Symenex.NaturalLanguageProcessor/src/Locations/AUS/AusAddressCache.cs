/*
 * Extends the address cache so each Australian postcode record also gets an AusPostalCode object
 * in PostalCodes. The base LoadAddressMapping hands each record to ProcessAddressColumns, which
 * picks fields by position and calls LoadPostCode. That override fills the base indexes first,
 * then PostalCodes.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor.Locations.AUS
{
    public class AusAddressCache : AddressCache
    {
        #region Fields for Indexing
        Dictionary<string, AusPostalCode> _postalCodes = null;
        /// <summary>
        /// Created on first read, and uses the default case-sensitive string comparison, unlike the
        /// base indexes.
        /// </summary>
        public Dictionary<string, AusPostalCode> PostalCodes
        {
            get
            {
                return (_postalCodes == null) ?
                                (_postalCodes = new Dictionary<string, AusPostalCode>()) :
                                    _postalCodes;
            }
        }

        #endregion


        #region Load Supporting Methods

        /// <summary>
        /// The first call for a postcode creates its entry; later calls, even with another type,
        /// leave that entry unchanged. Both arguments must be non-empty.
        /// </summary>
        protected void LoadAusPostCode(string postCode, string postCodeType)
        {
            if (!string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(postCodeType))
            {
                AusPostalCode auspostCode;
                if (!PostalCodes.TryGetValue(postCode, out auspostCode))
                {
                    auspostCode = new AusPostalCode(postCode, postCodeType);
                    PostalCodes.Add(postCode, auspostCode);
                }
            }
        }

        protected override void LoadPostCode(string postCode, string postCodeType, string state,
                                             string stateAbbreviation, string[] cities)
        {
            base.LoadPostCode(postCode, postCodeType, state, stateAbbreviation, cities);
            LoadAusPostCode(postCode, postCodeType);
        }

        /// <summary>
        /// PostCode is column zero, which the caller has already read, so the values list begins at
        /// PostCodeType.
        /// </summary>
        private enum ColumnNumberContent
        {
            PostCode = 0,
            PostCodeType,
            State,
            StateAbbreviation,
            City
        }

        protected override void ProcessAddressColumns(string postCode, List<string> addressColumns)
        {
            if (!string.IsNullOrEmpty(postCode))
            {
                if (addressColumns != null)
                {
                    string postCodeType = string.Empty;
                    string state = string.Empty;
                    string stateAbbreviation = string.Empty;
                    string[] citiesOrNeighborhoods = null;
                    for (int i = 0; i < addressColumns.Count; i++)
                    {
                        var str = addressColumns[i];
                        // The cast comes before the addition, so index 0 maps to PostCodeType, 1
                        // to State, 2 to StateAbbreviation and 3 to City; index 4 and up match no
                        // case.
                        switch ((ColumnNumberContent)i + 1)
                        {
                            case ColumnNumberContent.PostCodeType:
                                postCodeType = str.TrimSafe();
                                break;
                            case ColumnNumberContent.State:
                                state = str.TrimSafe();
                                break;
                            case ColumnNumberContent.StateAbbreviation:
                                stateAbbreviation = str.TrimSafe();
                                break;
                            case ColumnNumberContent.City:
                                // Split on commas only; each part is passed through TrimSafe later
                                // in the base class. An empty column leaves the list null, so no
                                // cities are indexed.
                                citiesOrNeighborhoods = !string.IsNullOrEmpty(str) ?
                                    str.Split(new char[] { ',' }) : null;
                                break;
                        }
                    }
                    LoadPostCode(postCode, postCodeType, state, stateAbbreviation, citiesOrNeighborhoods);
                }
            }
        }

        #endregion
    }
}
