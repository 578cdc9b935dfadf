namespace Telbeno.Zalsatia.Common
{
    /// <summary>TelbenoLinkType: the values the callers use.</summary>
    public enum TelbenoLinkType
    {
        None,
        NotTelbeno,
        BrokenTelbenoLink,
        CitationOrSignal,
        Entity,
        Signal,
        TelbenoLinkInvalid,
        TelbenoCitedDoc,
        /// <summary>A cited case's link: a citation link.</summary>
        CaseLink = CitationOrSignal,
        /// <summary>A citation link: written as CIT and read back as Citation, found as CitationOrSignal.</summary>
        Citation = CitationOrSignal
    }
}
