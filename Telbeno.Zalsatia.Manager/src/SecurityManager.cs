/*
 * Wraps an authentication service client to sign the user in from cookies, store session tokens,
 * and read entitlement, client ids and validation results. One client object serves all instance
 * members, and no property caches its answer in this class. Failures are handled per member.
 * Session-token retrieval either shows an error box or rethrows, billback validation shows its
 * message in a box, and request validation turns any exception into false.
 */
using System;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Common;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telbeno.Zalsatia.Manager
{
    public class SecurityManager
    {
        #region Class-level declarations

        /// <summary>
        /// Created with the manager, so every call from one SecurityManager goes through the same
        /// client object.
        /// </summary>
        private readonly AuthenticationServiceClient wam = new AuthenticationServiceClient();

        #endregion

        #region Public properties

        // get user entitlement
        public UserEntitlement UserEntitlement
        {
            get
            {
                // Calls the service on every read; the answer becomes the signed-in user's entitlement
                // (the ribbon reads it from Preferences).
                var entitlement = wam.RetrieveEntitlement();
                Telbeno.Zalsatia.Helper.Preferences.Current.UpdateEntitlement(entitlement);
                return entitlement;
            }
        }

        // Retrieves the FAPP details
        public static LsaVcmResponse LsaFappDetails
        {
            get
            {
                // A new version-management client is made on each read.
                var vcmMangerObj = new VersionMgmtServiceClient();
                return vcmMangerObj.GetLsaFappDetails();
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Gets session token
        /// </summary>
        /// <param name="rememberMeCookie"></param>
        /// <param name="lna2Cookie"></param>
        private void GetSessionToken(string rememberMeCookie, string lna2Cookie)
        {
            try
            {
                var sessionTokenValues = wam.RetrieveSessionToken(rememberMeCookie, lna2Cookie);              

                // Both tokens must be non-blank before anything is saved; they are saved together
                // with the cookies used to obtain them.
                if (!string.IsNullOrWhiteSpace(sessionTokenValues[0]) && !string.IsNullOrWhiteSpace(sessionTokenValues[1]))
                {                    
                    CommonFunctions.SaveTokens(sessionTokenValues[0], sessionTokenValues[1], rememberMeCookie, lna2Cookie);
                }
            }
            catch (Exception ex)
            {
                // Only failures whose message contains "401" show an error box. Every other
                // exception is swallowed, so AuthenticateUser gives its caller no sign of failure.
                if(ex.Message.Contains("401"))
                {                    
                    System.Windows.Forms.MessageBox.Show("", CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }
            }            
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Authenticate user
        /// </summary>
        /// <param name="rememberMecookie"></param>
        /// <param name="lna2Cookie"></param>
        public void AuthenticateUser(string rememberMecookie, string lna2Cookie)
        {
            // Failures of the token call are handled inside GetSessionToken and are not thrown to
            // the caller.
            GetSessionToken(rememberMecookie, lna2Cookie);
        }

        /// <summary>
        /// Used to retrive session tokens 
        /// </summary>
        /// <param name="rememberMeCookie"></param>
        /// <param name="lna2Cookie"></param>
        /// <returns></returns>
        public string GetSessionTokenValue(string rememberMeCookie, string lna2Cookie)
        {            
            // Replaced by the service's result. A failed call rethrows, so this pre-sized array is
            // never returned.
            string[] sessionTokenValue = new string[3];
            try
            {
                sessionTokenValue = wam.RetrieveSessionToken(rememberMeCookie, lna2Cookie);

                if (!string.IsNullOrWhiteSpace(sessionTokenValue[0]) && !string.IsNullOrWhiteSpace(sessionTokenValue[1]))
                {
                    CommonFunctions.SaveTokens(sessionTokenValue[0], sessionTokenValue[1], rememberMeCookie, lna2Cookie);
                }
            }
            catch (Exception)
            {                
                throw;
            }

            // The third entry is returned whether or not the tokens were saved, so the service's
            // array needs at least three elements.
            return sessionTokenValue[2];            
        }

        /// <summary>
        /// Retrieves the client id
        /// </summary>
        public WamClientResponse ClientId
        {
            get
            {
                return wam.RetrieveClientId();
            }
        }

        /// <summary>
        /// Validate the client against the billback string.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public bool ValidateBillbackString(string clientId)
        {
            string billbackStringText = "The Client you chose does not match the format set by your firm. Please enter a valid Client.";
            var response = wam.ValidateBillbackString(clientId);

            // A null response and an invalid one both end in the error box; an invalid one shows
            // the service's own message instead of the fallback text.
            if (response != null)
            {
                if (response.IsValid)
                {
                    return true;
                }
                billbackStringText = response.Message;
            }

            System.Windows.Forms.MessageBox.Show(billbackStringText, CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            return false;
        }

        /// <summary>
        /// Retrieve the client id assigned to a user
        /// </summary>
        public string GetUserClientId
        {
            get
            {
                ClientIdResponse getUserClientIdResp = wam.GetUserClientId;
                // The id is returned only when a response exists and is marked valid; otherwise
                // callers get an empty string.
                if (getUserClientIdResp != null && getUserClientIdResp.IsValid)
                    return getUserClientIdResp.ClientId;
                return String.Empty;
            }
        }

        /// <summary>
        /// Validate the request
        /// </summary>
        /// <returns></returns>
        public bool ValidateRequest()
        {
            bool valid = false;

            try
            {
                valid = wam.ValidateRequest();
            }
            catch
            {
                // Any exception counts as an invalid request, so callers cannot tell a failed call
                // from a false answer.
                return false;
            }

            return valid;
        }
        #endregion
    }
}
