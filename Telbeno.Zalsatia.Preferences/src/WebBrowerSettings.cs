/*
 * Drives the embedded WinForms WebBrowser that shows the Telbeno sign-in pages and turns what it
 * shows into sign-in status events. The private constructor, reached through Instance or Reset,
 * creates the browser, reads the sign-in URL and cookie settings from the SAML file or
 * configuration, and starts the first navigation. After that, the browser's events do the work.
 * Clicks on the page capture the typed credentials and decide whether the next navigation is
 * cancelled. Each completed page is sorted by its title or text, and a signed-in page triggers
 * cookie and token checks and then the authentication service. All progress goes out through two
 * static events that share one mutable status object.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Preferences.UserControls;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.ZALSATIA.Manager;
using Telbeno.ZALSATIA.Manager.Client;
using Application = System.Windows.Application;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Security.Cryptography;
using Telbeno.Zalsatia.Services;

namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// The constructor is private, so an instance only comes from Instance or Reset. Callers reach
    /// the WinForms browser through BrowserControl.
    /// </summary>
    public class WebBrowerSettings : System.Windows.Controls.UserControl,IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Filled on first access to Instance and overwritten by Reset.
        /// </summary>
        private static WebBrowerSettings _instance;
        /// <summary>
        /// DocumentCompleted sets this to true and nothing here clears it. Until it is set,
        /// CheckSignInStatus returns false without looking at the page.
        /// </summary>
        private bool m_docComplete = false;
        /// <summary>
        /// Read from the page's userid field on each click. It must be non-empty, together with
        /// m_password, for CheckSignInStatus to call the authentication service without the SAML
        /// override.
        /// </summary>
        private string m_userid = "";
        /// <summary>
        /// Read from the page's password field on each click. This class only tests whether it is
        /// empty.
        /// </summary>
        private string m_password = "";
        /// <summary>
        /// Holds the result of the last sign-in check. DocumentCompleted stores CheckSignInStatus's
        /// return here, and SAML without an lna2 redirect forces it back to false. SetStatus reads
        /// it to choose the success message.
        /// </summary>
        private bool m_signinStatus = false;
        /// <summary>
        /// The Navigating handler copies this into e.Cancel. A click on the page sets it to true
        /// first. Only the click branches for known buttons, fields and links set it back to false,
        /// so any other click blocks the navigation it starts.
        /// </summary>
        private bool m_shouldCancelNavigation = false;
        /// <summary>
        /// When true, InitiateBrowser skips the first navigation and SetStatus shows the
        /// background-validation message. The Navigating, DocumentCompleted and
        /// SetBrowserProperties paths clear it.
        /// </summary>
        private bool m_blnSigningPageNavigationInProgress = false;
        /// <summary>
        /// True while a sign-in or result page is displayed. It blocks the first navigation in
        /// InitiateBrowser and selects SetStatus's prompt when the user is not signed in.
        /// </summary>
        private bool m_blnIsSignInPageShowing = false;
        /// <summary>
        /// One status object is reused for every OnStatusUpdated and OnSigninStatusChanged raise.
        /// Each handler changes its fields before raising, so subscribers always see the latest
        /// state rather than a snapshot.
        /// </summary>
        private SignInStatusEventArgs _statusArgs = null;
        /// <summary>
        /// Created by the constructor, released by Dispose, and set to null there.
        /// </summary>
        private WebBrowser _wbTelbenoWebBrowser = null;
        /// <summary>
        /// Limits the cookie-clearing redirect in DocumentCompleted to once per failed check. It is
        /// reset on successful sign-in and set on SAML sign-out.
        /// </summary>
        private bool _isCookieChecked = false;
        /// <summary>
        /// Set when an element with id signout is clicked. CheckSignInStatus then stores the user
        /// ID "None" when it skips authentication, and a successful sign-in clears the flag.
        /// </summary>
        private bool _isSignOutClicked = false;
        /// <summary>
        /// Set by clicks on forgot-password or forgot-ID links so DocumentCompleted shows the
        /// matching prompt once. Each branch that matches clears it.
        /// </summary>
        private bool _isForgotClicked = false;
        /// <summary>
        /// True once both credential fields held values at a click. It stops DocumentCompleted from
        /// treating missing tokens or cookies as signed out.
        /// </summary>
        private bool _isSignedIn = false;
        /// <summary>
        /// Makes the first-visit cookie wipe for user "None" run only once. It is cleared after a
        /// successful sign-in, so the next cycle repeats the wipe.
        /// </summary>
        private bool _isFirstSignInChecked = false;
        /// <summary>
        /// Set when a completed page has a sign-in title. SetStatus copies it into
        /// StayOnSignedInPage, and nothing here sets it back to false.
        /// </summary>
        private bool _isNavigatefromSignInPage = false;
        /// <summary>
        /// Set when the sign-out element is handled. It hides the browser in Navigating and makes
        /// the next sign-in page clear cookies and client-ID state before it redirects to the
        /// remove-cookie URL.
        /// </summary>
        private bool _cameFromSignout = false;
        /// <summary>
        /// Set by cancel clicks. It keeps the browser visible when the session-ended page is shown.
        /// </summary>
        private bool _returnToSignin = false;
        /// <summary>
        /// Lets Dispose(bool) release the browser only on its first call.
        /// </summary>
        private bool _disposed;


        #endregion Private Fields
        #region Events
        /// <summary>
        /// Event indicates to update the sign in status
        /// </summary>
        public static event UpdateStatusDelegate OnStatusUpdated;

        /// <summary>
        /// Event indicates that sign in status has changed
        /// </summary>
        public static event UpdateStatusDelegate OnSigninStatusChanged;
        #endregion Events

        #region Public Properties
        public static WebBrowerSettings Instance
        {
            get
            {
                // The first access runs the private constructor, which also starts navigating to
                // the sign-in URL, so reading Instance has that side effect once.
                if (null == _instance)
                {
                    _instance = new WebBrowerSettings();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Instance of browser control which is used to show the sign in and get the user information.
        /// </summary>
        public WebBrowser BrowserControl
        {
            get
            {
                // Returns null after Dispose.
                return _wbTelbenoWebBrowser;
            }
        }

        #region Public Properties

        /// <summary>
        /// SetBrowserDefaults assigns this: the SAML URL when the SAML file is found, otherwise the
        /// service URL plus SignInSettings. If it contains "authtype", every click is allowed to
        /// navigate and DocumentCompleted switches to the generic credential prompt.
        /// </summary>
        public Uri TelbenoAuthUrl
        {
            get;
            set;
        }

        /// <summary>
        /// SetBrowserDefaults sets this to the configured LNRMCookieName. GetRememberCookie reads
        /// that setting from configuration directly rather than from this property.
        /// </summary>
        public string SessionCookieSetting
        {
            get;
            set;
        }

        /// <summary>
        /// Auth success url to be checked when sign in is successful
        /// </summary>
        public Uri AuthSuccessUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Built from the CookieDomainUrl setting in SetBrowserDefaults. The cookie lookups below
        /// build their own Uri from the same setting.
        /// </summary>
        public Uri CookieDomainUrl
        {
            get;
            set;
        }

        #endregion Public Properties

        #endregion Public Properties


        #region Constructor
        private WebBrowerSettings()
        {
            // If an earlier instance already holds a browser, that control is taken over without
            // attaching handlers or navigating again. Otherwise a new browser is created, and
            // InitiateBrowser wires its events and starts the first navigation.
            if (_instance != null && _instance._wbTelbenoWebBrowser != null)
            {
                _wbTelbenoWebBrowser = _instance._wbTelbenoWebBrowser;
            }
            else
            {
                _wbTelbenoWebBrowser = new WebBrowser();
                InitiateBrowser();
            }
        }

        public static void Reset()
        {
            // Drops the current instance and builds a new one. The static events keep their
            // subscribers because they don't belong to any instance.
            _instance = null;
            _instance = new WebBrowerSettings();
        }
        
        #endregion Constructor

        #region Private Methods



        /// <summary>
        /// This function initiates the sign in browser.
        /// It attaches the required events and navigates to the login page and handle the result.
        /// </summary>
        private void InitiateBrowser()
        {
           
            // Prepares the shared status object, clears the client-ID and signed-out preference
            // flags, attaches Navigated and Navigating, and reads the URLs. DocumentCompleted and
            // ProgressChanged are attached only when no sign-in is pending, shown or done. Because
            // InitiateBrowser is only called from the constructor, where those flags start false,
            // this is always true here.
            _statusArgs = new SignInStatusEventArgs
            {
                ShowProgress = true
            };


            // The GrayTextBrush set when the first navigation starts replaces this color.
            _statusArgs.MessageColor = SystemColors.ControlTextBrush;
            _statusArgs.IsInProgress = true;
            

            // Clearing both flags means a new instance starts with no client-ID result and no
            // recorded sign-out.
            Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
            Telbeno.Zalsatia.Helper.Preferences.Current.HasSignedOutHappened = false;

            _wbTelbenoWebBrowser.Navigated += TelbenoBrowser_Navigated;
            _wbTelbenoWebBrowser.Navigating += TelbenoBrowser_Navigating;
            _wbTelbenoWebBrowser.ScrollBarsEnabled = true;
            
            SetBrowserDefaults();
            if (!m_blnSigningPageNavigationInProgress && !m_signinStatus && !m_blnIsSignInPageShowing)
            {
                _wbTelbenoWebBrowser.DocumentCompleted += TelbenoBrowser_DocumentCompleted;
                _statusArgs.Message = "Validating credentials. Please wait...";
                _statusArgs.MessageColor = SystemColors.GrayTextBrush;
                if (OnStatusUpdated != null)
                {
                    // Subscribers get the "Validating credentials" message with IsInProgress set
                    // to true before any page loads.
                    OnStatusUpdated(this, _statusArgs);
                }
                _wbTelbenoWebBrowser.ProgressChanged += TelbenoBrowser_ProgressChanged;
                // Cleared so the Navigating handler lets this first navigation through.
                m_shouldCancelNavigation = false;
                // Navigate runs after SetBrowserDefaults because TelbenoAuthUrl is only assigned
                // there.
                _wbTelbenoWebBrowser.Navigate(TelbenoAuthUrl);
            }
            
        }

        /// <summary>
        /// This function read the url and assign the default values to browser.
        /// </summary>
        private void SetBrowserDefaults()
        {

            // Chooses the sign-in URL: the SAML URL when the SAML file is present, otherwise the
            // service base URL joined to the SignInSettings suffix with no separator. A base of
            // "A" and a suffix of "B" give "AB". new Uri throws if the joined text, or the
            // CookieDomainUrl setting, is not an absolute URI.
            if (CommonFunctions.IsSamlAuthFileFound)
            {
                TelbenoAuthUrl = CommonFunctions.GetSamlAuthenticationUrl;
            }
            else
            {               
                string baseURL = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                string suffix = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                TelbenoAuthUrl = new Uri(baseURL + suffix);
            }
            CookieDomainUrl = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
            SessionCookieSetting = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LNRMCookieName");
        }

        /// <summary>
        /// This function checks the sign in status.
        /// It does a cookie check and on false cookie check user id and password element 
        /// to see if sign in is successful.
        /// On true status, it retrieves the user information and check the result from webservice.
        /// </summary>
        /// <returns></returns>
        private bool CheckSignInStatus()
        {
            // Returns true only when the loaded signed-in page passes the SAML token check or the
            // remember-cookie check. Along the way it may call the authentication service and load
            // entitlements and user preferences. Only CookieException is caught and turned into
            // false; other exceptions propagate to the caller.
            try
            {
            // Without a completed document there are no cookies or elements to read.
            if (!m_docComplete || _wbTelbenoWebBrowser.Document == null)
            {
                return false;
            }

                // Starts optimistic. The branches below can only lower it to false or return false
                // early.
                m_signinStatus = true;
                // Becomes true only under SAML, when the browser's lna2 token differs from the
                // stored one and entry 1 or 2 of the stored token array is empty. It lets
                // authentication run without typed credentials.
                bool forceReAuthenticationOverSaml = false;
                bool isSamlAuthenticationEnabled = CommonFunctions.IsSamlAuthFileFound;
                // The URL test ignores case because the text is lowercased first. The value is
                // then read with the key "lna2", so a query of "?lna2=abc&x=1" stores the token
                // "abc".
                if (_wbTelbenoWebBrowser.Document.Url != null && _wbTelbenoWebBrowser.Document.Url.ToString().ToLower().Contains("lna2="))
                {
                    if (isSamlAuthenticationEnabled)
                {

                        NameValueCollection request = HttpUtility.ParseQueryString(_wbTelbenoWebBrowser.Document.Url.Query);
                        if (request != null && request.HasKeys())
                            Telbeno.Zalsatia.Helper.Preferences.Current.LNA2TokenInBrowser = request.Get("lna2");
                    }
                }
                if (isSamlAuthenticationEnabled)
                {
                    // Under SAML, a missing browser token means the user is not signed in. A token
                    // that is present keeps the optimistic true even when it matches the stored
                    // one.
                    if (!string.IsNullOrWhiteSpace(Telbeno.Zalsatia.Helper.Preferences.Current.LNA2TokenInBrowser))
                    {

                        // string.Compare returns 0 only for equal strings, so any other result
                        // means the stored token and the browser token differ.
                        int compare = string.Compare(CommonFunctions.GetLna2TokenFromTokensXml, Telbeno.Zalsatia.Helper.Preferences.Current.LNA2TokenInBrowser);
                        bool IsLNA2TokenChanged = !compare.Equals(0);
                        if (IsLNA2TokenChanged)
                        {
                            // The re-authentication is forced when entry 1 or entry 2 of this
                            // array is empty.
                            string[] tokens = CommonFunctions.GetTokens(string.Empty);
                            bool isXsrfTokenMissing = string.IsNullOrEmpty(tokens[1]) || string.IsNullOrEmpty(tokens[2]);

                            if (isXsrfTokenMissing)
                                forceReAuthenticationOverSaml = true;
                        }

                }
                    else
                    {
                        m_signinStatus = false;
                    }
                }
                else
                {
                    // Without SAML, the check starts from the page's own cookie string. The RM
                    // cookie is fetched from the cookie container for CookieDomainUrl only when
                    // that string is non-empty but lacks rmcookie. An empty string is not retried
                    // and fails the test below.
                    string value = _wbTelbenoWebBrowser.Document.Cookie;
                    if (!string.IsNullOrEmpty(value) && !value.ToLower().Contains("rmcookie"))
                    {
                        Uri uri = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
                         
                        CookieContainer container = CookieHelper.GetUriCookieContainer(uri);

                        value = CommonFunctions.GetRMCookieWithName(container);
                    }

                    // Fails when no RM cookie is present, or when the string also contains upi.
                    // For example, "RMCookie=a; upi=b" returns false.
                    if (string.IsNullOrEmpty(value) || !value.ToLower().Contains("rmcookie") || (value.ToLower().Contains("rmcookie") && value.ToLower().Contains("upi")))
                    {
                        return false;
                    }

                    // The test above ignores case but this one doesn't. A lowercase "rmcookie=a"
                    // passes above, yet it clears the status here when IsTelbenoCookieFound also
                    // returns false.
                    if (!CookieHelper.IsTelbenoCookieFound() && !value.Contains("RMCookie"))
                    {
                        m_signinStatus = false;
                    }
                }

                // Authentication runs only when the status is positive and either the SAML
                // re-authentication flag is set or both typed credentials are present. Otherwise
                // no service is called and the status is returned as it is.
                if (m_signinStatus && (forceReAuthenticationOverSaml || (!string.IsNullOrEmpty(m_userid) && !string.IsNullOrEmpty(m_password))))
                {
                        HtmlElement telbenoIdNode = _wbTelbenoWebBrowser.Document.GetElementById("TelbenoId");

                        // The TelbenoId meta element on the signed-in page takes priority over
                        // the typed user ID.
                        string userId = telbenoIdNode != null ? telbenoIdNode.GetAttribute("content") : m_userid;

                        UserEntitlement userEntitlement = null;

                        // Marks the start of the whole authentication. It is used below to report
                        // the overall time, which includes entitlement and preference loading.
                        System.DateTime time1 = System.DateTime.Now;

                        // Under SAML the calls run even with an empty user ID, and the empty ID is
                        // then saved.
                        if (!string.IsNullOrWhiteSpace(userId) || isSamlAuthenticationEnabled)
                        {
                            Telbeno.Zalsatia.Helper.Preferences.Current.SaveCurrentTelbenoUserId(userId);

                            string token = string.Empty;

                            // Without SAML, the named remember cookie is tried first.
                            if (!isSamlAuthenticationEnabled)
                            {
                                token = GetRememberCookie();
                            }

                            // Fallback: the document cookie is split on ';' and the first part
                            // containing RMCookie is taken. "a=1; RMCookie=xyz" yields "
                            // RMCookie=xyz", which is trimmed and stripped to "xyz".
                            if (string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(_wbTelbenoWebBrowser.Document.Cookie) && _wbTelbenoWebBrowser.Document.Cookie.ToLower().Contains("rmcookie"))
                            {
                                string[] cookies = _wbTelbenoWebBrowser.Document.Cookie.Split(';');
                                foreach (var item in cookies)
                            {
                                    if (item.Contains("RMCookie"))
                                {
                                        token = item.Trim().Replace("RMCookie=", string.Empty);
                                        break;
                                    }
                                }
                            }

                            //API call to authenticate user
                            SecurityManager securityMan = new SecurityManager();
                            InstrumentationHelper.SetPerformanceParameters();
                            PerformanceTimer.ServiceStart = System.DateTime.Now;

                            // Both the remember-cookie value and the browser lna2 token are
                            // passed. Either may be empty, depending on the mode.
                            securityMan.AuthenticateUser(token, Telbeno.Zalsatia.Helper.Preferences.Current.LNA2TokenInBrowser);
                           
                            PerformanceTimer.ServiceEnd = System.DateTime.Now;
                            InstrumentationHelper.ShowPerformanceMessage("AuthenticateUser Call On SignInSettings");

                            //Get user entitlement               
                            InstrumentationHelper.SetPerformanceParameters();
                            PerformanceTimer.ServiceStart = System.DateTime.Now;
                            // UserEntitlement is read from the same SecurityManager instance that
                            // AuthenticateUser was called on.
                            userEntitlement = securityMan.UserEntitlement;
                            PerformanceTimer.ServiceEnd = System.DateTime.Now;
                            InstrumentationHelper.ShowPerformanceMessage("GetEntitlement Call On SignInSettings");

                        }

                        // A null entitlement skips client-ID setup and preference loading; timing
                        // is still reported. This happens when there is no user ID outside SAML,
                        // or when none is returned.
                        if (userEntitlement != null)
                        {
                            // The client-ID return value is stored only when the flag is true, so
                            // a false flag leaves the previously stored value in place.
                            if (userEntitlement.ClientValidationFlag)
                            {
                                SetClientIDReturnValue(userEntitlement.ClientValidationFlag);
                            }
                            // Runs whatever the flag is, because it fetches its own client-ID
                            // response.
                            SetClientValidationFlag();

                            // The customer ID is copied before the details are saved and
                            // preferences are loaded from the database.
                            Telbeno.Zalsatia.Helper.Preferences.Current.TelbenoUserEntitlement.CustomerId = userEntitlement.CustomerId;
                            Telbeno.Zalsatia.Helper.Preferences.Current.SaveLsaFappDetails(false);
                            UserPreferenceManager userPreferenceManager = new UserPreferenceManager();
                            userPreferenceManager.GetUserPreferenceFromDb();
                        }
                        // The overall time runs from time1 to now, so it covers both service calls
                        // and the entitlement follow-up.
                        InstrumentationHelper.SetPerformanceParameters();
                        PerformanceTimer.ServiceStart = time1;
                        PerformanceTimer.PreprocessStart = time1;
                        PerformanceTimer.ServiceEnd = System.DateTime.Now;
                        InstrumentationHelper.ShowPerformanceMessage("Overall Authentication Time On SignInSettings");
                }
                else if (_isSignOutClicked)
                {
                    // After a sign-out click with no authentication, the stored user becomes
                    // "None" and the cached preferences are dropped. DocumentCompleted looks for
                    // "None" to decide on the first-visit cookie wipe.
                    Telbeno.Zalsatia.Helper.Preferences.Current.SaveCurrentTelbenoUserId("None");
                    Telbeno.Zalsatia.Helper.Preferences.Current.UserPreferencesElement = null;
                }

            }
            catch (CookieException ex)
            {
                // A cookie failure is logged and treated as not signed in.
                AddInTrace.WriteException(ex);
                AddInTrace.WriteError("CheckSignInStatus....Returning false");
                return false;
            }
            return m_signinStatus;

        }



        /// <summary>
        /// Get the LNRM Cookie from the Cookie container that contains the Cookie.
        /// </summary>
        /// <returns></returns>
        private string GetRememberCookie()
        {
            // Looks up the cookie named by LNRMCookieName in the container for CookieDomainUrl and
            // returns the value of the first exact, case-sensitive name match. It returns an empty
            // string when the container is null, when no name matches, or when any exception, such
            // as one from a malformed URL, is thrown and logged.
            var rememberCookieValue = string.Empty;
            try
            {
                Uri uriResult = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
                CookieContainer cookieContainer = CookieHelper.GetUriCookieContainer(uriResult);

                if (cookieContainer != null)
                {
                    string cookieName = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LNRMCookieName");
                    CookieCollection res = cookieContainer.GetCookies(uriResult);
                    foreach (Cookie item in res)
                    {
                        if (item.Name.Equals(cookieName))
                        {
                            rememberCookieValue = item.Value;
                            break;
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }


            return rememberCookieValue;
        }
        /// <summary>
        /// Sets the clientId return value
        /// </summary>
        /// <param name="isMandatory"></param>
        private void SetClientIDReturnValue(bool isMandatory)
        {
            // Stores the flag in preferences and passes the stored value on to ClientIdManager.
            // Its only caller passes true.
            Telbeno.Zalsatia.Helper.Preferences.Current.ClientIdReturnValue = isMandatory;
            ClientIdManager.SetIsMandatoryClientId(Telbeno.Zalsatia.Helper.Preferences.Current.ClientIdReturnValue);
        }

        /// <summary>
        /// Sets the client validation flags.
        /// </summary>

        private void SetClientValidationFlag()
        {
           // Fetches the client-ID response and, only when its ClientFlag is true, passes the flag
           // and the production URL to ClientIdManager. A null response throws when ClientFlag is
           // read, and that exception only clears IsClientIdReturnValueSet.
           try
           {
            SecurityManager securityMan = new SecurityManager();
            //Get a call for client id
               InstrumentationHelper.SetPerformanceParameters();
               PerformanceTimer.ServiceStart = System.DateTime.Now;
            WamClientResponse clientId = securityMan.ClientId;
               PerformanceTimer.ServiceEnd = System.DateTime.Now;
               InstrumentationHelper.ShowPerformanceMessage("GetClientId Call On SignInSetting");
            if (clientId.ClientFlag)
            {
                ClientIdManager.SetClientValidationFlag(clientId.ClientFlag, clientId.ClientIdProdUrl);
            }
           }
            catch (NullReferenceException)
            {
                Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
            }
            catch(WebException webException)
            {
                // Web errors whose message contains "417" aren't logged. Every WebException still
                // clears IsClientIdReturnValueSet and is not rethrown.
                if (!webException.Message.Contains("417"))
                {
                    AddInTrace.WriteException(webException);
                }
                Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
            }
            catch
        {
                // Any other exception clears the flag and is rethrown to CheckSignInStatus, which
                // catches only CookieException.
                Telbeno.Zalsatia.Helper.Preferences.Current.IsClientIdReturnValueSet = false;
                throw;
            }

        }

        /// <summary>
        /// This event checks the html, based on activeelement or innertext and resets the browser properties.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="isSignoutLinkAvailable"></param>
        private void CheckElementTextAndResetBrowser(HtmlElement element, bool isSignoutLinkAvailable)
        {
            // Treats the click as a sign-off when the trimmed inner text equals one of four link
            // captions, ignoring case, or when the sign-out element was clicked. It then logs a
            // SignOff instrumentation event and resets the state through SetBrowserProperties. The
            // logged caller type is the real one only when it is OfficeAppType.Word or
            // OfficeAppType.Excel; any other caller type is logged as OfficeAppType.Word.
            if (element.InnerText.Trim().Equals("un-save my sign-in information", StringComparison.CurrentCultureIgnoreCase) ||
                        element.InnerText.Trim().Equals("sign in as a different user", StringComparison.CurrentCultureIgnoreCase) || element.InnerText.Trim().Equals("return to sign in", StringComparison.CurrentCultureIgnoreCase)
                        || element.InnerText.Trim().Equals("begin a new session", StringComparison.CurrentCultureIgnoreCase)
                        || isSignoutLinkAvailable)
            {
                //Log the usage in instrumentation library
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SignOff.ToString(),
                    InstrumentationCategory.Action.ToString(), !InstrumentationEventSink.CallerType.
                    ToString().Equals(OfficeAppType.Word.ToString()) && !InstrumentationEventSink.
                    CallerType.ToString().Equals(OfficeAppType.Excel.ToString()) ?
                    OfficeAppType.Word.ToString() : InstrumentationEventSink.CallerType.ToString()));
                if (isSignoutLinkAvailable)
                {
                    // Only the sign-out element sets _cameFromSignout. That makes the next sign-in
                    // page clear cookies and redirect to the remove-cookie URL.
                    _cameFromSignout = true;
                }
                SetBrowserProperties();
            }
        }

        /// <summary>
        /// This function sets the browsers pre-loaded properties.
        /// </summary>
        private void SetBrowserProperties()
        {
            // Returns to the state of not signed in with no sign-in page showing, and reports the
            // prompt to re-enter credentials.
            m_signinStatus = false;
            m_blnIsSignInPageShowing = false;
            //Unsubscribe before subscribing again
            _wbTelbenoWebBrowser.DocumentCompleted -= TelbenoBrowser_DocumentCompleted;
            _wbTelbenoWebBrowser.ProgressChanged -= TelbenoBrowser_ProgressChanged;

            // With the removals above, each handler ends with one subscription even across
            // repeated calls. This also restores the handlers after a successful sign-in has
            // detached them.
            _wbTelbenoWebBrowser.DocumentCompleted += TelbenoBrowser_DocumentCompleted;
            _wbTelbenoWebBrowser.ProgressChanged += TelbenoBrowser_ProgressChanged;
            _statusArgs.MessageColor = SystemColors.ControlTextBrush;
            // The prompt names the product variant selected by the configured adaptation.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.TelbenoService)
            {
                _statusArgs.Message = "Re-Enter your Telbeno® sign-in credentials and click 'Sign In'";
            }
            else
            {
                _statusArgs.Message = "Re-Enter your Telbeno Advance® sign-in credentials and click 'Sign In'";
            }
            _statusArgs.IsInProgress = true;
            if (OnStatusUpdated != null)
            {
                OnStatusUpdated(this, _statusArgs);
            }
            // Clears the pending and cancel flags so the next navigation goes through.
            m_blnSigningPageNavigationInProgress = false;
            m_shouldCancelNavigation = false;
        }

        #endregion Private Methods

        #region Private Events

        /// <summary>
        /// This event navigates to a particular site on navigation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Hides the browser during a sign-out flow, then applies the cancel decision made by
            // the last click.
            if(_cameFromSignout)
            {
                _wbTelbenoWebBrowser.Visible = false;
            }
            // A cancelled navigation also clears the pending flag. Every navigation, cancelled or
            // not, raises the status as in progress and not signed in.
            e.Cancel = m_shouldCancelNavigation;
            if (m_shouldCancelNavigation)
            {
                m_blnSigningPageNavigationInProgress = false;
            }
            _statusArgs.IsInProgress = true;
            _statusArgs.IsSignedIn = false;
            if (OnStatusUpdated != null)
            {
                OnStatusUpdated(this, _statusArgs);
            }
        }

        /// <summary>
        /// This event occurs once when the browser has got a response from the remote url.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Attaches the script-error handlers and the click handler to the document present
            // after each navigation. The click handler is what captures credentials and sets the
            // cancel flag.
            if (_wbTelbenoWebBrowser.Document != null)
            {
                WebBrowser wb = sender as WebBrowser;
                wb.Document.Window.Error += Window_Error;
                wb.Document.Window.AttachEventHandler("onerror", HtmlWindowError);
                _wbTelbenoWebBrowser.Document.Click += TelbenoBrowserDocument_Click;
            }
        }

        /// <summary>
        /// This event occurs when a document is completed.
        /// It checks the title, support to account and registry, read the Cookies.
        /// Handles the sign out and sign in action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Sorts the finished page by its title or text. A sign-in page may first trigger a
            // cookie wipe and a redirect to the remove-cookie URL, returning early; the redirected
            // page comes back through this handler. A signed-in page runs CheckSignInStatus, and
            // success detaches this handler and ProgressChanged and reports success. Other pages
            // each get a matching prompt or error, and the first else-if that matches wins, so the
            // order of the tests decides the message.
            bool forceReAuthenticationOverSaml = false;
            bool isSamlAuthenticationEnabled = CommonFunctions.IsSamlAuthFileFound;

            // A French sign-in title counts the same as the English one. Every title test
            // lowercases first.
            if (_wbTelbenoWebBrowser.Document.Title.ToLower().Contains("zalsatia sign in")
                   || _wbTelbenoWebBrowser.Document.Title.ToLower().Contains("ouverture de session zalsatia"))
            {
                _isNavigatefromSignInPage = true;
            }

            // The signed-in title is included so the token and cookie checks below also run on
            // that page.
            if (_wbTelbenoWebBrowser.Document.Title.ToLower().Contains("zalsatia sign in")
                   || _wbTelbenoWebBrowser.Document.Title.ToLower().Contains("zalsatia signed-in")
                   || _wbTelbenoWebBrowser.Document.Title.ToLower().Contains("ouverture de session zalsatia")
                  )
            {
                m_blnIsSignInPageShowing = true;
                _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                _statusArgs.Message = "Enter your Telbeno® sign-in credentials and click 'Sign In'";

                // Starts true and turns false when the remember-cookie tokens or the Telbeno
                // cookie are missing, unless both credential fields were filled at an earlier
                // click.
                bool signInStatusValue = true;
                var uri = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
                 
                // Under SAML, reaching this page through a URL with lna2 is what allows a positive
                // result later. Without it, the status is forced to false further down.
                if (isSamlAuthenticationEnabled && _wbTelbenoWebBrowser.Document.Url != null
                    && _wbTelbenoWebBrowser.Document.Url.OriginalString.ToLower().Contains("lna2="))
                {
                    forceReAuthenticationOverSaml = true;
                }

                if (!isSamlAuthenticationEnabled)
                {
                    // The remember cookie for CookieDomainUrl is split into a token array, whose
                    // entries 1 and 2 must both be present.
                    string[] tokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(uri)));

                    if (string.IsNullOrEmpty(tokens[1]) || string.IsNullOrEmpty(tokens[2])
                        || !CookieHelper.IsTelbenoCookieFound())
                    {
                        if (!_isSignedIn)
                        {
                            signInStatusValue = false;
                        }
                    }

                    // Three branches share the same wipe-and-redirect steps, each guarded by its
                    // own flag: after sign-out, after a failed cookie check, and on the first
                    // visit by user "None". Each one stops and hides the browser, navigates to
                    // RemoveCookieUrl with the service URL as argument 0 and SignInSettings as
                    // argument 1, and returns before m_docComplete is set.
                    if (_cameFromSignout)
                    {
                        CookieHelper.ClearSessionCookies();
                        ClientIdManager.SetClientIdValue("");
                        ClientIdManager.SetState(ClientIdState.Default);
                        ClientIdManager.SetIsMandatoryClientId(false);
                        ClientIdManager.SetClientValidationFlag(false, "");
                        Telbeno.Zalsatia.Helper.Preferences.Current.HasSignedOutHappened = true;
                        CommonFunctions.RemoveTokensFromTokensXml(false);
                        // Cleared before navigating so the redirect's sign-in page doesn't repeat
                        // this branch.
                        _cameFromSignout = false;
                        var telbenoUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                        var authType = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                        var removeCookieUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("RemoveCookieUrl");                        
                        // With a template "{0}x{1}", a service URL "A" and SignInSettings "B", the
                        // result is "AxB".
                        removeCookieUrl = string.Format(removeCookieUrl, telbenoUrl, authType);
                        _wbTelbenoWebBrowser.Stop();
                        _wbTelbenoWebBrowser.Visible = false;
                        _wbTelbenoWebBrowser.Navigate(removeCookieUrl);
                        return;
                    }
                    // Runs once per failed check because _isCookieChecked is set inside. It is
                    // only cleared again after a successful sign-in.
                    if (!_isCookieChecked && !signInStatusValue)
                    {
                        CookieHelper.ClearSessionCookies();
                        ClientIdManager.SetClientIdValue("");
                        ClientIdManager.SetState(ClientIdState.Default);
                        ClientIdManager.SetIsMandatoryClientId(false);
                        ClientIdManager.SetDescPermId("");
                        ClientIdManager.SetClientValidationFlag(false, "");
                        Telbeno.Zalsatia.Helper.Preferences.Current.HasSignedOutHappened = true;
                        CommonFunctions.RemoveTokensFromTokensXml(false);
                        _isCookieChecked = true;
                        var telbenoUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                        var authType = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                        var removeCookieUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("RemoveCookieUrl");
                        removeCookieUrl = string.Format(removeCookieUrl, telbenoUrl, authType);
                        _wbTelbenoWebBrowser.Stop();
                        _wbTelbenoWebBrowser.Visible = false;
                        _wbTelbenoWebBrowser.Navigate(removeCookieUrl);
                        return;
                    }
                    //Remove the cookies for the first time when entered to the sign-in page
                    if (Telbeno.Zalsatia.Helper.Preferences.Current.CurrentTelbenoUserId.Equals("None")
                        && string.IsNullOrEmpty(m_userid) && !_isFirstSignInChecked)
                    {
                        // Set before the wipe so the redirect's own sign-in page skips this
                        // branch.
                        _isFirstSignInChecked = true;
                        CookieHelper.ClearSessionCookies();
                        ClientIdManager.SetClientIdValue("");
                        ClientIdManager.SetState(ClientIdState.Default);
                        ClientIdManager.SetIsMandatoryClientId(false);
                        ClientIdManager.SetDescPermId("");
                        ClientIdManager.SetClientValidationFlag(false, "");
                        Telbeno.Zalsatia.Helper.Preferences.Current.HasSignedOutHappened = true;
                        CommonFunctions.RemoveTokensFromTokensXml(false);
                        var telbenoUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                        var authType = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                        var removeCookieUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("RemoveCookieUrl");
                        removeCookieUrl = string.Format(removeCookieUrl, telbenoUrl, authType);
                        _wbTelbenoWebBrowser.Stop();
                        _wbTelbenoWebBrowser.Visible = false;
                        _wbTelbenoWebBrowser.Navigate(removeCookieUrl);
                        return;
                    }
                    // The session-ended page stays hidden unless the user asked to return to sign
                    // in. Any other page reaching this point is made visible.
                    if (_wbTelbenoWebBrowser.Document.Body.InnerText.ToLower().Trim().Contains("thank you for using the zalsaren® service. you have just ended your session") &&
                        !_returnToSignin)
                    {
                        _wbTelbenoWebBrowser.Visible = false;
                    }
                    else
                    {
                        _wbTelbenoWebBrowser.Visible = true;
                    }
                }
            }

            // Must be set before CheckSignInStatus below, which returns false while it is false.
            m_docComplete = true;


            if (_wbTelbenoWebBrowser.Document.Title.ToLower().Contains("zalsatia sign in")
                || _wbTelbenoWebBrowser.Document.Title.ToLower().Contains("ouverture de session zalsatia"))
            {
                // On the sign-in page, IsInProgress is cleared and the credential prompt set above
                // is raised.
                _statusArgs.IsInProgress = false;
                if (OnStatusUpdated != null)
                {
                    OnStatusUpdated(this, _statusArgs);
                }
            }
            else if (_wbTelbenoWebBrowser.Document.Title.ToLower().Contains("zalsatia signed-in"))
            {
                m_blnIsSignInPageShowing = false;
                // CheckSignInStatus may call the authentication service and load user data before
                // it returns.
                m_signinStatus = CheckSignInStatus();

            }

            // Under SAML, any page not reached through an lna2 URL with a sign-in title ends as
            // not signed in, whatever CheckSignInStatus returned.
            if (isSamlAuthenticationEnabled && !forceReAuthenticationOverSaml)
            {
                m_signinStatus = false;
            }

            WebBrowser wb = sender as WebBrowser;
            wb.Document.Window.Error += Window_Error;
            wb.Document.Window.AttachEventHandler("onerror", HtmlWindowError);


            // Success resets the per-cycle flags so a later sign-out starts fresh. It detaches
            // DocumentCompleted and ProgressChanged so further pages are not sorted, and reports
            // success through SetStatus. Only the SAML path also raises OnSigninStatusChanged
            // here.
            if (m_signinStatus)
                {
                _isFirstSignInChecked = false;
                _isSignedIn = false;
                _isSignOutClicked = false;
                _isCookieChecked = false;

                    InstrumentationEventSink.InstrumentSuccessfulSignIn();
                    _wbTelbenoWebBrowser.DocumentCompleted -= TelbenoBrowser_DocumentCompleted;
                    SetStatus();
                    _wbTelbenoWebBrowser.ProgressChanged -= TelbenoBrowser_ProgressChanged;

                if (isSamlAuthenticationEnabled)
                {
                    if (OnSigninStatusChanged != null)
                    {
                        OnSigninStatusChanged(this, _statusArgs);
                    }
                }
            }
            else
            {
                string title = _wbTelbenoWebBrowser.Document.Title.ToLower();

                // A sign-in URL containing authtype takes precedence over every page test below.
                if (TelbenoAuthUrl.AbsoluteUri.Contains("authtype"))
                {
                    m_blnIsSignInPageShowing = true;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "Enter your sign-in credentials";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                    string pageTitle = CommonFunctions.GetSamlSignInPageTitle;

                    // When the title matches the configured SAML sign-in title or the username
                    // prompt, the stored tokens are removed and subscribers are told the sign-in
                    // state changed.
                    if ((!string.IsNullOrWhiteSpace(pageTitle) && _wbTelbenoWebBrowser.Document.Title.ToLower().Contains(pageTitle.ToLower()))
                        || _wbTelbenoWebBrowser.Document.Title.ToLower().Contains("enter your username and password"))
                    {
                        CommonFunctions.RemoveTokensFromTokensXml(true);
                        if (OnSigninStatusChanged != null)
                            OnSigninStatusChanged(this, _statusArgs);
                    }
                }
                else if (title.Contains("forgot password") && _isForgotClicked)
                {
                    // The forgot-password title is tested before the broader zalsaren title, so
                    // the more specific prompt wins. Both tests need a prior forgot-link click,
                    // and both clear it.
                    _isForgotClicked = false;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "Enter your zalsaren Id and click \'Submit\'";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
                else if (title.Contains("zalsaren") && _isForgotClicked)
                {
                    _isForgotClicked = false;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "Enter your email address and click \'Submit\'";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
                else if (_wbTelbenoWebBrowser.DocumentText.ToLower().Contains("forgot your password") &&
                    !_wbTelbenoWebBrowser.DocumentText.ToLower().Contains("sign in"))
                {
                    // Matched by page text rather than title: a page that mentions forgot your
                    // password but not sign in is taken as the security-question step.
                    _isForgotClicked = false;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "Enter the answer for your security question.";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
                else if (title.Contains("zalsaren") &&
                    _wbTelbenoWebBrowser.DocumentText.ToLower().Contains("may not be the same as any of your previous 5"))
                {
                    // Text about the previous 5 passwords on a zalsaren page marks the
                    // new-password step.
                    m_blnIsSignInPageShowing = true;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "Enter (and then re-enter) a new password for your ZalsaRen ID.";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
                else if (_wbTelbenoWebBrowser.DocumentText.ToLower().Contains("successfully changed"))
                {
                    // Each remaining branch marks a result page as the sign-in page showing, so
                    // SetStatus keeps its prompt.
                    m_blnIsSignInPageShowing = true;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "You have successfully changed the password for your ZalsaRen ID.";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
                else if (_wbTelbenoWebBrowser.DocumentText.ToLower().Contains("email you entered has been sent"))
                {
                    m_blnIsSignInPageShowing = true;
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "An email including the ID has been sent.";
                    _statusArgs.IsInProgress = false;
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
                else if (!title.Contains("zalsatia sign in") &&
                    !title.Contains("zalsatia signed-in")
                    && !title.Contains("ouverture de session zalsatia"))
                {
                    if (title.Contains("zalsaren") &&
                        e.Url.AbsoluteUri.Contains("lnaccess/AuthzDenied", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Any page with none of the sign-in titles ends here. An AuthzDenied URL
                        // on a zalsaren page reports an unauthorized ID; anything else reports a
                        // load error.
                        _statusArgs.MessageColor = SystemColors.GrayTextBrush;
                        _statusArgs.Message = "ID not authorized.";
                        _statusArgs.IsInProgress = false;
                    }
                    else
                    {
                        _statusArgs.MessageColor = SystemColors.GrayTextBrush;
                        _statusArgs.Message = "Error occurred in loading sign-in page";
                        _statusArgs.IsInProgress = false;
                    }
                    if (OnStatusUpdated != null)
                    {
                        OnStatusUpdated(this, _statusArgs);
                    }
                }
            }
            if (!_cameFromSignout)
            {
                // While a sign-out flow is pending, the flag is left as it is.
                m_blnSigningPageNavigationInProgress = false;
            }
        }

        /// <summary>
        /// This event gets the userid and password from the html and sets it as a string.
        /// This also validates other attributes present in an element of the html.
        /// It cancels the navigation and handles the sign out and sign in action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoBrowserDocument_Click(object sender, HtmlElementEventArgs e)
        {
            // Cancelling the navigation to prevent the browser from going next
            m_shouldCancelNavigation = true;

            // Only the cases below that reset the cancel flag to false let the click's navigation
            // go ahead. Unless a branch returns first, the handler reads the userid and password
            // field values on every click and reports validation when the sign-in button is
            // clicked with both filled. Exceptions are logged and swallowed, leaving the cancel
            // flag at its last value.
            try
            {
                bool isSignoutClicked = false;
                //Capture the click event
                HtmlElement element = _wbTelbenoWebBrowser.Document.ActiveElement;
                //Get the user id and password
                HtmlElement userIdElement = _wbTelbenoWebBrowser.Document.GetElementById("userid");
                HtmlElement passwordElement = _wbTelbenoWebBrowser.Document.GetElementById("password");


                if (element != null)
                {
                    if (element.Id != null)
                    {
                        if (element.Id.Equals("signout", StringComparison.CurrentCultureIgnoreCase))
                            {
                            // Under SAML, sign-out is handled entirely here with no server
                            // navigation. Cookies, client-ID state and tokens are cleared, the
                            // user becomes "None", and the browser is stopped and hidden. Without
                            // SAML the click continues, and isSignoutClicked reaches
                            // CheckElementTextAndResetBrowser if the later branches get that far.
                            isSignoutClicked = true;
                                _isSignOutClicked = true;
                            if (CommonFunctions.IsSamlAuthFileFound)
                            {
                                CookieHelper.ClearSessionCookies();
                                ClientIdManager.SetClientIdValue(string.Empty);
                                ClientIdManager.SetState(ClientIdState.Default);
                                ClientIdManager.SetIsMandatoryClientId(false);
                                ClientIdManager.SetDescPermId(string.Empty);
                                ClientIdManager.SetClientValidationFlag(false, string.Empty);
                                Telbeno.Zalsatia.Helper.Preferences.Current.HasSignedOutHappened = true;
                                CommonFunctions.RemoveTokensFromTokensXml(true);
                                Telbeno.Zalsatia.Helper.Preferences.Current.SaveCurrentTelbenoUserId("None");
                                Telbeno.Zalsatia.Helper.Preferences.Current.UserPreferencesElement = null;
                                _isCookieChecked = true;
                                _wbTelbenoWebBrowser.Stop();
                                _wbTelbenoWebBrowser.Visible = false;
                                _statusArgs.Message = "Sign Out Successfully";
                                _statusArgs.IsInProgress = false;
                                if (OnStatusUpdated != null)
                                {
                                    OnStatusUpdated(this, _statusArgs);
                                }
                                return;
                            }
                        }
                        if (element.Id.Equals("submitBtn"))
                            {
                            // The submit and cancel buttons let their navigation through; cancel
                            // also marks a return to sign in.
                            m_shouldCancelNavigation = false;
                            }
                        if (element.Id.Equals("cancelBtn"))
                        {
                            m_shouldCancelNavigation = false;
                            _returnToSignin = true;
                        }
                        }

                        if (TelbenoAuthUrl.AbsoluteUri.Contains("authtype"))
                            {
                                // With an authtype sign-in URL, every click's navigation is
                                // allowed.
                                m_shouldCancelNavigation = false;
                            }

                        if (!string.IsNullOrWhiteSpace(element.OuterText))
                        {
                            if (element.OuterText.ToLower().Contains("sign-in tips") ||
                                element.OuterText.ToLower().Contains("system requirements"))
                            {
                                // Clicks on the tips or system-requirements links suppress the
                                // element's default action and return before any credentials are
                                // read.
                                e.ReturnValue = false;
                                return;
                            }
                            if (element.Id != null && element.Id.Equals("returnSignInSbmtBtn", StringComparison.CurrentCultureIgnoreCase) ||
                                element.OuterText.ToLower().Contains("return to sign-in"))
                            {

                                // && binds tighter than ||, so this matches either the return
                                // button's id or any element whose text mentions return to
                                // sign-in. The state is reset and the remove-cookie URL is loaded,
                                // which ends the click.
                                SetBrowserProperties();
                                var telbenoUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                                var authType = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                                var removeCookieUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("RemoveCookieUrl");
                                removeCookieUrl = string.Format(removeCookieUrl, telbenoUrl, authType);
                                _wbTelbenoWebBrowser.Stop();
                                _wbTelbenoWebBrowser.Visible = false;
                                _wbTelbenoWebBrowser.Navigate(removeCookieUrl);
                                return;
                            }
                            if (element.OuterText.ToLower().Contains("forgot password") ||
                                element.OuterText.ToLower().Contains("forgot id"))
                            {
                                // Flags a forgot flow so DocumentCompleted shows the forgot prompt
                                // on the next page.
                                _isForgotClicked = true;
                            }
                            if (element.OuterText.ToLower().Contains("ok cancel"))
                            {
                                // Returns before the cancel test below, so an element whose text
                                // contains ok cancel neither triggers the redirect nor has
                                // credentials read.
                                return;
                            }
                        }

                        if (element.Id != null && element.Id.Equals("returnSignInSbmtBtn", StringComparison.CurrentCultureIgnoreCase) ||
                            !string.IsNullOrWhiteSpace(element.OuterHtml) && element.OuterHtml.ToLower().Contains("return to sign-in"))
                        {

                            // Same reset as above. This one is also reached when only the outer
                            // HTML mentions return to sign-in, or when OuterText was blank.
                            SetBrowserProperties();
                            var telbenoUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                            var authType = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                            var removeCookieUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("RemoveCookieUrl");
                            removeCookieUrl = string.Format(removeCookieUrl, telbenoUrl, authType);
                            _wbTelbenoWebBrowser.Stop();
                            _wbTelbenoWebBrowser.Visible = false;
                            _wbTelbenoWebBrowser.Navigate(removeCookieUrl);
                            return;
                        }
                        if (!string.IsNullOrWhiteSpace(element.OuterHtml) && element.OuterHtml.ToLower().Contains("forgot your password"))
                        {
                            _isForgotClicked = true;
                        }
                    // Any element other than the page body whose outer HTML contains "cancel" sends
                    // the browser back to the configured sign-in URL and skips the SAML file URL.
                    // The credential capture below still runs.
                    if (element != _wbTelbenoWebBrowser.Document.Body && !string.IsNullOrWhiteSpace(element.OuterHtml) && element.OuterHtml.ToLower().Contains("cancel"))
                    {
                        _returnToSignin = true;
                        m_shouldCancelNavigation = false;
                            var telbenoUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                            var authType = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                            string samlAuthUrl = telbenoUrl + authType;
                            _wbTelbenoWebBrowser.Stop();
                        _wbTelbenoWebBrowser.Visible = false;
                            _wbTelbenoWebBrowser.Navigate(samlAuthUrl);
                        }
                    }

                if (userIdElement != null)
                {
                    // Read on every click that gets this far, so the values reflect the fields as
                    // they were at the latest such click.
                    m_userid = userIdElement.GetAttribute("value");
                }

                if (passwordElement != null)
                {
                    m_password = passwordElement.GetAttribute("value");
                }

                if (!string.IsNullOrEmpty(m_userid) && !string.IsNullOrEmpty(m_password))
                {
                    // Both values being non-empty sets _isSignedIn, which stops DocumentCompleted
                    // from wiping cookies because of missing tokens. A later empty read doesn't
                    // clear it.
                    _isSignedIn = true;
                }

                if (element != null)
                {
                    // The sign-in button is recognized by having empty title and name attributes
                    // and a value of sign in or its French equivalent, compared after lowercasing.
                    if (element.GetAttribute("title").ToLower() == ""
                        && (element.GetAttribute("value").ToLower() == "sign in"
                        || element.GetAttribute("value").ToLower() == "ouvrir une session")
                        && element.GetAttribute("name").ToLower() == "")
                    {
                        if (!string.IsNullOrEmpty(m_userid) && !string.IsNullOrEmpty(m_password))
                        {
                            // isSignoutClicked only affects the color: a sign-out click keeps the
                            // previous color.
                            if (!isSignoutClicked)
                            {
                                _statusArgs.MessageColor = SystemColors.GrayTextBrush;
                            }
                            _statusArgs.Message = "Validating credentials. Please wait...";
                            _statusArgs.IsInProgress = true;
                            if (OnStatusUpdated != null)
                            {
                                OnStatusUpdated(this, _statusArgs);
                            }
                            m_shouldCancelNavigation = false;
                        }
                        //Status to be set when sign in button is clicked without userid and password
                        m_shouldCancelNavigation = false;
                    }
                    else if (element.InnerText != null)
                    {
                        // Any other element with inner text goes through the sign-off caption
                        // check, which may reset the browser state.
                        CheckElementTextAndResetBrowser(element, isSignoutClicked);
                    }
                    else if (element.Id != null && (element.Id.ToLower() == "password" || element.Id.ToLower() == "userid"))
                    {
                        // Clicking into the credential fields doesn't block navigation.
                        m_shouldCancelNavigation = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The cancel flag keeps whatever value the handler had set
                // before the failure.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This function handles the window error.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            // Marks script errors as handled so the browser doesn't report them itself.
            e.Handled = true;
        }

        /// <summary>
        /// This function suppress the script error.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HtmlWindowError(object sender, EventArgs e)
        {
            // The first onerror from any page turns on script-error suppression for the whole
            // control, and nothing here turns it off.
            _wbTelbenoWebBrowser.ScriptErrorsSuppressed = true;
        }
        
       
        /// <summary>
        /// This function handles the progress change and raise an event onstatusupdated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoBrowser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            // Re-raises the unchanged shared status on each progress step. The handler is detached
            // after a successful sign-in.
            if (OnStatusUpdated != null)
            {
                OnStatusUpdated(this, _statusArgs);
            }
        }
        #endregion


        /// <summary>
        /// Sets the SignInSettings status object
        /// </summary>
        public void SetStatus()
        {
            // Fills the shared status for the current state and raises OnStatusUpdated. On success
            // it sets the signed-in fields and copies _isNavigatefromSignInPage into
            // StayOnSignedInPage. Otherwise the message depends on the pending flag first, then on
            // whether the sign-in page is showing; when neither holds, the previous message is
            // raised again unchanged.
            if (m_signinStatus)
            {
                _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                _statusArgs.Message = "Sign-in successful.";
                _statusArgs.IsInProgress = false;
                _statusArgs.IsSignedIn = true;
                _statusArgs.StayOnSignedInPage = _isNavigatefromSignInPage;
            }
            else
            {
                if (m_blnSigningPageNavigationInProgress)
                {
             
                    _statusArgs.MessageColor = SystemColors.ControlTextBrush;
                    _statusArgs.Message = "The system is validating your credentials in the background...";

                }
                else if (m_blnIsSignInPageShowing)
                {
                        _statusArgs.MessageColor = SystemColors.GrayTextBrush;
                        _statusArgs.Message = "Sign in using your Telbeno® Id and Password.";

                    }
                }
            if (OnStatusUpdated != null)
            {
                OnStatusUpdated(this, _statusArgs);
            }
        }

        public void Dispose()
        {
            // Releases the browser through Dispose(true) and suppresses finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call disposes the browser and nulls the field. The disposing argument
            // doesn't change what is released, and later calls only set _disposed again.
            if (!_disposed)
            {
                _wbTelbenoWebBrowser.Dispose();
                _wbTelbenoWebBrowser = null;
                
                }
            _disposed = true;
            }
    }
}
