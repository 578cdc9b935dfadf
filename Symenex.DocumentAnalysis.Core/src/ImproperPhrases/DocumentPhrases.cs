namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.ImproperPhrases.DatabasePhraseList;
    using Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection;
    using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
    using static Symenex.DocumentAnalysis.Core.Subjects.Comparers;
    using Symenex.NaturalLanguageProcessor;

    /// <summary>
    /// Loads configured improper-phrase groups for one document, finds where their phrases occur
    /// and builds results grouped by section.
    /// </summary>
    internal class DocumentPhrases
    {
        /// <summary>
        /// Gets the document to analyze
        /// </summary>
        private MicroEngineDocument<SequentialTokenPlus> _document;

        /// <summary>
        /// Grouped tokens by their text value (i.e., allows identifying all instances of a token put into this structure)
        /// </summary>
        private IDictionary<string, List<ISequentialTokenPlus>> _documentTokensByText;

        /// <summary>
        /// Grouped tokens by their category (i.e., allows identifying all instances of a token category put into this structure)
        /// </summary>
        private IDictionary<string, List<ISequentialTokenPlus>> _documentTokensByCategory;

        /// <summary>
        /// Gets the phrase groups loaded for the document to be analyzed.
        /// </summary>
        protected ICollection<IPhraseGroup> PhraseGroups;

        /// <summary>
        /// Gets the phrases to look for in the document to be analyzed.
        /// </summary>
        /// <value>
        /// The phrases.
        /// </value>
        protected ICollection<IPhrase> Phrases;

        /// <summary>
        /// Find all instances of the Phrases in a document.
        /// </summary>
        protected IPhraseInstanceFinder PhraseFinder;

        /// <summary>
        /// Gets the phrase instances found in the document to be analyzed, by phrase.
        /// </summary>
        protected IDictionary<IPhrase, IPhraseInstanceCollection> PhraseUsageMap;

        /// <summary>
        /// Gets the phrase instances found in the document, by phrase group and phrase.
        /// </summary>
        protected IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> PhraseGroupUsageMap;

        /// <summary>
        /// Composite used to identify what part of the document various phrase instances are located in.
        /// </summary>
        protected PhrasesDocumentSectionComposite DocumentSections;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentPhrases"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="documentTokensByText">The document documentTokens by text.</param>
        /// <param name="documentTokensByCategory">The document documentTokens grouped by their category.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// or
        /// documentTokensByText
        /// or
        /// documentTokensByCategory
        /// </exception>
        public DocumentPhrases(
            MicroEngineDocument<SequentialTokenPlus> document,
            Dictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
            Dictionary<string, List<ISequentialTokenPlus>> documentTokensByCategory)
        {
            // All three inputs are required; passing null fails at construction rather than later
            // during matching.
            if (document == null) throw new ArgumentNullException("document");
            if (documentTokensByText == null) throw new ArgumentNullException("documentTokensByText");
            if (documentTokensByCategory == null) throw new ArgumentNullException("documentTokensByCategory");

            this._document = document;
            this._documentTokensByText = documentTokensByText;
            this._documentTokensByCategory = documentTokensByCategory;
            this.PhraseGroups = new HashSet<IPhraseGroup>();
            this.Phrases = new HashSet<IPhrase>();
            // The finder searches only the text-keyed tokens; the category map is stored but not
            // given to it.
            this.PhraseFinder = new PhraseInstanceFinder(documentTokensByText, null, null);
            this.PhraseUsageMap = new Dictionary<IPhrase, IPhraseInstanceCollection>();
            this.PhraseGroupUsageMap = new Dictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>>();
            // The section composite holds the same Phrases set, so phrases loaded later by
            // FindPhrases are visible to it.
            this.DocumentSections = new PhrasesDocumentSectionComposite(document, this.Phrases);
        }

        /// <summary>
        /// Loads the configured phrases for the document.
        /// </summary>
        /// <param name="preferences">The preferences.</param>
        /// <returns></returns>
        public List<TokenResult> FindPhrases(PreferencesPlus preferences)
        {
            var results = new List<TokenResult>();

            // Retrieve the documentTokens to identify
            var resultsDatabaseLookup = new List<TokenResult>();

            // The agent reads the phrase group list settings under the name of the improper-phrase
            // engine type.
            var agent = new PhraseDataStoreAgent(preferences, typeof(MicroEngineImproperPhrases).Name);
            // The aggregator writes straight into this instance's PhraseGroups and Phrases sets,
            // which is how loading fills them.
            var databaseLookup = new PhraseGroupListLoader(new DatabasePhraseGroupAggregator(this.PhraseGroups, this.Phrases));
            var phraseGroupListSettingCollection = agent.PhraseGroupLists;
            // A null setting collection leaves the phrase sets empty and returns an empty list.
            if (phraseGroupListSettingCollection != null)
            {
                foreach (PhraseGroupListSetting phraseGroupListSetting in phraseGroupListSettingCollection)
                {
                    databaseLookup.LoadPhraseGroups(phraseGroupListSetting.PhraseGroupSettings, resultsDatabaseLookup);
                }
            }

            if (resultsDatabaseLookup != null)
            {
                results.AddRange(resultsDatabaseLookup);
            }

            return results;
        }

        /// <summary>
        /// Finds all instances of items in the Phrases within a document.
        /// </summary>
        /// <param name="documentTokensByText">Array of documentTokens found in the document to identify</param>
        /// <returns>An array of Tokens</returns>
        public List<ITokenResult> FindAllInstances(Dictionary<string, List<ISequentialTokenPlus>> documentTokensByText)
        {
            // Instances are searched with the phrases loaded by FindPhrases, so that call must
            // come first; the documentTokensByText argument is not used here.
            FindPhraseUsageInstances(this.PhraseGroupUsageMap);

            var results = new List<ITokenResult>();
            // Results are produced section by section from the group usage map filled just above.
            this.DocumentSections.GetImproperPhrasesTileResults(results, this.PhraseGroupUsageMap);
            return results;
        }

        /// <summary>
        /// Finds the number of instances documentTokens from each phrase group exist in the source document.
        /// </summary>
        /// <param name="phraseGroupUsageMap">The phrase group usage map.</param>
        protected void FindPhraseUsageInstances(IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> phraseGroupUsageMap)
        {
            // Phrases are searched longest text first, so a longer phrase is matched before any
            // shorter phrase it contains.
            foreach (var phrase in Phrases.OrderBy(x => x, new SubjectTextLengthComparerDesc<IPhrase>()))
            {
                var phraseInstances = this.PhraseFinder.FindInstances(phrase, DocumentSections);
                // Phrases with no instances appear in neither usage map.
                if (phraseInstances != null && phraseInstances.Count > 0)
                {
                    this.PhraseUsageMap[phrase] = phraseInstances;
                    // One phrase can belong to several groups, and its instances are recorded
                    // under each of them.
                    var applicablePhraseGroups = (from phraseGroup in this.PhraseGroups
                                                  where phraseGroup.Phrases.Contains(phrase)
                                                  select phraseGroup);
                    foreach (var phraseGroup in applicablePhraseGroups)
                    {
                        if (!phraseGroupUsageMap.ContainsKey(phraseGroup))
                        {
                            phraseGroupUsageMap.Add(phraseGroup, new Dictionary<IPhrase, IPhraseInstanceCollection>());
                        }

                        // Dictionary.Add throws if a group already holds this phrase, so calling
                        // this method twice on the same map fails.
                        phraseGroupUsageMap[phraseGroup].Add(phrase, phraseInstances);
                    }
                }
            }
        }
    }
}
