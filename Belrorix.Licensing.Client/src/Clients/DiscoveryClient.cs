/*
 * Fetches the OpenID Connect discovery document from an address derived from the configured
 * authority, and returns only its token endpoint and signing keys. One HttpClient per instance
 * serves both the Timeout property and every GetDiscoveryAsync call, and Dispose releases it. Set
 * Timeout before the first request, because HttpClient refuses property changes once it has
 * started sending.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Constants;
using Belrorix.Licensing.Client.Responses;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace Belrorix.Licensing.Client.Clients
{
    internal class DiscoveryClient : IDiscoveryClient, IDisposable
    {
        private readonly string discoveryAddress;
        private readonly HttpClient httpClient;

        public DiscoveryClient(ConfigurationInformation info, HttpMessageHandler messageHandler = null)
        {
            this.discoveryAddress = LicensingConstants.DiscoverUrl(info.Authority);
            // With no handler passed in, a plain HttpClientHandler is used. A test handler can be
            // injected here to answer discovery requests without a network.
            this.httpClient = new HttpClient(messageHandler ?? new HttpClientHandler());
        }

        public TimeSpan Timeout
        {
            get { return this.httpClient.Timeout; }
            set { this.httpClient.Timeout = value; }
        }

        public async Task<DiscoveryClientResponse>
            GetDiscoveryAsync(
                CancellationToken cancellationToken)
        {
            // A new ConfigurationManager is built on each call, so its internal caching never
            // carries over between calls and each call fetches the document again.
            IConfigurationRetriever<OpenIdConnectConfiguration> configurationRetrieve =
                new OpenIdConnectConfigurationRetriever();
            IConfigurationManager<OpenIdConnectConfiguration> m =
                new ConfigurationManager<OpenIdConnectConfiguration>(
                    this.discoveryAddress,
                    configurationRetrieve,
                    this.httpClient);

            OpenIdConnectConfiguration discoveryResponse
                = await m.GetConfigurationAsync(cancellationToken).ConfigureAwait(false);

            // Only these two fields are carried into the response. Every other discovery value is
            // dropped here.
            return new DiscoveryClientResponse(discoveryResponse.TokenEndpoint, discoveryResponse.SigningKeys);
        }

        public void Dispose()
        {
            this.httpClient?.Dispose();
        }
    }
}
