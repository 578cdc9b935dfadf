namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// The marks an analysis can put beside a citation: the Shepard's signals and the status
    /// colours, each keyed to its picture in BackgroundFunction's signal image lookup.
    /// </summary>
    public enum TelbenoAnalyzeCodes
    {
        Others,
        SignalsHidden,
        SignalsNegative,
        SignalsAlert,
        SignalsQuestionedAnalysis,
        SignalsCaution,
        SignalsPositive,
        SignalsAnalysisAvailable,
        SignalsCitationInformation,
        CitationCountInformation,
        StatusColorPositive,
        StatusColorCaution,
        StatusColorNegative,
        StatusColorNeutral
    }
}
