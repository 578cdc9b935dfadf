namespace Telbeno.Zalsatia.Common
{
    /// <summary>DocumentOperation: the values the callers use.</summary>
    public enum DocumentOperation
    {
        /// <summary>
        /// Members have no explicit values, so adding one anywhere but the end renumbers every
        /// member after it.
        /// </summary>
        None,
        ValidateScanCitationsForAppendedCitations,
        Shepardize,
        CiteCheck,
        InsertCompanyProfile,
        InsertJudgeProfile,
        InsertTerms,
        InsertPrecedentList,
        InsertClauseList,
        InsertDefinedTerms,
        InsertBackground,
        InsertCaseList,
        BriefAnalysis,
        LegisLawScanDoc,
        CodeReviewerDoc,
        InsertStatuteList,
        InsertCodeList,
        Guidance,
        GetTexCiteDetails,
        CreatePermanentHyperlinks,
        CreateShepardizedPermanentHyperlinks,
        CreatePermanentHyperlinkInSelectedText,
        less_citations,
        findcitations,
        findcitationsselected,
        AppendCitedDocs,
        WordRake,
        PrepareTOA,
        UpdateTOA,
        ShowTOA,
        GetCitedDocs,
        GetCitedDocsWithoutHyperLinkAndSignal,
        GetCitedDocsForSelectedText,
        GetCitedDocsWithoutHyperLinkAndSignalForSelectedText,
        AppendCitedDocuments,
        Related,
        Background,
        AnalyzeBackground,
        AnalyzeBackgroundCompany,
        AnalyzeBackgroundLawyer,
        AnalyzeBackgroundLegalTerms,
        LinkShepSignals,
        AnalyzeBackgroundDefinedTerms,
        AnalyzeBackgroundPrecedents,
        AnalyzeBackgroundClauses,
        AnalyzeBackgroundLawFirm,
        AnalyzeBackgroundJudges,
        AnalyzeBackgroundOrganizations,
        AnalyzeBackgroundAttorneys,
        AnalyzeBackgroundlegislationtitles,
        AnalyzeBackgroundForms,
        Analyze,
        /// <summary>
        /// NULL is a separate member from None; only None is the zero value.
        /// </summary>
        NULL,
        UndoAll,
        WordRakeOffOperation,
        Analyze_Strict,
        Analyze_Standard,
        Highlight_Companies,
        Highlight_Lawyers,
        Highlight_Terms,
        Highlight_Signal,
        ContractClauses,
        DefinedTerms,
        PrecedentTransactions,
        Judges,
        LawFirms,
        OrganizationTypes,
        ShepardizeWithCitedCases,
        CreatePermanentHyperlink,
        CreatePermanentShep,
        Highlight_Attorneys,
        Highlight_Legislations,
        HighlightForms,
        AppendCitedDocument,
        CCActiveDrafting,
        SaveToDMS,
        TOANew
    }

    /// <summary>
    /// Maps operations to the names used in requests.
    /// </summary>
    public static class DocumentOperationExtensions
    {
        /// <summary>
        /// The operation as the managers and services name it in a request: the analysis kinds and
        /// the permanent links by their request names, every other operation by its own name.
        /// </summary>
        public static string ToOperationName(this DocumentOperation operation)
        {
            switch (operation)
            {
                case DocumentOperation.AnalyzeBackground: return "AnalyzeAll";
                case DocumentOperation.AnalyzeBackgroundCompany: return "AnalyzeCompanies";
                case DocumentOperation.AnalyzeBackgroundLawyer: return "AnalyzeLawyers";
                case DocumentOperation.AnalyzeBackgroundLegalTerms: return "AnalyzeLegalTerms";
                case DocumentOperation.AnalyzeBackgroundDefinedTerms: return "AnalyzeDefinedTerms";
                case DocumentOperation.AnalyzeBackgroundPrecedents: return "AnalyzePrecedents";
                case DocumentOperation.AnalyzeBackgroundClauses: return "AnalyzeClauses";
                case DocumentOperation.AnalyzeBackgroundLawFirm: return "AnalyzeLawFirms";
                case DocumentOperation.AnalyzeBackgroundJudges: return "AnalyzeJudges";
                case DocumentOperation.AnalyzeBackgroundOrganizations: return "AnalyzeOrganizations";
                // "AnalyzeAttorney" is singular, unlike the plural names around it.
                case DocumentOperation.AnalyzeBackgroundAttorneys: return "AnalyzeAttorney";
                case DocumentOperation.AnalyzeBackgroundlegislationtitles: return "AnalyzeLegislationTitles";
                case DocumentOperation.AnalyzeBackgroundForms: return "AnalyzeForms";
                // Citation signal linking is requested as "AnalyzeCitations".
                case DocumentOperation.LinkShepSignals: return "AnalyzeCitations";
                // Only the plural CreatePermanentHyperlinks is mapped; CreatePermanentHyperlink
                // and CreatePermanentShep go by their own names.
                case DocumentOperation.CreatePermanentHyperlinks: return "PermanentHyperlink";
                case DocumentOperation.CreateShepardizedPermanentHyperlinks: return "PermanentShepLink";
                // Every other member is sent under its own name, so renaming such a member also
                // changes the request name.
                default: return operation.ToString();
            }
        }
    }
}
