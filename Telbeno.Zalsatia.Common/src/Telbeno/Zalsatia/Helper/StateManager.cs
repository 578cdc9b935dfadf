using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>Where the add-in stands: sign-in needed, client ID needed, or ready.</summary>
    public static class StateManager
    {
        public static TelbenoApplicationState Validate()
        {
            // Sign-in is checked before the client ID. A user ID of "None" counts as signed out.
            if (string.IsNullOrEmpty(Preferences.Current.CurrentTelbenoUserId) || Preferences.Current.CurrentTelbenoUserId == "None")
            {
                return TelbenoApplicationState.SignInRequired;
            }
            // The client ID is only required when its display flag is set.
            if (ClientIdManager.RetrieveClientIdDisplayFlag() && string.IsNullOrEmpty(ClientIdManager.RetrieveClientIdValue()))
            {
                return TelbenoApplicationState.ClientIdCheckRequired;
            }
            return TelbenoApplicationState.Ready;
        }
    }
}
