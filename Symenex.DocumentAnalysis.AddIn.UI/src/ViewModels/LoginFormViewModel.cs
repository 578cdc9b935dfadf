/*
 * Backs a login form. It binds the email, password, remember-me flag and hint texts, validates the
 * input locally, then runs IUserLogin.LogIn on a thread pool thread. Success is reported through
 * the LoggedIn event and failure through ErrorMessage. Editing Email or Password clears any
 * displayed error, and Password also toggles the placeholder. IsBusy is true while the server call
 * runs. After a failure, ExtractLoginErrorMessage reads the JSON "error" field of a WebException
 * response before falling back to the exception's own messages.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.Telemetry;
using Newtonsoft.Json;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class LoginFormViewModel : BaseViewModel
    {
        public const string EventNameLoggedIn = "LoggedIn";
        private readonly IUserLogin _loginObject;
        private readonly IUserAssistant _userAssistant;
        private string _email = string.Empty;
        private string _errorMessage;
        private string _password = string.Empty;
        private bool _isBusy;
        private bool _isPasswordPlaceholderVisible;

        /// <summary>
        ///   Constructor
        /// </summary>
        public LoginFormViewModel(IUserLogin loginObject,
            IUserAssistant userAssistant)
        {
            _loginObject = loginObject;
            _userAssistant = userAssistant;

            // Password starts out empty, so the placeholder is shown at first.
            IsPasswordPlaceholderVisible = true;

            CreateAccountCommand = new DelegateCommand(CreateAccount);
            ForgotPasswordCommand = new DelegateCommand(ForgotPassword);
            LoginCommand = new DelegateCommand(LogIn);
        }

        public ICommand CreateAccountCommand { get; set; }
        public ICommand ForgotPasswordCommand { get; set; }

        public ICommand LoginCommand { get; set; }

        /// <summary>
        ///   Email placholder text
        /// </summary>
        public string EmailHintText
        {
            get { return Resources.LoginPageEmailHintText; }
        }

        /// <summary>
        ///   Password placeholder text
        /// </summary>
        public string PasswordHintText
        {
            get { return Resources.LoginPagePasswordHintText; }
        }

        /// <summary>
        ///   Remember me text
        /// </summary>
        public string RememberMeText
        {
            get { return Resources.LoginPageRememberMeText; }
        }

        /// <summary>
        ///   Login button text
        /// </summary>
        public string LoginButtonText
        {
            get { return Resources.LoginPageLoginButtonText; }
        }

        /// <summary>
        ///   Account creation button text.
        /// </summary>
        public string CreateAccountButtonText
        {
            get { return Resources.LoginPageCreateAccountButtonText; }
        }

        /// <summary>
        ///   Forgot password button text
        /// </summary>
        public string ForgotPasswordButtonText
        {
            get { return Resources.LoginPageForgotPasswordButtonText; }
        }

        /// <summary>
        ///   Indicates if the password placeholder should be displayed.
        ///   The placeholder will not be displayed when the password box contains any text.
        /// </summary>
        public bool IsPasswordPlaceholderVisible
        {
            get { return _isPasswordPlaceholderVisible; }
            set
            {
                // Skipping unchanged values avoids raising PropertyChanged when nothing has
                // changed.
                if (value.Equals(_isPasswordPlaceholderVisible))
                {
                    return;
                }
                _isPasswordPlaceholderVisible = value;

                OnPropertyChanged("IsPasswordPlaceholderVisible");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value.Equals(_isBusy))
                {
                    return;
                }
                _isBusy = value;

                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        ///   Error messaging to indicate login failure
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (value == _errorMessage)
                {
                    return;
                }

                _errorMessage = value;

                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        ///   Email property
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                // No PropertyChanged is raised for Email itself; only the error text is reset.
                _email = value;
                ClearError();
            }
        }

        /// <summary>
        ///   Setting this property will clear the ErrorMessage on the view.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                // For example, null or "" shows the placeholder, while "a" hides it.
                IsPasswordPlaceholderVisible = string.IsNullOrEmpty(_password);
                ClearError();
            }
        }

        /// <summary>
        ///   RememberMe property
        /// </summary>
        public bool RememberMe { get; set; }

        public bool IsLoggedIn
        {
            get { return _loginObject.IsLoggedIn; }
        }

        public bool IsLoginRequired
        {
            get
            {
                // With no login object, no login is reported as required.
                if (_loginObject == null)
                {
                    return false;
                }
                return !_loginObject.IsLoggedIn;
            }
            set
            {
                // Only true has an effect: it logs out and refreshes both login bindings.
                // Assigning false does nothing.
                if (value)
                {
                    if (_loginObject != null)
                    {
                        _loginObject.LogOut();
                        OnPropertyChanged("IsLoginRequired");
                        OnPropertyChanged("IsLoggedIn");
                    }
                }
            }
        }

        public event EventHandler<LoggedInEventArgs> LoggedIn;

        private void CreateAccount()
        {
            _userAssistant.OpenCreateAccount();
        }

        private void ForgotPassword()
        {
            _userAssistant.OpenForgorPassword();
        }

        private void ClearError()
        {
            ErrorMessage = string.Empty;
        }

        /// <summary>
        ///   Executed when the Login button is pushed on the form.
        ///   If the login is successful the LoggedIn event is raised.
        /// </summary>
        public async void LogIn()
        {
            // This captures the dispatcher of the calling UI thread before the await, so the
            // logger context and the LoggedIn handlers run on it.
            var syncContext = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Starting from an empty string lets AddError collect every problem. For example, an
            // empty email and an empty password give "Email is required\nPassword is required".
            ErrorMessage = string.Empty;
            if (string.IsNullOrEmpty(Email))
            {
                AddError("Email is required");
            }
            else if (!Email.Contains("@"))
            {
                AddError("Email address is in the wrong format");
            }

            if (string.IsNullOrEmpty(Password))
            {
                AddError("Password is required");
            }

            // Any validation error stops the method here, before IsBusy changes and before the
            // login notifications are raised.
            if (ErrorMessage != string.Empty)
            {
                return;
            }
            try
            {
                IsBusy = true;
                // An exception thrown by LogIn on the worker thread is rethrown at the await and
                // lands in the catch below.
                await Task.Run(() => _loginObject.LogIn(Email, Password, RememberMe));

                // Invoke runs synchronously, so an exception from a LoggedIn handler is also
                // caught and shown as the error text.
                syncContext.Invoke(() =>
                {
                    AddinLogger.Instance.SetContextProperty(SymenexContextProperty.UserAccountEmail, Email);

                    OnLoggedIn(new LoggedInEventArgs(Email));
                });
            }
            catch (Exception e)
            {
                ErrorMessage = ExtractLoginErrorMessage(e);
            }
            finally
            {
                // This runs on both success and failure, so the busy state is always cleared after
                // an attempt.
                IsBusy = false;
            }

            // Both properties are refreshed after success and after a server failure alike.
            OnPropertyChanged("IsLoginRequired");
            OnPropertyChanged("IsLoggedIn");
        }

        protected void OnLoggedIn(LoggedInEventArgs args)
        {
            var handler = LoggedIn;
            if (handler != null)
            {
                handler(this, args);
            }

            // The backing field is cleared directly, so no PropertyChanged or placeholder update
            // follows, and a bound password box keeps its text.
            _password = string.Empty;
        }

        private void AddError(string error)
        {
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                // The first error is stored as is; each later error is appended on a new line.
                ErrorMessage = error;
            }
            else
            {
                ErrorMessage = ErrorMessage + "\n" + error;
            }
        }

        /// <summary>
        ///   Return the error message from the server argument.
        ///   The internal web response is probed to find the error returned by the proxy server.
        /// </summary>
        private static string ExtractLoginErrorMessage(Exception exception)
        {
            if (exception.InnerException == null)
            {
                // With no inner exception, the outer message is returned unchanged.
                return exception.Message;
            }
            // Only an inner WebException that carries a response can supply a server message.
            var innerName = exception.InnerException as System.Net.WebException;
            var response = innerName?.Response;
            if (response == null)
            {
                return exception.InnerMessagesCombined();
            }
            // Only a MemoryStream response body is read; any other stream type falls back to the
            // combined messages. ToArray copies the whole buffer, whatever the current position.
            var stream = response.GetResponseStream() as MemoryStream;
            if (stream == null)
            {
                return exception.InnerMessagesCombined();
            }
            byte[] data = stream.ToArray();
            var content = Encoding.UTF8.GetString(data);
            try
            {
                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(content);
                // For example, the body {"error":"Invalid password"} returns "Invalid password". A
                // body without that key returns null, and the JSON literal null falls back to the
                // exception messages.
                return serverResponse != null ? serverResponse.Error : exception.InnerMessagesCombined();
            }
            catch (JsonException)
            {
                return exception.InnerMessagesCombined();
            }
        }

        /// <summary>
        ///   Represents an HTTP error message returned by the server in the
        ///   form of: {error: "The error string"}
        /// </summary>
        private class ServerResponse
        {
            /// <summary>
            /// This maps the lowercase "error" key in the server's JSON body.
            /// </summary>
            [JsonProperty("error")]
            public string Error { get; set; }
        }
    }
}
