/*
 * Works out which client id the add-in should use, and drives the browser where the user enters
 * one. ExecuteGetCurrentClientIdValue checks three sources in turn. Under the LN adaptation it
 * first takes the signed-in user's id from SecurityManager. Next it tries a stored override that
 * differs from the stored value and passes billback validation. Last, it falls back to the stored
 * value, but only while the application state validates as On. SetClientValidationFlag asks the
 * service for its client id settings and passes them to ClientIdManager; the two dialog methods
 * read that flag array back to build the browser address, then push the stored id to the pane.
 */
using System;
using System.Windows.Controls;

using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Manager;

using TelbenoLogger = Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.CommunicationModel;


namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// This class implements the validation and returns the ClientID value.
    /// </summary>
    public class ClientIdHelpers
    {
        
        #region Client ID Value READ
        /// <summary>
        /// ExecuteGetCurrentClientIdValue: Returns the client id of the user, the valid override client id or the stored client id.
        /// </summary>
        public static string ExecuteGetCurrentClientIdValue()
        {
            try
            {    
                // Only the LN adaptation looks at the user's own id. If that check fails, the
                // method does not return; it falls through to the override and stored-value path
                // below.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LN))
                {
                    // The flag is reset before the check, so it ends up true only when this call
                    // found a non-blank user id.
                    Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdValid = false;
                    if (ExecuteIsClientIdValid())
                    {
                        Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdValid = true;
                        // ExecuteIsClientIdValid has just stored the user id through
                        // SetClientIdValue, and it is read back here.
                        return ClientIdManager.RetrieveClientIdValue();
                    }
                }

                string defaultClientId = ClientIdManager.RetrieveClientIdValue();

                string overridenClientId = ClientIdManager.RetrieveOverrideClientId();
                
                 // string.Compare here is case-sensitive. For example, with stored "A1" and
                 // override "B2", a valid "B2" is stored and returned. An override of "A1", or an
                 // empty one, skips this block.
                 if (string.IsNullOrEmpty(overridenClientId) == false && string.Compare(defaultClientId, overridenClientId) != 0)
                 {
                     if (ExecuteValidateBillbackString(overridenClientId) == true)
                     {
                         // The override is saved as the stored value, so on later calls the two
                         // values match and validation is skipped.
                         ClientIdManager.SetClientIdValue(overridenClientId);
                         return overridenClientId;
                     }
                 }

                // If the state is not On, even a stored id gives an empty result.
                if (StateManager.Validate() == TelbenoApplicationState.On)
                {
                    return defaultClientId;
                }
            }
            catch (Exception ex)
            {
                // Any failure in configuration, the managers or validation is logged and reported
                // as an empty id, the same result as having no id.
                TelbenoLogger.AddInTrace.WriteException(ex);
                return string.Empty;
            }

            return string.Empty;
        }
        #endregion

        
        #region Client ID Value Write
        /// <summary>
        /// WriteClientId : This function stores whether the client id is mandatory.
        /// </summary>
        public static void WriteClientId(bool isMandatoryClientid)
        {
            try
            {
                // Failures are only logged, so callers get no sign that the setting was not
                // written.
                ClientIdManager.SetIsMandatoryClientId(isMandatoryClientid);
            }
            catch (Exception ex)
            {
                TelbenoLogger.AddInTrace.WriteException(ex);
            }                 
        }
        #endregion

        /// <summary>
        /// Returns true only for a non-blank user id, which it also stores as the current client
        /// id. Null, whitespace or an exception gives false and leaves the stored id as it was.
        /// </summary>
        public static bool ExecuteIsClientIdValid()
        {
            try
            {
                string clientIdValue = new SecurityManager().GetUserClientId;

                if (string.IsNullOrWhiteSpace(clientIdValue) == false)
                {
                    ClientIdManager.SetClientIdValue(clientIdValue);
                    return true;
                }
            }
            catch (Exception ex)
            {
                TelbenoLogger.AddInTrace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// ExecuteValidateBillbackString : This function validates the given client id as billback string.
        /// </summary>
        public static bool ExecuteValidateBillbackString(string clientId)
        {
            // Exceptions are not caught here. When called from ExecuteGetCurrentClientIdValue,
            // they end in its catch and an empty result.
            return new SecurityManager().ValidateBillbackString(clientId);
        }

        /// <summary>
        /// ExecuteShowClientIdDialog: Shows the client id browser and updates the ribbon with the resulting client id.
        /// </summary>
        public void ExecuteShowClientIdDialog()
        {
            try
            {
                using (ClientIdBrowser clientIDBrowser = new ClientIdBrowser())
                {
                    string url = string.Empty;
                    string[] clientValidationFlag;

              
                    // Element 1 of the flag array decides the address. If the array has fewer than
                    // two elements, this throws, and the catch logs it without opening the
                    // browser.
                    clientValidationFlag = ClientIdManager.RetrieveClientValidationFlag();
                    if (string.IsNullOrEmpty(clientValidationFlag[1]) == false)
                    {
                        // With a non-empty element 1 P, service URL S and return path R, the
                        // address is P + "?url=" + S + R.
                        url = clientValidationFlag[1] + "?url=" + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl") + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnterClientIdReturnUrl");
                    }
                    else
                    {
                        // Otherwise the EnterClientIdUrl template has its {EnterClientIdReturnUrl}
                        // placeholder replaced by S + R in double quotes, and LCADomainUrl is put
                        // in front.
                        url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl") + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnterClientIdUrl").Replace("{EnterClientIdReturnUrl}", "\"" + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl") + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnterClientIdReturnUrl") + "\"");
                    }

                    clientIDBrowser.ShowClientIdBrowser(url);
                    // The ribbon gets whatever id is stored once the browser call returns,
                    // whatever the user did there.
                    UpdateRibbon(ClientIdManager.RetrieveClientIdValue());                    
                  
                }
            }
            catch (Exception ex)
            {
                TelbenoLogger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// ShowClientIdDialog: This method shows the client id browser and updates the ribbon with the resulting client id.
        /// </summary>
        public void ShowClientIdDialog()
        {
            try
            {
                using (ClientIdBrowser clientIDBrowser = new ClientIdBrowser())
                {
                    string url = string.Empty;
                    string[] clientValidationFlag;

                    // Same address rules as ExecuteShowClientIdDialog: a non-empty element 1 gives
                    // P?url=S+R, otherwise the quoted template form.
                    clientValidationFlag = ClientIdManager.RetrieveClientValidationFlag();
                    if (string.IsNullOrEmpty(clientValidationFlag[1]) == false)
                    {
                        url = clientValidationFlag[1] + "?url=" + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl") + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnterClientIdReturnUrl");
                    }
                    else
                    {
                        url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl") + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnterClientIdUrl").Replace("{EnterClientIdReturnUrl}", "\"" + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl") + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnterClientIdReturnUrl") + "\"");
                    }

                    clientIDBrowser.ShowClientIdBrowser(url);
                    // Sends the stored id after the browser returns; a null id is sent as an empty
                    // string.
                    UpdateRibbon(ClientIdManager.RetrieveClientIdValue());                     
                }
            }
            catch (Exception ex)
            {
                TelbenoLogger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The method retrieves the client id settings from the service and stores the client validation flag
        /// </summary>
        public static void SetClientValidationFlag()
        {
            
            try
            {
                SecurityManager securityManager = new SecurityManager();

                // This call is for perfromance measurement only.
                InstrumentationHelper.SetPerformanceParameters();
                // These timestamps bracket only the ClientId property read, which is the service
                // call being timed.
                PerformanceTimer.ServiceStart = DateTime.Now;

                var clientResponse = securityManager.ClientId;

                PerformanceTimer.ServiceEnd = DateTime.Now;
                InstrumentationHelper.ShowPerformanceMessage("GetClientId Call On Tab Click");

                    // Only a true flag is passed on. A false one leaves whatever flag and URL
                    // ClientIdManager already holds.
                    if (clientResponse.ClientFlag == true)
                    {
                        ClientIdManager.SetClientValidationFlag(clientResponse.ClientFlag, clientResponse.ClientIdProdUrl);
                    }
            }
            catch (NullReferenceException)
            {
                // A null response, or any null dereference in this block, clears
                // IsClientIdReturnValueSet and is neither logged nor rethrown.
                Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
            }
            catch (System.Net.WebException webex)
            {
                // Web errors whose message contains "417" are not logged; all others are. In both
                // cases the flag is cleared and the error is swallowed.
                if (webex.Message.Contains("417") == false)
                {
                    TelbenoLogger.AddInTrace.WriteException(webex);
                }

                Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
        }
            catch (Exception)
            {
                Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
            // Any other exception clears the flag and is rethrown with its original stack, so
            // callers must handle it.
            throw;
        }
        }

        /// <summary>
        /// Stores whether the client id is mandatory.
        /// </summary>
        /// <param name="isMandatory">True if the client id is mandatory</param>
        public static void SetClientIDReturnValue(bool isMandatory)
        {
            Telbeno.Zalsatia.Helper.Preferences.Current.ClientIdReturnValue = isMandatory;
            // The preference is set first, and the same value is read back from it for
            // ClientIdManager.
            Telbeno.Zalsatia.Helper.ClientIdManager.SetIsMandatoryClientId(Telbeno.Zalsatia.Helper.Preferences.Current.ClientIdReturnValue);
        }

        /// <summary>
        /// Update the active document properties if edit happened from ribbon (Do NOT disturb the telbeno pane this time)
        /// </summary>
        /// <param name="clientIdValue">Client id value</param>
        private void UpdateRibbon(string clientIdValue)
        {
            try
            {
                ////clear client id value, if null we will get an empty string  
                if (string.IsNullOrEmpty(clientIdValue))
                {
                    // Null becomes empty, so the pane is always sent a string.
                    clientIdValue = string.Empty;
                }
                // Asks the pane service to run "ExecuteUpdateClientId" with the id. Failures are
                // logged and not passed on.
                Telbeno.Zalsatia.CommunicationModel.OfficePaneService.Current.ExecuteLeft(null, "ExecuteUpdateClientId", null, clientIdValue);
            }
            catch (Exception ex)
            {
                TelbenoLogger.AddInTrace.WriteException(ex);
            }
        }
  
    }
}
