/*
 * Drives a preferences window: it builds a list of tab commands that depends on the adaptation,
 * shows the page view model a tab opens, and writes the settings of the cached pages back to the
 * user preferences. Tab commands are created once. Each tab lazily creates and caches its page
 * view model and passes it a shared configuration element, merged from the config document and the
 * user preferences element. Sign-in state flows through UpdateSignInStatus, which recomputes tab
 * enablement and visibility from entitlements, adaptation and caller, then picks the active tab;
 * signing out drops the merged element and the cached pages. The constructor picks the opening
 * page from the caller type, and SavePreferences persists the pages' edits to the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.CommunicationModel;
using Telbeno.Zalsatia.Logger;
using Telbeno.ZALSATIA.Manager.Client;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using Preferences = Telbeno.Zalsatia.Helper.Preferences;

    /// <summary>
    /// Window-level view model: ActiveWorkSpace is the page currently shown, and Commands holds the
    /// tabs that open pages. m_CallerType is fixed at construction; it selects the opening page and
    /// also hides tabs in SetCommandsState.
    /// </summary>
    public class PreferencesWindowViewModel : WorkSpaceViewModel
    {
        
        #region Constructor

        /// <summary>
        /// Enables the sign-in tab, then walks a chain of caller and adaptation checks. The first
        /// check that matches marks the user signed in, opens its page, flags its tab active and
        /// returns. Any exception, including First finding no command with the given name, is
        /// logged and ends construction early.
        /// </summary>
        public PreferencesWindowViewModel(PreferenceCallerType caller)
        {
            try
            {
                // Stored first because UpdateSignInStatus and SetCommandsState, called below, read
                // it to decide which tab to open and whether to hide Forms.
                m_CallerType = caller;
                CommandViewModel selectedCmd = null;
                CommandViewModel selectedItem = null;
                // With a SAML auth file, the sign-in tab is labelled "Sign-in Setting" and opens
                // the sign-out page; without one, "Sign-in Settings" opens the sign-in page. Only
                // one of selectedCmd and selectedItem is set here, and later steps use that to
                // tell the two cases apart.
                if (CommonFunctions.IsSamlAuthFileFound)
                {
                    selectedCmd = Commands.First(cmd => cmd.DisplayName == "Sign-in Setting");
                    if (selectedCmd != null)
                    {
                        selectedCmd.IsEnabled = true;
                    }
                }
                else
                {
                    selectedItem = Commands.First(cmd => cmd.DisplayName == "Sign-in Settings");
                    if (selectedItem != null)
                    {
                        selectedItem.IsEnabled = true;
                    }
                }

                // The installation wizard shows only the installer page. The status is marked
                // signed in, no tab is activated and the remaining checks are skipped. Tabs are
                // enabled later, when the installer reports a successful sign-in.
                if (m_CallerType == PreferenceCallerType.InstallationWizard)
                {
                    m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                    // Subscribed on a static event until the window closes (ReleaseStatusEvents),
                    // so this instance receives installer status updates only while it is shown.
                    InstallerViewModel.OnStatusUpdated += InstallerViewModel_OnStatusUpdated;
                    // Assigning through the property clears ShowProgress, because the installer
                    // page is not the sign-in page.
                    ActiveWorkSpace = new InstallerViewModel();
                    return;
                }

                // LawAlive users with either LPA entitlement can be sent straight to one of the
                // three LPA pages. Example: caller FormsPreference opens Forms and returns, while
                // caller Bookmark only collapses the Forms tab and falls through to the checks
                // below.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AdaptationLawAlive) && (Preferences.Current.TelbenoUserEntitlement.LPAOnly || Preferences.Current.TelbenoUserEntitlement.LPA))
                {
                    var searchCmd = Commands.First(cmd => cmd.DisplayName == "Analysis Tools");
                    var practicalCmd = Commands.First(cmd => cmd.DisplayName == "Practical Guidance");
                    var formsCmd = Commands.First(cmd => cmd.DisplayName == "Forms");
                    if (caller == PreferenceCallerType.Bookmark)
                    {
                        formsCmd.Visibility = Visibility.Collapsed;
                    }
                    else if (caller == PreferenceCallerType.AnalyzeSetting || caller == PreferenceCallerType.AnalyzeCheckQuotes)
                    {
                        // UpdateSignInStatus runs before the page command because it leaves the
                        // active tab alone for this caller. The Execute that follows then decides
                        // which page is shown.
                        m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                        UpdateSignInStatus(m_SignInStatus);
                        practicalCmd.Command.Execute(null);
                        practicalCmd.IsActive = true;
                        return;
                    }
                    else if (caller == PreferenceCallerType.FormsPreference)
                    {
                        m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                        UpdateSignInStatus(m_SignInStatus);
                        formsCmd.Command.Execute(null);
                        formsCmd.IsActive = true;
                        return;
                    }
                    else if (caller == PreferenceCallerType.Analyze || caller == PreferenceCallerType.AnalysisSetting)
                    {
                        // For LPA users, Analyze and AnalysisSetting open Analysis Tools here.
                        // Non-LPA users reach the "Analysis" tab further down.
                        m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                        UpdateSignInStatus(m_SignInStatus);
                        searchCmd.Command.Execute(null);
                        searchCmd.IsActive = true;
                        return;
                    }
                }

                // For LawAlive users who are not LPA-only, the Authorities settings caller opens
                // Citation Format. The sign-in tab is enabled again on this path.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AdaptationLawAlive) && !Preferences.Current.TelbenoUserEntitlement.LPAOnly)
                {
                    var tableOfAuthorities = Commands.First(cmd => cmd.DisplayName == "Citation Format");
                    if (selectedItem != null)
                    {
                        selectedItem.IsEnabled = true;
                    }
                    if (selectedCmd != null)
                    {
                        selectedCmd.IsEnabled = true;
                    }
                    if (caller == PreferenceCallerType.AuthoritiesSettings)
                    {
                        m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                        UpdateSignInStatus(m_SignInStatus);
                        tableOfAuthorities.Command.Execute(null);
                        tableOfAuthorities.IsActive = true;
                        return;
                    }
                }

                // Reached by Analyze callers outside the LPA branch above. They open the
                // "Analysis" tab, which shows the advanced settings page.
                if (caller == PreferenceCallerType.AnalysisSetting || caller == PreferenceCallerType.Analyze)
                {
                    var searchCmd = Commands.First(cmd => cmd.DisplayName == "Analysis");

                    m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                    UpdateSignInStatus(m_SignInStatus);
                    searchCmd.Command.Execute(null);
                    searchCmd.IsActive = true;
					return;
                }
                else if (selectedItem != null)
                {
                    // No specific caller matched and there is no SAML file, so the sign-in page
                    // opens and its tab is highlighted; the ActiveWorkSpace setter turns
                    // ShowProgress on for that page.
                    selectedItem.Command.Execute(null);
                    selectedItem.IsActive = true;
                }
                // With a SAML file, the user is treated as already signed in. UpdateSignInStatus
                // then recomputes the tabs and, for callers not handled above, opens the first
                // visible tab after the sign-in tab.
                if (selectedCmd!=null)
                {
                    m_SignInStatus = new SignInStatusEventArgs { IsSignedIn = true };
                    UpdateSignInStatus(m_SignInStatus);
                }
            }
            catch (Exception exception)
            {
                // Constructor failures are only logged, so the window still opens with whatever
                // state was set before the exception.
                AddInTrace.WriteException(exception);
            }
        }

        #endregion Constructor

        #region Event handling

        /// <summary>
        /// Called when the window closes: drops the static installer status subscription.
        /// </summary>
        internal void ReleaseStatusEvents()
        {
            // Must run before the instance is discarded. Otherwise the static event keeps a
            // reference to it and keeps calling SetCommandsState on it.
            InstallerViewModel.OnStatusUpdated -= InstallerViewModel_OnStatusUpdated;
        }

        /// <summary>
        /// Reacts only to a finished, successful installer sign-in, and then enables the tabs.
        /// Progress updates and failures leave the tabs as they are, so this path never triggers
        /// the sign-out reset in SetCommandsState.
        /// </summary>
        void InstallerViewModel_OnStatusUpdated(bool isInProgress, bool isSignInSucceeded)
        {
            try
            {
                if (isInProgress || !isSignInSucceeded) return;

                // isSignInSucceeded is always true at this point, so tabs are enabled.
                SetCommandsState(isSignInSucceeded);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        #endregion Event handling

        #region Fields

        /// <summary>
        /// Built once, on the first read of Commands, and reused for the window's life, so
        /// IsEnabled, IsActive and Visibility changes persist across sign-in updates.
        /// </summary>
        private ReadOnlyCollection<CommandViewModel> m_commands;
        /// <summary>
        /// Page view models are created on the first visit to their tab and cached so edits survive
        /// tab switches. ResetViewModels clears the settings pages but keeps the sign-in and
        /// sign-out pages, and SavePreferences saves the settings pages that are non-null.
        /// </summary>
        private SignInSettingsViewModel m_SignInSettingsViewModel;
        private SignOutSettingsViewModel m_SignOutSettingsViewModel;
        private JurisdictionViewModel m_JurisdictionViewModel;
        private AdvancedSettingsViewModel m_AdvancedSettingsViewModel;
        private TableOfAuthoritiesViewModel m_TOA;
        private GetCitedViewModel m_GCD;
        private LinkToCitesViewModel m_LinkToCite;
        private CitationFormatViewModel m_CitationFormatViewModel;
        private NotificationsViewModel m_NotificationsViewModel;
        /// <summary>
        /// Shared configuration handed to each settings page. The MergedConfigElement getter builds
        /// it lazily, and it is cleared on sign-out.
        /// </summary>
        private XElement m_MergedConfigElement;
        private WorkSpaceViewModel m_ActiveWorkSpace;
        private AnalyzeDocumentViewModel m_AnalyzeDocumentViewModel;
        private PracticeAdviceViewModel m_PracticeAdviceViewModel;
        private PreSearchFiltersViewModel m_PreSearchFiltersViewModel;
        private TableOfContentsViewModel m_TableOfContentsViewModel;
        private DialogBoxSettingsViewModel m_DialogBoxSettingsViewModel;
        private CheckQuotesViewModel m_CheckQuotesViewModel;
        private FormsViewModel m_FormsViewModel;
        private SearchViewModel m_searchViewModel;
        /// <summary>
        /// Starts with progress shown; this initializer sets no other flag. The constructor
        /// replaces it on paths that mark the user signed in, and UpdateSignInStatus replaces it
        /// with the caller's object.
        /// </summary>
        private SignInStatusEventArgs m_SignInStatus = new SignInStatusEventArgs { ShowProgress = true };
        private PreferenceCallerType m_CallerType;

        #endregion Fields

        #region Properties
        public XElement MergedConfigElement
        {
            get
            {
                // Lazy merge: reloads the current preferences, takes the root "configuration"
                // element of the config document and appends the user preferences element under
                // it. Pages built afterwards share this one instance.
                if (m_MergedConfigElement == null)
                {
                    Preferences.Current.ResetPreferences();
                    m_MergedConfigElement = Preferences.Current.ConfigDocument.Element("configuration");
                    m_MergedConfigElement.Add(Preferences.Current.UserPreferencesElement);
                }
                return m_MergedConfigElement;
            }
            set
            {
                // Setting null also drops the cached pages, so the next tab visit builds its page
                // from a freshly merged element instead of the old one.
                if (value == null)
                {
                    ResetViewModels();
                }
                m_MergedConfigElement = value;
            }
        }

        public SignInStatusEventArgs SignInStatus
        {
            get
            {
                return m_SignInStatus;
            }
            // Raises change notification even when the same object is assigned again. The
            // ActiveWorkSpace setter relies on this after it changes ShowProgress in place.
            private set
            {
                m_SignInStatus = value;
                OnPropertyChanged("SignInStatus");
            }
        }

        public ReadOnlyCollection<CommandViewModel> Commands
        {
            get
            {
                // Created on first access, which the constructor triggers through its First
                // lookups.
                if (m_commands == null)
                {
                    var cmds = CreateCommands();
                    m_commands = new ReadOnlyCollection<CommandViewModel>(cmds);
                }
                return m_commands;
            }
        }

        public WorkSpaceViewModel ActiveWorkSpace
        {
            get
            {
                return m_ActiveWorkSpace;
            }
            private set
            {
                // Switching pages also recomputes ShowProgress, which is true only while the
                // sign-in page is shown. The flag is changed on the existing status object, which
                // is then reassigned so listeners of SignInStatus see the change.
                m_ActiveWorkSpace = value;
                OnPropertyChanged("ActiveWorkSpace");

                m_SignInStatus.ShowProgress = false;
                if (m_ActiveWorkSpace is SignInSettingsViewModel)
                {
                    m_SignInStatus.ShowProgress = true;
                }
                SignInStatus = m_SignInStatus;
            }
        }
        
        #endregion Properties

        #region  Methods

        /// <summary>
        /// Create the command View Model for Preference window
        /// </summary>
        /// <returns></returns>
        private List<CommandViewModel> CreateCommands()
        {
            try
            {
                // Read once so that the label and the handler of the sign-in command agree.
                bool isSamlFileFound = CommonFunctions.IsSamlAuthFileFound;

                // The sign-in command is first in each list, and UpdateSignInStatus depends on
                // this when it skips one entry to find the first content tab. Display names are
                // matched as strings elsewhere in this class, so renaming an entry here changes
                // which rules apply to it.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AdaptationLawAlive))
                {
                    return new List<CommandViewModel>
                               {
                                    new CommandViewModel(isSamlFileFound?"Sign-in Setting":"Sign-in Settings",
                                       isSamlFileFound?  new RelayCommand(param => LoadSignOutSettings()):new RelayCommand(param => LoadSignInSettings())),
                                   
                                 new CommandViewModel(
                                       "Analysis Tools",
                                      new RelayCommand(param => LoadAnalyzeSettings())),
                                       new CommandViewModel(
                                       "Search",
                                      new RelayCommand(param => LoadSearchSettings())),
                                   
                                 new CommandViewModel(
                                       "Practical Guidance",
                                      new RelayCommand(param => LoadPracticeAdviceSettings())),
                                       new CommandViewModel(
                                       "Forms",
                                      new RelayCommand(param => LoadFormsSettings())),
                                 new CommandViewModel(
                                       "Jurisdiction",
                                       new RelayCommand(param => LoadJurisdictions())),
                                 new CommandViewModel(
                                       "Get Cited Docs",
                                       new RelayCommand(param => LoadGCD())),

                                    new CommandViewModel(
                                        "Link To Cites",
                                        new RelayCommand(param => LoadLinkToCite())),
                                        new CommandViewModel(
                                         "Citation Format",
                                       new RelayCommand(param => LoadCitationSettings())),
                                      new CommandViewModel(
                                        "Table of Authorities",
                                        new RelayCommand(param => LoadTOA())),
                                        new CommandViewModel(
                                        "Check Quotes",
                                        new RelayCommand(param => LoadCheckQuotes())),
                                        new CommandViewModel(
                                        "Table of Contents",
                                        new RelayCommand(param => LoadTableOfContents())), new CommandViewModel(
                                        "Analysis",
                                        new RelayCommand(param => LoadAdvancedSetting())),
                                    
                                          new CommandViewModel(
                                        "Notifications",
                                        new RelayCommand(param => LoadNotifications()))
                               };
                }

                // State law and general analytics share one list. In it, "Cases and Legislation"
                // opens the Get Cited page and "Notifications" opens the dialog box settings page
                // instead of the notifications page.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.StateLawInstallerAdaptation)||TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.GeneralAnalyticsAdaptation))
                {
                    return new List<CommandViewModel>
                               {
                                   new CommandViewModel(isSamlFileFound?"Sign-in Setting":"Sign-in Settings",
                                       isSamlFileFound?  new RelayCommand(param => LoadSignOutSettings()):new RelayCommand(param => LoadSignInSettings())),
                                    new CommandViewModel(
                                       "Jurisdiction",
                                       new RelayCommand(param => LoadJurisdictions())),
                                        new CommandViewModel(
                                        "Cases and Legislation",
                                        new RelayCommand(param => LoadGCD())),
                                           new CommandViewModel(
                                        "Link To Cites",
                                        new RelayCommand(param => LoadLinkToCite())),
                                        new CommandViewModel(
                                       "Notifications",
                                       new RelayCommand(param => LoadDialogBoxSettings())),
                                      
                                       new CommandViewModel(
                                        "Analysis",
                                        new RelayCommand(param => LoadAdvancedSetting()))
                               };
                }
                // This list includes Table of Authorities. SetCommandsState first collapses that
                // tab outside LawAlive, then shows it again for this adaptation when the user has
                // the entitlement.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.GeneralPracticalGuidanceAdaptation))
                {
                    return new List<CommandViewModel>
                               {
                                   new CommandViewModel(isSamlFileFound?"Sign-in Setting":"Sign-in Settings",
                                       isSamlFileFound?  new RelayCommand(param => LoadSignOutSettings()):new RelayCommand(param => LoadSignInSettings())),
                                    new CommandViewModel(
                                       "Jurisdiction",
                                       new RelayCommand(param => LoadJurisdictions())),
                                        new CommandViewModel(
                                        "Get Cited Docs",
                                        new RelayCommand(param => LoadGCD())),
                                         
									  new CommandViewModel(
                                        "Link To Cites",
                                        new RelayCommand(param => LoadLinkToCite())),
                                        new CommandViewModel(
                                         "Table of Authorities",
                                       new RelayCommand(param => LoadTOA())),
                                         new CommandViewModel(
                                       "Analysis",
                                      new RelayCommand(param => LoadAdvancedSetting()))
                               };
                }

                // Any other adaptation gets only the sign-in tab, labelled "Sign-in Settings"
                // whether or not a SAML file exists.
                return new List<CommandViewModel>
                           {
                               new CommandViewModel(
                                   "Sign-in Settings",
                                   new RelayCommand(param => LoadSignInSettings()))
                           };
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return null;
            }
        }
        
        private void ResetViewModels()
        {
            try
            {

                // Each page cleared here is recreated from the current MergedConfigElement on its
                // next visit. Until it is reopened, SavePreferences skips it, so any unsaved edits
                // on it are lost. The sign-in and sign-out pages are kept.
                m_CitationFormatViewModel = null;
                m_JurisdictionViewModel = null;
                 m_AdvancedSettingsViewModel = null;
                m_TOA = null;
                m_GCD = null;
                m_LinkToCite = null;
                m_TableOfContentsViewModel = null;
                m_DialogBoxSettingsViewModel = null;
                m_CheckQuotesViewModel = null;
                m_NotificationsViewModel = null;
                m_AnalyzeDocumentViewModel = null;
                m_PracticeAdviceViewModel = null;
                m_FormsViewModel = null;
                m_searchViewModel = null;   
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// This method sets the state of commands based on user is logged in or not.
        /// Active other than SignIn tab are logged out from the Telbeno and other tabs.
        /// </summary>
        /// <param name="isEnabled"> Flag whether user is signed in or not </param>
        private void SetCommandsState(bool isEnabled)
        {
            try
            {
                // Visibility is recomputed only when a SAML file exists or a user id other than
                // "None" is set (case-insensitive comparison). Otherwise the tabs keep their
                // state, though a sign-out still resets the merged configuration below.
                if (CommonFunctions.IsSamlAuthFileFound || (!Preferences.Current.CurrentTelbenoUserId.Equals("None", StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Entitlement flags are read once for the loop; some later rules read the
                    // entitlement object directly instead.
                    var ueObject = Preferences.Current.TelbenoUserEntitlement;
                    var ueValue = ueObject.DocTools;
                    var toaValue = ueObject.TableOfAuthorities;
                    var CheckquotesValue = ueObject.CheckQuotes;
					var LpaOnlyObject = ueObject.LPAOnly;
                    var LpaObject = ueObject.LPA;
                    foreach (var command in Commands)
                    {
                        // Every tab except an active "Sign-in Settings" tab is recomputed. Each
                        // tab starts visible, with IsEnabled set from isEnabled; the rules below
                        // can only collapse it, except the final practical guidance rule, which
                        // can make Table of Authorities visible again. Rule order therefore
                        // matters.
                        if (!command.IsActive || command.DisplayName != "Sign-in Settings")
                        {
                            command.IsEnabled = isEnabled;
                            command.Visibility = Visibility.Visible;

                            // Table of Authorities needs its own entitlement.
                            if (toaValue == false && (command.DisplayName.Equals("Table of Authorities")))
                            {
                                command.Visibility = Visibility.Collapsed;
                            }

                            // DocTools gates Citation Format and Table of Contents, and
                            // CheckQuotes gates Check Quotes.
                            if ((ueValue == false && (command.DisplayName.Equals("Citation Format") || command.DisplayName.Equals("Table of Contents"))) || (CheckquotesValue == false && (command.DisplayName.Equals("Check Quotes"))))
                            {
                                command.Visibility = Visibility.Collapsed;
                            }
                            // Outside LawAlive, Table of Authorities and Citation Format are
                            // collapsed whatever the entitlements; the last rule in this loop
                            // reopens Table of Authorities for the practical guidance adaptation.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.AdaptationLawAlive)
                            {
                                if (command.DisplayName.Equals("Table of Authorities") || command.DisplayName.Equals("Citation Format"))
                                {
                                    command.Visibility = Visibility.Collapsed;
                                }
                            }
                            // The three LPA tabs exist only in the LawAlive list; this collapses
                            // them for every other adaptation.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.AdaptationLawAlive)
                            {
                                if (command.DisplayName.Equals("Forms") || command.DisplayName.Equals("Practical Guidance") || command.DisplayName.Equals("Analysis Tools"))
                                {
                                    command.Visibility = Visibility.Collapsed;
                                }

                            }
                            
                            // In LawAlive, the three LPA tabs need LPA or LPAOnly. Example: with
                            // both false, Forms, Practical Guidance and Analysis Tools are hidden.
                            // With LPA true they stay, subject to the LPAForms and LPASearch
                            // checks below, and "Analysis" is hidden instead.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.AdaptationLawAlive && LpaOnlyObject == false && LpaObject==false)
                            {
                                if (command.DisplayName.Equals("Forms") || command.DisplayName.Equals("Practical Guidance") || command.DisplayName.Equals("Analysis Tools"))
                                {
                                    command.Visibility = Visibility.Collapsed;
                                }
                            }
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AdaptationLawAlive) && (LpaObject||LpaOnlyObject) && command.DisplayName.Equals("Analysis"))
                                command.Visibility = Visibility.Collapsed;

                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.AdaptationLawAlive)
                            {
                                // LPA-only users also lose Jurisdiction, Get Cited Docs and Link
                                // To Cites.
                                if (LpaOnlyObject == true)
                                {
                                    if (command.DisplayName.Equals("Jurisdiction") || command.DisplayName.Equals("Get Cited Docs") || command.DisplayName.Equals("Link To Cites"))
                                    {
                                        command.Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                            // Get Cited Docs needs the GCD entitlement.
                            if (command.DisplayName.Equals("Get Cited Docs") && Preferences.Current.TelbenoUserEntitlement.GCD == false)
                            {
                                command.Visibility = Visibility.Collapsed;

                            }
                            // Link To Cites needs both its entitlement and the LawAlive
                            // adaptation.
                            if (command.DisplayName.Equals("Link To Cites") && (Preferences.Current.TelbenoUserEntitlement.LinkToCites == false || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.AdaptationLawAlive))
                            {
                                command.Visibility = Visibility.Collapsed;

                            }
                            // The "Analysis" tab needs the FindAll entitlement.
                            if (command.DisplayName.Equals("Analysis") && Preferences.Current.TelbenoUserEntitlement.FindAll == false)
                            {
                                command.Visibility = Visibility.Collapsed;

                            }
                            // Forms needs LPAForms, and Practical Guidance, checked next, needs
                            // LPASearch.
                            if (command.DisplayName.Equals("Forms") && Preferences.Current.TelbenoUserEntitlement.LPAForms == false)
                            {
                                command.Visibility = Visibility.Collapsed;
                            }
                            if (command.DisplayName.Equals("Practical Guidance") && Preferences.Current.TelbenoUserEntitlement.LPASearch == false)
                            {
                                command.Visibility = Visibility.Collapsed;
                            }
                            // These callers never show the Forms tab, whatever the entitlements.
                            if (m_CallerType == PreferenceCallerType.Bookmark || m_CallerType == PreferenceCallerType.AnalyzeCheckQuotes || m_CallerType == PreferenceCallerType.Analyze)
                            {
                                if (command.DisplayName.Equals("Forms"))
                                {
                                    command.Visibility = Visibility.Collapsed;
                                }

                            }
                            // Worked case: the practical guidance adaptation with the
                            // TableOfAuthorities entitlement. The non-LawAlive rule above
                            // collapsed the tab, and this rule sets it visible again, so it must
                            // stay last.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.GeneralPracticalGuidanceAdaptation)
                            {
                                if (command.DisplayName.Equals("Table of Authorities") && Preferences.Current.TelbenoUserEntitlement.TableOfAuthorities)
                                {
                                    command.Visibility = Visibility.Visible;

                                }
                            }
                        }
                    }
                }
                // Runs on sign-out even when the visibility loop was skipped; the property setter
                // also clears the cached pages.
                if (!isEnabled)
                {
                    //Setting to sign-out will cause the Merged Config Element to be reset.
                    MergedConfigElement = null;
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Load Citation Format Settings page
        /// </summary>
        private void LoadCitationSettings()
        {
            try
            {
                // Created once and reused, so edits made on the page survive switching to other
                // tabs. Reading MergedConfigElement here builds the merged configuration if no
                // page has done so yet.
                if (m_CitationFormatViewModel == null)
                {
                    m_CitationFormatViewModel = new CitationFormatViewModel(MergedConfigElement);
                }

                // Assigning through the property also turns ShowProgress off, because only the
                // sign-in page shows progress.
                ActiveWorkSpace = m_CitationFormatViewModel;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Load TOA Settings page
        /// </summary>
        private void LoadTOA()
        {
            try
            {

                if (m_TOA == null)
                {
                    m_TOA = new TableOfAuthoritiesViewModel(MergedConfigElement);
                    // Subscribed only when the page is created, so the handler is attached once
                    // per page instance. A page dropped by ResetViewModels is replaced by a new
                    // one with its own subscription.
                    m_TOA.OnCiteOpenClicked += ToaOnCiteFormatOpenClicked;

                }
                ActiveWorkSpace = m_TOA;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        private void ToaOnCiteFormatOpenClicked(object sender, EventArgs e)
        {
            // Jumps from Table of Authorities to Citation Format. The page is loaded directly,
            // then the tab's command runs the same load again and reuses the cached page, and the
            // tab is flagged active so the selection follows.
            LoadCitationSettings();
            CommandViewModel selectedItem = Commands.FirstOrDefault(cmd => cmd.DisplayName == "Citation Format");
            // Outside LawAlive there is no Citation Format tab, so FirstOrDefault gives null and
            // only the page is switched.
            if (selectedItem != null)
            {
                selectedItem.Command.Execute(null);
                selectedItem.IsActive = true;
            }
        }

        /// <summary>
        /// Load Table of Contents Settings page
        /// </summary>
        private void LoadTableOfContents()
        {
            try
            {

                // Built on first visit from the shared merged configuration, then reused on later
                // visits.
                if (m_TableOfContentsViewModel == null)
                {
                    m_TableOfContentsViewModel = new TableOfContentsViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_TableOfContentsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }


        /// <summary>
        /// Load Dialog Box Settings page
        /// </summary>
        private void LoadDialogBoxSettings()
        {
            try
            {

                // Opened by the "Notifications" tab in the state law and general analytics list.
                if (m_DialogBoxSettingsViewModel == null)
                {
                    m_DialogBoxSettingsViewModel = new DialogBoxSettingsViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_DialogBoxSettingsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Load Notifications Page
        /// </summary>
        private void LoadNotifications()
        {
            try
            {
                // Opened by the "Notifications" tab, which only the LawAlive list binds to this
                // page.
                if (m_NotificationsViewModel == null)
                {
                    m_NotificationsViewModel = new NotificationsViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_NotificationsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void LoadCheckQuotes()
        {
            try
            {
                // Cached like the other settings pages. Its tab is collapsed when the CheckQuotes
                // entitlement is off.
                if (m_CheckQuotesViewModel == null)
                {
                    m_CheckQuotesViewModel = new CheckQuotesViewModel(MergedConfigElement);
                }

                ActiveWorkSpace = m_CheckQuotesViewModel;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }
        }

        private void LoadGCD()
        {
            try
            {
                // Opened by "Get Cited Docs" or "Cases and Legislation", depending on the
                // adaptation. Either tab reaches the same cached page.
                if (m_GCD == null)
                {
                    m_GCD = new GetCitedViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_GCD;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void LoadLinkToCite()
        {
            try
            {
                // The Link To Cites tab is collapsed outside LawAlive, so this page is reached
                // only in that adaptation.
                if (m_LinkToCite == null)
                {
                    m_LinkToCite = new LinkToCitesViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_LinkToCite;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }


        /// <summary>
        /// Load Advanced Settings page
        /// </summary>

        private void LoadAdvancedSetting()
        {
            try
            {
                // Opened by the "Analysis" tab in each list that has one.
                if (m_AdvancedSettingsViewModel == null)
                {
                    m_AdvancedSettingsViewModel = new AdvancedSettingsViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_AdvancedSettingsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }

        }

        /// <summary>
        /// Load Document Analysis Setting Page
        /// </summary>

        private void LoadAnalyzeSettings()
        {
            try
            {
                // Opened by "Analysis Tools", one of the LPA tabs.
                if (m_AnalyzeDocumentViewModel == null)
                {
                    m_AnalyzeDocumentViewModel = new AnalyzeDocumentViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_AnalyzeDocumentViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }

        }  

        /// <summary>
        /// Load Practice Advice Setting Page
        /// </summary>

        private void LoadPracticeAdviceSettings()
        {
            try
            {
                // Opened by the "Practical Guidance" tab, which needs the LPASearch entitlement.
                if (m_PracticeAdviceViewModel == null)
                {
                    m_PracticeAdviceViewModel = new PracticeAdviceViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_PracticeAdviceViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }

        }

        /// <summary>
        /// Load Forms Setting Page
        /// </summary>

        private void LoadFormsSettings()
        {
            try
            {
                // Opened by the "Forms" tab, which needs LPAForms and is hidden for the Bookmark
                // and Analyze callers.
                if (m_FormsViewModel == null)
                {
                    m_FormsViewModel = new FormsViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_FormsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }

        }

        /// <summary>
        /// Load Jurisdictions Page
        /// </summary>
        private void LoadJurisdictions()
        {
            try
            {
                // Built on first visit from the shared merged configuration, then reused on later
                // visits.
                if (m_JurisdictionViewModel == null)
                {
                    m_JurisdictionViewModel = new JurisdictionViewModel(MergedConfigElement);

                }
                ActiveWorkSpace = m_JurisdictionViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }

        }

        private void LoadSignInSettings()
        {
            try
            {
                // Unlike the settings pages, this one takes no configuration, so showing it never
                // builds the merged element. On later visits ResetBrowser is cleared on the
                // existing page before it is shown again.
                if (m_SignInSettingsViewModel == null)
                {
                    m_SignInSettingsViewModel = new SignInSettingsViewModel();

                }
                else
                {
                    m_SignInSettingsViewModel.ResetBrowser = false;
                }

                // The ActiveWorkSpace setter turns ShowProgress on only for this page.
                ActiveWorkSpace = m_SignInSettingsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }
        }

        private void LoadSignOutSettings()
        {
            try
            {
                // Opened by the sign-in tab when a SAML file exists. Like the sign-in page, it is
                // kept across ResetViewModels.
                if (m_SignOutSettingsViewModel == null)
                {
                    m_SignOutSettingsViewModel = new SignOutSettingsViewModel();

                }
                ActiveWorkSpace = m_SignOutSettingsViewModel;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

            }
        }

        private void LoadSearchSettings()
        {
            try
            {
                // Opened by the "Search" tab of the LawAlive list.
                if (m_searchViewModel == null)
                {
                    m_searchViewModel = new SearchViewModel(MergedConfigElement);
                }
                ActiveWorkSpace = m_searchViewModel;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion Methods

        /// <summary>
        /// Save all the page's settings, this is called when user click OK/Apply button
        /// </summary>
        internal void SavePreferences()
        {
            try
            {
                // Only pages opened in this window, and not dropped since by a sign-out reset, are
                // non-null, so only their settings are written. Each one writes into the shared
                // user preferences element.
                if (m_JurisdictionViewModel != null)
                {
                    m_JurisdictionViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_TableOfContentsViewModel != null)
                {

                    m_TableOfContentsViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);

                }

                if (m_CheckQuotesViewModel != null)
                {

                    m_CheckQuotesViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);

                }

                if (m_DialogBoxSettingsViewModel != null)
                {

                    m_DialogBoxSettingsViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);

                }


                if (m_AdvancedSettingsViewModel != null)
                {

                    m_AdvancedSettingsViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);

                }


                if (m_AnalyzeDocumentViewModel != null)
                {

                    m_AnalyzeDocumentViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);

                }

                if (m_TOA != null)
                {

                    m_TOA.SaveSettings(Preferences.Current.UserPreferencesElement);

                }

                if (m_GCD != null)
                {

                    m_GCD.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_LinkToCite != null)
                {

                    m_LinkToCite.SaveSettings(Preferences.Current.UserPreferencesElement);

                }

                if (m_CitationFormatViewModel != null)
                {
                    m_CitationFormatViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_AnalyzeDocumentViewModel != null)
                {
                    m_AnalyzeDocumentViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_PracticeAdviceViewModel != null)
                {
                    m_PracticeAdviceViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_FormsViewModel != null)
                {
                    m_FormsViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_PreSearchFiltersViewModel != null)
                {
                    m_PreSearchFiltersViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                if (m_NotificationsViewModel != null)
                {
                    m_NotificationsViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }
                if (m_searchViewModel != null)
                {
                    m_searchViewModel.SaveSettings(Preferences.Current.UserPreferencesElement);
                }

                //Save
                var userPreferenceManager = new UserPreferenceManager();
                // All pages write to the element before it is serialized and stored in one call.
                // An exception in any page's SaveSettings skips the remaining pages and the
                // database write, and is only logged.
                userPreferenceManager.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Updates the preference window based on whether the user is signed in or not.
        /// </summary>
        /// <param name="e"></param>
        internal void UpdateSignInStatus(SignInStatusEventArgs e)
        {
            try
            {
                // Set first so the window shows the new status before the tabs change.
                SignInStatus = e;

                // Tabs are recomputed before a tab is picked, because the choice below looks for
                // the first visible one. Signing out here also resets the merged configuration.
                SetCommandsState(e.IsSignedIn);
                var isSamlFileFound = CommonFunctions.IsSamlAuthFileFound;
                //Change the active tab
                if (e.IsSignedIn)
                {
                    // Callers that open a specific page from the constructor are excluded, so this
                    // method does not replace that page; the constructor runs the page command
                    // after this call.
                    if (m_CallerType != PreferenceCallerType.AnalysisSetting && m_CallerType != PreferenceCallerType.Analyze && m_CallerType != PreferenceCallerType.FormsPreference && m_CallerType != PreferenceCallerType.AnalyzeSetting && m_CallerType != PreferenceCallerType.AnalyzeCheckQuotes && m_CallerType != PreferenceCallerType.AuthoritiesSettings)
                    {
                        var selectedCmd = Commands.First(cmd => cmd.DisplayName == (isSamlFileFound ? "Sign-in Setting" : "Sign-in Settings"));
                        // Without a SAML file, StayOnSignedInPage keeps the sign-in tab
                        // highlighted; otherwise focus moves to a content tab.
                        if (!isSamlFileFound && e.StayOnSignedInPage)
                        {
                            if (selectedCmd != null)
                            {
                                selectedCmd.IsActive = true;
                            }
                        }
                        else
                        {
                            if (selectedCmd != null)
                            {
                                selectedCmd.IsActive = false;
                            }
                            // Skip(1) passes over the sign-in tab, first in each command list, and
                            // opens the first tab still visible. Example, when the visibility loop
                            // ran in LawAlive: with LPA this is Analysis Tools, and without LPA it
                            // is Search.
                            var selectedItem = Commands.Skip(1).First(cmd => cmd.Visibility == Visibility.Visible);
                            if (selectedItem != null)
                            {
                                selectedItem.Command.Execute(null);
                                selectedItem.IsActive = true;
                            }
                        }                        
                    }
                }
                else
                {
                    // Signing out returns to the sign-in tab and opens the matching page: the
                    // sign-out page with a SAML file, the sign-in page without one.
                    var selectedItem = Commands.First(cmd => cmd.DisplayName == (isSamlFileFound ? "Sign-in Setting" : "Sign-in Settings"));
                    if (selectedItem != null)
                    {
                        selectedItem.IsActive = true;
                    }
                    if (isSamlFileFound)
                    {
                        LoadSignOutSettings();
                    }
                    else
                    {
                        LoadSignInSettings();                        
                    }                   
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
    }
}
