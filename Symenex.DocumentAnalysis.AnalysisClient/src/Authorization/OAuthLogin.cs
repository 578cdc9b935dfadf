/*
 * Logs in against an OAuth 2 authorization server through DotNetOpenAuth's WebServerClient. LogIn
 * trades a user name and password for access and refresh tokens and stores the refresh token via
 * ILocalTokenManagement. The constructor reads a stored refresh token back and trades it for a new
 * access token. GetAuthorization renews the access token when it is missing or expired and returns
 * an HTTP handler that carries it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using DotNetOpenAuth.OAuth2;

namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public class OAuthLogin : IUserLogin
    {
        private const string AuthorizePath = "/OAuth/Authorize";
        private const string TokenPath = "/OAuth/Token";
        private const string Scope = "subscriptions";

        private readonly ILocalTokenManagement _tokenManagement;
        private readonly WebServerClient _webServerClient;
        private string _accessToken;
        private IAuthorizationState _currentState;
        private string _refreshToken;

        public OAuthLogin(string clientId,
            string clientSecret,
            string authorizationServerBaseAddress,
            ILocalTokenManagement tokenManagement)
        {
            _tokenManagement = tokenManagement;

            // Uri throws for a null or malformed base address, outside the try below. Both paths
            // start with a slash, so they replace any base path: a base whose path is /app/ still
            // yields /OAuth/Token at the host root.
            var endPoint = new Uri(authorizationServerBaseAddress);
            var authorizationServer = new AuthorizationServerDescription
            {
                AuthorizationEndpoint = new Uri(endPoint, AuthorizePath),
                TokenEndpoint = new Uri(endPoint, TokenPath)
            };

            _webServerClient = new WebServerClient(authorizationServer, clientId, clientSecret);

            // A failure here is swallowed and leaves the object logged out with no user name.
            try
            {
                var refreshData = _tokenManagement.GetAnyStoredToken();

                if (refreshData != null && !string.IsNullOrEmpty(refreshData.RefreshToken))
                {
                    _refreshToken = refreshData.RefreshToken;
                    UserName = refreshData.UserName;

                    _currentState = _webServerClient.GetScopedAccessToken(_refreshToken,
                        new HashSet<string>(new[] {Scope}));

                    _accessToken = _currentState.AccessToken;
                }
            }
            catch (Exception)
            {
                _refreshToken = null;
                UserName = null;
                _accessToken = null;
            }
        }

        public string UserName { get; set; }

        /// <summary>
        /// Checks only that an access token is held, not whether it has expired.
        /// </summary>
        public bool IsLoggedIn => !string.IsNullOrEmpty(_accessToken);

        public HttpMessageHandler GetAuthorization()
        {
            // With no access token but a refresh token, a new access token is requested. Otherwise
            // an expiry earlier than UtcNow, with no margin, triggers renewal using the state's
            // own refresh token. A state without an expiry time is reused as it is.
            if (string.IsNullOrEmpty(_accessToken) && !string.IsNullOrEmpty(_refreshToken))
            {
                _currentState = _webServerClient.GetScopedAccessToken(_refreshToken, new HashSet<string>(new[] {Scope}));
                _accessToken = _currentState.AccessToken;
            }
            else if (_currentState != null)
            {
                if (_currentState.AccessTokenExpirationUtc != null)
                {
                    if (_currentState.AccessTokenExpirationUtc.Value < DateTime.UtcNow)
                    {
                        _currentState = _webServerClient.GetScopedAccessToken(_currentState.RefreshToken,
                            new HashSet<string>(new[] {Scope}));

                        _accessToken = _currentState.AccessToken;
                    }
                }
            }

            // After LogOut both tokens are empty strings and _currentState is null, so no branch
            // above renews and null is returned instead of a handler.
            if (string.IsNullOrEmpty(_accessToken))
            {
                return null;
            }

            var handler = new HttpClientHandler
            {
                UseDefaultCredentials = true,
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
            };

            // The inner handler sends default credentials and accepts GZip and Deflate; the
            // wrapper adds the access token to requests.
            return _webServerClient.CreateAuthorizingHandler(_accessToken, handler);
        }

        /// <summary>
        /// Called through IUserLogin, rememberMe defaults to false. A failed exchange throws before
        /// anything is stored, and the flag picks the remember-me slot or the session slot.
        /// </summary>
        public void LogIn(string user, string password, bool rememberMe)
        {
            GetRefreshToken(user, password, Scope);

            if (rememberMe)
            {
                _tokenManagement.StoreRememberMeToken(new StoredToken {RefreshToken = _refreshToken, UserName = user});
            }
            else
            {
                _tokenManagement.StoreApplicationSessionToken(new StoredToken {RefreshToken = _refreshToken, UserName = user});
            }
        }

        public void LogOut()
        {
            _accessToken = string.Empty;
            _refreshToken = string.Empty;
            UserName = string.Empty;
            _currentState = null;

            _tokenManagement.RemoveAllTokens();
        }

        private void GetRefreshToken(string userName, string password, string requestScope)
        {
            _currentState = _webServerClient.ExchangeUserCredentialForToken(userName, password, new[] { requestScope });

            _accessToken = _currentState.AccessToken;
            _refreshToken = _currentState.RefreshToken;
            UserName = userName;
        }
    }

    /// <summary>
    /// What LocalTokenManagement serializes and encrypts for each slot.
    /// </summary>
    public class StoredToken
    {
        public string RefreshToken { get; set; }
        public string UserName { get; set; }
    }
}
