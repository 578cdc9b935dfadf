/*
 * Collects abbreviation instances for one document section and turns them into tile results and
 * quality-check results. AddInstance files each instance under its definition's abbreviation in a
 * map that is created on first use, and an instance whose first token lies in a table cell is also
 * filed under that table's id. Tables registered through AddTable are stored separately.
 * GetDocumentAbbreviationsTileResults and GetQualityCheckTileUsageResults then read those maps, so
 * they report nothing until instances or tables have been added. CreateDocumentSection picks the
 * concrete subclass by section kind, and the subclasses differ only in the result group name their
 * results carry.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentSection
{
    /// <summary>
    /// Every map in this class starts as null and is created on its first write, so each reader
    /// checks for null before using it.
    /// </summary>
    internal abstract class BaseAbbreviationsDocumentSection : BaseDocumentSection<IAbbreviationDefinition>, IAbbreviationsDocumentSection
    {
        public const int SectionHeadingValidLevel = 0; //0 - Level0, is only one heading
        #region MEMBERS
        /// <summary>
        /// Registered tables keyed by table id; the first table added under a given id is kept and
        /// later ones with the same id are rejected by AddTable.
        /// </summary>
        protected IDictionary<string, IDocumentTable> DocumentTablesMap { get; set; }
        /// <summary>
        /// Instances found inside table cells, grouped by the table id of the cell that holds their
        /// first token; each table's collection is created on demand by
        /// GetTableAbbreviationInstances.
        /// </summary>
        protected IDictionary<string, IInstanceCollection<ISubjectInstance>> TableAbbreviationInstancesMap { get; set; }
        #endregion
        #region PROPERTIES
        /// <summary>
        /// One instance collection per abbreviation, compared with AbbreviationEqualityComparer, so
        /// definitions whose abbreviations compare equal share one collection, and its Subject
        /// stays the definition that first created it.
        /// </summary>
        private IDictionary<IAbbreviation, IBaseAbbreviationsInstanceCollection> SubjectInstancesMap { get; set; }
        #endregion

        #region INDEXERS

        /// <summary>
        /// Returns null when nothing has been added to this section yet, when the index is null, or
        /// when the abbreviation has no collection here.
        /// </summary>
        public IBaseAbbreviationsInstanceCollection this[IAbbreviation index] { get { IBaseAbbreviationsInstanceCollection results = null; if (SubjectInstancesMap != null && index != null) SubjectInstancesMap.TryGetValue(index, out results); return results; } }
        #endregion
        #region MODIFING
        /// <summary>
        /// Returns true once the instance is stored in its abbreviation's collection, which is
        /// created if missing; recording the instance against a table does not change the return
        /// value.
        /// </summary>
        public override bool AddInstance<TInstance>(IAbbreviationDefinition subjectDefinition, TInstance instance)
        {
            bool added = false;
            if (subjectDefinition != null && instance != null)
            {
                IBaseAbbreviationsInstanceCollection instanceCollection = GetInstanceCollectionSet(subjectDefinition);
                if (instanceCollection != null) { instanceCollection.AddInstance(instance); added = true; }
                // A table instance is stored twice: once in the abbreviation collection above and
                // once in its table's collection, which feeds the table quality check.
                if (instance.IsInTable) { AddTableAbbreviation(instance); }
            }

            return added;
        }

        public bool AddTable(IDocumentTable table)
        {
            bool added = false;
            if (table != null)
            {
                DocumentTablesMap = DocumentTablesMap ?? new Dictionary<string, IDocumentTable>();
                if (!DocumentTablesMap.ContainsKey(table.Id))
                { DocumentTablesMap.Add(table.Id, table); added = true; }
            }

            return added;
        }

        public bool AddTableAbbreviation(ISubjectInstance instance)
        {
            bool added = false;
            //find out if we have a table region, then add
            TableCell tableCell = Common.Shared.Table.GetTableCell(instance.FirstToken);
            if (tableCell != null)
            {
                // The per-table collection is keyed by the cell's table id whether or not that
                // table was registered through AddTable.
                IInstanceCollection<ISubjectInstance> tableAbbreviations = GetTableAbbreviationInstances(tableCell.TableId);
                if (tableAbbreviations != null)
                {
                    tableAbbreviations.Add(instance);
                    added = true;
                }
            }

            return added;
        }
        #endregion
        #region METHODS
        private IBaseAbbreviationsInstanceCollection GetInstanceCollectionSet(IAbbreviationDefinition subjectDefinition)
        {
            IBaseAbbreviationsInstanceCollection instanceCollection;
            (SubjectInstancesMap ?? (SubjectInstancesMap = new Dictionary<IAbbreviation, IBaseAbbreviationsInstanceCollection>(new AbbreviationEqualityComparer()))).TryGetValue(subjectDefinition.Abbreviation, out instanceCollection);
            if (instanceCollection == null)
            {
                instanceCollection = new BaseAbbreviationsInstanceCollection(subjectDefinition);
                SubjectInstancesMap[subjectDefinition.Abbreviation] = instanceCollection;
            }

            return instanceCollection;
        }

        private IInstanceCollection<ISubjectInstance> GetTableAbbreviationInstances(String tableId)
        {
            IInstanceCollection<ISubjectInstance> results;
            (TableAbbreviationInstancesMap ?? (TableAbbreviationInstancesMap = new Dictionary<string, IInstanceCollection<ISubjectInstance>>())).TryGetValue(tableId, out results);
            // A missing table entry gets a new empty collection stored under the id, so later
            // instances from the same table land in the same collection.
            if (results == null)
            {
                results = new BaseInstanceCollection<ISubjectInstance>(0); //table has no section therefore use 0
                TableAbbreviationInstancesMap[tableId] = results;
            }

            return results;
        }

        public void GetDocumentAbbreviationsTileResults(ICollection<ITokenResult> results)
        {
            if (results != null && SubjectInstancesMap != null)
            {
                foreach (IBaseAbbreviationsInstanceCollection subjectInstances in SubjectInstancesMap.Values)
                {
                    // Collections with neither abbreviation instances nor inline-defined instances
                    // produce no tile result.
                    if (subjectInstances != null && subjectInstances.Subject != null && (subjectInstances.AbbreviationInstanceCount + subjectInstances.InlineDefinedInstanceCount) > 0)
                    {
                        AddInstancesResult(subjectInstances, results);
                    }
                }
            }
        }

        public void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results, IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> abbreviationInstancesMap, IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection> abbreviationDescriptionInstancesMaps, IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> abbreviationDefinitionUsageInstancesMaps)
        {
            if (results != null)
            {
                if (SubjectInstancesMap != null)
                {
                    // One checker is built per call and reused for every abbreviation collection
                    // in this section; it reads the document-wide definition-usage and
                    // abbreviation maps, and the description map is not passed to it.
                    ISubjectInstanceQualityChecker qualityChecker = new SubjectInstanceUsageQualityChecker(abbreviationDefinitionUsageInstancesMaps, abbreviationInstancesMap);
                    foreach (IBaseAbbreviationsInstanceCollection subjectInstances in SubjectInstancesMap.Values)
                    {
                        if (subjectInstances != null)
                        {
                            qualityChecker.Validate(subjectInstances, results);
                        }
                    }
                }

                if (DocumentTablesMap != null)
                {
                    // The table check runs only when at least one table was registered;
                    // TableAbbreviationInstancesMap is passed as it stands, which is null when no
                    // table instance was added.
                    DocumentTableDefinitionsQualityChecker tableQualityChecker = new DocumentTableDefinitionsQualityChecker(DocumentTablesMap as IReadOnlyDictionary<string, IDocumentTable>, TableAbbreviationInstancesMap as IReadOnlyDictionary<string, IInstanceCollection<ISubjectInstance>>, null);
                    tableQualityChecker.Validate(results);
                }
            }
        }

        private void AddInstancesResult(IBaseAbbreviationsInstanceCollection subjectInstances, ICollection<ITokenResult> results)
        {
            if (results != null && subjectInstances != null)
            {
                IAbbreviationDefinition definition = subjectInstances.Subject;
                // Every result from this section carries the group id chosen by the subclass's
                // ResultGroupNameKind.
                string groupId = MicroEngineGroupNames.GroupsByGroup[ResultGroupNameKind].GroupNameId;
                // Stops two instances of one collection that start at the same lowest token id
                // from producing two results; only the first of them is reported.
                HashSet<int> addedResults = new HashSet<int>();
                // Per-instance results are produced for master-list definitions that have no first
                // definition usage or exactly one instance, for inline definitions with exactly
                // one instance, and for every table-footnote or colliding definition. For example,
                // an inline definition with three instances fails this test and yields one grouped
                // result in the else branch.
                if ((definition is MasterListAbbreviationDefinition && ((subjectInstances.FirstDefinitionUsage == null) || subjectInstances.Instances.Count == 1))
                 || ((definition is InlineAbbreviationDefinition && (subjectInstances.Instances != null && subjectInstances.Instances.Count == 1)) || (definition is TableFootnoteAbbreviationDefinition || definition is CollidingAbbreviationDefinition)))
                {
                    foreach (ISubjectInstance instance in subjectInstances.Instances)
                    {
                        if (!addedResults.Contains(instance.LowestTokenId))
                        {
                            // Each result covers only this instance's tokens, with no replacement
                            // tokens and the grouped flag false; the display falls back to the
                            // definition's tokens when no display format is set.
                            ITokenResult tokenResult = AbbreviationHelpers.CreateTokenResult(instance.Tokens, null, groupId, definition, definition.ResultDisplayFormat ?? definition.Tokens, false);
                            if (tokenResult != null)
                            {
                                //*******below sets the correct token type of the instance*******//
                                tokenResult.Type = (int)instance.GetInstanceAbbreviationType();

                                //*******below sets the correct token type of the instances' markups*******//

                                AbbreviationHelpers.ApplyMarkupsForDescriptionInstance(instance as IAbbreviationDescriptionInstance, tokenResult, definition);
                                // Both markup calls run for every instance; each `as` cast yields
                                // null when the instance is not of that kind.
                                AbbreviationHelpers.ApplyMarkupsForDefinitionInstance(instance as IDefinitionUsageInstance, tokenResult, definition);
                                results.Add(tokenResult);
                                addedResults.Add(instance.LowestTokenId);
                            }
                        }
                    }
                }
                else
                {
                    IEnumerable<IToken> replacementTokens;
                    // The replacement text is the definition's own tokens, except for master-list
                    // definitions, which use the tokens of their first definition usage.
                    if (!(definition is MasterListAbbreviationDefinition)) { replacementTokens = definition.Tokens; }
                    else if (subjectInstances.FirstDefinitionUsage != null) { replacementTokens = subjectInstances.FirstDefinitionUsage.Tokens; }
                    else { replacementTokens = null; }



                    // Sorting first means the grouped result receives the instances in sorted
                    // order; the collection is reordered in place.
                    subjectInstances.Sort();
                    ITokenResult tokenResult = AbbreviationHelpers.CreateTokenResult(replacementTokens, subjectInstances.Instances, groupId, definition, definition.ResultDisplayFormat ?? definition.Tokens, true);
                    if (tokenResult != null) { results.Add(tokenResult); }
                }
            }
        }


        #endregion

        #region NESTED TYPES && CONSTANTS

        /// <summary>
        /// Returns a new, empty section on every call, so a caller has to keep the returned section
        /// to reuse it; the composite stores one per kind.
        /// </summary>
        internal static IAbbreviationsDocumentSection CreateDocumentSection(DocumentSectionKind sectionKind)
        {
            switch (sectionKind)
            {
                case DocumentSectionKind.Body:
                    return new AbbreviationDocumentSectionBody();
                case DocumentSectionKind.ExecutiveSummary:
                    return new AbbreviationDocumentSectionExecutiveSummary();
                case DocumentSectionKind.Synopsis:
                    return new AbbreviationDocumentSectionSynopsis();
                case DocumentSectionKind.References:
                    return new AbbreviationDocumentSectionReferences();
                case DocumentSectionKind.Appendix:
                    return new AbbreviationDocumentSectionAppendix();
                case DocumentSectionKind.AppendixList:
                    return new AbbreviationDocumentSectionAppendixList();
                default:
                    return new AbbreviationDocumentSectionBody(); //do this just in case we skip a document section kind we default to body
            }
        }
        #endregion
    }

    #region DOCUMENT SECTION DEFATULTS



    /// <summary>
    /// Each subclass only chooses the result group name used for its results.
    /// </summary>
    internal class AbbreviationDocumentSectionBody : BaseAbbreviationsDocumentSection
    {
        protected override EGroupName ResultGroupNameKind { get; } = EGroupName.AbbreviationDocumentSectionBody;
    }


    internal class AbbreviationDocumentSectionExecutiveSummary : BaseAbbreviationsDocumentSection
    {
        protected override EGroupName ResultGroupNameKind { get; } = EGroupName.AbbreviationDocumentSectionExecutiveSummary;
    }


    internal class AbbreviationDocumentSectionSynopsis : BaseAbbreviationsDocumentSection
    {
        protected override EGroupName ResultGroupNameKind { get; } = EGroupName.AbbreviationDocumentSectionSynopsis;
    }


    internal class AbbreviationDocumentSectionReferences : BaseAbbreviationsDocumentSection
    {
        protected override EGroupName ResultGroupNameKind { get; } = EGroupName.AbbreviationDocumentSectionReferences;
    }


    /// <summary>
    /// Appendix sections report under the body group name, so their results share the Body group.
    /// </summary>
    internal class AbbreviationDocumentSectionAppendix : BaseAbbreviationsDocumentSection
    {
        protected override EGroupName ResultGroupNameKind { get; } = EGroupName.AbbreviationDocumentSectionBody;
    }


    /// <summary>
    /// Appendix-list sections report under the references group name.
    /// </summary>
    internal class AbbreviationDocumentSectionAppendixList : BaseAbbreviationsDocumentSection
    {
        protected override EGroupName ResultGroupNameKind { get; } = EGroupName.AbbreviationDocumentSectionReferences;

    }

    #endregion

}
