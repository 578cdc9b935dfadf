/*
 * Holds string identifiers shared across the UI: short tile IDs and micro-engine names. They are
 * const, so they can be used in switch cases and attribute arguments.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public static class TilesHelper
    {
        public const string DefinitionsTileId = "TD";
        public const string DefinitionsEngineName = "MicroEngineTermsDefinitions";
        public const string MicroEngineNameDuplicatedTerms = "MicroEngineDuplicatedTerms";
        public const string RiskAssestmentTileId = "TRA";
        public const string RiskAssestmentEngineName = "MicroEngineRisk";
        /// <summary>
        /// Differs from RiskAssestmentTileId only by one trailing character, so comparisons must
        /// use the exact constant.
        /// </summary>
        public const string AbbreviationsRiskAssestmentTileId = "TRAA";
        public const string AbbreviationsTileId = "TAB";
        public const string AbbreviationsQCTileId = "TQC";
        public const string AllTileId = "TAG";
        public const string AllAbbreviationsTileId = "TABB";
        public const string TableOfAuthoritiesTileId = "TTOA";
        public const string DefinedTermIssuesTileId = "TDT";
        public const string ReferencesTileId = "TR";
        public const string ImproperPhrasesTileID = "TIP";
    }
}
