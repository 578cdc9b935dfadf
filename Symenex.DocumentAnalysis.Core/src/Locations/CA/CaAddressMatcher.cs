/*
 * Finds CA addresses in token streams in two stages. BuildTriggers merges eleven shared
 * dictionaries into Triggers, each tagged with its own categories. The nested sequence matcher
 * maps every address part in CaAddressPatterns to a comparer for that part's category.
 * ProcessTokens first populates post-code tokens with three-character lengths, then runs the base
 * matching. The trigger tree, the sequence matcher and the lock are static fields, so every
 * CaAddressMatcher instance shares them.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Locations.CA
{
    public class CaAddressMatcher : AddressMatcherBase
    {
        /// <summary>
        /// These are the eight categories exposed through ApplyGroupSequenceCategories.
        /// CaAddressPostCode, CaAddressStreetType and CaAddressDeliveryIdentifier have triggers but
        /// are not in this set.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>() { "CaAddressCountry", "CaAddressState", "CaAddressCity", "CaAddressPoBox", "CaAddressUnit", "CaAddressStationId", "CaAddressStreetDirection", "CaAddressFloor" };
        /// <summary>
        /// Because it is static, one lock object is shared by all instances of this class and is
        /// handed to the base through LockingObject.
        /// </summary>
        private static readonly object Lock = new object();

        protected override object LockingObject => Lock;

        protected override HashSet<string> ApplyGroupSequenceCategories => GroupSequenceCategories;

        /// <summary>
        /// Supplies one comparer per address part. Most parts use CategorySequenceComparer, while
        /// street type and delivery identifier use TokenComparerPlus with false as the second
        /// argument. The category names returned here must match the ones tagged in BuildTriggers,
        /// or the comparers find nothing.
        /// </summary>
        private class CaAddressSequenceMatchers : AddressSequenceMatcherBase
        {
            protected override IEnumerable<string> Patterns => MicroDictionaries.Shared.CaAddressPatterns;

            protected override ITokenComparerPlus GetCountryComparer()
            {
                return new CategorySequenceComparer("CaAddressCountry");
            }

            protected override ITokenComparerPlus GetStateComparer()
            {
                return new CategorySequenceComparer("CaAddressState");
            }

            protected override ITokenComparerPlus GetCityComparer()
            {
                return new CategorySequenceComparer(GetCityComparerCategory());
            }

            protected override ITokenComparerPlus GetPostCodeComparer()
            {
                return new CategorySequenceComparer("CaAddressPostCode");
            }

            protected override ITokenComparerPlus GetPoBoxComparer()
            {
                return new CategorySequenceComparer("CaAddressPoBox");
            }

            protected override ITokenComparerPlus GetStreetTypeComparer()
            {
                return new TokenComparerPlus(GetStreetTypeComparerCategory(), false);
            }

            protected override ITokenComparerPlus GetStreetDirectionComparer()
            {
                return new CategorySequenceComparer(GetStreetDirectionComparerCategory());
            }

            protected override ITokenComparerPlus GetFloorComparer()
            {
                return new CategorySequenceComparer("CaAddressFloor");
            }

            /// <summary>
            /// The city, street-type and street-direction comparers take their category from these
            /// overrides, so a change here also changes those comparers.
            /// </summary>
            protected override string GetCityComparerCategory()
            {
                return "CaAddressCity";
            }

            protected override string GetUnitComparerCategory()
            {
                return "CaAddressUnit";
            }

            protected override string GetStreetTypeComparerCategory()
            {
                return "CaAddressStreetType";
            }

            protected override string GetStreetDirectionComparerCategory()
            {
                return "CaAddressStreetDirection";
            }

            /// <summary>
            /// This is set to true for this matcher only; what the flag permits is decided by the
            /// base class.
            /// </summary>
            protected override bool AllowFrenchPrepositionsWithCapitalized => true;

            /// <summary>
            /// Two pattern token texts get their own comparers, and every other text falls through
            /// to the base choice. The checks use ordinal, case-insensitive comparison, so
            /// "station" and "STATION" both select the station-id comparer. A null Text compares as
            /// unequal to both strings and so goes to the base.
            /// </summary>
            protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
            {
                ITokenComparerPlus comparer;
                if (string.Compare(patternToken.Text, "Station", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    comparer = new CategorySequenceComparer("CaAddressStationId");
                }
                else if (string.Compare(patternToken.Text, "RouteId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The category used here is the one that the CaAddressDeliveryIdentifiers
                    // dictionary is tagged with in BuildTriggers.
                    comparer = new TokenComparerPlus("CaAddressDeliveryIdentifier", false);
                }
                else
                {
                    comparer = base.GetComparer(patternToken, comparerCount);
                }

                return comparer;
            }
        }

        /// <summary>
        /// These are the lengths passed to PopulatePostCodeTokens. Max and min are both 3, which
        /// narrows the outward range to a single length.
        /// </summary>
        private const int PostCodeOutwardMaxLength = 3;
        private const int PostCodeOutwardMinLength = 3;
        private const int PostCodeInwardLength = 3;

        /// <summary>
        /// The set copies BaseMatchCategories when the type is initialized and then adds
        /// "CaAddress". Later changes to BaseMatchCategories do not reach this copy.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>(BaseMatchCategories) { "CaAddress" };

        /// <summary>
        /// The backing field is static, so the getter and setter share one trigger tree across all
        /// CaAddressMatcher instances.
        /// </summary>
        private static TextTreeNode _textTriggers;
        protected override TextTreeNode TextTriggers
        {
            get => _textTriggers;
            set => _textTriggers = value;
        }

        private static CaAddressSequenceMatchers _matchers;
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // The matcher is created on first access and then reused by every instance,
                // because the field is static.
                if (_matchers == null)
                    _matchers = new CaAddressSequenceMatchers();
                return _matchers;
            }
        }
        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override void BuildTriggers()
        {
            // A new category set is built for each MergeTriggers call instead of clearing the
            // previous one, so no set that was already passed in is changed afterwards.
            var triggerCategories = new HashSet<string>() { "CaAddressCity" };
            MergeTriggers(CacheVersion, "CaAddressCities", Triggers, MicroDictionaries.Shared.CaAddressCities, triggerCategories);
            // Post codes are tagged with both the generic AddressPostCode and the CA-specific
            // CaAddressPostCode categories.
            triggerCategories = new HashSet<string>() { "AddressPostCode", "CaAddressPostCode" };
            MergeTriggers(CacheVersion, "CaAddressPostCodes", Triggers, MicroDictionaries.Shared.CaAddressPostCodes, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressCountry" };
            MergeTriggers(CacheVersion, "CaAddressCountries", Triggers, MicroDictionaries.Shared.CaAddressCountries, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressState" };
            MergeTriggers(CacheVersion, "CaAddressStates", Triggers, MicroDictionaries.Shared.CaAddressStates, triggerCategories);

            triggerCategories = new HashSet<string>() { "CaAddressPoBox" };
            MergeTriggers(CacheVersion, "CaAddressPoBox", Triggers, MicroDictionaries.Shared.CaAddressPoBox, triggerCategories);

            triggerCategories = new HashSet<string>() { "CaAddressUnit" };
            MergeTriggers(CacheVersion, "CaAddressUnits", Triggers, MicroDictionaries.Shared.CaAddressUnits, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressStationId" };
            MergeTriggers(CacheVersion, "CaAddressStationIds", Triggers, MicroDictionaries.Shared.CaAddressStationIds, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressStreetDirection" };
            MergeTriggers(CacheVersion, "CaAddressStreetDirections", Triggers, MicroDictionaries.Shared.CaAddressStreetDirections, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressStreetType" };
            MergeTriggers(CacheVersion, "CaAddressStreetTypes", Triggers, MicroDictionaries.Shared.CaAddressStreetTypes, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressDeliveryIdentifier" };
            MergeTriggers(CacheVersion, "CaAddressDeliveryIdentifiers", Triggers, MicroDictionaries.Shared.CaAddressDeliveryIdentifiers, triggerCategories);
            triggerCategories = new HashSet<string>() { "CaAddressFloor" };
            MergeTriggers(CacheVersion, "CaAddressFloors", Triggers, MicroDictionaries.Shared.CaAddressFloors, triggerCategories);
        }

        /// <summary>
        /// PopulatePostCodeTokens runs before the base matching. It gets the same
        /// sortedTokensByCategory and the same ref categoryId, so whatever it adds or advances is
        /// seen by base.ProcessTokens. Reversing the order would match addresses before the
        /// post-code tokens exist.
        /// </summary>
        public override List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, ref int categoryId, HashSet<string> excludedFromAllResults)
        {
            // find the valid postcodes for ca
            PopulatePostCodeTokens(sortedTokensByCategory, PostCodeOutwardMaxLength, PostCodeOutwardMinLength, PostCodeInwardLength, "CaAddressPostCode", "CaAddressMergedPostCode", ref categoryId);
            return base.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref categoryId, excludedFromAllResults);
        }
    }
}
