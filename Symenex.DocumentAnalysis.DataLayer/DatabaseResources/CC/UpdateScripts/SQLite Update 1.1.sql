-- Default data of the document analysis store: lookups, tile sets with their tiles and groups, the engines each
-- tile set runs (EXE_MAPS, in run order), and the 'DEFAULT' profile's settings. Group names are the GroupNameId
-- and engine names the EngineName of MicroEngineGroupNames (Core.Common); EXE_MAPS names are engine class names.

-- Lookups
INSERT INTO ResourceTypes (Id, ResourceTypeName) VALUES (1, 'Recognize'), (2, 'Ignore');
INSERT INTO Categories (Id, CategoryName) VALUES (1, 'CompanyName'), (2, 'PersonsName'), (3, 'PersonsNameUser'), (4, 'WorldLocation'),
    (5, 'Miscellaneous'), (6, 'ReferenceExternalUser'), (7, 'Abbreviation'), (8, 'ImproperPhrase'), (9, 'Dates'), (10, 'Currency');
INSERT INTO DefinedTermDescriptionGroups (Id, Description) VALUES (1, 'Quotes'), (2, 'Brackets'), (3, 'Formats'), (4, 'Capitalization'),
    (5, 'PrecedingText'), (6, 'FollowingText');
INSERT INTO Sorts (Id, SortName) VALUES (1, 'Document'), (2, 'Text'), (3, 'ByRiskThenOccurrence');
INSERT INTO RiskObjectToCounts (Id, ObjectToCount) VALUES (1, 'OCCURRENCE'), (2, 'Parent'), (3, 'Child');
INSERT INTO RiskTypes (Id, Type) VALUES (1, 'Critical'), (2, 'Error'), (3, 'Warning'), (4, 'Info');

-- Tiles (TileName is the ETileName resource key the engine localizes; a missing graphic file gives an empty image). TileAbbreviation is
-- the tile id the add-ins open: the tags of the add-in's ribbon (026 RibbonXml) and of ContractCompanionModule.GetTileID (020).
INSERT INTO Graphics (Id, FileName, FileId) VALUES (1, 'tDefinitions', 1), (2, 'tDefinedTermChecker', 2), (3, 'tAbbreviations', 3),
    (4, 'tQualityCheck', 4), (5, 'tCrossReferenceChecker', 5), (6, 'tNumberingIssues', 6), (7, 'tTableOfAuth', 7), (8, 'tRelatedDocs', 8),
    (9, 'tSpecifics', 9), (10, 'tEditingMistakes', 10), (11, 'tTermRisks', 11), (12, 'tPhraseIssues', 12), (13, 'tIncompleteItems', 13),
    (14, 'tRiskAssessment', 14), (15, 'tReferences', 15), (16, 'tCommonTerms', 16), (17, 'tAllAbbreviations', 17), (18, 'tEditingMistakesAbbr', 18);
INSERT INTO Tiles (Id, TileName, SortId, GraphicsId, Type, SortOrder, TileIndex, ShowSeverity, TileAbbreviation, SortWarningsFirst, VisibleOnDashboard, ShowBackButton) VALUES
    (1, 'tDefinitions', 2, 1, 'Info', 'Asc', '1', 0, 'TD', 0, 1, 1),
    (2, 'tDefinedTermChecker', 3, 2, 'Percentage', 'Asc', '2', 1, 'TDTC', 1, 1, 1),
    (3, 'tAbbreviations', 2, 3, 'Abbreviations', 'Asc', '3', 0, 'TAB', 0, 1, 1),
    (4, 'tQualityCheck', 3, 4, 'Percentage', 'Asc', '4', 1, 'TQC', 1, 1, 1),
    (5, 'tCrossReferenceChecker', 3, 5, 'Percentage', 'Asc', '5', 1, 'TCRC', 1, 1, 1),
    (6, 'tNumberingIssues', 1, 6, 'Percentage', 'Asc', '6', 1, 'TN', 1, 1, 1),
    (7, 'tTableOfAuth', 1, 7, 'Info', 'Asc', '7', 0, 'TTOA', 0, 1, 1),
    (8, 'tRelatedDocs', 1, 8, 'Info', 'Asc', '8', 0, 'TRD', 0, 1, 1),
    (9, 'tSpecifics', 2, 9, 'Info', 'Asc', '9', 0, 'TS', 0, 1, 1),
    (10, 'tEditingMistakes', 3, 10, 'Percentage', 'Asc', '10', 1, 'TEM', 1, 1, 1),
    (11, 'tTermRisks', 3, 11, 'Percentage', 'Asc', '11', 1, 'TDT', 1, 1, 1),
    (12, 'tPhraseIssues', 3, 12, 'Percentage', 'Asc', '12', 1, 'TP', 1, 1, 1),
    (13, 'tIncompleteItems', 1, 13, 'Percentage', 'Asc', '13', 1, 'TII', 1, 1, 1),
    (14, 'tRiskAssessment', 3, 14, 'Risk', 'Asc', '0', 1, 'TRA', 1, 1, 0),
    (15, 'tReferences', 1, 15, 'Info', 'Asc', '15', 0, 'TR', 0, 1, 1),
    (16, 'tCommonTerms', 2, 16, 'Info', 'Asc', '16', 0, 'TCT', 0, 1, 1),
    (17, 'tAllAbbreviations', 2, 17, 'Abbreviations', 'Asc', '17', 0, 'TABB', 0, 1, 1),
    (18, 'tEditingMistakesAbbr', 3, 18, 'Percentage', 'Asc', '18', 1, 'TEMA', 1, 1, 1),
    (19, 'tIncompleteItems', 1, 13, 'Percentage', 'Asc', '19', 1, 'TIIA', 1, 1, 1);

INSERT INTO TileCollections (Id, TileSetId, Description) VALUES (1, 'CONTRACTS', 'Contracts'), (2, 'CONTRACTS_SIMPLE', 'Contracts (simple)'),
    (3, 'LITIGATION', 'Litigation'), (4, 'ABBREVIATIONS', 'Abbreviations');
-- No engine runs final checks: no tile has the ribbon's TFC.
INSERT INTO TileCollection_Tile (TileCollectionId, TileId) VALUES
    (1, 1), (1, 2), (1, 3), (1, 4), (1, 5), (1, 6), (1, 7), (1, 8), (1, 9), (1, 10), (1, 11), (1, 12), (1, 13), (1, 14), (1, 15), (1, 16), (1, 17),
    (2, 1), (2, 2), (2, 5), (2, 6), (2, 9), (2, 11), (2, 14), (2, 15),
    (3, 1), (3, 2), (3, 3), (3, 5), (3, 7), (3, 9), (3, 10), (3, 11), (3, 12), (3, 14), (3, 15),
    (4, 3), (4, 4), (4, 17), (4, 18), (4, 19);

-- Groups: the result groups a tile shows (AllowForget on the issue groups)
INSERT INTO Groups (Id, GroupName, EngineName, AllowForget, DoubleHighlight) VALUES
    (1, 'TermDefinitionInLine', 'MicroEngineTermsDefinitions', 0, 0),
    (2, 'TermDefinitionSectionTable', 'MicroEngineTermsDefinitions', 0, 0),
    (3, 'TermDefinitionDuplicatedTerms', 'MicroEngineDuplicatedTerms', 1, 0),
    (4, 'TermDefinitionDefinedNotUsed', 'MicroEngineTermsDefinedNotUsed', 1, 0),
    (5, 'TermDefinitionUsedBeforeDefined', 'MicroEngineTermsUsedBeforeDefined', 1, 0),
    (6, 'TermDefinitionOutOfAlphabeticalOrder', 'MicroEngineOutOfAlphabeticalOrder', 1, 0),
    (7, 'TermDefinitionUsedNotDefined', 'MicroEngineTermsUsedButNotDefined', 1, 0),
    (8, 'Abbreviation', 'MicroEngineAbbreviations', 0, 0),
    (9, 'AbbreviationDefinitionLoa', 'MicroEngineAbbreviations', 0, 0),
    (10, 'AbbreviationDefinitionMasterList', 'MicroEngineAbbreviations', 0, 0),
    (11, 'AbbreviationQCShouldBeExpanded', 'MicroEngineAbbreviations', 1, 0),
    (12, 'AbbreviationQCUnknown', 'MicroEngineAbbreviations', 1, 0),
    (13, 'AbbreviationQCInconsistentDefinition', 'MicroEngineAbbreviations', 1, 0),
    (14, 'AbbreviationQCDuplicateDefinition', 'MicroEngineAbbreviations', 1, 0),
    (15, 'SectionReferences', 'MicroEngineSectionReferences', 0, 0),
    (16, 'AmbiguousSectionReferences', 'MicroEngineAmbiguousSectionReferences', 1, 0),
    (17, 'SectionReferencesNotFound', 'MicroEngineSectionReferencesNotFound', 1, 0),
    (18, 'ExternalDocumentReferences', 'MicroEngineExternalDocumentReferences', 0, 0),
    (19, 'NumberingInconsistentNonStartingValue', 'MicroEngineNumberingInconsistentNonStartingValue', 1, 0),
    (20, 'NumberingInconsistentOutOfOrder', 'MicroEngineNumberingInconsistentOutOfOrder', 1, 0),
    (21, 'NumberingInconsistentRepeated', 'MicroEngineNumberingInconsistentRepeated', 1, 0),
    (22, 'NumberingInconsistentSkippedValue', 'MicroEngineNumberingInconsistentSkippedValue', 1, 0),
    (23, 'CitationReferencesUs', 'MicroEngineDetectUsCitations', 0, 0),
    (24, 'CitationReferencesUk', 'MicroEngineDetectUkCitations', 0, 0),
    (25, 'LegislationReferencesUs', 'MicroEngineDetectUsExtendedLegislations', 0, 0),
    (26, 'LegislationReferencesUk', 'MicroEngineDetectUkExtendedLegislations', 0, 0),
    (27, 'UsAddresses', 'MicroEngineUsAddresses', 0, 0),
    (28, 'UkAddress', 'MicroEngineUkAddress', 0, 0),
    (29, 'AusAddress', 'MicroEngineAusAddress', 0, 0),
    (30, 'CaAddress', 'MicroEngineCaAddress', 0, 0),
    (31, 'NzAddress', 'MicroEngineNzAddress', 0, 0),
    (32, 'Dates', 'MicroEngineDates', 0, 0),
    (33, 'Currency', 'MicroEngineCurrency', 0, 0),
    (34, 'CompanyName', 'MicroEngineCompanyName', 0, 0),
    (35, 'PersonsName', 'MicroEnginePersonsName', 0, 0),
    (36, 'PhoneNumber', 'MicroEnginePhoneNumber', 0, 0),
    (37, 'Email', 'MicroEngineSocialEmailUkHealth', 0, 0),
    (38, 'WrittenNumber', 'MicroEngineDetectWrittenNumbers', 0, 0),
    (39, 'EditingMistakesDuplicate', 'MicroEngineEditingMistakes', 1, 0),
    (40, 'EditingMistakesMissing', 'MicroEngineEditingMistakes', 1, 0),
    (41, 'EditingMistakesSpacing', 'MicroEngineEditingMistakes', 1, 0),
    (42, 'EditingMistakesTypo', 'MicroEngineEditingMistakes', 1, 0),
    (43, 'EditingMistakesHyphenation', 'MicroEngineEditingMistakes', 1, 0),
    (44, 'EditingMistakesInconsistent', 'MicroEngineEditingMistakes', 1, 0),
    (45, 'ImproperPhraseQCReplace', 'MicroEngineImproperPhrases', 1, 0),
    (46, 'ImproperPhraseQCReview', 'MicroEngineImproperPhrases', 1, 0),
    (47, 'InconsistentPhrase', 'MicroEngineInconsistentPhrases', 1, 0),
    (48, 'InconsistentCase', 'MicroEngineInconsistentPhrases', 1, 0),
    (49, 'IncompleteItemBracketed', 'MicroEngineIncompleteItems', 1, 0),
    (50, 'IncompleteItemHighlight', 'MicroEngineIncompleteItems', 1, 0),
    (51, 'IncompleteItemFieldUnderscore', 'MicroEngineIncompleteItems', 1, 0),
    (52, 'TermDefinitionDefinedNotUsed', 'MicroEngineRisk', 0, 0),
    (53, 'TermDefinitionUsedNotDefined', 'MicroEngineRisk', 0, 0),
    (54, 'SectionReferencesNotFound', 'MicroEngineRisk', 0, 0),
    (55, 'EditingMistakesTypo', 'MicroEngineRisk', 0, 0),
    (56, 'ImproperPhraseQCReplace', 'MicroEngineRisk', 0, 0),
    (57, 'IncompleteItemBracketed', 'MicroEngineRisk', 0, 0),
    (58, 'CitationReferencesAus', 'MicroEngineDetectAusCitations', 0, 0), (59, 'CitationReferencesCa', 'MicroEngineDetectCaCitations', 0, 0),
    (60, 'CitationReferencesNz', 'MicroEngineDetectNzCitations', 0, 0), (61, 'LegislationReferencesAus', 'MicroEngineDetectAusExtendedLegislations', 0, 0),
    (62, 'LegislationReferencesCa', 'MicroEngineDetectCaExtendedLegislations', 0, 0), (63, 'LegislationReferencesNz', 'MicroEngineDetectNzExtendedLegislations', 0, 0),
    (64, 'SectionReferences', 'MicroEngineReferences', 0, 0), (65, 'AmbiguousSectionReferences', 'MicroEngineReferences', 1, 0),
    (66, 'SectionReferencesNotFound', 'MicroEngineReferences', 1, 0), (67, 'ReferenceExternalDocument', 'MicroEngineReferences', 0, 0),
    (68, 'TermDefinitionInconsistentCapitalization', 'MicroEngineInconsistentCapitalization', 1, 0),
    (69, 'EditingMistakesWrittenNumber', 'MicroEngineEditingMistakes', 1, 0),
    (70, 'Holiday', 'MicroEngineDetectHolidays', 0, 0), (71, 'Culture', 'MicroEngineDetectCultures', 0, 0),
    (72, 'PolicyStandard', 'MicroEngineDetectPoliciesAndStandards', 0, 0), (73, 'Miscellaneous', 'MicroEngineMiscellaneous', 0, 0),
    (74, 'WorldLanguage', 'MicroEngineDetectWorldLanguages', 0, 0);
-- Defined terms (TD), the defined term checker (TDTC), the terms used but not defined, defined but not used or inconsistently
-- capitalized (TDT, "indefinite terms": the add-in's active drafting reads them there), cross references with citations and
-- legislation (TR), the cross reference checker (TCRC), references to other documents (TRD), specifics with addresses (TS), common
-- terms (TCT), editing mistakes with written numbers that disagree with their figures (TEM, and TEMA of the abbreviations tile set),
-- improper and inconsistent phrases (TP), incomplete items (TII, TIIA) and the abbreviation tiles (TAB, TABB, TQC).
INSERT INTO Tile_Group (TileId, GroupId) VALUES
    (1, 1), (1, 2), (2, 3), (2, 4), (2, 5), (2, 6), (2, 7), (2, 68), (3, 8), (3, 9), (3, 10), (4, 11), (4, 12), (4, 13), (4, 14),
    (5, 16), (5, 17), (5, 65), (5, 66), (6, 19), (6, 20), (6, 21), (6, 22), (7, 23), (7, 24), (7, 25), (7, 26),
    (8, 18), (8, 67), (9, 27), (9, 28), (9, 29), (9, 30), (9, 31), (9, 32), (9, 33), (9, 34), (9, 35), (9, 36), (9, 37), (9, 38),
    (10, 39), (10, 40), (10, 41), (10, 42), (10, 43), (10, 44), (10, 69), (11, 7), (11, 4), (11, 68),
    (12, 45), (12, 46), (12, 47), (12, 48), (13, 49), (13, 50), (13, 51),
    (14, 52), (14, 53), (14, 54), (14, 55), (14, 56), (14, 57),
    (7, 58), (7, 59), (7, 60), (7, 61), (7, 62), (7, 63),
    (15, 15), (15, 16), (15, 17), (15, 18), (15, 64), (15, 65), (15, 66), (15, 67), (15, 23), (15, 24), (15, 25), (15, 26),
    (15, 58), (15, 59), (15, 60), (15, 61), (15, 62), (15, 63),
    (16, 38), (16, 70), (16, 71), (16, 72), (16, 73), (16, 74), (17, 8), (17, 9), (17, 10),
    (18, 39), (18, 40), (18, 41), (18, 42), (18, 43), (18, 44), (18, 69), (19, 49), (19, 50), (19, 51);
-- Risk rule of the issue groups (groups without a row count every occurrence as critical, in the total)
INSERT INTO GroupRisks (GroupId, RiskObjectToCount, RiskType, RiskCorrection, InTotal) VALUES
    (3, 1, 2, 0, 1), (4, 1, 3, 0, 1), (5, 1, 3, 0, 1), (6, 1, 4, 0, 1), (7, 1, 2, 0, 1), (11, 1, 3, 0, 1), (12, 1, 3, 0, 1), (13, 1, 2, 0, 1),
    (14, 1, 2, 0, 1), (16, 1, 3, 0, 1), (17, 1, 2, 0, 1), (19, 1, 3, 0, 1), (20, 1, 2, 0, 1), (21, 1, 2, 0, 1), (22, 1, 3, 0, 1),
    (39, 1, 2, 0, 1), (40, 1, 3, 0, 1), (41, 1, 4, 0, 1), (42, 1, 2, 0, 1), (43, 1, 4, 0, 1), (44, 1, 3, 0, 1), (45, 1, 3, 0, 1),
    (46, 1, 4, 0, 1), (47, 1, 3, 0, 1), (48, 1, 4, 0, 1), (49, 1, 2, 0, 1), (50, 1, 2, 0, 1), (51, 1, 2, 0, 1),
    (65, 1, 3, 0, 1), (66, 1, 2, 0, 1), (68, 1, 3, 0, 1), (69, 1, 3, 0, 1);

-- Engines each tile set runs, in order: detectors, then checks over their results, then localization, the final result
-- set, ignore rules, risk and post processing.
INSERT INTO EXE_MAPS (TileSetId, Dep_EngineName, "Order") VALUES
    ('CONTRACTS', 'MicroEngineCategoryMarker', 1), ('CONTRACTS', 'MicroEngineDates', 2), ('CONTRACTS', 'MicroEngineCompanyName', 3),
    ('CONTRACTS', 'MicroEngineCurrency', 4), ('CONTRACTS', 'MicroEnginePersonsName', 5), ('CONTRACTS', 'MicroEngineUsAddresses', 6),
    ('CONTRACTS', 'MicroEngineDetectHolidays', 6), ('CONTRACTS', 'MicroEngineDetectCultures', 6), ('CONTRACTS', 'MicroEngineDetectPoliciesAndStandards', 6),
    ('CONTRACTS', 'MicroEngineMiscellaneous', 6), ('CONTRACTS', 'MicroEngineDetectWorldLanguages', 6),
    ('CONTRACTS', 'MicroEngineDetectRawNumbering', 7), ('CONTRACTS', 'MicroEngineSectionHeadings', 8), ('CONTRACTS', 'MicroEngineTypedToc', 9),
    ('CONTRACTS', 'MicroEngineTypedList', 10), ('CONTRACTS', 'MicroEngineUkAddress', 11), ('CONTRACTS', 'MicroEngineAusAddress', 12),
    ('CONTRACTS', 'MicroEngineCaAddress', 13), ('CONTRACTS', 'MicroEngineNzAddress', 14), ('CONTRACTS', 'MicroEngineTermsDefinitions', 15),
    ('CONTRACTS', 'MicroEngineTermsInstances', 16), ('CONTRACTS', 'MicroEngineSectionReferences', 17), ('CONTRACTS', 'MicroEngineDetectNameOfTheCase', 18),
    ('CONTRACTS', 'MicroEngineDetectUsLegislations', 19), ('CONTRACTS', 'MicroEngineDetectUsExtendedLegislations', 20),
    ('CONTRACTS', 'MicroEngineDetectUkLegislations', 21), ('CONTRACTS', 'MicroEngineDetectUkExtendedLegislations', 22),
    ('CONTRACTS', 'MicroEngineDetectAusLegislations', 22), ('CONTRACTS', 'MicroEngineDetectAusExtendedLegislations', 22),
    ('CONTRACTS', 'MicroEngineDetectCaLegislations', 22), ('CONTRACTS', 'MicroEngineDetectCaExtendedLegislations', 22), ('CONTRACTS', 'MicroEngineDetectNzLegislations', 22),
    ('CONTRACTS', 'MicroEngineDetectNzExtendedLegislations', 22), ('CONTRACTS', 'MicroEngineDetectAusCitations', 22), ('CONTRACTS', 'MicroEngineDetectCaCitations', 22),
    ('CONTRACTS', 'MicroEngineDetectNzCitations', 22),
    ('CONTRACTS', 'MicroEngineDetectReporter', 23), ('CONTRACTS', 'MicroEngineDetectUsCitations', 23), ('CONTRACTS', 'MicroEngineDetectUkCitations', 24),
    ('CONTRACTS', 'MicroEngineDetectWrittenNumbers', 25), ('CONTRACTS', 'MicroEngineDuplicatedTerms', 26), ('CONTRACTS', 'MicroEngineEnforceRecognize', 27),
    ('CONTRACTS', 'MicroEngineOutOfAlphabeticalOrder', 28), ('CONTRACTS', 'MicroEnginePhoneNumber', 29), ('CONTRACTS', 'MicroEngineSocialEmailUkHealth', 30),
    ('CONTRACTS', 'MicroEngineImproperPhrases', 31), ('CONTRACTS', 'MicroEngineEditingMistakes', 32), ('CONTRACTS', 'MicroEngineOxfordComma', 32), ('CONTRACTS', 'MicroEngineReferences', 33),
    ('CONTRACTS', 'MicroEngineAbbreviations', 34), ('CONTRACTS', 'MicroEngineTermsUsedButNotDefined', 35), ('CONTRACTS', 'MicroEngineIncompleteItems', 36),
    ('CONTRACTS', 'MicroEngineInconsistentPhrases', 37), ('CONTRACTS', 'MicroEngineSemanticGovernor', 38), ('CONTRACTS', 'MicroEngineTermsUsedBeforeDefined', 39),
    ('CONTRACTS', 'MicroEngineFalseDefinitionDetection', 40), ('CONTRACTS', 'MicroEngineTermsDefinedNotUsed', 41), ('CONTRACTS', 'MicroEngineLocalizeResults', 42),
    ('CONTRACTS', 'MicroEngineLocalizeTiles', 43), ('CONTRACTS', 'MicroEngineGenerateFinalResultsSet', 44), ('CONTRACTS', 'MicroEngineEnforceIgnore', 45),
    ('CONTRACTS', 'MicroEngineRisk', 46), ('CONTRACTS', 'MicroEnginePostProcessing', 47),

    ('CONTRACTS_SIMPLE', 'MicroEngineCategoryMarker', 1), ('CONTRACTS_SIMPLE', 'MicroEngineDates', 2), ('CONTRACTS_SIMPLE', 'MicroEngineCompanyName', 3),
    ('CONTRACTS_SIMPLE', 'MicroEngineCurrency', 4), ('CONTRACTS_SIMPLE', 'MicroEnginePersonsName', 5), ('CONTRACTS_SIMPLE', 'MicroEngineUsAddresses', 6),
    ('CONTRACTS_SIMPLE', 'MicroEngineDetectRawNumbering', 7), ('CONTRACTS_SIMPLE', 'MicroEngineSectionHeadings', 8),
    ('CONTRACTS_SIMPLE', 'MicroEngineTermsDefinitions', 9), ('CONTRACTS_SIMPLE', 'MicroEngineTermsInstances', 10),
    ('CONTRACTS_SIMPLE', 'MicroEngineSectionReferences', 11), ('CONTRACTS_SIMPLE', 'MicroEngineDetectWrittenNumbers', 12),
    ('CONTRACTS_SIMPLE', 'MicroEngineDuplicatedTerms', 13), ('CONTRACTS_SIMPLE', 'MicroEngineEnforceRecognize', 14),
    ('CONTRACTS_SIMPLE', 'MicroEngineOutOfAlphabeticalOrder', 15), ('CONTRACTS_SIMPLE', 'MicroEnginePhoneNumber', 16),
    ('CONTRACTS_SIMPLE', 'MicroEngineSocialEmailUkHealth', 17), ('CONTRACTS_SIMPLE', 'MicroEngineReferences', 18),
    ('CONTRACTS_SIMPLE', 'MicroEngineTermsUsedButNotDefined', 19), ('CONTRACTS_SIMPLE', 'MicroEngineSemanticGovernor', 20),
    ('CONTRACTS_SIMPLE', 'MicroEngineTermsUsedBeforeDefined', 21), ('CONTRACTS_SIMPLE', 'MicroEngineFalseDefinitionDetection', 22),
    ('CONTRACTS_SIMPLE', 'MicroEngineTermsDefinedNotUsed', 23), ('CONTRACTS_SIMPLE', 'MicroEngineLocalizeResults', 24),
    ('CONTRACTS_SIMPLE', 'MicroEngineLocalizeTiles', 25), ('CONTRACTS_SIMPLE', 'MicroEngineGenerateFinalResultsSet', 26),
    ('CONTRACTS_SIMPLE', 'MicroEngineEnforceIgnore', 27), ('CONTRACTS_SIMPLE', 'MicroEngineRisk', 28), ('CONTRACTS_SIMPLE', 'MicroEnginePostProcessing', 29),

    ('LITIGATION', 'MicroEngineCategoryMarker', 1), ('LITIGATION', 'MicroEngineDates', 2), ('LITIGATION', 'MicroEngineCompanyName', 3),
    ('LITIGATION', 'MicroEngineCurrency', 4), ('LITIGATION', 'MicroEnginePersonsName', 5), ('LITIGATION', 'MicroEngineDetectRawNumbering', 6),
    ('LITIGATION', 'MicroEngineSectionHeadings', 7), ('LITIGATION', 'MicroEngineTypedToc', 8), ('LITIGATION', 'MicroEngineTypedList', 9),
    ('LITIGATION', 'MicroEngineTermsDefinitions', 10), ('LITIGATION', 'MicroEngineTermsInstances', 11), ('LITIGATION', 'MicroEngineSectionReferences', 12),
    ('LITIGATION', 'MicroEngineTaCodeReferences', 13), ('LITIGATION', 'MicroEngineDetectNameOfTheCase', 13), ('LITIGATION', 'MicroEngineDetectUsLegislations', 14),
    ('LITIGATION', 'MicroEngineDetectUsExtendedLegislations', 15), ('LITIGATION', 'MicroEngineDetectUkLegislations', 16),
    ('LITIGATION', 'MicroEngineDetectUkExtendedLegislations', 17), ('LITIGATION', 'MicroEngineDetectAusLegislations', 17), ('LITIGATION', 'MicroEngineDetectAusExtendedLegislations', 17),
    ('LITIGATION', 'MicroEngineDetectCaLegislations', 17), ('LITIGATION', 'MicroEngineDetectCaExtendedLegislations', 17), ('LITIGATION', 'MicroEngineDetectNzLegislations', 17),
    ('LITIGATION', 'MicroEngineDetectNzExtendedLegislations', 17), ('LITIGATION', 'MicroEngineDetectAusCitations', 17), ('LITIGATION', 'MicroEngineDetectCaCitations', 17),
    ('LITIGATION', 'MicroEngineDetectNzCitations', 17),
    ('LITIGATION', 'MicroEngineDetectReporter', 18), ('LITIGATION', 'MicroEngineDetectUsCitations', 18),
    ('LITIGATION', 'MicroEngineDetectUkCitations', 19), ('LITIGATION', 'MicroEngineDetectUsLegislationsState', 20),
    ('LITIGATION', 'MicroEngineDetectUsRuleState', 20), ('LITIGATION', 'MicroEngineTypedToa', 20), ('LITIGATION', 'MicroEngineDetectWrittenNumbers', 21),
    ('LITIGATION', 'MicroEngineDuplicatedTerms', 22), ('LITIGATION', 'MicroEngineEnforceRecognize', 23), ('LITIGATION', 'MicroEngineOutOfAlphabeticalOrder', 24),
    ('LITIGATION', 'MicroEngineImproperPhrases', 25), ('LITIGATION', 'MicroEngineEditingMistakes', 26), ('LITIGATION', 'MicroEngineReferences', 27),
    ('LITIGATION', 'MicroEngineAbbreviations', 28), ('LITIGATION', 'MicroEngineTermsUsedButNotDefined', 29), ('LITIGATION', 'MicroEngineSemanticGovernor', 30),
    ('LITIGATION', 'MicroEngineTermsUsedBeforeDefined', 31), ('LITIGATION', 'MicroEngineFalseDefinitionDetection', 32),
    ('LITIGATION', 'MicroEngineTermsDefinedNotUsed', 33), ('LITIGATION', 'MicroEngineLocalizeResults', 34), ('LITIGATION', 'MicroEngineLocalizeTiles', 35),
    ('LITIGATION', 'MicroEngineGenerateFinalResultsSet', 36), ('LITIGATION', 'MicroEngineEnforceIgnore', 37), ('LITIGATION', 'MicroEngineRisk', 38),
    ('LITIGATION', 'MicroEnginePostProcessing', 39),

    ('ABBREVIATIONS', 'MicroEngineCategoryMarker', 1), ('ABBREVIATIONS', 'MicroEngineDetectRawNumbering', 2), ('ABBREVIATIONS', 'MicroEngineSectionHeadings', 3),
    ('ABBREVIATIONS', 'MicroEngineTypedToc', 4), ('ABBREVIATIONS', 'MicroEngineTypedList', 5), ('ABBREVIATIONS', 'MicroEngineTermsDefinitions', 6),
    ('ABBREVIATIONS', 'MicroEngineTermsInstances', 7), ('ABBREVIATIONS', 'MicroEngineEnforceRecognize', 8), ('ABBREVIATIONS', 'MicroEngineEditingMistakes', 8),
    ('ABBREVIATIONS', 'MicroEngineReferences', 9), ('ABBREVIATIONS', 'MicroEngineAbbreviations', 10), ('ABBREVIATIONS', 'MicroEngineIncompleteItems', 10),
    ('ABBREVIATIONS', 'MicroEngineLocalizeResults', 11), ('ABBREVIATIONS', 'MicroEngineLocalizeTiles', 12),
    ('ABBREVIATIONS', 'MicroEngineGenerateFinalResultsSet', 13), ('ABBREVIATIONS', 'MicroEngineEnforceIgnore', 14), ('ABBREVIATIONS', 'MicroEngineRisk', 15),
    ('ABBREVIATIONS', 'MicroEnginePostProcessing', 16);

-- The 'DEFAULT' profile: what a user without settings of their own gets
INSERT INTO Profiles (Guid, UserId, FirmId, CreatedDateTime, ModifiedDateTime) VALUES ('DEFAULT', NULL, NULL, datetime('now'), datetime('now'));
-- Role words that name-detection would otherwise report as names
INSERT INTO Resources (ProfileId, CategoryId, ResourceTypeId, Value, CreatedDateTime, ModifiedDateTime) VALUES
    ('DEFAULT', 2, 2, 'Buyer', datetime('now'), datetime('now')), ('DEFAULT', 2, 2, 'Seller', datetime('now'), datetime('now')),
    ('DEFAULT', 1, 2, 'Company', datetime('now'), datetime('now'));
-- Defined term formats: ("Term") in bold, "Term" means, ("Term") and (the "Term")
INSERT INTO DefinedTermFormats (Id, ProfileId, CreatedDate) VALUES (1, 'DEFAULT', datetime('now')), (2, 'DEFAULT', datetime('now')),
    (3, 'DEFAULT', datetime('now')), (4, 'DEFAULT', datetime('now'));
INSERT INTO DefinedTermFormatValues (DefinedTermId, GroupId, Value, CreatedDateTime) VALUES
    (1, 1, 'Double', datetime('now')), (1, 2, 'Parenthesis', datetime('now')), (1, 3, 'Bold', datetime('now')), (1, 4, 'Capitalized', datetime('now')),
    (2, 1, 'Double', datetime('now')), (2, 4, 'Capitalized', datetime('now')), (2, 6, 'means', datetime('now')),
    (3, 1, 'Double', datetime('now')), (3, 2, 'Parenthesis', datetime('now')), (3, 4, 'Capitalized', datetime('now')),
    (4, 1, 'Double', datetime('now')), (4, 2, 'Parenthesis', datetime('now')), (4, 4, 'Capitalized', datetime('now')), (4, 5, 'the', datetime('now'));
-- Phrase groups: a group with a proper phrase suggests it for the others; a group without one flags its phrases for review
INSERT INTO PhraseGroupLists (Id, ProfileId, Name, CreatedDateTime, ModifiedDateTime) VALUES (1, 'DEFAULT', 'Legal drafting', datetime('now'), datetime('now'));
INSERT INTO PhraseGroups (Id, PhraseGroupListId, Settings, CreatedDateTime, ModifiedDateTime) VALUES
    (1, 1, 0, datetime('now'), datetime('now')), (2, 1, 0, datetime('now'), datetime('now')), (3, 1, 0, datetime('now'), datetime('now')),
    (4, 1, 0, datetime('now'), datetime('now')), (5, 1, 0, datetime('now'), datetime('now')), (6, 1, 0, datetime('now'), datetime('now'));
INSERT INTO PhraseValues (PhraseGroupId, Phrase, IsProper, CreatedDateTime, ModifiedDateTime) VALUES
    (1, 'best efforts', 0, datetime('now'), datetime('now')), (1, 'reasonable efforts', 1, datetime('now'), datetime('now')),
    (2, 'in the event that', 0, datetime('now'), datetime('now')), (2, 'if', 1, datetime('now'), datetime('now')),
    (3, 'prior to', 0, datetime('now'), datetime('now')), (3, 'before', 1, datetime('now'), datetime('now')),
    (4, 'forthwith', 0, datetime('now'), datetime('now')), (4, 'immediately', 1, datetime('now'), datetime('now')),
    (5, 'and/or', 0, datetime('now'), datetime('now')),
    (6, 'shall be deemed to', 0, datetime('now'), datetime('now'));
-- Master list of abbreviations with their expansions
INSERT INTO MasterLists (Id, ProfileId, CreatedDateTime, ModifiedDateTime, Name, MinimumAbbrOccurCount) VALUES (1, 'DEFAULT', datetime('now'), datetime('now'), 'Common', 1);
INSERT INTO MasterListValues (MasterListId, AbbreviatedForm, ExpandedForm, LoaRule, ExpandRule, CreatedDateTime, ModifiedDateTime) VALUES
    (1, 'LLC', 'limited liability company', 'QualityCheckRuleDependent', 'QualityCheckRuleDependent', datetime('now'), datetime('now')),
    (1, 'UK', 'United Kingdom', 'QualityCheckRuleDependent', 'QualityCheckRuleDependent', datetime('now'), datetime('now')),
    (1, 'USD', 'United States dollars', 'QualityCheckRuleDependent', 'QualityCheckRuleDependent', datetime('now'), datetime('now')),
    (1, 'VAT', 'value added tax', 'QualityCheckRuleDependent', 'QualityCheckRuleDependent', datetime('now'), datetime('now')),
    (1, 'IP', 'intellectual property', 'QualityCheckRuleDependent', 'QualityCheckRuleDependent', datetime('now'), datetime('now'));
-- Lists without a serial comma (the Oxford comma check) on the editing mistakes tile; the typed table of authorities and
-- the US state statutes and rules on the table of authorities tile.
INSERT INTO Groups (GroupName, EngineName, AllowForget, DoubleHighlight) VALUES ('OxfordComma', 'MicroEngineOxfordComma', 1, 0),
    ('ToaTyped', 'MicroEngineToaTyped', 0, 0), ('LegislationReferencesUsState', 'MicroEngineDetectUsLegislationsState', 0, 0),
    ('RuleReferencesUsState', 'MicroEngineDetectUsRuleState', 0, 0);
INSERT INTO Tile_Group (TileId, GroupId) SELECT t.Id, g.Id FROM Tiles t, Groups g
    WHERE (t.TileAbbreviation IN ('TEM', 'TEMA') AND g.GroupName = 'OxfordComma')
    OR (t.TileAbbreviation = 'TTOA' AND g.GroupName IN ('ToaTyped', 'LegislationReferencesUsState', 'RuleReferencesUsState'));
INSERT INTO GroupRisks (GroupId, RiskObjectToCount, RiskType, RiskCorrection, InTotal) SELECT Id, 1, 4, 0, 1 FROM Groups WHERE GroupName = 'OxfordComma';
