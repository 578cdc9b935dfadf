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
        Citation,
        TelbenoLinkInvalid,
        CaseLink,
        TelbenoCitedDoc
    }
}
