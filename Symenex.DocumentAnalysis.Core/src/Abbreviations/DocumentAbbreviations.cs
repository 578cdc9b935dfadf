/*
 * Builds a table of abbreviation definitions from one document's token maps, then finds where each
 * abbreviation and description is used and turns that into highlight results. The constructor
 * wires the token maps into the finders and creates empty maps. FindDefinitions fills the two
 * definition maps from list-of-abbreviations, inline, table and master-list sources, and hands the
 * matchers the unknown-abbreviation set. FindAllInstances then runs the finders over those
 * definitions, storing instance collections in shared maps and feeding DocumentSections, which
 * also holds a live view of the definitions. CheckDefinitionsQuality reads those instance maps, so
 * it only finds something after the other two calls have run.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentSection;
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using static Symenex.DocumentAnalysis.Core.Subjects.Comparers;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.DocumentAnalysis.Core.Abbreviations.LOA;
using Symenex.DocumentAnalysis.Core.Abbreviations.MasterList;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;

#endregion

namespace Symenex.DocumentAnalysis.Core.Abbreviations;

/// <summary>
/// Holds every map for one document's abbreviation pass; the definition maps, instance maps and
/// DocumentSections are created once in the constructor and only mutated afterwards.
/// </summary>
internal class DocumentAbbreviations
{
    /// <summary>
    /// Convenience form that passes null for every optional collaborator, so the main constructor
    /// supplies all the defaults.
    /// </summary>
    internal DocumentAbbreviations(MicroEngineDocument<SequentialTokenPlus> document,
        Dictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
        Dictionary<string, List<ISequentialTokenPlus>> documentTokensByCategory) : this(document, documentTokensByText,
        documentTokensByCategory, null, null, null, null, null)
    {
    }

    internal DocumentAbbreviations(MicroEngineDocument<SequentialTokenPlus> document,
        Dictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
        Dictionary<string, List<ISequentialTokenPlus>> documentTokensByCategory,
        IEqualityComparer<IAbbreviation> abbreviationEqualityComparer = null,
        IEqualityComparer<IAbbreviationDescription> abbreviationDescriptionEqualityComparer = null,
        IAbbreviationInstanceFinder abbreviationInstanceFinder = null,
        IDescriptionInstanceFinder descriptionInstanceFinder = null,
        IDefinitionUsageInstanceFinder definitionUsageInstanceFinder = null)
    {
        // The three required inputs are checked before anything is built, because every finder and
        // the table finder are constructed from these maps.
        if (document == null) throw new ArgumentNullException(nameof(document));
        if (documentTokensByText == null) throw new ArgumentNullException(nameof(documentTokensByText));
        if (documentTokensByCategory == null) throw new ArgumentNullException(nameof(documentTokensByCategory));
        TextTokensMap = documentTokensByText;
        CategoryTokensMap = documentTokensByCategory;
        // Each injected finder falls back to a default built over the text token map; the unknown
        // and master-list colliding finders below cannot be injected and are always created here.
        DefinitionUsageInstanceFinder = definitionUsageInstanceFinder ??
                                        new DefinitionUsageInstanceFinder(documentTokensByText);
        DescriptionInstanceFinder = descriptionInstanceFinder ?? new DescriptionInstanceFinder(documentTokensByText);
        AbbreviationInstanceFinder = abbreviationInstanceFinder ?? new AbbreviationInstanceFinder(documentTokensByText);
        UnknownAbbreviationInstanceFinder = new UnknownAbbreviationInstanceFinder(documentTokensByText);
        MasterListCollidingAbbreviationInstanceFinder = new MasterListCollidingAbbreviationInstanceFinder(documentTokensByText);
        MasterListCollidingDescriptionInstanceFinder = new MasterListCollidingDescriptionInstanceFinder(documentTokensByText);
        // The resolved abbreviation comparer is shared by every map keyed by IAbbreviation, so all
        // of them treat the same keys as equal.
        abbreviationEqualityComparer = abbreviationEqualityComparer ?? new AbbreviationEqualityComparer();
        AbbreviationDefinitionMap = new Dictionary<IAbbreviation, IAbbreviationDefinition>(abbreviationEqualityComparer);
        // The description comparer may still be null here, in which case these description-keyed
        // dictionaries use the default equality comparer for the key type.
        DescriptionDefinitionMap = new Dictionary<IAbbreviationDescription, IAbbreviationDefinition>(abbreviationDescriptionEqualityComparer);
        UnknownAbbreviations = new HashSet<IAbbreviation>();

        Document = document;
        DocumentTableFinder = new DocumentTableFinder(CategoryTokensMap);
        // Dictionary.Values is a live view, so definitions added later by FindDefinitions are
        // visible to the section composite without being passed again.
        DocumentSections = new AbbreviationsDocumentSectionComposite(document, AbbreviationDefinitionMap.Values);
        AbbreviationInstancesMap =
            new Dictionary<IAbbreviation, IAbbreviationInstanceCollection>(abbreviationEqualityComparer);
        AbbreviationDescriptionInstancesMap =
            new Dictionary<IAbbreviation, IDescriptionInstanceCollection>(abbreviationEqualityComparer);
        DescriptionInstancesMap = new Dictionary<IAbbreviationDescription, IDescriptionInstanceCollection>(
            abbreviationDescriptionEqualityComparer);
        DescriptionDefinitionUsagesMap =
            new Dictionary<IAbbreviationDescription, IDefinitionUsageInstanceCollection>(
                abbreviationDescriptionEqualityComparer);
        AbbreviationDefinitionUsagesMap =
            new Dictionary<IAbbreviation, IDefinitionUsageInstanceCollection>(abbreviationEqualityComparer);
    }

    /// <summary>
    /// The analysed document; IsInvalidDocumentSectionToken reads it to decide which section a
    /// token belongs to.
    /// </summary>
    public MicroEngineDocument<SequentialTokenPlus> Document { get; set; }
    public IAbbreviationsDocumentSectionComposite DocumentSections { get; }
    protected IReadOnlyDictionary<string, List<ISequentialTokenPlus>> TextTokensMap { get; }

    protected IReadOnlyDictionary<string, List<ISequentialTokenPlus>> CategoryTokensMap { get; }
    /// <summary>
    /// Filled by FindDefinitions through the aggregators; every later search and quality check
    /// iterates this map.
    /// </summary>
    protected IDictionary<IAbbreviation, IAbbreviationDefinition> AbbreviationDefinitionMap { get; }

    protected IDictionary<IAbbreviationDescription, IAbbreviationDefinition> DescriptionDefinitionMap { get; }

    /// <summary>
    /// Holds instance collections for defined abbreviations and, after
    /// FindUnknownAbbreviationInstances, for unknown ones as well.
    /// </summary>
    protected IDictionary<IAbbreviation, IAbbreviationInstanceCollection> AbbreviationInstancesMap { get; }

    /// <summary>
    /// Keyed by the abbreviation of the definition rather than by description, so quality checks
    /// can look up description uses by abbreviation.
    /// </summary>
    protected IDictionary<IAbbreviation, IDescriptionInstanceCollection> AbbreviationDescriptionInstancesMap { get; }

    protected IDictionary<IAbbreviationDescription, IDescriptionInstanceCollection> DescriptionInstancesMap { get; }

    protected IDictionary<IAbbreviationDescription, IDefinitionUsageInstanceCollection>
        DescriptionDefinitionUsagesMap { get; }

    protected IDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> AbbreviationDefinitionUsagesMap { get; }
    protected ICollection<IAbbreviation> UnknownAbbreviations { get; }
    protected IDictionary<IAbbreviation, IAbbreviationInstanceCollection> UnknownAbbreviationsInstancesMap { get; }
    protected IDictionary<IAbbreviation, ICollection<IAbbreviationDefinition>> MasterListAbbreviationCollisions { get; }
    private MasterListCollidingAbbreviationInstanceFinder MasterListCollidingAbbreviationInstanceFinder { get; }
    private MasterListCollidingDescriptionInstanceFinder MasterListCollidingDescriptionInstanceFinder { get; }
    private IAbbreviationInstanceFinder AbbreviationInstanceFinder { get; }
    private IAbbreviationInstanceFinder UnknownAbbreviationInstanceFinder { get; }
    private IDescriptionInstanceFinder DescriptionInstanceFinder { get; }
    private IDefinitionUsageInstanceFinder DefinitionUsageInstanceFinder { get; }
    private DocumentTableFinder DocumentTableFinder { get; }

    /// <summary>
    /// Runs the definition sources in a fixed order, with the LOA matcher first, then inline, then
    /// tables, then master lists, and lastly the unknown-abbreviation matcher, which is given the
    /// keys defined so far.
    /// </summary>
    public List<TokenResult> FindDefinitions(PreferencesPlus preferences)
    {
        // The aggregator writes straight into both definition maps, so the returned list is only
        // the highlight results, not the definitions themselves.
        var loaLoaMatcher = new LoaMatcher(new LoaDefinitionsLoaderImpl(new LoaAbbreviationDefinitionAggregator(AbbreviationDefinitionMap, DescriptionDefinitionMap)));
        List<TokenResult> loaDefinitions = loaLoaMatcher.ProcessTokens(CategoryTokensMap);

        // The threshold is passed by ref to the inline matcher and then to the unknown matcher, so
        // any value the first leaves behind carries into the second.
        var threshold = 0;
        // Tokens in References or AppendixList sections are rejected through
        // IsInvalidDocumentSectionToken; the `as` casts return the same Dictionary objects the
        // constructor stored.
        List<TokenResult> inlineTokenResults = new InlineDefinitionMatcher(new InlineAbbreviationDefinitionAggregator(AbbreviationDefinitionMap, DescriptionDefinitionMap), IsInvalidDocumentSectionToken, Document)
        .
            ProcessTokens(TextTokensMap as Dictionary<string, List<ISequentialTokenPlus>>,
                CategoryTokensMap as Dictionary<string, List<ISequentialTokenPlus>>, ref threshold,
                new HashSet<string> { "Abbreviation", "InTable" });

        // Table definitions are added to the same maps after the inline ones, and run before the
        // master lists are loaded.
        FindTableAbbreviationDefinitions();

        List<TokenResult> results = new List<TokenResult>();
        // Master lists are looked up under the name "MicroEngineAbbreviations" with the caller's
        // preferences; a null or empty list set skips the loop.
        var masterListDataStore = new MasterListDataStoreAgent(preferences, nameof(MicroEngineAbbreviations));
        var masterListAbbreviationDefinitionsLoader = new MasterListDefinitionsLoader(new MasterListAbbreviationDefinitionAggregator(AbbreviationDefinitionMap, DescriptionDefinitionMap));
        var masterLists = masterListDataStore.MasterLists;
        if (masterLists != null && masterLists.Count > 0)
            foreach (var masterList in masterLists)
            {
                // A list with a positive minimum count writes the shared static threshold used by
                // the MinimumInstancesExist check; with several such lists, the last one in the
                // loop wins.
                if (masterList.MinimumAbbrOccurCount > 0)
                {
                    QualityCheck.MinimumInstancesExist.MinimumInstanceCountRequired = masterList.MinimumAbbrOccurCount;
                }

                // Each list's entries go through the master-list aggregator into the definition
                // maps, and any results are appended to the local results list.
                masterListAbbreviationDefinitionsLoader.LoadDefinitions(masterList.Abbreviations, results);
            }

        // Its returned results are not kept; the matcher's aggregator receives the
        // UnknownAbbreviations set, which FindAllInstances searches later, and it is given the
        // already-defined abbreviations.
        new UnknownAbbreviationMatcher(new UnknownAbbreviationAggregator(UnknownAbbreviations),
                AbbreviationDefinitionMap.Keys,
                IsInvalidDocumentSectionToken, Document)
        .
            ProcessTokens(TextTokensMap as Dictionary<string, List<ISequentialTokenPlus>>,
                CategoryTokensMap as Dictionary<string, List<ISequentialTokenPlus>>, ref threshold,
                new HashSet<string> { "Abbreviation", "InTable" });

        // Pre-sizes the combined list; for example 3 LOA results, 2 master-list results and 5
        // inline results give a capacity of 10.
        var count = (loaDefinitions?.Count ?? 0)
                    + results.Count
                    + (inlineTokenResults?.Count ?? 0);

        var all = new List<TokenResult>(count);

        // Results are returned as LOA first, then master list, then inline, which is the order
        // callers receive them in.
        if (loaDefinitions != null) all.AddRange(loaDefinitions);
        if (results != null) all.AddRange(results);
        if (inlineTokenResults != null) all.AddRange(inlineTokenResults);

        return all;
    }

    /// <summary>
    /// Connects the table finder to two consumers and then scans the category map once for tables.
    /// </summary>
    private void FindTableAbbreviationDefinitions()
    {
        var tableAbbreviationDefinitionsLoader =
            new DocumentTableDefinitionsLoader(
                new TableAbbreviationDefinitionAggregator(AbbreviationDefinitionMap, DescriptionDefinitionMap));
        var documentTableFinder = DocumentTableFinder;
        // Handlers must be attached before FindAllTables, because each table is passed to them as
        // it is found; a table found with no handler attached would be lost.
        documentTableFinder.TableFoundHandler +=
            tableAbbreviationDefinitionsLoader.HandleFoundTable;

        // DocumentSections only learns table boundaries if it implements the handler interface;
        // otherwise only the definition loader sees the tables.
        if (DocumentSections is IDocumentTableFoundHandler documentSectionsDocumentTableFoundHandler)
            documentTableFinder.TableFoundHandler +=
                documentSectionsDocumentTableFoundHandler.HandleFoundTable;

        documentTableFinder.FindAllTables();
    }

    /// <summary>
    /// The order matters: usages, descriptions and abbreviations fill the maps the tile results
    /// read, and unknown abbreviations are searched only after the definition tiles are built but
    /// before the quality-check usage results.
    /// </summary>
    public virtual List<ITokenResult> FindAllInstances(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText)
    {
        // Fills the class's own usage maps in place; the returned dictionary is the same object
        // and is not needed here.
        FindDefinitionUsageInstances(AbbreviationDefinitionUsagesMap, DescriptionDefinitionUsagesMap);
        // DocumentSections serves as the aggregator, so each instance found is also recorded per
        // section, which GetInstanceCount relies on later.
        FindDescriptionInstances(DescriptionInstanceFinder, DocumentSections,
            DescriptionDefinitionMap as IReadOnlyDictionary<IAbbreviationDescription, IAbbreviationDefinition>,
            MasterListCollidingDescriptionInstanceFinder);
        FindAbbreviationInstances(AbbreviationInstanceFinder, DocumentSections,
            AbbreviationDefinitionMap as IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition>,
            MasterListCollidingAbbreviationInstanceFinder);
        List<ITokenResult> results = new List<ITokenResult>();
        // Definition-only results for master-list, colliding and LOA definitions are added before
        // the section tile results.
        GetAbbreviationDefinitionsNoUsagesResults(results);
        DocumentSections.GetDocumentAbbreviationsTileResults(results);
        // Writes into AbbreviationInstancesMap, so the quality-check results below also see
        // unknown-abbreviation instances.
        FindUnknownAbbreviationInstances(UnknownAbbreviationInstanceFinder, DocumentSections,
            UnknownAbbreviations as IReadOnlyCollection<IAbbreviation>);
        DocumentSections.GetQualityCheckTileUsageResults(results,
            AbbreviationInstancesMap as IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>,
            AbbreviationDescriptionInstancesMap as IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>,
            AbbreviationDefinitionUsagesMap as IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>);
        return results;
    }

    /// <summary>
    /// Determines what to highlight for the abbreviation definition.
    /// </summary>
    /// <param name="results">The highlight collection.</param>
    public void CheckDefinitionsQuality(ICollection<ITokenResult> results)
    {
        // Only abbreviations whose definition came from the list of abbreviations are checked by
        // ShouldNotBeInTableQC.
        ICollection<IAbbreviation> validationAbbreviations = new HashSet<IAbbreviation>();
        foreach (var pair in AbbreviationDefinitionMap)
        {
            if (pair.Value is LoaAbbreviationDefinition)
            {
                validationAbbreviations.Add(pair.Key);
            }
        }

        // The validator receives read-only views of the instance, description, usage and
        // definition maps that FindAllInstances filled.
        var shouldNotBe = new ShouldNotBeInTableQC(validationAbbreviations,
            AbbreviationInstancesMap as IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>,
            AbbreviationDescriptionInstancesMap as IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>,
            AbbreviationDefinitionUsagesMap as IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>,
            AbbreviationDefinitionMap as IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition>);

        // A null validation result means nothing is reported for that abbreviation; a null results
        // collection also suppresses reporting.
        foreach (var abbreviation in validationAbbreviations)
        {
            var shouldNotBeResult = shouldNotBe.Validate(abbreviation);
            if (shouldNotBeResult != null && results != null)
            {
                var definition = AbbreviationDefinitionMap[abbreviation];

                // For a non-master-list definition that has tokens, the first text source is
                // pointed at the definition's own tokens, so the highlight lands on the definition
                // text.
                if (shouldNotBeResult.TextSources != null && shouldNotBeResult.TextSources.Count > 0 &&
                    AbbreviationDefinitionMap.ContainsKey(abbreviation) && definition != null &&
                    definition is not MasterListAbbreviationDefinition && definition.Tokens != null &&
                    definition.Tokens.Any())
                {
                    shouldNotBeResult.TextSources[0].Tokens = definition.Tokens.ToList();
                    shouldNotBeResult.SetDisplayText(definition.ResultDisplayFormat);
                }

                // Instances are attached only when the abbreviation appears more than once outside
                // tables; with exactly one outside use the result is added without them.
                if (DocumentSections.GetInstanceCount(abbreviation,
                            SubjectHelpers
                                .IsOutsideOfTable) >
                        1)
                {
                    IAbbreviationInstanceCollection abbrInstances = null;
                    AbbreviationInstancesMap.TryGetValue(abbreviation, out abbrInstances);
                    // Abbreviation instances keep their collection order (null comparer), while
                    // description and usage instances are sorted by ascending position; all three
                    // are filtered to outside-table instances.
                    shouldNotBeResult.AddInstances(abbrInstances, definition, true, null, SubjectHelpers.IsOutsideOfTable);

                    IDescriptionInstanceCollection descInstances = null;
                    AbbreviationDescriptionInstancesMap.TryGetValue(abbreviation, out descInstances);
                    shouldNotBeResult.AddInstances(descInstances, definition, true, Comparisons.GetCompareITokenResultPositionAsc(),
                        SubjectHelpers.IsOutsideOfTable);

                    IDefinitionUsageInstanceCollection defUsageInstances = null;
                    AbbreviationDefinitionUsagesMap.TryGetValue(abbreviation, out defUsageInstances);
                    shouldNotBeResult.AddInstances(defUsageInstances, definition, true, Comparisons.GetCompareITokenResultPositionAsc(),
                        SubjectHelpers.IsOutsideOfTable);
                }
                results.Add(shouldNotBeResult);
            }
        }

        // A second pass with ShouldBeInTableQC runs over every defined abbreviation, not just the
        // LOA ones used above.
        if (AbbreviationInstancesMap != null && AbbreviationDescriptionInstancesMap != null && AbbreviationDefinitionUsagesMap != null)
        {
            var shouldBe = new ShouldBeInTableQC(validationAbbreviations,
                    AbbreviationInstancesMap as IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>,
                    AbbreviationDescriptionInstancesMap as IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>,
                    AbbreviationDefinitionUsagesMap as IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>,
                    AbbreviationDefinitionMap as IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition>);
            foreach (var abbreviation in AbbreviationDefinitionMap.Keys)
            {
                // This count decides everything that follows: 0 skips the abbreviation, 1 takes
                // the table-only branch, and 2 or more attaches the outside-table instances.
                var outsideTableInstanceCount = DocumentSections.GetInstanceCount(abbreviation,
                    SubjectHelpers
                        .IsOutsideOfTable);
                if (outsideTableInstanceCount == 0)
                {
                    // NO INSTANCES OUTSIDE OF A TABLE
                    continue;
                }

                // The validator returns null when it has nothing to report for this abbreviation.
                var qcValidateResult = shouldBe.Validate(abbreviation);
                if (qcValidateResult == null || results == null)
                {
                    // NO TABLE INSTANCES OR DISCRIPTIONS
                    continue;
                }

                // A key whose stored definition is null is skipped, so the branches below can read
                // ResultDisplayFormat safely.
                AbbreviationDefinitionMap.TryGetValue(abbreviation, out var abbreviationDefinition);

                if (abbreviationDefinition == null)
                {
                    continue;
                }

                // For example, 3 outside-table uses take this branch, while a single use goes to
                // the else branch.
                if (outsideTableInstanceCount > 1)
                {
                    // INSTANCES FOUND OUTSIDE OF A TABLE OR COLLIDING DEFINITION ID

                    var aggregateByText = true;
                    if (qcValidateResult.TextSources != null && qcValidateResult.TextSources.Count > 0)
                    {
                        // Master-list, table-footnote and colliding definitions have their text
                        // sources cleared and their instances added without text aggregation;
                        // other definitions keep aggregation on.
                        if (abbreviationDefinition is MasterListAbbreviationDefinition || abbreviationDefinition is TableFootnoteAbbreviationDefinition ||
                                abbreviationDefinition is CollidingAbbreviationDefinition)
                        {
                            aggregateByText = false;
                            qcValidateResult.TextSources.Clear();
                        }
                        else if (abbreviationDefinition.Tokens != null && abbreviationDefinition.Tokens.Any())
                        {
                            qcValidateResult.TextSources[0].Tokens = abbreviationDefinition.Tokens.ToList();
                        }

                        // The display text is set only when text sources existed before the branch
                        // above, even if that branch just cleared them.
                        qcValidateResult.SetDisplayText(abbreviationDefinition.ResultDisplayFormat);
                    }

                    // TryGetValue leaves the collection null when no instances were stored; it is
                    // still passed to AddInstances.
                    AbbreviationInstancesMap.TryGetValue(abbreviation, out var abbrInstances);
                    qcValidateResult.AddInstances(abbrInstances, abbreviationDefinition, aggregateByText, null, SubjectHelpers.IsOutsideOfTable);

                    AbbreviationDescriptionInstancesMap.TryGetValue(abbreviation, out var descInstances);
                    qcValidateResult.AddInstances(descInstances, abbreviationDefinition, aggregateByText, Comparisons.GetCompareITokenResultPositionAsc(),
                        SubjectHelpers.IsOutsideOfTable);

                    AbbreviationDefinitionUsagesMap.TryGetValue(abbreviation, out var defUsageInstances);
                    qcValidateResult.AddInstances(defUsageInstances, abbreviationDefinition, aggregateByText, Comparisons.GetCompareITokenResultPositionAsc(),
                        SubjectHelpers.IsOutsideOfTable);
                }
                else
                {
                    // INSTANCES FOUND ONLY INSIDE OF A TABLE
                    ISubjectInstance firstUsageInstance = DocumentSections.GetFirstUsageInstance(abbreviation, true);
                    // With exactly one outside use, the first text source is pointed at the tokens
                    // of the first usage instance returned by GetFirstUsageInstance with true
                    // passed.
                    qcValidateResult.TextSources[0].Tokens = firstUsageInstance.Tokens.ToList();
                    qcValidateResult.SetDisplayText(abbreviationDefinition.ResultDisplayFormat);
                }

                // Each abbreviation that reaches this point adds exactly one result.
                results.Add(qcValidateResult);
            }
        }
    }

    /// <summary>
    /// Produces one definition-level result per master-list, colliding or LOA definition;
    /// definitions of other kinds, and definitions with a null abbreviation, yield nothing.
    /// </summary>
    public virtual void GetAbbreviationDefinitionsNoUsagesResults(ICollection<ITokenResult> results)
    {
        foreach (var definition in AbbreviationDefinitionMap.Values)
        {
            if (definition == null || definition.Abbreviation == null) continue;
            IEnumerable<IToken> fillTokens = null;
            string groupId = null;

            // Master-list and colliding definitions have no document tokens, so a freshly created
            // token stands in and the result goes to the Unknown group.
            if (definition is MasterListAbbreviationDefinition || definition is CollidingAbbreviationDefinition)
            {
                fillTokens = new List<ISequentialToken> { SequentialTokenPlus.CreateSequentialTokenPlus() };
                groupId = MicroEngineGroupNames.GroupsByGroup[EGroupName.Unknown].GroupNameId;

            }
            else if (definition is LoaAbbreviationDefinition)
            {
                // LOA definitions keep their own tokens and go to the computed_value group.
                fillTokens = definition.Tokens;
                groupId = MicroEngineGroupNames.GroupsByGroup[EGroupName.computed_value].GroupNameId;
            }

            // groupId stays null for any other definition kind, which is what filters those out
            // here.
            if (!string.IsNullOrWhiteSpace(groupId))
            {
                //Dummy Token used to fill TokenResult integrity
                var tokenResult = AbbreviationHelpers.CreateTokenResult(fillTokens, null, groupId, definition,
                    definition.ResultDisplayFormat, false);
                if (tokenResult != null)
                {
                    results.Add(tokenResult);
                }
            }
        }
    }

    /// <summary>
    /// Finds the instances of the defined definitions found in the document.
    /// </summary>
    /// <param name="definitionUsagesMapByAbbreviation">The definition usages map by abbreviation.</param>
    /// <param name="definitionUsagesMapByDescription">The definition usages map by description.</param>
    protected IDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> FindDefinitionUsageInstances(
        IDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> definitionUsagesMapByAbbreviation,
        IDictionary<IAbbreviationDescription, IDefinitionUsageInstanceCollection> definitionUsagesMapByDescription)
    {
        // Nothing is searched when no definitions exist or no usage finder is set; the passed map
        // comes back unchanged.
        if (AbbreviationDefinitionMap != null && AbbreviationDefinitionMap.Count > 0 &&
            DefinitionUsageInstanceFinder != null)
        {
            foreach (var kvp in AbbreviationDefinitionMap)
            {
                var abbreviation = kvp.Key;
                var definition = kvp.Value;

                // Colliding definitions are skipped, so no usage instances are ever stored for
                // them.
                if (definition is CollidingAbbreviationDefinition)
                {
                    continue;
                }

                var documentSections = DocumentSections;

                // The finder is given DocumentSections, so usages are recorded per section as well
                // as returned.
                var definitionUsageInstances = DefinitionUsageInstanceFinder.FindInstances(definition, documentSections);
                if (definitionUsageInstances != null && definitionUsageInstances.Count > 0)
                {
                    // The same collection is stored under the definition's description and its
                    // abbreviation, so both maps refer to one object; a later definition with an
                    // equal key overwrites the earlier entry.
                    definitionUsagesMapByDescription[definition.Description] = definitionUsageInstances;
                    definitionUsagesMapByAbbreviation[definition.Abbreviation] = definitionUsageInstances;
                }
            }
        }

        return definitionUsagesMapByAbbreviation;
    }

    /// <summary>
    /// Finds the instances of the defined abbreviation definitions found in the document and builds a resulting data structure for them.
    /// </summary>
    /// <param name="abbreviationFinder">The abbreviation finder.</param>
    /// <param name="aggregator">The aggregator.</param>
    /// <param name="definitionsByAbbreviation">The definitions by abbreviation.</param>
    protected IDictionary<IAbbreviation, IAbbreviationInstanceCollection> FindAbbreviationInstances(
        IAbbreviationInstanceFinder abbreviationFinder,
        ISubjectInstanceAggregator<IAbbreviationDefinition> aggregator,
        IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> definitionsByAbbreviation,
        IAbbreviationInstanceFinder collidingAbbreviationFinder = null)
    {
        // Definitions are visited in the order set by SubjectTextLengthComparerDesc on the
        // abbreviation, then CollidingDefinitionComparer on the definition; this fixes which
        // finder runs first when texts overlap.
        if (definitionsByAbbreviation != null && definitionsByAbbreviation.Count > 0 && abbreviationFinder != null)
        {
            foreach (var localPair in definitionsByAbbreviation
                                         .OrderBy(x => x.Key, new SubjectTextLengthComparerDesc<IAbbreviation>())
                                         .ThenBy(pair => pair.Value, new Comparers.CollidingDefinitionComparer<IAbbreviationDefinition>()))
            {
                var definition = localPair.Value;
                if (definition == null)
                {
                    continue;
                }

                IAbbreviationInstanceFinder usedAbbreviationFinder;
                var abbreviation = localPair.Key;

                // Colliding definitions use the master-list colliding finder and are skipped
                // entirely when none is supplied.
                if (definition is CollidingAbbreviationDefinition)
                {
                    if (collidingAbbreviationFinder == null)
                    {
                        continue;
                    }

                    usedAbbreviationFinder = collidingAbbreviationFinder;
                }
                else
                {
                    usedAbbreviationFinder = abbreviationFinder;
                }


                // The aggregator (DocumentSections when called from FindAllInstances) records each
                // instance as it is found.
                var abbreviationInstances = usedAbbreviationFinder.FindInstances(abbreviation, definition, aggregator);
                if (abbreviationInstances != null)
                {
                    if (abbreviationInstances.Count > 0)
                    {
                        // Only non-empty results are stored, so a missing key means no instances
                        // were found rather than an empty collection.
                        AbbreviationInstancesMap[abbreviation] = abbreviationInstances;
                    }
                }
            }
        }
        // Returns the shared field, not a new map, so callers and later methods see the same data.
        return AbbreviationInstancesMap;
    }

    /// <summary>
    /// Finds the instances of the unknown abbreviations found in the document and builds a resulting data structure for them.
    /// </summary>
    /// <param name="finder">The finder.</param>
    /// <param name="aggregator">The aggregator.</param>
    /// <param name="abbreviations">The abbreviations.</param>
    protected IDictionary<IAbbreviation, IAbbreviationInstanceCollection> FindUnknownAbbreviationInstances(
        IAbbreviationInstanceFinder finder, ISubjectInstanceAggregator<IAbbreviationDefinition> aggregator,
        IReadOnlyCollection<IAbbreviation> abbreviations)
    {
        if (abbreviations != null && abbreviations.Count > 0 && finder != null)
        {
            // Null entries are skipped, and the order uses the same text-length comparer as the
            // defined abbreviations.
            foreach (var abbreviation in abbreviations.OrderBy(x => x, new SubjectTextLengthComparerDesc<IAbbreviation>()))
            {
                if (abbreviation == null)
                {
                    continue;
                }

                // Each unknown abbreviation is wrapped in a fresh UnknownAbbreviationDefinition,
                // so finders and aggregators can treat it like a defined one.
                var abbreviationInstances = finder.FindInstances(abbreviation,
                    new UnknownAbbreviationDefinition(abbreviation), aggregator);
                if (abbreviationInstances != null)
                {
                    if (abbreviationInstances.Count() > 0)
                    {
                        // Writes into the same map as defined abbreviations; an equal key found
                        // here replaces the stored entry.
                        AbbreviationInstancesMap[abbreviation] = abbreviationInstances;
                    }
                }
            }
        }
        return AbbreviationInstancesMap;
    }

    /// <summary>
    /// Finds the instances of the defined description definitions found in the document and builds a resulting data structure for them.
    /// </summary>
    /// <param name="descriptionFinder">The description finder.</param>
    /// <param name="aggregator">The aggregator.</param>
    /// <param name="definitionsByDescription">The definitions by description.</param>
    protected IDictionary<IAbbreviationDescription, IDescriptionInstanceCollection> FindDescriptionInstances(
        IDescriptionInstanceFinder descriptionFinder, ISubjectInstanceAggregator<IAbbreviationDefinition> aggregator,
        IReadOnlyDictionary<IAbbreviationDescription, IAbbreviationDefinition> definitionsByDescription,
        IDescriptionInstanceFinder collidingDescriptionFinder = null)
    {
        if (definitionsByDescription != null && definitionsByDescription.Count > 0 && descriptionFinder != null)
        {
            // Descriptions are ordered by the text-length comparer on the description, then by
            // CollidingDefinitionComparer on the definition, just as abbreviations are.
            foreach (var localPair in definitionsByDescription
                                         .OrderBy(pair => pair.Key, new SubjectTextLengthComparerDesc<IAbbreviationDescription>())
                                         .ThenBy(pair => pair.Value, new Comparers.CollidingDefinitionComparer<IAbbreviationDefinition>()))
            {
                var definition = localPair.Value;
                // Read with ?. before the null check below, so a null definition does not throw
                // here.
                var abbreviation = definition?.Abbreviation;

                if (definition == null)
                {
                    continue;
                }

                var description = localPair.Key;

                IDescriptionInstanceFinder usedDescriptionFinder;

                // Colliding definitions need the colliding description finder and are skipped when
                // none is given.
                if (definition is CollidingAbbreviationDefinition)
                {
                    if (collidingDescriptionFinder == null)
                    {
                        continue;
                    }
                    usedDescriptionFinder = collidingDescriptionFinder;
                }
                else
                {
                    usedDescriptionFinder = descriptionFinder;
                }

                var descriptionInstances = usedDescriptionFinder.FindInstances(description, definition, aggregator);

                if (descriptionInstances != null)
                {
                    if (descriptionInstances.Count > 0)
                    {
                        // The same collection is stored by the definition's abbreviation and by
                        // the description, which lets the quality checks look up description uses
                        // per abbreviation.
                        AbbreviationDescriptionInstancesMap[abbreviation] = descriptionInstances;
                        DescriptionInstancesMap[description] = descriptionInstances;
                    }
                }
            }
        }
        // Returns the description-keyed field; the abbreviation-keyed map is updated only as a
        // side effect.
        return DescriptionInstancesMap;
    }

    /// <summary>
    /// Predicate given to the inline and unknown matchers: true means the token sits in a
    /// References or AppendixList section; a null token gives false.
    /// </summary>
    private bool IsInvalidDocumentSectionToken(IToken token)
    {
        if (token != null)
        {
            var documentSectionKind =
                BaseDocumentSection<IAbbreviationDefinition>.GetTokenDocumentSectionKind(Document,
                    token as ISequentialToken);
            // The token is cast with `as`, so a token that is not an ISequentialToken reaches the
            // section lookup as null.
            return documentSectionKind == DocumentSectionKind.References ||
                   documentSectionKind == DocumentSectionKind.AppendixList;
        }
        return false;
    }
}
