/*
 * Runs reference analysis for each document in a response and publishes the results back to that
 * response. Think reads two seed dictionaries per document, one keyed by token text and one by
 * token category. It builds numbering instances and term definitions from them and passes
 * everything to ReferencesMatcher to get a ReferenceTypedResults. Each Process* method then either
 * copies one result list onto document.Matches or merges it into the list already there, and
 * registers that list with the shared SoftResponse under its result group. The static helpers
 * query the ReferencesManager cached on a document under this engine's descriptor, and return
 * false or null when it is absent.
 */
#region References

using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.XmlParser;
using Symenex.DocumentAnalysis.DataLayer;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.NaturalLanguageProcessor;
using MethodResult = Symenex.DocumentAnalysis.Core.Common.MicroEngineMessage;
using Symenex.DocumentAnalysis.Core.SectionHeadings;
using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
#endregion


namespace Symenex.DocumentAnalysis.Core.References.Raw
{
    /// <summary>
    /// Engine registered through AEngine; all its work starts in Think, and the static helpers can
    /// be used by other code without an instance.
    /// </summary>
    class MicroEngineReferences :
        Symenex.DocumentAnalysis.Core.Common.AEngine
    {
        /// <summary>
        /// Declares which seed kinds this engine consumes; Think later fetches one dictionary for
        /// each of these two kinds.
        /// </summary>
        public override Common.EMicroEngineSeedType GetSeedType()
        {
            // The flags are combined with bitwise OR, so the engine asks for both token-text and
            // token-category seeds in a single request.
            return Common.EMicroEngineSeedType.TokenText | Common.EMicroEngineSeedType.TokenCategoryType;
        }

        /// <summary>
        /// Gets/Sets a unqiue case-insensitive list of headings that will prevent the resulting section refernece match 
        /// from being transported via the <see cref="SoftResponse"/> to  the calling function.
        /// </summary>
        /// <remarks>At the time this was written the only possibilitiy was a hierarchy match was trapped 
        /// while processing references found within a EtileName.Table of Contents heading</remarks>
        public readonly HashSet<string> HierarchyResultExclusionsByTileTitle = new HashSet<string>(new string[] {
            ETileName.TableOfContents.ToString(),
        });

        /// <summary>
        /// Together with ReferencesManagerDataSet, forms the key pair passed to GetEngineData to
        /// find this engine's cached ReferencesManager on a document; changing either value makes
        /// every static lookup below fall through to false or null.
        /// </summary>
        public const string EngineDescriptor = "MicroEngineReferences";
        public const string ReferencesManagerDataSet = "ReferencesManagerDataSet";

        /// <summary>
        /// Returns true when the token sits under a heading containing at least one of the
        /// keywords, as decided by the cached ReferencesManager. A null document or no cached
        /// manager gives false.
        /// </summary>
        public static bool IsUnderHeadingWithAnyKeyword(MicroEngineDocument<SequentialTokenPlus> document, ISequentialToken token
            , HashSet<string> keywords, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            if (document != null)
            {
                // The pattern match also fails when the stored engine data is missing or of
                // another type, which drops through to the false return.
                if (document.GetEngineData(EngineDescriptor, ReferencesManagerDataSet) is Cache.ReferencesManager referencesManager)
                    return referencesManager.IsUnderHeadingWithAnyKeyword(token, keywords);
            }
            return false;
        }


        /// <summary>
        /// Despite sharing its name with the single-heading overload, this overload requires every
        /// keyword to match, because it delegates to IsUnderHeadingWithAllKeywords rather than the
        /// any-keyword check.
        /// </summary>
        public static bool IsUnderHeading(MicroEngineDocument<SequentialTokenPlus> document, ISequentialToken token
            , HashSet<string> keywords, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            if (document != null)
            {
                if (document.GetEngineData(EngineDescriptor, ReferencesManagerDataSet) is Cache.ReferencesManager referencesManager)
                    return referencesManager.IsUnderHeadingWithAllKeywords(token, keywords);
            }
            return false;
        }

        /// <summary>
        /// Single-heading overload; unlike the keyword-set overloads, it forwards the caller's
        /// StringComparison to the manager.
        /// </summary>
        public static bool IsUnderHeading(MicroEngineDocument<SequentialTokenPlus> document, ISequentialToken token, string heading, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            if (document != null)
            {
                if (document.GetEngineData(EngineDescriptor, ReferencesManagerDataSet) is Cache.ReferencesManager referencesManager)
                    return referencesManager.IsUnderHeading(token, heading, stringComparisonForKeyword);
            }
            return false;
        }

        /// <summary>
        /// Looks up the heading with the given category that covers the token, using compareStyle
        /// (Any by default) to decide how headings are compared.
        /// </summary>
        public static SectionHeading GetReferenceHeadingWithCategory(
            MicroEngineDocument<SequentialTokenPlus> document
            , ISequentialToken token
            , string category
            , SectionHeadingsComparer.ComparerStyle compareStyle = SectionHeadingsComparer.ComparerStyle.Any)
        {
            // Both null-conditional operators short-circuit, so a null document, missing engine
            // data or data of another type all yield null rather than throwing.
            return (document?.GetEngineData(EngineDescriptor, ReferencesManagerDataSet) as Cache.ReferencesManager)?.GetReferenceHeadingWithCategory(token, category, compareStyle);
        }

        /// <summary>
        /// Produces numbering instances from the two seed dictionaries using a fresh
        /// ReferenceNumberingMatcher, so no matcher state carries over between calls. Think stores
        /// the result in MicroEngineReferenceInputs.NumberingInstances.
        /// </summary>
        public static List<TokenResult> GetReferenceNumberingInstances(
            MicroEngineDocument<SequentialTokenPlus> document,
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory)

        {
            var matcher = new ReferenceNumberingMatcher();

            // The recursion depth starts at zero for every top-level call and is passed by
            // reference so the matcher can update it.
            var depth = 0;
            return matcher.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref depth, null);
        }

        /// <summary>
        /// Finds external-document references in a token list; a null list returns null rather than
        /// an empty list.
        /// </summary>
        public static List<TokenResult> GetExternalReferenceInstances(
            TokenLinkedList tokens)
        {
            if (tokens != null)
            {
                var externalRefs = new ExternalReferences();
                // Categorize must run before GetResults on the same ExternalReferences instance,
                // since the results are read from the state that categorisation leaves behind.
                externalRefs.Categorize(tokens, false, null);
                return externalRefs.GetResults(tokens);
            }
            return null;
        }

        /// <summary>
        /// Update common data structures that transport document matching information outboud to be consumed by external callers of this engine via the <see cref="SoftResponse"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="typedReferenceResults"></param>
        /// <param name="response"></param>
        protected void ProcessSectionReferenceResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            // Each Process* method uses this guard and does nothing when the document, its source
            // list in the typed results, or the response is null. In that case nothing is
            // registered for the group.
            if (document != null && typedReferenceResults.SectionReferences != null && response != null)
            {
                var mergedSubset = false;
                // On the first pass, the document receives its own copy of the list, so later
                // merges into document.Matches do not alter the ReferenceTypedResults list.
                if (document.Matches.SectionReferences == null)
                    document.Matches.SectionReferences = new List<TokenResult>(typedReferenceResults.SectionReferences);
                else
                {
                    // When earlier results exist, new ones are merged in place using the automatic
                    // reference categories; mergedSubset then tells Register that the list holds
                    // merged content. For example, a null list on the first run gives a copy and
                    // false, and a second run gives a merge and true.
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferences, Reference.ReferenceAutoCategories, typedReferenceResults.SectionReferences, null);
                    mergedSubset = true;
                }

                // Registers the whole document list, not just the new results, under the
                // ReferenceAuto group's engine name and group id, using Instance grouping.
                response.Register(document.Matches.SectionReferences, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAuto].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAuto].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferences)
                    , EResultGroupingType.Instance, mergedSubset);
            }
        }
        /// <summary>
        /// Same create-or-merge-then-register sequence as ProcessSectionReferenceResults, but for
        /// typed section references, merged with the manual reference categories and registered
        /// under the SectionReferenceTypedResult group.
        /// </summary>
        protected void ProcessSectionReferenceTypedResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.SectionReferencesTyped != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.SectionReferencesTyped == null)
                    document.Matches.SectionReferencesTyped = new List<TokenResult>(typedReferenceResults.SectionReferencesTyped);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesTyped, Reference.ReferenceManualCategories, typedReferenceResults.SectionReferencesTyped, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.SectionReferencesTyped, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferenceTypedResult].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferenceTypedResult].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesTyped)
                    , EResultGroupingType.Instance, mergedSubset);
            }
        }
        /// <summary>
        /// Fills document.Matches.SectionReferencesNotFound, which ProcessBrokenReferenceResults
        /// also writes to. Think calls this method first, so broken references are merged into
        /// whatever list this step leaves.
        /// </summary>
        protected void ProcessSectionReferencesNotFoundResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.SectionReferencesNotFound != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.SectionReferencesNotFound == null)
                    document.Matches.SectionReferencesNotFound = new List<TokenResult>(typedReferenceResults.SectionReferencesNotFound);
                else
                {
                    // Not-found, ambiguous and every numbering-inconsistency list merge using
                    // NumberingCategoriesForNumberReferences.
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesNotFound, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.SectionReferencesNotFound, null);
                    mergedSubset = true;
                }

                // Not-found results go to the ReferenceCommon group with
                // InstanceChildrenNotNecessary grouping rather than Instance.
                response.Register(document.Matches.SectionReferencesNotFound, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceCommon].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceCommon].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesNotFound)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// Ambiguous section references follow the same create-or-merge pattern and are registered
        /// under the ReferenceAmbiguous group.
        /// </summary>
        protected void ProcessAmbiguousSectionReferenceResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.SectionReferencesAmbiguous != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.SectionReferencesAmbiguous == null)
                    document.Matches.SectionReferencesAmbiguous = new List<TokenResult>(typedReferenceResults.SectionReferencesAmbiguous);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesAmbiguous, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.SectionReferencesAmbiguous, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.SectionReferencesAmbiguous, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAmbiguous].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAmbiguous].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesAmbiguous)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// Definition references are merged with a null category set, unlike the section-reference
        /// lists, and registered under ReferenceAutoDefinition with Instance grouping.
        /// </summary>
        protected void ProcessDefinitionReferenceResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.SectionReferencesDefinitions != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.SectionReferencesDefinitions == null)
                    document.Matches.SectionReferencesDefinitions = new List<TokenResult>(typedReferenceResults.SectionReferencesDefinitions);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesDefinitions, null, typedReferenceResults.SectionReferencesDefinitions, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.SectionReferencesDefinitions, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAutoDefinition].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAutoDefinition].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesDefinitions)
                    , EResultGroupingType.Instance, mergedSubset);
            }
        }
        /// <summary>
        /// Typed definition references also merge with no category set and register under
        /// ReferenceTypedDefinition.
        /// </summary>
        protected void ProcessDefinitionReferenceTypedResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.SectionReferencesDefinitionsTyped != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.SectionReferencesDefinitionsTyped == null)
                    document.Matches.SectionReferencesDefinitionsTyped = new List<TokenResult>(typedReferenceResults.SectionReferencesDefinitionsTyped);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesDefinitionsTyped, null, typedReferenceResults.SectionReferencesDefinitionsTyped, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.SectionReferencesDefinitionsTyped, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceTypedDefinition].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceTypedDefinition].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesDefinitionsTyped)
                    , EResultGroupingType.Instance, mergedSubset);
            }
        }


        /// <summary>
        /// Reference clauses merge with no category set and register under ReferenceClause with
        /// InstanceChildrenNotNecessary grouping.
        /// </summary>
        protected void ProcessReferenceClauseResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.ReferenceClauses != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.ReferenceClauses == null)
                    document.Matches.ReferenceClauses = new List<TokenResult>(typedReferenceResults.ReferenceClauses);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.ReferenceClauses, null, typedReferenceResults.ReferenceClauses, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.ReferenceClauses, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceClause].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceClause].GroupNameId
                    , Member.GetName(() => document.Matches.ReferenceClauses)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }

        /// <summary>
        /// Broken references have no list of their own on document.Matches; they are stored in
        /// SectionReferencesNotFound and registered under the same ReferenceCommon group as the
        /// not-found results.
        /// </summary>
        protected void ProcessBrokenReferenceResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.BrokenReferences != null && response != null)
            {
                var mergedSubset = false;
                // If the not-found step left the list null, for example because there were no
                // not-found results, the broken references become its first content.
                if (document.Matches.SectionReferencesNotFound == null)
                    document.Matches.SectionReferencesNotFound = new List<TokenResult>(typedReferenceResults.BrokenReferences);
                else
                {
                    // This is the only merge that passes a fourth argument: the
                    // ReferencesManager's broken manual categories, alongside the numbering
                    // categories.
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesNotFound, Reference.NumberingCategoriesForNumberReferences
                        , typedReferenceResults.BrokenReferences, Cache.ReferencesManager.ReferenceBrokenManualCategories);
                    mergedSubset = true;
                }

                // Registers SectionReferencesNotFound again. Because Think calls this after
                // ProcessSectionReferencesNotFoundResults, this registration carries the combined
                // not-found and broken list.
                response.Register(document.Matches.SectionReferencesNotFound, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceCommon].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceCommon].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesNotFound)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// External-document references land in SectionReferencesExternalDocuments, merged with no
        /// category set, and register under ReferenceExternalDocument.
        /// </summary>
        protected void ProcessExternalReferenceResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.ExternalReferences != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.SectionReferencesExternalDocuments == null)
                    document.Matches.SectionReferencesExternalDocuments = new List<TokenResult>(typedReferenceResults.ExternalReferences);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.SectionReferencesExternalDocuments, null, typedReferenceResults.ExternalReferences, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.SectionReferencesExternalDocuments, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceExternalDocument].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceExternalDocument].GroupNameId
                    , Member.GetName(() => document.Matches.SectionReferencesExternalDocuments)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }

        /// <summary>
        /// This and the four methods after it handle one numbering-inconsistency list each, here
        /// incompatible formats. Each keeps its own list on document.Matches and its own
        /// EGroupName, and all use InstanceChildrenNotNecessary grouping.
        /// </summary>
        protected void ProcessInconsistentNumberingInconsistentFormatResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.NumberingInconsistentIncompatibleFormat != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.NumberingInconsistentIncompatibleFormat == null)
                    document.Matches.NumberingInconsistentIncompatibleFormat = new List<TokenResult>(typedReferenceResults.NumberingInconsistentIncompatibleFormat);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.NumberingInconsistentIncompatibleFormat, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.NumberingInconsistentIncompatibleFormat, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.NumberingInconsistentIncompatibleFormat, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentIncompatibleFormat].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentIncompatibleFormat].GroupNameId
                    , Member.GetName(() => document.Matches.NumberingInconsistentIncompatibleFormat)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// Numbering that does not begin at the expected starting value; registered under
        /// NumberingInconsistentNonStartingValue.
        /// </summary>
        protected void ProcessInconsistentNumberingNonStartingValueResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.NumberingInconsistentNonStartingValue != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.NumberingInconsistentNonStartingValue == null)
                    document.Matches.NumberingInconsistentNonStartingValue = new List<TokenResult>(typedReferenceResults.NumberingInconsistentNonStartingValue);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.NumberingInconsistentNonStartingValue, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.NumberingInconsistentNonStartingValue, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.NumberingInconsistentNonStartingValue, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentNonStartingValue].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentNonStartingValue].GroupNameId
                    , Member.GetName(() => document.Matches.NumberingInconsistentNonStartingValue)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// Numbering whose values appear out of sequence; registered under
        /// NumberingInconsistentOutOfOrder.
        /// </summary>
        protected void ProcessInconsistentNumberingOutOfOrderResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.NumberingInconsistentOutOfOrder != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.NumberingInconsistentOutOfOrder == null)
                    document.Matches.NumberingInconsistentOutOfOrder = new List<TokenResult>(typedReferenceResults.NumberingInconsistentOutOfOrder);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.NumberingInconsistentOutOfOrder, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.NumberingInconsistentOutOfOrder, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.NumberingInconsistentOutOfOrder, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentOutOfOrder].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentOutOfOrder].GroupNameId
                    , Member.GetName(() => document.Matches.NumberingInconsistentOutOfOrder)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// Numbering values that occur more than once; registered under
        /// NumberingInconsistentRepeated.
        /// </summary>
        protected void ProcessInconsistentNumberingRepeatedResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.NumberingInconsistentRepeated != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.NumberingInconsistentRepeated == null)
                    document.Matches.NumberingInconsistentRepeated = new List<TokenResult>(typedReferenceResults.NumberingInconsistentRepeated);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.NumberingInconsistentRepeated, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.NumberingInconsistentRepeated, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.NumberingInconsistentRepeated, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentRepeated].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentRepeated].GroupNameId
                    , Member.GetName(() => document.Matches.NumberingInconsistentRepeated)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }
        /// <summary>
        /// Numbering sequences with a gap; registered under NumberingInconsistentSkippedValue.
        /// </summary>
        protected void ProcessInconsistentNumberingSkippedValueResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.NumberingInconsistentSkippedValue != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.NumberingInconsistentSkippedValue == null)
                    document.Matches.NumberingInconsistentSkippedValue = new List<TokenResult>(typedReferenceResults.NumberingInconsistentSkippedValue);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.NumberingInconsistentSkippedValue, Reference.NumberingCategoriesForNumberReferences, typedReferenceResults.NumberingInconsistentSkippedValue, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.NumberingInconsistentSkippedValue, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentSkippedValue].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentSkippedValue].GroupNameId
                    , Member.GetName(() => document.Matches.NumberingInconsistentSkippedValue)
                    , EResultGroupingType.InstanceChildrenNotNecessary, mergedSubset);
            }
        }

        /// <summary>
        /// Only runs when TransportHierarchyResults allows it. It merges with no category set, and
        /// it is the only method here that registers with Hierarchy grouping.
        /// </summary>
        protected void ProcessReferencesHierarchyResults(MicroEngineDocument<SequentialTokenPlus> document, ReferenceTypedResults typedReferenceResults, SoftResponse response)
        {
            if (document != null && typedReferenceResults.ReferencesHierarchy != null && response != null)
            {
                var mergedSubset = false;
                if (document.Matches.ReferencesHierarchy == null)
                    document.Matches.ReferencesHierarchy = new List<TokenResult>(typedReferenceResults.ReferencesHierarchy);
                else
                {
                    ReferenceCommon.MergeTokenResults(document.Matches.ReferencesHierarchy, null, typedReferenceResults.ReferencesHierarchy, null);
                    mergedSubset = true;
                }

                response.Register(document.Matches.ReferencesHierarchy, document.Id
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferencesHierarchy].EngineName
                    , MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferencesHierarchy].GroupNameId
                    , Member.GetName(() => document.Matches.ReferencesHierarchy)
                    , EResultGroupingType.Hierarchy, mergedSubset);
            }
        }

        /// <summary>
        /// Trap and bar the transporting of <see cref="ReferenceTypedResults.ReferencesHierarchy"/> to calling function.
        /// Method of checking is based on whether any <see cref="MicroEngineTile"/>'s appear in the <see cref="SoftResponse.Tiles"/>
        /// that are part of <see cref="HierarchyResultExclusionsByTileTitle"/> set will prevent the transport when matched 
        /// on its <see cref="MicroEngineTile.Title"/>.
        /// </summary>
        /// <remarks>Called from <see cref="Think"/> before <see cref="ProcessReferencesHierarchyResults"/>. </remarks>
        /// <param name="response">The shared <see cref="SoftResponse"/> response object that may have its <see cref="SoftResponse.Tiles"/> cross referenced to <see cref="HierarchyResultExclusionsByTileTitle"/>.</param>
        private bool TransportHierarchyResults(SoftResponse response, PreferencesPlus preferences)
        {
            // A null response or a null tile collection means nothing can exclude the hierarchy,
            // so the method returns true.
            if (response?.Tiles != null)
            {
                foreach (var tile in response.Tiles)
                {
                    // One matching title is enough to block the hierarchy. For example, tiles
                    // titled "Body" and the TableOfContents name return false at the second tile.
                    if (HierarchyResultExclusionsByTileTitle.Contains(tile.Title))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Processes every document in the response in sequence. A document lacking either seed
        /// dictionary gets a warning message and is skipped. Only document Id 0 has its results
        /// written to Matches and registered.
        /// </summary>
        public override void Think(Symenex.DocumentAnalysis.Core.Common.SoftResponse response, Symenex.DocumentAnalysis.Core.Common.PreferencesPlus preferences)
        {
            // The response must be a MicroEngineResponse<SequentialTokenPlus>; any other
            // SoftResponse type makes this cast throw InvalidCastException.
            foreach (var document in ((MicroEngineResponse<SequentialTokenPlus>)response).Documents)
            {
                // Text-keyed seeds are fetched first; if they are missing, the category seeds are
                // not fetched at all.
                var firstPassSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                // Missing seeds are reported as a warning on the response rather than thrown, so
                // the remaining documents still get processed.
                if (firstPassSeeds == null)
                    ((MicroEngineResponse<SequentialTokenPlus>)response).Messages.Add(new MethodResult()
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Warning,
                        Message = $"Document: {document.Name} - missing seed data"
                    });
                else
                {
                    // The category-keyed seeds are the second input both matchers need; a null
                    // here triggers the same warning text as the first check.
                    var secondPassSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                    if (secondPassSeeds == null)
                        ((MicroEngineResponse<SequentialTokenPlus>)response).Messages.Add(new MethodResult()
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Warning,
                            Message = $"Document: {document.Name} - missing seed data"
                        });
                    else
                    {
                        // Collects the extra inputs that ReferencesMatcher needs beyond the two
                        // seed dictionaries.
                        var documentInputPlus = new MicroEngineReferenceInputs();
                        // Numbering instances are computed before reference matching because
                        // ReferencesMatcher receives them through documentInputPlus.
                        documentInputPlus.NumberingInstances = GetReferenceNumberingInstances(document, firstPassSeeds, secondPassSeeds);
                        // Term definitions are copied into a new list, so the matcher never holds
                        // the document's own list. A document with no definitions yields an empty
                        // list rather than null.
                        documentInputPlus.TermDefinitions = new List<TokenResult>(document.Matches.TermDefinitions ?? new List<TokenResult>());
                        // Matching runs for every document that has both seed dictionaries,
                        // including documents whose Id is not 0. This engine instance, the request
                        // source and the preferences are passed along.
                        var typedReferenceResults = ReferencesMatcher.ProcessTokens(this, document, response.RequestSource, preferences, firstPassSeeds, secondPassSeeds, null, documentInputPlus);
                        // Only the document whose Id is 0 has its results merged into Matches and
                        // registered; for any other document the computed typedReferenceResults
                        // are discarded.
                        if (document.Id == 0)
                        {
                            // Each call adds one result category to the response. Order matters
                            // only where two steps share a list: not-found must come before
                            // broken, and hierarchy comes last behind its exclusion check.
                            ProcessSectionReferenceResults(document, typedReferenceResults, response);
                            ProcessSectionReferenceTypedResults(document, typedReferenceResults, response);
                            ProcessSectionReferencesNotFoundResults(document, typedReferenceResults, response);
                            ProcessAmbiguousSectionReferenceResults(document, typedReferenceResults, response);
                            ProcessDefinitionReferenceResults(document, typedReferenceResults, response);
                            ProcessDefinitionReferenceTypedResults(document, typedReferenceResults, response);
                            ProcessReferenceClauseResults(document, typedReferenceResults, response);
                            // Runs after the not-found step so broken references merge into, and
                            // re-register, the same SectionReferencesNotFound list.
                            ProcessBrokenReferenceResults(document, typedReferenceResults, response);
                            ProcessExternalReferenceResults(document, typedReferenceResults, response);
                            ProcessInconsistentNumberingInconsistentFormatResults(document, typedReferenceResults, response);
                            ProcessInconsistentNumberingNonStartingValueResults(document, typedReferenceResults, response);
                            ProcessInconsistentNumberingOutOfOrderResults(document, typedReferenceResults, response);
                            ProcessInconsistentNumberingRepeatedResults(document, typedReferenceResults, response);
                            ProcessInconsistentNumberingSkippedValueResults(document, typedReferenceResults, response);
                            // Hierarchy results are withheld whenever any response tile has a
                            // title listed in HierarchyResultExclusionsByTileTitle; every other
                            // category is still registered.
                            if (TransportHierarchyResults(response, preferences))
                            {
                                ProcessReferencesHierarchyResults(document, typedReferenceResults, response);
                            }
                        }
                    }
                }
            }
        }
    }
}
