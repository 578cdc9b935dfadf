/*
 * Signs the user out by clearing session cookies, resetting the client id, its state, the
 * mandatory flag and the other client-id values, and removing stored tokens. It then saves "None"
 * as the user id. InstallerViewModel treats that value as signed out and responds by starting a
 * new sign-in navigation.
 */
namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using System;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Helper;

    /// <summary>
    /// This pane is responsible for handling interactions between view and data for SignOutSettingsView
    /// </summary>
    public class SignOutSettingsViewModel : WorkSpaceViewModel
    {
        public static event Action<bool> OnSignOutStatusUpdated;

        public void CompleteSignOut()
        {
            try
            {
                CookieHelper.ClearSessionCookies();
                ClientIdManager.SetClientIdValue(string.Empty);
                ClientIdManager.SetState(ClientIdState.SignedOut);
                ClientIdManager.SetIsMandatoryClientId(false);
                ClientIdManager.SetDescPermId(string.Empty);
                ClientIdManager.SetClientValidationFlag(false, string.Empty);
                Preferences.Current.HasSignedOutHappened = true;
                CommonFunctions.RemoveTokensFromTokensXml(true);
                Preferences.Current.SaveCurrentTelbenoUserId("None");
                Preferences.Current.UserPreferencesElement = null;
                // Raised with true only after every step above has completed. An exception in any
                // step is logged and no event is raised.
                OnSignOutStatusUpdated?.Invoke(true);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
