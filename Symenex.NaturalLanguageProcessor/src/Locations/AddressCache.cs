/*
 * Builds lookup indexes of postcodes, state names, state abbreviations and cities from a
 * dictionary file, then answers whether a state or city belongs with a postcode, or a city with a
 * state. LoadAddressMapping takes the first field of each line as the postcode and passes the
 * other fields to the abstract ProcessAddressColumns. There a subclass maps the fields by position
 * and calls the virtual LoadPostCode, which writes to the indexes. Every index is created on first
 * use and compares keys ignoring case. Queries accept a state as a full name or an abbreviation,
 * converting an abbreviation through StateAlternateName first.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor.Locations
{
    public abstract class AddressCache
    {
        #region Fields for Indexing
        StringMap _postCodeType = null;
        /// <summary>
        /// Like every index here, it is created on first get with an ordinal case-insensitive
        /// comparer, and the setter can replace it.
        /// </summary>
        protected StringMap PostCodeType
        {
            get { return (_postCodeType == null) ? (_postCodeType = new StringMap(StringComparer.OrdinalIgnoreCase)) :
                    _postCodeType; }
            set { _postCodeType = value; }
        }

        StringHash _stateAbbreviations = null;
        protected StringHash StateAbbreviations
        {
            get { return (_stateAbbreviations == null) ?
                       (_stateAbbreviations = new StringHash(StringComparer.OrdinalIgnoreCase)) :
                       _stateAbbreviations; }
            set { _stateAbbreviations = value; }
        }

        StringMap _stateAlternateName = null;
        /// <summary>
        /// Holds both directions in one map: full name to abbreviation, and abbreviation to full
        /// name.
        /// </summary>
        protected StringMap StateAlternateName
        {
            get
            {
                return (_stateAlternateName == null) ?
                    (_stateAlternateName = new StringMap(StringComparer.OrdinalIgnoreCase)) :
                    _stateAlternateName;
            }
            set { _stateAlternateName = value; }
        }

        StringMap _statesByPostCode = null;
        /// <summary>
        /// Keeps only the first state loaded for each postcode.
        /// </summary>
        protected StringMap StatesByPostCode
        {
            get
            {
                return (_statesByPostCode == null) ?
                    (_statesByPostCode = new StringMap(StringComparer.OrdinalIgnoreCase)) :
                    _statesByPostCode;
            }
            set { _statesByPostCode = value; }
        }

        StringsMap _citiesByPostCode = null;
        protected StringsMap CitiesByPostCode
        {
            get
            {
                return (_citiesByPostCode == null) ?
                    (_citiesByPostCode = new StringsMap(StringComparer.OrdinalIgnoreCase)) :
                    _citiesByPostCode;
            }
            set { _citiesByPostCode = value; }
        }
        StringsMap _citiesByState = null;
        protected StringsMap CitiesByState
        {
            get
            {
                return (_citiesByState == null) ?
                    (_citiesByState = new StringsMap(StringComparer.OrdinalIgnoreCase)) :
                    _citiesByState;
            }
            set { _citiesByState = value; }
        }
        #endregion

        #region Load Supporting Methods

        protected abstract void ProcessAddressColumns(string postCode, List<string> addressColumns);

        /// <summary>
        /// The first type recorded for a postcode wins, because StringMap.Add ignores keys already
        /// present.
        /// </summary>
        protected void LoadPostCode(string postCode, string postCodeType)
        {
            postCode = postCode.TrimSafe();
            if (!string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(postCodeType))
            {
                PostCodeType.Add(postCode, postCodeType);
            }
        }

        /// <summary>
        /// Skips empty entries and those IsPunctuation flags, passes the rest through TrimSafe, and
        /// lets duplicates collapse in the case-insensitive set.
        /// </summary>
        protected void LoadCitiesByState(string state, string[] cities)
        {
            state = state.TrimSafe();
            if (!string.IsNullOrEmpty(state) && cities != null)
            {
                foreach (var city in cities)
                {
                    if (!string.IsNullOrEmpty(city) && !city.IsPunctuation())
                    {
                        CitiesByState.Add(state, city.TrimSafe());
                    }
                }
            }
        }

        protected void LoadCitiesByPostCode(string postCode, string[] cities)
        {
            postCode = postCode.TrimSafe();
            if (!string.IsNullOrEmpty(postCode) && cities != null)
            {
                foreach (var city in cities)
                {
                    if (!string.IsNullOrEmpty(postCode) && !city.IsPunctuation())
                    {
                        CitiesByPostCode.Add(postCode, city.TrimSafe());
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can add its own index. Empty state or abbreviation values are
        /// dropped by the Add methods rather than stored.
        /// </summary>
        protected virtual void LoadPostCode(string postCode, string postCodeType, string state,
                                           string stateAbbreviation, string[] cities)
        {
            postCode = postCode.TrimSafe();
            if (!string.IsNullOrEmpty(postCode))
            {
                LoadPostCode(postCode, postCodeType);

                StatesByPostCode.Add(postCode, state);
                StateAbbreviations.Add(stateAbbreviation);
                // Example: state Victoria with abbreviation VIC stores Victoria to VIC and VIC to
                // Victoria; if either one is empty, neither pair is stored.
                StateAlternateName.Add(state, stateAbbreviation);
                StateAlternateName.Add(stateAbbreviation, state);

                LoadCitiesByState(state, cities);
                LoadCitiesByPostCode(postCode, cities);
            }
        }

        /// <summary>
        /// With the defaults, one header line is skipped, empty keys and empty fields are dropped,
        /// and every field is trimmed. Empty file text does nothing.
        /// </summary>
        public void LoadAddressMapping(string pathAndFileName,
                                              bool ignoreComments = true,
                                              int skipThisManyLinesAtBeginning = 1,
                                              bool skipEmptyKey = true,
                                              bool skipEmptyValue = true,
                                              bool trim = true)
        {
            var file = MicroDictionaries.ReadDictionaryFile(pathAndFileName);
            if (!string.IsNullOrEmpty(file))
            {
                var sr = new StringReaderMicro(file);
                while (sr.IsNotAtEnd)
                {
                    // Each skipped header line lowers the count until record parsing begins.
                    if (skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;
                        sr.SkipLine(); // skip header, etc.
                    }
                    else
                    {
                        var postCode = sr.ReadTabDelimited();
                        if (trim)
                        {
                            postCode = postCode.TrimSafe();
                        }
                        if (StringReaderMicro.IsNotComment(ignoreComments, postCode, trim))
                        {
                            if (!skipEmptyKey || !string.IsNullOrEmpty(postCode))
                            {
                                List<string> values = new List<string>();
                                // Stops at the next line break, so the list holds only this line's
                                // fields after the key.
                                while (sr.IsNotAtEnd && sr.Peek != '\r' && sr.Peek != '\n')
                                {
                                    var value = sr.ReadTabDelimited();
                                    if (trim)
                                    {
                                        value = value.TrimSafe();
                                    }

                                    if (!skipEmptyValue || !string.IsNullOrEmpty(value))
                                    {
                                        values.Add(value);
                                    }
                                }
                                ProcessAddressColumns(postCode, values);
                            }
                        }
                        // Runs for skipped and comment lines too, so the next pass starts on the
                        // following line.
                        sr.SkipLine();
                    }
                }
            }
        }
        #endregion
        #region Query Supporting Methods

        /// <summary>
        /// Example: with a postcode loaded as Victoria, whose abbreviation is VIC, both vic and
        /// victoria return true, since the abbreviation is converted and the comparison ignores
        /// case. Empty input or an unknown postcode gives false.
        /// </summary>
        public bool IsValidStateForPostCode(string postCode, string state)
        {
            if (!string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(state))
            {
                var origState = StatesByPostCode.Get(postCode);
                if (origState != null) // is valid postcode?
                {
                    if (IsStateAbbreviation(state))
                    {
                        state = GetStateAlternateName(state);
                    }
                    return string.Compare(origState, state, StringComparison.OrdinalIgnoreCase) == 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Case is ignored through the set's comparer, but the argument is not trimmed.
        /// </summary>
        public bool IsValidCityForPostCode(string postCode, string city)
        {
            if (!string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(city))
            {
                var cities = CitiesByPostCode.Get(postCode);
                if (cities != null)
                {
                    return cities.Contains(city);
                }
            }
            return false;
        }

        /// <summary>
        /// An abbreviation is converted first, because CitiesByState is keyed by the state column
        /// as loaded.
        /// </summary>
        public bool IsValidCityForState(string state, string city)
        {
            if (!string.IsNullOrEmpty(state) && !string.IsNullOrEmpty(city))
            {
                if (IsStateAbbreviation(state))
                {
                    state = GetStateAlternateName(state);
                }

                var cities = CitiesByState.Get(state);
                if (cities != null)
                {
                    return cities.Contains(city);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null for an unknown postcode; a null argument reaches Dictionary.TryGetValue,
        /// which throws ArgumentNullException.
        /// </summary>
        public string GetStateForPostCode(string postCode)
        {
            return StatesByPostCode.Get(postCode);
        }

        public string GetStateAlternateName(string state)
        {
            return StateAlternateName.Get(state);
        }

        public bool IsStateAbbreviation(string state)
        {
            return StateAbbreviations.Contains(state);
        }

        /// <summary>
        /// Returns the stored set itself, so a caller's changes to it change the cache. Returns
        /// null for empty input or an unknown postcode.
        /// </summary>
        public HashSet<string> GetValidCitiesForPostcode(string postCode)
        {
            if (!string.IsNullOrEmpty(postCode))
            {
                return CitiesByPostCode.Get(postCode);
            }
            return null;
        }
        #endregion
    }
}
