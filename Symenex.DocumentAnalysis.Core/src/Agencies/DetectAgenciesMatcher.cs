/*
 * Finds mentions of government departments and agencies. It builds a trigger tree from agency name
 * lists, US state names and codes, and stop words, and the sequence matchers in
 * DetectAgencySequenceMatchers then assemble candidate spans from it. Each span reported by the
 * base pattern matcher reaches OnPatternMatch. A span is kept only if IsValidMatch accepts its
 * contents and its neighbours; its tokens are then tagged with the DepartmentAndAgency category
 * and wrapped in a TokenResult under the department-and-agency group id. The trigger tree, its
 * lock and the sequence matchers are static, so every instance shares them.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations.US;

namespace Symenex.DocumentAnalysis.Core.Agencies
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// This class is in charge of detecting all candidates (define by all possible name variations)
    /// of anything considered a government agency in the U.S., Canada, UK,
    /// Australia, etc.
    /// </summary>
    public class DetectAgenciesMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Returned through LockingObject; because it is static, one lock guards the one static
        /// trigger tree for every instance.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Static trigger tree read and replaced through TextTriggers, so whatever BuildTriggers
        /// merges into it is seen by every instance of this class.
        /// </summary>
        private static TextTreeNode _textTriggers;

        #region Construction

        #region Properties
        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }

        protected override TextTreeNode TextTriggers
        {
            get
            {
                return _textTriggers;
            }
            set
            {
                _textTriggers = value;
            }
        }

        /// <summary>
        /// Merges each agency list into the tree under two categories: the common
        /// DepartmentAndAgencyPart, which the plain DepartmentAndAgency pattern condition looks
        /// for, and a regional one such as DepartmentAndAgencyPartCa, which the matching regional
        /// condition looks for. A name from the Canadian list therefore satisfies both
        /// DepartmentAndAgency and DepartmentAndAgencyCa in a pattern.
        /// </summary>
        protected override void BuildTriggers()
        {
            HashSet<string> flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartCa };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "CanadianGovernmentAgencies", TextTriggers, Shared.CanadianGovernmentAgencies, flashCategories, true, true, false, false, true, false);

            flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartEu };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "EuropeanAgencies", TextTriggers, Shared.EuropeanAgencies, flashCategories, true, true, false, false, true, false);

            flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartUk };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "UkGovernmentAgencies", TextTriggers, Shared.UkGovernmentAgencies, flashCategories, true, true, false, false, true, false);

            flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartUn };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "UnitedNationsProgramsAndAgencies", TextTriggers, Shared.UnitedNationsProgramsAndAgencies, flashCategories, true, true, false, false, true, false);

            flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartUs };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "UsGovernmentAgencies", TextTriggers, Shared.UsGovernmentAgencies, flashCategories, true, true, false, false, true, false);

            flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartAus };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "AusGovernmentAgencies", TextTriggers, Shared.AusGovernmentAgencies, flashCategories, true, true, false, false, true, false);

            flashCategories = new HashSet<string> { "DepartmentAndAgencyPart", SpecializedTokenCategories.DepartmentAndAgencyPartNon };
            MergeTriggersWithProcessingHCharacters(CacheVersion, "NonGovernmentDepartments", TextTriggers, Shared.NonGovernmentDepartments, flashCategories, true, true, false, false, true, false);

            // Passed as the sixth argument of every MergeTriggers call below.
            const bool forceTokenSearch = true;

            //Adding the US states to the triggers
            flashCategories = new HashSet<string> { SpecializedTokenCategories.UsAddressStateCode, SpecializedTokenCategories.UsAddressState };
            var categoriesState = new HashSet<string> { SpecializedTokenCategories.UsAddressState };
            // A state code is tagged with both the state-code and state categories, while the full
            // name and any other forms get only UsAddressState, the category that the State
            // pattern condition checks.
            foreach (var state in Shared.UsAddressStates.Values)
            {
                MergeTriggers(TextTriggers, state.Code, flashCategories, false, false, forceTokenSearch, true, true, false);
                MergeTriggers(TextTriggers, state.Name, categoriesState, true, false, forceTokenSearch, true, true, false);
                // OtherForms is null for some states, so it is checked before iterating.
                if (state.OtherForms != null)
                {
                    foreach (var form in state.OtherForms)
                    {
                        MergeTriggers(TextTriggers, form, categoriesState, true, false, forceTokenSearch, true, true, false);
                    }
                }
            }

            #region Departments and Agencies Stop Word
            // Stop words get their own category so that CapitalizedTextComparer ends a capitalized
            // run as soon as it reaches one.
            var flashCategoryDepartmentsAndAgenciesStopWord = new HashSet<string> { SpecializedTokenCategories.DepartmentAndAgencyStopWord };
            foreach (var pattern in Shared.DepartmentsAndAgenciesStopWords)
            {
                MergeTriggers(TextTriggers, pattern, flashCategoryDepartmentsAndAgenciesStopWord, true, false, forceTokenSearch, true, true, false); 
            }

            #endregion
        }
     #endregion

        /// <summary>
        /// Neighbour categories that disqualify a match in IsValidMatch: a capitalized, mixed-case
        /// or uppercase word right beside the span in the same sentence.
        /// </summary>
        private static readonly string[] NotValidSurroundedCategories = { SpecializedTokenCategories.Capitalized, SpecializedTokenCategories.MixedCase, SpecializedTokenCategories.Uppercase };

        /// <summary>
        /// Looked up once from the group table for EGroupName.DepartmentAndAgency and stamped on
        /// every TokenResult this matcher creates.
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.DepartmentAndAgency].GroupNameId;

        protected override string GroupNameId
        {
            get { return GrpName; }
        }

        /// <summary>
        /// Created on the first access to SequenceMatchers and then shared by all instances.
        /// </summary>
        private static DetectAgencySequenceMatchers _matchers = null;

        /// <summary>
        /// Gets the sequence matchers used to detect agencies.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers
        {
            get { return _matchers ?? (_matchers = new DetectAgencySequenceMatchers()); }
        }
        #endregion
        protected override SearchCriteria SearchCriteria
        {
            // A new SearchCriteria object is built on each access.
            get { return new SearchCriteria(null, true, null, false, null); }
        }

        /// <summary>
        /// Category added to every token of an accepted match; it is also what MatcherCategories
        /// returns.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> {
            "DepartmentAndAgency"
        };

        protected override HashSet<string> MatcherCategories
        {
            get
            {
                return MatchCategories;
            }
        }

        /// <summary>
        /// Copies the reported tokens into a new list before validating and tagging them; returns
        /// null when IsValidMatch rejects the span, otherwise a TokenResult grouped under
        /// GroupNameId.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult mdi = null;
            var match = new List<ISequentialToken>(searchResults.Match);
            if (IsValidMatch(match))
            {
                Token.AddCategory(match, MatcherCategories);
                mdi = new TokenResult(new List<IToken>(match), this.GroupNameId);
            }

            return mdi;
        }

        /// <summary>
        /// Rejects a span that has no word that isn't lowercase. It also rejects a span when the
        /// token just before or after it, in the same sentence, is capitalized, mixed case or
        /// uppercase without being a preposition, or is a hyphen when the span is one token long.
        /// If only 'Department of Energy' matched inside 'Regional Department of Energy',
        /// 'Regional' fails the check, while 'the' would not; a neighbour in another sentence is
        /// ignored. It reads match[0], so the list must not be empty.
        /// </summary>
        protected static bool IsValidMatch(List<ISequentialToken> match)
        {
            if (!ContainsNonLowercaseWord(match))
            {
                return false;
            }

            int count = match.Count;
            var previous = match[0].Previous;
            var next = match[count - 1].Next;
            int sentenceNumber = match[0].SentenceNumber;

            // The hyphen rule applies only to single-token spans, such as a lone agency name
            // joined by a hyphen to the word before it.
            if (previous != null &&
                ((count == 1 && previous.Text.IsHyphen()) ||
                  (previous.HasCategory(NotValidSurroundedCategories) && !previous.HasCategory(SpecializedTokenCategories.Preposition))) &&
                 sentenceNumber == previous.SentenceNumber)
            {
                return false;
            }

            if (next != null &&
            ((count == 1 && next.Text.IsHyphen()) ||
              (next.HasCategory(NotValidSurroundedCategories) && !next.HasCategory(SpecializedTokenCategories.Preposition))) &&
             sentenceNumber == next.SentenceNumber)
            {
                return false;
            }

            return true;
        }
    }
}
