/*
 * Keeps one shared helper that carries preference, entitlement and user-ID events from
 * Helper.Preferences.Current to the left pane through OfficePaneService, and runs the sign-in,
 * preferences and client ID dialogs when the tab is clicked. ExecuteValidateAndOpenForms loads the
 * configuration if needed, stops on a rejected version and reads the application state from
 * StateManager. It then picks the SAML sign-in window or the preferences dialog, checks the state
 * again and offers the client ID dialog, returning whether the state ends as Ready. The user ID,
 * tokens, entitlement and LSA details are shared through Helper.Preferences.Current. LSA firm
 * details load on a background worker: the LSA flag is set to true before the load and set to
 * false when the worker completes.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.CommunicationModel;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.Zalsatia.Services;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telbeno.Zalsatia.Preferences
{
    public class PreferencesDialogHelper : IDisposable
    {
        #region Public Event Handler

        /// <summary>
        /// Raised by Current_OnUserIDChanged when Helper.Preferences reports a user ID change, with
        /// this helper as sender and empty arguments.
        /// </summary>
        public event EventHandler<EventArgs> OnUserChanged;

        #endregion

        #region Private Members

        /// <summary>
        /// Passed by ref to AsyncUtilities.CreateNewBackgroundWorker in SetLsaFirmAppDetails, which
        /// must leave it non-null, because handlers are attached and the worker is started right
        /// after.
        /// </summary>
        private BackgroundWorker _initLsaFappWorker;
        /// <summary>
        /// Disposed by Dispose(true) when it is non-null.
        /// </summary>
        private Dialogs.ClientIdBrowser _form;
        /// <summary>
        /// Keeps Dispose(bool) from disposing the form a second time.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Created on the first read of Current and reused after that.
        /// </summary>
        private static PreferencesDialogHelper _current;

        #endregion

        #region Public Interface

        /// <summary>
        /// Singleton instance of PreferencesDialogHelper class
        /// </summary>
        public static PreferencesDialogHelper Current
        {
            // The first read creates the instance, and its constructor subscribes to the
            // Helper.Preferences events, so the event forwarding starts only after something reads
            // Current.
            get { return _current ?? (_current = new PreferencesDialogHelper()); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// PreferencesDialogHelper Constructor
        /// </summary>
        PreferencesDialogHelper()
        {
            try
            {
                // The subscriptions run in order inside one try, so an exception here leaves the
                // later handlers unsubscribed; the exception is only logged.
                Helper.Preferences.Current.OnEntitlementUpdated += OnEntitlementUpdated;
                Helper.Preferences.Current.OnPreferenceUpdated += UpdatePreferenceOnChange;
                Helper.Preferences.Current.OnPreferenceUpdatedSavetoDB += UpdatePreferenceOnChangetoDB;
                Helper.Preferences.Current.OnUserIDChanged += Current_OnUserIDChanged;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Calls Dispose(true), and any exception is logged rather than passed to the caller.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        #endregion

        #region Private Methods

        void Current_OnUserIDChanged(object sender, EventArgs e)
        {
            try
            {
                // Skips raising the event when no handler is attached, which would otherwise throw
                // a NullReferenceException (logged by the catch).
                if (OnUserChanged != null)
                {
                    OnUserChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void OnEntitlementUpdated(BRALATRA.ZALSATIA.Shared.Contracts.Data.UserEntitlement entitlement)
        {
            try
            {
                UpdateRibbonOnEntitlementChange(entitlement);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Sends both XML documents to the left pane's "ExecuteUpdatePreferences" command, with the
        /// default preferences first and the user's preferences second.
        /// </summary>
        void UpdatePreferenceOnChange(BRALATRA.ZALSATIA.Shared.Contracts.Data.UserPreferenceDataResponse prefResponse)
        {
            try
            {
                OfficePaneService.Current.ExecuteLeft(null, "ExecuteUpdatePreferences", null,
                    prefResponse.DefaultPreferenceXml,
                    prefResponse.UserPreferenceXml);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Only the user's preference XML is saved; the default XML in the response is not passed
        /// on.
        /// </summary>
        void UpdatePreferenceOnChangetoDB(BRALATRA.ZALSATIA.Shared.Contracts.Data.UserPreferenceDataResponse prefResponse)
        {
            try
            {
                SaveUserPreferenceToDb(prefResponse.UserPreferenceXml);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Method to save user's preferences to Db..
        /// </summary>
        public void SaveUserPreferenceToDb(string userPreference)
        {
            // A new manager is created for each save, and exceptions reach the caller, because
            // this method has no catch.
            UserPreferenceManager manager = new UserPreferenceManager();
            manager.SaveUserPreferenceToDb(userPreference);
        }

        private void UpdateRibbonOnEntitlementChange(BRALATRA.ZALSATIA.Shared.Contracts.Data.UserEntitlement entitlement)
        {
            try
            {
                // The entitlement object is passed unchanged to the left pane's
                // "ExecuteUpdateRibbonOnEntitlementChange" command.
                OfficePaneService.Current.ExecuteLeft(null, "ExecuteUpdateRibbonOnEntitlementChange", null, entitlement);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// With checkOnlySignIn set, returns true for any final state except SignInRequired and
        /// skips the client ID step. Otherwise it returns true only when the state after the client
        /// ID step is Ready. It returns false when the configuration cannot be loaded, when the
        /// version is rejected, or when any exception is caught.
        /// </summary>
        public bool ExecuteValidateAndOpenForms(bool checkOnlySignIn)
        {
            try
            {

                if (TelbenoVcmConfiguration.Current.ConfigLoaded == false)
                {
                    if (ExecuteGetVcmOnTabClick() == false)
                    {
                        return false;
                    }
                }

                // A rejected version shows the version dialog and ends the flow before any
                // authentication.
                if (
                    VersionManager.Current.CurrentStatus.Equals(
                        VersionStatus.Rejected))
                {

                    VersionManager.Current.DisplayVersionDialog();
                    return false;
                }

                //Updating the Entitlements..
                bool isPIBUp = CommonFunctions.IsSamlAuthFileFound;
                // This state can be changed locally to SignInRequired below, and it is read again
                // from StateManager after the dialogs.
                TelbenoApplicationState state = StateManager.Validate();

                #region PIB Auth

                // Captured before authentication so the overall timing below covers every step
                // from here to the end of authentication.
                DateTime on = DateTime.Now;

                //perform mixin authentication..
                if ((state.Equals(TelbenoApplicationState.ClientIdNotRequired))
                        || (state.Equals(TelbenoApplicationState.Authenticate)))
                {
                    // The remember-me value is read from the cookies for the configured
                    // "CookieDomainUrl".
                    string rememberMeValueFromCookie = CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri((TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));

                    string rmTokenValue = CommonFunctions.GetRmTokenFromTokensXml;

                    SecurityManager securityManager = new SecurityManager();

                    // A new session is fetched when no SAML auth file exists and either the tokens
                    // XML does not hold the cookie value or no user is set. For example, a tokens
                    // XML value of "a" and a cookie value of "b" make string.Compare non-zero, so
                    // the client ID and ribbon are cleared and the session and entitlement are
                    // reloaded. string.Compare returns 0 when both values are null.
                    if (!isPIBUp
                        && (!string.Compare(rmTokenValue, rememberMeValueFromCookie).Equals(0)
                            || Helper.Preferences.Current.CurrentTelbenoUserId.Equals("None")))
                    {
                        ClientIdManager.SetClientIdValue(string.Empty);
                        ClientIdManager.SetState(ClientIdState.NotFound);
                        ClientIdManager.SetIsMandatoryClientId(false);
                        ClientIdManager.SetDescPermId(string.Empty);
                        ClientIdManager.SetClientValidationFlag(false, string.Empty);
                        UpdateRibbon(string.Empty);
                        InstrumentationHelper.SetPerformanceParameters();
                        PerformanceTimer.ServiceStart = DateTime.Now;
                        // Comes back as an empty string when GetSessionToken catches an
                        // authentication exception, and ExecuteUpdateEntitlement then saves that
                        // blank user ID and skips the entitlement call.
                        string userId = GetSessionToken(rememberMeValueFromCookie, string.Empty);
                        PerformanceTimer.ServiceEnd = DateTime.Now;
                        InstrumentationHelper.ShowPerformanceMessage("GetSessionTokenValue Call On Tab Click");
                        ExecuteUpdateEntitlement(userId);
                    }
                    // Validate Request if authentication is via cookies..
                    else if (state.Equals(TelbenoApplicationState.Authenticate))
                    {
                        CommonFunctions.GetTokens(rememberMeValueFromCookie);
                        InstrumentationHelper.SetPerformanceParameters();
                        PerformanceTimer.ServiceStart = DateTime.Now;
                        bool isValid = securityManager.ValidateRequest();
                        PerformanceTimer.ServiceEnd = DateTime.Now;
                        InstrumentationHelper.ShowPerformanceMessage("ValidateRequest Call On Tab Click");
                        if (!isValid) state = TelbenoApplicationState.SignInRequired;
                    }

                    // When a SAML auth file exists, a hidden sign-in is tried first, and a blank
                    // browser token afterwards means the user still has to sign in.
                    if (isPIBUp)
                    {
                        ExecuteShowSignInDialog(PreferenceCallerType.Auto, true);
                        if (string.IsNullOrWhiteSpace(Helper.Preferences.Current.LNA2TokenInBrowser))
                        {
                            state = TelbenoApplicationState.SignInRequired;
                        }
                    }
                    else if (Helper.Preferences.Current.CurrentTelbenoUserId.Equals("None"))
                        ExecuteShowPreferencesDialog(PreferenceCallerType.Auto);
                }

                #endregion

                #region SignInRequired
                // The user ID is reset to "None" first. On the SAML path, the stored tokens are
                // removed and the visible sign-in window is shown; otherwise the preferences
                // dialog opens.
                if (state == TelbenoApplicationState.SignInRequired)
                {
                    Helper.Preferences.Current.SaveCurrentTelbenoUserId("None");
                    if (isPIBUp)
                    {
                        CommonFunctions.RemoveTokensFromTokensXml(true);
                        ExecuteShowSignInDialog(PreferenceCallerType.Auto, false);
                    }
                    else
                        ExecuteShowPreferencesDialog(PreferenceCallerType.Auto);

                }
                #endregion

                #region AuthenticationTime
                InstrumentationHelper.SetPerformanceParameters();
                // Resetting the start times to the captured moment makes this message report the
                // whole authentication, not just the last service call.
                PerformanceTimer.ServiceStart = on;
                PerformanceTimer.PreprocessStart = on;
                PerformanceTimer.ServiceEnd = DateTime.Now;
                InstrumentationHelper.ShowPerformanceMessage("Overall Authentication Time On Tab Click");
                #endregion

                // Read again because the dialogs above can change the sign-in and client ID state.
                state = StateManager.Validate();
                if (checkOnlySignIn == true)
                {
                    if (state == TelbenoApplicationState.SignInRequired)
                    {
                        return false;
                    }
                    return true;
                }

                #region ClientId
                // After the client ID dialog the state is checked once more, so a client ID left
                // unresolved makes the method return false.
                if (state == TelbenoApplicationState.ClientIdCheckRequired)
                {
                    ClientIdHelpers clientIdHelpers = new ClientIdHelpers();
                    clientIdHelpers.ShowClientIdDialog();
                    state = StateManager.Validate();
                }
                #endregion

                return state == TelbenoApplicationState.Ready;


            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the hidden-mode sign-in leaves a non-blank browser token. Only
        /// TelbenoServiceException is caught here; ExecuteShowSignInDialog also logs other
        /// exceptions itself.
        /// </summary>
        public bool ExecuteValidateSAMLAuthentication()
        {
            try
            {
                // Hidden mode first shows a progress form and opens the visible window only if
                // that progress form does not report success.
                ExecuteShowSignInDialog(PreferenceCallerType.Auto, true);
                if (string.IsNullOrWhiteSpace(Helper.Preferences.Current.LNA2TokenInBrowser))
                {
                    return false;
                }
                return true;

            }
            catch (ExceptionHandler.TelbenoServiceException telbenoException)
            {
                AddInTrace.WriteException(telbenoException);
            }
            return false;
        }

        /// <summary>
        /// Method to show preferences dialog window..
        /// </summary>
        public void ExecuteShowPreferencesDialog(PreferenceCallerType appType)
        {
            try
            {
                ShowPreferences(appType);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Method to showSignIn dialog window doesnt validate for lsa and other conditions.
        /// </summary>
        public void ExecuteShowSignInDialog(PreferenceCallerType appType, bool showHiddenMode)
        {
            try
            {
                ShowSignInDialog(appType, showHiddenMode);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// In hidden mode, the SAML window is queued on the dispatcher at Render priority and the
        /// progress form is then shown modally; its modal loop runs the queued window, which
        /// receives frmProgress. A true ScreenResult skips the visible window; otherwise, or
        /// without hidden mode, a visible SAMLSignInWindow is shown.
        /// </summary>
        private static void ShowSignInDialog(
            PreferenceCallerType callerType, bool showHiddenMode)
        {
            try
            {
                // Stops without showing any window when the configuration cannot be loaded or the
                // version is rejected.
                if (TelbenoVcmConfiguration.Current.ConfigLoaded == false)
                {
                    if (ExecuteGetVcmOnTabClick() == false)
                    {
                        return;
                    }
                }

                // Sets the LSA details flag to true before the dialog;
                // InitLsaFappWorker_RunWorkerCompleted sets it back to false.
                Helper.Preferences.Current.SaveLsaFappDetails(true);

                bool showVisibleDialog = true;

                if (showHiddenMode)
                {
                    using (var frmProgress = new ProgressForm(DocumentOperation.SaveToDMS, false))
                    {
                        frmProgress.ViewModel.SetCancelVisiblity(false);
                        // Uses the calling thread's dispatcher when none has been stored, so the
                        // queued window runs on this thread.
                        if (UIThreadSynchronization.Dispatcher == null)
                        {
                            UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        }
                        UIThreadSynchronization.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            var samlSignInWindow = new SAMLSignInWindow(callerType, true, frmProgress);
                            samlSignInWindow.ShowDialog();
                        }), System.Windows.Threading.DispatcherPriority.Render);
                        frmProgress.ShowDialog();
                        if (frmProgress.ScreenResult)
                        {
                            showVisibleDialog = false;
                        }
                    }
                }

                if (showVisibleDialog)
                {
                    SAMLSignInWindow samlSignInWindow = new SAMLSignInWindow(callerType, false);
                    samlSignInWindow.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }



        /// <summary>
        /// Method to show Preferences..
        /// </summary>
        private void ShowPreferences(
            PreferenceCallerType callerType)
        {
            // After the modal window closes, this method writes any returned client ID and updates
            // the ribbon after a sign-out, asking for a client ID if one is needed. It then sends
            // a non-null default jurisdiction to the left pane and starts loading LSA details for
            // an LSA firm once the state is Ready or ClientIdNotRequired.
            try
            {
                if (TelbenoVcmConfiguration.Current.ConfigLoaded == false)
                {
                    if (ExecuteGetVcmOnTabClick() == false)
                    {
                        return;
                    }
                }

                Helper.Preferences.Current.SaveLsaFappDetails(true);

                //opening form dialog..
                PreferencesWindow window = new PreferencesWindow(callerType);

                window.ShowDialog();

                if (Helper.Preferences.Current.IsClientIdReturnValueSet)
                {
                    ClientIdHelpers.WriteClientId(
                    Helper.Preferences.Current.ClientIdReturnValue);
                }

                // After a sign-out the ribbon shows an empty client ID if sign-in is required, or
                // else the current client ID, followed by the client ID dialog if the state still
                // needs one.
                if (Helper.Preferences.Current.HasSignedOutHappened)
                {
                    TelbenoApplicationState appState = StateManager.Validate();
                    if (appState == TelbenoApplicationState.SignInRequired)
                    {
                        UpdateRibbon(string.Empty);
                    }
                    else
                    {
                        UpdateRibbon(ClientIdHelpers.ExecuteGetCurrentClientIdValue());
                        if (StateManager.Validate() == TelbenoApplicationState.ClientIdCheckRequired)
                        {
                            ClientIdHelpers clientIdHelpers = new ClientIdHelpers();
                            clientIdHelpers.ExecuteShowClientIdDialog();
                        }
                    }
                }

                // Test for DefaultJurisdiction property being set.
                // If not null ...
                if (Helper.Preferences.Current.DefaultJurisdiction != null)
                {
                    //... call Left Pane to set.
                    ExecuteSetDefaultJurisdictionToLeftPane(Helper.Preferences.Current.DefaultJurisdiction);
                }

                // A fresh state is read here because the dialogs above can change it.
                TelbenoApplicationState state = StateManager.Validate();
                if ((state.Equals(TelbenoApplicationState.ClientIdNotRequired)
                    || state.Equals(TelbenoApplicationState.Ready))
                    && Helper.Preferences.Current.TelbenoUserEntitlement.LsaFirm)
                {
                    SetLsaFirmAppDetails();
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        public void ExecuteSetDefaultJurisdictionToLeftPane(Jurisdiction defaultJurisdiction)
        {
            try
            {
                OfficePaneService.Current.ExecuteLeft(null, "ExecuteSetDefaultJurisdictionToLeftPane", null, defaultJurisdiction);
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }

        /// <summary>
        /// Method to show preferences from the suggestion dialog..
        /// </summary>
        public void ExecuteShowPreferencesFromSuggestionDialog()
        {
            try
            {
                ShowPreferences(PreferenceCallerType.SuggestPreferences);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Attaches the handlers and starts the worker, so the load runs in the background and this
        /// method returns at once.
        /// </summary>
        private void SetLsaFirmAppDetails()
        {
            AsyncUtilities.CreateNewBackgroundWorker(ref _initLsaFappWorker);
            _initLsaFappWorker.DoWork += InitLsaFappWorker_DoWork;
            _initLsaFappWorker.RunWorkerCompleted += InitLsaFappWorker_RunWorkerCompleted;
            _initLsaFappWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Returns false when the configuration call throws TelbenoServiceException (after showing
        /// a connection error box) or when the version is rejected; other exceptions propagate to
        /// the caller.
        /// </summary>
        public static bool ExecuteGetVcmOnTabClick()
        {
            VCMManager vcmmanager = new VCMManager();
            try
            {
                // The version status is read only after RetrieveConfig returns, so a rejected
                // version leads to false even when the call succeeds.
                vcmmanager.RetrieveConfig();
                //Bump release check.
                if (VersionManager.Current.CurrentStatus == VersionStatus.Rejected)
                {
                    return false;
                }
            }
            catch (ExceptionHandler.TelbenoServiceException telbenoServiceException)
            {
                AddInTrace.WriteException(telbenoServiceException);
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("ConnectionError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs when the worker finishes, whether or not DoWork found any details, and clears the
        /// flag set by ShowSignInDialog, ShowPreferences or ExecuteUpdateEntitlement.
        /// </summary>
        private void InitLsaFappWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Making it false once LSA Fapp details are retrieved ..
            Helper.Preferences.Current.SaveLsaFappDetails(false);
        }

        private void InitLsaFappWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BRALATRA.ZALSATIA.Shared.Contracts.Data.LsaVcmResponse result = SecurityManager.LsaFappDetails;
            // A null response leaves the previous URL, category and results names unchanged.
            if (result != null)
            {
                Helper.Preferences.Current.LsaFappUrl = result.LsaFappBaseUrl;
                Helper.Preferences.Current.CategoryName = result.CategoryName;
                Helper.Preferences.Current.ResultsName = result.ResultsName;
            }
        }

        /// <summary>
        /// function used to update ribbon on tab click.
        /// </summary>
        private void UpdateRibbon(string clientIdValue)
        {
            try
            {
                // Turns null into an empty string so the left pane's "ExecuteUpdateClientId"
                // command gets a value.
                if (string.IsNullOrEmpty(clientIdValue))
                {
                    clientIdValue = string.Empty;
                }
                OfficePaneService.Current.ExecuteLeft(null, "ExecuteUpdateClientId", null, clientIdValue);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Returns the session token from SecurityManager, or an empty string after an
        /// authentication exception. In that case the stored tokens are removed and the sign-in
        /// window is shown when a SAML auth file exists, or the preferences dialog otherwise. Any
        /// other exception is rethrown to the caller.
        /// </summary>
        private string GetSessionToken(string rememberMeCookie, string lna2Cookie)
        {
            string result = string.Empty;
            try
            {
                result = new SecurityManager().GetSessionTokenValue(rememberMeCookie, lna2Cookie);
            }
            catch (ExceptionHandler.TelbenoAuthenticationException)
            {
                if (CommonFunctions.IsSamlAuthFileFound)
                {
                    CommonFunctions.RemoveTokensFromTokensXml(true);
                    ExecuteShowSignInDialog(PreferenceCallerType.Auto, false);
                }
                else
                    ExecuteShowPreferencesDialog(PreferenceCallerType.Auto);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Updates the Entitlements..
        /// </summary>
        public void ExecuteUpdateEntitlement(string userId)
        {
            try
            {
                // The user ID is saved before the blank check, so a blank value replaces the
                // stored one and no entitlement is fetched.
                Helper.Preferences.Current.SaveCurrentTelbenoUserId(userId);
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    SecurityManager securityManager = new SecurityManager();
                    InstrumentationHelper.SetPerformanceParameters();
                    PerformanceTimer.ServiceStart = DateTime.Now;
                    BRALATRA.ZALSATIA.Shared.Contracts.Data.UserEntitlement entitlement = securityManager.UserEntitlement;
                    PerformanceTimer.ServiceEnd = DateTime.Now;
                    InstrumentationHelper.ShowPerformanceMessage("GetEntitlement Call On Tab Click");
                    if (entitlement != null)
                    {
                        // The client ID return value is set only when the flag is true, while
                        // SetClientValidationFlag runs for every entitlement that is not null.
                        if (entitlement.ClientValidationFlag)
                        {
                            ClientIdHelpers.SetClientIDReturnValue(
                                entitlement.ClientValidationFlag);
                        }
                        ClientIdHelpers.SetClientValidationFlag();
                        // Only the customer ID is copied into the stored entitlement; the LsaFirm
                        // check below reads the stored entitlement, not the fetched one.
                        Helper.Preferences.Current.TelbenoUserEntitlement.CustomerId = entitlement.CustomerId;
                        if (Helper.Preferences.Current.TelbenoUserEntitlement.LsaFirm)
                        {
                            Helper.Preferences.Current.SaveLsaFappDetails(true);
                            SetLsaFirmAppDetails();
                        }
                    }
                }
            }

            catch (ExceptionHandler.TelbenoAuthenticationException)
            {
                // An authentication failure leads to a new sign-in through the same SAML or
                // preferences choice that GetSessionToken makes.
                if (CommonFunctions.IsSamlAuthFileFound)
                {
                    CommonFunctions.RemoveTokensFromTokensXml(true);
                    ExecuteShowSignInDialog(PreferenceCallerType.Auto, false);
                }
                else
                    ExecuteShowPreferencesDialog(PreferenceCallerType.Auto);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }



        /// <summary>
        /// Clean all the resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // With disposing false, nothing is released, but the instance is still marked as
                // disposed.
                if (!this._disposed)
                {

                    if (disposing)
                    {
                        if (_form != null)
                        {
                            _form.Dispose();
                        }
                    }
                }
                _disposed = true;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }



        #endregion
    }
}
