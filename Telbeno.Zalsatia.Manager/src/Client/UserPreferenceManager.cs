/*
 * Fetches a customer's preferences through an authentication service proxy, saves edited
 * preferences back through it, and applies each result to the shared Preferences.Current store. A
 * fetched response updates Preferences; in the InsightLit adaptation with ShowBanner set, a
 * message box is shown and then the preference version is saved back. A save rejects blank input,
 * sends the XML to the service, then applies a locally built response holding that XML and no
 * default XML.
 */
using System.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>
    /// Class responsible for fetching user preference data from
    /// server and passing it to all helper/common classes
    /// Should function as communicator between preferences and rest of the stuff.
    /// </summary>
    public class UserPreferenceManager
    {
        /// <summary>
        /// Constructor
        /// </summary>        
        public UserPreferenceManager()
        {
        }

        /// <summary>
        /// Fetches preference from database
        /// </summary>
        public UserPreferenceDataResponse GetUserPreferenceFromDb()
        {
            AuthenticationServiceClient svcProxy = new AuthenticationServiceClient();
            // The customer id comes from the current entitlement in Preferences, so the
            // entitlement must be loaded before this call.
            UserPreferenceDataResponse response = svcProxy.GetUserPreferenceFromDb(Preferences.Current.TelbenoUserEntitlement.CustomerId);
            // A null response skips both the Preferences update and the banner, and null is
            // returned to the caller.
            if (response != null)
            {
                Preferences.Current.SavePreferences(response, true, false);
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.InsightLit && response.ShowBanner)
                {
                    System.Windows.Forms.MessageBox.Show("You have recently installed or upgraded to a newer version of Telbeno® for Microsoft® Office. Please review your preferences in Options as there may be newer preferences in this version that you may want to use as default settings.", TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // MessageBox.Show is modal, so this runs only after the user dismisses the
                    // message.
                    svcProxy.SaveUserPreferenceVersionToDb();
                }
            }
            return response;
        }

        /// <summary>
        /// Saves preference back to database
        /// </summary>
        /// <param name="userPreference"></param>
        public bool SaveUserPreferenceToDb(string userPreference)
        {
            // Null, empty or whitespace-only input returns false without any service call.
            if (string.IsNullOrWhiteSpace(userPreference))
                return false;
            AuthenticationServiceClient svcProxy = new AuthenticationServiceClient();

            // This response is built from the input XML, not from anything the service returns.
            UserPreferenceDataResponse response = new UserPreferenceDataResponse();
            response.UserPreferenceXml = userPreference;
            
            svcProxy.SaveUserPreferenceToDb(userPreference);

            response.DefaultPreferenceXml = null;
            if (response != null)
            {
                Preferences.Current.SavePreferences(response, true, false);
            }
            // True means the input was non-blank and neither call threw.
            return true;
        }
    }
}
