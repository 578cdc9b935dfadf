/*
 * Decides validity from reachability alone, without reading the fetched token. It first requests
 * the licensing server's discovery URL. Only if that request fails or returns a non-success status
 * does it try a fixed list of public sites, in order, and the result is valid when one of them
 * answers successfully. A valid result reports every product valid for thirty days, an invalid one
 * reports every product invalid, and the identity persister is used either way.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Constants;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Validators
{
    internal class ServerLicenseValidator : IServerLicenseValidator
    {
        private readonly string           authority;
        private readonly HttpClient       client;
        private readonly IIdentityPersister identityPersister;

        /// <summary>
        /// Tried in this order; checking stops at the first site that answers with a success
        /// status.
        /// </summary>
        private readonly IEnumerable<string> validationTargets =
            new[] {"https://google.com", "https://bing.com", "https://vendor.example"};

        public ServerLicenseValidator(
            ConfigurationInformation info,
            IIdentityPersister        identityPersister,
            HttpMessageHandler        messageHandler = null)
        {
            this.authority         = info.Authority;
            this.identityPersister = identityPersister;
            // A null handler means a default HttpClientHandler is used; passing a handler lets
            // requests be routed elsewhere.
            var handler = messageHandler ?? new HttpClientHandler();
            this.client = new HttpClient(handler);
        }

        public async Task<LicenseValidatorResponse> IsValidAsync(
            LicenseFetchResponse response,
            CancellationToken              cancellationToken)
        {
            var validResult = await this.IsServerValidAsync(
                response,
                cancellationToken
            ).ConfigureAwait(false);

            ILicenseClientAggregateResponse responseToUse =
                validResult ?
                    (ILicenseClientAggregateResponse)
                    new PassThroughLicenseClientAggregateResponse() :
                    new FailingLicenseClientAggregateResponse();

            return new LicenseValidatorResponse(
                validResult,
                responseToUse
            );
        }

        public IPersister GetPersister(bool isValid) => this.identityPersister;

        /// <summary>
        /// HttpClient accepts a new timeout only before its first request. A request that times out
        /// surfaces as TaskCanceledException and counts as the site being down.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return this.client.Timeout; }
            set { this.client.Timeout = value; }
        }

        private async Task<bool> IsServerValidAsync(
            LicenseFetchResponse response,
            CancellationToken              cancellationToken = default(CancellationToken))
        {
            var licenseServerUp = await this.LicensingServerIsUp(
                cancellationToken
            ).ConfigureAwait(false);

            // Short-circuits, so a reachable discovery URL gives false without probing the other
            // sites. E.g. if discovery returns 503 and the first site returns 200, the result is
            // true; if discovery returns 200, the result is false.
            return !licenseServerUp &&
                   await this.NetworkIsUp(cancellationToken).ConfigureAwait(false);
        }

        private async Task<bool> NetworkIsUp(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            foreach (var item in this.validationTargets)
            {
                if (await this.SiteIsUp(
                    item,
                        cancellationToken
                ).ConfigureAwait(false))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task<bool> LicensingServerIsUp(
            CancellationToken cancellationToken = default(CancellationToken)) =>
            await this.SiteIsUp(
                LicensingConstants.DiscoverUrl(this.authority),
                cancellationToken
            ).ConfigureAwait(false);

        private async Task<bool> SiteIsUp(
            string            url,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var message = await this.client
                    .GetAsync(url, cancellationToken).ConfigureAwait(false);

                // Any status outside the 2xx range counts as down.
                return message.IsSuccessStatusCode;
            }
            catch (Exception ex) when (
                ex is HttpRequestException || ex is TaskCanceledException)
            {
                // Only request failures and cancellations or timeouts that surface as
                // TaskCanceledException map to false, so such a cancellation yields false instead
                // of throwing. Any other exception propagates to the caller.
                return false;
            }
        }
    }
}
