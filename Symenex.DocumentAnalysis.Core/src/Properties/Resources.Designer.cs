namespace Symenex.DocumentAnalysis.Core.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Symenex.DocumentAnalysis.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AbbreviationLoaQCExcludeAlways {
            get {
                return ResourceManager.GetString("AbbreviationLoaQCExcludeAlways", resourceCulture);
            }
        }
        
        internal static string AbbreviationLoaQCExcludeInsufficientlyUsedAbbreviation {
            get {
                return ResourceManager.GetString("AbbreviationLoaQCExcludeInsufficientlyUsedAbbreviation", resourceCulture);
            }
        }
        
        internal static string AbbreviationLoaQCExcludeUnusedAbbreviation {
            get {
                return ResourceManager.GetString("AbbreviationLoaQCExcludeUnusedAbbreviation", resourceCulture);
            }
        }
        
        internal static string AbbreviationLoaQCIncludeMissingDefinition {
            get {
                return ResourceManager.GetString("AbbreviationLoaQCIncludeMissingDefinition", resourceCulture);
            }
        }
        
        internal static string AbbreviationMasterListQCMultipleDefinitions {
            get {
                return ResourceManager.GetString("AbbreviationMasterListQCMultipleDefinitions", resourceCulture);
            }
        }
        
        internal static string AbbreviationQCUnknown {
            get {
                return ResourceManager.GetString("AbbreviationQCUnknown", resourceCulture);
            }
        }
        
        internal static string AbbreviationTableQcUndefinedAbbreviation {
            get {
                return ResourceManager.GetString("AbbreviationTableQcUndefinedAbbreviation", resourceCulture);
            }
        }
        
        internal static string AbbreviationTableQcUnusedAbbreviation {
            get {
                return ResourceManager.GetString("AbbreviationTableQcUnusedAbbreviation", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCAbbreviateAlways {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCAbbreviateAlways", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCAbbreviateSubsequentUses {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCAbbreviateSubsequentUses", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCDefineInlineFirstUsage {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCDefineInlineFirstUsage", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCExpandAlways {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCExpandAlways", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCExpandAtStartOfSentence {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCExpandAtStartOfSentence", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCExpandHeadingDefinition {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCExpandHeadingDefinition", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCExpandLoneAbbreviationInstance {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCExpandLoneAbbreviationInstance", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCExpandLoneParagraphAbbreviation {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCExpandLoneParagraphAbbreviation", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCExpandUnitsOfMeasurePrecededByCardinalNumbers {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCExpandUnitsOfMeasurePrecededByCardinalNumbers", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCInconsistentCapitalization {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCInconsistentCapitalization", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCMissingSpace {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCMissingSpace", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCMissingSubscript {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCMissingSubscript", resourceCulture);
            }
        }
        
        internal static string AbbreviationUsageQCMissingSuperscript {
            get {
                return ResourceManager.GetString("AbbreviationUsageQCMissingSuperscript", resourceCulture);
            }
        }
        
        internal static string AccentECEqual {
            get {
                return ResourceManager.GetString("AccentECEqual", resourceCulture);
            }
        }
        
        internal static string AccentECLessAccents {
            get {
                return ResourceManager.GetString("AccentECLessAccents", resourceCulture);
            }
        }
        
        internal static string AccentECMoreAccents {
            get {
                return ResourceManager.GetString("AccentECMoreAccents", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidCitiesForPostCodesGeneral {
            get {
                return ResourceManager.GetString("AddressAusInvalidCitiesForPostCodesGeneral", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidCityForPostCode {
            get {
                return ResourceManager.GetString("AddressAusInvalidCityForPostCode", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidCityForPostCodeGeneral {
            get {
                return ResourceManager.GetString("AddressAusInvalidCityForPostCodeGeneral", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidCityForState {
            get {
                return ResourceManager.GetString("AddressAusInvalidCityForState", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidCityForStateGeneral {
            get {
                return ResourceManager.GetString("AddressAusInvalidCityForStateGeneral", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidPostCode {
            get {
                return ResourceManager.GetString("AddressAusInvalidPostCode", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidPostCodes {
            get {
                return ResourceManager.GetString("AddressAusInvalidPostCodes", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidStateForPostCode {
            get {
                return ResourceManager.GetString("AddressAusInvalidStateForPostCode", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidStateForPostCodeGeneral {
            get {
                return ResourceManager.GetString("AddressAusInvalidStateForPostCodeGeneral", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidStatesForPostCodesGeneral {
            get {
                return ResourceManager.GetString("AddressAusInvalidStatesForPostCodesGeneral", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidStateTypeCode {
            get {
                return ResourceManager.GetString("AddressAusInvalidStateTypeCode", resourceCulture);
            }
        }
        
        internal static string AddressAusInvalidStateTypeName {
            get {
                return ResourceManager.GetString("AddressAusInvalidStateTypeName", resourceCulture);
            }
        }
        
        internal static string AddressAusWarningPunctuation {
            get {
                return ResourceManager.GetString("AddressAusWarningPunctuation", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidCitiesForZipCodesGeneral {
            get {
                return ResourceManager.GetString("AddressUsInvalidCitiesForZipCodesGeneral", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidCityForPostCodeGeneral {
            get {
                return ResourceManager.GetString("AddressUsInvalidCityForPostCodeGeneral", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidCityForZipCode {
            get {
                return ResourceManager.GetString("AddressUsInvalidCityForZipCode", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidCityForZipCodeGeneral {
            get {
                return ResourceManager.GetString("AddressUsInvalidCityForZipCodeGeneral", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidStateForZipCode {
            get {
                return ResourceManager.GetString("AddressUsInvalidStateForZipCode", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidStateForZipCodeGeneral {
            get {
                return ResourceManager.GetString("AddressUsInvalidStateForZipCodeGeneral", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidStatesForZipCodesGeneral {
            get {
                return ResourceManager.GetString("AddressUsInvalidStatesForZipCodesGeneral", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidStateTypeCode {
            get {
                return ResourceManager.GetString("AddressUsInvalidStateTypeCode", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidStateTypeName {
            get {
                return ResourceManager.GetString("AddressUsInvalidStateTypeName", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidZipCode {
            get {
                return ResourceManager.GetString("AddressUsInvalidZipCode", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidZipCodePoBox {
            get {
                return ResourceManager.GetString("AddressUsInvalidZipCodePoBox", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidZipCodePoBoxNot {
            get {
                return ResourceManager.GetString("AddressUsInvalidZipCodePoBoxNot", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidZipCodes {
            get {
                return ResourceManager.GetString("AddressUsInvalidZipCodes", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidZipCodesPoBox {
            get {
                return ResourceManager.GetString("AddressUsInvalidZipCodesPoBox", resourceCulture);
            }
        }
        
        internal static string AddressUsInvalidZipCodesPoBoxNot {
            get {
                return ResourceManager.GetString("AddressUsInvalidZipCodesPoBoxNot", resourceCulture);
            }
        }
        
        internal static string AddressUsWarningPunctuation {
            get {
                return ResourceManager.GetString("AddressUsWarningPunctuation", resourceCulture);
            }
        }
        
        internal static string CitationInconsistentCapitalization {
            get {
                return ResourceManager.GetString("CitationInconsistentCapitalization", resourceCulture);
            }
        }
        
        internal static string CitationMessage {
            get {
                return ResourceManager.GetString("CitationMessage", resourceCulture);
            }
        }
        
        internal static string CitationShortformUsedBeforeLongform {
            get {
                return ResourceManager.GetString("CitationShortformUsedBeforeLongform", resourceCulture);
            }
        }
        
        internal static string CitationShortformUsedWithoutLongform {
            get {
                return ResourceManager.GetString("CitationShortformUsedWithoutLongform", resourceCulture);
            }
        }
        
        internal static string ContractionECMessage {
            get {
                return ResourceManager.GetString("ContractionECMessage", resourceCulture);
            }
        }
        
        internal static string ContractionECTitle {
            get {
                return ResourceManager.GetString("ContractionECTitle", resourceCulture);
            }
        }
        
        internal static string CurrencySymbolMissingMessage {
            get {
                return ResourceManager.GetString("CurrencySymbolMissingMessage", resourceCulture);
            }
        }
        
        internal static string DefinedNotUsedMessage {
            get {
                return ResourceManager.GetString("DefinedNotUsedMessage", resourceCulture);
            }
        }
        
        internal static string DefinedNotUsedMessageTitle {
            get {
                return ResourceManager.GetString("DefinedNotUsedMessageTitle", resourceCulture);
            }
        }
        
        internal static string DocumentMissingSeedDataMessage {
            get {
                return ResourceManager.GetString("DocumentMissingSeedDataMessage", resourceCulture);
            }
        }
        
        internal static string DuplicatedTermsMessage {
            get {
                return ResourceManager.GetString("DuplicatedTermsMessage", resourceCulture);
            }
        }
        
        internal static string DuplicatedTermsMessageTitle {
            get {
                return ResourceManager.GetString("DuplicatedTermsMessageTitle", resourceCulture);
            }
        }
        
        internal static string ErrorExecutingMicroengine {
            get {
                return ResourceManager.GetString("ErrorExecutingMicroengine", resourceCulture);
            }
        }
        
        internal static string HyphenationECDirectionInsert {
            get {
                return ResourceManager.GetString("HyphenationECDirectionInsert", resourceCulture);
            }
        }
        
        internal static string HyphenationECDirectionTitle {
            get {
                return ResourceManager.GetString("HyphenationECDirectionTitle", resourceCulture);
            }
        }
        
        internal static string HyphenationECFractionInsert {
            get {
                return ResourceManager.GetString("HyphenationECFractionInsert", resourceCulture);
            }
        }
        
        internal static string HyphenationECFractionTitle {
            get {
                return ResourceManager.GetString("HyphenationECFractionTitle", resourceCulture);
            }
        }
        
        internal static string HyphenationECMoreCompound {
            get {
                return ResourceManager.GetString("HyphenationECMoreCompound", resourceCulture);
            }
        }
        
        internal static string HyphenationECMoreHyphens {
            get {
                return ResourceManager.GetString("HyphenationECMoreHyphens", resourceCulture);
            }
        }
        
        internal static string HyphenationECMoreSpaces {
            get {
                return ResourceManager.GetString("HyphenationECMoreSpaces", resourceCulture);
            }
        }
        
        internal static string HyphenationECMultipleEqualFormats {
            get {
                return ResourceManager.GetString("HyphenationECMultipleEqualFormats", resourceCulture);
            }
        }
        
        internal static string HyphenationECMultipleIssueInsert {
            get {
                return ResourceManager.GetString("HyphenationECMultipleIssueInsert", resourceCulture);
            }
        }
        
        internal static string HyphenationECNumberInsert {
            get {
                return ResourceManager.GetString("HyphenationECNumberInsert", resourceCulture);
            }
        }
        
        internal static string HyphenationECNumberTitle {
            get {
                return ResourceManager.GetString("HyphenationECNumberTitle", resourceCulture);
            }
        }
        
        internal static string HyphenationECPhraseInsert {
            get {
                return ResourceManager.GetString("HyphenationECPhraseInsert", resourceCulture);
            }
        }
        
        internal static string HyphenationECPrefixInsert {
            get {
                return ResourceManager.GetString("HyphenationECPrefixInsert", resourceCulture);
            }
        }
        
        internal static string ImproperPhraseQCReplaceMultipleMessage {
            get {
                return ResourceManager.GetString("ImproperPhraseQCReplaceMultipleMessage", resourceCulture);
            }
        }
        
        internal static string ImproperPhraseQCReplaceSingleMessage {
            get {
                return ResourceManager.GetString("ImproperPhraseQCReplaceSingleMessage", resourceCulture);
            }
        }
        
        internal static string ImproperPhraseQCReviewMultipleMessage {
            get {
                return ResourceManager.GetString("ImproperPhraseQCReviewMultipleMessage", resourceCulture);
            }
        }
        
        internal static string ImproperPhraseQCReviewSingleMessage {
            get {
                return ResourceManager.GetString("ImproperPhraseQCReviewSingleMessage", resourceCulture);
            }
        }
        
        internal static string MeasurementMessage {
            get {
                return ResourceManager.GetString("MeasurementMessage", resourceCulture);
            }
        }
        
        internal static string OutOfAlphabeticalOrderMessage {
            get {
                return ResourceManager.GetString("OutOfAlphabeticalOrderMessage", resourceCulture);
            }
        }
        
        internal static string OutOfAlphabeticalOrderMessageTitle {
            get {
                return ResourceManager.GetString("OutOfAlphabeticalOrderMessageTitle", resourceCulture);
            }
        }
        
        internal static string OxfordCommaHitMessage {
            get {
                return ResourceManager.GetString("OxfordCommaHitMessage", resourceCulture);
            }
        }
        
        internal static string OxfordCommaSuggestionMessage {
            get {
                return ResourceManager.GetString("OxfordCommaSuggestionMessage", resourceCulture);
            }
        }
        
        internal static string OxfordCommaText {
            get {
                return ResourceManager.GetString("OxfordCommaText", resourceCulture);
            }
        }
        
        internal static string ReferenceAmbiguousMessage {
            get {
                return ResourceManager.GetString("ReferenceAmbiguousMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceAmbiguousWebMessage {
            get {
                return ResourceManager.GetString("ReferenceAmbiguousWebMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceNotFoundMessage {
            get {
                return ResourceManager.GetString("ReferenceNotFoundMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceNotFoundWebMessage {
            get {
                return ResourceManager.GetString("ReferenceNotFoundWebMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceOutOfDateMessage {
            get {
                return ResourceManager.GetString("ReferenceOutOfDateMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceOutOfDateWebMessage {
            get {
                return ResourceManager.GetString("ReferenceOutOfDateWebMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceSectionTypedTargetAutoMessage {
            get {
                return ResourceManager.GetString("ReferenceSectionTypedTargetAutoMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceSectionTypedTargetAutoWebMessage {
            get {
                return ResourceManager.GetString("ReferenceSectionTypedTargetAutoWebMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceSectionTypedTargetTypedMessage {
            get {
                return ResourceManager.GetString("ReferenceSectionTypedTargetTypedMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceSectionTypedTargetTypedWebMessage {
            get {
                return ResourceManager.GetString("ReferenceSectionTypedTargetTypedWebMessage", resourceCulture);
            }
        }
        
        internal static string RelatedDocumentsOccurenceFound {
            get {
                return ResourceManager.GetString("RelatedDocumentsOccurenceFound", resourceCulture);
            }
        }
        
        internal static string RelatedDocumentsOccurencesFoundPlural {
            get {
                return ResourceManager.GetString("RelatedDocumentsOccurencesFoundPlural", resourceCulture);
            }
        }
        
        internal static string RelatedDocumentsOccurencesFoundSingular {
            get {
                return ResourceManager.GetString("RelatedDocumentsOccurencesFoundSingular", resourceCulture);
            }
        }
        
        internal static string SpacingECMissingSpaceMessageTitle {
            get {
                return ResourceManager.GetString("SpacingECMissingSpaceMessageTitle", resourceCulture);
            }
        }
        
        internal static string SpacingECOneSpaceGenericMessage {
            get {
                return ResourceManager.GetString("SpacingECOneSpaceGenericMessage", resourceCulture);
            }
        }
        
        internal static string SpacingECOneSpaceWithFormatMessage {
            get {
                return ResourceManager.GetString("SpacingECOneSpaceWithFormatMessage", resourceCulture);
            }
        }
        
        internal static string SpacingECRemoveSpaceMessageTitle {
            get {
                return ResourceManager.GetString("SpacingECRemoveSpaceMessageTitle", resourceCulture);
            }
        }
        
        internal static string SpacingECTwoSpaceGenericMessage {
            get {
                return ResourceManager.GetString("SpacingECTwoSpaceGenericMessage", resourceCulture);
            }
        }
        
        internal static string SpacingECTwoSpaceWithFormatMessage {
            get {
                return ResourceManager.GetString("SpacingECTwoSpaceWithFormatMessage", resourceCulture);
            }
        }
        
        internal static string TACustomAuthorityMessage {
            get {
                return ResourceManager.GetString("TACustomAuthorityMessage", resourceCulture);
            }
        }
        
        internal static string TermsUsedBeforeDefinedMessage {
            get {
                return ResourceManager.GetString("TermsUsedBeforeDefinedMessage", resourceCulture);
            }
        }
        
        internal static string TermsUsedBeforeDefinedMessageTitle {
            get {
                return ResourceManager.GetString("TermsUsedBeforeDefinedMessageTitle", resourceCulture);
            }
        }
        
        internal static string TermsUsedNotDefinedOxfordRuleForCommasMessage {
            get {
                return ResourceManager.GetString("TermsUsedNotDefinedOxfordRuleForCommasMessage", resourceCulture);
            }
        }
        
        internal static string TermsUsedNotDefinedSuppressorWinMessage {
            get {
                return ResourceManager.GetString("TermsUsedNotDefinedSuppressorWinMessage", resourceCulture);
            }
        }
        
        internal static string WarningMessageTitle {
            get {
                return ResourceManager.GetString("WarningMessageTitle", resourceCulture);
            }
        }
    }
}
