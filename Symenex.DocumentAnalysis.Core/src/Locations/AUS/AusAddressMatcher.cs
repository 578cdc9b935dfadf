/*
 * Finds Australian addresses in tokenised text by supplying Australian data to the shared address
 * matching in AddressMatcherBase. BuildTriggers merges each Australian dictionary list into the
 * shared trigger tree under category names. The nested sequence matcher builds its comparers and
 * patterns from those same category strings, so the two lists must stay in step. OnPatternMatch
 * then runs each pattern match through Australian validation and tags the match. Triggers, the
 * sequence matcher and the lock live in static fields, so every instance shares them.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Locations;
using Symenex.DocumentAnalysis.Core.Locations.AddressValidation.AUS;
using Symenex.NaturalLanguageProcessor;

using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Locations.AUS
{
    /// <summary>
    /// Unlike CaAddressMatcher, this class does not override ProcessTokens, so no merged postcode
    /// tokens are built before pattern matching; postcodes are matched as single tokens.
    /// </summary>
    public class AusAddressMatcher : AddressMatcherBase
    {
        /// <summary>
        /// Unlike Canada, this set has no station id, and postcodes are not built from parts.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>() { "AusAddressCountry", "AusAddressState", "AusAddressCity", "AusAddressPoBox", "AusAddressFloor", "AusAddressUnit", "AusAddressStreetDirection" };
        /// <summary>
        /// Exposed through LockingObject; being static, it is one object for all instances, like
        /// the static trigger and matcher fields it sits beside.
        /// </summary>
        private static readonly object Lock = new object();

        protected override object LockingObject => Lock;

        protected override HashSet<string> ApplyGroupSequenceCategories => GroupSequenceCategories;

        /// <summary>
        /// Each comparer category here must equal a category that BuildTriggers merges; for example
        /// "AusAddressCity" is used both by GetCityComparerCategory and by the city triggers,
        /// otherwise the comparer finds no tokens.
        /// </summary>
        private class AusAddressSequenceMatchers : AddressSequenceMatcherBase
        {
            /// <summary>
            /// Case-sensitive values, so only these exact spellings match; mixed forms such as
            /// "lot" or "LoT" do not.
            /// </summary>
            private static readonly HashSet<string> LotValues = new HashSet<string>() { "Lot", "LOT", "Section", "SECTION" };

            /// <summary>
            /// Patterns come from the shared dictionaries rather than this class, so changing
            /// address layouts needs no code change here.
            /// </summary>
            protected override IEnumerable<string> Patterns => MicroDictionaries.Shared.AusAddressPatterns;

            protected override ITokenComparerPlus GetCountryComparer()
            {
                return new CategorySequenceComparer("AusAddressCountry");
            }

            protected override ITokenComparerPlus GetStateComparer()
            {
                return new CategorySequenceComparer("AusAddressState");
            }

            protected override ITokenComparerPlus GetCityComparer()
            {
                // Built from GetCityComparerCategory so the comparer and the category name cannot
                // drift apart.
                return new CategorySequenceComparer(GetCityComparerCategory());
            }

            protected override ITokenComparerPlus GetPostCodeComparer()
            {
                // Postcodes use a plain token comparer here, since Australian postcodes are not
                // merged from outward and inward parts.
                return new TokenComparerPlus("AusAddressPostCode", false);
            }

            protected override ITokenComparerPlus GetPoBoxComparer()
            {
                return new CategorySequenceComparer("AusAddressPoBox");
            }

            protected override ITokenComparerPlus GetFloorComparer()
            {
                return new CategorySequenceComparer("AusAddressFloor");
            }

            /// <summary>
            /// Street types use a plain token comparer, as postcodes do, while the other parts use
            /// category sequence comparers.
            /// </summary>
            protected override ITokenComparerPlus GetStreetTypeComparer()
            {
                return new TokenComparerPlus(GetStreetTypeComparerCategory(), false);
            }

            protected override ITokenComparerPlus GetStreetDirectionComparer()
            {
                return new CategorySequenceComparer(GetStreetDirectionComparerCategory());
            }

            protected override string GetCityComparerCategory()
            {
                return "AusAddressCity";
            }

            protected override string GetUnitComparerCategory()
            {
                return "AusAddressUnit";
            }

            protected override string GetStreetTypeComparerCategory()
            {
                return "AusAddressStreetType";
            }

            protected override string GetStreetDirectionComparerCategory()
            {
                return "AusAddressStreetDirection";
            }

            /// <summary>
            /// Called for each pattern token. For example, the pattern token "LOT" passes the
            /// case-insensitive test, so a document token "Section" matches it while "section" does
            /// not; any other token, such as "City", falls through to the base comparer.
            /// </summary>
            protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
            {
                ITokenComparerPlus comparer;
                // A "Lot" placeholder in a pattern, whatever its case, is matched against
                // LotValues.
                if (string.Compare(patternToken.Text, "Lot", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    comparer = new TokenComparerPlus(StringComparison.Ordinal, LotValues, false);
                }
                else
                {
                    comparer = base.GetComparer(patternToken, comparerCount);
                }

                return comparer;
            }
        }

        /// <summary>
        /// A new set is built from BaseMatchCategories, so adding "AusAddress" leaves the base set
        /// unchanged.
        /// </summary>
        private static readonly HashSet<string> MatchCategories =
            new HashSet<string>(BaseMatchCategories) { "AusAddress" };

        /// <summary>
        /// Static, so triggers built once are reused by every AusAddressMatcher instance.
        /// </summary>
        private static TextTreeNode _textTriggers;
        /// <summary>
        /// Backed by the static field, so a value set by one instance is seen by all.
        /// </summary>
        protected override TextTreeNode TextTriggers
        {
            get => _textTriggers;
            set => _textTriggers = value;
        }

        private static AusAddressSequenceMatchers _matchers;
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Lazy creation with no lock; if two threads race, the matcher may be created more
                // than once.
                return _matchers ?? (_matchers = new AusAddressSequenceMatchers());
            }
        }
        protected override HashSet<string> MatcherCategories => MatchCategories;

        /// <summary>
        /// Each call passes CacheVersion, a list name, the shared Triggers, one dictionary and its
        /// categories. Every category merged here, except the generic "AddressPostCode", has a
        /// matching comparer or group-sequence entry above.
        /// </summary>
        protected override void BuildTriggers()
        {
            // Cities get only their Australian category, with no generic one.
            var triggerCategories = new HashSet<string>() { "AusAddressCity" };
            MergeTriggers(CacheVersion, "AusAddressCities", Triggers, MicroDictionaries.Shared.AusAddressCities, triggerCategories);

            // Postcodes get the generic "AddressPostCode" category as well as the Australian one.
            triggerCategories = new HashSet<string>() { "AddressPostCode", "AusAddressPostCode" };
            MergeTriggers(CacheVersion, "AusAddressPostCodes", Triggers, MicroDictionaries.Shared.AusAddressPostCodes, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressCountry" };
            MergeTriggers(CacheVersion, "AusAddressCountries", Triggers, MicroDictionaries.Shared.AusAddressCountries, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressState" };
            MergeTriggers(CacheVersion, "AusAddressStates", Triggers, MicroDictionaries.Shared.AusAddressStates, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressPoBox" };
            MergeTriggers(CacheVersion, "AusAddressPoBox", Triggers, MicroDictionaries.Shared.AusAddressPoBox, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressUnit" };
            MergeTriggers(CacheVersion, "AusAddressUnits", Triggers, MicroDictionaries.Shared.AusAddressUnits, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressFloor" };
            MergeTriggers(CacheVersion, "AusAddressFloors", Triggers, MicroDictionaries.Shared.AusAddressFloors, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressStreetType" };
            MergeTriggers(CacheVersion, "AusAddressStreetTypes", Triggers, MicroDictionaries.Shared.AusAddressStreetTypes, triggerCategories);

            triggerCategories = new HashSet<string>() { "AusAddressStreetDirection" };
            MergeTriggers(CacheVersion, "AusAddressStreetDirections", Triggers, MicroDictionaries.Shared.AusAddressStreetDirections, triggerCategories);
        }

        /// <summary>
        /// Each pattern match goes through Australian address validation, and the result of that
        /// validation is returned.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // A new validator is created for every match, so no validation state carries over
            // between matches.
            AusAddressValidation ausAddressValidation = new AusAddressValidation();
            // The group id is looked up for EGroupName.AusAddress, the same group that
            // MicroEngineAusAddress reports, so results are validated under that group.
            TokenResult tokenResult = ausAddressValidation.ValidateAddressMatchResults(searchResults, MicroEngineGroupNames.GroupsByGroup[EGroupName.AusAddress].GroupNameId, searchContext);
            // The match categories are added after validation, whatever validation returns.
            searchResults.Match.AddCategory(MatcherCategories);
            // The validator's result is returned unchanged; the match categories only change the
            // match held in searchResults.
            return tokenResult;
        }
    }
}
