/*
 * Keeps one abbreviation section per document section kind and passes calls on to each of them,
 * creating a section the first time a table is routed to it. Tables arrive through
 * HandleFoundTable and are routed by the section kind of their first token. A table is dropped
 * when it lies in the synopsis, fails the heading criteria or has an ignored token category. Tile
 * results are gathered from every section, while quality-check results come from four section
 * kinds only. Counting and first-usage lookups go through each section's indexer, and
 * AbbreviationInstancesMap must be assigned before GetAbbreviationInstanceCount can return a real
 * count.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentSection
{
    /// <summary>
    /// A Composite collection of DocumentSections that are associated with a MicroEngineDocument and their associated
    /// Abbreviations. Composite provide easy aggregation of results for all sections
    /// </summary>
    internal class AbbreviationsDocumentSectionComposite : DocumentSectionComposite<IAbbreviationDefinition, IAbbreviationsDocumentSection>, IAbbreviationsDocumentSectionComposite
    {
        #region CONSTANTS
        /// <summary>
        /// Tables found by event are skipped when their first token has this category.
        /// </summary>
        private static readonly HashSet<string> TableIgnoredWithTokenCategories = new HashSet<string> { "HeaderFooter" };
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// The aggregator is given the document and the DocumentSections map set up by the base
        /// constructor.
        /// </summary>
        internal AbbreviationsDocumentSectionComposite(MicroEngineDocument<SequentialTokenPlus> document, IEnumerable<IAbbreviationDefinition> definitions) : base(document, definitions) { SubjectInstanceAggregator = new DocumentSectionAbbreviationInstanceAggregator(document, DocumentSections); }

        #endregion

        #region MEMBERS   
        /// <summary>
        /// Within this class it is only read, by GetAbbreviationInstanceCount; nothing here assigns
        /// it.
        /// </summary>
        public IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> AbbreviationInstancesMap { get; set; }
        public IReadOnlyDictionary<string, IDocumentTable> DocumentTablesByTableId { get; set; } //saves doing multiple looks up on each instance found to make sure it isnt a table abbreviation
        #endregion

        #region METHODS

        public bool AddTable(IDocumentTable table, HashSet<string> tablesIgnoredWithTokenCategories = null)
        {
            bool added = false;
            // The section is decided by the table's first token, so a table is filed under the
            // section where it starts.
            if (table != null && !table.FirstToken.HasCategory(tablesIgnoredWithTokenCategories))
            {
                DocumentSectionKind tableDocSectionType = BaseDocumentSection<IAbbreviationDefinition>.GetTokenDocumentSectionKind(Document, table.FirstToken);

                //don't add tables if in synopsis
                if (tableDocSectionType != DocumentSectionKind.Synopsis && DocumentTable.DocumentTable.MeetsTableHeadingCriteria(table.HeadingTokens))
                {
                    //check section again 
                    IAbbreviationsDocumentSection documentSection = GetDocumentSection(tableDocSectionType);
                    // GetDocumentSection creates the section if it does not exist yet; the result
                    // is false when that section already holds a table with the same id.
                    if (documentSection != null) { added = documentSection.AddTable(table); }
                }
            }

            return added;
        }

        public void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results, IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> abbreviationInstancesMap, IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection> abbreviationDescriptionInstancesMap, IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> abbreviationDefinitionUsageInstancesMap)
        {
            foreach (KeyValuePair<DocumentSectionKind, IAbbreviationsDocumentSection> keyValuePair in DocumentSections)
            {
                DocumentSectionKind docSectionKind = keyValuePair.Key;
                IAbbreviationsDocumentSection docSection = keyValuePair.Value;
                if (docSection != null)
                {
                    // References and AppendixList sections are left out, so tables and instances
                    // filed there never reach the quality checks.
                    if (docSectionKind == DocumentSectionKind.Body || docSectionKind == DocumentSectionKind.ExecutiveSummary || docSectionKind == DocumentSectionKind.Synopsis || docSectionKind == DocumentSectionKind.Appendix)
                    {
                        docSection.GetQualityCheckTileUsageResults(results, abbreviationInstancesMap, abbreviationDescriptionInstancesMap, abbreviationDefinitionUsageInstancesMap);
                    }
                }
            }
        }
        public void GetDocumentAbbreviationsTileResults(ICollection<ITokenResult> results)
        {
            if (results != null && DocumentSections != null)
            {
                foreach (KeyValuePair<DocumentSectionKind, IAbbreviationsDocumentSection> keyValuePair in DocumentSections)
                {
                    IAbbreviationsDocumentSection docSection = keyValuePair.Value;
                    // Every section appends to the same results collection, in the order the
                    // sections dictionary enumerates them.
                    if (docSection != null) { docSection.GetDocumentAbbreviationsTileResults(results); }
                }
            }
        }

        /// <summary>
        /// Sums counts over all sections; with a predicate only the instances it accepts are
        /// counted. For example, 2 of 5 accepted in Body plus 1 of 3 in Appendix gives 3.
        /// </summary>
        public int GetInstanceCount(IAbbreviation abbreviation, Predicate<ISubject> meetsCriteria = null)
        {
            int instanceCount = 0;
            foreach (IAbbreviationsDocumentSection documentSection in DocumentSections.Values)
            {
                if (documentSection != null)
                {
                    IBaseAbbreviationsInstanceCollection instanceCollection = documentSection[abbreviation];
                    if (instanceCollection != null && instanceCollection.Instances != null)
                    {
                        if (meetsCriteria != null) { instanceCount += instanceCollection.Instances.Count(instance => meetsCriteria(instance)); }
                        else { instanceCount += instanceCollection.Instances.Count; }
                    }
                }
            }

            return instanceCount;
        }


        /// <summary>
        /// Returns -1 when the map is unset, the abbreviation is null or it has no entry, so
        /// callers can tell a missing abbreviation from a real count of zero.
        /// </summary>
        public int GetAbbreviationInstanceCount(IAbbreviation abbreviation)
        {
            if (abbreviation != null && AbbreviationInstancesMap != null)
            {
                IAbbreviationInstanceCollection instances;
                AbbreviationInstancesMap.TryGetValue(abbreviation, out instances);
                if (instances != null) { return instances.Count; }
            }
            return -1;
        }

        /// <summary>
        /// Each section offers one candidate: its first definition usage when that is requested and
        /// present, otherwise its earliest non-null instance after sorting. The candidate with the
        /// lowest LowestTokenId across all sections wins, and the result is null when no section
        /// holds the abbreviation.
        /// </summary>
        public ISubjectInstance GetFirstUsageInstance(IAbbreviation abbreviation, bool firstDefinitionUsageInstance = true)
        {
            ISubjectInstance result = null;
            if (DocumentSections != null && DocumentSections.Values != null)
            {
                foreach (IAbbreviationsDocumentSection documentSection in DocumentSections.Values)
                {
                    if (documentSection != null)
                    {
                        IBaseAbbreviationsInstanceCollection baseInstancesCollection = documentSection[abbreviation];
                        if (baseInstancesCollection != null && baseInstancesCollection.Instances != null && baseInstancesCollection.Instances.Count > 0)
                        {
                            ISubjectInstance tempResult = null;
                            if (firstDefinitionUsageInstance && baseInstancesCollection.FirstDefinitionUsage != null) { tempResult = baseInstancesCollection.FirstDefinitionUsage; }
                            else
                            {
                                // Sort reorders this section's collection in place before the
                                // first element is taken.
                                baseInstancesCollection.Sort();
                                tempResult = baseInstancesCollection.Instances.FirstOrDefault(subjInstance => subjInstance != null);
                            }

                            if (tempResult != null)
                            {
                                // On equal ids the candidate from the section enumerated first is
                                // kept, because only a strictly lower id replaces the current
                                // result.
                                if (result == null || tempResult.LowestTokenId < result.LowestTokenId) { result = tempResult; }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates and stores a section for a kind the first time it is asked for; returns null
        /// only when the section map itself is null.
        /// </summary>
        protected override IAbbreviationsDocumentSection GetDocumentSection(DocumentSectionKind sectionKind)
        {
            if (DocumentSections != null)
            {
                IAbbreviationsDocumentSection documentSection;
                DocumentSections.TryGetValue(sectionKind, out documentSection);
                if (documentSection == null)
                {
                    documentSection = BaseAbbreviationsDocumentSection.CreateDocumentSection(sectionKind);
                    DocumentSections[sectionKind] = documentSection;
                }

                return documentSection;
            }

            return null;
        }

        public void HandleFoundTable(object sender, DocumentTableFoundEventArgs e)
        {
            // Events with a null sender or null arguments are ignored, and the fixed header/footer
            // category set is applied to every table found this way.
            if (sender != null && e != null) { AddTable(e.DocumentTable, TableIgnoredWithTokenCategories); }
        }
        #endregion
    }
}
