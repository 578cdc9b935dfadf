/*
 * Loads and saves preference XML through a new UserPreferenceManager for each call. Reading
 * returns the default preferences and the user's preferences as a two-item collection, and any
 * exception reaches the caller.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Zalsatia.Manager;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences
{
    public class UserPreferencesHelpers
    {
        /// <summary>
        /// Method to fetch User details from Db..
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public Collection<string> GetUserPreferenceFromDb()
        {
            UserPreferenceManager manager = new UserPreferenceManager();

            BRALATRA.ZALSATIA.Shared.Contracts.Data.UserPreferenceDataResponse prefResponse = manager.GetUserPreferenceFromDb();
            // The order is fixed: index 0 holds the default preferences XML and index 1 holds the
            // user's XML.
            return new Collection<string>
                {
                    prefResponse.DefaultPreferenceXml,
                    prefResponse.UserPreferenceXml
                };
        }

        /// <summary>
        /// Method to save user's preferences to Db..
        /// </summary>
        public void SaveUserPreferenceToDb(string userPreference)
        {
            UserPreferenceManager manager = new UserPreferenceManager();
            manager.SaveUserPreferenceToDb(userPreference);
        }
    }
}
