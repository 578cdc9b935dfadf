/*
 * Configures the shared address matching machinery for New Zealand addresses. BuildTriggers loads
 * the NZ lists from Shared into the trigger set, and tokens found from each list get that list's
 * own category. The nested NzAddressSequenceMatchers supplies the NZ patterns plus a comparer or
 * category name for each address part. The text trigger tree, the lock and the sequence matcher
 * are held in static fields, so every NzAddressMatcher instance shares them, while the UK matcher
 * keeps its own separate copies.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.NZ
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    public class NzAddressMatcher: AddressMatcherBase
    {
        #region Synchronization objects
            /// <summary>
            /// Handed to the base through ApplyGroupSequenceCategories; street type and post code
            /// are not in this set, although both get triggers in BuildTriggers.
            /// </summary>
            private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>
                    {
                            "NzAddressPostTown",
                            "NzAddressCountry",
                            "NzAddressPoBox",
                            "NzAddressUnit",
                            "NzAddressStreetDirection",
                            "NzAddressFloor"
                    };
            /// <summary>
            /// Static lock exposed as LockingObject, shared by all instances of this class and
            /// separate from the UK matcher's lock.
            /// </summary>
            private static readonly object Lock = new object();
            /// <summary>
            /// Starts as a copy of BaseMatchCategories with NzAddress added, and is exposed as
            /// MatcherCategories.
            /// </summary>
            private static readonly HashSet<string> MatchCategories = new HashSet<string>(BaseMatchCategories)
                    {
                            "NzAddress"
                    };
            protected override HashSet<string> ApplyGroupSequenceCategories
                { get { return GroupSequenceCategories; } }
            protected override object LockingObject{get{return Lock;}}
            protected override HashSet<string> MatcherCategories
                    { get { return MatchCategories; } }
        #endregion Synchronization objects
        #region Overridden MatcherBase implementation
            /// <summary>
            /// Each MergeTriggers call takes CacheVersion, a name for the list, the trigger set,
            /// the Shared list and a fresh category set for tokens found from that list; a new set
            /// is built for every call rather than one set being changed and reused.
            /// </summary>
            protected override void BuildTriggers()
            {
                HashSet<string> FullMatchCategories = new HashSet<string> { "NzAddressPostTown" };
                MergeTriggers(CacheVersion, "NzAddressCities", Triggers, Shared.NzAddressCities, FullMatchCategories);
                // Only post codes get two categories: the generic AddressPostCode as well as
                // NzAddressPostCode.
                FullMatchCategories = new HashSet<string> {"AddressPostCode", "NzAddressPostCode"};
                MergeTriggers(CacheVersion, "NzAddressPostCodes", Triggers, Shared.NzAddressPostCodes, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "NzAddressCountry" };
                MergeTriggers(CacheVersion, "NzAddressCountries", Triggers, Shared.NzAddressCountries, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "NzAddressPoBox" };
                MergeTriggers(CacheVersion, "NzAddressPoBox", Triggers, Shared.NzAddressPoBox, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "NzAddressUnit" };
                MergeTriggers(CacheVersion, "NzAddressUnits", Triggers, Shared.NzAddressUnits, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "NzAddressFloor" };
                MergeTriggers(CacheVersion, "NzAddressFloors", Triggers, Shared.NzAddressFloors, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "NzAddressStreetType" };
                MergeTriggers(CacheVersion, "NzAddressStreetTypes", Triggers, Shared.NzAddressStreetTypes, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "NzAddressStreetDirection" };
                MergeTriggers(CacheVersion, "NzAddressStreetDirections", Triggers, Shared.NzAddressStreetDirections,
                        FullMatchCategories);
            }
            /// <summary>
            /// Static backing field, so the tree assigned through TextTriggers is shared by all
            /// NzAddressMatcher instances.
            /// </summary>
            private static TextTreeNode _textTriggers;
            protected override TextTreeNode TextTriggers
            {
                get { return _textTriggers; }
                set { _textTriggers = value; }
            }
        #endregion MatcherBase implementation
        #region Overridden AddressMatcherBase implementation
            /// <summary>
            /// Supplies the NZ details to AddressSequenceMatcherBase: the patterns from
            /// Shared.NzAddressPatterns and a comparer for each address part. Unlike the UK version
            /// it has no county comparer.
            /// </summary>
            private class NzAddressSequenceMatchers : AddressSequenceMatcherBase
                {
                    protected override IEnumerable<string> Patterns { get { return Shared.NzAddressPatterns; } }
                    protected override ITokenComparerPlus GetCountryComparer()
                    {
                        return new CategorySequenceComparer("NzAddressCountry");
                    }

                    protected override ITokenComparerPlus GetCityComparer()
                    {
                        return new CategorySequenceComparer(GetCityComparerCategory());
                    }

                    /// <summary>
                    /// GetCityComparer builds its comparer from this string, so the two always name
                    /// the same category.
                    /// </summary>
                    protected override string GetCityComparerCategory()
                    {
                        return "NzAddressPostTown";
                    }

                    protected override ITokenComparerPlus GetPostCodeComparer()
                    {
                        // Post codes and street types use a TokenComparerPlus on a single
                        // category, while the other parts use CategorySequenceComparer.
                        return new TokenComparerPlus("NzAddressPostCode", false);
                    }

                    protected override ITokenComparerPlus GetPoBoxComparer()
                    {
                        return new CategorySequenceComparer("NzAddressPoBox");
                    }

                    protected override ITokenComparerPlus GetFloorComparer()
                    {
                        return new CategorySequenceComparer("NzAddressFloor");
                    }

                    protected override ITokenComparerPlus GetStreetTypeComparer()
                    {
                        return new TokenComparerPlus(GetStreetTypeComparerCategory(), false);
                    }

                    protected override ITokenComparerPlus GetStreetDirectionComparer()
                    {
                        return new CategorySequenceComparer(GetStreetDirectionComparerCategory());
                    }

                    protected override string GetUnitComparerCategory()
                    {
                        return "NzAddressUnit";
                    }

                    protected override string GetStreetTypeComparerCategory()
                    {
                        return "NzAddressStreetType";
                    }

                    protected override string GetStreetDirectionComparerCategory()
                    {
                        return "NzAddressStreetDirection";
                    }

                    protected override bool AllowPrepositionsWithCapitalized
                        { get { return true; } }
                }
            /// <summary>
            /// Created on the first read of SequenceMatchers and then reused by every instance.
            /// </summary>
            private static NzAddressSequenceMatchers _matchers;
            protected override SequenceMatcherBase SequenceMatchers
            {
                get
                {
                    if (_matchers == null)
                        _matchers = new NzAddressSequenceMatchers();
                    return _matchers;
                }
            }
        #endregion Overridden AddressMatcherBase implementation
    }
}
