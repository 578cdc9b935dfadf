/*
 * Counts entries for one tile or group, once per Severity and once per EGuiState, and derives
 * totals from those counts as a data contract. The constructor pre-fills a zero for every severity
 * and for every GUI state except ExternalDocument and Fixed. The three count properties are
 * recomputed from the dictionaries on each read, and assignments to them are ignored, so
 * serialized totals always match the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class RiskContainer
    {
        /// <summary>
        /// Pre-filling zeros lets callers increment with dictionary[key]++ without checking for the
        /// key first, except for the two GUI states left out below.
        /// </summary>
        public RiskContainer()
        {
            RiskTypeCount = new Dictionary<Severity, int>();
            // The indexer assignment means enum members sharing one underlying value collapse to a
            // single key instead of throwing.
            foreach (Severity riskType in Enum.GetValues(typeof(Severity)))
            {
                RiskTypeCount[riskType] = 0;
            }

            GuiStateTypeCount = new Dictionary<EGuiState, int>();
            foreach (EGuiState guiState in Enum.GetValues(typeof(EGuiState)))
            {
                // These two states get no key, so incrementing them with ++ throws
                // KeyNotFoundException unless a caller adds the key first.
                if (guiState != EGuiState.ExternalDocument && guiState != EGuiState.Fixed)
                {
                    GuiStateTypeCount[guiState] = 0;
                }
            }
        }

        [DataMember(EmitDefaultValue = false)] public Dictionary<Severity, int> RiskTypeCount { get; set; }

        [DataMember(EmitDefaultValue = false)] public Dictionary<EGuiState, int> GuiStateTypeCount { get; set; }

        /// <summary>
        /// Sums every severity except None, Success, Diagnostic and Info; e.g. None 2, Info 3 and
        /// one other severity at 5 gives 5 issues.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int CountTileIssues
        {
            get
            {
                var countTileIssues = 0;
                foreach (var pair in RiskTypeCount)
                {
                    if (pair.Key != Severity.None && pair.Key != Severity.Success &&
                        pair.Key != Severity.Diagnostic && pair.Key != Severity.Info)
                    {
                        countTileIssues += pair.Value;
                    }
                }

                return countTileIssues;
            }

            // Assignments, including the one made during deserialization, are discarded; the
            // getter always recomputes the value.
            set
            {
            }
        }

        /// <summary>
        /// Sums all severities, including those excluded from CountTileIssues; with None 2, Info 3
        /// and another severity at 5 this gives 10.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int CountTileAllEntries
        {
            get
            {
                var countTileAllEntries = 0;
                foreach (var pair in RiskTypeCount)
                {
                    countTileAllEntries += pair.Value;
                }

                return countTileAllEntries;
            }

            set
            {
            }
        }


        /// <summary>
        /// Only the Hidden state counts, so the result equals GuiStateTypeCount[Hidden] when that
        /// key exists and 0 otherwise.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int CountTileReviewedEntries
        {
            get
            {
                var countTileReviewedEntries = 0;
                foreach (var pair in GuiStateTypeCount)
                {
                    if (pair.Key == EGuiState.Hidden)
                    {
                        countTileReviewedEntries += pair.Value;
                    }
                }

                return countTileReviewedEntries;
            }

            set
            {
            }
        }
    }
}
