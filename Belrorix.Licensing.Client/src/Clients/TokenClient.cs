/*
 * Obtains a token by posting a form with a custom "license" grant type to an endpoint that the
 * caller supplies, usually the one found by discovery. The form carries the license key, the
 * scopes and the client id, and the raw reply body is wrapped in a TokenClientResponse. One
 * HttpClient per instance is shared by Timeout and every request, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Constants;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Clients
{
    internal class TokenClient : ITokenClient, IDisposable
    {
        private readonly HttpClient httpClient;

        public TokenClient(HttpMessageHandler messageHandler = null)
        {
            HttpMessageHandler handler = messageHandler ?? new HttpClientHandler();

            this.httpClient = new HttpClient(handler);

            // The default headers are cleared first so that JSON is the only media type this
            // client asks for.
            this.httpClient.DefaultRequestHeaders.Accept.Clear();
            this.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public void Dispose()
        {
            this.httpClient?.Dispose();
        }

        public TimeSpan Timeout
        {
            get
            {
                return this.httpClient.Timeout;
            }
            set
            {
                this.httpClient.Timeout = value;
            }
        }

        public async Task<TokenClientResponse> GetAsync(
            AccessTokenRequest request,
            string tokenEndpoint,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var form = new Dictionary<string, string>
            {
                { OidcConstants.GrantType, OidcConstants.License },
                { OidcConstants.LicenseKey, request.Username },
                { OidcConstants.Scope,request.Scopes.ToString() },
                { OidcConstants.ClientId, request.ClientId }
            };

            return await this.DoRequestAsync(form, tokenEndpoint, cancellationToken).ConfigureAwait(false);
        }

        private async Task<TokenClientResponse> DoRequestAsync(IDictionary<string, string> form, string tokenEndpoint, CancellationToken cancellationToken)
        {
            // FormUrlEncodedContent sends the fields as application/x-www-form-urlencoded.
            var request = new HttpRequestMessage(HttpMethod.Post, tokenEndpoint)
            {
                Content = new FormUrlEncodedContent(form)
            };

            // An error status does not throw here. The body of any response, success or not, goes
            // to TokenClientResponse.
            var response = await this.httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            return new TokenClientResponse(content);
        }
    }
}
