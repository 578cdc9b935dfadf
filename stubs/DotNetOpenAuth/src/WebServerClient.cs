// A stand-in for DotNetOpenAuth's OAuth2 WebServerClient: posts the grant to the server's token
// endpoint as form data (client id and secret included), reads the JSON reply into an
// IAuthorizationState, and makes handlers that send the access token as a Bearer header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DotNetOpenAuth.Messaging;
using Newtonsoft.Json.Linq;

namespace DotNetOpenAuth.OAuth2
{
    public class WebServerClient
    {
        private readonly string _clientIdentifier;
        private readonly string _clientSecret;

        public WebServerClient(AuthorizationServerDescription authorizationServer, string clientIdentifier, string clientSecret)
        {
            AuthorizationServer = authorizationServer;
            _clientIdentifier = clientIdentifier;
            _clientSecret = clientSecret;
        }

        public AuthorizationServerDescription AuthorizationServer { get; }

        /// <summary>Resource owner password grant.</summary>
        public IAuthorizationState ExchangeUserCredentialForToken(string userName, string password, IEnumerable<string> scopes)
        {
            return RequestToken(null, new Dictionary<string, string> {
                ["grant_type"] = "password", ["username"] = userName, ["password"] = password, ["scope"] = string.Join(" ", scopes ?? new string[0]) });
        }

        /// <summary>Refresh token grant; the refresh token is kept when the server issues no new one.</summary>
        public IAuthorizationState GetScopedAccessToken(string refreshToken, HashSet<string> scope)
        {
            return RequestToken(refreshToken, new Dictionary<string, string> {
                ["grant_type"] = "refresh_token", ["refresh_token"] = refreshToken, ["scope"] = string.Join(" ", scope ?? new HashSet<string>()) });
        }

        public DelegatingHandler CreateAuthorizingHandler(string accessToken, HttpMessageHandler innerHandler)
        {
            return new BearerTokenHandler(accessToken, innerHandler);
        }

        private IAuthorizationState RequestToken(string refreshToken, Dictionary<string, string> form)
        {
            form["client_id"] = _clientIdentifier;
            if (_clientSecret != null) form["client_secret"] = _clientSecret;
            var body = Encoding.ASCII.GetBytes(string.Join("&", form.Where(p => !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));

            var request = (HttpWebRequest)WebRequest.Create(AuthorizationServer.TokenEndpoint);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "application/json";
            request.ContentLength = body.Length;
            try
            {
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var json = JObject.Parse(reader.ReadToEnd());
                    var expiresIn = (double?)json["expires_in"];
                    return new AuthorizationState {
                        AccessToken = (string)json["access_token"],
                        RefreshToken = (string)json["refresh_token"] ?? refreshToken,
                        AccessTokenExpirationUtc = expiresIn.HasValue ? DateTime.UtcNow.AddSeconds(expiresIn.Value) : (DateTime?)null };
                }
            }
            catch (WebException e)
            {
                throw new ProtocolException("Error occurred while sending a direct message or getting the response.", e);
            }
        }

        private class BearerTokenHandler : DelegatingHandler
        {
            private readonly string _accessToken;

            public BearerTokenHandler(string accessToken, HttpMessageHandler innerHandler) : base(innerHandler)
            {
                _accessToken = accessToken;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
