namespace Telbeno.Zalsatia.Common
{
    /// <summary>ClientIdState: the values the callers use.</summary>
    public enum ClientIdState
    {
        Default,
        NotFound,
        SignedOut
    }
}
