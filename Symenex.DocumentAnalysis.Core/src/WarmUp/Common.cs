/*
 * Builds the set of analysis engines for a run, executes them in the order the response asks for,
 * and turns an incoming request into the preferences object those engines read.
 * InitiateMicroEngines constructs every known engine, keeps only the ones named in the execution
 * map, warms them up and merges their seed-type flags. Those flags feed CreateDocumentObject when
 * it builds the seeds. RunMicroEngines then walks rawResponse.ExeMap, passing one shared response
 * and one shared preferences object through each engine in turn, and stops at the first failure.
 * GetPreferencesPlus flattens the request's dictionary addendums, defined-term formats, master
 * lists and phrase groups into PreferenceData entries, each filed under a word category or an
 * engine name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Symenex.NaturalLanguageProcessor;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Abbreviations;
using Symenex.DocumentAnalysis.Core.ImproperPhrases;
using Symenex.DocumentAnalysis.Core.Numbering.Raw;
using System.Threading;

namespace Symenex.DocumentAnalysis.Core.WarmUp
{
    /// <summary>
    /// The public members are extension methods: engine setup works on the execution-map list,
    /// engine runs work on the engine dictionary, and preference building works on the request.
    /// Everything else here is a private helper for those paths.
    /// </summary>
    public static class Common
    {
        //-------------------------------------------------------------------------------------------------------------------------
        public static Dictionary<string, IMicroEngine> InitiateMicroEngines(this List<string> exeMap, ref EMicroEngineSeedType requestedSeedTypes)
        {
            // Registration order here is only the order of warm-up; the order engines actually run
            // is set later by rawResponse.ExeMap in RunMicroEngines. The dictionary is keyed by
            // each engine's GetMicroEngineType string, and requestedSeedTypes is passed by ref, so
            // the caller's starting flags are kept and each warmed engine's flags are added to
            // them.
            Dictionary<string, IMicroEngine> engineList = new Dictionary<string, IMicroEngine>();
            // Turning the list into a set gives constant-time name checks and collapses duplicate
            // names. An empty list means no filter, so every engine below is warmed. A list such
            // as ["X"] warms only the engine whose type string is "X".
            HashSet<string> exeMapHash = new HashSet<string>(exeMap);
            // Each engine instance is constructed before the filter runs, so even a skipped engine
            // runs its constructor. Only WarmUp and registration depend on the execution map.
            InitiateMicroEngine(exeMapHash, engineList, new MicroEngineCategoryMarker(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Dates.MicroEngineDates(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new CompanyName.MicroEngineCompanyName(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Currency.MicroEngineCurrency(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new PersonsName.MicroEnginePersonsName(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.US.MicroEngineUsAddresses(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new MicroEngineDetectRawNumbering(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new SectionHeadings.MicroEngineSectionHeadings(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new TypedToc.MicroEngineTypedToc(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new TypedList.MicroEngineTypedList(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.Uk.MicroEngineUkAddress(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.AUS.MicroEngineAusAddress(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.CA.MicroEngineCaAddress(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.NZ.MicroEngineNzAddress(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.Definitions.MicroEngineTermsDefinitions(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.Instances.MicroEngineTermsInstances(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new References.Auto.MicroEngineSectionReferences(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.NameOfTheCase.MicroEngineDetectNameOfTheCase(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.US.FullCodeNames.MicroEngineDetectLegislationFullCodeName(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.US.MicroEngineDetectUsLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.US.ExtendedLegislations.MicroEngineDetectUsExtendedLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.UK.MicroEngineDetectUkLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.UK.ExtendedLegislations.MicroEngineDetectUkExtendedLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.CA.MicroEngineDetectCaLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.CA.ExtendedLegislations.MicroEngineDetectCaExtendedLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.AUS.MicroEngineDetectAusLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.AUS.ExtendedLegislations.MicroEngineDetectAusExtendedLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.NZ.MicroEngineDetectNzLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.NZ.ExtendedLegislations.MicroEngineDetectNzExtendedLegislations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new BusinessTitle.MicroEngineDetectBusinessTitle(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Agencies.MicroEngineDetectAgencies(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.MicroEngineWorldLocations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Languages.MicroEngineDetectWorldLanguages(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Holidays.MicroEngineDetectHolidays(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new TimeZones.MicroEngineTimeZones(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Miscellaneous.MicroEngineMiscellaneous(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Cultures.MicroEngineDetectCultures(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new PoliciesStandards.MicroEngineDetectPoliciesAndStandards(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new WrittenNumbers.MicroEngineDetectWrittenNumbers(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Units.MicroEngineDetectUnits(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.DuplicatedTerms.MicroEngineDuplicatedTerms(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new UserSettings.MicroEngineEnforceRecognize(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.OutOfAlphabeticalOrder.MicroEngineOutOfAlphabeticalOrder(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new PhoneNumber.MicroEnginePhoneNumber(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new CreditCard.MicroEngineCreditCardNumber(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new SocialEmailUkHealth.MicroEngineSocialEmailUkHealth(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new ImproperPhrases.MicroEngineImproperPhrases(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new EditingMistakes.MicroEngineEditingMistakes(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new References.Raw.MicroEngineReferences(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Abbreviations.MicroEngineAbbreviations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.UsedButNotDefined.MicroEngineTermsUsedButNotDefined(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new IncompleteItems.MicroEngineIncompleteItems(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new IncompleteItems.MicroEngineIncompleteItemsLS(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new InconsistentPhrases.MicroEngineInconsistentPhrases(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new MicroEngineSemanticGovernor(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.UsedBeforeDefined.MicroEngineTermsUsedBeforeDefined(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.FalseDefinitionDetection.MicroEngineFalseDefinitionDetection(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Terms.DefinedNotUsed.MicroEngineTermsDefinedNotUsed(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Localization.MicroEngineLocalizeResults(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Localization.MicroEngineLocalizeTiles(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new FinalOutputGeneration.MicroEngineGenerateFinalResultsSet(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new UserSettings.MicroEngineEnforceIgnore(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new RelatedDocuments.MicroEngineRelatedDocuments(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Risk.MicroEngineRisk(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new PostProcessing.MicroEnginePostProcessing(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.US.MicroEngineDetectUsCitations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.AUS.MicroEngineDetectAusCitations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.CA.MicroEngineDetectCaCitations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.NZ.MicroEngineDetectNzCitations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.UK.MicroEngineDetectUkCitations(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.Reporter.MicroEngineDetectReporter(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.US.DbIdAndElectronicReportNumber.MicroengineDetectUsCitationDbIdAndElectronicReportNumber(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Measurements.MicroEngineDetectMeasurements(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new BusinessNumbers.MicroEngineDetectAusBusinessNumbers(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Measurements.Fractions.MicroEngineFractions(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new OxfordComma.MicroEngineOxfordComma(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.IN.MicroEngineInAddress(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Locations.ALIKE.MicroEngineALikeAddress(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.Reporter.MicroEngineDetectUsReporterFederal(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Citations.Reporter.MicroEngineDetectUsReporterState(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new TypedToa.MicroEngineTypedToa(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new TaCodes.MicroEngineTaCodeReferences(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.US.US_State.MicroEngineDetectUsLegislationsState(), ref requestedSeedTypes);
            InitiateMicroEngine(exeMapHash, engineList, new Legislations.US.US_State.MicroEngineDetectUsRuleState(), ref requestedSeedTypes);
            // The returned dictionary holds only engines that passed the filter and warmed up
            // without throwing. A name in the map that matches no engine here simply has no entry.
            return engineList;
        }
        //-------------------------------------------------------------------------------------------------------------------------
        private static void InitiateMicroEngine(HashSet<string> exeMap, Dictionary<string, IMicroEngine> engineList, IMicroEngine microEngine, ref EMicroEngineSeedType seedType)
        {
            // This string is used both to test membership in the execution map and as the
            // dictionary key. It must therefore equal the names that RunMicroEngines later looks
            // up in rawResponse.ExeMap.
            string microEngineName = microEngine.GetMicroEngineType();
            //If we have an exe map, and an exe map is not null
            // and the current microengine is not in the map - Skip it.
            if (exeMap != null && exeMap.Count > 0 && !exeMap.Contains(microEngineName))
            {
                // A skipped engine is never warmed and adds nothing to the seed flags.
                return;
            }

            // WarmUp runs before the engine is stored. If it throws, the engine is not registered,
            // its seed flags are not merged, and the exception leaves InitiateMicroEngines, so the
            // engines after it are not set up either.
            microEngine.WarmUp();
            // The indexer overwrites instead of throwing. If two engines report the same type
            // string, the later one replaces the earlier, but both engines' seed flags stay
            // merged.
            engineList[microEngineName] = microEngine;
            // The bitwise OR builds the union of the seed kinds every registered engine asks for.
            // The caller can pass that union to CreateDocumentObject so the seeds cover all of
            // them.
            seedType |= microEngine.GetSeedType();
        }
        //-------------------------------------------------------------------------------------------------------------------------
        public static void RunMicroEngines(this Dictionary<string, IMicroEngine> engineList, SoftResponse rawResponse, PreferencesPlus preferences)
        {
            // Falls back to "EN" when the preferences carry no language. This also covers a
            // PreferencesPlus built from a null request, because GetPreferencesPlus returns before
            // it sets a language in that case.
            string language = preferences.AnalysisLanguage ?? "EN";
            // Named data slots are per thread, so only code that runs on this same thread and
            // reads the slot named by MicroDictionaries.AnalysisLanguageThreadObjectName will see
            // this language. Engine work moved to another thread would not see it.
            Thread.SetData(Thread.GetNamedDataSlot(MicroDictionaries.AnalysisLanguageThreadObjectName), language);

            // Execution follows rawResponse.ExeMap order, not the registration order. Names with
            // no warmed engine are skipped without a message, and a name listed twice runs its
            // engine twice.
            for (int microEngineIndex = 0; microEngineIndex < rawResponse.ExeMap.Count; microEngineIndex++)
            {
                if (engineList.ContainsKey(rawResponse.ExeMap[microEngineIndex]))
                {
                    IMicroEngine microEngine = engineList[rawResponse.ExeMap[microEngineIndex]];
                    if (microEngine != null)
                    {
                        try
                        {
                            // Every engine gets the same rawResponse and preferences objects. Any
                            // state an engine leaves on them is visible to the engines that come
                            // after it in ExeMap order, which is why that order matters.
                            microEngine.RunAnalysis(rawResponse, preferences);
                        }
#pragma warning disable CA1031 // Do not catch general exception types
                        catch (Exception err)
                        {
                            // The full exception text is recorded on the response under the
                            // engine's type name before rethrowing. The response therefore still
                            // carries the details after the run is abandoned.
                            rawResponse.AddMessage(microEngine.GetMicroEngineType(), Severity.Error, err.ToString());
                            // Wraps the error with a resource message formatted with the engine's
                            // type name, keeping the original as the inner exception. The loop
                            // ends here, so no later engine in ExeMap runs.
                            throw new Exception(string.Format(Properties.Resources.ErrorExecutingMicroengine, microEngine.GetMicroEngineType()), err);
                        }
#pragma warning restore CA1031 // Do not catch general exception types
                    }
                }
            }
        }
        //-------------------------------------------------------------------------------------------------------------------------
        #region Create Document Object.
        internal static MicroEngineDocument<SequentialTokenPlus> CreateDocumentObject(string fileName,
           int fileIndex,
           TokenLinkedList tokens,
           EMicroEngineSeedType requestedSeedTypes,
           string wordOpenXml = null,
           Dictionary<string, Dictionary<string, List<string>>> customXml = null,
           Dictionary<int, ISequentialTokenPlus> guiTableEmptyCellsTokens = null,
           List<Field> taFields = null)
        {
            // Wraps one tokenized file as the document the engines analyse. fileIndex becomes the
            // document Id and fileName its Name, and the linked list is kept alongside the list
            // form built below.
            MicroEngineDocument<SequentialTokenPlus> microEngineDocument = new MicroEngineDocument<SequentialTokenPlus>
            {
                Name = fileName,
                TokenLinkedList = tokens
            };
            //If we have no custom XML, initialize with empty dictionary
            microEngineDocument.CustomXml = customXml ?? new Dictionary<string, Dictionary<string, List<string>>>();
            // Cast throws InvalidCastException if any token is not a SequentialTokenPlus. ToList
            // takes a snapshot of the list's membership, so tokens added to or removed from the
            // linked list later are not reflected in Tokens.
            microEngineDocument.Tokens = tokens.Cast<SequentialTokenPlus>().ToList();
            // Unlike CustomXml, the remaining optional inputs are stored as given, so they stay
            // null when the caller omits them.
            microEngineDocument.WordOpenXml = wordOpenXml;
            microEngineDocument.Id = fileIndex;
            microEngineDocument.GuiTableEmptyCellsTokens = guiTableEmptyCellsTokens;
            microEngineDocument.RawFields = taFields;
            // Must follow the Tokens assignment, because the seeds are built from that list.
            // requestedSeedTypes decides which seed kinds are prepared, normally the union
            // gathered by InitiateMicroEngines.
            microEngineDocument.Seeds = new MicroEngineSeeds<ISequentialTokenPlus>(microEngineDocument.Tokens, requestedSeedTypes);
            return microEngineDocument;
        }
        #endregion
        #region Get Preferences Plus
        /// <summary>
        /// The authority-type map is filled before the null check, so even a null request yields a
        /// PreferencesPlus with the default map. Every later section is optional and is skipped
        /// when absent, so a request without AnalysisPreferences gives only the map and the
        /// language.
        /// </summary>
        public static PreferencesPlus GetPreferencesPlus(this TokenizeAndAnalyzeDocumentRequest request)
        {
            PreferencesPlus returnValue = new PreferencesPlus();

            //Set the default
            if (request?.WordCategoryToAuthorityType != null)
            {
                // The request's own map is used as given and is not merged with the defaults
                // below.
                returnValue.WordCategoryToAuthorityType = request.WordCategoryToAuthorityType;
            }
            else
            {
                // Default mapping from word categories 1, 2 and 4 to the three authority types,
                // used when the request supplies none.
                Dictionary<int, EAuthorityType> authorityTypes = new Dictionary<int, EAuthorityType>
                {
                    { 1, EAuthorityType.Dictionary },
                    { 2, EAuthorityType.UserExceptionAdd },
                    { 4, EAuthorityType.UserExceptionRemove }
                };
                returnValue.WordCategoryToAuthorityType = authorityTypes;
            }

            if (request == null)
            {
                // For a null request the language is not set here, so it stays at the
                // PreferencesPlus default. RunMicroEngines replaces a null language with "EN".
                return returnValue;
            }

            //Setup Analysis Language
            if (request.AnalysisLanguage != null)
            {
                returnValue.AnalysisLanguage = request.AnalysisLanguage;
            }
            else
            {
                returnValue.AnalysisLanguage = "EN";
            }

            RequestSettings analysisPreferences = request.AnalysisPreferences;

            if (analysisPreferences == null)
            {
                // Without analysis preferences, the result carries only the authority map and the
                // language.
                return returnValue;
            }

            //Term Definitions: Definition Pattern
            if (analysisPreferences.DefinedTermFormats != null)
            {
                // The sections are processed in this order, so term-definition patterns are added
                // before master-list and phrase-group entries. Each one also checks for null on
                // its own.
                GetTermDefinitionsFormats(analysisPreferences.DefinedTermFormats, returnValue);
            }

            //Dictionary Addendums
            if (analysisPreferences.DictionaryAddendums != null)
            {
                GetDictionaryAddendums(analysisPreferences.DictionaryAddendums, returnValue);
            }

            //Master Lists
            if (analysisPreferences.MasterLists != null)
            {
                GetMasterListAbbreviations(analysisPreferences.MasterLists, returnValue);
            }

            //Phrase Group Setting Section
            if (analysisPreferences.PhraseGroupLists != null)
            {
                GetPhraseSettings(analysisPreferences.PhraseGroupLists, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Each addendum becomes one Word-type preference filed under its category. Subtract is
        /// true only for EResourceType.Ignore; every other resource type adds the word. For
        /// example, a category with ResourceType Ignore and Value "foo" yields a Word entry with
        /// Subtract true and TokenResultText "foo".
        /// </summary>
        private static void GetDictionaryAddendums(IEnumerable<DictionaryAddendum> dictionaryAddendums,
            PreferencesPlus returnValue)
        {
            if (dictionaryAddendums == null)
            {
                return;
            }

            foreach (DictionaryAddendum item in dictionaryAddendums)
            {
                EGroupName category = item.Category;
                EResourceType resourceType = item.ResourceType;
                string word = item.Value;
                returnValue.AddGroupNamePreferences(category, new PreferenceData()
                {
                    EngineDataType = EPreferenceDataType.Word,
                    Subtract = resourceType == EResourceType.Ignore,
                    PreferenceDataElementsByElementType = new Dictionary<EPreferenceElementType, string>()
                    {
                        [EPreferenceElementType.TokenResultText] = word
                    }
                });
            }
        }

        /// <summary>
        /// Turns each defined-term pattern into one or more Pattern preferences for the
        /// term-definitions engine. An item with surrounding text yields one entry per pair from
        /// CreatePairPatterns; an item without it yields exactly one. The preceding element is
        /// built as open bracket, preceding text, open quote, and the following element as close
        /// quote, following text, close bracket.
        /// </summary>
        private static void GetTermDefinitionsFormats(List<DefinedTermPattern> definedTermPatterns, PreferencesPlus returnValue)
        {
            if (definedTermPatterns == null)
            {
                return;
            }

            foreach (DefinedTermPattern item in definedTermPatterns)
            {
                ECapitalization capitalization = item.Capitalization;
                ETextFormatting textFormatting = item.TextFormatting;
                EBracketType brackets = item.Brackets;
                EQuoteType quotes = item.Quotes;
                // CharacterNull is the marker for no bracket and no quote. Bracket and quote
                // characters are appended only when they differ from it.
                char bracketOpen = Characters.CharacterNull, bracketClose = Characters.CharacterNull, quoteOpen = Characters.CharacterNull, quoteClose = Characters.CharacterNull;

                // Any bracket type not listed here leaves both bracket characters at
                // CharacterNull, so no bracket text is produced.
                switch (brackets)
                {
                    case EBracketType.Chevron:
                        bracketOpen = Characters.ChevronOpen;
                        bracketClose = Characters.ChevronClose;
                        break;
                    case EBracketType.CurlyBraces:
                        bracketOpen = '{';
                        bracketClose = '}';
                        break;
                    case EBracketType.Parenthesis:
                        bracketOpen = '(';
                        bracketClose = ')';
                        break;
                    case EBracketType.SquareBrackets:
                        bracketOpen = '[';
                        bracketClose = ']';
                        break;
                    default:
                        break;
                }

                // Single quotes use the same character to open and close; double quotes use
                // separate opening and closing characters. Other quote types add nothing.
                switch (quotes)
                {
                    case EQuoteType.Single:
                        quoteOpen = Characters.Quote;
                        quoteClose = Characters.Quote;
                        break;
                    case EQuoteType.Double:
                        quoteOpen = Characters.QuoteDblOpen;
                        quoteClose = Characters.QuoteDblClose;
                        break;
                    default:
                        break;
                }

                // Both builders are reused across every pair of one item, which is why they are
                // cleared at the top of each pair.
                StringBuilder stringWordBuilder = new StringBuilder();
                StringBuilder stringPhraseBuilder = new StringBuilder();

                if (item.SurroundingText.Count > 0)
                {
                    // Pairs contain a preceding text, a following text, or both; items with
                    // neither have already been dropped by SplitSurroundingTexts.
                    List<DefinedTermFormatTotalText> surroundingTextPairs = CreatePairPatterns(item.SurroundingText);

                    foreach (DefinedTermFormatTotalText thePair in surroundingTextPairs)
                    {
                        // These are reset per pair, so a preceding-only pair produces no following
                        // phrase. If a pair holds more than one non-empty entry of the same type,
                        // the last one wins.
                        string precedingText = string.Empty;
                        string followingText = string.Empty;

                        foreach (DefinedTermFormatText singleText in thePair.Text)
                        {
                            ETextType surroundingText = singleText.TextType;
                            switch (surroundingText)
                            {
                                case ETextType.Preceding:
                                    if (!string.IsNullOrEmpty(singleText.Text))
                                    {
                                        // The text is wrapped in ^< and ^>, then every
                                        // Characters.Coma is replaced with ^[,^]. The replacement
                                        // runs after wrapping, so it applies only to the user text
                                        // between the markers.
                                        precedingText = $"^<{singleText.Text}^>".Replace(Characters.Coma.ToString(), "^[,^]");
                                    }
                                    break;
                                case ETextType.Following:
                                    if (!string.IsNullOrEmpty(singleText.Text))
                                    {
                                        followingText = $"^<{singleText.Text}^>".Replace(Characters.Coma.ToString(), "^[,^]");
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        if (stringWordBuilder.Length > 0)
                        {
                            stringWordBuilder.Clear();
                        }
                        if (stringPhraseBuilder.Length > 0)
                        {
                            stringPhraseBuilder.Clear();
                        }
                        // In this branch the bracket characters are appended as they are, not
                        // wrapped in ^< ^> as in the branch with no surrounding text.
                        if (bracketOpen != Characters.CharacterNull)
                        {
                            stringWordBuilder.Append(bracketOpen);
                            // The close bracket goes in first, and the later inserts at index 0
                            // push it to the end of the following text.
                            stringPhraseBuilder.Append(bracketClose);
                        }
                        if (!string.IsNullOrEmpty(precedingText))
                        {
                            stringWordBuilder.Append(precedingText);
                        }
                        if (!string.IsNullOrEmpty(followingText))
                        {
                            // Inserted at the front, so the following text becomes the following
                            // phrase followed by the close bracket.
                            stringPhraseBuilder.Insert(0, followingText);
                        }
                        if (quoteOpen != Characters.CharacterNull)
                        {
                            stringWordBuilder.Append(quoteOpen);
                            // The close quote is inserted in front of everything already there.
                            // For Parenthesis, Double and preceding text "means", the preceding
                            // element is "(^<means^>" plus QuoteDblOpen, and the following element
                            // is QuoteDblClose plus ")".
                            stringPhraseBuilder.Insert(0, quoteClose);
                        }

                        PreferenceData termDefinitionData = new PreferenceData()
                        {
                            EngineDataType = EPreferenceDataType.Pattern
                        };
                        // Font and capitalization settings belong to the whole pattern, so every
                        // pair of the same item carries the same formatting elements.
                        AddFontAttributes(textFormatting, termDefinitionData);
                        AddCapitalizedAttributes(capitalization, termDefinitionData);

                        // Elements are set only when non-empty. A pattern with no brackets, quotes
                        // or text therefore carries only its formatting and capitalization
                        // elements.
                        if (stringPhraseBuilder.Length > 0)
                        {
                            termDefinitionData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionFollowingText] = stringPhraseBuilder.ToString();
                        }
                        if (stringWordBuilder.Length > 0)
                        {
                            termDefinitionData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionPrecedingText] = stringWordBuilder.ToString();
                        }
                        // nameof yields the simple class name. That string is the engine key these
                        // pattern preferences are filed under.
                        returnValue.AddMicroEnginePreferences(nameof(Terms.Definitions.MicroEngineTermsDefinitions), termDefinitionData);
                    }
                }
                else
                {
                    // Without surrounding text, exactly one pattern is produced for the item,
                    // built from brackets and quotes alone.
                    if (bracketOpen != Characters.CharacterNull)
                    {
                        // A chevron is appended as it is and followed by a space. Other brackets
                        // are wrapped in ^< ^>, with a space after the opening one. For example,
                        // SquareBrackets gives a preceding element "^<[^> " and a following
                        // element "^<]^>", before any quotes are added.
                        if (bracketOpen == Characters.ChevronOpen)
                        {
                            stringWordBuilder.Append($"{bracketOpen} ");
                            stringPhraseBuilder.Append($"{bracketClose}");
                        }
                        else
                        {
                            stringWordBuilder.Append($"^<{bracketOpen}^> ");
                            stringPhraseBuilder.Append($"^<{bracketClose}^>");
                        }
                    }
                    if (quoteOpen != Characters.CharacterNull)
                    {
                        stringWordBuilder.Append(quoteOpen);
                        // Same quote placement as in the pair branch: the open quote ends the
                        // preceding element and the close quote starts the following element.
                        stringPhraseBuilder.Insert(0, quoteClose);
                    }

                    PreferenceData termDefinitionData = new PreferenceData()
                    {
                        EngineDataType = EPreferenceDataType.Pattern
                    };
                    AddFontAttributes(textFormatting, termDefinitionData);
                    AddCapitalizedAttributes(capitalization, termDefinitionData);

                    if (stringPhraseBuilder.Length > 0)
                    {
                        termDefinitionData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionFollowingText] = stringPhraseBuilder.ToString();
                    }
                    if (stringWordBuilder.Length > 0)
                    {
                        termDefinitionData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionPrecedingText] = stringWordBuilder.ToString();
                    }
                    returnValue.AddMicroEnginePreferences(nameof(Terms.Definitions.MicroEngineTermsDefinitions), termDefinitionData);
                }
            }
        }

        /// <summary>
        /// Each master list yields one MasterList entry, followed by one MasterListAbbr entry for
        /// each of its abbreviations, all filed under the abbreviations engine. Every abbreviation
        /// entry repeats its list's Id, which is the only link between the entries once they are
        /// flattened.
        /// </summary>
        private static void GetMasterListAbbreviations(List<MasterList> masterLists, PreferencesPlus returnValue)
        {
            if (masterLists != null)
            {
                // typeof(...).Name gives the simple class name, the same form nameof produces for
                // the term-definitions engine.
                string microEngineName = typeof(MicroEngineAbbreviations).Name;

                foreach (MasterList masterList in masterLists)
                {
                    //Create Master List object:
                    PreferenceData masterListData = new PreferenceData()
                    {
                        EngineDataType = EPreferenceDataType.MasterList,
                        PreferenceDataElementsByElementType =
                        {
                            [EPreferenceElementType.MasterListId] = masterList.Id.ToString(),
                            [EPreferenceElementType.MasterListName] = masterList.Name,
                            [EPreferenceElementType.QcMinimumAbbrOccurCount] = masterList.MinimumAbbrOccurCount.ToString()
                        }
                    };
                    // The list entry is added before its abbreviations, so each abbreviation
                    // follows the list it belongs to in insertion order.
                    returnValue.AddMicroEnginePreferences(microEngineName, masterListData);

                    //Add master list's abbreviations:
                    foreach (MasterListAbbreviation maListAbbr in masterList.Abbreviations)
                    {
                        // LoaRule is stored under TableQcRule and ExpandRule under UsageQcRule,
                        // both as their ToString text.
                        PreferenceData maListAbbrPd = new PreferenceData()
                        {
                            EngineDataType = EPreferenceDataType.MasterListAbbr,
                            PreferenceDataElementsByElementType =
                            {
                                [EPreferenceElementType.MasterListId] = masterList.Id.ToString(),
                                [EPreferenceElementType.AbbreviatedForm] = maListAbbr.AbbreviatedForm,
                                [EPreferenceElementType.ExpandedForm] = maListAbbr.ExpandedForm,
                                [EPreferenceElementType.TableQcRule] = maListAbbr.LoaRule.ToString(),
                                [EPreferenceElementType.UsageQcRule] = maListAbbr.ExpandRule.ToString()
                            }
                        };

                        returnValue.AddMicroEnginePreferences(microEngineName, maListAbbrPd);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the three-level hierarchy of list, group and phrase into separate entries under
        /// the improper-phrases engine, added parent first. Group entries carry the list Id and the
        /// group Id; phrase entries carry the group Id and the phrase Id but not the list Id.
        /// </summary>
        private static void GetPhraseSettings(List<PhraseGroupListSetting> phraseGroupLists, PreferencesPlus returnValue)
        {
            if (phraseGroupLists != null)
            {
                string microEngineName = typeof(MicroEngineImproperPhrases).Name;
                foreach (PhraseGroupListSetting phraseGroupSetting in phraseGroupLists)
                {
                    PreferenceData phraseGroupListObject = new PreferenceData()
                    {
                        EngineDataType = EPreferenceDataType.PhraseGroupList,
                        PreferenceDataElementsByElementType =
                        {
                            [EPreferenceElementType.PhraseListId] = phraseGroupSetting.Id.ToString(),
                            [EPreferenceElementType.PhraseListName] = phraseGroupSetting.Name
                        }
                    };
                    returnValue.AddMicroEnginePreferences(microEngineName, phraseGroupListObject);

                    // A list with no group settings produces only its list entry.
                    if (phraseGroupSetting.PhraseGroupSettings != null)
                    {
                        foreach (PhraseGroupSetting phraseGroup in phraseGroupSetting.PhraseGroupSettings)
                        {
                            PreferenceData phraseGroupObject = new PreferenceData()
                            {
                                EngineDataType = EPreferenceDataType.PhraseGroup,
                                PreferenceDataElementsByElementType =
                                {
                                    [EPreferenceElementType.PhraseListId] = phraseGroupSetting.Id.ToString(),
                                    [EPreferenceElementType.PhraseGroupId] = phraseGroup.Id.ToString(),
                                    [EPreferenceElementType.PhraseGroupSettings] = phraseGroup.Settings.ToString()
                                }
                            };
                            returnValue.AddMicroEnginePreferences(microEngineName, phraseGroupObject);

                            // Each phrase is stored with its value and its IsProper flag as text,
                            // keyed back to its group through PhraseGroupId.
                            foreach (PhraseValueSetting phraseValue in phraseGroup.Phrases)
                            {
                                PreferenceData phraseObject = new PreferenceData()
                                {
                                    EngineDataType = EPreferenceDataType.PhraseValue,
                                    PreferenceDataElementsByElementType =
                                    {
                                        [EPreferenceElementType.PhraseGroupId] = phraseGroup.Id.ToString(),
                                        [EPreferenceElementType.PhraseId] = phraseValue.Id.ToString(),
                                        [EPreferenceElementType.PhraseValue] = phraseValue.Value,
                                        [EPreferenceElementType.PhraseIsProper] = phraseValue.IsProper.ToString()
                                    }
                                };
                                returnValue.AddMicroEnginePreferences(microEngineName, phraseObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Complete items come first, then the split-up single texts. For example, items [P1],
        /// [F1], [P2] and [P3+F3] give preceding {P1, P2} and following {F1}. The total is 3, which
        /// is at most 10, so the result is [P3+F3], [P1,F1], [P2,F1]. With 6 preceding and 5
        /// following texts the total is 11, so the 30 combinations are not built. The result is 6
        /// preceding-only entries and then 5 following-only entries.
        /// </summary>
        private static List<DefinedTermFormatTotalText> CreatePairPatterns(List<DefinedTermFormatTotalText> surroundingTexts)
        {
            //It doesn't matter what kind of surrounding text we have (preceding, following, both), first we want to break it
            //into distinct pairs. Each pair should contain either one preceding, 1 following, or 1 preceding and 1 following
            List<DefinedTermFormatTotalText> returnValue = new List<DefinedTermFormatTotalText>();

            // Null or empty input gives an empty list. GetTermDefinitionsFormats only calls this
            // when the list has entries.
            if (surroundingTexts != null && surroundingTexts.Count > 0)
            {
                List<DefinedTermFormatText> precedingTexts = new List<DefinedTermFormatText>();
                List<DefinedTermFormatText> followingTexts = new List<DefinedTermFormatText>();

                SplitSurroundingTexts(surroundingTexts, returnValue, precedingTexts, followingTexts);
                // Cross-pairing happens only when both kinds exist and there are no more than 10
                // single texts in total; otherwise each text becomes an entry on its own.
                if (precedingTexts.Count > 0 && followingTexts.Count > 0)
                {
                    if (precedingTexts.Count + followingTexts.Count <= 10)
                    {
                        MergePrecedingAndFollowingTexts(precedingTexts, followingTexts, returnValue);
                    }
                    else
                    {
                        ProcessPrecedingTexts(precedingTexts, returnValue);
                        ProcessFollowingTexts(followingTexts, returnValue);
                    }
                }
                else if (precedingTexts.Count > 0)
                {
                    ProcessPrecedingTexts(precedingTexts, returnValue);
                }
                else if (followingTexts.Count > 0)
                {
                    ProcessFollowingTexts(followingTexts, returnValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Sorts each item by the non-empty texts it holds. An item with both kinds goes to
        /// bothTexts as the original object, including any empty or other-typed entries. An item
        /// with one kind contributes only that text entry, and an item with neither is dropped.
        /// Within one item, the last non-empty text of each type is the one kept.
        /// </summary>
        private static void SplitSurroundingTexts(List<DefinedTermFormatTotalText> surroundingTexts, List<DefinedTermFormatTotalText> bothTexts, List<DefinedTermFormatText> precedingTexts, List<DefinedTermFormatText> followingTexts)
        {
            //Based on whether we have both, preceding, or following texts in a single item we want to capture different item types
            foreach (DefinedTermFormatTotalText eachText in surroundingTexts)
            {
                DefinedTermFormatText precedingText = null;
                DefinedTermFormatText followingText = null;

                foreach (DefinedTermFormatText singleText in eachText.Text)
                {
                    ETextType typeOfText = singleText.TextType;
                    switch (typeOfText)
                    {
                        case ETextType.Preceding:
                            if (!string.IsNullOrEmpty(singleText.Text))
                            {
                                precedingText = singleText;
                            }
                            break;
                        case ETextType.Following:
                            if (!string.IsNullOrEmpty(singleText.Text))
                            {
                                followingText = singleText;
                            }
                            break;
                        default:
                            break;
                    }
                }
                if (precedingText != null && followingText != null)
                {
                    bothTexts.Add(eachText);
                }
                else if (precedingText != null)
                {
                    precedingTexts.Add(precedingText);
                }
                else if (followingText != null)
                {
                    followingTexts.Add(followingText);
                }
            }
        }

        /// <summary>
        /// Appends the full cross product in preceding-major order, so 2 preceding and 3 following
        /// texts give 6 pairs: P1F1, P1F2, P1F3, P2F1, P2F2, P2F3. The same text objects are shared
        /// by reference across several pairs.
        /// </summary>
        private static void MergePrecedingAndFollowingTexts(List<DefinedTermFormatText> precedingTexts, List<DefinedTermFormatText> followingTexts, List<DefinedTermFormatTotalText> bothTexts)
        {
            //Now that we have no complete items with both, we will create the pairs of preceding and following to add in with the complete items
            foreach (DefinedTermFormatText preText in precedingTexts)
            {
                foreach (DefinedTermFormatText folText in followingTexts)
                {
                    DefinedTermFormatTotalText precedingFollowingCombo = new DefinedTermFormatTotalText
                    {
                        Text = new List<DefinedTermFormatText>()
                        {
                            preText, folText
                        }
                    };
                    bothTexts.Add(precedingFollowingCombo);
                }
            }
        }

        /// <summary>
        /// Wraps each following text as a single-entry item, appended after whatever bothTexts
        /// already holds.
        /// </summary>
        private static void ProcessFollowingTexts(List<DefinedTermFormatText> followingTexts, List<DefinedTermFormatTotalText> bothTexts)
        {
            foreach (DefinedTermFormatText folText in followingTexts)
            {
                DefinedTermFormatTotalText followingCombo = new DefinedTermFormatTotalText
                {
                    Text = new List<DefinedTermFormatText>() { folText }
                };
                bothTexts.Add(followingCombo);
            }
        }

        /// <summary>
        /// Wraps each preceding text as a single-entry item, appended after whatever bothTexts
        /// already holds.
        /// </summary>
        private static void ProcessPrecedingTexts(List<DefinedTermFormatText> precedingTexts, List<DefinedTermFormatTotalText> bothTexts)
        {
            foreach (DefinedTermFormatText preText in precedingTexts)
            {
                DefinedTermFormatTotalText precedingCombo = new DefinedTermFormatTotalText
                {
                    Text = new List<DefinedTermFormatText>()
                    {
                        preText
                    }
                };
                bothTexts.Add(precedingCombo);
            }
        }

        /// <summary>
        /// Tests each flag separately, so a combined value such as Bold and Italic adds both the
        /// "B" and the "I" elements. A value with none of the three flags adds nothing.
        /// </summary>
        private static void AddFontAttributes(ETextFormatting textFormatting, PreferenceData preferenceData)
        {
            if (((int)textFormatting & (int)ETextFormatting.Bold) == (int)ETextFormatting.Bold)
            {
                preferenceData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionBold] = "B";
            }
            if (((int)textFormatting & (int)ETextFormatting.Italic) == (int)ETextFormatting.Italic)
            {
                preferenceData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionItalic] = "I";
            }
            if (((int)textFormatting & (int)ETextFormatting.Underline) == (int)ETextFormatting.Underline)
            {
                preferenceData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionUnderline] = "U";
            }
        }

        /// <summary>
        /// At most one capitalization element is set. ECapitalization.None maps to the lowercase
        /// element "Lo", and any value other than the three listed adds nothing.
        /// </summary>
        private static void AddCapitalizedAttributes(ECapitalization textCapitalization, PreferenceData preferenceData)
        {
            if (textCapitalization == ECapitalization.Capitalized)
            {
                preferenceData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionCapitalized] = "Cap";
            }
            else if (textCapitalization == ECapitalization.UpperCase)
            {
                preferenceData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionUppercase] = "Up";
            }
            else if (textCapitalization == ECapitalization.None)
            {
                preferenceData.PreferenceDataElementsByElementType[EPreferenceElementType.DefinitionLowercase] = "Lo";
            }
        }

        #endregion
    }
}
