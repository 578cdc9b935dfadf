/*
 * View model for sign-in settings whose browser-reset flag starts as true and whose save step only
 * checks that a preferences element was given.
 */
using Telbeno.Zalsatia.Logger;
using System;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    public class SignInSettingsViewModel : WorkSpaceViewModel
    {
      /// <summary>
       ///  Gets or sets a value indicating whether the browser is to be reset.
       /// </summary>
        public bool ResetBrowser { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SignInSettingsViewModel()
        {
            try
            {
                // Defaults to true, so a reset is requested unless a caller clears it.
                ResetBrowser = true;
            }
            catch(Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Returns false for null preferences and true otherwise, writing nothing into the element.
        /// </summary>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                if (userPreferences == null)
                {
                    return false;
                }

               

                return true;
            }
            catch(Exception exception)
            {
                AddInTrace.WriteException(exception);
                return false; 
            }
        }
    }
}
