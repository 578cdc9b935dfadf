namespace Telbeno.Zalsatia.Common
{
    /// <summary>PermanentHyperlink: the values the callers use.</summary>
    public enum PermanentHyperlink
    {
        None,
        TextSignal,
        LinktoCite,
        Permalink
    }
}
