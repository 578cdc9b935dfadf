/*
 * Drives the settings dialog. It shows a login form, or, once a user is logged in, it fetches that
 * user's settings through the analysis API and builds a tree of menu tiles from them. Opening a
 * tile goes through SetContent, which pushes the current page and title onto a history list.
 * GoBack validates and saves the current page, then either pops that history or, when the page
 * asks for it, rebuilds the whole menu. An optional tile filter narrows the top-level tiles by
 * name. OnClose validates and saves the open page, and asks the dashboard's task pane to rerun
 * analysis when settings were saved.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Exceptions;
using Symenex.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsMainControlViewModel : BaseViewModel
    {
        /// <summary>
        /// Selects which top-level tiles LoadMenu keeps. None keeps all of them and skips filtering
        /// entirely.
        /// </summary>
        public enum SettingsTileFilter
        {
            None,
            UsedNotDefined
        }

        private readonly IExtendedLogger _logger;
        private readonly IUserAssistant _userAssistant;
        private readonly IUserLogin _userLogin;
        /// <summary>
        /// Maps a filter to the tile names it lets through, matched against each top-level item's
        /// Name. UsedNotDefined is the only key, so FilterMenuItems must only be reached with a
        /// filter listed here. LoadMenu never passes None.
        /// </summary>
        private readonly Dictionary<SettingsTileFilter, List<string>> _acceptedTilesByFilter = new Dictionary<SettingsTileFilter, List<string>>
        {
            {
                SettingsTileFilter.UsedNotDefined, new List<string>
                {
                    "Names, Dates, Etc.", "Common Terms"
                }
            }
        };

        private readonly SettingsTileFilter _filter;
        private readonly string _defaultInputValue;
        private readonly DashboardViewModelBase _dashboard;
        private IAnalysisClientWordUi _api;
        private SettingsContentViewModel _content;
        private string _errorMessage;
        private bool _isLoading;
        private LoginFormViewModel _loginForm;
        private SettingsMenuViewModel _menu;
        private bool _settingsWereChanged;
        private string _title;
        /// <summary>
        /// Navigation history used as a stack. Each SetContent call appends the page being
        /// replaced, and GoBack removes the last entry. CanBack reads it to enable the back
        /// command.
        /// </summary>
        private List<SettingsDialogPreviousContent> _previousContent = new List<SettingsDialogPreviousContent>();

        /// <summary>
        /// The constructor picks the starting view. For a logged-in user, the menu load starts
        /// right away and is not awaited, since LoadMenu is async void. Otherwise the login form is
        /// shown, and the menu loads after the form's LoggedIn event. defaultInputValue is passed
        /// on to the menu view model.
        /// </summary>
        public SettingsMainControlViewModel(DashboardViewModelBase dashboard, SettingsTileFilter filter = SettingsTileFilter.None,string defaultInputValue = "")
        {
            _dashboard = dashboard;
            _userAssistant = new UserAssistantOnline(Configuration);
            _filter = filter;
            _defaultInputValue = defaultInputValue;
            Title = Resources.SettingsDialogTitle;
            BackCommand = new DelegateCommand(GoBack, CanBack);
            _userLogin = new AuthorizationService(Configuration).CreateUserLoginObject();
            _logger = AddinLogger.Instance;

            if (IsLoggedIn)
            {
                _logger.SetContextProperty(SymenexContextProperty.UserEmail, _userLogin.UserName);
                // ReSharper disable once CSharpWarnings::CS4014        
                LoadMenu();
            }
            else
            {
                ShowLoginPage();
            }
        }

        /// <summary>
        ///     Migrated to prism - Back command.
        /// </summary>
        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Gets the back button text.
        /// </summary>
        /// <value>
        /// The back button text.
        /// </value>
        public string BackButtonText => Resources.SettingsBackButtonText;

        /// <summary>
        /// False both when no login object was created and when the user is not logged in.
        /// </summary>
        public bool IsLoggedIn => _userLogin != null && _userLogin.IsLoggedIn;

        /// <summary>
        ///     Gets the title of the current settings group.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                // Returning on equal values avoids raising PropertyChanged when nothing changed;
                // the other setters below follow the same rule.
                if (value == _title)
                {
                    return;
                }
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the settings content to be displayed.
        /// </summary>
        public SettingsContentViewModel Content
        {
            get => _content;
            set
            {
                if (Equals(value, _content))
                {
                    return;
                }
                _content = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the login form.
        /// </summary>
        public LoginFormViewModel LoginForm
        {
            get => _loginForm;
            set
            {
                if (Equals(value, _loginForm))
                {
                    return;
                }
                _loginForm = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (value == _errorMessage)
                {
                    return;
                }
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the dialog is loading content.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading)
                {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether settings have been modified in this control.
        /// </summary>
        public bool SettingsWereChanged
        {
            // Also true when the current menu reports saved changes. Changes made under a menu
            // that LoadMenu later replaced survive because LoadMenu ORs them into the backing
            // field first.
            get => _settingsWereChanged || _menu != null && _menu.HasSavedChanges;
            private set => _settingsWereChanged = value;
        }

        /// <summary>
        ///     Fired when the dialog is accepted/dismissed. The client should close the dashboard.
        /// </summary>
        /// <returns>Whether the close action was allowed (validation success).</returns>
        public bool OnClose(bool refreshOnChanges = false)
        {
            // A null Content counts as closable. Validation uses the same context string as
            // GoBack.
            var closable = Content == null || Content.Validate("Dismiss Dialog");
            if (closable)
            {
                var taskPane = _dashboard?.TaskPane;
                // The page is saved whenever validation passes, whether or not a refresh is
                // requested. GoBack relies on this when it calls OnClose with the default false.
                Content?.Save();
                if (refreshOnChanges)
                {
                    // Example: a change was saved and the document was already analysed, so
                    // results are refreshed. If the document was never analysed, or nothing
                    // changed, no refresh is requested.
                    if (SettingsWereChanged && taskPane != null && taskPane.IsAnalysed)
                    {
                        taskPane.RefreshResults(AnalysisInitiatingAction.SettingsChanged, null);
                    }
                }
            }

            return closable;
        }

        private void ShowLoginPage()
        {
            // The null check keeps a single form and a single LoggedIn subscription, even if this
            // is called more than once.
            if (LoginForm == null)
            {
                LoginForm = new LoginFormViewModel(_userLogin, _userAssistant);
                // WeakEventManager subscribes without the form holding a strong reference to this
                // view model.
                WeakEventManager<LoginFormViewModel, LoggedInEventArgs>.AddHandler(LoginForm, "LoggedIn", LoginViewModelOnLoggedIn);
            }
        }

        private void HideLoginPage()
        {
            LoginForm = null;
        }

        private void LoginViewModelOnLoggedIn(object sender, LoggedInEventArgs e)
        {
            HideLoginPage();
            // ReSharper disable once CSharpWarnings::CS4014
            LoadMenu();
        }

        /// <summary>
        /// Creates a fresh API client on every load, fetches the menu and optionally filters it,
        /// then replaces _menu and shows it as a new page. On a caught failure, GetMenuItems
        /// returns null and has already set ErrorMessage, so the shown content is left unchanged.
        /// </summary>
        private async void LoadMenu()
        {
            _api = new AnalysisClientWordUi(Configuration, _userLogin);

            var menuRequestDone = false;
            // Shows the loading indicator only if the request is still pending after one second,
            // so quick responses do not flash it. The thread and this method share menuRequestDone
            // through the closure. Example: a 300 ms response sets it to true before the thread
            // wakes, so IsLoading stays false.
            new Thread(delegate ()
            {
                Thread.Sleep(1000);
                if (!menuRequestDone)
                {
                    IsLoading = true;
                }
            }).Start();

            var settingsMenu = await GetMenuItems();
            if (_filter != SettingsTileFilter.None && settingsMenu != null)
            {
                settingsMenu = FilterMenuItems(settingsMenu, _filter);
            }
            menuRequestDone = true;
            IsLoading = false;
            if (settingsMenu != null)
            {
                if (_menu != null)
                {
                    // Folds the old menu's saved-change state into the flag before _menu is
                    // replaced. The SettingsWereChanged getter only looks at the current menu.
                    SettingsWereChanged |= _menu.HasSavedChanges;
                }

                // SetContent is passed in so tiles can open their own pages. The call below pushes
                // any page that is currently shown onto the history.
                _menu = new SettingsMenuViewModel(settingsMenu, SetContent, _defaultInputValue);

                SetContent(_menu, Resources.SettingsDialogTitle);
            }
        }

        /// <summary>
        /// Keeps only the items whose Name is listed for the filter, in their original order. Only
        /// top-level items are checked; nested category items are not examined. For UsedNotDefined,
        /// at most the two listed names survive.
        /// </summary>
        private List<SettingsMenuItemViewModel> FilterMenuItems(List<SettingsMenuItemViewModel> menuItems, SettingsTileFilter filter)
        {
            var settingsMenu = new List<SettingsMenuItemViewModel>();
            var acceptedTiles = _acceptedTilesByFilter[filter];
            foreach (var menuItem in menuItems)
            {
                if (acceptedTiles.Contains(menuItem.Name))
                {
                    settingsMenu.Add(menuItem);
                }
            }

            return settingsMenu;
        }

        /// <summary>
        /// Pushes the current page and title before switching, so GoBack can return to them.
        /// Nothing is pushed when Content is null, as on the first menu load or after a refresh
        /// reset.
        /// </summary>
        private void SetContent(SettingsContentViewModel newContent, string title)
        {
            if (Content != null)
            {
                _previousContent.Add(new SettingsDialogPreviousContent(Content, Title));
            }

            Title = title;
            Content = newContent;
        }

        private bool CanBack()
        {
            return _previousContent.Any();
        }

        private void GoBack()
        {
            // Returns early on an empty history, the same rule CanBack uses.
            var canGoBack = _previousContent.Any();
            if (!canGoBack)
            {
                return;
            }

            // An invalid page keeps the user on it. Nothing is saved and the history is not
            // changed.
            var validate = Content.Validate("Dismiss Dialog");
            if (!validate)
            {
                return;
            }

            var previousContent = _previousContent.Last();

            // The title is restored before the refresh branch. In that branch, the SetContent call
            // in LoadMenu sets the title again once the menu arrives.
            Title = previousContent.Title;


            // Saves the current page without requesting a refresh, since refreshOnChanges defaults
            // to false. Validation runs a second time inside OnClose.
            OnClose();

            // A page sets this flag, for example SettingsUpgradeViewModel after a successful
            // upgrade. The earlier pages may then hold stale settings, so the history is dropped
            // and the menu is fetched again. Content is cleared first so SetContent does not push
            // the old page.
            if (Content.IsSettingsRefreshNeeded)
            { // reload settings and go to settings menu
                Content = null;
                _previousContent = new List<SettingsDialogPreviousContent>(); // delete last navigation
                // ReSharper disable once CSharpWarnings::CS4014
                LoadMenu();
                return;
            }


            // Normal path: show the last history entry, then remove it from the list.
            Content = previousContent.Content;
            _previousContent.Remove(previousContent);
        }

        /// <summary>
        /// Fetches the settings once and hands the same response to every tile that needs it.
        /// Product IAIExecutor gets a single improper-phrases tile; all other products get the full
        /// tree. Returns null after logging and setting ErrorMessage for the four caught exception
        /// types. Any other exception propagates to LoadMenu.
        /// </summary>
        private async Task<List<SettingsMenuItemViewModel>> GetMenuItems()
        {
            List<SettingsMenuItemViewModel> settingsMenu = null;
            try
            {
                var settingsResponse = await _api.GetSettings();
                var product = Configuration.Product;
                if (product == Licensing.SymenexProduct.IAIExecutor)
                {
                    settingsMenu = new List<SettingsMenuItemViewModel>
                    {
                        new SettingsMenuItemImproperPhrasesViewModel(Resources.SettingsMenuItemImproperPhrases, _api, settingsResponse),
                    };
                }
                else
                {
                    // Each category's SettingsTermEditActions value (All, OnlyIgnore or
                    // OnlyRecognize) sets which edits its terms allow. Group tiles receive
                    // SetContent so they can open their child lists.
                    settingsMenu = new List<SettingsMenuItemViewModel>
                    {
                        new SettingsMenuItemCategoriesViewModel(
                            Configuration.SettingsNameSpecifics,
                            new List<SettingsMenuItemViewModel>
                            {
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemPersonsName, _api, settingsResponse, SettingsTermEditActions.All),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemCompanyName, _api, settingsResponse, SettingsTermEditActions.All),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemAddress, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemDates, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemNegotiable, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemMeasurement, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemWorldLocation, _api, settingsResponse, SettingsTermEditActions.All),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemPhoneNumber, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemBusinessTitle, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemEmail, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                            }, SetContent),
                        new SettingsMenuItemCategoriesViewModel(
                            Configuration.SettingsNameReferences,
                            new List<SettingsMenuItemViewModel>
                            {
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemReferencesExternalDocument, _api, settingsResponse, SettingsTermEditActions.OnlyRecognize),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemReferencesDefinition, _api, settingsResponse, SettingsTermEditActions.OnlyRecognize),
                                new SettingsMenuItemResearchViewModel(Resources.SettingsMenuItemCaseValidation),
                            }, SetContent),
                        new SettingsMenuItemCategoriesViewModel(
                            Configuration.SettingsNameCommonTerms,
                            new List<SettingsMenuItemViewModel>
                            {
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemHoliday, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemWorldLanguage, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemDepartmentAndAgency, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemCultureValue, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemPolicyStandard, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemUnit, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemWrittenNumber, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemMiscellaneous, _api, settingsResponse, SettingsTermEditActions.All),
                            }, SetContent),
                        new SettingsMenuItemCategoriesViewModel(
                            Configuration.SettingsNameTermRisks,
                            new List<SettingsMenuItemViewModel>
                            {
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemUsedBeforeDefined, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemDuplicatedTerms, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemInconsistentCapitalization, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemInstanceInconsistentCapitalization, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemUsedNotDefined, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemDefinedNotUsed, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                                new SettingsMenuItemCategoryViewModel(
                                    Resources.SettingsMenuItemOutOfAlphabeticalOrder, _api, settingsResponse, SettingsTermEditActions.OnlyIgnore),
                            }, SetContent),
                        new SettingsMenuItemDefinitionsViewModel(Configuration.SettingsNameDefinitions, _api, settingsResponse),
                        new SettingsMenuItemGeneralViewModel(Configuration.SettingsNameGeneral, _api, _dashboard),
                        new SettingsMenuItemRegionalViewModel(Configuration.SettingsNameRegional, _dashboard),
                        new SettingsMenuItemImportExportViewModel(Configuration.SettingsNameImportExport, _api),
                        new SettingsMenuItemUpgradeViewModel(Configuration.SettingsNameUpgrade, _api),
                    };
                }
            }
            catch (NotAuthorizedException exception)
            {
                _logger.RecordException(exception, null);
                // IsLoading is cleared here as well, and LoadMenu clears it again after this
                // method returns.
                IsLoading = false;
                ErrorMessage = Resources.SettingsErrorMessageNotAuthorized;
            }
            catch (TaskCanceledException exception)
            {
                // HttpClient raises TaskCanceledException when a request times out, so this case
                // maps to the timeout message.
                _logger.RecordException(exception, null);
                IsLoading = false;
                ErrorMessage = Resources.ErrorMessageRequestTimeout;
            }
            catch (ApiException exception)
            {
                // ApiException and HttpRequestException share the server-unavailable message.
                _logger.RecordException(exception, null);
                IsLoading = false;
                ErrorMessage = Resources.SettingsErrorMessageServerIsNotAvailable;
            }
            catch (HttpRequestException exception)
            {
                _logger.RecordException(exception, null);
                IsLoading = false;
                ErrorMessage = Resources.SettingsErrorMessageServerIsNotAvailable;
            }

            return settingsMenu;
        }
    }

}
