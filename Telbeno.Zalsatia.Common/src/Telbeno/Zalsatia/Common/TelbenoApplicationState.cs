namespace Telbeno.Zalsatia.Common
{
    /// <summary>TelbenoApplicationState: the values the callers use.</summary>
    public enum TelbenoApplicationState
    {
        /// <summary>
        /// The zero value, so an unset field of this type reads as ClientIdNotRequired.
        /// </summary>
        ClientIdNotRequired,
        Authenticate,
        SignInRequired,
        ClientIdCheckRequired,
        Ready,
        On,
        AppIsFullyFunctional,
        AppIsMostlyFunctional
    }
}
