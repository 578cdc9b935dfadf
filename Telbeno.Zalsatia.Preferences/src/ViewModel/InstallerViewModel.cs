/*
 * Shows the post-install version text. Each read of WhatIsNewUri rebuilds the what's-new address
 * and, when the application state allows, checks whether a user is signed in. If none is, an
 * unparented WebBrowser navigates to the sign-in page, and its DocumentCompleted handler reads the
 * user id and mandatory-client flag from the loaded page. Results go out through the static
 * OnStatusUpdated event: its first argument is true only when a sign-in navigation has just
 * started, and its second reports sign-in success.
 */
namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using System;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Manager;
    using System.Reflection;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using System.Globalization;

    public class InstallerViewModel : WorkSpaceViewModel
    {
        /// <summary>
        /// This is reset to false only when a new sign-in navigation starts. States that are not
        /// functional therefore report whatever the last attempt left.
        /// </summary>
        private bool m_isSignInSucceeded = false;
        public static event Action<bool, bool> OnStatusUpdated;
        private Uri m_whatIsNewUri;
        private string m_whatIsNew = string.Empty;
        public Uri WhatIsNewUri
        {
            get
            {
                // Every read re-runs SetNewUri, so reading this property can start a sign-in
                // navigation and raise OnStatusUpdated.
                SetNewUri();
                return m_whatIsNewUri;
            }

            set
            {
                m_whatIsNewUri = value;
                this.OnPropertyChanged(nameof(this.WhatIsNewUri));
            }
        }

        public string VersionText { get; set; }
        public InstallerViewModel()
        {
            try
            {
                // For assembly version 4.2 this yields "You have successfully installed version
                // 4.2 of Telbeno®".
                VersionText = "You have successfully installed version " + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString(CultureInfo.CurrentCulture) + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString(CultureInfo.CurrentCulture) + " of Telbeno®";
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        void SetNewUri()
        {
            try
            {
                AssemblyName assemblyInfo = Assembly.GetExecutingAssembly().GetName();
                // The configured URL is itself the format string, so a {0} in it receives the
                // entitlement value. The appended ",v{1}.{2}" adds the version, such as ",v4.2".
                // If the result is not an absolute URI, the Uri constructor throws, which skips
                // the sign-in check and keeps the previous URI.
                m_whatIsNew = string.Format(CultureInfo.CurrentCulture, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("zalsatiaWhatsNewUrl") + ",v{1}.{2}", Preferences.Current.TelbenoUserEntitlement.EntitlementValue, assemblyInfo.Version.Major, assemblyInfo.Version.Minor);
                m_whatIsNewUri = new Uri(m_whatIsNew);

                TelbenoApplicationState telbenoApplicationState = StateManager.Validate();
                if (telbenoApplicationState == TelbenoApplicationState.AppIsFullyFunctional || telbenoApplicationState == TelbenoApplicationState.AppIsMostlyFunctional)
                {
                    // "None" marks a signed-out user; it is the value SignOutSettingsViewModel
                    // saves.
                    if (Preferences.Current.CurrentTelbenoUserId == "None")
                    {
                        m_isSignInSucceeded = false;
                        WebBrowser signInRequest = new WebBrowser();
                        string profileURL = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LMOLAServiceUrl");
                        string signInSettings = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings");
                        signInSettings = profileURL + signInSettings;
                        signInRequest.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(signInRequest_DocumentCompleted);
                        // Navigation is asynchronous, so the event below reports (true, false) and
                        // the real outcome arrives later from signInRequest_DocumentCompleted.
                        signInRequest.Navigate(new Uri(signInSettings));
                        OnStatusUpdated?.Invoke(true, m_isSignInSucceeded);
                    }
                    else
                    {
                        m_isSignInSucceeded = true;
                        OnStatusUpdated?.Invoke(false, m_isSignInSucceeded);
                    }
                }
                else
                {
                    OnStatusUpdated?.Invoke(false, m_isSignInSucceeded);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void signInRequest_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                WebBrowser signInRequest = sender as WebBrowser;
                if (signInRequest == null || signInRequest.Document == null)
                    return;
                HtmlElement head = signInRequest.Document.GetElementById("TelbenoId");
                signInRequest.Document.GetElementById("ribbonProfile");
                // A missing TelbenoId element yields an empty value, so nothing is saved and the
                // sign-in is not counted as successful.
                var request = (head != null) ? head.GetAttribute("content") : string.Empty;
                // The mandatory-client flag is refreshed on each completed page, whether or not a
                // user id was found.
                ClientIdManager.SetIsMandatoryClientId(CheckForMandatoryFlag(signInRequest));
                if (!string.IsNullOrWhiteSpace(request))
                {
                    Preferences.Current.SaveCurrentTelbenoUserId(request);
                    var userEntitlements = ((new SecurityManager()).UserEntitlement);
                    m_isSignInSucceeded = true;
                    InstrumentationEventSink.InstrumentSuccessfulSignIn();
                    // Rebuilds the URI now that a user id is saved. SetNewUri raises its own
                    // status event before the one below.
                    SetNewUri();
                }
                // DocumentCompleted can fire several times for one navigation, such as once per
                // frame, and each firing raises this event again.
                OnStatusUpdated?.Invoke(false, m_isSignInSucceeded);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private bool CheckForMandatoryFlag(WebBrowser telbenoSigninPage)
        {
            var mandatoryFlag = false;
            try
            {
                var head = telbenoSigninPage.Document.GetElementById("ZALSATIA_MANDATORY_CLIENT_FLAG");
                // Returns the page flag only when the element's content parses as a boolean. A
                // missing document or element ends in the catch blocks, which also give false.
                if (telbenoSigninPage != null && head.GetAttribute("content") != null && bool.TryParse(telbenoSigninPage.Document.GetElementById("ZALSATIA_MANDATORY_CLIENT_FLAG").GetAttribute("content"), out mandatoryFlag))
                {
                    return mandatoryFlag;
                }
                return false;
            }
            catch (NullReferenceException)
            {
                return false;
            }
            catch (Exception)
            {
                return false; 
            }
        }
    }
}
